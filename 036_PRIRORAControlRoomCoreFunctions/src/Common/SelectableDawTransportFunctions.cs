/*
 * Builds one selector's set of forwarding transport functions and switches which DAW port's
 * transport functions those forwarders drive. The constructor creates a TransportSelector. It
 * creates one straight-through function and control per transport name, gathers those controls
 * into a single control group, and builds one function group per DAW-port regular holding the same
 * names. An event control is then assigned to the selector's selected-port function. When that
 * control's displayed value changes, ApplySelectedPort looks up the per-port group for the new
 * value and reassigns the control group to it, or to no functions when none matches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    public class SelectableDawTransportFunctions
    {
        /// <summary>
        /// Only ApplySelectedPort writes to this source, and only at Error level.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SelectableDawTransportFunctions", SourceLevels.Information);

        public SelectableDawTransportFunctions(string selectorName, AssignerRegularity selectorRegularity, int selectorRegular, int selectorIndex = 0)
        {
            m_selectorName = selectorName;
            TransportSelector transportSelector = new TransportSelector(selectorName, selectorRegularity, selectorRegular, selectorIndex);
            m_forwardingTransportControlGroup = new ControlGroup(
                selectorName + ".ForwardingTransportControls",
                selectorRegularity, selectorRegular, selectorIndex);
            // Each forwarding function and its control share the selector's regularity, regular
            // and index. With selector name "X", the "Play" entry gives function "X.Play" and
            // control "X.Play.ctrl".
            foreach (string transportFunctionName in s_transportFunctionNames)
            {
                FunctionId funcId = new FunctionId(
                    selectorName + "." + transportFunctionName,
                    selectorRegularity, selectorRegular, selectorIndex);
                ControlId ctrlId = new ControlId(
                    funcId.Name + ".ctrl",
                    funcId.Regularity, funcId.Regular, funcId.Index);
                new AssignerLib.StraightThroughFunction(funcId, ctrlId);
                // All forwarding controls go into one group, so a single GroupManager call in
                // ApplySelectedPort retargets every transport control at once.
                m_forwardingTransportControlGroup.AddControl(ctrlId);
            }

            AssignerRegularity dawCtrlAssignerRegularity = AssignerRegularity.DawRegularityLower;
            foreach (int dawCtrlRegular in AssignerRegularityHelper.AllRegulars(dawCtrlAssignerRegularity))
            {
                // Assumes there's a single Daw Port for each Daw Ctrl
                int dawCtrlIndex = 0;
                // Every per-port group has the same name and is told apart only by its regular.
                // Its functions use the bare transport names at (DawRegularityLower, regular, 0),
                // for example "Play".
                FunctionGroup transportFunctionGroup = new FunctionGroup(
                    selectorName + ".TransportFunctions",
                    dawCtrlAssignerRegularity, dawCtrlRegular, dawCtrlIndex);
                foreach (string transportFunctionName in s_transportFunctionNames)
                {
                    transportFunctionGroup.AddFunction(transportFunctionName, dawCtrlAssignerRegularity, dawCtrlRegular, dawCtrlIndex);
                }
                // The key must equal the RegularAndRegularity carried by the selected-port value
                // for ApplySelectedPort to find this group. Every key built here uses
                // DawRegularityLower.
                m_dawPortTransportFunctionGroups.Add(new RegularAndRegularity(dawCtrlAssignerRegularity, dawCtrlRegular), transportFunctionGroup);
            }

            var selectedTransportDawPortFunctionId = transportSelector.SelectedTransportDawPortFunctionId;

            // Hook the event to change the group assignment when the selector assigner changes
            
            var selectedDawPortAssignerControl = 
                new DisplayIfValidEventAssignerControl(
                    selectedTransportDawPortFunctionId.Name + ".SwapperCtrl",
                    selectorRegularity, selectorRegular, selectorIndex);
            // The handler is attached before the assignment below, so any change raised by that
            // assignment already reaches ApplySelectedPort.
            selectedDawPortAssignerControl.DisplayIfValidChanged += ApplySelectedPort;

            // Seems a bit odd that the function that is displayed in the "Controls" app for this AssignerControl
            // is also the function that it is assigned. Seems ok since there are no other controls controlling
            // this function and hence it displays.
            AssignerLib.Assigner.TheAssigner.AssignById(selectedDawPortAssignerControl, selectedTransportDawPortFunctionId);
        }

        private void ApplySelectedPort(object sender, ValueEventArgs e)
        {
            RegularityRegularValueEventArgs regValEvArgs = e as RegularityRegularValueEventArgs;
            if (regValEvArgs != null)
            {
                FunctionGroup forwardingTransportFunctionGroup;
                // When the key is absent, TryGetValue leaves the out value null, so the null check
                // below handles a missing port.
                m_dawPortTransportFunctionGroups.TryGetValue(regValEvArgs.RegularAndRegularity, out forwardingTransportFunctionGroup);
                if (forwardingTransportFunctionGroup != null)
                {
                    // Pointing the whole forwarding control group at the chosen port's group makes
                    // each "<selector>.<name>" forwarder act on that port's function of the same
                    // name.
                    GroupManager.Instance.Assign(m_forwardingTransportControlGroup, forwardingTransportFunctionGroup);
                }
                else
                {
                    // A value with NotSet regularity never matches a key, because groups exist
                    // only for DawRegularityLower. Such a value therefore always detaches the
                    // forwarders.
                    GroupManager.Instance.AssignNoFunctions(m_forwardingTransportControlGroup);
                    if (regValEvArgs.RegularAndRegularity.Regularity != AssignerRegularity.NotSet)
                    {
                        // Don't warn when we're setting the value to NoDawInstance_NoPort at start up which produces this warning
                        s_trace.TraceEvent(TraceEventType.Error,
                            $"Failed to find Transport function group {regValEvArgs} for \"{m_selectorName}\"");
                    }
                }
            }
            else
            {
                // Values that are not regularity/regular pairs leave the current group assignment
                // unchanged and are only logged.
                s_trace.TraceEvent(TraceEventType.Error,
                    $"ApplySelectedPort received unsupported value {e} for \"{m_selectorName}\"");
            }
        }

        private readonly string m_selectorName;

        /// <summary>
        /// Filled once in the constructor and only read afterwards, by ApplySelectedPort.
        /// </summary>
        private readonly
            Dictionary<RegularAndRegularity, FunctionGroup>
            m_dawPortTransportFunctionGroups = new Dictionary<RegularAndRegularity, FunctionGroup>();

        private readonly ControlGroup m_forwardingTransportControlGroup;

        /// <summary>
        /// These 16 names are used both for the forwarding functions and for every per-port group.
        /// A name present in only one place would leave that control with no matching function
        /// after a group assignment.
        /// </summary>
        private static readonly List<string> s_transportFunctionNames =
            new List<string>
            {
                "Timecode",
                "SmpteMode",
                "BarBeatsMode",
                "SmpteBeats",
                "Rw",
                "Fw",
                "Stop",
                "Play",
                "Rec",
                "CycleOrLoopMode",
                "NavModeEncoder",
                "ToggleStopPlay",
                "TcScrub",
                "JogWheel",
                "TimecodeRaw",
                "Click"
            };
    }
}
