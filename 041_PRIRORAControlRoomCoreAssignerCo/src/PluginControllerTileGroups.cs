/*
 * Builds the assigner layout for a plugin controller tile. It pairs named hardware controls with
 * function ids, and does the same for a hardware-test tree and a meter-calibration tree. Each list
 * is kept in step by position: the five top-level slots OneToOne, TileFuncToCoreCon, System,
 * ChannelStrip and BusComp recur in every tree, and NoFunctionId entries or blank groups hold any
 * slot that has nothing to drive. It also creates the helper functions those lists name, and the
 * swappers and radio groups that later put plugin-specific or mode-specific function groups into
 * named swap points. Most links are made by id string alone, so a name used in one method must
 * match the id created in another.
 */
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.ControlRoomCore.AssignerConfig.PluginMixer;
using PRIRORA.ControlRoomCore.Plugin;
using PRIRORA.ControlRoomCore.Plugin.Layering;
using PRIRORA.ControlRoomCore.Plugin.PluginManagement;
using PRIRORA.DisplayUtils;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig {
    /// <summary>
    /// Overrides the four GroupBuilder hooks: controls, functions, helper functions and selection
    /// functions. BuildChannelStripFunctionGroup and BuildBusCompFunctionGroup are not called from
    /// those hooks directly. They are reached through the swapper lambdas in
    /// BuildSelectionFunctions, which pass the regularity and regular of the plugin being selected.
    /// </summary>
    public class PluginControllerTileGroups : GroupBuilder {
        /// <summary>
        /// Shared by every instance and fixed at Information level. Only BuildControlGroups,
        /// BuildFunctionGroups and BuildTestFunctionGroups write to it, each logging one line when
        /// entered.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource( "PluginControllerGroups", SourceLevels.Information );

        /// <summary>
        /// Regularity for everything that belongs to the tile itself: every group root and every
        /// helper built with TileRegularity. Channel strip and bus comp function groups instead
        /// take whatever regularity their swapper supplies, such as DawNative.
        /// </summary>
        private const AssignerRegularity TileRegularity = AssignerRegularity.Custom1;
        /// <summary>
        /// Regular value for the tile-level FunctionIds and ControlIds created in the helper
        /// builders. The group builders instead compute their regular with
        /// AssignerRegularityHelper.Min(TileRegularity), so the two values come from different
        /// places.
        /// </summary>
        private const int TileRegular = 1;

        /// <summary>
        /// Static, so one ganger is shared by every instance of this builder. Each call to
        /// BuildChannelStripHelperFunctions adds a new FunctionSelectorAdjuster to it. Building the
        /// channel strip group for three regularities therefore leaves three adjusters in the
        /// ganger.
        /// </summary>
        private static readonly FunctionSelectorAdjusterGanger s_functionSelectorAdjusterGanger
                        = new FunctionSelectorAdjusterGanger();

        /// <summary>
        /// Builds the root control group and attaches the five child groups in a fixed order.
        /// BuildFunctionGroups, BuildTestFunctionGroups and BuildMeterCalibrationFunctionGroups
        /// each supply a matching entry or blank for every one of these five children, in the same
        /// order.
        /// </summary>
        protected override void BuildControlGroups() {
            s_trace.TraceEvent( TraceEventType.Information, 0, "BuildControlGroups called." );

            AssignerRegularity curRegularity = TileRegularity;
            // Every child group built below inherits this regularity and regular, unless a control
            // is given its own. The PerConsole controls given regular 1 are one such case.
            int curRegular = AssignerRegularityHelper.Min( curRegularity );

            ControlGroup controlGroup = new ControlGroup( "PluginController.Controls", curRegularity, curRegular );

            controlGroup.AddControlGroup( BuildOneToOneControlGroup( curRegularity, curRegular ) );
            controlGroup.AddControlGroup( BuildTileFuncToCoreConControlGroup( curRegularity, curRegular ) );
            controlGroup.AddControlGroup( BuildSystemControlGroup( curRegularity, curRegular ) );

            // Channel strip and bus comp controls are fixed here for every plugin. On the function
            // side these two slots are blank swap points, ChanStripPlugin and BusCompPlugin, and
            // the RegularityRegularGroupSwapper instances fill them for the selected plugin.
            controlGroup.AddControlGroup( BuildChannelStripControlGroup( curRegularity, curRegular ) );
            controlGroup.AddControlGroup( BuildBusCompControlGroup( curRegularity, curRegular ) );

        }

        /// <summary>
        /// Builds three separate roots in turn: the test tree, the meter-calibration tree, and the
        /// main PluginController.Functions tree. Only the main tree has named swap points for
        /// plugin groups. The other two describe the five slots with fixed content or blanks.
        /// </summary>
        protected override void BuildFunctionGroups() {
            s_trace.TraceEvent( TraceEventType.Information, 0, "BuildFunctionGroups called." );

            // Builds the test tree first, with its own root named PluginController.TestFunctions.
            // This call does not depend on curRegularity or curRegular below, because the test
            // method computes its own pair from TileRegularity.
            BuildTestFunctionGroups();

            AssignerRegularity curRegularity = TileRegularity;
            int curRegular = AssignerRegularityHelper.Min( curRegularity );

            // Receives the same regularity and regular as the main tree, so its root
            // PluginController.MeterCalibrationFunctions sits at the same level as
            // PluginController.Functions.
            BuildMeterCalibrationFunctionGroups( curRegularity, curRegular );

            FunctionGroup functionGroup = new FunctionGroup( "PluginController.Functions", curRegularity, curRegular );

            functionGroup.AddFunctionGroup( BuildOneToOneFunctionGroup( curRegularity, curRegular ) );
            functionGroup.AddFunctionGroup( BuildTileFuncToCoreConFunctionGroup( curRegularity, curRegular ) );
            functionGroup.AddFunctionGroup( BuildSystemFunctionGroup( curRegularity, curRegular ) );

            // These two blanks reserve the ChannelStrip and BusComp slots. In
            // BuildSelectionFunctions, the swappers are given this root's id
            // (PluginController.Functions with TileRegularity), the swap point names
            // ChanStripPlugin and BusCompPlugin, and a lambda that builds the replacement group.
            // If a swap point string is renamed here, the swapper strings must change with it.
            functionGroup.AddBlankFunctionGroup( swapPoint:"ChanStripPlugin" );
            functionGroup.AddBlankFunctionGroup( swapPoint:"BusCompPlugin" );

        }

        #region Control Builders
        /// <summary>
        /// Holds two display controls. By position they pair with ChanStripValueDisplay and
        /// BusCompValueDisplay in BuildOneToOneFunctionGroup. The test tree puts NoFunctionId in
        /// both of these slots.
        /// </summary>
        private ControlGroup BuildOneToOneControlGroup( AssignerRegularity regularity, int regular ) {
            ControlGroup ret = new ControlGroup( "PluginController.Controls.OneToOne", regularity, regular );

            // 007's PluginTileDisplay makes the screen's display controls per console, regular 1.
            ret.AddControl( "Logitonix.Pic.Screen.Display.ChanValueText", AssignerRegularity.PerConsole, 1 );
            ret.AddControl( "Logitonix.Pic.Screen.Display.CompValueText", AssignerRegularity.PerConsole, 1 );

            return ret;
        }

        /// <summary>
        /// Six controls: two cancellers, then four AlwaysPresent adaptors. They pair in order with
        /// the six entries of BuildTileFuncToCoreConFunctionGroup. The two canceller ControlIds are
        /// constructed in BuildHelperFunctions, and the AlwaysPresent ControlIds in
        /// BuildStraightThroughMeterCalibrationHelpers, all with TileRegularity and TileRegular.
        /// </summary>
        private ControlGroup BuildTileFuncToCoreConControlGroup( AssignerRegularity regularity, int regular ) {
            ControlGroup ret = new ControlGroup( "PluginController.Controls.TileFuncToCoreCon", regularity, regular );

            ret.AddControl( "ChanStripTempValuePluginSelectDisplayCanceller" );
            ret.AddControl( "BusCompTempValuePluginSelectDisplayCanceller" );

            // The order here (Active, Up, Down, SelectedMeter) follows the function list at
            // BuildTileFuncToCoreConFunctionGroup, not the idList order in
            // BuildStraightThroughMeterCalibrationHelpers. The function list is the one these
            // slots pair with.
            ret.AddControl( "AlwaysPresent.MeterCalibrationActive" );
            ret.AddControl( "AlwaysPresent.NudgeMeterCalibrationUp" );
            ret.AddControl( "AlwaysPresent.NudgeMeterCalibrationDown" );
            ret.AddControl( "AlwaysPresent.CalibrationSelectedMeter" );

            return ret;
        }

        /// <summary>
        /// 21 direct controls, followed by three subgroups: mode swap, LCD test and presets. The
        /// function side matches this shape with 21 functions and then three blank groups, with
        /// swap points LCDMode, null and PresetsBrowseMode. The test tree uses 21 entries and then
        /// modeLcdGroup, lcdTestGroup and a blank.
        /// </summary>
        private ControlGroup BuildSystemControlGroup( AssignerRegularity regularity, int regular ) {
            ControlGroup ret = new ControlGroup( "PluginController.Controls.System", regularity, regular );

            // Slot 1 of the System group. The main tree pairs it with GroupBuilder.LedOffId.
            // BuildTestFunctionGroups pairs it with GroupBuilder.LedOnId, so the same control
            // shows opposite fixed states in the two trees.
            ret.AddControl( "Logitonix.Pic.Screen.TestModeActive", AssignerRegularity.PerConsole, 1 );

            ret.AddControl( "Logitonix.Pic.Screen.ScreenSaverActive", AssignerRegularity.PerConsole, 1 );
            // Slots 3 to 5 (RoutingSwitch, BusCompLed, PresetsSwitch) pair with the radio
            // functions SelectRouting, SelectBusComp and SelectPresets. Those radio functions are
            // created in BuildSelectionFunctions. Slots 6 and 7 pair with the PluginMixer GUI and
            // zoom functions.
            ret.AddControl( "Logitonix.Pic.Screen.RoutingSwitch" );
            ret.AddControl( "Logitonix.Pic.Screen.BusCompLed" );
            ret.AddControl( "Logitonix.Pic.Screen.PresetsSwitch" );
            ret.AddControl( "Logitonix.Pic.Screen.ControlRoomSwitch" );
            ret.AddControl( "Logitonix.Pic.Screen.SearchSwitch" );

            // Slot 8. It pairs with InputNotifySelectChanStrip, which BuildHelperFunctions creates
            // to wrap the channel strip scroller's scroll function. In the test tree it pairs with
            // TestEncoderFunction.Screen.ChannelEncoder.
            ret.AddControl( "Logitonix.Pic.Screen.ChannelEncoder.Position" );

            // Slots 9 and 10 pair with ScreenChanStripSelectionList and
            // ScreenBusCompSelectionList. These are the list ids given to the two
            // SelectedPluginScroller instances. RoutingOrder, slot 11, pairs with
            // SelectedChanStrip.Routing.
            ret.AddControl( "Logitonix.Pic.Screen.Display.ChanMenuStrings", AssignerRegularity.PerConsole, 1 );
            ret.AddControl( "Logitonix.Pic.Screen.Display.CompMenuStrings", AssignerRegularity.PerConsole, 1 );

            ret.AddControl( "Logitonix.Pic.Screen.Display.RoutingOrder", AssignerRegularity.PerConsole, 1 );

            // These two flags pair with SelectedChanStripBeingAdjusted and
            // SelectedBusCompBeingAdjusted. Those are the third ids passed to the two
            // InputNotifyStraightThroughFunction instances in BuildHelperFunctions.
            ret.AddControl( "Logitonix.Pic.Screen.Display.ChanStripSelectActiveFlag", AssignerRegularity.PerConsole, 1 );
            ret.AddControl( "Logitonix.Pic.Screen.Display.BusCompSelectActiveFlag", AssignerRegularity.PerConsole, 1 );

            ret.AddControl( "Logitonix.Pic.Screen.Display.TransportStopActiveFlag", AssignerRegularity.PerConsole, 1 );
            ret.AddControl( "Logitonix.Pic.Screen.Display.TransportPlayActiveFlag", AssignerRegularity.PerConsole, 1 );

            // FineSwitch pairs with Momentary.EncoderFineAdjust and FineAdjustTrigger pairs with
            // EncoderFineAdjust. Both ids come from the SwitchBoolGenericFunction and the
            // LatchToMomentarySwitch built together in BuildHelperFunctions.
            ret.AddControl( "Logitonix.Pic.FineSwitch" );
            ret.AddControl( "Logitonix.Pic.FineAdjustTrigger" );

            // Slots 18 to 21 pair with ExtendedFunctionListAdaptor.Window,
            // SelectedChanStrip.ExtendedFunctionOverallDimmer,
            // SelectedChanStrip.ExtendedFunctionDefaultDimmer and
            // SelectedChanStrip.ExtendedFunction. LedRingDimmer therefore gets the overall dimmer
            // and UnitsAndValueDimmer gets the default dimmer.
            ret.AddControl( "Logitonix.Pic.Screen.Display.ExtendedFunctionsStrings", AssignerRegularity.PerConsole, 1 );

            ret.AddControl( "Logitonix.Pic.Screen.ExtendedFunctionsLedRingDimmer", AssignerRegularity.PerConsole, 1 );
            ret.AddControl( "Logitonix.Pic.Screen.ExtendedFunctionsUnitsAndValueDimmer", AssignerRegularity.PerConsole, 1 );
            ret.AddControl( "Logitonix.Pic.Screen.ExtendedFunctionsPositionControl", AssignerRegularity.PerConsole, 1 );

            // Plugin Mixer Mode Swap controls
            ControlGroup modeSwap = new ControlGroup( "PluginController.Controls.System.ModeSwap", regularity, regular );
            // The function-side counterpart of this subgroup is the LCDMode blank. The radio group
            // in BuildSelectionFunctions fills that blank with one of the six Mode* function
            // groups. Each of those groups lists exactly 11 entries, in the order of the 11
            // controls added here.
            ret.AddControlGroup( modeSwap );

            // The order is fixed for every mode group: BackSwitch, ConfirmSwitch, EncoderSwitch,
            // Encoder.Position, then seven display controls. In ModeRouting, for example,
            // BackSwitch gets SelectBusComp, the next two slots get NoFunctionId, and
            // Encoder.Position gets SelectedChanStrip.ScrollRouting.
            modeSwap.AddControl( "Logitonix.Pic.Screen.BackSwitch" );
            modeSwap.AddControl( "Logitonix.Pic.Screen.ConfirmSwitch" );
            modeSwap.AddControl( "Logitonix.Pic.Screen.EncoderSwitch" );
            modeSwap.AddControl( "Logitonix.Pic.Screen.Encoder.Position" );

            modeSwap.AddControl( "Logitonix.Pic.Screen.Display.GraphicsMode", AssignerRegularity.PerConsole, 1 );
            modeSwap.AddControl( "Logitonix.Pic.Screen.Display.TopString", AssignerRegularity.PerConsole, 1 );
            modeSwap.AddControl( "Logitonix.Pic.Screen.Display.PresetMenuStrings", AssignerRegularity.PerConsole, 1 );
            modeSwap.AddControl( "Logitonix.Pic.Screen.Display.FullMenuStrings", AssignerRegularity.PerConsole, 1 );
            modeSwap.AddControl( "Logitonix.Pic.Screen.Display.ScrollPercentage", AssignerRegularity.PerConsole, 1 );
            modeSwap.AddControl( "Logitonix.Pic.Screen.Display.ReturnText", AssignerRegularity.PerConsole, 1 );
            modeSwap.AddControl( "Logitonix.Pic.Screen.Display.ConfirmFlag", AssignerRegularity.PerConsole, 1 );

            // Lcd test mode controls
            ControlGroup lcdTestMode = new ControlGroup( "PluginController.Controls.System.LcdTest", regularity, regular );
            // The main tree pairs this subgroup with a blank whose swap point is null. The test
            // tree attaches lcdTestGroup here, which has two test push-switch functions for the
            // display's back and confirm switches.
            ret.AddControlGroup( lcdTestMode );

            lcdTestMode.AddControl( "Logitonix.Pic.Screen.Test.DisplayBackSwitch", AssignerRegularity.PerConsole, 1 );
            lcdTestMode.AddControl( "Logitonix.Pic.Screen.Test.DisplayConfirmSwitch", AssignerRegularity.PerConsole, 1 );

            // Presets browser controls
            ControlGroup presets = new ControlGroup( "PluginController.Controls.Presets", regularity, regular );
            // Ten adaptor controls, with no EncoderSwitch entry. This is one fewer than the mode
            // swap list. The PresetsBrowseMode blank on the function side takes one of the three
            // browse groups, and each browse group lists 10 entries in this order.
            ret.AddControlGroup( presets );

            // Each adaptor here is the ControlId side of a StraightThroughFunction in
            // BuildStraightThroughPresetBrowserHelpers. ModePresets maps the physical screen
            // controls to PresetsBrowser.* functions. Each of those functions is paired with one
            // of these adaptors, and the adaptors in turn pair with the active browse group.
            presets.AddControl( "PresetsBrowser.BackSwitchAdaptor" );
            presets.AddControl( "PresetsBrowser.ConfirmSwitchAdaptor" );
            presets.AddControl( "PresetsBrowser.EncoderAdaptor" );
            presets.AddControl( "PresetsBrowser.GraphicsModeAdaptor" );
            presets.AddControl( "PresetsBrowser.TopStringAdaptor" );
            presets.AddControl( "PresetsBrowser.PresetMenuStringsAdaptor" );
            presets.AddControl( "PresetsBrowser.FullMenuStringsAdaptor" );
            presets.AddControl( "PresetsBrowser.ScrollPercentageAdaptor" );
            presets.AddControl( "PresetsBrowser.ReturnTextAdaptor" );
            presets.AddControl( "PresetsBrowser.ConfirmFlagAdaptor" );

            return ret;
        }

        /// <summary>
        /// 54 direct controls followed by the selected-plugin subgroup.
        /// BuildChannelStripFunctionGroup returns exactly 54 functions plus a subgroup, and the
        /// test tree lists 54 entries plus a blank. Adding a control here means adding a matching
        /// slot to both of those lists.
        /// </summary>
        private ControlGroup BuildChannelStripControlGroup( AssignerRegularity regularity, int regular ) {
            ControlGroup ctrlGroup = new ControlGroup( "PluginController.Controls.ChannelStrip", regularity, regular );

            // Each encoder is followed by its dimmer. The dimmers pair with LowPassFreqOut and
            // HighPassFreqOut, the end-zone indicators built by RealToNullValueLed in
            // BuildChannelStripHelperFunctions. The test tree puts NoFunctionId in those two
            // slots.
            ctrlGroup.AddControl( "Logitonix.Pic.LowPassFilterEncoder.Position" );
            ctrlGroup.AddControl( "Logitonix.Pic.LowPassFilter.EncoderDimmer" );
            ctrlGroup.AddControl( "Logitonix.Pic.HighPassFilterEncoder.Position" );
            ctrlGroup.AddControl( "Logitonix.Pic.HighPassFilter.EncoderDimmer" );

            // The HF block pairs in order with HighEqGain, HighEqFreq, HighEqBell and
            // HighEqGainAtZero. The EQ dimmers therefore follow the *AtZero null-point functions.
            // The HMF, LMF and LF blocks repeat the same four-slot pattern, with Q in place of
            // Bell for the mid bands.
            ctrlGroup.AddControl( "Logitonix.Pic.HF.dBEncoder.Position" );
            ctrlGroup.AddControl( "Logitonix.Pic.HF.KHzEncoder.Position" );
            ctrlGroup.AddControl( "Logitonix.Pic.HF.BellSwitch" );
            ctrlGroup.AddControl( "Logitonix.Pic.HF.EncoderDimmer" );

            ctrlGroup.AddControl( "Logitonix.Pic.HMF.dBEncoder.Position" );
            ctrlGroup.AddControl( "Logitonix.Pic.HMF.kHzEncoder.Position" );
            ctrlGroup.AddControl( "Logitonix.Pic.HMF.QEncoder.Position" );
            ctrlGroup.AddControl( "Logitonix.Pic.HMF.EncoderDimmer" );

            // ESwitch is slot 13. The function in that slot depends on the regularity: EqE,
            // EqColour.Switch, or NoFunctionId. InSwitch always pairs with EqIn.
            ctrlGroup.AddControl( "Logitonix.Pic.Eq.ESwitch" );
            ctrlGroup.AddControl( "Logitonix.Pic.Eq.InSwitch" );

            ctrlGroup.AddControl( "Logitonix.Pic.LMF.dBEncoder.Position" );
            ctrlGroup.AddControl( "Logitonix.Pic.LMF.kHzEncoder.Position" );
            ctrlGroup.AddControl( "Logitonix.Pic.LMF.QEncoder.Position" );
            ctrlGroup.AddControl( "Logitonix.Pic.LMF.EncoderDimmer" );

            ctrlGroup.AddControl( "Logitonix.Pic.LF.dBEncoder.Position" );
            ctrlGroup.AddControl( "Logitonix.Pic.LF.kHzEncoder.Position" );
            ctrlGroup.AddControl( "Logitonix.Pic.LF.BellSwitch" );
            ctrlGroup.AddControl( "Logitonix.Pic.LF.EncoderDimmer" );

            // Position, dimmer and meter are slots 23 to 25. They pair with InputTrim,
            // InputTrimAtZero and InputMeterInfo. The output block repeats this with
            // DawFaderLevelOrPluginFaderLevel, its AtZero function and OutputMeterInfo.
            ctrlGroup.AddControl( "Logitonix.Pic.Input.dBEncoder.Position" );
            ctrlGroup.AddControl( "Logitonix.Pic.InputGain.EncoderDimmer" );
            ctrlGroup.AddControl( "Logitonix.Pic.Meter.Input.Signal" );

            ctrlGroup.AddControl( "Logitonix.Pic.Output.dBEncoder.Position" );
            ctrlGroup.AddControl( "Logitonix.Pic.OutputGain.EncoderDimmer" );
            ctrlGroup.AddControl( "Logitonix.Pic.Meter.Output.Signal" );

            // Slots 29 to 35. The ratio and release encoders pair with CompRatio and CompRelease,
            // which get a Real. prefix for some regularities. FastAttack and Peak fall back to
            // NoFunctionId. The comp meter pairs with CompGainMeterInfo.
            ctrlGroup.AddControl( "Logitonix.Pic.Compressor.RatioEncoder.Position" );
            ctrlGroup.AddControl( "Logitonix.Pic.Compressor.ThresholdEncoder.Position" );
            ctrlGroup.AddControl( "Logitonix.Pic.Compressor.ReleaseEncoder.Position" );
            ctrlGroup.AddControl( "Logitonix.Pic.Compressor.FastAttackSwitch" );
            ctrlGroup.AddControl( "Logitonix.Pic.Compressor.PeakSwitch" );
            ctrlGroup.AddControl( "Logitonix.Pic.Compressor.DynamicsInSwitch" );
            ctrlGroup.AddControl( "Logitonix.Pic.Meter.Comp.Signal" );

            // The gate meter comes before the gate encoders, matching GateGainMeterInfo's position
            // ahead of GateRange in the function list. Hold and FastAttack may be NoFunctionId,
            // depending on regularity.
            ctrlGroup.AddControl( "Logitonix.Pic.Meter.Gate.Signal" );
            ctrlGroup.AddControl( "Logitonix.Pic.GateExp.RangeEncoder.Position" );
            ctrlGroup.AddControl( "Logitonix.Pic.GateExp.ThresholdEncoder.Position" );
            ctrlGroup.AddControl( "Logitonix.Pic.GateExp.ReleaseEncoder.Position" );
            ctrlGroup.AddControl( "Logitonix.Pic.GateExp.HoldEncoder.Position" );
            ctrlGroup.AddControl( "Logitonix.Pic.GateExp.ExpSwitch" );
            ctrlGroup.AddControl( "Logitonix.Pic.GateExp.FastAttackSwitch" );

            ctrlGroup.AddControl( "Logitonix.Pic.Channel.PolarityInvertSwitch" );
            ctrlGroup.AddControl( "Logitonix.Pic.Channel.SCListenSwitch" );
            ctrlGroup.AddControl( "Logitonix.Pic.Channel.StripInSwitch" );
            ctrlGroup.AddControl( "Logitonix.Pic.SoloClearSwitch" );
            ctrlGroup.AddControl( "Logitonix.Pic.SoloSwitch" );
            ctrlGroup.AddControl( "Logitonix.Pic.CutSwitch" );

            // The four bypass dimmers pair with Bypass, ChanStripOutOrEqOut, Bypass and
            // ChanStripOutOrDynOut. The filter and trim dimmers follow Bypass directly. The EQ and
            // dynamics dimmers follow OR switches that combine Bypass with EqIn or DynamicsIn.
            ctrlGroup.AddControl( "Logitonix.Pic.FiltersBypassDimmer" );
            ctrlGroup.AddControl( "Logitonix.Pic.EqBypassDimmer" );
            ctrlGroup.AddControl( "Logitonix.Pic.InputOutputTrimsBypassDimmer" );
            ctrlGroup.AddControl( "Logitonix.Pic.DynBypassDimmer" );

            // ChannelTypeText pairs with the regularity-specific LCD name function chosen in the
            // switch of BuildChannelStripFunctionGroup. TopBgColour pairs with
            // HostTrackColour.LedColourType.
            ctrlGroup.AddControl( "Logitonix.Pic.Screen.Display.ChannelTypeText", AssignerRegularity.PerConsole, 1 );
            ctrlGroup.AddControl( "Logitonix.Pic.Screen.Display.TopBgColour" );

            // Selected Plugin control mapping
            ControlGroup selectedPluginCtrlGroup = new ControlGroup( "PluginController.Controls.ChannelStrip.SelectedPluginAdaptors", regularity, regular );
            // Eight adaptor controls. By position they pair with Routing, ScrollRouting,
            // ExtendedFunctions.ScrollSelect, Function1, Function2, Function3, List and
            // ScrollSelect again in the swapped channel strip group.
            ctrlGroup.AddControlGroup( selectedPluginCtrlGroup );

            // The first six ids are the ControlIds of the StraightThroughFunctions in
            // BuildStraightThroughSelectedPluginHelpers. A tile-level SelectedChanStrip.* function
            // is paired with one of these adaptors, and the adaptor with a function in whichever
            // channel strip group is currently swapped in.
            selectedPluginCtrlGroup.AddControl( "RoutingSelectedChanStripAdaptor" );
            selectedPluginCtrlGroup.AddControl( "ScrollRoutingSelectedChanStripAdaptor" );
            selectedPluginCtrlGroup.AddControl( "ExtendedFunctionSelectSelectedChanStripAdaptor" );
            selectedPluginCtrlGroup.AddControl( "ExtendedFunctionSelectedChanStripAdaptor" );
            selectedPluginCtrlGroup.AddControl( "ExtendedFunctionDefaultDimmerSelectedChanStripAdaptor" );
            selectedPluginCtrlGroup.AddControl( "ExtendedFunctionOverallDimmerSelectedChanStripAdaptor" );
            // Both ids begin with ExtendedFunctionListAdaptor, the name given to the
            // StringListWindow in BuildStraightThroughSelectedPluginHelpers. They pair with
            // ExtendedFunctions.List and ExtendedFunctions.ScrollSelect.
            selectedPluginCtrlGroup.AddControl( "ExtendedFunctionListAdaptor.List" );
            selectedPluginCtrlGroup.AddControl( "ExtendedFunctionListAdaptor.VisibleIndex" );

            return ctrlGroup;
        }

        /// <summary>
        /// 13 controls. They pair with the 13 functions of BuildBusCompFunctionGroup, the 13 test
        /// entries, and the 13 calibration entries. The encoders come first, then the in/out
        /// switch, sidechain and mix encoders, meter and backlight, and finally two bypass dimmers.
        /// </summary>
        private ControlGroup BuildBusCompControlGroup( AssignerRegularity regularity, int regular ) {
            ControlGroup ctrlGroup = new ControlGroup( "PluginController.Controls.BusComp", regularity, regular );

            ctrlGroup.AddControl( "Logitonix.Pic.Bus.ThresholdEncoder.Position" );
            ctrlGroup.AddControl( "Logitonix.Pic.Bus.MakeupEncoder.Position" );
            // The makeup dimmer is slot 3. It pairs with MakeupGainAtZero, which
            // BuildBusCompHelperFunctions creates from MakeupGain.
            ctrlGroup.AddControl( "Logitonix.Pic.Bus.MakeupGain.EncoderDimmer" );

            ctrlGroup.AddControl( "Logitonix.Pic.Bus.AttackEncoder.Position" );
            ctrlGroup.AddControl( "Logitonix.Pic.Bus.ReleaseEncoder.Position" );
            ctrlGroup.AddControl( "Logitonix.Pic.Bus.RatioEncoder.Position" );

            ctrlGroup.AddControl( "Logitonix.Pic.Bus.InOutSwitch" );

            ctrlGroup.AddControl( "Logitonix.Pic.Bus.HighPassFilterEncoder.Position" );
            ctrlGroup.AddControl( "Logitonix.Pic.Bus.MixEncoder.Position" );

            // Slots 10 and 11. The bus comp group pairs them with GainReductionMeterInfo and
            // LedOnId. The calibration tree pairs them with MeterCalibrationLevel and LedOnId, so
            // the backlight is on in both.
            ctrlGroup.AddControl( "Logitonix.Pic.Bus.AnalogueMeter" );
            ctrlGroup.AddControl( "Logitonix.Pic.Bus.AnalogueMeter.Backlight" );

            ctrlGroup.AddControl( "Logitonix.Pic.BusCompBypassDimmer" );
            ctrlGroup.AddControl( "Logitonix.Pic.BusCompBypassMeterDimmer" );

            return ctrlGroup;
        }
        #endregion

        #region Function Builders
        /// <summary>
        /// Two functions that match the two OneToOne display controls in order.
        /// </summary>
        private FunctionGroup BuildOneToOneFunctionGroup( AssignerRegularity tileRegularity, int tileRegular ) {
            FunctionGroup ret = new FunctionGroup( "PluginController.Functions.OneToOne", tileRegularity, tileRegular );

            ret.AddFunction( "Logitonix.Pic.Screen.Display.ChanStripValueDisplay" );
            ret.AddFunction( "Logitonix.Pic.Screen.Display.BusCompValueDisplay" );

            return ret;
        }

        /// <summary>
        /// Six entries matching the TileFuncToCoreCon controls. The meter-calibration tree does not
        /// rebuild this list: it reuses it by the group id
        /// PluginController.Functions.TileFuncToCoreCon.
        /// </summary>
        private FunctionGroup BuildTileFuncToCoreConFunctionGroup( AssignerRegularity tileRegularity, int tileRegular ) {
            FunctionGroup ret = new FunctionGroup( "PluginController.Functions.TileFuncToCoreCon", tileRegularity, tileRegular );

            ret.AddFunction( "Logitonix.Pic.Screen.Display.ChanStripValueDisplay" );
            ret.AddFunction( "Logitonix.Pic.Screen.Display.BusCompValueDisplay" );

            // These four ids have no AlwaysPresent. prefix. The AlwaysPresent.* functions built in
            // BuildStraightThroughMeterCalibrationHelpers are separate ids.
            ret.AddFunction( "MeterCalibrationActive" );
            ret.AddFunction( "NudgeMeterCalibrationUp" );
            ret.AddFunction( "NudgeMeterCalibrationDown" );
            ret.AddFunction( "CalibrationSelectedMeter" );

            return ret;
        }

        /// <summary>
        /// Lists 21 functions in the order of the System controls. It then adds three blank groups,
        /// plus Mode* and browse groups that are not attached to ret. Those groups are picked up by
        /// name by the radio groups in BuildSelectionFunctions.
        /// </summary>
        private FunctionGroup BuildSystemFunctionGroup( AssignerRegularity tileRegularity, int tileRegular ) {
            FunctionGroup ret = new FunctionGroup( "PluginController.Functions.System", tileRegularity, tileRegular );

            ret.AddFunction( GroupBuilder.LedOffId );

            // An explicit regularity overrides the group's TileRegularity for this one entry. The
            // screen saver state comes from Base 0, the GUI opener from My1Gui, and zoom, stop and
            // play from TileMatrix, each with regular 0.
            ret.AddFunction( "InputManager.TileScreenSaverState.State", AssignerRegularity.Base, 0, 0 );

            // SelectRouting, SelectBusComp and SelectPresets are created by the main-menu
            // RadioGroupSelectionFunctions. Pressing one selects the matching Mode* group into the
            // LCDMode blank.
            ret.AddFunction( "SelectRouting" );
            ret.AddFunction( "SelectBusComp" );
            ret.AddFunction( "SelectPresets" );
            ret.AddFunction( "Open PluginMixer GUI", AssignerRegularity.My1Gui, 0, 0 );

            ret.AddFunction( "ZoomPluginMixerPage", AssignerRegularity.TileMatrix, 0, 0 );

            // The notify function sits on the channel encoder, and the two selection lists drive
            // the channel and comp menu strings. The two BeingAdjusted ids are outputs of the
            // notify functions and drive the select-active flags.
            ret.AddFunction( "InputNotifySelectChanStrip" );
            ret.AddFunction( "ScreenChanStripSelectionList" );
            ret.AddFunction( "ScreenBusCompSelectionList" );
            ret.AddFunction( "SelectedChanStrip.Routing" );
            ret.AddFunction( "SelectedChanStripBeingAdjusted" );
            ret.AddFunction( "SelectedBusCompBeingAdjusted" );

            // PluginMixer.Stop and Play are also listed in ModeTransport, on its back and confirm
            // slots.
            ret.AddFunction( "PluginMixer.Stop", AssignerRegularity.TileMatrix, 0, 0 );
            ret.AddFunction( "PluginMixer.Play", AssignerRegularity.TileMatrix, 0, 0 );

            // Given an explicit trailing 0, unlike the entries around them. These ids match the
            // SwitchBoolGenericFunction and LatchToMomentarySwitch created in
            // BuildHelperFunctions.
            ret.AddFunction( "Momentary.EncoderFineAdjust", tileRegularity, tileRegular, 0 );
            ret.AddFunction( "EncoderFineAdjust", tileRegularity, tileRegular, 0 );

            // Slots 18 to 21. The dimmer order here (overall, then default) matches the control
            // order LedRingDimmer, then UnitsAndValueDimmer.
            ret.AddFunction( "ExtendedFunctionListAdaptor.Window" );
            ret.AddFunction( "SelectedChanStrip.ExtendedFunctionOverallDimmer" );
            ret.AddFunction( "SelectedChanStrip.ExtendedFunctionDefaultDimmer" );
            ret.AddFunction( "SelectedChanStrip.ExtendedFunction" );

            // Lcd mode control...
            ret.AddBlankFunctionGroup( swapPoint:"LCDMode" );

            // Plugin Mixer Mode Swap controls
            FunctionGroup modeBusComp = new FunctionGroup( "PluginController.Functions.System.ModeBusComp", tileRegularity, tileRegular );
            // ModeBusComp is never added to ret. It is reached through its name in the main-menu
            // radio group. Its slots are: back to the SelectExtendedFunctions forwarder, confirm
            // to nothing, encoder switch to SelectTransport, and encoder to
            // InputNotifySelectBusComp. These are followed by the main layout, the MAIN title, and
            // five NoFunctionIds.
            modeBusComp.AddFunction( "SelectExtendedFunctions" );
            modeBusComp.AddFunction( GroupBuilder.NoFunctionId );
            modeBusComp.AddFunction( "SelectTransport" );
            modeBusComp.AddFunction( "InputNotifySelectBusComp" );
            
            // Uc1LcdLayoutMain and Uc1LcdTitleMain are ReadonlyEnumAssignerFunction and
            // ReadonlyStringAssignerFunction constants built in BuildConstantHelperFunctions. They
            // feed the GraphicsMode and TopString slots. Every Mode* group uses its own layout and
            // title pair in these two positions.
            modeBusComp.AddFunction( "Uc1LcdLayoutMain", AssignerRegularity.TileMatrix, 0, 0 );
            modeBusComp.AddFunction( "Uc1LcdTitleMain", AssignerRegularity.TileMatrix, 0, 0 );

            // These five NoFunctionIds cover PresetMenuStrings through ConfirmFlag, keeping the
            // group at the 11 entries the mode swap controls expect.
            modeBusComp.AddFunction( GroupBuilder.NoFunctionId );
            modeBusComp.AddFunction( GroupBuilder.NoFunctionId );
            modeBusComp.AddFunction( GroupBuilder.NoFunctionId );
            modeBusComp.AddFunction( GroupBuilder.NoFunctionId );
            modeBusComp.AddFunction( GroupBuilder.NoFunctionId );

            // Routing mode. Back returns to SelectBusComp, confirm and the encoder switch do
            // nothing, and the encoder scrolls routing on the selected channel strip. The layout
            // is ExtendedFunctionsNoPercent.
            FunctionGroup modeRouting = new FunctionGroup( "PluginController.Functions.System.ModeRouting", tileRegularity, tileRegular );
            modeRouting.AddFunction( "SelectBusComp" );
            modeRouting.AddFunction( GroupBuilder.NoFunctionId );
            modeRouting.AddFunction( GroupBuilder.NoFunctionId );
            modeRouting.AddFunction( "SelectedChanStrip.ScrollRouting" );

            modeRouting.AddFunction( "Uc1LcdLayoutRouting", AssignerRegularity.TileMatrix, 0, 0 );
            modeRouting.AddFunction( "Uc1LcdTitleRouting", AssignerRegularity.TileMatrix, 0, 0 );

            modeRouting.AddFunction( GroupBuilder.NoFunctionId );
            modeRouting.AddFunction( GroupBuilder.NoFunctionId );
            modeRouting.AddFunction( GroupBuilder.NoFunctionId );
            modeRouting.AddFunction( GroupBuilder.NoFunctionId );
            modeRouting.AddFunction( GroupBuilder.NoFunctionId );

            // Confirm appears twice so that both ConfirmSwitch and EncoderSwitch confirm. That
            // makes 11 entries, which are then funnelled into the 10 PresetsBrowser adaptors.
            // Every entry here is a straight-through function, so the active PresetsBrowseMode
            // group decides what each one does.
            FunctionGroup modePresets = new FunctionGroup( "PluginController.Functions.System.ModePresets", tileRegularity, tileRegular );
            modePresets.AddFunction( "PresetsBrowser.BackSwitch" );
            modePresets.AddFunction( "PresetsBrowser.ConfirmSwitch" );
            modePresets.AddFunction( "PresetsBrowser.ConfirmSwitch" );
            modePresets.AddFunction( "PresetsBrowser.Encoder" );

            modePresets.AddFunction( "PresetsBrowser.GraphicsMode" );
            modePresets.AddFunction( "PresetsBrowser.TopString" );
            modePresets.AddFunction( "PresetsBrowser.PresetMenuStrings" );
            modePresets.AddFunction( "PresetsBrowser.FullMenuStrings" );
            modePresets.AddFunction( "PresetsBrowser.ScrollPercentage" );
            modePresets.AddFunction( "PresetsBrowser.ReturnText" );
            modePresets.AddFunction( "PresetsBrowser.ConfirmFlag" );

            // Transport mode. Back and confirm become Stop and Play, the encoder switch returns to
            // SelectBusComp, and the encoder drives PluginMixer.NavModeEncoder.
            FunctionGroup modeTransport = new FunctionGroup( "PluginController.Functions.System.ModeTransport", tileRegularity, tileRegular );

            modeTransport.AddFunction( "PluginMixer.Stop", AssignerRegularity.TileMatrix, 0, 0 );
            modeTransport.AddFunction( "PluginMixer.Play", AssignerRegularity.TileMatrix, 0, 0 );

            modeTransport.AddFunction( "SelectBusComp" );
            modeTransport.AddFunction( "PluginMixer.NavModeEncoder", AssignerRegularity.TileMatrix, 0, 0 );

            modeTransport.AddFunction( "Uc1LcdLayoutTransport", AssignerRegularity.TileMatrix, 0, 0 );
            modeTransport.AddFunction( "Uc1LcdTitleTransport", AssignerRegularity.TileMatrix, 0, 0 );

            modeTransport.AddFunction( GroupBuilder.NoFunctionId );
            modeTransport.AddFunction( GroupBuilder.NoFunctionId );
            modeTransport.AddFunction( GroupBuilder.NoFunctionId );
            modeTransport.AddFunction( GroupBuilder.NoFunctionId );
            modeTransport.AddFunction( GroupBuilder.NoFunctionId );

            // Confirm and the encoder switch both select ModeExtendedFunctionsAdj. The encoder
            // moves the selection through SelectedChanStrip.ExtendedFunctionSelect.
            FunctionGroup modeExtFunctionsSel = new FunctionGroup( "PluginController.Functions.System.ModeExtendedFunctionsSel", tileRegularity, tileRegular );
            modeExtFunctionsSel.AddFunction( "SelectBusComp" );
            modeExtFunctionsSel.AddFunction( "SelectExtendedFunctionsAdj" );
            modeExtFunctionsSel.AddFunction( "SelectExtendedFunctionsAdj" );
            modeExtFunctionsSel.AddFunction( "SelectedChanStrip.ExtendedFunctionSelect" );

            modeExtFunctionsSel.AddFunction( "Uc1LcdLayoutExtendedFunctions", AssignerRegularity.TileMatrix, 0, 0 );
            modeExtFunctionsSel.AddFunction( "Uc1LcdTitleExtendedFunctions", AssignerRegularity.TileMatrix, 0, 0 );

            modeExtFunctionsSel.AddFunction( GroupBuilder.NoFunctionId );
            modeExtFunctionsSel.AddFunction( GroupBuilder.NoFunctionId );
            modeExtFunctionsSel.AddFunction( GroupBuilder.NoFunctionId );
            modeExtFunctionsSel.AddFunction( GroupBuilder.NoFunctionId );
            modeExtFunctionsSel.AddFunction( GroupBuilder.NoFunctionId );

            // Mirrors the Sel group. Here confirm and the encoder switch go back to
            // ModeExtendedFunctionsSel, and the encoder adjusts
            // SelectedChanStrip.ExtendedFunction. The final entry is LedOnId rather than
            // NoFunctionId, so the ConfirmFlag slot is lit only in this mode.
            FunctionGroup modeExtFunctionsAdj = new FunctionGroup( "PluginController.Functions.System.ModeExtendedFunctionsAdj", tileRegularity, tileRegular );
            modeExtFunctionsAdj.AddFunction( "SelectBusComp" );
            modeExtFunctionsAdj.AddFunction( "SelectExtendedFunctionsSel" );
            modeExtFunctionsAdj.AddFunction( "SelectExtendedFunctionsSel" );
            modeExtFunctionsAdj.AddFunction( "SelectedChanStrip.ExtendedFunction" );

            modeExtFunctionsAdj.AddFunction( "Uc1LcdLayoutExtendedFunctions", AssignerRegularity.TileMatrix, 0, 0 );
            modeExtFunctionsAdj.AddFunction( "Uc1LcdTitleExtendedFunctions", AssignerRegularity.TileMatrix, 0, 0 );

            modeExtFunctionsAdj.AddFunction( GroupBuilder.NoFunctionId );
            modeExtFunctionsAdj.AddFunction( GroupBuilder.NoFunctionId );
            modeExtFunctionsAdj.AddFunction( GroupBuilder.NoFunctionId );
            modeExtFunctionsAdj.AddFunction( GroupBuilder.NoFunctionId );
            modeExtFunctionsAdj.AddFunction( GroupBuilder.LedOnId );

            // Pairs with the LCD test control subgroup and has no swap point, so the main tree
            // never places functions there.
            ret.AddBlankFunctionGroup( swapPoint:null );

            // Presets Browse Mode controls
            ret.AddBlankFunctionGroup( swapPoint:"PresetsBrowseMode" );

            // Ten entries matching the presets adaptor order. Back returns to SelectBusComp,
            // confirm and the encoder go to the PresetTypeSelector's select and scroller ids, and
            // PresetTypeDisplayList falls on the PresetMenuStrings slot. The last four slots are
            // empty.
            FunctionGroup presetTypes = new FunctionGroup( "PluginController.Functions.System.BrowsePresetTypes", tileRegularity, tileRegular );
            presetTypes.AddFunction( "SelectBusComp" );
            presetTypes.AddFunction( "PresetTypeSelect" );
            presetTypes.AddFunction( "PresetTypeScroller" );

            presetTypes.AddFunction( "Uc1LcdLayoutPresets", AssignerRegularity.TileMatrix, 0, 0 );
            presetTypes.AddFunction( "Uc1LcdTitlePresets", AssignerRegularity.TileMatrix, 0, 0 );

            presetTypes.AddFunction( "PresetTypeDisplayList" );

            presetTypes.AddFunction( GroupBuilder.NoFunctionId );
            presetTypes.AddFunction( GroupBuilder.NoFunctionId );
            presetTypes.AddFunction( GroupBuilder.NoFunctionId );
            presetTypes.AddFunction( GroupBuilder.NoFunctionId );

            // Every id has a .ChannelStrip suffix. Slot 6 (PresetMenuStrings) is empty and the
            // folder list goes to slot 7 (FullMenuStrings), with the layout set to Menu0 through
            // Uc1LcdLayoutFullMenu. The bus comp group below repeats this with a .BusCompressor
            // suffix.
            FunctionGroup presetFolderChanStrip = new FunctionGroup( "PluginController.Functions.System.BrowseChanStripPresetFolders", tileRegularity, tileRegular );
            presetFolderChanStrip.AddFunction( "NavigateBack.ChannelStrip" );
            presetFolderChanStrip.AddFunction( "SelectConfirm.ChannelStrip" );
            presetFolderChanStrip.AddFunction( "PresetScrollDelta.ChannelStrip" );

            presetFolderChanStrip.AddFunction( "Uc1LcdLayoutFullMenu", AssignerRegularity.TileMatrix, 0, 0 );
            presetFolderChanStrip.AddFunction( "HeaderString.ChannelStrip" );
            presetFolderChanStrip.AddFunction( GroupBuilder.NoFunctionId );
            presetFolderChanStrip.AddFunction( "PresetDisplayList.ChannelStrip" );
            presetFolderChanStrip.AddFunction( "ScrollPercentage.ChannelStrip" );
            presetFolderChanStrip.AddFunction( "ReturnString.ChannelStrip" );
            presetFolderChanStrip.AddFunction( "ConfirmFlag.ChannelStrip" );

            FunctionGroup presetFolderBusComp = new FunctionGroup( "PluginController.Functions.System.BrowseBusCompPresetFolders", tileRegularity, tileRegular );
            presetFolderBusComp.AddFunction( "NavigateBack.BusCompressor" );
            presetFolderBusComp.AddFunction( "SelectConfirm.BusCompressor" );
            presetFolderBusComp.AddFunction( "PresetScrollDelta.BusCompressor" );

            presetFolderBusComp.AddFunction( "Uc1LcdLayoutFullMenu", AssignerRegularity.TileMatrix, 0, 0 );
            presetFolderBusComp.AddFunction( "HeaderString.BusCompressor" );
            presetFolderBusComp.AddFunction( GroupBuilder.NoFunctionId );
            presetFolderBusComp.AddFunction( "PresetDisplayList.BusCompressor" );
            presetFolderBusComp.AddFunction( "ScrollPercentage.BusCompressor" );
            presetFolderBusComp.AddFunction( "ReturnString.BusCompressor" );
            presetFolderBusComp.AddFunction( "ConfirmFlag.BusCompressor" );

            return ret;
        }

        /// <summary>
        /// Rebuilt by the swapper lambda for each selected plugin's regularity and regular. Every
        /// optional feature falls back to NoFunctionId, so the result always holds 54 entries
        /// aligned with the channel strip controls, whatever the regularity.
        /// </summary>
        internal FunctionGroup BuildChannelStripFunctionGroup( AssignerRegularity regularity, int regular ) {
            // must be first
            this.BuildChannelStripHelperFunctions(regularity, regular);

            // The helper call above creates the ids named below for this same regularity:
            // ChanStripOutOrEqOut, ChanStripOutOrDynOut, and the *AtZero and *Out null-point
            // functions.
            FunctionGroup ret = new FunctionGroup( "PluginController.Functions.ChannelStrip", regularity, regular );

            ret.AddFunction( "LowPassFreq" );
            ret.AddFunction( "LowPassFreqOut" );
            ret.AddFunction( "HighPassFreq" );
            ret.AddFunction( "HighPassFreqOut" );

            ret.AddFunction( "HighEqGain" );
            ret.AddFunction( "HighEqFreq" );
            ret.AddFunction( "HighEqBell" );
            ret.AddFunction( "HighEqGainAtZero" );

            ret.AddFunction( "HighMidEqGain" );
            ret.AddFunction( "HighMidEqFreq" );
            ret.AddFunction( "HighMidEqQ" );
            ret.AddFunction( "HighMidEqGainAtZero" );

            // Only one of these three branches runs, so slot 13 always holds exactly one entry. If
            // a regularity has both features, EqE takes precedence.
            if (ChannelStripPathRegularityConfig.HasEqE( regularity ))
                ret.AddFunction( "EqE" );
            else if (ChannelStripPathRegularityConfig.HasEqBrownBlackOrange( regularity ))
                ret.AddFunction( "EqColour.Switch" );
            else
                ret.AddFunction( GroupBuilder.NoFunctionId );

            ret.AddFunction( "EqIn" );

            ret.AddFunction( "LowMidEqGain" );
            ret.AddFunction( "LowMidEqFreq" );
            ret.AddFunction( "LowMidEqQ" );
            ret.AddFunction( "LowMidEqGainAtZero" );

            ret.AddFunction( "LowEqGain" );
            ret.AddFunction( "LowEqFreq" );
            ret.AddFunction( "LowEqBell" );
            ret.AddFunction( "LowEqGainAtZero" );

            ret.AddFunction( "InputTrim" );
            ret.AddFunction( "InputTrimAtZero" );
            ret.AddFunction( "InputMeterInfo" );

            ret.AddFunction( "DawFaderLevelOrPluginFaderLevel" );
            ret.AddFunction( "DawFaderLevelOrPluginFaderLevelAtZero" );
            ret.AddFunction( "OutputMeterInfo" );

            // Picks between two function ids. With HasDiscreteCompRatio(regularity) true, the
            // string becomes "Real.CompRatio"; otherwise it is "CompRatio". CompRelease and
            // GateRelease use the same pattern with their own checks.
            ret.AddFunction( $"{(ChannelStripPathRegularityConfig.HasDiscreteCompRatio( regularity ) ? "Real." : "")}CompRatio" );
            ret.AddFunction( "CompThreshold" );
            ret.AddFunction( $"{(ChannelStripPathRegularityConfig.HasDiscreteCompRelease( regularity ) ? "Real." : "")}CompRelease" );

            // The same HasFastAttack check also decides GateFastAttack further down. A regularity
            // without it therefore leaves both slots 32 and 42 as NoFunctionId.
            if (ChannelStripPathRegularityConfig.HasFastAttack( regularity ))
                ret.AddFunction( "CompFastAttack" );
            else
                ret.AddFunction( GroupBuilder.NoFunctionId );

            if (ChannelStripPathRegularityConfig.HasCompPeak( regularity ))
                ret.AddFunction( "CompPeak" );
            else
                ret.AddFunction( GroupBuilder.NoFunctionId );

            ret.AddFunction( "DynamicsIn" );
            ret.AddFunction( "CompGainMeterInfo" );

            ret.AddFunction( "GateGainMeterInfo" );

            ret.AddFunction( "GateRange" );
            ret.AddFunction( "GateThreshold" );
            ret.AddFunction( $"{(ChannelStripPathRegularityConfig.HasDiscreteGateRelease( regularity ) ? "Real." : "")}GateRelease" );

            if (ChannelStripPathRegularityConfig.HasGateHold( regularity ))
                ret.AddFunction( "GateHold" );
            else
                ret.AddFunction( GroupBuilder.NoFunctionId );

            ret.AddFunction( "GateExpander" );
            if (ChannelStripPathRegularityConfig.HasFastAttack( regularity ))
                ret.AddFunction( "GateFastAttack" );
            else
                ret.AddFunction( GroupBuilder.NoFunctionId );

            ret.AddFunction( "PhaseInvert" );
            ret.AddFunction( "SidechainListen" );
            ret.AddFunction( "ChanStripIn" );
            ret.AddFunction( "SoloClear" );
            ret.AddFunction( "Solo2" );
            ret.AddFunction( "Cut2" );

            // Bypass is added twice, for the filter bypass dimmer and the trims bypass dimmer. The
            // OR switch entries between them light the EQ and dynamics dimmers.
            ret.AddFunction( "Bypass" );

            ret.AddFunction( "ChanStripOutOrEqOut" );
            ret.AddFunction( "Bypass" );

            ret.AddFunction( "ChanStripOutOrDynOut" );
            // Regularities not listed here still get an entry, LcdUnknownChanStripName, so the
            // ChannelTypeText slot is never left out. All four names are TileMatrix functions with
            // regular 0.
            switch (regularity) {
                case AssignerRegularity.DawNative:
                    ret.AddFunction( "LcdChannelStrip2Name", AssignerRegularity.TileMatrix, 0, 0 );
                    break;

                case AssignerRegularity.DawPrirora4B:
                    ret.AddFunction( "Lcd4kBName", AssignerRegularity.TileMatrix, 0, 0 );
                    break;

                case AssignerRegularity.DawPrirora4E:
                    ret.AddFunction( "Lcd4kEName", AssignerRegularity.TileMatrix, 0, 0 );
                    break;

                default:
                    ret.AddFunction( "LcdUnknownChanStripName", AssignerRegularity.TileMatrix, 0, 0 );
                    break;
            }

            ret.AddFunction( "HostTrackColour.LedColourType" );

            // Selected Plugin function mapping
            FunctionGroup selectedPluginFnGroup = new FunctionGroup( "PluginController.Functions.ChannelStrip.SelectedPluginAdaptors", regularity, regular );
            // Added with a null swap point, so this subgroup is a fixed part of every channel
            // strip group. It pairs with the eight selected-plugin adaptor controls.
            ret.AddFunctionGroup( selectedPluginFnGroup, swapPoint:null );

            selectedPluginFnGroup.AddFunction( "Routing" );
            selectedPluginFnGroup.AddFunction( "ScrollRouting" );
            // ExtendedFunctions.ScrollSelect appears twice: on the select adaptor and on the
            // VisibleIndex control. Function1 to Function3 line up with the three ids each
            // AddEntry supplies to the ExtendedFunctions selector adjuster.
            selectedPluginFnGroup.AddFunction( "ExtendedFunctions.ScrollSelect" );
            selectedPluginFnGroup.AddFunction( "ExtendedFunctions.Function1" );
            selectedPluginFnGroup.AddFunction( "ExtendedFunctions.Function2" );
            selectedPluginFnGroup.AddFunction( "ExtendedFunctions.Function3" );
            selectedPluginFnGroup.AddFunction( "ExtendedFunctions.List" );
            selectedPluginFnGroup.AddFunction( "ExtendedFunctions.ScrollSelect" );

            return ret;
        }

        /// <summary>
        /// Rebuilt by the bus comp swapper for the selected plugin's regularity. The helper call
        /// creates MakeupGainAtZero, which this list names, for that regularity.
        /// </summary>
        internal FunctionGroup BuildBusCompFunctionGroup( AssignerRegularity regularity, int regular ) {
            // must be first
            this.BuildBusCompHelperFunctions(regularity, regular);

            FunctionGroup ret = new FunctionGroup( "PluginController.Functions.BusComp", regularity, regular );

            // Thirteen entries in control order. Attack, release and ratio always use their Real.
            // ids here, unlike the channel strip's conditional prefix.
            ret.AddFunction( "Threshold" );
            ret.AddFunction( "MakeupGain" );
            ret.AddFunction( "MakeupGainAtZero" );
            ret.AddFunction( "Real.Attack" );
            ret.AddFunction( "Real.Release" );
            ret.AddFunction( "Real.Ratio" );
            ret.AddFunction( "CompIn" );
            ret.AddFunction( "SidechainHPF" );
            ret.AddFunction( "DryWetMix" );
            ret.AddFunction( "GainReductionMeterInfo" );
            // Fixed on, for the AnalogueMeter.Backlight slot.
            ret.AddFunction( GroupBuilder.LedOnId );

            // Listed twice, once for each of the two bus comp bypass dimmer controls.
            ret.AddFunction( "CompBypass" );
            ret.AddFunction( "CompBypass" );
            return ret;
        }

        /// <summary>
        /// Builds a parallel tree under PluginController.TestFunctions. Each slot pairs a hardware
        /// control with a test push-switch or test encoder function, or with NoFunctionId.
        /// Subgroups are attached with a null swap point, so nothing in this tree is swapped.
        /// </summary>
        void BuildTestFunctionGroups() {
            AssignerRegularity curRegularity = TileRegularity;
            int curRegular = AssignerRegularityHelper.Min( curRegularity );

            s_trace.TraceEvent( TraceEventType.Information, 0, "BuildTestFunctionGroups called." );

            FunctionGroup testFunctionGroup = new FunctionGroup( "PluginController.TestFunctions", curRegularity, curRegular );

            FunctionGroup oneToOneGroup = new FunctionGroup( "PluginController.TestFunctions.OneToOne", curRegularity, curRegular );
            // Both OneToOne display slots are empty in the test tree.
            testFunctionGroup.AddFunctionGroup( functionGroup:oneToOneGroup, swapPoint:null );

            oneToOneGroup.AddFunction( GroupBuilder.NoFunctionId );
            oneToOneGroup.AddFunction( GroupBuilder.NoFunctionId );

            // A blank stands in for the TileFuncToCoreCon slot.
            testFunctionGroup.AddBlankFunctionGroup( swapPoint:null );

            FunctionGroup systemGroup = new FunctionGroup( "PluginController.TestFunctions.System", curRegularity, curRegular );
            testFunctionGroup.AddFunctionGroup( functionGroup:systemGroup, swapPoint:null );

            // 21 entries matching the System controls. Slot 1 is LedOnId, slot 2 forces the screen
            // saver off, and slots 3 to 8 are switch and encoder tests. Note that slot 4 faces the
            // BusCompLed control with the EncoderSwitch test. Slots 9 to 15 are empty, slot 16
            // tests FineSwitch, and slots 17 to 21 are empty.
            systemGroup.AddFunction( GroupBuilder.LedOnId );
            systemGroup.AddFunction( "TileScreenSaverStateOff", AssignerRegularity.TileMatrix, 0, 0 );
            systemGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.Screen.RoutingSwitch" );
            systemGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.Screen.EncoderSwitch" );
            systemGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.Screen.PresetsSwitch" );
            systemGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.Screen.ControlRoomSwitch" );
            systemGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.Screen.SearchSwitch" );
            systemGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.Screen.ChannelEncoder" );
            systemGroup.AddFunction( GroupBuilder.NoFunctionId );
            systemGroup.AddFunction( GroupBuilder.NoFunctionId );
            systemGroup.AddFunction( GroupBuilder.NoFunctionId );
            systemGroup.AddFunction( GroupBuilder.NoFunctionId );
            systemGroup.AddFunction( GroupBuilder.NoFunctionId );
            systemGroup.AddFunction( GroupBuilder.NoFunctionId );
            systemGroup.AddFunction( GroupBuilder.NoFunctionId );
            systemGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.FineSwitch" );
            systemGroup.AddFunction( GroupBuilder.NoFunctionId );
            systemGroup.AddFunction( GroupBuilder.NoFunctionId );
            systemGroup.AddFunction( GroupBuilder.NoFunctionId );
            systemGroup.AddFunction( GroupBuilder.NoFunctionId );
            systemGroup.AddFunction( GroupBuilder.NoFunctionId );

            // Attached directly where the main tree has the LCDMode swap point. Its 11 entries
            // test the four mode swap inputs and leave the seven display slots empty.
            FunctionGroup modeLcdGroup = new FunctionGroup( "PluginController.TestFunctions.System.LcdMode", curRegularity, curRegular );
            systemGroup.AddFunctionGroup( functionGroup:modeLcdGroup, swapPoint:null );
            modeLcdGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.Screen.BackSwitch" );
            modeLcdGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.Screen.ConfirmSwitch" );
            modeLcdGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.Screen.EncoderSwitch" );
            modeLcdGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.Screen.Encoder" );
            modeLcdGroup.AddFunction( GroupBuilder.NoFunctionId );
            modeLcdGroup.AddFunction( GroupBuilder.NoFunctionId );
            modeLcdGroup.AddFunction( GroupBuilder.NoFunctionId );
            modeLcdGroup.AddFunction( GroupBuilder.NoFunctionId );
            modeLcdGroup.AddFunction( GroupBuilder.NoFunctionId );
            modeLcdGroup.AddFunction( GroupBuilder.NoFunctionId );
            modeLcdGroup.AddFunction( GroupBuilder.NoFunctionId );

            FunctionGroup lcdTestGroup = new FunctionGroup( "PluginController.TestFunctions.System.LcdTest", curRegularity, curRegular );
            systemGroup.AddFunctionGroup( functionGroup:lcdTestGroup, swapPoint:null );
            lcdTestGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.Screen.BackSwitch" );
            lcdTestGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.Screen.ConfirmSwitch" );

            // Stands in for the presets adaptor subgroup.
            systemGroup.AddBlankFunctionGroup( swapPoint:null );

            // 54 entries matching the channel strip controls. Dimmer slots and most display slots
            // hold NoFunctionId. The three meter slots get TestEncoderFunction.Screen.Encoder.*
            // entries.
            FunctionGroup chanStripGroup = new FunctionGroup( "PluginController.TestFunctions.ChannelStrip", curRegularity, curRegular );
            testFunctionGroup.AddFunctionGroup( functionGroup:chanStripGroup, swapPoint:null );

            chanStripGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.LowPassEncoder" );
            chanStripGroup.AddFunction( GroupBuilder.NoFunctionId );    // Out position mapping
            chanStripGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.HighPassEncoder" );
            chanStripGroup.AddFunction( GroupBuilder.NoFunctionId );    // Out position mapping
            chanStripGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.HF.dBEncoder" );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.HF.KHzEncoder" );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.HF.BellSwitch" );
            chanStripGroup.AddFunction( GroupBuilder.NoFunctionId );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.HMF.dBEncoder" );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.HMF.kHzEncoder" );

            chanStripGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.HMF.QEncoder" );
            chanStripGroup.AddFunction( GroupBuilder.NoFunctionId );

            chanStripGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.Eq.ESwitch" );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.Eq.InSwitch" );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.LMF.dBEncoder" );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.LMF.kHzEncoder" );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.LMF.QEncoder" );
            chanStripGroup.AddFunction( GroupBuilder.NoFunctionId );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.LF.dBEncoder" );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.LF.kHzEncoder" );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.LF.BellSwitch" );
            chanStripGroup.AddFunction( GroupBuilder.NoFunctionId );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.Input.dBEncoder" );

            chanStripGroup.AddFunction( GroupBuilder.NoFunctionId );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.Screen.Encoder.Input" );

            chanStripGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.Output.dBEncoder" );
            chanStripGroup.AddFunction( GroupBuilder.NoFunctionId );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.Screen.Encoder.Output" );

            chanStripGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.Compressor.RatioEncoder" );

            chanStripGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.Compressor.ThresholdEncoder" );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.Compressor.ReleaseEncoder" );

            chanStripGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.Compressor.FastAttackSwitch" );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.Compressor.PeakSwitch" );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.Compressor.DynamicsInSwitch" );

            chanStripGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.Screen.Encoder.Comp" );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.Screen.Encoder.Gate" );

            chanStripGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.GateExp.RangeEncoder" );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.GateExp.ThresholdEncoder" );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.GateExp.ReleaseEncoder" );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.GateExp.HoldEncoder" );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.GateExp.ExpSwitch" );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.GateExp.FastAttackSwitch" );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.Channel.PolarityInvertSwitch" );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.Channel.SCListenSwitch" );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.Channel.StripInSwitch" );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.SoloClearSwitch" );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.SoloSwitch" );
            chanStripGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.CutSwitch" );

            // These six NoFunctionIds cover the four bypass dimmers, ChannelTypeText and
            // TopBgColour, bringing the count to 54.
            chanStripGroup.AddFunction( GroupBuilder.NoFunctionId );
            chanStripGroup.AddFunction( GroupBuilder.NoFunctionId );
            chanStripGroup.AddFunction( GroupBuilder.NoFunctionId );
            chanStripGroup.AddFunction( GroupBuilder.NoFunctionId );
            chanStripGroup.AddFunction( GroupBuilder.NoFunctionId );
            chanStripGroup.AddFunction( GroupBuilder.NoFunctionId );

            // Stands in for the selected-plugin adaptor subgroup.
            chanStripGroup.AddBlankFunctionGroup( swapPoint:null );

            // 13 entries matching the bus comp controls. Slot 10, the analogue meter, gets
            // Screen.Encoder.Percentage, and slot 11, the backlight, gets the InOutSwitch LED1
            // test.
            FunctionGroup busCompGroup = new FunctionGroup( "PluginController.TestFunctions.BusComp", curRegularity, curRegular );
            testFunctionGroup.AddFunctionGroup( functionGroup:busCompGroup, swapPoint:null );

            busCompGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.Bus.ThresholdEncoder" );
            busCompGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.Bus.MakeupEncoder" );
            // 0dB mapping for makeup
            busCompGroup.AddFunction( GroupBuilder.NoFunctionId );
            busCompGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.Bus.AttackEncoder" );
            busCompGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.Bus.ReleaseEncoder" );
            busCompGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.Bus.RatioEncoder" );
            busCompGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.Bus.InOutSwitch" );
            busCompGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.Bus.HighPassFilterEncoder" );
            busCompGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.Bus.MixEncoder" );
            busCompGroup.AddFunction( "Logitonix.Pic.TestEncoderFunction.Screen.Encoder.Percentage" );
            busCompGroup.AddFunction( "Logitonix.Pic.TestPushSwitchFunction.Bus.InOutSwitch.LED1" );
            busCompGroup.AddFunction( GroupBuilder.NoFunctionId );
            busCompGroup.AddFunction( GroupBuilder.NoFunctionId );
        }

        /// <summary>
        /// Builds the meter calibration tree. The OneToOne, System and ChannelStrip slots are
        /// blanks. The TileFuncToCoreCon slot reuses the main group by id, and only the bus comp
        /// slot has its own content.
        /// </summary>
        void BuildMeterCalibrationFunctionGroups( AssignerRegularity tileRegularity, int tileRegular ) {
            FunctionGroup calibrationTestFunctionGroup = new FunctionGroup( "PluginController.MeterCalibrationFunctions", tileRegularity, tileRegular );

            calibrationTestFunctionGroup.AddBlankFunctionGroup( swapPoint:null );

            // Added by name, regularity, regular and 0 rather than by object, so the main tree's
            // TileFuncToCoreCon list is shared rather than rebuilt.
            calibrationTestFunctionGroup.AddFunctionGroup( "PluginController.Functions.TileFuncToCoreCon", tileRegularity, tileRegular, 0, null );

            calibrationTestFunctionGroup.AddBlankFunctionGroup( swapPoint:null );

            calibrationTestFunctionGroup.AddBlankFunctionGroup( swapPoint:null );

            FunctionGroup busCompGroup = new FunctionGroup( "PluginController.MeterCalibrationFunctions.BusComp", tileRegularity, tileRegular );
            calibrationTestFunctionGroup.AddFunctionGroup( functionGroup:busCompGroup, swapPoint:null );

            // Turn the bus comp encoders off!
            busCompGroup.AddFunction( GroupBuilder.NoFunctionId );
            busCompGroup.AddFunction( GroupBuilder.NoFunctionId );
            busCompGroup.AddFunction( GroupBuilder.NoFunctionId );
            busCompGroup.AddFunction( GroupBuilder.NoFunctionId );
            busCompGroup.AddFunction( GroupBuilder.NoFunctionId );
            busCompGroup.AddFunction( GroupBuilder.NoFunctionId );
            busCompGroup.AddFunction( GroupBuilder.NoFunctionId );
            busCompGroup.AddFunction( GroupBuilder.NoFunctionId );
            busCompGroup.AddFunction( GroupBuilder.NoFunctionId );

            // Slot 10, facing the analogue meter, shows MeterCalibrationLevel. Slot 11 keeps the
            // backlight on. The two bypass dimmers in slots 12 and 13 stay unassigned.
            busCompGroup.AddFunction( "MeterCalibrationLevel" );
            busCompGroup.AddFunction( GroupBuilder.LedOnId );
            busCompGroup.AddFunction( GroupBuilder.NoFunctionId );
            busCompGroup.AddFunction( GroupBuilder.NoFunctionId );
        }
        #endregion

        #region Helper Function Builders
        /// <summary>
        /// Creates the tile-level helper functions named by the group lists: the shared globals,
        /// the constants, the straight-through adaptors, fine adjust, the plugin scrollers, the
        /// input notifiers and the display cancellers. Several objects are built only for their
        /// constructors' effect and are not kept in a variable.
        /// </summary>
        protected override void BuildHelperFunctions() {
            // create helper plugin functions required by multiple groups
            Singleton<SharedTileGroupPluginHelperFunctions>.Instance.EnsureGlobalSharedHelperFunctionsBuilt();

            // The constant, selected-plugin, preset and meter-calibration helpers all use
            // TileRegularity and TileRegular. The constant helpers use TileMatrix 0 instead.
            this.BuildConstantHelperFunctions();
            BuildStraightThroughSelectedPluginHelpers();
            BuildStraightThroughPresetBrowserHelpers();
            this.BuildStraightThroughMeterCalibrationHelpers();

            // Volatile with NoGrouping, and the false argument precedes the storage class. Its
            // GenericAssignerFunction.Id is what LatchToMomentarySwitch wraps on the next line.
            GenericFunction fineAdjust = new SwitchBoolGenericFunction( "EncoderFineAdjust", TileRegularity, TileRegular, 0, new[] { "Fine" }, false, GenericFunctionStorageClass.Volatile, GenericFunctionGroupingClass.NoGrouping );
            // Exposes EncoderFineAdjust through a second id, Momentary.EncoderFineAdjust. The
            // System group puts these two ids on FineSwitch and FineAdjustTrigger.
            new LatchToMomentarySwitch( fineAdjust.GenericAssignerFunction.Id, "Momentary.EncoderFineAdjust", true );

            // The last argument produces the id the swappers use. string.Format with
            // HostedPluginType.ChannelStrip yields "SelectedPlugin.ChannelStrip", because an enum
            // formats as its member name. The bus comp scroller likewise gives
            // "SelectedPlugin.BusCompressor".
            SelectedPluginScroller chanStripScroller = new SelectedPluginScroller( "ScrollSelectedChanStrip", "ScreenChanStripSelectionList", 3, TileRegularity, TileRegular, HostedPluginType.ChannelStrip, string.Format( "SelectedPlugin.{0}", HostedPluginType.ChannelStrip ) );
            // Only the channel strip scroller gets the move-by-8 functions. The bus comp scroller
            // has none.
            chanStripScroller.AddSelectedPluginMoveFunctions( "MoveUc1SelectedChanStripPluginUpBy8", "MoveUc1SelectedChanStripPluginDownBy8", 8 );
            SelectedPluginScroller busCompScroller = new SelectedPluginScroller( "ScrollSelectedBusComp", "ScreenBusCompSelectionList", 3, TileRegularity, TileRegular, HostedPluginType.BusCompressor, string.Format( "SelectedPlugin.{0}", HostedPluginType.BusCompressor ) );

            // A single Intercanceller instance is shared by both notify functions below, linking
            // the channel strip and bus comp notifiers to one object.
            InputNotifyStraightThroughFunction.Intercanceller intercanceller = new InputNotifyStraightThroughFunction.Intercanceller();
            // Ties three ids together: the input id (InputNotifySelectChanStrip, on the channel
            // encoder), the scroller's SelectedPluginScrollFunctionId, and the output id
            // SelectedChanStripBeingAdjusted. The bus comp line does the same with its own ids.
            InputNotifyStraightThroughFunction chanStripNotify = new InputNotifyStraightThroughFunction( new FunctionId( "InputNotifySelectChanStrip", TileRegularity, TileRegular ), chanStripScroller.SelectedPluginScrollFunctionId, new FunctionId( "SelectedChanStripBeingAdjusted", TileRegularity, TileRegular ), 3000, intercanceller );
            InputNotifyStraightThroughFunction busCompNotify = new InputNotifyStraightThroughFunction( new FunctionId( "InputNotifySelectBusComp", TileRegularity, TileRegular ), busCompScroller.SelectedPluginScrollFunctionId, new FunctionId( "SelectedBusCompBeingAdjusted", TileRegularity, TileRegular ), 3000, intercanceller );

            // The channel strip canceller receives both notifiers, but the bus comp canceller
            // receives only busCompNotify. Their ControlIds are the two canceller controls at the
            // start of the TileFuncToCoreCon control group.
            new TempValuePluginScrollDisplayCanceller( new ControlId( "ChanStripTempValuePluginSelectDisplayCanceller", TileRegularity, TileRegular ), new[] { chanStripNotify, busCompNotify } );
            new TempValuePluginScrollDisplayCanceller( new ControlId( "BusCompTempValuePluginSelectDisplayCanceller", TileRegularity, TileRegular ), new[] { busCompNotify } );
        }

        /// <summary>
        /// Creates, for one plugin regularity, the functions that BuildChannelStripFunctionGroup
        /// names but does not define itself. It also adds one more FunctionSelectorAdjuster to the
        /// static ganger on every call.
        /// </summary>
        void BuildChannelStripHelperFunctions( AssignerRegularity regularity, int regular ) {
            // create helper plugin functions required by multiple chan strip groups
            Singleton<SharedTileGroupPluginHelperFunctions>.Instance.EnsureSharedHelperFunctionsBuilt( regularity, regular );

            // Combines Bypass and EqIn under UseLast, with DarkGreen and InLegends. The bool array
            // holds one flag per input, in the same order. ChanStripOutOrDynOut below repeats this
            // with DynamicsIn.
            new OrSwitchFunction( "ChanStripOutOrEqOut", regularity, regular, 0, StandardLegends.InLegends, new[] {
                new FunctionId( "Bypass", regularity, regular ),
                new FunctionId( "EqIn", regularity, regular )
            }, OrSwitchFunction.SwitchInputBehaviour.UseLast, LedColourType.DarkGreen, false, false, new[] { true, false } );

            new OrSwitchFunction( "ChanStripOutOrDynOut", regularity, regular, 0, StandardLegends.InLegends, new[] {
                new FunctionId( "Bypass", regularity, regular ),
                new FunctionId( "DynamicsIn", regularity, regular )
            }, OrSwitchFunction.SwitchInputBehaviour.UseLast, LedColourType.DarkGreen, false, false, new[] { true, false } );

            // Gain-of-0db is a simple point check ...
            new RealToNullValueLed( DisplayNullValue.ValueIsAtNullPoint, "HighEqGain", regularity, regular, 0, "HighEqGainAtZero", s_gainAtZeroLegends );
            // Each call reads a gain id and creates the named *AtZero id using
            // s_gainAtZeroLegends. OutputTrimAtZero is not in the channel strip list; it is used
            // by the OUT TRIM extended function entry.
            new RealToNullValueLed( DisplayNullValue.ValueIsAtNullPoint, "HighMidEqGain", regularity, regular, 0, "HighMidEqGainAtZero", s_gainAtZeroLegends );
            new RealToNullValueLed( DisplayNullValue.ValueIsAtNullPoint, "LowMidEqGain", regularity, regular, 0, "LowMidEqGainAtZero", s_gainAtZeroLegends );
            new RealToNullValueLed( DisplayNullValue.ValueIsAtNullPoint, "LowEqGain", regularity, regular, 0, "LowEqGainAtZero", s_gainAtZeroLegends );
            new RealToNullValueLed( DisplayNullValue.ValueIsAtNullPoint, "InputTrim", regularity, regular, 0, "InputTrimAtZero", s_gainAtZeroLegends );
            new RealToNullValueLed( DisplayNullValue.ValueIsAtNullPoint, "OutputTrim", regularity, regular, 0, "OutputTrimAtZero", s_gainAtZeroLegends );
            new RealToNullValueLed( DisplayNullValue.ValueIsAtNullPoint, "DawFaderLevelOrPluginFaderLevel", regularity, regular, 0, "DawFaderLevelOrPluginFaderLevelAtZero", s_gainAtZeroLegends );
            // The filter frequencies use DisplayEndZoneValue.ValueIsInAnEndZone instead of a null
            // point, and the "Out" legend. Their results are LowPassFreqOut and HighPassFreqOut,
            // which go on the filter dimmers.
            new RealToNullValueLed( DisplayEndZoneValue.ValueIsInAnEndZone, "LowPassFreq", regularity, regular, 0, "LowPassFreqOut", s_freqOutLegends );
            new RealToNullValueLed( DisplayEndZoneValue.ValueIsInAnEndZone, "HighPassFreq", regularity, regular, 0, "HighPassFreqOut", s_freqOutLegends );

            // Called for the same regularity and regular as the group. BuildBusCompHelperFunctions
            // makes the same call.
            Singleton<PluginMeterAssignerFunctionBuilder>.Instance.EnsureMeterFunctionsBuilt( regularity, regular );

            // Created with 0 and 3. Every AddEntry below supplies exactly three FunctionIds, and
            // these line up with ExtendedFunctions.Function1 to Function3 in the selected-plugin
            // subgroup.
            FunctionSelectorAdjuster extFunctionSelectorAdj = new FunctionSelectorAdjuster( "ExtendedFunctions", regularity, regular, 0, 3 );
            s_functionSelectorAdjusterGanger.Add( extFunctionSelectorAdj );

            #region mappings of named collections to functions based on plugin functionality 

            // Each entry is a label plus three ids: the function to adjust, a second id
            // (NoFunctionId except for OUT TRIM), and Bypass. PLUG-IN is the exception in the
            // first position, using TileMatrix 0 rather than the plugin's regularity.
            extFunctionSelectorAdj.AddEntry( "PLUG-IN", new[] {
                                            new FunctionId( "PanAndFaderLevelSetToPlugins", AssignerRegularity.TileMatrix, 0 ),
                                            GroupBuilder.NoFunctionId,
                                            new FunctionId( "Bypass", regularity, regular )
            } );

            extFunctionSelectorAdj.AddEntry( "COMP MIX", new[] {
                                            new FunctionId( "CompMix", regularity, regular ),
                                            GroupBuilder.NoFunctionId,
                                            new FunctionId( "Bypass", regularity, regular )
            } );

            // Entries are added in the order written, so regularities with saturation get PRE and
            // MIC after COMP MIX. That makes 14 entries instead of 12, or 15 if the VCA entry
            // below is also added.
            if (ChannelStripPathRegularityConfig.HasSaturation( regularity ))
            {
                extFunctionSelectorAdj.AddEntry("PRE", new[]
                                                {
                                                    new FunctionId("SaturationIn", regularity, regular),
                                                    GroupBuilder.NoFunctionId,
                                                    new FunctionId("Bypass", regularity, regular)
                                                });

                extFunctionSelectorAdj.AddEntry("MIC", new[]
                                                {
                                                    new FunctionId("SaturationAmount", regularity, regular),
                                                    GroupBuilder.NoFunctionId,
                                                    new FunctionId("Bypass", regularity, regular)
                                                });
            }

            extFunctionSelectorAdj.AddEntry( "PAN", new[] {
                                            new FunctionId( "DawPanOrPluginPan", regularity, regular ),
                                            GroupBuilder.NoFunctionId,
                                            new FunctionId( "Bypass", regularity, regular )
            } );

            extFunctionSelectorAdj.AddEntry( "WIDTH", new[] {
                                            new FunctionId( "Width", regularity, regular ),
                                            GroupBuilder.NoFunctionId,
                                            new FunctionId( "Bypass", regularity, regular )
            } );

            // The only entry whose second id is not NoFunctionId. It uses OutputTrimAtZero,
            // created from OutputTrim earlier in this method.
            extFunctionSelectorAdj.AddEntry( "OUT TRIM", new[] {
                                            new FunctionId( "OutputTrim", regularity, regular ),
                                            new FunctionId( "OutputTrimAtZero", regularity, regular ),
                                            new FunctionId( "Bypass", regularity, regular )
            } );

            extFunctionSelectorAdj.AddEntry( "SOLO SAFE", new[] {
                                            new FunctionId( "SoloSafe2", regularity, regular ),
                                            GroupBuilder.NoFunctionId,
                                            new FunctionId( "Bypass", regularity, regular )
            } );

            extFunctionSelectorAdj.AddEntry( "HQ", new[] {
                                            new FunctionId( "HighQuality", regularity, regular ),
                                            GroupBuilder.NoFunctionId,
                                            new FunctionId( "Bypass", regularity, regular )
            } );

            extFunctionSelectorAdj.AddEntry( "FILT IN", new[] {
                                            new FunctionId( "FiltersIn", regularity, regular ),
                                            GroupBuilder.NoFunctionId,
                                            new FunctionId( "Bypass", regularity, regular )
            } );

            // ANLG VCA is inserted between FILT IN and WIDTH MD only when HasAnalogueVca holds for
            // this regularity.
            if (ChannelStripPathRegularityConfig.HasAnalogueVca( regularity ))
            {
                extFunctionSelectorAdj.AddEntry("ANLG VCA", new[]
                                            {
                                                new FunctionId("AnalogueVca", regularity, regular),
                                                GroupBuilder.NoFunctionId,
                                                new FunctionId("Bypass", regularity, regular)
                                                });
            }

            extFunctionSelectorAdj.AddEntry( "WIDTH MD", new[] {
                                            new FunctionId( "Real.WidthMode", regularity, regular ),
                                            GroupBuilder.NoFunctionId,
                                            new FunctionId( "Bypass", regularity, regular )
            } );

            extFunctionSelectorAdj.AddEntry( "WIDTH FQ", new[] {
                                            new FunctionId( "WidthFreq", regularity, regular ),
                                            GroupBuilder.NoFunctionId,
                                            new FunctionId( "Bypass", regularity, regular )
            } );

            extFunctionSelectorAdj.AddEntry( "AUTO MKP", new[] {
                                            new FunctionId( "CompAutoMakeUp", regularity, regular ),
                                            GroupBuilder.NoFunctionId,
                                            new FunctionId( "Bypass", regularity, regular )
            } );

            extFunctionSelectorAdj.AddEntry( "MKP OFST", new[] {
                                            new FunctionId( "CompAutoMakeUpCompensation", regularity, regular ),
                                            GroupBuilder.NoFunctionId,
                                            new FunctionId( "Bypass", regularity, regular )
            } );
            #endregion maps based on plugin functionality
        }

        /// <summary>
        /// The bus comp counterpart of the channel strip helpers: shared helpers, meter functions,
        /// and one null-point function for the makeup gain.
        /// </summary>
        void BuildBusCompHelperFunctions( AssignerRegularity regularity, int regular ) {
            // create helper plugin functions required by multiple bus comp groups
            Singleton<SharedTileGroupPluginHelperFunctions>.Instance.EnsureSharedHelperFunctionsBuilt( regularity, regular );

            Singleton<PluginMeterAssignerFunctionBuilder>.Instance.EnsureMeterFunctionsBuilt( regularity, regular );

            new RealToNullValueLed( DisplayNullValue.ValueIsAtNullPoint, "MakeupGain", regularity, regular, 0, "MakeupGainAtZero", s_gainAtZeroLegends );
        }

        /// <summary>
        /// Declared after the methods that use them. This is safe because static field initializers
        /// run during type initialization, before any instance method executes.
        /// </summary>
        private static readonly string[] s_gainAtZeroLegends = new string[] { "0dB", "Gain at 0dB" };
        private static readonly string[] s_freqOutLegends = new string[] { "Out" };

        /// <summary>
        /// Creates fixed-value functions, all TileMatrix 0 0. These are per-plugin regularity
        /// constants, LCD graphics-mode layouts, and LCD title strings, each referenced by name
        /// from the Mode* and browse groups.
        /// </summary>
        void BuildConstantHelperFunctions() {
            #region Regularity->Id helpers for control builder
            // Each function always returns one AssignerRegularity value, for example
            // PerNativeChannelStripPlugin returns DawNative.
            new ReadonlyEnumAssignerFunction<AssignerRegularity>( "PerPrirora4kBChannelStripPlugin", AssignerRegularity.TileMatrix, 0, 0, AssignerRegularity.DawPrirora4B );
            new ReadonlyEnumAssignerFunction<AssignerRegularity>( "PerPrirora4kEChannelStripPlugin", AssignerRegularity.TileMatrix, 0, 0, AssignerRegularity.DawPrirora4E );
            new ReadonlyEnumAssignerFunction<AssignerRegularity>( "PerNativeChannelStripPlugin", AssignerRegularity.TileMatrix, 0, 0, AssignerRegularity.DawNative );

            new ReadonlyEnumAssignerFunction<AssignerRegularity>( "PerNativeBusCompPlugin", AssignerRegularity.TileMatrix, 0, 0, AssignerRegularity.DawNativeBusComp );

            new ReadonlyEnumAssignerFunction<AssignerRegularity>( "PerPriroraMeterPlugin", AssignerRegularity.TileMatrix, 0, 0, AssignerRegularity.DawPriroraMeter );
            #endregion

            #region Graphics mode controls
            // Maps each layout id to one NcUc1GraphicsMode. Routing uses
            // ExtendedFunctionsNoPercent while extended functions use
            // ExtendedFunctionsWithPercent. Presets uses Menu1, and the folder browsers use
            // FullMenu, which is Menu0.
            new ReadonlyEnumAssignerFunction<NcUc1GraphicsMode>( "Uc1LcdLayoutNone", AssignerRegularity.TileMatrix, 0, 0, NcUc1GraphicsMode.NotInUse );
            new ReadonlyEnumAssignerFunction<NcUc1GraphicsMode>( "Uc1LcdLayoutMain", AssignerRegularity.TileMatrix, 0, 0, NcUc1GraphicsMode.ChanStripName );
            new ReadonlyEnumAssignerFunction<NcUc1GraphicsMode>( "Uc1LcdLayoutPresets", AssignerRegularity.TileMatrix, 0, 0, NcUc1GraphicsMode.Menu1 );
            new ReadonlyEnumAssignerFunction<NcUc1GraphicsMode>( "Uc1LcdLayoutFullMenu", AssignerRegularity.TileMatrix, 0, 0, NcUc1GraphicsMode.Menu0 );
            new ReadonlyEnumAssignerFunction<NcUc1GraphicsMode>( "Uc1LcdLayoutRouting", AssignerRegularity.TileMatrix, 0, 0, NcUc1GraphicsMode.ExtendedFunctionsNoPercent );
            new ReadonlyEnumAssignerFunction<NcUc1GraphicsMode>( "Uc1LcdLayoutTransport", AssignerRegularity.TileMatrix, 0, 0, NcUc1GraphicsMode.Transport );
            new ReadonlyEnumAssignerFunction<NcUc1GraphicsMode>( "Uc1LcdLayoutExtendedFunctions", AssignerRegularity.TileMatrix, 0, 0, NcUc1GraphicsMode.ExtendedFunctionsWithPercent );

            // Title string controls
            new ReadonlyStringAssignerFunction( "Uc1LcdTitleMain", AssignerRegularity.TileMatrix, 0, 0, "MAIN", new[] { "Main" } );
            // Each title has an upper-case display string and a short legend array. For example,
            // Uc1LcdTitleRouting shows "ROUTING" with legend "Rte".
            new ReadonlyStringAssignerFunction( "Uc1LcdTitleRouting", AssignerRegularity.TileMatrix, 0, 0, "ROUTING", new[] { "Rte" } );
            new ReadonlyStringAssignerFunction( "Uc1LcdTitlePresets", AssignerRegularity.TileMatrix, 0, 0, "PRESETS", new[] { "Prst" } );
            new ReadonlyStringAssignerFunction( "Uc1LcdTitleTransport", AssignerRegularity.TileMatrix, 0, 0, "TRANSPORT", new[] { "Tnsp" } );
            new ReadonlyStringAssignerFunction( "Uc1LcdTitleExtendedFunctions", AssignerRegularity.TileMatrix, 0, 0, "EXTENDED FUNCTIONS", new[] { "Fun" } );
            #endregion
        }

        /// <summary>
        /// Six pairs linking a tile-level SelectedChanStrip.* function to an adaptor control in the
        /// channel strip subgroup. For example, the System group's last function,
        /// SelectedChanStrip.ExtendedFunction, reaches ExtendedFunctionSelectedChanStripAdaptor,
        /// which faces ExtendedFunctions.Function1.
        /// </summary>
        void BuildStraightThroughSelectedPluginHelpers() {
            // Selected chan strip control to function mappings
            new StraightThroughFunction( new FunctionId( "SelectedChanStrip.Routing", TileRegularity, TileRegular ), new ControlId( "RoutingSelectedChanStripAdaptor", TileRegularity, TileRegular ) );
            new StraightThroughFunction( new FunctionId( "SelectedChanStrip.ScrollRouting", TileRegularity, TileRegular ), new ControlId( "ScrollRoutingSelectedChanStripAdaptor", TileRegularity, TileRegular ) );
            new StraightThroughFunction( new FunctionId( "SelectedChanStrip.ExtendedFunctionSelect", TileRegularity, TileRegular ), new ControlId( "ExtendedFunctionSelectSelectedChanStripAdaptor", TileRegularity, TileRegular ) );
            new StraightThroughFunction( new FunctionId( "SelectedChanStrip.ExtendedFunction", TileRegularity, TileRegular ), new ControlId( "ExtendedFunctionSelectedChanStripAdaptor", TileRegularity, TileRegular ) );
            new StraightThroughFunction( new FunctionId( "SelectedChanStrip.ExtendedFunctionDefaultDimmer", TileRegularity, TileRegular ), new ControlId( "ExtendedFunctionDefaultDimmerSelectedChanStripAdaptor", TileRegularity, TileRegular ) );
            new StraightThroughFunction( new FunctionId( "SelectedChanStrip.ExtendedFunctionOverallDimmer", TileRegularity, TileRegular ), new ControlId( "ExtendedFunctionOverallDimmerSelectedChanStripAdaptor", TileRegularity, TileRegular ) );
            // Named ExtendedFunctionListAdaptor with 0, 3 and 1. The ids
            // ExtendedFunctionListAdaptor.Window, .List and .VisibleIndex used in the System and
            // channel strip groups share this name.
            new StringListWindow( "ExtendedFunctionListAdaptor", TileRegularity, TileRegular, 0, 3, 1 );
        }

        /// <summary>
        /// Ten pairs, one per presets adaptor control, in the same order as that control subgroup.
        /// </summary>
        void BuildStraightThroughPresetBrowserHelpers() {
            // Presets browser control to function mappings
            new StraightThroughFunction( new FunctionId( "PresetsBrowser.BackSwitch", TileRegularity, TileRegular ), new ControlId( "PresetsBrowser.BackSwitchAdaptor", TileRegularity, TileRegular ) );
            new StraightThroughFunction( new FunctionId( "PresetsBrowser.ConfirmSwitch", TileRegularity, TileRegular ), new ControlId( "PresetsBrowser.ConfirmSwitchAdaptor", TileRegularity, TileRegular ) );
            new StraightThroughFunction( new FunctionId( "PresetsBrowser.Encoder", TileRegularity, TileRegular ), new ControlId( "PresetsBrowser.EncoderAdaptor", TileRegularity, TileRegular ) );
            new StraightThroughFunction( new FunctionId( "PresetsBrowser.GraphicsMode", TileRegularity, TileRegular ), new ControlId( "PresetsBrowser.GraphicsModeAdaptor", TileRegularity, TileRegular ) );
            new StraightThroughFunction( new FunctionId( "PresetsBrowser.TopString", TileRegularity, TileRegular ), new ControlId( "PresetsBrowser.TopStringAdaptor", TileRegularity, TileRegular ) );
            new StraightThroughFunction( new FunctionId( "PresetsBrowser.PresetMenuStrings", TileRegularity, TileRegular ), new ControlId( "PresetsBrowser.PresetMenuStringsAdaptor", TileRegularity, TileRegular ) );
            new StraightThroughFunction( new FunctionId( "PresetsBrowser.FullMenuStrings", TileRegularity, TileRegular ), new ControlId( "PresetsBrowser.FullMenuStringsAdaptor", TileRegularity, TileRegular ) );
            new StraightThroughFunction( new FunctionId( "PresetsBrowser.ScrollPercentage", TileRegularity, TileRegular ), new ControlId( "PresetsBrowser.ScrollPercentageAdaptor", TileRegularity, TileRegular ) );
            new StraightThroughFunction( new FunctionId( "PresetsBrowser.ReturnText", TileRegularity, TileRegular ), new ControlId( "PresetsBrowser.ReturnTextAdaptor", TileRegularity, TileRegular ) );
            new StraightThroughFunction( new FunctionId( "PresetsBrowser.ConfirmFlag", TileRegularity, TileRegular ), new ControlId( "PresetsBrowser.ConfirmFlagAdaptor", TileRegularity, TileRegular ) );
        }

        /// <summary>
        /// For each name, the straight-through uses the same string with an AlwaysPresent. prefix
        /// for both the function id and the control id. For example, "MeterCalibrationActive"
        /// becomes "AlwaysPresent.MeterCalibrationActive" on both sides.
        /// </summary>
        void BuildStraightThroughMeterCalibrationHelpers() {
            // Meter calibration screen control to function mappings
            string[] idList = new string[]{ "NudgeMeterCalibrationUp", "NudgeMeterCalibrationDown", "CalibrationSelectedMeter", "MeterCalibrationActive"};
            foreach (string id in idList) {
                StraightThroughFunction stf = new StraightThroughFunction( new FunctionId( "AlwaysPresent."+id, TileRegularity, TileRegular ), new ControlId( "AlwaysPresent."+id, TileRegularity, TileRegular ) );
                // Each new adaptor control is assigned GroupBuilder.NoFunctionId through the
                // global Assigner straight after creation.
                Assigner.TheAssigner.AssignById( stf.ControlId, GroupBuilder.NoFunctionId );
            }
        }

        /// <summary>
        /// Build helper functions/function groups that can be used for plugin selection functionality
        /// </summary>
        protected override void BuildSelectionFunctions() {
            // Plugin classes:
            new RegularityRegularGroupSwapper( new NetworkFunctionId( "SelectedPlugin.ChannelStrip", AssignerRegularity.TileMatrix, 0, 0, AssignerFunctionLocation.Remote ), new FunctionGroupId( "PluginController.Functions", TileRegularity, TileRegular ), "ChanStripPlugin", "PluginController.Functions.ChannelStrip", 0, curRegularityAndRegular => BuildChannelStripFunctionGroup( curRegularityAndRegular.Regularity, curRegularityAndRegular.Regular ) );
            // Two swappers, one per plugin class. Each watches a remote TileMatrix id
            // (SelectedPlugin.ChannelStrip or SelectedPlugin.BusCompressor) and targets the tile
            // root PluginController.Functions at the named swap point. Each passes its current
            // regularity and regular to the build method in its lambda.
            new RegularityRegularGroupSwapper( new NetworkFunctionId( "SelectedPlugin.BusCompressor", AssignerRegularity.TileMatrix, 0, 0, AssignerFunctionLocation.Remote ), new FunctionGroupId( "PluginController.Functions", TileRegularity, TileRegular ), "BusCompPlugin", "PluginController.Functions.BusComp", 0, curRegularityAndRegular => BuildBusCompFunctionGroup( curRegularityAndRegular.Regularity, curRegularityAndRegular.Regular ) );

            #region Main Menu Radio Group
            // Six radio entries, each naming a Mode* group that the System function builder
            // constructed but did not attach. The first entry uses the defaults. The others pass
            // DarkGreen, false and LedValueEventArgs.Pulse. The Sel and Adj entries share the
            // legends "Fun" and "Functions".
            RadioGroupSelectionFunctions.FunctionDetails[] modeFnDetails = {
                    new RadioGroupSelectionFunctions.FunctionDetails( "SelectBusComp", new[] { "Bus", "Bus Comp" }, "PluginController.Functions.System.ModeBusComp" ),
                    new RadioGroupSelectionFunctions.FunctionDetails( "SelectRouting", new[] { "Rte", "Routing" }, "PluginController.Functions.System.ModeRouting", null, LedColourType.DarkGreen, false, LedValueEventArgs.Pulse ),
                    new RadioGroupSelectionFunctions.FunctionDetails( "SelectPresets", new[] { "Pre", "Presets" }, "PluginController.Functions.System.ModePresets", null, LedColourType.DarkGreen, false, LedValueEventArgs.Pulse ),
                    new RadioGroupSelectionFunctions.FunctionDetails( "SelectTransport", new[] { "Trn", "Transport" }, "PluginController.Functions.System.ModeTransport", null, LedColourType.DarkGreen, false, LedValueEventArgs.Pulse ),
                    new RadioGroupSelectionFunctions.FunctionDetails( "SelectExtendedFunctionsSel", new[] { "Fun", "Functions" }, "PluginController.Functions.System.ModeExtendedFunctionsSel", null, LedColourType.DarkGreen, false, LedValueEventArgs.Pulse ),
                    new RadioGroupSelectionFunctions.FunctionDetails( "SelectExtendedFunctionsAdj", new[] { "Fun", "Functions" }, "PluginController.Functions.System.ModeExtendedFunctionsAdj", null, LedColourType.DarkGreen, false, LedValueEventArgs.Pulse ),
            };
            // Swaps the selected entry's group into the LCDMode blank of
            // PluginController.Functions.System, for the tile's regularity and regular.
            new RadioGroupSelectionFunctions( TileRegularity, TileRegular, 0, "PluginController.Functions.System", "LCDMode", new FunctionGroupSpecifier[] {
                new FunctionGroupSpecifier( TileRegularity, TileRegular )
            }, modeFnDetails );

            // SelectExtendedFunctions is given both the Sel and Adj ids. It is the function on
            // ModeBusComp's back switch.
            new LastSelectedFunctionForwarder( new FunctionId( "SelectExtendedFunctions", TileRegularity, TileRegular ), new[] {
                new FunctionId( "SelectExtendedFunctionsSel", TileRegularity, TileRegular ),
                new FunctionId( "SelectExtendedFunctionsAdj", TileRegularity, TileRegular ),
            } );
            #endregion Mode Radio Group

            #region Presets Browser Mode Radio Group
            // Three browse entries. Each names one of the browse groups built at the end of
            // BuildSystemFunctionGroup, and each is swapped into the PresetsBrowseMode blank by
            // the radio group below.
            RadioGroupSelectionFunctions.FunctionDetails[] pbModeFnDetails = {
                    new RadioGroupSelectionFunctions.FunctionDetails( "SelectPresets.MainMenu", new[] { "Typ", "Preset Types" }, "PluginController.Functions.System.BrowsePresetTypes" ),
                    new RadioGroupSelectionFunctions.FunctionDetails( "SelectPresets.ChannelStrip", new[] { "Chn", "Channel Strips" }, "PluginController.Functions.System.BrowseChanStripPresetFolders", null, LedColourType.DarkGreen, false ),
                    new RadioGroupSelectionFunctions.FunctionDetails( "SelectPresets.BusCompressor", new[] { "Bus", "Bus Comps" }, "PluginController.Functions.System.BrowseBusCompPresetFolders", null, LedColourType.DarkGreen, false ),
            };
            new RadioGroupSelectionFunctions( TileRegularity, TileRegular, 0, "PluginController.Functions.System", "PresetsBrowseMode", new FunctionGroupSpecifier[] {
                new FunctionGroupSpecifier( TileRegularity, TileRegular )
            }, pbModeFnDetails );

            {
                // An Automatic control, assigned straight away to SelectPresets.MainMenu, the
                // radio entry that selects BrowsePresetTypes.
                AutoEventAssignerControl selectParentCtrl = new AutoEventAssignerControl( "Automatic", AssignerRegularity.Automatic, 0, 0 );
                Assigner.TheAssigner.AssignById( selectParentCtrl.Id, new FunctionId( "SelectPresets.MainMenu", TileRegularity, TileRegular ) );

                new PresetTypeSelector( "PresetTypeScroller", "PresetTypeDisplayList", "PresetTypeSelect", TileRegularity, TileRegular );	// No back action for the menu

                // One file selector per plugin type, both built with 5 and 15. Its function ids
                // are the .ChannelStrip or .BusCompressor suffixed names used in the matching
                // browse group.
                PresetFileSelector pfsMenuChanStrip = new PresetFileSelector( HostedPluginType.ChannelStrip, TileRegularity, TileRegular, 5, 15 );
                // The back action sends SwitchValueEventArgs.On through the Automatic control.
                // This drives SelectPresets.MainMenu, so leaving a folder browser returns the
                // browse mode to the preset type list. The bus comp selector below gets the same
                // action.
                pfsMenuChanStrip.AssignBackToParentMenuAction( () => selectParentCtrl.Send( SwitchValueEventArgs.On ) );

                PresetFileSelector pfsMenuBusComp = new PresetFileSelector( HostedPluginType.BusCompressor, TileRegularity, TileRegular, 5, 15 );
                pfsMenuBusComp.AssignBackToParentMenuAction( () => selectParentCtrl.Send( SwitchValueEventArgs.On ) );
            }
            #endregion Presets Browser Mode Radio Group
        }
        #endregion
    }
}
