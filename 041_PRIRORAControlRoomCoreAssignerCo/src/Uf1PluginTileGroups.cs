/*
 * Builds the control and function group trees that tie a UF1 tile's hardware controls to
 * plugin-mixer functions, plus the derived functions and group swappers that decide at run time
 * which function groups are plugged in. Control groups and function groups are built as parallel
 * trees, and for the groups built here each function list matches its control list in order and
 * count. Blank function groups named SelectedDawSwap, ScrubShuttleSwap, ChanStripPlugin,
 * DawHostSelectSwap, LcdAreaSwap, EQCurveSwap and RegularitySwap mark the places where swappers
 * created in BuildSelectionFunctions or during function building insert a group.
 * BuildHelperFunctions defines forwarding functions that pick one of several other functions from
 * a selector value. The static page mapper is created while function groups are built and is later
 * hooked to gesture events and the auto-page setting, so BuildFunctionGroups has to run before
 * BuildSelectionFunctions.
 */
namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    using System;
    using System.Collections.Generic;
    using PRIRORA.AssignerGroups;
    using PRIRORA.AssignerLib;
    using PRIRORA.ControlRoomCore.AssignerConfig.PluginMixer;
    using PRIRORA.ControlRoomCore.AssignerConfig.TileControlAdaptors;
    using PRIRORA.ControlRoomCore.AssignerConfig.Uf1;
    using PRIRORA.ControlRoomCore.Daw;
    using PRIRORA.ControlRoomCore.Plugin.Functions;
    using PRIRORA.ControlRoomCore.Plugin.Layering;
    using PRIRORA.ControlRoomCore.Plugin.PluginManagement;
    using PRIRORA.ControlRoomCore.Plugin.Protobuf;
    using PRIRORA.AssignerLib.Adaptors;
    using PRIRORA.NetworkTypes;
    using PRIRORA.Severity;
    using static PRIRORA.ControlRoomCore.AssignerConfig.Uf1.ParameterPageMapperCreator;

    /// <summary>
    /// Builds the UF1 tile's plugin-mixer layout by overriding the four GroupBuilder build steps.
    /// All state shared between those steps is static: the tile regular, the trace source and the
    /// page mapper.
    /// </summary>
    public class Uf1PluginTileGroups : GroupBuilder
    {
        /// <summary>
        /// The tile regular used for nearly every group, control and function id in this class. It
        /// is the value AssignerRegularityHelper.Min returns for TileRegular_UF1, and it is
        /// computed once when the type is initialised.
        /// </summary>
        public static readonly int Uf1TileRegular = AssignerRegularityHelper.Min(AssignerRegularity.TileRegular_UF1);

        /// <summary>
        /// This trace source is used only by AutoSwapSettingChanged, to report event arguments it
        /// cannot handle.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(Uf1PluginTileGroups), System.Diagnostics.SourceLevels.Information);

        private const AssignerRegularity Uf1TileRegularity = AssignerRegularity.TileRegular_UF1;
        /// <summary>
        /// Set by BuildLargeLcdSwitchEncoderFunctionGroups and read later by
        /// BuildSelectionFunctions and AutoSwapSettingChanged. It stays null until function groups
        /// have been built. Because it is static, a second build replaces it for the whole process,
        /// while any event handler attached earlier stays attached to the instance that was current
        /// when it was attached.
        /// </summary>
        private static SelectedParamGroupSwapping.FunctionToPageListMapperAndSwapper s_largeLcdSwitchEncoderAreaMapperAndSwapper;

        /// <summary>
        /// The order of the four child groups under the root (static, unused, plugin, small
        /// display) is matched one-for-one by BuildFunctionGroups. In that method a blank group
        /// stands where the unused controls sit here. Reordering these calls without reordering
        /// those breaks the pairing. The large LCD tree is built under a separate root.
        /// </summary>
        protected override void BuildControlGroups()
        {
            // The root id uses regular 1, while every child group is built with Uf1TileRegular.
            var parentCtrlGroup = new ControlGroup(new ControlGroupId("Uf1Tile.Plugin.Controls", Uf1TileRegularity, 1));

            BuildStaticPluginControlGroup(parentCtrlGroup, Uf1TileRegular);
            BuildUnusedControlGroups(parentCtrlGroup, Uf1TileRegular);

            BuildPluginControlGroups(parentCtrlGroup, Uf1TileRegular);
            BuildSmallDisplayControlGroup(parentCtrlGroup, Uf1TileRegular);

            this.BuildLargeLcdControlGroup();
        }

        protected override void BuildFunctionGroups()
        {
            // This is the function-side root that mirrors the control root built in
            // BuildControlGroups, again with regular 1 in its id.
            FunctionGroup functionGroup = new FunctionGroup(new FunctionGroupId("Uf1Tile.Plugin.Functions", Uf1TileRegularity, 1));

            BuildStaticPluginFunctionGroup(functionGroup, Uf1TileRegular);
            // Takes the position that BuildUnusedControlGroups occupies in the control tree, so
            // those controls get no functions and the plugin and small-display groups after it
            // stay aligned with their controls.
            functionGroup.AddBlankFunctionGroup((string)null);
            BuildPluginFunctionGroups(functionGroup, Uf1TileRegular);
            BuildSmallDisplayFunctionGroup(functionGroup);
            BuildLargeLcdFunctionGroups();
        }

        /// <summary>
        /// Adds 23 controls whose order matches the 23 functions added by
        /// BuildStaticPluginFunctionGroup. For example, the third control, Encoder.Touch, pairs
        /// with NoFunctionId, and the four cursor switches pair with the four
        /// DataRoot.PluginMixer.Scroll functions.
        /// </summary>
        private static void BuildStaticPluginControlGroup(ControlGroup parentCtrlGroup, int tileRegular)
        {
            ControlGroup curCtrlGroup = new ControlGroup("Uf1Tile.Plugin.Controls.Static", Uf1TileRegularity, tileRegular);
            parentCtrlGroup.AddControlGroup(curCtrlGroup);

            // For example, the first two controls, the encoder switch and encoder position, line
            // up with PressToSelectDawHost and ScrollDawHostOrScrollPlugins. MasterLockSwitch
            // lines up with the Invert function that drives the four forwarders in
            // BuildHelperFunctions.
            curCtrlGroup.AddControl("Evratix.Uf1.Channel.Encoder.Switch");
            curCtrlGroup.AddControl("Evratix.Uf1.Channel.Encoder.Position");
            curCtrlGroup.AddControl("Evratix.Uf1.Channel.Encoder.Touch");
            curCtrlGroup.AddControl("Evratix.Uf1.Strip.MasterLockSwitch");
            curCtrlGroup.AddControl("Evratix.Uf1.Strip.SelectSwitch");
            curCtrlGroup.AddControl("Evratix.Uf1.Cursor.UpSwitch");
            curCtrlGroup.AddControl("Evratix.Uf1.Cursor.DownSwitch");
            curCtrlGroup.AddControl("Evratix.Uf1.Cursor.LeftSwitch");
            curCtrlGroup.AddControl("Evratix.Uf1.Cursor.RightSwitch");
            curCtrlGroup.AddControl("Evratix.Uf1.Transport.RewindSwitch");
            curCtrlGroup.AddControl("Evratix.Uf1.Transport.ForwardSwitch");
            curCtrlGroup.AddControl("Evratix.Uf1.Transport.StopSwitch");
            curCtrlGroup.AddControl("Evratix.Uf1.Transport.PlaySwitch");
            curCtrlGroup.AddControl("Evratix.Uf1.Transport.RecordSwitch");
            curCtrlGroup.AddControl("Evratix.Uf1.Transport.LoopSwitch");
            curCtrlGroup.AddControl("Evratix.Uf1.General.PrevBankSwitch");
            curCtrlGroup.AddControl("Evratix.Uf1.General.NextBankSwitch");
            curCtrlGroup.AddControl("Evratix.Uf1.General.VpotModeSwitch");
            curCtrlGroup.AddControl("Evratix.Uf1.Transport.OneLtchSwitch");
            curCtrlGroup.AddControl("Evratix.Uf1.FineAdjustTrigger");
            curCtrlGroup.AddControl("Evratix.Uf1.Transport.TwoTchSwitch");
            // Timecode is the only control in this group given an explicit regularity and regular.
            // It pairs with PluginMixer.Timecode in the static function group.
            curCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.Timecode", AssignerRegularity.TileRegular_UF1, Uf1TileRegular, 0);
            curCtrlGroup.AddControl("Evratix.Uf1.SmallDisplay.MidZoneHighlighted");
        }

        private static void BuildUnusedControlGroups(ControlGroup parentCtrlGroup, int tileRegular)
        {
            // unused for HUI, was for HUI mcu mode
            ControlGroup curCtrlGroup = new ControlGroup("EvratixTile.Plugin.Controls.UnusedControls", Uf1TileRegularity, tileRegular);
            parentCtrlGroup.AddControlGroup(curCtrlGroup);

            curCtrlGroup.AddControl("Evratix.Uf1.Strip.FlipSwitch");
            curCtrlGroup.AddControl("Evratix.Uf1.Transport.PrevOffSwitch");
            curCtrlGroup.AddControl("Evratix.Uf1.Transport.NextReadSwitch");
            curCtrlGroup.AddControl("Evratix.Uf1.Transport.MetronomeTrimSwitch");
            curCtrlGroup.AddControl("Evratix.Uf1.Transport.ShiftSwitch");
            curCtrlGroup.AddControl("Evratix.Uf1.General.FiveToEightSwitch");
            curCtrlGroup.AddControl("Evratix.Uf1.General.VpotModeSwitch.PH");
            // Adds one touch control per Mackie channel regular, named by suffix. Channel 3 gives
            // "Evratix.Uf1.Screen.ScreenEncoder3.Touch". This is the same naming pattern the large
            // LCD group uses for encoder switch and position.
            foreach (int regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.LgxChannelRegular_Mackie))
            {
                curCtrlGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder" + regular + ".Touch");
            }
        }

        /// <summary>
        /// Builds two nested sub-trees. The scrub/shuttle one holds two controls one level further
        /// down, and the selected-plugin one holds the channel-strip controls. On the function side
        /// they are matched by the SelectedDawSwap blank (two swap levels deep) and by the group
        /// holding the ChanStripPlugin blank.
        /// </summary>
        private static void BuildPluginControlGroups(ControlGroup parentCtrlGroup, int tileRegular)
        {
            ControlGroup pluginCtrlGroup = new ControlGroup("EvratixTile.Plugin.Controls.PluginControls",
                    AssignerRegularity.TileRegular_UF1,
                    tileRegular);
            parentCtrlGroup.AddControlGroup(pluginCtrlGroup);

            // scrubbing wheel is Uf1MappableEncoder when not supported by scrub shuttle
            ControlGroup scrubShuttleSelectedDawCtrlGroup = new ControlGroup("EvratixTile.Plugin.Controls.PluginControls.ScrubShuttleSelectedDaw",
                    AssignerRegularity.TileRegular_UF1,
                    tileRegular);
            // This group holds no controls directly. Its only child mirrors the two levels of
            // swapping on the function side: SelectedDawSwap picks a per-DAW group, and that
            // group's ScrubShuttleSwap picks supported or unsupported functions.
            pluginCtrlGroup.AddControlGroup(scrubShuttleSelectedDawCtrlGroup);
            ControlGroup scrubShuttleSelectedDawSupportCtrlGroup = new ControlGroup("EvratixTile.Plugin.Controls.PluginControls.ScrubShuttleSelectedDaw.ScrubShuttleSwitch",
                    AssignerRegularity.TileRegular_UF1,
                    tileRegular);
            scrubShuttleSelectedDawCtrlGroup.AddControlGroup(scrubShuttleSelectedDawSupportCtrlGroup);
            // These two controls pair with PluginMixer.TcScrub and PluginMixer.JogWheelOrNavMode
            // when the DAW supports scrub/shuttle. When it does not, they pair with NoFunctionId
            // and PluginMixer.JogWheel, so the switch goes dead but the jog wheel still works.
            scrubShuttleSelectedDawSupportCtrlGroup.AddControl("Evratix.Uf1.General.ScrubShuttleSwitch");
            scrubShuttleSelectedDawSupportCtrlGroup.AddControl("Evratix.Uf1.JogWheel.Encoder.Position");


            // The ChanStripPlugin blank in BuildPluginFunctionGroups holds the place of the
            // channel-strip group below. The RegularityRegularGroupSwapper fills it with a group
            // from BuildChannelStripFunctionGroup.
            ControlGroup selectedPluginCtrlGroup = new ControlGroup("EvratixTile.Plugin.Controls.PluginControls.SelectedPlugin",
                    AssignerRegularity.TileRegular_UF1,
                    tileRegular);
            pluginCtrlGroup.AddControlGroup(selectedPluginCtrlGroup);

            ControlGroup chanStripCtrlGroup = new ControlGroup("EvratixTile.Plugin.Controls.PluginControls.SelectedPlugin.ChanStrip",
                    AssignerRegularity.TileRegular_UF1,
                    tileRegular);
            selectedPluginCtrlGroup.AddControlGroup(chanStripCtrlGroup);
            // The 21 controls of this group match the 21 functions of
            // BuildChannelStripFunctionGroup in order. For example, the two PluginUf1Display
            // controls get DawPanOrPluginPan, SlotDisplayLabel gets DisplayedSlotIndex and
            // TopSwitch gets Bypass.
            chanStripCtrlGroup.AddControl("Evratix.Uf1.Strip.Encoder.Switch");
            chanStripCtrlGroup.AddControl("Evratix.Uf1.Strip.Encoder.Position");
            chanStripCtrlGroup.AddControl("Evratix.Uf1.Strip.Encoder.Touch");
            chanStripCtrlGroup.AddControl("PluginUf1DisplaySwitch");
            chanStripCtrlGroup.AddControl("PluginUf1DisplayPosition");
            chanStripCtrlGroup.AddControl("SlotDisplayLabel");
            chanStripCtrlGroup.AddControl("SlotDisplayInputMeterMode");
            chanStripCtrlGroup.AddControl("Evratix.Uf1.Strip.TopSwitch");
            chanStripCtrlGroup.AddControl("Evratix.Uf1.SmallDisplay.Strip.TopBgColour");
            // This control receives HostTrackName. TextLengthLimit in BuildHelperFunctions reads
            // this same control id (with a limit argument of 8) to produce
            // LimitedLengthTrackNameDisplayValue, which the small display's TrackName control
            // shows.
            chanStripCtrlGroup.AddControl("TrackNameDisplayLengthLimiter");
            chanStripCtrlGroup.AddControl("Evratix.Uf1.Strip.SoloSwitch");
            chanStripCtrlGroup.AddControl("Evratix.Uf1.Strip.CutSwitch");
            // The colour adapter's two controls receive HostTrackColour.LedColourType and
            // IsSelected. The adapter function itself, Uf1MainFaderColourAdapter, is assigned to
            // the strip select switch in the static group.
            chanStripCtrlGroup.AddControl("Uf1MainFaderColourAdapter.Colour");
            chanStripCtrlGroup.AddControl("Uf1MainFaderColourAdapter.StraightThrough");
            chanStripCtrlGroup.AddControl("Evratix.Uf1.Strip.Fader.Touch");
            chanStripCtrlGroup.AddControl("Evratix.Uf1.Strip.Fader.Position");
            chanStripCtrlGroup.AddControl("Evratix.Uf1.SmallDisplay.FaderGainString");
            chanStripCtrlGroup.AddControl("Evratix.Uf1.SmallDisplay.ChannelTypeText");
            chanStripCtrlGroup.AddControl("Evratix.Uf1.SmallDisplay.PluginSignalMeter");
            chanStripCtrlGroup.AddControl("Evratix.Uf1.SmallDisplay.ChanStripCompMeter");
            chanStripCtrlGroup.AddControl("Evratix.Uf1.SmallDisplay.ChanStripGateMeter");
        }

        /// <summary>
        /// Builds the large screen's control tree under its own root. It has four sub-groups
        /// (DawHostSwap, LcdArea, EQCurve, Static) with four plain controls between the first and
        /// second. BuildLargeLcdFunctionGroups adds, in the same order, a blank, four functions,
        /// two blanks and the static group.
        /// </summary>
        private void BuildLargeLcdControlGroup()
        {
            ControlGroup parentCtrlGroup = new ControlGroup(new ControlGroupId("Uf1Tile.Plugin.LargeScreen.Controls",
                    AssignerRegularity.TileRegular_UF1, Uf1TileRegular));

            // These ten controls (mid-zone mode plus three rows of string, selected and active)
            // are matched entry for entry by both the DawHostSwap and ChannelSwap function groups.
            // The LedDrivenGroupSwapper switches between those two groups.
            var selDawSwapCtrlGroup = new ControlGroup("Uf1Tile.Plugin.LargeScreen.Controls.DawHostSwap",
                    AssignerRegularity.TileRegular_UF1, Uf1TileRegular);
            parentCtrlGroup.AddControlGroup(selDawSwapCtrlGroup);

            selDawSwapCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.MidZoneMode");
            for ( int i = 1; i <= 3; ++i )
            {
                selDawSwapCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.StringArray" + i);
                selDawSwapCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.StringArraySelected" + i);
                selDawSwapCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.StringArrayActive" + i);
            }
            // These four controls pair with CurrentDawHostChannelStripsSoloClear,
            // FineControlOnOffString and two LedOnId entries in BuildLargeLcdFunctionGroups.
            parentCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.SoloActive");
            parentCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.StringArray5");
            parentCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.StringArraySelected5");
            parentCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.StringArrayActive5");

            // LcdArea wraps a single child group. On the function side the LcdAreaSwap blank is
            // handed to the page mapper, which swaps in the per-page groups built in
            // BuildLargeLcdSwitchEncoderFunctionGroups.
            var lcdAreaSwapCtrlGroup = new ControlGroup("Uf1Tile.PluginMixer.LargeScreen.Controls.LcdArea",
                    AssignerRegularity.TileRegular_UF1, Uf1TileRegular);
            parentCtrlGroup.AddControlGroup(lcdAreaSwapCtrlGroup);
            var curCtrlGroup = new ControlGroup("Uf1Tile.PluginMixer.LargeScreen.Controls.LcdArea.Regularity",
                    AssignerRegularity.TileRegular_UF1, Uf1TileRegular);
            lcdAreaSwapCtrlGroup.AddControlGroup(curCtrlGroup);

            // Channel 3 yields the switch "Evratix.Uf1.Screen.ScreenKey3Switch", while its top
            // string keeps one shared name and is told apart by the Mackie channel regular
            // argument. This loop finishes all channels before the encoder loop below starts, so
            // the control order is all screen keys first, then all encoders.
            foreach(int channel in AssignerRegularityHelper.AllRegulars(AssignerRegularity.LgxChannelRegular_Mackie))
            {
                curCtrlGroup.AddControl("Evratix.Uf1.Screen.ScreenKey" + channel + "Switch");
                curCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.TopString", AssignerRegularity.LgxChannelRegular_Mackie, channel, 0);
            }

            // For each Mackie channel there is an encoder switch and position, named by suffix,
            // plus the PluginUf1Display pair bound to that channel's regular. That is the same
            // control-name prefix given to the per-channel PluginLcdControlAdaptor instances in
            // BuildHelperFunctions.
            foreach ( int channel in AssignerRegularityHelper.AllRegulars(AssignerRegularity.LgxChannelRegular_Mackie))
            {
                curCtrlGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder" + channel + ".Switch");
                curCtrlGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder" + channel + ".Position");
                curCtrlGroup.AddControl("PluginUf1DisplaySwitch", AssignerRegularity.LgxChannelRegular_Mackie, channel, 0);
                curCtrlGroup.AddControl("PluginUf1DisplayPosition", AssignerRegularity.LgxChannelRegular_Mackie, channel, 0);
            }

            // String array 4 and the page switches sit after the per-channel controls, so any
            // function list for this group has to put its matching entries after all per-channel
            // entries as well.
            curCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.StringArray4");
            curCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.StringArraySelected4");
            curCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.StringArrayActive4");

            curCtrlGroup.AddControl("Evratix.Uf1.General.PrevPageSwitch");
            curCtrlGroup.AddControl("Evratix.Uf1.General.NextPageSwitch");

            // The single EQ curve display control. The EQCurveSwap blank on the function side is
            // filled by a PluginFunctionGroupGroupSwapper with the curve-data group that matches
            // the selected channel-strip plugin's regularity.
            var eqCurveSwapCtrlGroup = new ControlGroup("Uf1Tile.PluginMixer.LargeScreen.Controls.EQCurve",
                   AssignerRegularity.TileRegular_UF1, Uf1TileRegular);
            parentCtrlGroup.AddControlGroup(eqCurveSwapCtrlGroup);
            eqCurveSwapCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.EQCurve", AssignerRegularity.TileRegular_UF1, Uf1TileRegular, 0);

            // Added last so it lines up with BuildLcdStaticFunctionGroup, which
            // BuildLargeLcdFunctionGroups also adds after its two swap blanks.
            BuildLargeLcdStaticControlsGroup(parentCtrlGroup);
        }

        /// <summary>
        /// Adds six mode controls, then five controls per Mackie channel, then string arrays 6 to
        /// 8. BuildLcdStaticFunctionGroup mirrors this layout entry for entry.
        /// </summary>
        private void BuildLargeLcdStaticControlsGroup(ControlGroup parentGroup)
        {
            ControlGroup curCtrlGroup = new ControlGroup("Uf1Tile.PluginMixer.LargeScreen.Controls.LcdArea.Static",
                    AssignerRegularity.TileRegular_UF1, Uf1TileRegular);
            parentGroup.AddControlGroup(curCtrlGroup);

            // control needed by Perst Fw
            curCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.TopMode");
            // used by mixer plugin
            curCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.LayerSelect");
            // Together with TopMode and LayerSelect, these first six controls pair with
            // LCDTopZoneTextUserColour, LedOffId, LedOffId, LedOnId, NoFunctionId and NoFunctionId
            // in that order.
            curCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.MeterPluginMode");
            curCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.ConvertTopStringsUpperCase");
            curCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.McuLayoutSubMode");
            curCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.SelAssignStr");
            // Per channel, TopZoneOn pairs with LedOnId, LowZoneMode with LCDLowZoneModeVPotBar,
            // LowString and LowBarValue with that channel's PluginUf1 low string and bar, and
            // LowZoneColour with NoFunctionId.
            foreach (int i in AssignerRegularityHelper.AllRegulars(AssignerRegularity.LgxChannelRegular_Mackie))
            {
                curCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.TopZoneOn", AssignerRegularity.LgxChannelRegular_Mackie, i);
                curCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowZoneMode", AssignerRegularity.LgxChannelRegular_Mackie, i);
                curCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowString", AssignerRegularity.LgxChannelRegular_Mackie, i, 0);
                curCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowBarValue", AssignerRegularity.LgxChannelRegular_Mackie, i, 0);
                curCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowZoneColour", AssignerRegularity.LgxChannelRegular_Mackie, i, 0);
            }

            // i runs 6, 7 and 8, adding three controls each (nine in all).
            // BuildLcdStaticFunctionGroup gives all nine NoFunctionId.
            for (int i = 6; i <= 8; ++i)
            {
                curCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.StringArray" + i);
                curCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.StringArraySelected" + i);
                curCtrlGroup.AddControl("Evratix.Uf1.LargeDisplay.StringArrayActive" + i);
            }
        }

        /// <summary>
        /// Adds nine controls under the plugin root, in the same order as the nine functions in
        /// BuildSmallDisplayFunctionGroup. For example, LowBarValue pairs with PluginUf1LcdBar and
        /// TopString with the "BYPASS" string.
        /// </summary>
        private void BuildSmallDisplayControlGroup(ControlGroup parentGroup, int tileRegular)
        {

            ControlGroup curCtrlGroup = new ControlGroup("Uf1Tile.PluginMixer.SmallScreen.Controls",
                    AssignerRegularity.TileRegular_UF1, tileRegular);
            parentGroup.AddControlGroup(curCtrlGroup);

            // outputs controls
            curCtrlGroup.AddControl("Evratix.Uf1.SmallDisplay.LowBarValue");
            curCtrlGroup.AddControl("Evratix.Uf1.SmallDisplay.LowString");
            curCtrlGroup.AddControl("Evratix.Uf1.SmallDisplay.LowZoneColour");
            curCtrlGroup.AddControl("Evratix.Uf1.SmallDisplay.TopString");
            curCtrlGroup.AddControl("Evratix.Uf1.SmallDisplay.TrackName");
            curCtrlGroup.AddControl("Evratix.Uf1.SmallDisplay.ChanSlot");
            curCtrlGroup.AddControl("Evratix.Uf1.SmallDisplay.IdentifyTile");

            // inputs controls
            curCtrlGroup.AddControl("Evratix.Uf1.SmallDisplay.MidZoneOn");

            // Uf1 only controls
            curCtrlGroup.AddControl("Evratix.Uf1.SmallDisplay.LowZoneMode");
        }

        /// <summary>
        /// Each comment label below heads the functions for one or more controls of
        /// BuildStaticPluginControlGroup. Positions matter more than labels: the 23 entries here
        /// pair with the 23 static controls in order.
        /// </summary>
        private static void BuildStaticPluginFunctionGroup(FunctionGroup parentFuncGroup, int tileRegular)
        {
            FunctionGroup curFuncGroup = new FunctionGroup(new FunctionGroupId("Uf1Tile.Plugin.Functions.Static",
                    Uf1TileRegularity, tileRegular));
            parentFuncGroup.AddFunctionGroup(curFuncGroup);

            // ENC_SWITCH_UF1:  LH encoder switch functions
            curFuncGroup.AddFunction("PressToSelectDawHost", AssignerRegularity.SoftRegular, 0, 0);
            // Paired with the encoder position. BuildHelperFunctions defines this id as a
            // forwarder that scrolls the selected channel-strip plugin, or the current DAW host
            // number while DawHostModeSelectMode is lit.
            curFuncGroup.AddFunction("ScrollDawHostOrScrollPlugins", AssignerRegularity.SoftRegular, 0, 0);

            // ENC_TOUCH_UF1:  LH encoder touch functions
            curFuncGroup.AddFunction(NoFunctionId);    // none natively, but forwarded from the small 'screen'

            // FLIP_UF1:  Flip switch functions
            curFuncGroup.AddFunction("Uf1FollowsSelectedPluginMixerChannel.Invert", AssignerRegularity.SoftRegular, 0, 0);   // NOTE: just used for identification purposes, function not really used
            // Sits at the strip select switch's position. The adapter's Colour and StraightThrough
            // controls are fed from the channel-strip group.
            curFuncGroup.AddFunction("Uf1MainFaderColourAdapter");

            // SCR_ENC_POS_UF1:  Screen encoder position functions
            curFuncGroup.AddFunction("DataRoot.PluginMixer.ScrollUp", AssignerRegularity.HardRegular, 0, 0);
            curFuncGroup.AddFunction("DataRoot.PluginMixer.ScrollDown", AssignerRegularity.HardRegular, 0, 0);
            curFuncGroup.AddFunction("DataRoot.PluginMixer.ScrollLeft", AssignerRegularity.HardRegular, 0, 0);
            curFuncGroup.AddFunction("DataRoot.PluginMixer.ScrollRight", AssignerRegularity.HardRegular, 0, 0);

            // REWIND_SW_UF1:  Rewind switch functions
            curFuncGroup.AddFunction("PluginMixer.Rw", AssignerRegularity.SoftRegular, 0, 0); // NOTE just used for identification purposes, function not really used

            // FORWARD_SW_UF1:  Forward switch functions
            curFuncGroup.AddFunction("PluginMixer.Fw", AssignerRegularity.SoftRegular, 0, 0); // NOTE just used for identification purposes, function not really used

            // STOP_SW_UF1:  Stop switch functions
            curFuncGroup.AddFunction("PluginMixer.Stop", AssignerRegularity.SoftRegular, 0, 0); // NOTE just used for identification purposes, function not really used

            // PLAY_SW_UF1:  Play switch functions
            curFuncGroup.AddFunction("PluginMixer.Play", AssignerRegularity.SoftRegular, 0, 0); // NOTE just used for identification purposes, function not really used

            // REC_SW_UF1:  Record switch functions
            curFuncGroup.AddFunction("PluginMixer.Rec", AssignerRegularity.SoftRegular, 0, 0); // NOTE just used for identification purposes, function not really used

            // LOOP_SW_UF1:  Loop switch functions
            curFuncGroup.AddFunction("PluginMixer.CycleOrLoopMode", AssignerRegularity.SoftRegular, 0, 0); // NOTE just used for identification purposes, function not really used

            // MASTER_UF1:  Master switch functions
            curFuncGroup.AddFunction("MoveSelectedPluginDownBy8", AssignerRegularity.TileRegular_UF1, Uf1TileRegular, 0);
            // The previous and next bank switches get these two functions, which
            // BuildHelperFunctions turns into forwarders between the virtual-tile and UF1-specific
            // move-by-8 functions.
            curFuncGroup.AddFunction("MoveSelectedPluginUpBy8", AssignerRegularity.TileRegular_UF1, Uf1TileRegular, 0);
            // This entry uses the tileRegular parameter, while the two above use Uf1TileRegular
            // directly. With the only caller here, both are the same value. The id matches the
            // ToggleSwitchFunction created in BuildHelperFunctions.
            curFuncGroup.AddFunction("PluginMixerMeterPluginModeActive", AssignerRegularity.TileRegular_UF1, tileRegular, 0);
            curFuncGroup.AddFunction("CurrentDawHostChannelStripsSoloClear", AssignerRegularity.SoftRegular, 0, 0);

            // UNIVERSAL_UF1:  Universal functions
            curFuncGroup.AddFunction("EncoderFineAdjust");
            // The fine-adjust trigger and the TwoTch switch get the latched and momentary
            // fine-adjust functions. FineControlOnOffString reads the momentary one to show ON or
            // OFF.
            curFuncGroup.AddFunction("Momentary.EncoderFineAdjust");

            // LCD_SMALL_UF1:  Group for static elements on the small screen
            curFuncGroup.AddFunction("PluginMixer.Timecode", AssignerRegularity.SoftRegular, 0, 0);

            // Misc functions
            curFuncGroup.AddFunction("Uf1SelectedChannelStripExists", AssignerRegularity.SoftRegular, 0, 0);
        }

        /// <summary>
        /// Builds the plugin function sub-tree. A SelectedDawSwap blank holds the place of the
        /// scrub/shuttle controls, and a selected-plugin group holds the ChanStripPlugin blank for
        /// the channel-strip controls. It also creates the per-DAW and supported/unsupported groups
        /// that BuildSelectionFunctions swaps in by name.
        /// </summary>
        private static void BuildPluginFunctionGroups(FunctionGroup parentFuncGroup, int tileRegular)
        {
            FunctionGroup pluginGroup = new FunctionGroup(new FunctionGroupId("Uf1Tile.Plugin.Functions.Plugin",
                    Uf1TileRegularity, tileRegular));
            parentFuncGroup.AddFunctionGroup(pluginGroup);

            //
            // TRANSPORT FUNCTIONS (for pressing to swap and for scrubbing)
            //

            pluginGroup.AddBlankFunctionGroup("SelectedDawSwap");

            // Builds one group per virtual MCU regular, for example "...ScrubShuttleSelectedDaw2"
            // for regular 2. These names are the targets that the EnumDrivenGroupSwapper instances
            // in BuildSelectionFunctions look up. Each group holds only the ScrubShuttleSwap blank
            // that the DawType swapper fills.
            foreach (int regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.TileRegular_EVRATIX_VIRTUAL_MCU))
            {
                var curGroup = new FunctionGroup(new FunctionGroupId("Uf1Tile.Plugin.Functions.Plugin.ScrubShuttleSelectedDaw" + regular, Uf1TileRegularity, tileRegular));
                curGroup.AddBlankFunctionGroup("ScrubShuttleSwap");
            }

            // The two entries pair with the scrub/shuttle switch and the jog wheel position. The
            // DawType swapper picks this group for the ProTools, Reaper and LogicProX layer
            // options.
            FunctionGroup scrubShuttleSupportedParentFuncGroup = new FunctionGroup(new FunctionGroupId("Uf1Tile.Plugin.Functions.Plugin.ScrubShuttleSelectedDaw.ScrubShuttleSupported", Uf1TileRegularity, tileRegular));
            scrubShuttleSupportedParentFuncGroup.AddFunction("PluginMixer.TcScrub", AssignerRegularity.SoftRegular, 0, 0);
            scrubShuttleSupportedParentFuncGroup.AddFunction("PluginMixer.JogWheelOrNavMode", AssignerRegularity.SoftRegular, 0, 0);

            // This is the counterpart for every other DAW-based layer option. The switch gets
            // NoFunctionId, and the jog wheel falls back to PluginMixer.JogWheel.
            FunctionGroup scrubShuttleNotSupportedParentFuncGroup = new FunctionGroup(new FunctionGroupId("Uf1Tile.Plugin.Functions.Plugin.ScrubShuttleSelectedDaw.ScrubShuttleNotSupported", Uf1TileRegularity, tileRegular));
            scrubShuttleNotSupportedParentFuncGroup.AddFunction(NoFunctionId);
            scrubShuttleNotSupportedParentFuncGroup.AddFunction("PluginMixer.JogWheel", AssignerRegularity.SoftRegular, 0, 0);

            //
            // SELECTED PLUGIN EQ + CHANNEL STRIP + PAN CONTROL FUNCTIONS
            //

            FunctionGroup selectedPluginParentFuncGroup = new FunctionGroup(new FunctionGroupId("Uf1Tile.Plugin.Functions.Plugin.SelectedPlugin", Uf1TileRegularity, Uf1TileRegular));
            // Unlike its siblings, this group id uses Uf1TileRegular, not the tileRegular
            // parameter. The RegularityRegularGroupSwapper in BuildSelectionFunctions names this
            // exact id and its ChanStripPlugin blank.
            pluginGroup.AddFunctionGroup(selectedPluginParentFuncGroup);
            selectedPluginParentFuncGroup.AddBlankFunctionGroup("ChanStripPlugin");
        }

        /// <summary>
        /// Builds the large screen's function tree to mirror BuildLargeLcdControlGroup. It adds a
        /// DawHostSelectSwap blank, four static functions, the LcdAreaSwap and EQCurveSwap blanks
        /// and the static group. It then builds the two ten-entry groups the LedDrivenGroupSwapper
        /// chooses between, and finally the paged switch/encoder groups.
        /// </summary>
        private void BuildLargeLcdFunctionGroups()
        {
            // The name "Uf1Tile.Plugin.LargeScreen.Functions" is also given to the
            // LedDrivenGroupSwapper and, with Uf1TileRegular, to the page mapper. Those use it to
            // find this group's swap blanks.
            var parentFuncGroup = new FunctionGroup("Uf1Tile.Plugin.LargeScreen.Functions", Uf1TileRegularity, 1);

            //
            // lcd mode root swap group
            //

            parentFuncGroup.AddBlankFunctionGroup("DawHostSelectSwap");

            //
            // lcd mode sub-mode selection group + function groups and swap functions
            //

            // daw host mode selection group
            var dawHostSwapParentFuncGroup = new FunctionGroup("Uf1Tile.Plugin.LargeScreen.Functions.DawHostSwap", Uf1TileRegularity, Uf1TileRegular);
            // The ten entries of this group match the ten DawHostSwap controls. The mid-zone mode
            // is followed by, for each of DAWs 1 to 3, the host info (or dashes), a highlight
            // function and nothing for the active string.
            dawHostSwapParentFuncGroup.AddFunction("MidZoneChannelExpand", AssignerRegularity.SoftRegular, 0, 0);

            // i is the virtual MCU regular of a DAW, so i = 2 reads HostInfoStringOrDashes and
            // HighlightedDawHost for DAW 2. This assumes that regulars 1 to 3 exist for
            // TileRegular_EVRATIX_VIRTUAL_MCU.
            for (int i = 1; i <= 3; ++i)
            {
                int selectedDawIdx = i;
                dawHostSwapParentFuncGroup.AddFunction("HostInfoStringOrDashes", AssignerRegularity.TileRegular_EVRATIX_VIRTUAL_MCU, selectedDawIdx, 0);
                dawHostSwapParentFuncGroup.AddFunction("HighlightedDawHost", AssignerRegularity.TileRegular_EVRATIX_VIRTUAL_MCU, selectedDawIdx, 0);
                dawHostSwapParentFuncGroup.AddFunction(NoFunctionId);
            }

            // plugin mixer channel strip mode selection group
            var chanStripSwapParentFuncGroup = new FunctionGroup("Uf1Tile.Plugin.LargeScreen.Functions.ChannelSwap", Uf1TileRegularity, Uf1TileRegular);
            // In this alternative group for the same ten controls, only the first row is used. It
            // shows PluginMixerHostDawName with a lit LED, while rows 2 and 3 get NoFunctionId and
            // LedOffId.
            chanStripSwapParentFuncGroup.AddFunction("MidZoneNormal", AssignerRegularity.SoftRegular, 0, 0);
            for (int i = 1; i <= 3; ++i)
            {
                // Only i == 1 gets a real function. For i = 2 and i = 3 the string slot gets
                // NoFunctionId and the selected slot gets LedOffId.
                chanStripSwapParentFuncGroup.AddFunction(i == 1 ? new FunctionId("PluginMixerHostDawName", AssignerRegularity.SoftRegular, 0) : NoFunctionId);
                chanStripSwapParentFuncGroup.AddFunction(i == 1 ? LedOnId : LedOffId);
                chanStripSwapParentFuncGroup.AddFunction(NoFunctionId);
            }

            //
            // Static functions
            //
            parentFuncGroup.AddFunction("CurrentDawHostChannelStripsSoloClear", AssignerRegularity.SoftRegular, 0, 0);
            // The four static functions pair with SoloActive, StringArray5, StringArraySelected5
            // and StringArrayActive5. So the fifth string row shows the fine-adjust ON or OFF
            // text.
            parentFuncGroup.AddFunction("FineControlOnOffString", AssignerRegularity.TileRegular_UF1, Uf1TileRegular, 0);
            parentFuncGroup.AddFunction(LedOnId);    // never controlled via CD-R
            parentFuncGroup.AddFunction(LedOnId);    // never controlled via CD-R
            // Both blanks are filled later: LcdAreaSwap by the page mapper created in
            // BuildLargeLcdSwitchEncoderFunctionGroups, and EQCurveSwap by the
            // PluginFunctionGroupGroupSwapper built on this same parent.
            parentFuncGroup.AddBlankFunctionGroup("LcdAreaSwap");
            parentFuncGroup.AddBlankFunctionGroup("EQCurveSwap");
            // The static group must come after the two blanks to line up with
            // BuildLargeLcdStaticControlsGroup. The switch/encoder builder runs last because it
            // needs this parent's blanks to exist.
            BuildLcdStaticFunctionGroup(parentFuncGroup);
            BuildLargeLcdSwitchEncoderFunctionGroups(parentFuncGroup);
        }

        /// <summary>
        /// The function list matches BuildLargeLcdStaticControlsGroup in order: six mode entries,
        /// five entries per Mackie channel, then nine NoFunctionId entries for string arrays 6 to
        /// 8. Its id uses regular 1, while the control group uses Uf1TileRegular.
        /// </summary>
        private void BuildLcdStaticFunctionGroup(FunctionGroup parentGroup)
        {
            FunctionGroup curFuncGroup = new FunctionGroup("Uf1Tile.Plugin.LargeScreen.Functions.Static",
                    Uf1TileRegularity, 1);
            parentGroup.AddFunctionGroup(curFuncGroup);

            // Paired with the TopMode control, the first entry of the static control group.
            curFuncGroup.AddFunction("LCDTopZoneTextUserColour", AssignerRegularity.SoftRegular, 0, 0);
            curFuncGroup.AddFunction(LedOffId);  // not available on 'hardware' but is available on CD-R
            curFuncGroup.AddFunction(LedOffId);  // not available on 'hardware' but is available on CD-R
            curFuncGroup.AddFunction(LedOnId);   // always is lit so can update once
            curFuncGroup.AddFunction(NoFunctionId); // not available on 'hardware' but is available on CD-R, not used
            curFuncGroup.AddFunction(NoFunctionId); // not available on 'hardware' but is available on CD-R, not used
            // Each Mackie channel gets five entries. The low string and bar are bound to that
            // channel's regular, so channel 3 reads PluginUf1LcdLowString and PluginUf1LcdBar at
            // regular 3.
            foreach (int i in AssignerRegularityHelper.AllRegulars(AssignerRegularity.LgxChannelRegular_Mackie))
            {
                // control doesn't set this function so need to create a function to send to constant
                curFuncGroup.AddFunction(LedOnId);   // always is lit so can update once
                curFuncGroup.AddFunction("LCDLowZoneModeVPotBar", AssignerRegularity.SoftRegular, 0, 0);
                curFuncGroup.AddFunction("PluginUf1LcdLowString", AssignerRegularity.LgxChannelRegular_Mackie, i, 0);
                curFuncGroup.AddFunction("PluginUf1LcdBar", AssignerRegularity.LgxChannelRegular_Mackie, i, 0);
                curFuncGroup.AddFunction(NoFunctionId);
            }

            // Three rows of three NoFunctionId entries, one for each string, selected and active
            // control of arrays 6 to 8.
            for (int i = 6; i <= 8; ++i)
            {
                curFuncGroup.AddFunction(NoFunctionId);
                curFuncGroup.AddFunction(NoFunctionId);
                curFuncGroup.AddFunction(NoFunctionId);
            }
        }

        /// <summary>
        /// The nine entries match the nine controls of BuildSmallDisplayControlGroup in order.
        /// LowString shows PluginUf1LcdLowString, TopString shows the "BYPASS" string, TrackName
        /// shows the length-limited track name and LowZoneMode gets LCDLowZoneModeVPotBar.
        /// </summary>
        private void BuildSmallDisplayFunctionGroup(FunctionGroup parentGroup)
        {
            FunctionGroup curFuncGroup = new FunctionGroup("Uf1Tile.PluginMixer.SmallScreen.Functions",
                Uf1TileRegularity, Uf1TileRegular);
            parentGroup.AddFunctionGroup(curFuncGroup);

            // These two are named without a regularity. Their names share the "PluginUf1" prefix
            // given to the tile-level PluginLcdControlAdaptor in BuildHelperFunctions.
            curFuncGroup.AddFunction("PluginUf1LcdBar");
            curFuncGroup.AddFunction("PluginUf1LcdLowString");
            curFuncGroup.AddFunction("LowZoneSubModeColour", AssignerRegularity.SoftRegular, 0, 0);
            curFuncGroup.AddFunction("BypassString", AssignerRegularity.SoftRegular, 0, 0);
            curFuncGroup.AddFunction("LimitedLengthTrackNameDisplayValue");
            curFuncGroup.AddFunction("PluginSlotLabelDisplayText");
            // The IdentifyTile and MidZoneOn controls get LedOffId and LedOnId respectively.
            curFuncGroup.AddFunction(LedOffId);  // identification
            curFuncGroup.AddFunction(LedOnId);   // identification

            curFuncGroup.AddFunction("LCDLowZoneModeVPotBar", AssignerRegularity.SoftRegular, 0, 0);
        }

        /// <summary>
        /// Creates the static page mapper and the EQ curve swapper, then builds eight parameter
        /// pages for each expected channel-strip regularity. Every page has four switch slots, four
        /// encoder slots, a page string, two LedOnId entries and previous/next functions. Where a
        /// regularity lacks a feature, a blank switch or encoder stands in its slot.
        /// </summary>
        private static void BuildLargeLcdSwitchEncoderFunctionGroups(FunctionGroup parentGroup)
        {
            // This FunctionGroupId is used only as a naming base. BuildLcdRootFunctionGroup
            // appends the page number, giving "Uf1Tile.Plugin.Functions.Plugin.Page1" to "Page8",
            // and its regularity, regular and index also form the mapper's group specifier.
            var parentFuncGroupBuilder = new FunctionGroupId("Uf1Tile.Plugin.Functions.Plugin.Page", Uf1TileRegularity, Uf1TileRegular);
            // The soft-regularity function that each SelectedPluginFunctionGroup below follows.
            // The same name is the selector of the RegularityRegularGroupSwapper and the target of
            // a forwarder in BuildHelperFunctions.
            var selectedPluginFunctionId = new FunctionId("Uf1SelectedPlugin.ChannelStrip", AssignerRegularity.SoftRegular);

            // The mapper is given the large-screen function group and its LcdAreaSwap blank, the
            // page-name base and specifier, a suffix for its own entries and a final count of 8.
            // That count equals the number of page blocks below. Every AddSwitchFunction,
            // AddEncoderFunction and AddPrevAndNextFunctions call passes this mapper.
            s_largeLcdSwitchEncoderAreaMapperAndSwapper = new SelectedParamGroupSwapping.FunctionToPageListMapperAndSwapper(
                HostedPluginTypeEx.GetExpectedRegularities(HostedPluginType.ChannelStrip),
                new FunctionGroupId("Uf1Tile.Plugin.LargeScreen.Functions", Uf1TileRegularity, Uf1TileRegular),
                parentFuncGroupBuilder.Name,
                new FunctionGroupSpecifier(parentFuncGroupBuilder.Regularity, parentFuncGroupBuilder.Regular, parentFuncGroupBuilder.Index),
                "LcdAreaSwap",
                ".PluginLargeLcdSwitchEncoderAreaPage",
                AssignerRegularity.TileRegular_UF1, Uf1TileRegular, 8
            );

            // Swaps into the EQCurveSwap blank of the large-screen parent. Each
            // SelectedPluginFunctionGroup built in the loop below is passed this swapper.
            var pluginRegularityGroupSwapper = new PluginFunctionGroupGroupSwapper(parentGroup, "EQCurveSwap", null);

            // One curve group is built per expected channel-strip regularity, named with the
            // regularity's enum name appended. The switch below adds a curve-data function only
            // for three regularities.
            foreach (AssignerRegularity regularity in HostedPluginTypeEx.GetExpectedRegularities(HostedPluginType.ChannelStrip))
            {
                var funcGroup = new SelectedPluginFunctionGroup(
                        new FunctionGroupId("Uf1Tile.Plugin.LargeScreen.Functions.EQCurve.PluginRegularity" + regularity, Uf1TileRegularity, Uf1TileRegular),
                        regularity,
                        selectedPluginFunctionId,
                        pluginRegularityGroupSwapper);

                // Any other regularity falls through every case, so its curve group is left with
                // no plugin function.
                switch (regularity)
                {
                    case AssignerRegularity.SoftRegular_UF1:
                        funcGroup.AddPluginFunction("ChannelStripEQCurveData");
                        break;

                    case AssignerRegularity.SoftRegular_C_4KB_PLUS_LGX_PLUGIN:
                        funcGroup.AddPluginFunction("4KBEQCurveData");
                        break;
                    
                    case AssignerRegularity.SoftRegular_C_4KE:
                        funcGroup.AddPluginFunction("4KEEQCurveData");
                        break;
                }
            }

            // Page 1
            int pageNum = 1;
            {
                // Each page block builds its own root "…Page<n>" with a RegularitySwap blank, plus
                // a swapper into that blank. The braces keep pluginRegularityGroupSwapper2 local,
                // so each page declares a fresh one.
                var pluginRegularityGroupSwapper2 = new PluginFunctionGroupGroupSwapper(BuildLcdRootFunctionGroup(parentFuncGroupBuilder, "RegularitySwap", pageNum), "RegularitySwap", null);
                
                foreach (AssignerRegularity regularity in HostedPluginTypeEx.GetExpectedRegularities(HostedPluginType.ChannelStrip))
                {
                    // Named "…Page1." plus the regularity's enum name, one for each expected
                    // channel-strip regularity. These per-regularity groups are handed to the
                    // page's swapper.
                    var subRootFuncGroup = BuildLcdSelectedPluginFunctionGroup(pageNum, parentFuncGroupBuilder, regularity,
                            selectedPluginFunctionId, pluginRegularityGroupSwapper2);

                    // Each switch call passes the page number and the mapper together with three
                    // parameter names. In most calls all three are equal. Page 3 and later pass
                    // "EqColour.Switch", "EqColour" and "EqColour.Switch".
                    AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                            "PhaseInvert", "PhaseInvert", "PhaseInvert");
                    // The saturation slot is filled only for regularities that report saturation.
                    // Otherwise a blank keeps the slot count the same, so later switches stay in
                    // their positions.
                    if (ChannelStripPathRegularityConfig.HasSaturation(regularity))
                    {
                        AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                                "SaturationIn", "SaturationIn", "SaturationIn");
                    }
                    else
                    {
                        AddBlankSwitch(subRootFuncGroup);
                    }
                    AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                            "SoloSafe2", "SoloSafe2", "SoloSafe2");

                    // On page 1 the two PanAndFaderLevelSetToPlugins entries are added directly
                    // and are not passed to the mapper. They come between the three switch calls
                    // and the encoder calls.
                    subRootFuncGroup.AddFunction("PanAndFaderLevelSetToPlugins", AssignerRegularity.SoftRegular, 0, 0);
                    subRootFuncGroup.AddFunction("PanAndFaderLevelSetToPlugins", AssignerRegularity.SoftRegular, 0, 0);

                    AddEncoderFunction(subRootFuncGroup, regularity, s_largeLcdSwitchEncoderAreaMapperAndSwapper, pageNum,
                            "Reset.Width", "Width", "Width", "Width");
                    if (ChannelStripPathRegularityConfig.HasSaturation(regularity))
                    {
                        AddEncoderFunction(subRootFuncGroup, regularity, s_largeLcdSwitchEncoderAreaMapperAndSwapper, pageNum,
                                "Reset.SaturationAmount", "SaturationAmount", "SaturationAmount", "SaturationAmount");
                    }
                    else
                    {
                        AddBlankEncoder(subRootFuncGroup);
                    }
                    AddEncoderFunction(subRootFuncGroup, regularity, s_largeLcdSwitchEncoderAreaMapperAndSwapper, pageNum,
                            "Reset.OutputTrim", "OutputTrim", "OutputTrim", "OutputTrim");
                    AddEncoderFunction(subRootFuncGroup, regularity, s_largeLcdSwitchEncoderAreaMapperAndSwapper, pageNum,
                            "Reset.CompMix", "CompMix", "CompMix", "CompMix");

                    // Refers to the "n/8" read-only string created for this page number in
                    // BuildHelperFunctions. Page 1 reads "PluginParameterPage1String", whose text
                    // is "1/8".
                    subRootFuncGroup.AddFunction("PluginParameterPage" + pageNum + "String", AssignerRegularity.SoftRegular, 0, 0);

                    // below are needed for encoder touch action
                    subRootFuncGroup.AddFunction(LedOnId);    // never controlled via CD-R
                    subRootFuncGroup.AddFunction(LedOnId);    // never controlled via CD-R

                    // Adds the previous and next functions for this page through the mapper, as
                    // the last entries of every per-regularity page group.
                    AddPrevAndNextFunctions(subRootFuncGroup, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper);
                }
            }

            // Page 2
            ++pageNum;
            {
                // Page 2 layout: the switch slots are SidechainListen, a blank, HighQuality and
                // StateASelected, and the encoder slots are InputTrim, a blank, HighPassFreq and
                // LowPassFreq.
                var pluginRegularityGroupSwapper2 = new PluginFunctionGroupGroupSwapper(BuildLcdRootFunctionGroup(parentFuncGroupBuilder, "RegularitySwap", pageNum), "RegularitySwap", null);

                foreach (AssignerRegularity regularity in HostedPluginTypeEx.GetExpectedRegularities(HostedPluginType.ChannelStrip))
                {
                    var subRootFuncGroup = BuildLcdSelectedPluginFunctionGroup(pageNum, parentFuncGroupBuilder, regularity,
                            selectedPluginFunctionId, pluginRegularityGroupSwapper2);

                    AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                            "SidechainListen", "SidechainListen", "SidechainListen");
                    // A blank switch in the second slot for every regularity. Unlike page 1, this
                    // one depends on no feature check.
                    AddBlankSwitch(subRootFuncGroup);
                    AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                            "HighQuality", "HighQuality", "HighQuality");

                    AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                            "StateASelected", "StateASelected", "StateASelected");

                    AddEncoderFunction(subRootFuncGroup, regularity, s_largeLcdSwitchEncoderAreaMapperAndSwapper, pageNum,
                            "Reset.InputTrim", "InputTrim", "InputTrim", "InputTrim");
                    AddBlankEncoder(subRootFuncGroup);
                    AddEncoderFunction(subRootFuncGroup, regularity, s_largeLcdSwitchEncoderAreaMapperAndSwapper, pageNum,
                            "Reset.HighPassFreq", "HighPassFreq", "HighPassFreq", "HighPassFreq");
                    AddEncoderFunction(subRootFuncGroup, regularity, s_largeLcdSwitchEncoderAreaMapperAndSwapper, pageNum,
                            "Reset.LowPassFreq", "LowPassFreq", "LowPassFreq", "LowPassFreq");

                    subRootFuncGroup.AddFunction("PluginParameterPage" + pageNum + "String", AssignerRegularity.SoftRegular, 0, 0);

                    // below are needed for encoder touch action
                    subRootFuncGroup.AddFunction(LedOnId);    // never controlled via CD-R
                    subRootFuncGroup.AddFunction(LedOnId);    // never controlled via CD-R

                    AddPrevAndNextFunctions(subRootFuncGroup, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper);
                }
            }

            // Page 3
            ++pageNum;
            {
                // Pages 3 to 6 cover the EQ bands and share one pattern: a band switch or blank, a
                // blank, an EqE or EqColour or blank switch, EqIn, and then the band's encoders
                // padded with blanks to four.
                var pluginRegularityGroupSwapper2 = new PluginFunctionGroupGroupSwapper(BuildLcdRootFunctionGroup(parentFuncGroupBuilder, "RegularitySwap", pageNum), "RegularitySwap", null);
                foreach (AssignerRegularity regularity in HostedPluginTypeEx.GetExpectedRegularities(HostedPluginType.ChannelStrip))
                {
                    var subRootFuncGroup = BuildLcdSelectedPluginFunctionGroup(pageNum, parentFuncGroupBuilder, regularity,
                            selectedPluginFunctionId, pluginRegularityGroupSwapper2);

                    AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                            "LowEqBell", "LowEqBell", "LowEqBell");
                    AddBlankSwitch(subRootFuncGroup);
                    // EqE is checked before the colour option, so a regularity that reports both
                    // gets only the EqE switch.
                    if (ChannelStripPathRegularityConfig.HasEqE(regularity))
                    {
                        AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                                "EqE", "EqE", "EqE");
                    }
                    else if (ChannelStripPathRegularityConfig.HasEqBrownBlackOrange(regularity))
                    {
                        AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                                "EqColour.Switch", "EqColour", "EqColour.Switch");
                    }
                    else
                    {
                        AddBlankSwitch(subRootFuncGroup);
                    }
                    AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                            "EqIn", "EqIn", "EqIn");

                    AddEncoderFunction(subRootFuncGroup, regularity, s_largeLcdSwitchEncoderAreaMapperAndSwapper, pageNum,
                            "Reset.LowEqGain", "LowEqGain", "LowEqGain", "LowEqGain");
                    AddEncoderFunction(subRootFuncGroup, regularity, s_largeLcdSwitchEncoderAreaMapperAndSwapper, pageNum,
                            "Reset.LowEqFreq", "LowEqFreq", "LowEqFreq", "LowEqFreq");
                    AddBlankEncoder(subRootFuncGroup);
                    AddBlankEncoder(subRootFuncGroup);

                    subRootFuncGroup.AddFunction("PluginParameterPage" + pageNum + "String", AssignerRegularity.SoftRegular, 0, 0);

                    // below are needed for encoder touch action
                    subRootFuncGroup.AddFunction(LedOnId);    // never controlled via CD-R
                    subRootFuncGroup.AddFunction(LedOnId);    // never controlled via CD-R

                    AddPrevAndNextFunctions(subRootFuncGroup, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper);
                }
            }

            // Page 4
            ++pageNum;
            {
                // Page 4 (low-mid band) has two blank switches where pages 3 and 6 have a bell
                // switch and a blank. Its encoders are gain, frequency, Q and a blank.
                var pluginRegularityGroupSwapper2 = new PluginFunctionGroupGroupSwapper(BuildLcdRootFunctionGroup(parentFuncGroupBuilder, "RegularitySwap", pageNum), "RegularitySwap", null);
                foreach (AssignerRegularity regularity in HostedPluginTypeEx.GetExpectedRegularities(HostedPluginType.ChannelStrip))
                {
                    var subRootFuncGroup = BuildLcdSelectedPluginFunctionGroup(pageNum, parentFuncGroupBuilder, regularity,
                            selectedPluginFunctionId, pluginRegularityGroupSwapper2);

                    // Two blank switch slots in a row, then the EQ-type switch and EqIn, keep the
                    // same positions as on page 3.
                    AddBlankSwitch(subRootFuncGroup);
                    AddBlankSwitch(subRootFuncGroup);
                    if (ChannelStripPathRegularityConfig.HasEqE(regularity))
                    {
                        AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                                "EqE", "EqE", "EqE");
                    }
                    else if (ChannelStripPathRegularityConfig.HasEqBrownBlackOrange(regularity))
                    {
                        AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                                "EqColour.Switch", "EqColour", "EqColour.Switch");
                    }
                    else
                    {
                        AddBlankSwitch(subRootFuncGroup);
                    }
                    AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                            "EqIn", "EqIn", "EqIn");

                    AddEncoderFunction(subRootFuncGroup, regularity, s_largeLcdSwitchEncoderAreaMapperAndSwapper, pageNum, 
                            "Reset.LowMidEqGain", "LowMidEqGain", "LowMidEqGain", "LowMidEqGain");
                    AddEncoderFunction(subRootFuncGroup, regularity, s_largeLcdSwitchEncoderAreaMapperAndSwapper, pageNum,
                            "Reset.LowMidEqFreq", "LowMidEqFreq", "LowMidEqFreq", "LowMidEqFreq");
                    AddEncoderFunction(subRootFuncGroup, regularity, s_largeLcdSwitchEncoderAreaMapperAndSwapper, pageNum, 
                            "Reset.LowMidEqQ", "LowMidEqQ", "LowMidEqQ", "LowMidEqQ");
                    AddBlankEncoder(subRootFuncGroup);

                    subRootFuncGroup.AddFunction("PluginParameterPage" + pageNum + "String", AssignerRegularity.SoftRegular, 0, 0);

                    // below are needed for encoder touch action
                    subRootFuncGroup.AddFunction(LedOnId);    // never controlled via CD-R
                    subRootFuncGroup.AddFunction(LedOnId);    // never controlled via CD-R

                    AddPrevAndNextFunctions(subRootFuncGroup, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper);
                }
            }

            // Page 5
            ++pageNum;
            {
                // Page 5 repeats the page 4 layout for the high-mid band: gain, frequency and Q
                // encoders after two blank switches.
                var pluginRegularityGroupSwapper2 = new PluginFunctionGroupGroupSwapper(BuildLcdRootFunctionGroup(parentFuncGroupBuilder, "RegularitySwap", pageNum), "RegularitySwap", null);
                foreach (AssignerRegularity regularity in HostedPluginTypeEx.GetExpectedRegularities(HostedPluginType.ChannelStrip))
                {
                    var subRootFuncGroup = BuildLcdSelectedPluginFunctionGroup(pageNum, parentFuncGroupBuilder, regularity,
                            selectedPluginFunctionId, pluginRegularityGroupSwapper2);

                    AddBlankSwitch(subRootFuncGroup);
                    AddBlankSwitch(subRootFuncGroup);
                    if (ChannelStripPathRegularityConfig.HasEqE(regularity))
                    {
                        AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                                "EqE", "EqE", "EqE");
                    }
                    else if (ChannelStripPathRegularityConfig.HasEqBrownBlackOrange(regularity))
                    {
                        AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                                "EqColour.Switch", "EqColour", "EqColour.Switch");
                    }
                    else
                    {
                        AddBlankSwitch(subRootFuncGroup);
                    }
                    AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                            "EqIn", "EqIn", "EqIn");

                    AddEncoderFunction(subRootFuncGroup, regularity, s_largeLcdSwitchEncoderAreaMapperAndSwapper, pageNum,
                            "Reset.HighMidEqGain", "HighMidEqGain", "HighMidEqGain", "HighMidEqGain");
                    AddEncoderFunction(subRootFuncGroup, regularity, s_largeLcdSwitchEncoderAreaMapperAndSwapper, pageNum,
                            "Reset.HighMidEqFreq", "HighMidEqFreq", "HighMidEqFreq", "HighMidEqFreq");
                    AddEncoderFunction(subRootFuncGroup, regularity, s_largeLcdSwitchEncoderAreaMapperAndSwapper, pageNum,
                            "Reset.HighMidEqQ", "HighMidEqQ", "HighMidEqQ", "HighMidEqQ");
                    AddBlankEncoder(subRootFuncGroup);

                    subRootFuncGroup.AddFunction("PluginParameterPage" + pageNum + "String", AssignerRegularity.SoftRegular, 0, 0);

                    // below are needed for encoder touch action
                    subRootFuncGroup.AddFunction(LedOnId);    // never controlled via CD-R
                    subRootFuncGroup.AddFunction(LedOnId);    // never controlled via CD-R

                    AddPrevAndNextFunctions(subRootFuncGroup, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper);
                }
            }

            // Page 6
            ++pageNum;
            {
                // Page 6 mirrors page 3 for the high band: a HighEqBell switch and gain and
                // frequency encoders, followed by two blank encoder slots.
                var pluginRegularityGroupSwapper2 = new PluginFunctionGroupGroupSwapper(BuildLcdRootFunctionGroup(parentFuncGroupBuilder, "RegularitySwap", pageNum), "RegularitySwap", null);
                foreach (AssignerRegularity regularity in HostedPluginTypeEx.GetExpectedRegularities(HostedPluginType.ChannelStrip))
                {
                    var subRootFuncGroup = BuildLcdSelectedPluginFunctionGroup(pageNum, parentFuncGroupBuilder, regularity,
                            selectedPluginFunctionId, pluginRegularityGroupSwapper2);

                    AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                            "HighEqBell", "HighEqBell", "HighEqBell");
                    AddBlankSwitch(subRootFuncGroup);
                    if (ChannelStripPathRegularityConfig.HasEqE(regularity))
                    {
                        AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                                "EqE", "EqE", "EqE");
                    }
                    else if (ChannelStripPathRegularityConfig.HasEqBrownBlackOrange(regularity))
                    {
                        AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                                "EqColour.Switch", "EqColour", "EqColour.Switch");
                    }
                    else
                    {
                        AddBlankSwitch(subRootFuncGroup);
                    }
                    AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                            "EqIn", "EqIn", "EqIn");

                    AddEncoderFunction(subRootFuncGroup, regularity, s_largeLcdSwitchEncoderAreaMapperAndSwapper, pageNum,
                            "Reset.HighEqGain", "HighEqGain", "HighEqGain", "HighEqGain");
                    AddEncoderFunction(subRootFuncGroup, regularity, s_largeLcdSwitchEncoderAreaMapperAndSwapper, pageNum,
                            "Reset.HighEqFreq", "HighEqFreq", "HighEqFreq", "HighEqFreq");
                    AddBlankEncoder(subRootFuncGroup);
                    AddBlankEncoder(subRootFuncGroup);

                    subRootFuncGroup.AddFunction("PluginParameterPage" + pageNum + "String", AssignerRegularity.SoftRegular, 0, 0);

                    // below are needed for encoder touch action
                    subRootFuncGroup.AddFunction(LedOnId);    // never controlled via CD-R
                    subRootFuncGroup.AddFunction(LedOnId);    // never controlled via CD-R

                    AddPrevAndNextFunctions(subRootFuncGroup, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper);
                }
            }

            // Page 7
            ++pageNum;
            {
                // Page 7 holds the compressor: fast attack and peak switches (each depending on a
                // feature check), sidechain listen and DynamicsIn, then ratio, threshold and
                // release encoders and a blank.
                var pluginRegularityGroupSwapper2 = new PluginFunctionGroupGroupSwapper(BuildLcdRootFunctionGroup(parentFuncGroupBuilder, "RegularitySwap", pageNum), "RegularitySwap", null);
                foreach (AssignerRegularity regularity in HostedPluginTypeEx.GetExpectedRegularities(HostedPluginType.ChannelStrip))
                {
                    var subRootFuncGroup = BuildLcdSelectedPluginFunctionGroup(pageNum, parentFuncGroupBuilder, regularity,
                            selectedPluginFunctionId, pluginRegularityGroupSwapper2);

                    // The fast-attack check decides the first slot here and also the second slot
                    // of page 8.
                    if (ChannelStripPathRegularityConfig.HasFastAttack(regularity))
                    {
                        AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                                "CompFastAttack", "CompFastAttack", "CompFastAttack");
                    }
                    else
                    {
                        AddBlankSwitch(subRootFuncGroup);
                    }

                    if (ChannelStripPathRegularityConfig.HasCompPeak(regularity))
                    {
                        AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                                "CompPeak", "CompPeak", "CompPeak");
                    }
                    else
                    {
                        AddBlankSwitch(subRootFuncGroup);
                    }
                    AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                            "SidechainListen", "SidechainListen", "SidechainListen");
                    AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                            "DynamicsIn", "DynamicsIn", "DynamicsIn");

                    // The third parameter name gets a "Real." prefix for regularities with
                    // discrete ratio steps. It becomes "Real.CompRatio" when HasDiscreteCompRatio
                    // is true, and stays "CompRatio" when it is false. The other three names are
                    // never prefixed.
                    AddEncoderFunction(subRootFuncGroup, regularity, s_largeLcdSwitchEncoderAreaMapperAndSwapper, pageNum,
                            "Reset.CompRatio", "CompRatio",
                            (ChannelStripPathRegularityConfig.HasDiscreteCompRatio(regularity) ? "Real." : "") + "CompRatio", "CompRatio");
                    AddEncoderFunction(subRootFuncGroup, regularity, s_largeLcdSwitchEncoderAreaMapperAndSwapper, pageNum,
                            "Reset.CompThreshold", "CompThreshold", "CompThreshold", "CompThreshold");
                    AddEncoderFunction(subRootFuncGroup, regularity, s_largeLcdSwitchEncoderAreaMapperAndSwapper, pageNum,
                            "Reset.CompRelease", "CompRelease",
                            (ChannelStripPathRegularityConfig.HasDiscreteCompRelease(regularity) ? "Real." : "") + "CompRelease", "CompRelease");
                    AddBlankEncoder(subRootFuncGroup);

                    subRootFuncGroup.AddFunction("PluginParameterPage" + pageNum + "String", AssignerRegularity.SoftRegular, 0, 0);

                    // below are needed for encoder touch action
                    subRootFuncGroup.AddFunction(LedOnId);    // never controlled via CD-R
                    subRootFuncGroup.AddFunction(LedOnId);    // never controlled via CD-R

                    AddPrevAndNextFunctions(subRootFuncGroup, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper);
                }
            }

            // Page 8
            ++pageNum;
            {
                // Page 8 holds the gate: expander and optional fast-attack switches, a blank and
                // DynamicsIn. Its encoders are range, threshold, release (with the same "Real."
                // rule as page 7) and hold or a blank.
                var pluginRegularityGroupSwapper2 = new PluginFunctionGroupGroupSwapper(BuildLcdRootFunctionGroup(parentFuncGroupBuilder, "RegularitySwap", pageNum), "RegularitySwap", null);
                foreach (AssignerRegularity regularity in HostedPluginTypeEx.GetExpectedRegularities(HostedPluginType.ChannelStrip))
                {
                    var subRootFuncGroup = BuildLcdSelectedPluginFunctionGroup(pageNum, parentFuncGroupBuilder, regularity,
                            selectedPluginFunctionId, pluginRegularityGroupSwapper2);

                    AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                            "GateExpander", "GateExpander", "GateExpander");

                    if(ChannelStripPathRegularityConfig.HasFastAttack(regularity))
                    {
                        AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                            "GateFastAttack", "GateFastAttack", "GateFastAttack");
                    }
                    else
                    {
                        AddBlankSwitch(subRootFuncGroup);
                    }

                    AddBlankSwitch(subRootFuncGroup);
                    AddSwitchFunction(subRootFuncGroup, regularity, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper,
                            "DynamicsIn", "DynamicsIn", "DynamicsIn");

                    AddEncoderFunction(subRootFuncGroup, regularity, s_largeLcdSwitchEncoderAreaMapperAndSwapper, pageNum,
                            "Reset.GateRange", "GateRange", "GateRange", "GateRange");
                    AddEncoderFunction(subRootFuncGroup, regularity, s_largeLcdSwitchEncoderAreaMapperAndSwapper, pageNum,
                            "Reset.GateThreshold", "GateThreshold", "GateThreshold", "GateThreshold");
                    AddEncoderFunction(subRootFuncGroup, regularity, s_largeLcdSwitchEncoderAreaMapperAndSwapper, pageNum,
                            "Reset.GateRelease", "GateRelease",
                            (ChannelStripPathRegularityConfig.HasDiscreteGateRelease(regularity) ? "Real." : "") + "GateRelease", "GateRelease");
                    // The hold encoder is the only gate encoder that depends on a feature check.
                    // Without hold, the fourth encoder slot is blank.
                    if (ChannelStripPathRegularityConfig.HasGateHold(regularity))
                    {
                        AddEncoderFunction(subRootFuncGroup, regularity, s_largeLcdSwitchEncoderAreaMapperAndSwapper, pageNum, 
                                "Reset.GateHold", "GateHold", "GateHold", "GateHold");
                    }
                    else
                    {
                        AddBlankEncoder(subRootFuncGroup);
                    }

                    subRootFuncGroup.AddFunction("PluginParameterPage" + pageNum + "String", AssignerRegularity.SoftRegular, 0, 0);

                    // below are needed for encoder touch action
                    subRootFuncGroup.AddFunction(LedOnId);    // never controlled via CD-R
                    subRootFuncGroup.AddFunction(LedOnId);    // never controlled via CD-R

                    AddPrevAndNextFunctions(subRootFuncGroup, pageNum, s_largeLcdSwitchEncoderAreaMapperAndSwapper);
                }
            }
        }

        /// <summary>
        /// Creates a page root named by appending the page number to the base name, using the base
        /// id's regularity and regular. The base "…Plugin.Page" with page 3 gives "…Plugin.Page3".
        /// The result holds only the named blank that the page's swapper fills.
        /// </summary>
        private static FunctionGroup BuildLcdRootFunctionGroup(FunctionGroupId pageGroupStartId, string regularitySwapPoint, int pageNum)
        {
            FunctionGroup retVal = new FunctionGroup(new FunctionGroupId(pageGroupStartId.Name + pageNum, pageGroupStartId.Regularity,
                    pageGroupStartId.Regular)); 
            // This is the only content of the page root; the per-regularity group is swapped into
            // it.
            retVal.AddBlankFunctionGroup(regularitySwapPoint);
            return retVal;
        }

        /// <summary>
        /// Creates one page's group for one channel-strip regularity, named
        /// "&lt;base&gt;&lt;page&gt;.&lt;regularity&gt;". For example, page 2 and SoftRegular_UF1
        /// give "…Plugin.Page2.SoftRegular_UF1". The group follows the selected-plugin function and
        /// is registered with the page's regularity swapper.
        /// </summary>
        private static SelectedPluginFunctionGroup BuildLcdSelectedPluginFunctionGroup(int pageNum, FunctionGroupId pageGroupStartId, AssignerRegularity regularity, 
            FunctionId selectedPluginFuncId, PluginFunctionGroupGroupSwapper pluginRegularityGroupSwapper)
        {
            return new SelectedPluginFunctionGroup(new FunctionGroupId(pageGroupStartId.Name + pageNum + "." + regularity, pageGroupStartId.Regularity, 
                        pageGroupStartId.Regular), regularity, selectedPluginFuncId, pluginRegularityGroupSwapper);
        }

        /// <summary>
        /// Builds the 21-entry channel-strip group that the RegularityRegularGroupSwapper asks for
        /// when the selected channel-strip plugin changes, using that plugin's regularity and
        /// regular. The group name is always "Uf1Tile.Plugin.Functions.ChannelStrip", which is the
        /// name passed to that swapper. The entries pair with the ChanStrip controls in order.
        /// </summary>
        private static void BuildChannelStripFunctionGroup(AssignerRegularity regularity, int regular)
        {
            FunctionGroup csGroup = new FunctionGroup(new FunctionGroupId("Uf1Tile.Plugin.Functions.ChannelStrip",
                regularity, regular));

            // ENC_RESET_UF1:  LH encoder reset functions
            csGroup.AddFunction("Reset.DawPanOrPluginPan");

            // ENC_POSITION_UF1:  LH encoder position functions
            csGroup.AddFunction("DawPanOrPluginPan");

            // ENC_TOUCH_UF1:  LH encoder touch functions
            csGroup.AddFunction(NoFunctionId);  // none natively, but forwarded from the small 'screen'

            // FLIP_UF1:  Flip switch functions
            csGroup.AddFunction("DawPanOrPluginPan");
            // The two PluginUf1Display controls both get DawPanOrPluginPan, and the next entry,
            // DisplayedSlotIndex, goes to SlotDisplayLabel.
            csGroup.AddFunction("DawPanOrPluginPan");
            csGroup.AddFunction("DisplayedSlotIndex");

            // CHAN_TOP_UF1
            csGroup.AddFunction("SelectChanStripInputMeter", AssignerRegularity.SoftRegular, 0, 0);

            // CHAN_SOLO_UF1
            csGroup.AddFunction("Bypass");

            // CHAN_TOUCH_UF1
            csGroup.AddFunction("HostTrackColour.LedColourType");
            // HostTrackName goes to the TrackNameDisplayLengthLimiter control, not straight to a
            // display. The small display reads the limited value through
            // LimitedLengthTrackNameDisplayValue.
            csGroup.AddFunction("HostTrackName");
            csGroup.AddFunction("Solo2");
            csGroup.AddFunction("Cut2");

            // CHAN_SELECT_UF1:  Fader channel select functions
            csGroup.AddFunction("HostTrackColour.LedColourType");
            // These two go to the fader colour adapter's Colour and StraightThrough controls.
            csGroup.AddFunction("IsSelected");

            // FADER_TOUCH_UF1:  Fader touch functions
            csGroup.AddFunction(NoFunctionId);

            // FADER_UF1:  Fader position functions
            csGroup.AddFunction("DawFaderLevelOrPluginFaderLevel");
            // The fader position and the fader gain string both read
            // DawFaderLevelOrPluginFaderLevel.
            csGroup.AddFunction("DawFaderLevelOrPluginFaderLevel");

            // SLOT_DISPLAY_UF1:  Display of plugin name in the VPot for the selected plugin slot
            switch (regularity)
            {
                // The slot's name text depends on the plugin's regularity. Each of the three known
                // regularities has its own name function, so SoftRegular_C_4KE shows Lcd4kEName.
                case AssignerRegularity.SoftRegular_UF1:
                    csGroup.AddFunction("LcdChannelStrip2Name", AssignerRegularity.SoftRegular, 0, 0);
                    break;

                case AssignerRegularity.SoftRegular_C_4KB_PLUS_LGX_PLUGIN:
                    csGroup.AddFunction("Lcd4kBName", AssignerRegularity.SoftRegular, 0, 0);
                    break;

                case AssignerRegularity.SoftRegular_C_4KE:
                    csGroup.AddFunction("Lcd4kEName", AssignerRegularity.SoftRegular, 0, 0);
                    break;

                // Any other regularity still gets an entry, so the three meter functions after it
                // keep their positions against the meter controls.
                default:
                    csGroup.AddFunction("LcdUnknownChanStripName", AssignerRegularity.SoftRegular, 0, 0);
                    break;
            }

            // LCD_SMALL_UF1:  Group for 'dynamic' elements on the small screen
            csGroup.AddFunction("InputOrOutputSignalMeter");
            // The last three entries feed the plugin signal meter and the compressor and gate
            // meters, the last three ChanStrip controls.
            csGroup.AddFunction("CompGainMeterInfo");
            csGroup.AddFunction("GateGainMeterInfo");
        }

        /// <summary>
        /// Creates the derived functions the groups refer to by name. Most are
        /// FunctionForwardingAssignerFunction instances with a new id, a driving function, a
        /// selector lambda and a list of candidate ids, where each selector's range matches its
        /// list's length. Results are not kept, so any setup these objects do happens in their
        /// constructors.
        /// </summary>
        protected override void BuildHelperFunctions()
        {
            // The selector gives 1 while DawHostModeSelectMode's LED is On, which picks
            // CurrentSelectedDawHostNumber. Any other LED status gives 0 and picks the UF1
            // channel-strip plugin scroll. The encoder position therefore scrolls DAW hosts in
            // host-select mode and plugins otherwise.
            new FunctionForwardingAssignerFunction<LedValueEventArgs>(new FunctionId("ScrollDawHostOrScrollPlugins", AssignerRegularity.SoftRegular),
                   new FunctionId("DawHostModeSelectMode", AssignerRegularity.SoftRegular),
                   ledArgs => ledArgs.LedStatus == LedStatus.On ? 1 : 0,
                   new FunctionId[] {
                       new FunctionId("Uf1ScrollSelectedPlugin.ChannelStrip", AssignerRegularity.TileRegular_UF1, Uf1TileRegular),
                       new FunctionId("CurrentSelectedDawHostNumber", AssignerRegularity.SoftRegular) });

            // Each UfLayer regular gets its own pair of switch functions, both bound to that
            // layer's regular.
            foreach (int selectedLayerRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.UfLayer))
            {
                var layerOptionIsPluginMixerSwitchFuncRegular = selectedLayerRegular;
                // This is built once per UF1 layer, on the layer's LayerOptionSelection. It reports
                // whether that layer's option is the UF1 plugin mixer.
                new EnumToSwitch<LayerOption>("LayerOptionSelection",
                     AssignerRegularity.UfLayer, layerOptionIsPluginMixerSwitchFuncRegular, 0,
                     "LayerOptionIsPluginMixer",
                     new string[] { "Pm", "PlugMixer", "Layer is Plugin Mixer" }, LayerOption.Uf1PluginMixer);

                // Takes as inputs the layer's LayerOptionIsPluginMixer and the tile's
                // PluginMixerMeterPluginModeActive toggle. So the meter-plugin mode is reported
                // per layer only for layers whose option is the UF1 plugin mixer.
                new AndSwitchFunction("MeterPluginModeActiveOnPluginMixerLayer",
                     AssignerRegularity.UfLayer, layerOptionIsPluginMixerSwitchFuncRegular, 0,
                     new string[] { "MMPM", "Layer HUI Meter Plugin Mode" },
                     new List<FunctionId>() {
                         new FunctionId("LayerOptionIsPluginMixer", AssignerRegularity.UfLayer, layerOptionIsPluginMixerSwitchFuncRegular),
                         new FunctionId("PluginMixerMeterPluginModeActive", AssignerRegularity.TileRegular_UF1, Uf1TileRegular)
                     });
            }

            // A constant string function shared by every per-DAW forwarder below.
            var hostInfoDashesStringFunction = new ReadonlyStringAssignerFunction("HostInfoDashes", AssignerRegularity.SoftRegular, 0, 0, "-------");
            foreach (int regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.TileRegular_EVRATIX_VIRTUAL_MCU))
            {
                // Runs for each virtual MCU regular. HostInfoStringOrDashes for that DAW shows the
                // dashes string when the DAW's HostInfoString is empty, and otherwise forwards
                // HostInfoString itself.
                new FunctionForwardingAssignerFunction<TextValueEventArgs>(
                    new FunctionId("HostInfoStringOrDashes", AssignerRegularity.TileRegular_EVRATIX_VIRTUAL_MCU, regular),
                    new FunctionId("HostInfoString", AssignerRegularity.TileRegular_EVRATIX_VIRTUAL_MCU, regular),
                    textArgs =>
                    {
                        // An empty text gives 0, which picks hostInfoDashesStringFunction. Any
                        // non-empty text gives 1, which picks HostInfoString.
                        return textArgs.TxtValue.Length == 0 ? 0 : 1;
                    },
                    new FunctionId[] {
                        hostInfoDashesStringFunction.Id,
                        new FunctionId("HostInfoString", AssignerRegularity.TileRegular_EVRATIX_VIRTUAL_MCU, regular) }
                );
            }

            // Maps the current DAW host number onto that DAW's host info string. A value of 2
            // picks HostInfoString at regular 2. Both -1 and 0 land on NoFunctionId at index 0.
            // The list has four entries, covering 0 to 3.
            new FunctionForwardingAssignerFunction<IntValueEventArgs>(
                new FunctionId("PluginMixerHostDawName", AssignerRegularity.SoftRegular),
                new FunctionId("CurrentSelectedDawHostNumber", AssignerRegularity.SoftRegular),
                intArgs =>
                {
                    // check for -1 as a 'DAW name' of "" is valid
                    return intArgs.IntValue == -1 ? 0 : intArgs.IntValue;
                },
                new FunctionId[] {
                    NoFunctionId, // only 0 mechanism for not displaying
                    new FunctionId("HostInfoString", AssignerRegularity.TileRegular_EVRATIX_VIRTUAL_MCU, 1),
                    new FunctionId("HostInfoString", AssignerRegularity.TileRegular_EVRATIX_VIRTUAL_MCU, 2),
                    new FunctionId("HostInfoString", AssignerRegularity.TileRegular_EVRATIX_VIRTUAL_MCU, 3) }
            );

            //
            // CD-R FINE/COARSE DISPLAY MODE FUNCTIONS
            //
            new FunctionForwardingAssignerFunction<LedValueEventArgs>(new FunctionId("FineControlOnOffString", AssignerRegularity.TileRegular_UF1, Uf1TileRegular),
                    new FunctionId("Momentary.EncoderFineAdjust", AssignerRegularity.TileRegular_UF1, Uf1TileRegular),
                ledValue =>
                {
                    // Only a Blinking LED on Momentary.EncoderFineAdjust gives index 1 and the
                    // "ON" string. Both On and Off give index 0 and the "OFF" string.
                    return ledValue.LedStatus == LedStatus.Blinking ? 1 : 0; // Uf1 LED blinking corresponds to Fine and is a value of 2
                },
                new FunctionId[] {
                    new ReadonlyStringAssignerFunction("OffString", AssignerRegularity.SoftRegular, 0, 0, "OFF").Id, // Uf1 LED off corresponds to Off and value of 0
                    new ReadonlyStringAssignerFunction("OnString", AssignerRegularity.SoftRegular, 0, 0, "ON").Id }); // Uf1 LED on corresponds to Coarse and value of 1

            //
            // CD-R OTHER FUNCTIONS
            //
            new ToggleSwitchFunction(new FunctionId("PluginMixerMeterPluginModeActive", AssignerRegularity.TileRegular_UF1, Uf1TileRegular), new string[] { "MPM", "Meter Plugin Mode" });

            // This fixed text is what the small display's TopString control shows, through the
            // BypassString entry in BuildSmallDisplayFunctionGroup.
            new ReadonlyStringAssignerFunction("BypassString", AssignerRegularity.SoftRegular, 0, 0, "BYPASS");

            // ENC_POSITION_UF1:   On LH encoder
            new PluginLcdControlAdaptor(AssignerRegularity.TileRegular_UF1, Uf1TileRegular, "PluginUf1", 11, 8, 0);

            // Creates LimitedLengthTrackNameDisplayValue from the TrackNameDisplayLengthLimiter
            // control, which the channel-strip group feeds with HostTrackName. The last argument
            // is 8.
            new TextLengthLimit(new FunctionId("LimitedLengthTrackNameDisplayValue", AssignerRegularity.TileRegular_UF1, Uf1TileRegular),
                new ControlId("TrackNameDisplayLengthLimiter", AssignerRegularity.TileRegular_UF1, Uf1TileRegular), 8);

            // PluginSlotLabelDisplayText is shown by the small display's ChanSlot control.
            new PluginSlotLabelDisplayText(AssignerRegularity.TileRegular_UF1, 1);

            // Adds one adaptor per Mackie channel regular, with the same "PluginUf1" prefix and
            // numeric arguments as the tile-level adaptor above. This matches the per-channel
            // PluginUf1Display controls and PluginUf1Lcd functions of the large screen.
            foreach (int regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.LgxChannelRegular_Mackie))
            {
                new PluginLcdControlAdaptor(AssignerRegularity.LgxChannelRegular_Mackie,
                        regular, "PluginUf1", 11, 8, 0);
            }

            for (int i = 1; i <= 8; ++i)
            {
                // Builds the eight page-label strings read by the parameter pages. For i = 5 this
                // gives "PluginParameterPage5String" with the text "5/8", since i and 8 are
                // concatenated around "/".
                new ReadonlyStringAssignerFunction("PluginParameterPage" + i + "String", AssignerRegularity.SoftRegular, 0, 0, i + "/" + 8);
            }
            //
            // FADERS FUNCTIONS
            //

            var scrollSelectedUf1TileChanStripCtrl = new SelectedPluginScroller("ScrollSelectedUf1TileChanStrip",
                    "ScreenUf1TileChanStripSelectionList", 3, AssignerRegularity.TileRegular_UF1, Uf1TileRegular,
                    HostedPluginType.ChannelStrip, $"Uf1TileSelectedPlugin.{HostedPluginType.ChannelStrip}");
            // Defines the UF1-only move-by-8 functions, which the MoveSelectedPlugin forwarders
            // below select when the invert switch blinks.
            scrollSelectedUf1TileChanStripCtrl.AddSelectedPluginMoveFunctions("MoveUf1SelectedPluginUpBy8", "MoveUf1SelectedPluginDownBy8", 8);

            // The function assigned to the strip MasterLockSwitch in the static group. A Blinking
            // LED on it switches all four forwarders below from the shared or virtual-tile
            // function to the UF1 tile's own function.
            var invertFuncId = new FunctionId("Uf1FollowsSelectedPluginMixerChannel.Invert", AssignerRegularity.SoftRegular, 0);

            // The interpolated name becomes "Uf1SelectedPlugin.ChannelStrip", the same literal
            // used elsewhere in this class. When the invert LED is not blinking it forwards the
            // shared SelectedPlugin.ChannelStrip. When the LED is blinking it forwards the UF1
            // tile's own selection, which the scroller above maintains.
            new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                    new FunctionId($"Uf1SelectedPlugin.{HostedPluginType.ChannelStrip}", AssignerRegularity.SoftRegular),
                    invertFuncId, ledArgs => ledArgs.LedStatus == LedStatus.Blinking ? 1 : 0,
                    new FunctionId[] {
                        new FunctionId($"SelectedPlugin.{HostedPluginType.ChannelStrip}", AssignerRegularity.SoftRegular),
                        new FunctionId($"Uf1TileSelectedPlugin.{HostedPluginType.ChannelStrip}", AssignerRegularity.SoftRegular) });

            // The same invert rule for scrolling: not blinking forwards ScrollSelectedChanStrip on
            // virtual tile 1, and blinking forwards the UF1 tile scroller created above.
            new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                    new FunctionId("Uf1ScrollSelectedPlugin.ChannelStrip", AssignerRegularity.TileRegular_UF1, Uf1TileRegular),
                    invertFuncId, ledArgs => ledArgs.LedStatus == LedStatus.Blinking ? 1 : 0,
                    new FunctionId[] {
                        new FunctionId("ScrollSelectedChanStrip", AssignerRegularity.TileRegular_EVRATIX_VIRTUAL, 1),
                        new FunctionId("ScrollSelectedUf1TileChanStrip", AssignerRegularity.TileRegular_UF1, Uf1TileRegular) });

            // The next and previous bank switches use these two forwarders. With the invert LED
            // not blinking, they move the selection on virtual tile 1. With it blinking, they use
            // the UF1 scroller's own move-by-8 functions.
            new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                    new FunctionId("MoveSelectedPluginUpBy8", AssignerRegularity.TileRegular_UF1, Uf1TileRegular),
                    invertFuncId, ledArgs => ledArgs.LedStatus == LedStatus.Blinking ? 1 : 0,
                    new FunctionId[] {
                        new FunctionId("MoveUc1SelectedChanStripPluginUpBy8", AssignerRegularity.TileRegular_EVRATIX_VIRTUAL, 1),
                        new FunctionId("MoveUf1SelectedPluginUpBy8", AssignerRegularity.TileRegular_UF1, Uf1TileRegular) });
            new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                    new FunctionId("MoveSelectedPluginDownBy8", AssignerRegularity.TileRegular_UF1, Uf1TileRegular),
                    invertFuncId, ledArgs => ledArgs.LedStatus == LedStatus.Blinking ? 1 : 0,
                    new FunctionId[] {
                        new FunctionId("MoveUc1SelectedChanStripPluginDownBy8", AssignerRegularity.TileRegular_EVRATIX_VIRTUAL, 1),
                        new FunctionId("MoveUf1SelectedPluginDownBy8", AssignerRegularity.TileRegular_UF1, Uf1TileRegular) });
        }

        /// <summary>
        /// Creates the swappers that fill the blank function groups left by the build methods. They
        /// are matched by group name plus swap-point name. This method also hooks the static page
        /// mapper to gesture and auto-page events, so it needs
        /// s_largeLcdSwitchEncoderAreaMapperAndSwapper to be set already.
        /// </summary>
        protected override void BuildSelectionFunctions()
        {
            // Fills DawHostSelectSwap in the large-screen group with either the ChannelSwap group,
            // which is listed with no function id, or the DawHostSwap group, which is tied to
            // DawHostModeSelectMode.
            new LedDrivenGroupSwapper("ChannelEncoderDawHostModeControls", "Uf1Tile.Plugin.LargeScreen.Functions", "DawHostSelectSwap",
                new FunctionGroupSpecifier[] { new FunctionGroupSpecifier(AssignerRegularity.TileRegular_UF1, Uf1TileRegular) },
                new[] {
                    new LedDrivenGroupSwapper.FunctionDetails(null, "Uf1Tile.Plugin.LargeScreen.Functions.ChannelSwap", null),
                    new LedDrivenGroupSwapper.FunctionDetails(new FunctionId("DawHostModeSelectMode", AssignerRegularity.SoftRegular), "Uf1Tile.Plugin.LargeScreen.Functions.DawHostSwap") });

            // For each DAW index, a DawType table is built that sends every valid DAW-based layer
            // option to the supported or unsupported scrub/shuttle group.
            foreach (int selectedDawIdx in AssignerRegularityHelper.AllRegulars(AssignerRegularity.TileRegular_EVRATIX_VIRTUAL_MCU))
            {
                var scrubShuttleSelectedDawSwapper = new List<EnumDrivenGroupSwapper<DawType>.FunctionDetails>();
                foreach (LayerOption layerOption in LayerOptionEx.AllValidDawBasedLayerOptions)
                {
                    // Only these three layer options get the supported group. Each option is
                    // looked up through GetDawTypeForLayerOption, so the table is keyed by
                    // DawType.
                    if (layerOption == LayerOption.ProTools || layerOption == LayerOption.Reaper || layerOption == LayerOption.LogicProX)
                    {
                        scrubShuttleSelectedDawSwapper.Add(new EnumDrivenGroupSwapper<DawType>.FunctionDetails(
                            LayerOptionEx.GetDawTypeForLayerOption(layerOption),
                            "Uf1Tile.Plugin.Functions.Plugin.ScrubShuttleSelectedDaw.ScrubShuttleSupported"));
                    }
                    else
                    {
                        scrubShuttleSelectedDawSwapper.Add(new EnumDrivenGroupSwapper<DawType>.FunctionDetails(
                             LayerOptionEx.GetDawTypeForLayerOption(layerOption),
                            "Uf1Tile.Plugin.Functions.Plugin.ScrubShuttleSelectedDaw.ScrubShuttleNotSupported"));
                    }
                }

                // Driven by DawPortConfiguredProtocol at the first virtual MIDI port for this DAW
                // index. It fills the ScrubShuttleSwap blank of "…ScrubShuttleSelectedDaw<n>", the
                // group created for the same index in BuildPluginFunctionGroups.
                new EnumDrivenGroupSwapper<DawType>(
                    new FunctionId("DawPortConfiguredProtocol", AssignerRegularity.LgxReservedSoftRegular_DynamicVirtualMidiPortNumbers, LayerToVirtualMidiPortMapper.GetFirstVirtualMidiPortForDaw(selectedDawIdx)),
                    "ScrubShuttleCommandLayerOptionUf1PluginMixer" + selectedDawIdx,
                    "Uf1Tile.Plugin.Functions.Plugin.ScrubShuttleSelectedDaw" + selectedDawIdx,
                    "ScrubShuttleSwap",
                    new FunctionGroupSpecifier[] { new FunctionGroupSpecifier(AssignerRegularity.TileRegular_UF1, Uf1TileRegular) },
                    scrubShuttleSelectedDawSwapper.ToArray());
            }

            // Maps the selected transport DAW to the per-DAW groups. None gets the blank group,
            // and Daw1 to Daw3 get "…ScrubShuttleSelectedDaw" followed by the enum's integer
            // value.
            var selectedDawTransportSwapper = new List<EnumDrivenGroupSwapper<ConfiguredDawInstance>.FunctionDetails>();
            selectedDawTransportSwapper.Add(new EnumDrivenGroupSwapper<ConfiguredDawInstance>.FunctionDetails(
                 ConfiguredDawInstance.None, FunctionGroup.BlankFunctionGroupId.Name,
                 FunctionGroupSpecifierHelpers.GetFunctionGroupSpecifier(FunctionGroup.BlankFunctionGroupId)));

            // The group name is resolved only when the enum's integer value equals the virtual MCU
            // regular used to name that group in BuildPluginFunctionGroups.
            selectedDawTransportSwapper.Add(new EnumDrivenGroupSwapper<ConfiguredDawInstance>.FunctionDetails(ConfiguredDawInstance.Daw1,
                "Uf1Tile.Plugin.Functions.Plugin.ScrubShuttleSelectedDaw" + (int)ConfiguredDawInstance.Daw1));
            selectedDawTransportSwapper.Add(new EnumDrivenGroupSwapper<ConfiguredDawInstance>.FunctionDetails(ConfiguredDawInstance.Daw2,
                "Uf1Tile.Plugin.Functions.Plugin.ScrubShuttleSelectedDaw" + (int)ConfiguredDawInstance.Daw2));
            selectedDawTransportSwapper.Add(new EnumDrivenGroupSwapper<ConfiguredDawInstance>.FunctionDetails(ConfiguredDawInstance.Daw3,
                "Uf1Tile.Plugin.Functions.Plugin.ScrubShuttleSelectedDaw" + (int)ConfiguredDawInstance.Daw3));

            // Fills the SelectedDawSwap blank of "Uf1Tile.Plugin.Functions.Plugin", driven by
            // PluginMixerSelectedTransportDaw. This is the outer of the two swap levels over the
            // scrub/shuttle controls.
            new EnumDrivenGroupSwapper<ConfiguredDawInstance>(
                new FunctionId("PluginMixerSelectedTransportDaw", AssignerRegularity.SoftRegular),
                "ScrubShuttleCommandSelectedDawUf1PluginMixer",
                "Uf1Tile.Plugin.Functions.Plugin", "SelectedDawSwap",
                new FunctionGroupSpecifier[] { new FunctionGroupSpecifier(AssignerRegularity.TileRegular_UF1, Uf1TileRegular) },
                selectedDawTransportSwapper.ToArray());

            // Driven by the local-only Uf1SelectedPlugin.ChannelStrip. It fills ChanStripPlugin in
            // the selected-plugin group and calls BuildChannelStripFunctionGroup with the current
            // regularity and regular to get the group it swaps in.
            new RegularityRegularGroupSwapper(new NetworkFunctionId("Uf1SelectedPlugin.ChannelStrip",
                AssignerRegularity.SoftRegular, 0, 0, AssignerFunctionLocation.LocalOnly),
                new FunctionGroupId("Uf1Tile.Plugin.Functions.Plugin.SelectedPlugin", AssignerRegularity.TileRegular_UF1, Uf1TileRegular),
                "ChanStripPlugin", "Uf1Tile.Plugin.Functions.ChannelStrip", 0,
                curRegularityAndRegular => BuildChannelStripFunctionGroup(curRegularityAndRegular.Regularity, curRegularityAndRegular.Regular));

            // A selected value whose Regularity is 0 gives LedOffId, and any other regularity
            // gives LedOnId. This drives the MidZoneHighlighted control through the static
            // function group.
            new FunctionForwardingAssignerFunction<RegularityRegularValueEventArgs>(
                new FunctionId("Uf1SelectedChannelStripExists", AssignerRegularity.SoftRegular, 0),
                new FunctionId("Uf1SelectedPlugin.ChannelStrip", AssignerRegularity.SoftRegular, 0),
                rrPresValue => rrPresValue.Regularity == 0 ? 0 : 1,
                    new FunctionId[] { LedOffId, LedOnId });

            // Attaches the current mapper to the static GestureStarted event. This is where the
            // static field must already be set; it is only set by BuildFunctionGroups.
            AudioParameterAssignerFunction.GestureStarted += s_largeLcdSwitchEncoderAreaMapperAndSwapper.FunctionAdjustmentStarted;

            // A control that raises DisplayIfValidChanged. AssignById below ties it to the
            // Uf1AutoPageToPluginMixerParameter function.
            var showAutoAssignDesired = new DisplayIfValidEventAssignerControl("Uf1SelectionFunctions.AutoSwapControl",
                    AssignerRegularity.SoftRegular);
            showAutoAssignDesired.DisplayIfValidChanged += AutoSwapSettingChanged;
            // Once this is assigned, changes of the auto-page setting reach AutoSwapSettingChanged
            // through the handler attached above.
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(showAutoAssignDesired, new FunctionId("Uf1AutoPageToPluginMixerParameter", AssignerRegularity.SoftRegular));
        }

        /// <summary>
        /// Copies the auto-page LED state into the mapper's ShouldSwapFromFunctions flag. LED
        /// arguments set the flag. Other non-null arguments are logged as errors and leave the flag
        /// unchanged. A null argument is ignored.
        /// </summary>
        private void AutoSwapSettingChanged(object sender, EventArgs e)
        {
            if (e is LedValueEventArgs ledArgs)
            {
                // When the auto-page setting LED is lit, ShouldSwapFromFunctions is set to true.
                // Any other LED status sets it to false.
                s_largeLcdSwitchEncoderAreaMapperAndSwapper.ShouldSwapFromFunctions = ledArgs.LedStatus == LedStatus.On;
            }
            else if(e != null)
            {
                // The doubled braces in the interpolated string leave a literal "{0}" placeholder,
                // which TraceEvent fills with the unsupported argument e.
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, $"{nameof(AutoSwapSettingChanged)} received unsupported value {{0}}", e);
            }
        }
    }
}
