/*
 * Declares the control and function groups for the Uf1 tile's test mode by overriding the two
 * build hooks of GroupBuilder. BuildControlGroups creates a parent control group holding four
 * child groups (fader strip, central area, transport keys, test-mode-specific displays) and a
 * separate large-screen group. BuildFunctionGroups builds a function tree of the same shape in the
 * same order, then adds a permanent-assignments group. Each function list mirrors its control list
 * entry for entry, with NoFunctionId in the place of a control that gets no test function. Every
 * group uses Uf1TileRegularity, and all but the permanent-assignments group pass Uf1TileRegular as
 * the third argument.
 */
using System.Diagnostics;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    /// <summary>
    /// Only the two overrides are entry points; each private helper fills exactly one group and is
    /// called from one of them.
    /// </summary>
    public class Uf1TestModeGroups : GroupBuilder
    {
        /// <summary>
        /// Trace source named after the class; SourceLevels.Information lets informational, warning
        /// and error messages through and filters out verbose ones, so the call in
        /// BuildControlGroups passes the level check.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(Uf1TestModeGroups), SourceLevels.Information);
        /// <summary>
        /// Regularity given to every group built here, so changing it moves all test-mode control
        /// and function groups together.
        /// </summary>
        private const AssignerRegularity Uf1TileRegularity = AssignerRegularity.Regularity_001;
        /// <summary>
        /// Computed once, when the type is initialised, by calling Min() on the regularity
        /// constant. It is then passed as the third constructor argument of every group except the
        /// permanent assignments group, which passes 1.
        /// </summary>
        public static readonly int Uf1TileRegular = Uf1TileRegularity.Min();

        /// <summary>
        /// Builds two top-level control groups: the main test-mode tree and the large-screen set.
        /// The helpers attach their children in the order they are called, and that order is the
        /// same one BuildFunctionGroups uses for the matching function subgroups.
        /// </summary>
        protected override void BuildControlGroups()
        {
            // The only trace call in the class; BuildFunctionGroups logs nothing.
            s_trace.TraceInformation("BuildControlGroups called.");

            // Receives no controls of its own; each of the four helpers below creates a child
            // group and attaches it here through AddControlGroup.
            var controlGroup = new ControlGroup("Uf1Tile.TestMode.Controls", Uf1TileRegularity, Uf1TileRegular);

            BuildFaderStripControlGroup(controlGroup);
            BuildCentralAreaControlGroup(controlGroup);
            BuildTransportKeysControlGroup(controlGroup);
            BuildTestModeSpecificControls(controlGroup);

            // Not attached to controlGroup, so the large-screen controls form their own top-level
            // group, and its helper adds controls straight onto it.
            var largeScreenControlGroup = new ControlGroup("Uf1Tile.TestMode.LargeScreen.Controls", Uf1TileRegularity, Uf1TileRegular);
            BuildLargeScreenEncodersControlGroup(largeScreenControlGroup);
        }

        /// <summary>
        /// Mirrors BuildControlGroups: the same four subgroups in the same order, then a
        /// large-screen group whose entries line up with the large-screen controls. A third group
        /// of permanent assignments follows, for which BuildControlGroups creates no group.
        /// </summary>
        protected override void BuildFunctionGroups()
        {
            // Parent of the four function subgroups; its name and theirs follow the control-side
            // names, with Functions in place of Controls.
            var functionGroup = new FunctionGroup("Uf1Tile.TestMode.Functions", Uf1TileRegularity, Uf1TileRegular);

            BuildFaderStripFunctionGroup(functionGroup);
            BuildCentralAreaFunctionGroup(functionGroup);
            BuildTransportKeysFunctionGroup(functionGroup);
            BuildTestModeSpecificFunctionGroup(functionGroup);

            // Filled directly by BuildLargeScreenFunctionGroup, the same way the large-screen
            // control group holds its controls with no child group.
            var largeScreenFunctionGroup = new FunctionGroup("Uf1Tile.TestMode.LargeScreen.Functions", Uf1TileRegularity, Uf1TileRegular);
            BuildLargeScreenFunctionGroup(largeScreenFunctionGroup);

            // Unlike every other group here, passes 1 rather than Uf1TileRegular as the third
            // argument.
            var PermanentAssignmentsFunctions = new FunctionGroup("Uf1Tile.TestFunctions.PermanentAssignments", Uf1TileRegularity, 1);
            // Seven entries in fixed order: an empty slot, the control-room push switch test
            // function, LedOnId twice, then three empty slots. Because LedOnId is added twice, the
            // third and fourth positions both take it.
            PermanentAssignmentsFunctions.AddFunction(NoFunctionId);  
            PermanentAssignmentsFunctions.AddFunction("Evratix.Uf1.General.TestPushSwitchFunction.ControlRoomSwitch");
            PermanentAssignmentsFunctions.AddFunction(LedOnId);
            PermanentAssignmentsFunctions.AddFunction(LedOnId);
            PermanentAssignmentsFunctions.AddFunction(NoFunctionId);
            PermanentAssignmentsFunctions.AddFunction(NoFunctionId);
            PermanentAssignmentsFunctions.AddFunction(NoFunctionId);
            // Closes the group with a blank function group, passed null.
            PermanentAssignmentsFunctions.AddBlankFunctionGroup(null);
        }


        /// <summary>
        /// Builds the 27-entry fader strip list: small-display fields first, then the strip top
        /// switch, encoder, solo, cut and select switches, fader, and the flip and master-lock
        /// switches.
        /// </summary>
        private void BuildFaderStripControlGroup(ControlGroup parentGroup)
        {
            // Attached to the parent right after construction, before any controls are added to
            // it.
            var controlGroup = new ControlGroup("Uf1tile.TestMode.Controls.Fader", Uf1TileRegularity, Uf1TileRegular);
            parentGroup.AddControlGroup(controlGroup);

            controlGroup.AddControl("Evratix.Uf1.SmallDisplay.TopMode");
            controlGroup.AddControl("Evratix.Uf1.Strip.TopSwitch");
            controlGroup.AddControl("Evratix.Uf1.SmallDisplay.TopString");
            controlGroup.AddControl("Evratix.Uf1.SmallDisplay.TopZoneOn");
            controlGroup.AddControl("Evratix.Uf1.SmallDisplay.HuiLayoutSubMode");
            controlGroup.AddControl("Evratix.Uf1.SmallDisplay.HuiMcuMeter");
            controlGroup.AddControl("Evratix.Uf1.SmallDisplay.TrackName");
            controlGroup.AddControl("Evratix.Uf1.SmallDisplay.FaderGainString");
            controlGroup.AddControl("Evratix.Uf1.SmallDisplay.LowZoneMode");
            controlGroup.AddControl("Evratix.Uf1.SmallDisplay.LowZoneColour");
            controlGroup.AddControl("Evratix.Uf1.SmallDisplay.AutoMode");
            controlGroup.AddControl("Evratix.Uf1.SmallDisplay.AutoStatus");
            controlGroup.AddControl("Evratix.Uf1.SmallDisplay.LowString");
            controlGroup.AddControl("Evratix.Uf1.SmallDisplay.PreOrPost");
            controlGroup.AddControl("Evratix.Uf1.SmallDisplay.TopMute");
            controlGroup.AddControl("Evratix.Uf1.SmallDisplay.Rec");
            controlGroup.AddControl("Evratix.Uf1.SmallDisplay.LowBarValue");
            // Switch, position and touch of the strip encoder sit at positions 18 to 20, where
            // BuildFaderStripFunctionGroup places the three strip encoder test functions.
            controlGroup.AddControl("Evratix.Uf1.Strip.Encoder.Switch");
            controlGroup.AddControl("Evratix.Uf1.Strip.Encoder.Position");
            controlGroup.AddControl("Evratix.Uf1.Strip.Encoder.Touch");
            controlGroup.AddControl("Evratix.Uf1.Strip.SoloSwitch");
            controlGroup.AddControl("Evratix.Uf1.Strip.CutSwitch");
            controlGroup.AddControl("Evratix.Uf1.Strip.SelectSwitch");
            // Touch and position both face a TestFaderFunction entry in the function list, at
            // positions 24 and 25.
            controlGroup.AddControl("Evratix.Uf1.Strip.Fader.Touch");
            controlGroup.AddControl("Evratix.Uf1.Strip.Fader.Position");
            controlGroup.AddControl("Evratix.Uf1.Strip.FlipSwitch");
            controlGroup.AddControl("Evratix.Uf1.Strip.MasterLockSwitch");
        }

        /// <summary>
        /// Fifteen central-area controls: the channel encoder, general mode and bank switches, the
        /// jog wheel and the cursor keys.
        /// </summary>
        private void BuildCentralAreaControlGroup(ControlGroup parentGroup)
        {
            var controlGroup = new ControlGroup("Uf1tile.TestMode.Controls.CentralArea", Uf1TileRegularity, Uf1TileRegular);
            parentGroup.AddControlGroup(controlGroup);

            controlGroup.AddControl("Evratix.Uf1.Channel.Encoder.Switch");
            controlGroup.AddControl("Evratix.Uf1.Channel.Encoder.Position");
            controlGroup.AddControl("Evratix.Uf1.Channel.Encoder.Touch");
            controlGroup.AddControl("Evratix.Uf1.General.VpotModeSwitch");
            // The .PH variant is fifth in the list, and BuildCentralAreaFunctionGroup puts
            // NoFunctionId at that same fifth position.
            controlGroup.AddControl("Evratix.Uf1.General.VpotModeSwitch.PH");
            controlGroup.AddControl("Evratix.Uf1.General.FiveToEightSwitch");
            controlGroup.AddControl("Evratix.Uf1.General.PrevBankSwitch");
            controlGroup.AddControl("Evratix.Uf1.General.NextBankSwitch");
            controlGroup.AddControl("Evratix.Uf1.General.ScrubShuttleSwitch");
            controlGroup.AddControl("Evratix.Uf1.JogWheel.Encoder.Position");
            controlGroup.AddControl("Evratix.Uf1.Cursor.OkSwitch");
            controlGroup.AddControl("Evratix.Uf1.Cursor.UpSwitch");
            controlGroup.AddControl("Evratix.Uf1.Cursor.DownSwitch");
            controlGroup.AddControl("Evratix.Uf1.Cursor.LeftSwitch");
            controlGroup.AddControl("Evratix.Uf1.Cursor.RightSwitch");
        }

        /// <summary>
        /// Fourteen entries: twelve transport switches, then the two foot switches, whose test
        /// functions take the last two positions of the transport function list.
        /// </summary>
        private void BuildTransportKeysControlGroup(ControlGroup parentGroup)
        {
            var controlGroup = new ControlGroup("Uf1tile.TestMode.Controls.Transport", Uf1TileRegularity, Uf1TileRegular);
            parentGroup.AddControlGroup(controlGroup);

            controlGroup.AddControl("Evratix.Uf1.Transport.RewindSwitch");
            controlGroup.AddControl("Evratix.Uf1.Transport.ForwardSwitch");
            controlGroup.AddControl("Evratix.Uf1.Transport.StopSwitch");
            controlGroup.AddControl("Evratix.Uf1.Transport.PlaySwitch");
            controlGroup.AddControl("Evratix.Uf1.Transport.RecordSwitch");
            controlGroup.AddControl("Evratix.Uf1.Transport.PrevOffSwitch");
            controlGroup.AddControl("Evratix.Uf1.Transport.NextReadSwitch");
            controlGroup.AddControl("Evratix.Uf1.Transport.LoopSwitch");
            controlGroup.AddControl("Evratix.Uf1.Transport.MetronomeTrimSwitch");
            controlGroup.AddControl("Evratix.Uf1.Transport.OneLtchSwitch");
            controlGroup.AddControl("Evratix.Uf1.Transport.TwoTchSwitch");
            controlGroup.AddControl("Evratix.Uf1.Transport.ShiftSwitch");
            controlGroup.AddControl("Evratix.Uf1.FootSwitchA");
            controlGroup.AddControl("Evratix.Uf1.FootSwitchB");
        }

        /// <summary>
        /// Twelve test-display controls. The function list follows the same order and pairs each
        /// display with the test function of the physical control it shows; for example, the
        /// small-display fader entry pairs with the fader percentage function.
        /// </summary>
        private void BuildTestModeSpecificControls(ControlGroup parentGroup)
        {
            var controlGroup = new ControlGroup("Uf1tile.TestMode.Controls.TestModeSpecific", Uf1TileRegularity, Uf1TileRegular);
            parentGroup.AddControlGroup(controlGroup);

            // Faces the strip top-switch test function, which is first in
            // BuildTestModeSpecificFunctionGroup.
            controlGroup.AddControl("Evratix.Uf1.SmallDisplay.Test.Border");
            controlGroup.AddControl("Evratix.Uf1.SmallDisplay.Test.FootSwitchA");
            controlGroup.AddControl("Evratix.Uf1.SmallDisplay.Test.FootSwitchB");
            controlGroup.AddControl("Evratix.Uf1.SmallDisplay.Test.StripEncoder");
            controlGroup.AddControl("Evratix.Uf1.SmallDisplay.Test.Fader");
            // Faces the ScreenKey1Switch test function, sixth in that list.
            controlGroup.AddControl("Evratix.Uf1.LargeDisplay.Test.Border");
            controlGroup.AddControl("Evratix.Uf1.LargeDisplay.Test.Channel.Encoder");
            controlGroup.AddControl("Evratix.Uf1.LargeDisplay.Test.JogWheel.Encoder");
            controlGroup.AddControl("Evratix.Uf1.LargeDisplay.Test.ScreenEncoder1");
            controlGroup.AddControl("Evratix.Uf1.LargeDisplay.Test.ScreenEncoder2");
            controlGroup.AddControl("Evratix.Uf1.LargeDisplay.Test.ScreenEncoder3");
            controlGroup.AddControl("Evratix.Uf1.LargeDisplay.Test.ScreenEncoder4");
        }

        /// <summary>
        /// Unlike the other control helpers, creates no child group and adds its 18 controls
        /// straight onto the group it is given.
        /// </summary>
        private void BuildLargeScreenEncodersControlGroup(ControlGroup parentGroup)
        {
            // Large screen controls
            parentGroup.AddControl("Evratix.Uf1.Screen.ScreenKey1Switch");
            parentGroup.AddControl("Evratix.Uf1.Screen.ScreenKey2Switch");
            parentGroup.AddControl("Evratix.Uf1.Screen.ScreenKey3Switch");
            parentGroup.AddControl("Evratix.Uf1.Screen.ScreenKey4Switch");
            // Each screen encoder contributes switch, position and touch in that order, matching
            // the Switch, plain and Touch order of the function entries.
            parentGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder1.Switch");
            parentGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder1.Position");
            parentGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder1.Touch");
            parentGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder2.Switch");
            parentGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder2.Position");
            parentGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder2.Touch");
            parentGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder3.Switch");
            parentGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder3.Position");
            parentGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder3.Touch");
            parentGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder4.Switch");
            parentGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder4.Position");
            parentGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder4.Touch");
            // The page switches end the list and face the last two entries of
            // BuildLargeScreenFunctionGroup.
            parentGroup.AddControl("Evratix.Uf1.General.PrevPageSwitch");
            parentGroup.AddControl("Evratix.Uf1.General.NextPageSwitch");
        }

        /// <summary>
        /// Twenty-seven entries, one per fader strip control in the same order. NoFunctionId fills
        /// the 16 positions of small-display fields that get no test function: position 1 and
        /// positions 3 to 17.
        /// </summary>
        private void BuildFaderStripFunctionGroup(FunctionGroup parentGroup)
        {
            var functionGroup = new FunctionGroup("Uf1tile.TestMode.Functions.Fader", Uf1TileRegularity, Uf1TileRegular);
            parentGroup.AddFunctionGroup(functionGroup);

            // Empty slot facing SmallDisplay.TopMode; the run of NoFunctionId from 180 to 194
            // covers the small-display fields from TopString to LowBarValue.
            functionGroup.AddFunction(NoFunctionId);
            functionGroup.AddFunction("Evratix.Uf1.Strip.TestPushSwitchFunction.TopSwitch");
            functionGroup.AddFunction(NoFunctionId);
            functionGroup.AddFunction(NoFunctionId);
            functionGroup.AddFunction(NoFunctionId);
            functionGroup.AddFunction(NoFunctionId);
            functionGroup.AddFunction(NoFunctionId);
            functionGroup.AddFunction(NoFunctionId);
            functionGroup.AddFunction(NoFunctionId);
            functionGroup.AddFunction(NoFunctionId);
            functionGroup.AddFunction(NoFunctionId);
            functionGroup.AddFunction(NoFunctionId);
            functionGroup.AddFunction(NoFunctionId);
            functionGroup.AddFunction(NoFunctionId);
            functionGroup.AddFunction(NoFunctionId);
            functionGroup.AddFunction(NoFunctionId);
            functionGroup.AddFunction(NoFunctionId);
            // Switch, rotation and touch of the strip encoder, in the order the controls were
            // added.
            functionGroup.AddFunction("Evratix.Uf1.Strip.TestEncoderFunction.Switch");
            functionGroup.AddFunction("Evratix.Uf1.Strip.TestEncoderFunction");
            functionGroup.AddFunction("Evratix.Uf1.Strip.TestEncoderFunction.Touch");
            functionGroup.AddFunction("Evratix.Uf1.Strip.TestPushSwitchFunction.SoloSwitch");
            functionGroup.AddFunction("Evratix.Uf1.Strip.TestPushSwitchFunction.CutSwitch");
            functionGroup.AddFunction("Evratix.Uf1.Strip.TestPushSwitchFunction.SelectSwitch");
            // Added twice so that both the fader touch control and the fader position control have
            // an entry at their positions.
            functionGroup.AddFunction("Evratix.Uf1.Strip.TestFaderFunction");
            functionGroup.AddFunction("Evratix.Uf1.Strip.TestFaderFunction");
            functionGroup.AddFunction("Evratix.Uf1.Strip.TestPushSwitchFunction.FlipSwitch");
            functionGroup.AddFunction("Evratix.Uf1.Strip.TestPushSwitchFunction.MasterLockSwitch");
        }

        /// <summary>
        /// Fifteen entries matching the central-area controls position for position.
        /// </summary>
        private void BuildCentralAreaFunctionGroup(FunctionGroup parentGroup)
        {
            var functionGroup = new FunctionGroup("Uf1tile.TestMode.Functions.CentralArea", Uf1TileRegularity, Uf1TileRegular);
            parentGroup.AddFunctionGroup(functionGroup);

            functionGroup.AddFunction("Evratix.Uf1.Channel.TestEncoderFunction.Encoder.Switch");
            functionGroup.AddFunction("Evratix.Uf1.Channel.TestEncoderFunction.Encoder");
            functionGroup.AddFunction("Evratix.Uf1.Channel.TestEncoderFunction.Encoder.Touch");
            functionGroup.AddFunction("Evratix.Uf1.General.TestPushSwitchFunction.VpotModeSwitch");
            // Empty slot facing VpotModeSwitch.PH, which gets no test function.
            functionGroup.AddFunction(NoFunctionId);
            functionGroup.AddFunction("Evratix.Uf1.General.TestPushSwitchFunction.FiveToEightSwitch");
            functionGroup.AddFunction("Evratix.Uf1.General.TestPushSwitchFunction.PrevBankSwitch");
            functionGroup.AddFunction("Evratix.Uf1.General.TestPushSwitchFunction.NextBankSwitch");
            functionGroup.AddFunction("Evratix.Uf1.General.TestPushSwitchFunction.ScrubShuttleSwitch");
            functionGroup.AddFunction("Evratix.Uf1.JogWheel.TestEncoderFunction.Encoder");
            functionGroup.AddFunction("Evratix.Uf1.Cursor.TestPushSwitchFunction.OkSwitch");
            functionGroup.AddFunction("Evratix.Uf1.Cursor.TestPushSwitchFunction.UpSwitch");
            functionGroup.AddFunction("Evratix.Uf1.Cursor.TestPushSwitchFunction.DownSwitch");
            functionGroup.AddFunction("Evratix.Uf1.Cursor.TestPushSwitchFunction.LeftSwitch");
            functionGroup.AddFunction("Evratix.Uf1.Cursor.TestPushSwitchFunction.RightSwitch");
        }

        /// <summary>
        /// Fourteen entries in the same order as the transport control list.
        /// </summary>
        private void BuildTransportKeysFunctionGroup(FunctionGroup parentGroup)
        {
            var functionGroup = new FunctionGroup("Uf1tile.TestMode.Functions.TransportFunctions", Uf1TileRegularity, Uf1TileRegular);
            parentGroup.AddFunctionGroup(functionGroup);

            functionGroup.AddFunction("Evratix.Uf1.Transport.TestPushSwitchFunction.RewindSwitch");
            functionGroup.AddFunction("Evratix.Uf1.Transport.TestPushSwitchFunction.ForwardSwitch");
            functionGroup.AddFunction("Evratix.Uf1.Transport.TestPushSwitchFunction.StopSwitch");
            functionGroup.AddFunction("Evratix.Uf1.Transport.TestPushSwitchFunction.PlaySwitch");
            functionGroup.AddFunction("Evratix.Uf1.Transport.TestPushSwitchFunction.RecordSwitch");
            functionGroup.AddFunction("Evratix.Uf1.Transport.TestPushSwitchFunction.PrevOffSwitch");
            functionGroup.AddFunction("Evratix.Uf1.Transport.TestPushSwitchFunction.NextReadSwitch");
            functionGroup.AddFunction("Evratix.Uf1.Transport.TestPushSwitchFunction.LoopSwitch");
            functionGroup.AddFunction("Evratix.Uf1.Transport.TestPushSwitchFunction.MetronomeTrimSwitch");
            functionGroup.AddFunction("Evratix.Uf1.Transport.TestPushSwitchFunction.OneLtchSwitch");
            functionGroup.AddFunction("Evratix.Uf1.Transport.TestPushSwitchFunction.TwoTchSwitch");
            functionGroup.AddFunction("Evratix.Uf1.Transport.TestPushSwitchFunction.ShiftSwitch");
            // The foot switch ids have no Transport segment, unlike the twelve entries above,
            // although the foot switches share this group.
            functionGroup.AddFunction("Evratix.Uf1.TestPushSwitchFunction.FootSwitchA");
            functionGroup.AddFunction("Evratix.Uf1.TestPushSwitchFunction.FootSwitchB");
        }

        /// <summary>
        /// Twelve entries matching the test-mode displays. All but the Percentage id also appear in
        /// the fader, transport or large-screen lists, so the same test function is listed in more
        /// than one group.
        /// </summary>
        private void BuildTestModeSpecificFunctionGroup(FunctionGroup parentGroup)
        {
            var functionGroup = new FunctionGroup("Uf1tile.TestMode.Functions.TestModeSpecific", Uf1TileRegularity, Uf1TileRegular);
            parentGroup.AddFunctionGroup(functionGroup);

            functionGroup.AddFunction("Evratix.Uf1.Strip.TestPushSwitchFunction.TopSwitch");
            functionGroup.AddFunction("Evratix.Uf1.TestPushSwitchFunction.FootSwitchA");
            functionGroup.AddFunction("Evratix.Uf1.TestPushSwitchFunction.FootSwitchB");
            functionGroup.AddFunction("Evratix.Uf1.Strip.TestEncoderFunction");
            // The only .Percentage id here, facing the small-display fader test control.
            functionGroup.AddFunction("Evratix.Uf1.Strip.TestFaderFunction.Percentage");
            // Faces the large-display border test control, so that display follows screen key 1.
            functionGroup.AddFunction("Evratix.Uf1.Screen.TestPushSwitchFunction.ScreenKey1Switch");
            functionGroup.AddFunction("Evratix.Uf1.Channel.TestEncoderFunction.Encoder");
            functionGroup.AddFunction("Evratix.Uf1.JogWheel.TestEncoderFunction.Encoder");
            functionGroup.AddFunction("Evratix.Uf1.Screen.TestEncoderFunction.Encoder1");
            functionGroup.AddFunction("Evratix.Uf1.Screen.TestEncoderFunction.Encoder2");
            functionGroup.AddFunction("Evratix.Uf1.Screen.TestEncoderFunction.Encoder3");
            functionGroup.AddFunction("Evratix.Uf1.Screen.TestEncoderFunction.Encoder4");
        }

        /// <summary>
        /// Adds straight onto the given group, matching BuildLargeScreenEncodersControlGroup, with
        /// 18 entries in the same order as those controls.
        /// </summary>
        private void BuildLargeScreenFunctionGroup(FunctionGroup parentGroup)
        {
            parentGroup.AddFunction("Evratix.Uf1.Screen.TestPushSwitchFunction.ScreenKey1Switch");
            parentGroup.AddFunction("Evratix.Uf1.Screen.TestPushSwitchFunction.ScreenKey2Switch");
            parentGroup.AddFunction("Evratix.Uf1.Screen.TestPushSwitchFunction.ScreenKey3Switch");
            parentGroup.AddFunction("Evratix.Uf1.Screen.TestPushSwitchFunction.ScreenKey4Switch");
            // Each screen encoder appears as Switch, plain id and Touch, facing its switch,
            // position and touch controls.
            parentGroup.AddFunction("Evratix.Uf1.Screen.TestEncoderFunction.Encoder1.Switch");
            parentGroup.AddFunction("Evratix.Uf1.Screen.TestEncoderFunction.Encoder1");
            parentGroup.AddFunction("Evratix.Uf1.Screen.TestEncoderFunction.Encoder1.Touch");
            parentGroup.AddFunction("Evratix.Uf1.Screen.TestEncoderFunction.Encoder2.Switch");
            parentGroup.AddFunction("Evratix.Uf1.Screen.TestEncoderFunction.Encoder2");
            parentGroup.AddFunction("Evratix.Uf1.Screen.TestEncoderFunction.Encoder2.Touch");
            parentGroup.AddFunction("Evratix.Uf1.Screen.TestEncoderFunction.Encoder3.Switch");
            parentGroup.AddFunction("Evratix.Uf1.Screen.TestEncoderFunction.Encoder3");
            parentGroup.AddFunction("Evratix.Uf1.Screen.TestEncoderFunction.Encoder3.Touch");
            parentGroup.AddFunction("Evratix.Uf1.Screen.TestEncoderFunction.Encoder4.Switch");
            parentGroup.AddFunction("Evratix.Uf1.Screen.TestEncoderFunction.Encoder4");
            parentGroup.AddFunction("Evratix.Uf1.Screen.TestEncoderFunction.Encoder4.Touch");
            // The last two entries face the previous-page and next-page switches, which end the
            // large-screen control list.
            parentGroup.AddFunction("Evratix.Uf1.General.TestPushSwitchFunction.PrevPageSwitch");
            parentGroup.AddFunction("Evratix.Uf1.General.TestPushSwitchFunction.NextPageSwitch");
        }
    }
}
