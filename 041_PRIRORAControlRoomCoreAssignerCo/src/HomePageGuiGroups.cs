namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    using PRIRORA.AssignerGroups;
    using PRIRORA.NetworkTypes;

    /// <summary>
    /// Assigner groups for Home page GUI functionality that doesn't fit elsewhere.
    /// </summary>
    public class HomePageGuiGroups : GroupBuilder
    {
        #region GroupIDs
        /// <summary>
        /// The Home page GUI control group ID
        /// </summary>
        public static readonly ControlGroupId HomePageGuiControlGroupId
            = new ControlGroupId("HomeControls", AssignerRegularity.Fake, 0, 0);

        /// <summary>
        /// The Home page GUI function group id
        /// </summary>
        public static readonly FunctionGroupId HomePageGuiFunctionGroupId
            = new FunctionGroupId("HomeFunctions", AssignerRegularity.Singular, 0, 0);

        #endregion

        /// <summary>
        /// Traces at Information level, so the build calls below are logged.
        /// </summary>
        static readonly PRIRORA.Severity.SeverityTraceSource s_trace = new PRIRORA.Severity.SeverityTraceSource(nameof(HomePageGuiGroups), System.Diagnostics.SourceLevels.Information);

        /// <summary>
        /// Builds the control groups.
        /// </summary>
        protected override void BuildControlGroups()
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, "BuildControlGroups called.");
            var controlGroup = new ControlGroup(HomePageGuiControlGroupId);
            // Home page controls. They appear in the same order as the functions added in
            // BuildFunctionGroups.
            controlGroup.AddControl("DataRoot.HomePage.TileSerialNumberOrder");
            controlGroup.AddControl("DataRoot.HomePage.TileIdentifier");
            controlGroup.AddControl("DataRoot.HomePage.FirmwareUpdater");
            controlGroup.AddControl("DataRoot.HomePage.TileScreenSaverEnabled");
            controlGroup.AddControl("DataRoot.HomePage.ScreenSaverTime");
            controlGroup.AddControl("DataRoot.HomePage.InstallUSBAudioDriver");

            // Calibration controls
            controlGroup.AddControl("DataRoot.HomePage.CalibrationPopup.CalibrationActive");
            controlGroup.AddControl("DataRoot.HomePage.CalibrationPopup.CalibrationPlus");
            controlGroup.AddControl("DataRoot.HomePage.CalibrationPopup.CalibrationMinus");
            controlGroup.AddControl("DataRoot.HomePage.CalibrationPopup.SelectedMarkingIndex");            
        }

        /// <summary>
        /// Builds the function groups.
        /// </summary>
        protected override void BuildFunctionGroups()
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, "BuildFunctionGroups called.");
            var functionGroup = new FunctionGroup(HomePageGuiFunctionGroupId);
            // Functions with no regularity argument use AddFunction's default; the tile
            // manager's firmware update is global (NotSet) and the screen saver pair is given Fake.
            functionGroup.AddFunction("ConnectedTileSerialNumbersOrder");
            functionGroup.AddFunction("IdentifyTile");
            functionGroup.AddFunction("TileFirmwareUpdate", AssignerRegularity.NotSet);
            // Fake regularity, unlike the neighbouring functions, though the group itself is
            // Singular.
            functionGroup.AddFunction("TileScreenSaverEnabled", AssignerRegularity.Fake);
            functionGroup.AddFunction("ScreenSaverTime", AssignerRegularity.Fake);
            functionGroup.AddFunction("Install USB Audio Driver");


            // Calibration Function
            functionGroup.AddFunction("AlwaysPresent.MeterCalibrationActive", AssignerRegularity.Scope, 1);
            functionGroup.AddFunction("AlwaysPresent.NudgeMeterCalibrationUp", AssignerRegularity.Scope, 1);
            functionGroup.AddFunction("AlwaysPresent.NudgeMeterCalibrationDown", AssignerRegularity.Scope, 1);
            functionGroup.AddFunction("AlwaysPresent.CalibrationSelectedMeter", AssignerRegularity.Scope, 1);
        }
    }
}
