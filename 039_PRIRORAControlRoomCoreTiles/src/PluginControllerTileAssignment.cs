/*
 * Binds the plugin controller's control group to one of three function groups: test, meter
 * calibration or normal. The constructor subscribes to a "MeterCalibrationActive" display control
 * and then runs a first assignment. Each later change of that control updates the calibration flag
 * and calls DoAssignment again, which passes the chosen pair to GroupManager.
 */
using PRIRORA.Severity;
using PRIRORA.ControlSurfaceInfo;
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;

using PRIRORA.UtilsLib;


namespace PRIRORA.ControlRoomCore.Tiles
{
    public class PluginControllerTileAssignment : TileAssignment
    {
        /// <summary>
        /// DoAssignment does nothing while this is false, so any call that reaches it before the
        /// constructor body runs has no effect.
        /// </summary>
        readonly bool m_fullyInitted;

        bool m_meterCalibrationActive;

        public PluginControllerTileAssignment(int tileId) : base(tileId)
        {
            m_fullyInitted = true;

            var displayIfValidEventAssignerControl = new DisplayIfValidEventAssignerControl("MeterCalibrationActive", AssignerRegularity.PluginControllerTile, 1, 0);
            displayIfValidEventAssignerControl.DisplayIfValidChanged += MeterCalibrationActiveControl_DisplayIfValidChanged;

            Assigner.TheAssigner.AssignByName(displayIfValidEventAssignerControl, "MeterCalibrationActive", AssignerRegularity.PluginControllerTile, 1, 0);

            DoAssignment();
        }

        protected sealed override void DoAssignment()
        {
            if(m_fullyInitted)
            {
                var controlGroupId = new ControlGroupId("PluginController.Controls", AssignerRegularity.PluginControllerTile, 1);

                FunctionGroupId functionGroupId;

                // Test mode takes precedence: when both test mode and calibration are active, the
                // test functions are used.
                if (InTestMode)
                {
                    functionGroupId = new FunctionGroupId("PluginController.TestFunctions", AssignerRegularity.PluginControllerTile, 1);
                }
                else if (m_meterCalibrationActive)
                {
                    functionGroupId = new FunctionGroupId("PluginController.MeterCalibrationFunctions", AssignerRegularity.PluginControllerTile, 1);
                }
                else
                {
                    functionGroupId = new FunctionGroupId("PluginController.Functions", AssignerRegularity.PluginControllerTile, 1);
                }

                s_trace.TraceEvent(TraceEventType.Information, "Applying UC1 FunctionGroup " + functionGroupId.Name + " to ControlGroup " + controlGroupId.Name);
                GroupManager.Instance.Assign(controlGroupId, functionGroupId);
            }
        }

        private void MeterCalibrationActiveControl_DisplayIfValidChanged(object sender, EventArgs e)
        {
            if(e is LedValueEventArgs ev)
            {
                // Any LED status other than Off counts as calibration active, including statuses
                // that are not fully on.
                m_meterCalibrationActive = (ev.LedStatus != LedStatus.Off);               
            }
            else
            {
                // Event args of any other type reset calibration to inactive and do not leave the
                // previous value in place.
                m_meterCalibrationActive = false;
            }

            // Reapplies the assignment at once, so the controls switch function groups as soon as
            // calibration starts or stops.
            DoAssignment();
        }

        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PluginControllerTileAssignment", SourceLevels.Information);
    }
}
