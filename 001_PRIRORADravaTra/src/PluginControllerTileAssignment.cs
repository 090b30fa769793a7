/*
 * Assigns one of three function groups to the plugin controller's single control group, always
 * regular 1. Test functions are used in test mode, meter-calibration functions while the
 * MeterCalibrationActive control shows any LED status other than Off, and the normal functions
 * otherwise. The constructor wires that control and then applies the assignment. The handler
 * recomputes the calibration flag and reapplies it.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.ControlSurfaceInfo;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Diagnostics;

namespace PRIRORA.DravaTra
{
    /// <summary>
    /// The uc1 tile assignment class.
    /// </summary>
    public class PluginControllerTileAssignment : TileAssignment
    {
        /// <summary>
        /// Fully constructs this instance using the specified tile identifier.
        /// </summary>
        /// <param name="tileId">The tile identifier.</param>
        public PluginControllerTileAssignment(int tileId) : base(tileId)
        {
            // The flag is set before the wiring below, so a DoAssignment reached during that
            // wiring is not skipped by the guard.
            m_fullyInitted = true;
            
            //The key control that defines the state of this tile. While meter calibration is active a specially prepared Function group is applied to this tile.
            var cscDisplayIfValidControl = new DisplayIfValidEventAssignerControl("MeterCalibrationActive", AssignerRegularity.PluginControllerTile, 1);

            cscDisplayIfValidControl.DisplayIfValidChanged += MeterCalibrationActiveControl_DisplayIfValidChanged;

            Assigner.TheAssigner.AssignByName(
                cscDisplayIfValidControl,
                "MeterCalibrationActive", AssignerRegularity.PluginControllerTile, 1);

            DoAssignment();
        }

        protected sealed override void DoAssignment()
        {
            if (!m_fullyInitted)
            {
                return;
            }

            var tileControlGroupId = new ControlGroupId("PluginController.Controls", AssignerRegularity.PluginControllerTile,
                1);

            FunctionGroupId tileFunctionGroupId;

            // Test mode is checked first, so it wins over meter calibration when both apply.
            if (InTestMode)
            {
                tileFunctionGroupId = new FunctionGroupId("PluginController.TestFunctions",
                    AssignerRegularity.PluginControllerTile, 1);
            }
            else if (m_meterCalibrationActive)
            {
                tileFunctionGroupId = new FunctionGroupId("PluginController.MeterCalibrationFunctions",
                    AssignerRegularity.PluginControllerTile, 1);
            }
            else
            {
                tileFunctionGroupId = new FunctionGroupId("PluginController.Functions",
                    AssignerRegularity.PluginControllerTile, 1);
            }

            s_trace.TraceEvent(TraceEventType.Information,"Applying UC1 FunctionGroup " + tileFunctionGroupId.Name + " to ControlGroup " + tileControlGroupId.Name);
            // The assignment is re-made on every call, including repeated calls with the same
            // state.
            Singleton<GroupManager>.Instance.Assign(tileControlGroupId, tileFunctionGroupId);
        }
        
        /// <summary>
        /// For null or any non-LED arguments the type check is false, so calibration counts as
        /// inactive.
        /// </summary>
        private void MeterCalibrationActiveControl_DisplayIfValidChanged(object sender, EventArgs e)
        {
            m_meterCalibrationActive = e is LedValueEventArgs && !(((LedValueEventArgs)e).LedStatus == LedStatus.Off);

            DoAssignment();
        }

        readonly bool m_fullyInitted;
        bool m_meterCalibrationActive;

        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PluginControllerTileAssignment", SourceLevels.Information);
    }
}
