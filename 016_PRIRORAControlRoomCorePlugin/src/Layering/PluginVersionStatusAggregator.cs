/*
 * Reduces the plugin version status reported for each expected plugin regularity to two
 * per-console bool functions: plugins out of date and core out of date. For every regularity it
 * creates a status control and has the assigner bind it to a per-console function named after that
 * regularity. Whenever any control's displayed status changes, all controls are scanned again and
 * both flags are sent.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums.PluginController;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class PluginVersionStatusAggregator
    {
        private readonly ReadonlyBoolAssignerFunction m_pluginsAreOutOfDateStatusFunction;
        private readonly ReadonlyBoolAssignerFunction m_coreIsOutOfDateStatusFunction;
        private readonly List<StatusAssignerControl> m_controls = new List<StatusAssignerControl>();

        /// <summary>
        /// Keeps the last status it was shown. Display values that are not status enums are
        /// ignored, so Status keeps its earlier value and no change is raised.
        /// </summary>
        private class StatusAssignerControl : EventAssignerControl
        {
            public event EventHandler StatusChanged;

            public PluginVersionStatus Status { get; private set; }

            public StatusAssignerControl(ControlId controlId) 
                : base(controlId)
            {
                DisplayChanged += OnDisplayChanged;
            }

            private void OnDisplayChanged(object sender, ValueEventArgs e)
            {
                EnumValueEventArgs<PluginVersionStatus> argsStatus = e as EnumValueEventArgs<PluginVersionStatus>;
                if (argsStatus == null)
                {
                    return;
                }

                Status = argsStatus.EnumValue;
                StatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public PluginVersionStatusAggregator()
        {
            m_pluginsAreOutOfDateStatusFunction = new ReadonlyBoolAssignerFunction("PluginsOutOfDate", AssignerRegularity.PerConsole, 0, 0, BoolValueEventArgs.False, new string[] { "Plugins Out of Date" });
            m_coreIsOutOfDateStatusFunction= new ReadonlyBoolAssignerFunction("CoreOutOfDate", AssignerRegularity.PerConsole, 0, 0, BoolValueEventArgs.False, new string[] { "Core Out of Date" });
            
            foreach (AssignerRegularity regularity in HostedPluginTypeEx.GetAllExpectedRegularities())
            {
                // There is one of these for each regularity.  So its name needs to be unique.
                string fName = string.Format("PluginVersionStatus.{0}", regularity);

                // The control and the function it is assigned to share the same name, and both are
                // per-console with regular and index 0.
                StatusAssignerControl ctrl = new StatusAssignerControl(new ControlId(fName, AssignerRegularity.PerConsole, 0, 0));
                ctrl.StatusChanged += CtrlOnStatusChanged;
                m_controls.Add(ctrl);
                Assigner.TheAssigner.AssignById(ctrl.Id, new FunctionId(fName, AssignerRegularity.PerConsole, 0, 0));
            }
        }

        /// <summary>
        /// Example: controls showing CoreOutOfDate, PluginOutOfDate and any other status give core
        /// true and plugins true. Because of the continue statements, a single control counts
        /// toward at most one flag. Both flags are sent on every change, even when neither has
        /// changed.
        /// </summary>
        private void CtrlOnStatusChanged(object sender, EventArgs e)
        {
            bool pluginOutOfDate = false;
            bool coreOutOfDate = false;

            foreach (StatusAssignerControl ctrl in m_controls)
            {
                // The scan visits every control, so both flags can be set in the same
                // pass.
                if (ctrl.Status == PluginVersionStatus.CoreOutOfDate)
                {
                    coreOutOfDate = true;
                    continue;
                }
                
                if (ctrl.Status == PluginVersionStatus.PluginOutOfDate)
                {
                    pluginOutOfDate = true;
                    continue;
                }
            }

            m_pluginsAreOutOfDateStatusFunction.SendValue(pluginOutOfDate);
            m_coreIsOutOfDateStatusFunction.SendValue(coreOutOfDate);
        }
    }
}
