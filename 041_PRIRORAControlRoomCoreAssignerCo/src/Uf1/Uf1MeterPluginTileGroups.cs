/*
 * Builds the UF1 tile's large-screen layout for meter plugins as two parallel trees. One tree
 * holds control groups naming the hardware keys, encoders and LCD fields; the other holds function
 * groups listing what drives each of them, added in the same order and to the same nesting depth.
 * Sections that change at run time are left as named blank slots. BuildSelectionFunctions creates
 * swappers that fill those slots with groups found by their full name strings: presets versus
 * paged parameters, then meter view, then page, then the selected plugin's regularity.
 * BuildHelperFunctions creates the functions those lists refer to by name, so a renamed group or
 * function must be renamed at every use.
 */
#nullable enable
using System.Collections.Generic;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.ControlRoomCore.AssignerConfig.PluginMixer;
using PRIRORA.ControlRoomCore.AssignerConfig.TileControlAdaptors;
using PRIRORA.ControlRoomCore.Plugin;
using PRIRORA.ControlRoomCore.Plugin.Layering;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig.Uf1
{
    // ReSharper disable once InconsistentNaming
    public class Uf1MeterPluginTileGroups : GroupBuilder
    {
        /// <summary>
        /// Lowest regular of the CpUf1Tile regularity, used by the tile-scoped ids and groups here.
        /// It must stay declared above the static FunctionId fields that read it: static field
        /// initializers run in textual order, so those fields would otherwise see the default value
        /// 0.
        /// </summary>
        public static readonly int Uf1TileRegular = AssignerRegularityHelper.Min(AssignerRegularity.CpUf1Tile);
        /// <summary>
        /// A compile-time constant, so unlike the regular above, its place among the field
        /// declarations does not matter.
        /// </summary>
        private const AssignerRegularity Uf1TileRegularity = AssignerRegularity.CpUf1Tile;

        /// <summary>
        /// Encoder 1 function on every paged parameter page, the presets page and the no-plugin
        /// page. It is created in BuildHelperFunctions by the SelectedPluginScroller under the same
        /// name.
        /// </summary>
        private static readonly FunctionId s_pluginScrollerFuncId = new FunctionId("ScrollSelectedMeterPlugin", Uf1TileRegularity, Uf1TileRegular);
        /// <summary>
        /// Display function paired with the scroller on encoder 1. The scroller in
        /// BuildHelperFunctions is given this same name string as its track-name function.
        /// </summary>
        private static readonly FunctionId s_selectedPluginTrackNameFuncId = new FunctionId("CurrentScreenMeterPluginSelectionTrackName", Uf1TileRegularity, Uf1TileRegular);
        /// <summary>
        /// Id with no tile regularity that every SelectedPluginFunctionGroup here is given to
        /// follow the selected meter plugin. Its Name is also passed to the scroller, so the
        /// scroller and the groups refer to the same function.
        /// </summary>
        private static readonly FunctionId s_selectedMeterPluginFuncId = new FunctionId($"SelectedPlugin.{HostedPluginType.Meter}");

        /// <summary>
        /// Instance field shared by the top-key groups, the ToggleSwitchFunction, the Automatic
        /// control, the back-or-fine forwarder and the presets swapper in BuildSelectionFunctions.
        /// The presets swapper keys the Presets branch on this id.
        /// </summary>
        private readonly FunctionId m_presetsActiveFuncId = new FunctionId("MeterPluginPresetsActive", Uf1TileRegularity, Uf1TileRegular);

        /// <summary>
        /// Number of preset name rows. PresetMenuEntry1..7 plus HeaderString.Meter fill the eight
        /// StringArray controls, and the same count sizes the PresetMenuStringsConverter.
        /// </summary>
        public const int MaxPresetsFileDisplayStringArrayCount = 7;
        private const int PluginParamMaxLegendLength = 7;

        /// <summary>
        /// The preset browser of the meter plugin (PresetFileSelector for HostedPluginType.Meter)
        /// names its confirm flag and scroll percentage functions "ConfirmFlag.Meter" and
        /// "ScrollPercentage.Meter".
        /// </summary>
        private const string ConfirmFlagMeterFuncName = "ConfirmFlag.Meter";
        /// <summary>
        /// Used without a regularity, unlike the confirm flag, which is built with the tile
        /// regularity at string index 5.
        /// </summary>
        private const string ScrollPercentageMeterFuncName = "ScrollPercentage.Meter";

        /// <summary>
        /// Names shared by the groups and helper functions of the UF1 meter plugin screen.
        /// </summary>
        private static class Constants
        {
            /// <summary>
            /// Must stay equal to the literal "Uf1Tile" prefix written out in
            /// BuildSelectionFunctions, where the swappers look groups up by full name.
            /// </summary>
            public const string Uf1TilePrefix = "Uf1Tile";
            /// <summary>
            /// Name of the internal control that carries the preset browser's back action to the
            /// presets toggle.
            /// </summary>
            public const string Automatic = "Automatic";
            /// <summary>
            /// Encoder 4 position function on the presets page.
            /// </summary>
            public const string PresetScrollDeltaMeterFuncName = "PresetScrollDelta.Meter";
            /// <summary>
            /// Created in BuildHelperFunctions as a read-only string "Select" and used as encoder
            /// 4's display entries on the presets page.
            /// </summary>
            public const string MeterPresetLowZoneNameFuncName = "MeterPresetLowZoneName";
        }

        /// <summary>
        /// Root of the control tree. Its five children are added in the same order as the function
        /// tree's children in BuildFunctionGroups: top row, static config, per-plugin meters, paged
        /// encoders, then the touch controls.
        /// </summary>
        protected override void BuildControlGroups()
        {
            var plugin360ScreenControlGroup = new ControlGroup("Uf1Tile.MeterPlugin.LargeScreen.Controls", Uf1TileRegularity, Uf1TileRegular);
            BuildTopRowKeysAndLcdTopZoneControlGroups(plugin360ScreenControlGroup, Uf1TileRegular);
            BuildStaticLcdConfigControlGroups(plugin360ScreenControlGroup, Uf1TileRegular);
            BuildPerPluginLcdControlControlGroups(plugin360ScreenControlGroup, Uf1TileRegular);
            BuildEncodersLcdLowZoneAndPageKeysControlGroups(plugin360ScreenControlGroup, Uf1TileRegular);
            BuildUnusedControlsControlGroups(plugin360ScreenControlGroup, Uf1TileRegular);
        }

        /// <summary>
        /// Mirrors BuildControlGroups child for child. Each function-group builder fills the same
        /// section as its control counterpart, with one function entry for each control, in the
        /// same order.
        /// </summary>
        protected override void BuildFunctionGroups()
        {
            var plugin360ScreenFunctionGroup = new FunctionGroup("Uf1Tile.MeterPlugin.LargeScreen.Functions", Uf1TileRegularity, Uf1TileRegular);
            BuildTopRowKeysAndLcdTopZoneFunctionGroups(plugin360ScreenFunctionGroup, Uf1TileRegular);
            BuildStaticLcdConfigFunctionGroups(plugin360ScreenFunctionGroup, Uf1TileRegular);
            BuildLcdControlFunctionGroups(plugin360ScreenFunctionGroup, Uf1TileRegular);
            BuildEncodersLcdLowZoneAndPageKeysFunctionGroups(plugin360ScreenFunctionGroup, Uf1TileRegular);
            BuildUnusedControlsFunctionGroups(plugin360ScreenFunctionGroup, Uf1TileRegular);
        }

        /// <summary>
        /// Top row: two control levels (group and SubGroup), matching the TopKeys group and its
        /// per-regularity plugin groups on the function side. For each screen position the key
        /// switch is added before that position's top string, so the controls alternate key,
        /// string, key, string.
        /// </summary>
        private void BuildTopRowKeysAndLcdTopZoneControlGroups(ControlGroup parentGroup, int tileRegular)
        {
            var topRowKeysAndScreenControlGroup = new ControlGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Controls.TopRowKeys", Uf1TileRegularity, tileRegular);
            parentGroup.AddControlGroup(topRowKeysAndScreenControlGroup);
            var topRowKeysAndScreenSubControlGroup = new ControlGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Controls.TopRowKeys.SubGroup", Uf1TileRegularity, tileRegular);
            topRowKeysAndScreenControlGroup.AddControlGroup(topRowKeysAndScreenSubControlGroup);

            // Top row keys then lcd top zones
            foreach (int position in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Uf1ScreenSwitches))
            {
                // Position is built into the key's control name, whereas the top string uses one
                // name with the position as its regular.
                topRowKeysAndScreenSubControlGroup.AddControl($"Evratix.Uf1.Screen.ScreenKey{position}Switch");
                topRowKeysAndScreenSubControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.TopString", AssignerRegularity.Uf1ScreenSwitches, position);
            }
        }

        /// <summary>
        /// Fixed LCD setup whose controls line up by position with
        /// BuildStaticLcdConfigFunctionGroups: ten single controls, seven per screen position,
        /// eight centre strings, sixteen selected/active flags and the scroll bar. Any control
        /// added or moved here needs an entry at the same place there.
        /// </summary>
        private void BuildStaticLcdConfigControlGroups(ControlGroup parentGroup, int tileRegular)
        {
            var staticLcdConfigControlGroup = new ControlGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Controls.Config", Uf1TileRegularity, tileRegular);
            parentGroup.AddControlGroup(staticLcdConfigControlGroup);

            // control that is monitored by specific function group swappers to swap the entire set of functions and controls locked by that function group
            staticLcdConfigControlGroup.AddControl("Evratix.Uf1.FineAdjustTrigger");

            // Its function entry is LedOffId; MeterPluginMode, next, gets LedOnId.
            staticLcdConfigControlGroup.AddControl("Evratix.Uf1.LargeDisplay.LayerSelect");
            staticLcdConfigControlGroup.AddControl("Evratix.Uf1.LargeDisplay.MeterPluginMode");
            staticLcdConfigControlGroup.AddControl("Evratix.Uf1.LargeDisplay.TopMode");
            staticLcdConfigControlGroup.AddControl("Evratix.Uf1.LargeDisplay.ConvertTopStringsUpperCase");
            staticLcdConfigControlGroup.AddControl("Evratix.Uf1.LargeDisplay.McuLayoutSubMode");
            staticLcdConfigControlGroup.AddControl("Evratix.Uf1.LargeDisplay.MidZoneMode");

            // control to force display to not override function control incoming for LCD header
            staticLcdConfigControlGroup.AddControl("Evratix.Uf1.LargeDisplay.SelAssignStr");
            staticLcdConfigControlGroup.AddControl("Evratix.Uf1.LargeDisplay.SoloActive");

            staticLcdConfigControlGroup.AddControl("Evratix.Uf1.LargeDisplay.MeterPluginLayoutSubMode");

            // control that is monitored by the 4 lcd low zones to know when to display
            foreach (int position in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Uf1ScreenSwitches))
            {
                // Seven controls per position. The function side gives LedOnId for TopZoneOn, the
                // low-zone mode and string functions for the next two, NoFunctionId for bar value
                // and colour, and LedOnId for both arrows.
                staticLcdConfigControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.TopZoneOn", AssignerRegularity.Uf1ScreenSwitches, position);
                staticLcdConfigControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowZoneMode", AssignerRegularity.Uf1ScreenSwitches, position);
                staticLcdConfigControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowString", AssignerRegularity.Uf1ScreenSwitches, position);

                // LCD bar value
                staticLcdConfigControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowBarValue", AssignerRegularity.Uf1ScreenSwitches, position);

                // LCD colours
                staticLcdConfigControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowZoneColour", AssignerRegularity.Uf1ScreenSwitches, position);

                // LCD arrows
                staticLcdConfigControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowZoneLeftArrow", AssignerRegularity.Uf1ScreenSwitches, position);
                staticLcdConfigControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowZoneRightArrow", AssignerRegularity.Uf1ScreenSwitches, position);
            }

            // LCD center
            for (int index = 1; index <= 8; ++index)
            {
                // StringArray1 is matched to HeaderString.Meter, and StringArray2..8 to
                // PresetMenuEntry1..7.
                staticLcdConfigControlGroup.AddControl("Evratix.Uf1.LargeDisplay.StringArray" + index);
            }

            // Selected and Active are interleaved per index, so the entry order is Selected1,
            // Active1, Selected2 and so on. The function loop interleaves its two entries the same
            // way.
            for (int stringIndex = 1; stringIndex <= 8; ++stringIndex)
            {
                staticLcdConfigControlGroup.AddControl("Evratix.Uf1.LargeDisplay.StringArraySelected" + stringIndex);
                staticLcdConfigControlGroup.AddControl("Evratix.Uf1.LargeDisplay.StringArrayActive" + stringIndex);
            }

            // LCD center scroll bar value
            staticLcdConfigControlGroup.AddControl("Evratix.Uf1.LargeDisplay.ScrollPercentage");
        }

        /// <summary>
        /// Meter readouts for the selected plugin. These twenty-four controls match, by order, the
        /// twenty-four plugin functions in BuildPerPluginLcdFunctionGroups. The combined-peak-level
        /// text meters take the same info function as the plain text meter before them, which is
        /// why that list repeats two names.
        /// </summary>
        private void BuildPerPluginLcdControlControlGroups(ControlGroup parentGroup, int tileRegular)
        {
            var meterPluginLcdControlGroup = new ControlGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Controls.Meters", Uf1TileRegularity, tileRegular);
            parentGroup.AddControlGroup(meterPluginLcdControlGroup);
            var meterPluginLcdSubControlGroup = new ControlGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Controls.Meters.PerPlugin", Uf1TileRegularity, tileRegular);
            meterPluginLcdControlGroup.AddControlGroup(meterPluginLcdSubControlGroup);

            // each plugin type has an optional different LCD representation, so need to make sure any LCD controls specific to particular meter plugin types are grouped so we can manage them as a set
            // shared, but common meter controls
            meterPluginLcdSubControlGroup.AddControl("Uf1TileSelectedMeterView.Ctrl");

            meterPluginLcdSubControlGroup.AddControl("MeterPluginMidZoneModeDigitalMeterType.Ctrl");
            meterPluginLcdSubControlGroup.AddControl("MeterPluginMidZoneModeAnalogueMetersMode.Ctrl");
            // Its function entry is VuPpm; the VuPpmMeter control after it takes VuPpmMeterInfo.
            meterPluginLcdSubControlGroup.AddControl("MeterPluginMidZoneModeMeterFormat.Ctrl");
            meterPluginLcdSubControlGroup.AddControl("Evratix.Uf1.LargeDisplay.VuPpmMeter");
            meterPluginLcdSubControlGroup.AddControl("Evratix.Uf1.LargeDisplay.TextVuPpmMeter");
            meterPluginLcdSubControlGroup.AddControl("Evratix.Uf1.LargeDisplay.BarPeakMeter");
            meterPluginLcdSubControlGroup.AddControl("Evratix.Uf1.LargeDisplay.TextBarPeakMeter");
            meterPluginLcdSubControlGroup.AddControl("Evratix.Uf1.LargeDisplay.TextBarPeakCombinedPeakLevelMeter");
            meterPluginLcdSubControlGroup.AddControl("Evratix.Uf1.LargeDisplay.BarRmsMeter");
            meterPluginLcdSubControlGroup.AddControl("Evratix.Uf1.LargeDisplay.TextBarRmsMeter");
            meterPluginLcdSubControlGroup.AddControl("Evratix.Uf1.LargeDisplay.TextBarRmsCombinedPeakLevelMeter");
            meterPluginLcdSubControlGroup.AddControl("Evratix.Uf1.LargeDisplay.RtaPeakHold");
            meterPluginLcdSubControlGroup.AddControl("Evratix.Uf1.LargeDisplay.RtaScaleTop");
            meterPluginLcdSubControlGroup.AddControl("Evratix.Uf1.LargeDisplay.RtaScaleBottom");
            meterPluginLcdSubControlGroup.AddControl("Evratix.Uf1.LargeDisplay.RtaSelectedBand");
            meterPluginLcdSubControlGroup.AddControl("Evratix.Uf1.LargeDisplay.RtaMeter");
            meterPluginLcdSubControlGroup.AddControl("Evratix.Uf1.LargeDisplay.TextRtaMeter");
            meterPluginLcdSubControlGroup.AddControl("Evratix.Uf1.LargeDisplay.LissajousMeter");
            meterPluginLcdSubControlGroup.AddControl("Evratix.Uf1.LargeDisplay.CorrelationMeter");
            meterPluginLcdSubControlGroup.AddControl("Evratix.Uf1.LargeDisplay.StereoBalanceMeter");
            meterPluginLcdSubControlGroup.AddControl("Evratix.Uf1.LargeDisplay.AnalogueMetersPeakHold");
            meterPluginLcdSubControlGroup.AddControl("Evratix.Uf1.LargeDisplay.AnalogueMetersDualFormat");
            meterPluginLcdSubControlGroup.AddControl("Evratix.Uf1.LargeDisplay.DigitalMetersTruePeak");
        }

        /// <summary>
        /// Paged encoder controls nest five groups deep: PagedEncoders plus four SubGroups. Each
        /// function branch that fills this section is also five levels deep:
        /// PagedParams.view.Page.regularity, Presets.SubGroup.SubGroup.subGroup and
        /// NoMeterPlugin.Page.Regularity. All the controls sit in the innermost group.
        /// </summary>
        private void BuildEncodersLcdLowZoneAndPageKeysControlGroups(ControlGroup parentGroup, int tileRegular)
        {
            var pagedControlsGroup = new ControlGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Controls.PagedEncoders", Uf1TileRegularity, tileRegular);
            parentGroup.AddControlGroup(pagedControlsGroup);

            var pagedControlsSubGroup1 = new ControlGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Controls.PagedEncoders.SubGroup", Uf1TileRegularity, tileRegular);
            pagedControlsGroup.AddControlGroup(pagedControlsSubGroup1);
            var pagedControlsSubGroup2 = new ControlGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Controls.PagedEncoders.SubGroup.SubGroup", Uf1TileRegularity, tileRegular);
            pagedControlsSubGroup1.AddControlGroup(pagedControlsSubGroup2);
            var pagedControlsSubGroup3 = new ControlGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Controls.PagedEncoders.SubGroup.SubGroup.SubGroup", Uf1TileRegularity, tileRegular);
            pagedControlsSubGroup2.AddControlGroup(pagedControlsSubGroup3);
            var pagedControlsSubGroup4 = new ControlGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Controls.PagedEncoders.SubGroup.SubGroup.SubGroup.SubGroup", Uf1TileRegularity, tileRegular);
            pagedControlsSubGroup3.AddControlGroup(pagedControlsSubGroup4);

            // encoders
            foreach (var position in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Uf1ScreenSwitches))
            {
                // Five controls per position: position, switch, then the three display forwarders.
                // This is the block shape that AddEncoderFunctions, AddEncoderMeterPluginFunctions
                // and AddEncoderNoFunctions each fill with five entries.
                pagedControlsSubGroup4.AddControl($"Evratix.Uf1.Screen.ScreenEncoder{position}.Position");
                pagedControlsSubGroup4.AddControl($"Evratix.Uf1.Screen.ScreenEncoder{position}.Switch");

                // display forwarders for position, switch and value only
                pagedControlsSubGroup4.AddControl("MeterPluginUf1DisplayPosition", AssignerRegularity.Uf1ScreenSwitches, position);
                pagedControlsSubGroup4.AddControl("MeterPluginUf1DisplaySwitch", AssignerRegularity.Uf1ScreenSwitches, position);
                pagedControlsSubGroup4.AddControl("MeterPluginUf1DisplayValueOnly", AssignerRegularity.Uf1ScreenSwitches, position);
            }

            // The two page switches close the list. They take the last two entries of every paged
            // function group: the previous-page then the next-page function, or NoFunctionId where
            // there is no page in that direction.
            pagedControlsSubGroup4.AddControl("Evratix.Uf1.General.PrevPageSwitch");
            pagedControlsSubGroup4.AddControl("Evratix.Uf1.General.NextPageSwitch");
        }

        /// <summary>
        /// The touch controls form their own section. The matching function section is the single
        /// blank group from BuildUnusedControlsFunctionGroups.
        /// </summary>
        private void BuildUnusedControlsControlGroups(ControlGroup parentGroup, int tileRegular)
        {
            var unusedControlGroup = new ControlGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Controls.Unused", Uf1TileRegularity, tileRegular);
            parentGroup.AddControlGroup(unusedControlGroup);

            // not in use, remaining currently. Unlikely to ever be required
            unusedControlGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder1.Touch");
            unusedControlGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder2.Touch");
            unusedControlGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder3.Touch");
            unusedControlGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder4.Touch");
        }

        /// <summary>
        /// Function side of the top row. TopKeys holds only a blank PerPluginSwap slot. One
        /// SelectedPluginFunctionGroup is built for each expected meter regularity and handed the
        /// swapper, which is given TopKeys and the slot name.
        /// </summary>
        private void BuildTopRowKeysAndLcdTopZoneFunctionGroups(FunctionGroup parentGroup, int tileRegular)
        {
            var topKeysFunctionGroup = new FunctionGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Functions.TopKeys", Uf1TileRegularity, tileRegular);
            parentGroup.AddFunctionGroup(topKeysFunctionGroup);

            // The slot name must match the string given to the swapper on the next line.
            topKeysFunctionGroup.AddBlankFunctionGroup("PerPluginSwap");
            // One swapper serves every per-regularity group built in the loop below.
            var perPluginSwapper = new PluginFunctionGroupGroupSwapper(topKeysFunctionGroup, "PerPluginSwap");

            // One group per regularity the Meter plugin type expects. Their names differ only in
            // the regularity suffix.
            foreach (var regularity in HostedPluginType.Meter.GetExpectedRegularities())
            {
                // The entries that follow come in pairs, in the key-then-string order of the
                // control group: view cycling, peak reset, back-or-fine, and the presets toggle.
                var selectedMeterPluginSubFunctionGroup = new SelectedPluginFunctionGroup(new FunctionGroupId($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Functions.TopKeys.{regularity}", Uf1TileRegularity, tileRegular)
                    , regularity, s_selectedMeterPluginFuncId, perPluginSwapper);

                // Top screen meter view mode switch buttons
                selectedMeterPluginSubFunctionGroup.AddFunctionTwice("CycleMeterViewModes", Uf1TileRegularity, tileRegular);

                // reset peaks on spectrum meters
                selectedMeterPluginSubFunctionGroup.AddPluginFunction("GlobalResetPeakHoldsAndOverloads");
                // Added twice, so that both the key entry and the top-string entry of this pair
                // carry the reset function.
                selectedMeterPluginSubFunctionGroup.AddPluginFunction("GlobalResetPeakHoldsAndOverloads");

                // Preset Back..Or..Fine Adjust Trigger
                selectedMeterPluginSubFunctionGroup.AddFunctionTwice("PresetsMenuBackOrFine");

                // enable lockout of below LCD via meter plugin presets trigger
                selectedMeterPluginSubFunctionGroup.AddFunctionTwice(m_presetsActiveFuncId);
            }
        }

        /// <summary>
        /// Function side of the static config section, with entries in the same order as the
        /// controls of BuildStaticLcdConfigControlGroups. The ten single entries come first, then
        /// seven per position, eight centre strings, sixteen flags and the scroll percentage.
        /// </summary>
        private void BuildStaticLcdConfigFunctionGroups(FunctionGroup parentGroup, int tileRegular)
        {
            var screenSwitchesRegularity = AssignerRegularity.Uf1ScreenSwitches;

            var configFunctionGroup = new FunctionGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Functions.Config", Uf1TileRegularity, tileRegular);
            parentGroup.AddFunctionGroup(configFunctionGroup);

            // control that is monitored by specific function group swappers to swap the entire set of functions and controls locked by that function group
            configFunctionGroup.AddFunction("EncoderFineAdjust"); // MUST be this name, as special handling in FineAdjustFunction gives this name a special role
            // Goes with LayerSelect; the LedOnId after it goes with MeterPluginMode.
            configFunctionGroup.AddFunction(LedOffId);

            // Set LCD to OTHER ZONES
            configFunctionGroup.AddFunction(LedOnId);
            // Uses the SwitchGroupExpertFunction regularity instead of the tile's, and sits at the
            // TopMode control's place.
            configFunctionGroup.AddFunction("LCDTopModeTextMode", AssignerRegularity.SwitchGroupExpertFunction);
            configFunctionGroup.AddFunction(LedOffId);
            configFunctionGroup.AddFunction(NoFunctionId);
            // Created in BuildHelperFunctions by MeterPluginMidZoneModeManager; it sits at the
            // MidZoneMode control's place.
            configFunctionGroup.AddFunction("MeterPluginMidZoneMode");
            configFunctionGroup.AddFunction(NoFunctionId);
            configFunctionGroup.AddFunction(LedOffId);
            // Goes with MeterPluginLayoutSubMode, and is created in BuildHelperFunctions as a
            // MeterPluginLayoutSubModeFunction.
            configFunctionGroup.AddFunction("MeterPluginTileCurrentLayoutSubMode");

            // Seven entries per position, matching TopZoneOn, LowZoneMode, LowString, LowBarValue,
            // LowZoneColour and the two arrows, in order.
            foreach (int position in AssignerRegularityHelper.AllRegulars(screenSwitchesRegularity))
            {
                // LCD Low Zone
                configFunctionGroup.AddFunction(LedOnId);
                // Per-position names start with MeterPluginUf1, the same prefix that
                // BuildHelperFunctions gives MeterPluginLcdControlAdaptor for each position.
                configFunctionGroup.AddFunction("MeterPluginUf1LcdLowZoneMode", screenSwitchesRegularity, position);
                configFunctionGroup.AddFunction("MeterPluginUf1LcdLowString", screenSwitchesRegularity, position);
                // Bar value and colour get NoFunctionId; the two arrows after them get LedOnId.
                configFunctionGroup.AddFunction(NoFunctionId);
                configFunctionGroup.AddFunction(NoFunctionId);
                configFunctionGroup.AddFunction(LedOnId);
                configFunctionGroup.AddFunction(LedOnId);
            }

            // reserve a header string for the meter plugin
            configFunctionGroup.AddFunction($"HeaderString.Meter");

            // With HeaderString.Meter this makes eight entries for StringArray1..8.
            // MaxPresetsFileDisplayStringArrayCount is 7, so the entries run PresetMenuEntry1 to
            // PresetMenuEntry7.
            for (int index = 1; index <= MaxPresetsFileDisplayStringArrayCount; index++)
            {
                configFunctionGroup.AddFunction($"PresetMenuEntry{index}");
            }

            // presets special LCD center
            for (int stringIndex = 1;
                stringIndex <= 8; ++stringIndex)
            {
                // select is blinking, and special drawn, otherwise normal drawn
                var blinkingOrNormal = stringIndex == 5
                    ? LedOnId
                    : LedOffId;
                // Entry for StringArraySelected{index}: LedOnId only at index 5, LedOffId
                // elsewhere. For index 3, both this entry and the Active entry are LedOffId.
                configFunctionGroup.AddFunction(blinkingOrNormal);

                // only makes sense to draw select check marks on psuedo "Select" entry of array
                var checksOrNone = stringIndex == 5
                    ? new FunctionId(ConfirmFlagMeterFuncName, Uf1TileRegularity, Uf1TileRegular)
                    : LedOffId;
                // Entry for StringArrayActive{index}. At index 5 it is the preset browser's
                // confirm flag, built here with the tile regularity; everywhere else it is
                // LedOffId.
                configFunctionGroup.AddFunction(checksOrNone);
            }

            // Goes with the ScrollPercentage control that closes the control list.
            configFunctionGroup.AddFunction(ScrollPercentageMeterFuncName);
        }

        /// <summary>
        /// The Meters section holds only a blank PerPluginMetersSwap slot. The per-regularity
        /// groups are built next and handed a swapper on that slot.
        /// </summary>
        private void BuildLcdControlFunctionGroups(FunctionGroup parentGroup, int tileRegular)
        {
            // groups of functions associated with controls (which may or may not be hooked up currently), to port conventional behaviour from tile sdk e.g. analogue
            var meterPluginsFunctionGroup = new FunctionGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Functions.Meters", Uf1TileRegularity, tileRegular);
            parentGroup.AddFunctionGroup(meterPluginsFunctionGroup);

            // hook up control switching mechanism so we can repurpose control functions based on meter view setting
            meterPluginsFunctionGroup.AddBlankFunctionGroup("PerPluginMetersSwap");
            // The swapper created inside is given this group and the slot name added above.
            BuildPerPluginLcdFunctionGroups(meterPluginsFunctionGroup, tileRegular);
        }

        private void BuildPerPluginLcdFunctionGroups(FunctionGroup parentGroup, int tileRegular)
        {
            // groups of functions relating to controls, swapped per selected meter plugin
            var perPluginSwapper = new PluginFunctionGroupGroupSwapper(parentGroup, "PerPluginMetersSwap");

            // One group per expected Meter regularity, all sharing the swapper, as in the top row.
            foreach (AssignerRegularity regularity in HostedPluginType.Meter.GetExpectedRegularities())
            {
                var functionGroup = new SelectedPluginFunctionGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Functions.Meters.{regularity}", Uf1TileRegularity, tileRegular, 0, regularity,
                    s_selectedMeterPluginFuncId, perPluginSwapper);

                // Twenty-four plugin functions, one for each control of
                // BuildPerPluginLcdControlControlGroups in the same order. This first one goes
                // with Uf1TileSelectedMeterView.Ctrl.
                functionGroup.AddPluginFunction("360SelectedView");

                functionGroup.AddPluginFunction("DigitalMetersType");
                functionGroup.AddPluginFunction("AnalogueMetersMode");

                // VuPpm goes with MeterPluginMidZoneModeMeterFormat.Ctrl; the VuPpmMeterInfo after
                // it goes with the VuPpmMeter control.
                functionGroup.AddPluginFunction("VuPpm");
                functionGroup.AddPluginFunction("VuPpmMeterInfo");
                functionGroup.AddPluginFunction("TextVuPpmMeterInfo");
                functionGroup.AddPluginFunction("BarPeakMeterInfo");
                functionGroup.AddPluginFunction("TextBarPeakMeterInfo");
                // Repeated so that TextBarPeakCombinedPeakLevelMeter gets the same info function
                // as TextBarPeakMeter. The RMS pair below repeats in the same way.
                functionGroup.AddPluginFunction("TextBarPeakMeterInfo");
                functionGroup.AddPluginFunction("BarRmsMeterInfo");
                functionGroup.AddPluginFunction("TextBarRmsMeterInfo");
                functionGroup.AddPluginFunction("TextBarRmsMeterInfo");
                functionGroup.AddPluginFunction("RtaPeakHold");
                functionGroup.AddPluginFunction("RtaScaleTop");
                functionGroup.AddPluginFunction("RtaScaleBottom");
                functionGroup.AddPluginFunction("RtaSelectedBand");
                functionGroup.AddPluginFunction("RtaMeterInfo");
                functionGroup.AddPluginFunction("TextRtaMeterInfo");
                functionGroup.AddPluginFunction("LissajousMeterInfo");
                functionGroup.AddPluginFunction("CorrelationMeterInfo");
                functionGroup.AddPluginFunction("StereoBalanceMeterInfo");
                functionGroup.AddPluginFunction("AnalogueMetersPeakHold");
                functionGroup.AddPluginFunction("AnalogueMetersDualFormat");
                functionGroup.AddPluginFunction("DigitalMetersTruePeak");
            }
        }

        /// <summary>
        /// Paged encoder section. PagedEncoders gets a blank PagedParamsOrPresetsSwap slot.
        /// PagedParams, the four view branches and Presets are not added to it; the swappers in
        /// BuildSelectionFunctions reach them by full name, so those names must match the strings
        /// there exactly.
        /// </summary>
        private void BuildEncodersLcdLowZoneAndPageKeysFunctionGroups(FunctionGroup parentGroup, int tileRegular)
        {
            var pagedEncoderGroup = new FunctionGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Functions.PagedEncoders", Uf1TileRegularity, tileRegular);
            parentGroup.AddFunctionGroup(pagedEncoderGroup);
            // Filled by the first swapper in BuildSelectionFunctions. Its entry with no function
            // names PagedParams, and its entry keyed on m_presetsActiveFuncId names Presets.
            pagedEncoderGroup.AddBlankFunctionGroup("PagedParamsOrPresetsSwap");

            // ReSharper disable once CollectionNeverUpdated.Local
            var pagedParamsGroup = new FunctionGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Functions.PagedEncoders.PagedParams", Uf1TileRegularity, tileRegular);
            // Filled by the EnumDrivenGroupSwapper on the selected meter view: NoMeterPlugin for
            // the null entry, otherwise Overview, Analogue or Rta.
            pagedParamsGroup.AddBlankFunctionGroup("SelectedMeterViewParamsSwap");

            // no meter plugin selected
            CreateNoMeterPluginSelectedFunctionGroup(tileRegular);

            // Each of these calls builds a branch that stands alone and is found later only by its
            // name.
            CreateAnaloguePagedFunctionGroups(tileRegular);

            CreateRtaPagedFunctionGroups(tileRegular);

            CreateOverviewPagedFunctionGroups(tileRegular);

            // plugin presets menu paged control group
            var presetsFunctionGroup = new FunctionGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Functions.PagedEncoders.Presets", Uf1TileRegularity, tileRegular);
            // The presets branch nests four levels below PagedEncoders, like the per-plugin page
            // branches, so its encoder functions sit at the same depth as the paged encoder
            // controls.
            var innerPresetsFunctionGroup = new FunctionGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Functions.PagedEncoders.Presets.SubGroup", Uf1TileRegularity, tileRegular);
            presetsFunctionGroup.AddFunctionGroup(innerPresetsFunctionGroup);
            var innerInnerPresetsFunctionGroup = new FunctionGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Functions.PagedEncoders.Presets.SubGroup.SubGroup", Uf1TileRegularity, tileRegular);
            innerPresetsFunctionGroup.AddFunctionGroup(innerInnerPresetsFunctionGroup);
            var innerInnerInnerPresetsFunctionGroup = new FunctionGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Functions.PagedEncoders.Presets.SubGroup.SubGroup.subGroup", Uf1TileRegularity, tileRegular);
            innerInnerPresetsFunctionGroup.AddFunctionGroup(innerInnerInnerPresetsFunctionGroup);

            // Twenty-two entries in all. Encoder 1 scrolls the selected plugin and shows its track
            // name, and encoders 2 and 3 are empty. Encoder 4 scrolls and confirms presets and
            // shows "Select", and both page keys are NoFunctionId.
            AddEncoderFunctions(innerInnerInnerPresetsFunctionGroup, s_pluginScrollerFuncId, NoFunctionId, s_selectedPluginTrackNameFuncId); // library from preset compatible meter plugins
            AddEncoderNoFunctions(innerInnerInnerPresetsFunctionGroup);
            AddEncoderNoFunctions(innerInnerInnerPresetsFunctionGroup);
            // These ids use Uf1TileRegular rather than tileRegular. Both hold the same value,
            // because every caller passes Uf1TileRegular.
            AddEncoderFunctions(innerInnerInnerPresetsFunctionGroup, new FunctionId(Constants.PresetScrollDeltaMeterFuncName, Uf1TileRegularity, Uf1TileRegular), new FunctionId("SelectConfirm.Meter", Uf1TileRegularity, Uf1TileRegular), new FunctionId(Constants.MeterPresetLowZoneNameFuncName, Uf1TileRegularity, Uf1TileRegular));
            innerInnerInnerPresetsFunctionGroup.AddFunctionTwice(NoFunctionId);
        }

        /// <summary>
        /// Analogue view: a branch with a blank PerPageSwap slot and two page groups. Each page
        /// holds a blank PerPluginRegularitySwap slot and one SelectedPluginFunctionGroup per
        /// expected regularity. Each plugin group has the plugin scroller, three parameter encoders
        /// and two page-key entries.
        /// </summary>
        private void CreateAnaloguePagedFunctionGroups(int tileRegular)
        {
            var plugins = HostedPluginType.Meter.GetExpectedRegularities();

            // paged group for analogue meter plugins
            // ReSharper disable once UnusedVariable
            var pagedAnaloguePlugins = new FunctionGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Functions.PagedEncoders.PagedParams.Analogue", Uf1TileRegularity, tileRegular);
            pagedAnaloguePlugins.AddBlankFunctionGroup("PerPageSwap");
            // Page groups are named base plus page number, for example ...Analogue.Page1 and
            // ...Analogue.Page2. These are the names MakePageGroupDetails lists in
            // BuildSelectionFunctions.
            var baseAnalogueFunctionName = $"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Functions.PagedEncoders.PagedParams.Analogue.Page";
            // Counter used both for the page number in group names and for the page-key targets;
            // it is incremented once before each following page.
            var funcIndexForName = 1;
            var analoguePage1Functions = new FunctionGroup($"{baseAnalogueFunctionName}{funcIndexForName}", Uf1TileRegularity, tileRegular);
            analoguePage1Functions.AddBlankFunctionGroup("PerPluginRegularitySwap");
            // Swapper for page 1's regularity slot. Page 2 gets its own swapper on its own group.
            var perPluginSwapper = new PluginFunctionGroupGroupSwapper(analoguePage1Functions, "PerPluginRegularitySwap");

            // page one
            foreach (var regularity in plugins)
            {
                // Name is the page group name with the regularity appended directly, with no
                // separator.
                var pluginSubFunctionGroup = new SelectedPluginFunctionGroup(
                    $"{analoguePage1Functions.Id.Name}{regularity}",
                    Uf1TileRegularity, tileRegular, 0, regularity,
                    s_selectedMeterPluginFuncId, perPluginSwapper);

                // On every page, encoder 1 scrolls the selected meter plugin and shows its track
                // name; its switch is NoFunctionId.
                AddEncoderFunctions(pluginSubFunctionGroup, s_pluginScrollerFuncId, NoFunctionId, s_selectedPluginTrackNameFuncId);

                // Encoder 2 takes the analogue mode. Passing true gives LedOnId for its value-only
                // entry.
                AddEncoderMeterPluginFunctions(pluginSubFunctionGroup, "Real.AnalogueMetersMode", "Reset.AnalogueMetersMode", true);
                AddEncoderMeterPluginFunctions(pluginSubFunctionGroup, "Real.AnalogueMetersVUOffset", "Reset.AnalogueMetersVUOffset");
                AddEncoderMeterPluginFunctions(pluginSubFunctionGroup, "AnalogueMetersRefLevel", "Reset.AnalogueMetersRefLevel");

                // Page keys: there is no previous page, and next targets page funcIndexForName +
                // 1, so GetPageFuncId gives "MeterPluginAnalogueMeters.Page2".
                pluginSubFunctionGroup.AddFunction(NoFunctionId);
                pluginSubFunctionGroup.AddFunction(GetPageFuncId("MeterPluginAnalogueMeters", funcIndexForName + 1));
            }

            // page two
            {
                // Now 2, so this page is ...Analogue.Page2 and its previous-page entry targets
                // Page1.
                funcIndexForName++;
                var analoguePage1Functions2 = new FunctionGroup($"{baseAnalogueFunctionName}{funcIndexForName}", Uf1TileRegularity, tileRegular);
                analoguePage1Functions2.AddBlankFunctionGroup("PerPluginRegularitySwap");
                var perPluginSwapper2 = new PluginFunctionGroupGroupSwapper(analoguePage1Functions2, "PerPluginRegularitySwap");

                foreach (var regularity in plugins)
                {
                    var pluginSubFunctionGroup = new SelectedPluginFunctionGroup(
                        $"{analoguePage1Functions2.Id.Name}{regularity}",
                        Uf1TileRegularity, tileRegular, 0, regularity,
                        s_selectedMeterPluginFuncId, perPluginSwapper2);
                    AddEncoderFunctions(pluginSubFunctionGroup, s_pluginScrollerFuncId, NoFunctionId, s_selectedPluginTrackNameFuncId);

                    // 2nd encoder
                    AddEncoderMeterPluginFunctions(pluginSubFunctionGroup, "Real.AnalogueMetersPeakHold", "Reset.AnalogueMetersPeakHold", false);
                    // Peak hold above passes false, the same as the default. Dual format passes
                    // true, so only its value entry is lit.
                    AddEncoderMeterPluginFunctions(pluginSubFunctionGroup, "Real.AnalogueMetersDualFormat", "Reset.AnalogueMetersDualFormat", true);
                    // Like the reference level on page 1, GlobalDelay is a plugin function name
                    // without the Real. prefix.
                    AddEncoderMeterPluginFunctions(pluginSubFunctionGroup, "GlobalDelay", "Reset.GlobalDelay");

                    pluginSubFunctionGroup.AddFunction(GetPageFuncId("MeterPluginAnalogueMeters", funcIndexForName - 1));
                    // Last analogue page, so the next-page entry is NoFunctionId.
                    pluginSubFunctionGroup.AddFunction(NoFunctionId);
                }
            }
        }

        /// <summary>
        /// Same pattern as the analogue view, but with three pages. Page 1 has band and scale, page
        /// 2 has peak hold, weighting and averaging, and page 3 has the source plus two empty
        /// encoders.
        /// </summary>
        private void CreateRtaPagedFunctionGroups(int tileRegular)
        {
            var plugins = HostedPluginType.Meter.GetExpectedRegularities();

            // paged group for rta meter plugins
            // ReSharper disable once UnusedVariable
            var pagedRtaPlugins = new FunctionGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Functions.PagedEncoders.PagedParams.Rta", Uf1TileRegularity, tileRegular);
            pagedRtaPlugins.AddBlankFunctionGroup("PerPageSwap");
            var baseRtaFunctionName = $"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Functions.PagedEncoders.PagedParams.Rta.Page";
            var funcIndexForName = 1;
            var rtaPage1Functions = new FunctionGroup($"{baseRtaFunctionName}{funcIndexForName}", Uf1TileRegularity, tileRegular);
            rtaPage1Functions.AddBlankFunctionGroup("PerPluginRegularitySwap");
            var perPluginSwapper = new PluginFunctionGroupGroupSwapper(rtaPage1Functions, "PerPluginRegularitySwap");

            // page one
            foreach (var regularity in plugins)
            {
                var pluginSubFunctionGroup = new SelectedPluginFunctionGroup(
                    $"{rtaPage1Functions.Id.Name}{regularity}",
                    Uf1TileRegularity, tileRegular, 0, regularity,
                    s_selectedMeterPluginFuncId, perPluginSwapper);

                AddEncoderFunctions(pluginSubFunctionGroup, s_pluginScrollerFuncId, NoFunctionId, s_selectedPluginTrackNameFuncId);

                // RTA page 1 parameters all take the default false for their value-only entry.
                AddEncoderMeterPluginFunctions(pluginSubFunctionGroup, "Real.RtaSelectedBand", "Reset.RtaSelectedBand");
                AddEncoderMeterPluginFunctions(pluginSubFunctionGroup, "Real.RtaScaleTop", "Reset.RtaScaleTop");
                AddEncoderMeterPluginFunctions(pluginSubFunctionGroup, "Real.RtaScaleBottom", "Reset.RtaScaleBottom");

                pluginSubFunctionGroup.AddFunction(NoFunctionId);
                pluginSubFunctionGroup.AddFunction(GetPageFuncId("MeterPluginRta", funcIndexForName + 1));
            }

            // page two
            {
                // funcIndexForName becomes 2, so the previous-page entry targets
                // MeterPluginRta.Page1 and the next-page entry targets MeterPluginRta.Page3.
                funcIndexForName++;
                var analoguePage1Functions2 = new FunctionGroup($"{baseRtaFunctionName}{funcIndexForName}", Uf1TileRegularity, tileRegular);
                analoguePage1Functions2.AddBlankFunctionGroup("PerPluginRegularitySwap");
                var perPluginSwapper2 = new PluginFunctionGroupGroupSwapper(analoguePage1Functions2, "PerPluginRegularitySwap");

                foreach (var regularity in plugins)
                {
                    var pluginSubFunctionGroup = new SelectedPluginFunctionGroup(
                        $"{analoguePage1Functions2.Id.Name}{regularity}",
                        Uf1TileRegularity, tileRegular, 0, regularity,
                        s_selectedMeterPluginFuncId, perPluginSwapper2);
                    AddEncoderFunctions(pluginSubFunctionGroup, s_pluginScrollerFuncId, NoFunctionId, s_selectedPluginTrackNameFuncId);

                    AddEncoderMeterPluginFunctions(pluginSubFunctionGroup, "Real.RtaPeakHold", "Reset.RtaPeakHold", false);
                    AddEncoderMeterPluginFunctions(pluginSubFunctionGroup, "Real.RtaWeighting", "Reset.RtaWeighting", true);
                    AddEncoderMeterPluginFunctions(pluginSubFunctionGroup, "Real.RtaAveraging", "Reset.RtaAveraging", true);

                    pluginSubFunctionGroup.AddFunction(GetPageFuncId("MeterPluginRta", funcIndexForName - 1));
                    pluginSubFunctionGroup.AddFunction(GetPageFuncId("MeterPluginRta", funcIndexForName + 1));
                }

                // page three
                {

                    // Nested inside page two's block but builds its own group and swapper. The
                    // counter is now 3, so previous targets Page2 and next is NoFunctionId.
                    funcIndexForName++;
                    var analoguePage1Functions3 = new FunctionGroup($"{baseRtaFunctionName}{funcIndexForName}", Uf1TileRegularity, tileRegular);
                    analoguePage1Functions3.AddBlankFunctionGroup("PerPluginRegularitySwap");
                    var perPluginSwapper3 = new PluginFunctionGroupGroupSwapper(analoguePage1Functions3, "PerPluginRegularitySwap");

                    foreach (var regularity in plugins)
                    {
                        var pluginSubFunctionGroup = new SelectedPluginFunctionGroup(
                            $"{analoguePage1Functions3.Id.Name}{regularity}",
                            Uf1TileRegularity, tileRegular, 0, regularity,
                            s_selectedMeterPluginFuncId, perPluginSwapper3);
                        AddEncoderFunctions(pluginSubFunctionGroup, s_pluginScrollerFuncId, NoFunctionId, s_selectedPluginTrackNameFuncId);

                        AddEncoderMeterPluginFunctions(pluginSubFunctionGroup, "Real.RtaSource", "Reset.RtaSource", true);
                        // Encoders 3 and 4 are empty on this page but still take five entries
                        // each, keeping four encoder blocks plus two page keys, 22 entries in all.
                        AddEncoderNoFunctions(pluginSubFunctionGroup);
                        AddEncoderNoFunctions(pluginSubFunctionGroup);

                        pluginSubFunctionGroup.AddFunction(GetPageFuncId("MeterPluginRta", funcIndexForName - 1));
                        pluginSubFunctionGroup.AddFunction(NoFunctionId);
                    }
                }
            }

        }

        /// <summary>
        /// Overview view: two pages. Page 1 has digital meter type, RMS integration time and
        /// Lissajous fade time. Page 2 has digital peak hold, true peak and an empty encoder.
        /// </summary>
        private void CreateOverviewPagedFunctionGroups(int tileRegular)
        {
            var plugins = HostedPluginType.Meter.GetExpectedRegularities();

            // paged group for overview meter plugins
            // ReSharper disable once UnusedVariable
            var pagedOverviewPlugins = new FunctionGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Functions.PagedEncoders.PagedParams.Overview", Uf1TileRegularity, tileRegular);
            pagedOverviewPlugins.AddBlankFunctionGroup("PerPageSwap");
            var baseOverviewFunctionName = $"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Functions.PagedEncoders.PagedParams.Overview.Page";
            var funcIndexForName = 1;
            var overviewPage1Functions = new FunctionGroup($"{baseOverviewFunctionName}{funcIndexForName}", Uf1TileRegularity, tileRegular);
            overviewPage1Functions.AddBlankFunctionGroup("PerPluginRegularitySwap");
            var perPluginSwapper = new PluginFunctionGroupGroupSwapper(overviewPage1Functions, "PerPluginRegularitySwap");

            // page one
            foreach (var regularity in plugins)
            {
                var pluginSubFunctionGroup = new SelectedPluginFunctionGroup(
                    $"{overviewPage1Functions.Id.Name}{regularity}",
                    Uf1TileRegularity, tileRegular, 0, regularity,
                    s_selectedMeterPluginFuncId, perPluginSwapper);

                AddEncoderFunctions(pluginSubFunctionGroup, s_pluginScrollerFuncId, NoFunctionId, s_selectedPluginTrackNameFuncId);

                AddEncoderMeterPluginFunctions(pluginSubFunctionGroup, "Real.DigitalMetersType", "Reset.DigitalMetersType", true);
                AddEncoderMeterPluginFunctions(pluginSubFunctionGroup, "DigitalMetersRmsIntegrationTime", "Reset.DigitalMetersRmsIntegrationTime");
                AddEncoderMeterPluginFunctions(pluginSubFunctionGroup, "Real.LissajousFadeTime", "Reset.LissajousFadeTime");

                pluginSubFunctionGroup.AddFunction(NoFunctionId);
                // Next-page entry targets MeterPluginOverview.Page2.
                pluginSubFunctionGroup.AddFunction(GetPageFuncId("MeterPluginOverview", funcIndexForName + 1));
            }

            // page two
            {
                funcIndexForName++;
                var analoguePage1Functions2 = new FunctionGroup($"{baseOverviewFunctionName}{funcIndexForName}", Uf1TileRegularity, tileRegular);
                analoguePage1Functions2.AddBlankFunctionGroup("PerPluginRegularitySwap");
                var perPluginSwapper2 = new PluginFunctionGroupGroupSwapper(analoguePage1Functions2, "PerPluginRegularitySwap");

                foreach (var regularity in plugins)
                {
                    var pluginSubFunctionGroup = new SelectedPluginFunctionGroup(
                        $"{analoguePage1Functions2.Id.Name}{regularity}",
                        Uf1TileRegularity, tileRegular, 0, regularity,
                        s_selectedMeterPluginFuncId, perPluginSwapper2);
                    AddEncoderFunctions(pluginSubFunctionGroup, s_pluginScrollerFuncId, NoFunctionId, s_selectedPluginTrackNameFuncId);

                    AddEncoderMeterPluginFunctions(pluginSubFunctionGroup, "Real.DigitalMetersPeakHold", "Reset.DigitalMetersPeakHold", false);
                    // The same name is passed as both the encoder and the reset function, so the
                    // switch entry is DigitalMetersTruePeak as well.
                    AddEncoderMeterPluginFunctions(pluginSubFunctionGroup, "DigitalMetersTruePeak", "DigitalMetersTruePeak");
                    AddEncoderNoFunctions(pluginSubFunctionGroup);

                    pluginSubFunctionGroup.AddFunction(GetPageFuncId("MeterPluginOverview", funcIndexForName - 1));
                    pluginSubFunctionGroup.AddFunction(NoFunctionId);
                }
            }
        }

        /// <summary>
        /// Branch for when no meter plugin is selected: NoMeterPlugin &gt; Page &gt; Regularity,
        /// found by name in BuildSelectionFunctions. Encoder 1 stays the plugin scroller, so a
        /// plugin can still be picked; the rest is filled with empty entries.
        /// </summary>
        private void CreateNoMeterPluginSelectedFunctionGroup(int tileRegular)
        {
            // no plugin selected functions, still uses page control ecoders
            // ReSharper disable once UnusedVariable
            var noPluginFunctionGroup = new FunctionGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Functions.PagedEncoders.PagedParams.NoMeterPlugin", Uf1TileRegularity, tileRegular);
            var sameNumberSubPageSwapping = new FunctionGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Functions.PagedEncoders.PagedParams.NoMeterPlugin.Page", Uf1TileRegularity, tileRegular);
            noPluginFunctionGroup.AddFunctionGroup(sameNumberSubPageSwapping);
            // ReSharper disable once UnusedVariable
            var selectionPageGroup = new FunctionGroup($"{Constants.Uf1TilePrefix}.MeterPlugin.LargeScreen.Functions.PagedEncoders.PagedParams.NoMeterPlugin.Page.Regularity", Uf1TileRegularity, tileRegular);
            sameNumberSubPageSwapping.AddFunctionGroup(selectionPageGroup);

            // Read-only string function created in BuildHelperFunctions; it is shown as encoder
            // 1's display in place of a track name.
            var selectionModeName = new FunctionId("Uf1MeterPluginNoPluginSelectedReadout", AssignerRegularity.SwitchGroupExpertFunction);
            AddEncoderFunctions(selectionPageGroup, s_pluginScrollerFuncId, NoFunctionId, selectionModeName);

            // Empty encoders built with AddEncoderFunctions, which still puts LedOnId as each
            // block's fifth entry, unlike AddEncoderNoFunctions.
            AddEncoderFunctions(selectionPageGroup, NoFunctionId, NoFunctionId, NoFunctionId);
            AddEncoderFunctions(selectionPageGroup, NoFunctionId, NoFunctionId, NoFunctionId);
            AddEncoderFunctions(selectionPageGroup, NoFunctionId, NoFunctionId, NoFunctionId);
            // Both page keys are empty, giving 4 × 5 + 2 = 22 entries, the same count as the other
            // paged groups.
            selectionPageGroup.AddFunction(NoFunctionId);
            selectionPageGroup.AddFunction(NoFunctionId);
        }

        private void BuildUnusedControlsFunctionGroups(FunctionGroup parentGroup, int tileRegular)
        {
            // A single blank group, with null as its name, stands for the touch-control section.
            parentGroup.AddBlankFunctionGroup(null);
        }

        /// <summary>
        /// Adds one five-entry block for a plugin parameter, in the control block order: position,
        /// switch, display position, display switch, value only. Position and both display entries
        /// take encoderFuncName, and the switch takes resetFunctionName. For example
        /// ("Real.RtaScaleTop", "Reset.RtaScaleTop") gives Real, Reset, Real, Real, LedOffId.
        /// </summary>
        private void AddEncoderMeterPluginFunctions(SelectedPluginFunctionGroup groupToAddTo, string encoderFuncName, string resetFunctionName, bool displayValueOnly = false)
        {
            groupToAddTo.AddPluginFunction(encoderFuncName);
            groupToAddTo.AddPluginFunction(resetFunctionName);
            groupToAddTo.AddPluginFunction(encoderFuncName);
            groupToAddTo.AddPluginFunction(encoderFuncName);
            groupToAddTo.AddFunction(displayValueOnly ? LedOnId : LedOffId);
        }

        /// <summary>
        /// Same five-entry shape for ids that are not plugin functions. Both display entries take
        /// displayFuncId, and the fifth entry is always LedOnId.
        /// </summary>
        private void AddEncoderFunctions(FunctionGroup groupToAddTo, FunctionId encoderFuncId, FunctionId switchFuncId, FunctionId displayFuncId)
        {
            groupToAddTo.AddFunction(encoderFuncId);
            groupToAddTo.AddFunction(switchFuncId);
            groupToAddTo.AddFunction(displayFuncId);
            groupToAddTo.AddFunction(displayFuncId);
            groupToAddTo.AddFunction(LedOnId);
        }

        /// <summary>
        /// Five NoFunctionId entries: an encoder block with nothing assigned, including the
        /// value-only entry.
        /// </summary>
        private void AddEncoderNoFunctions(FunctionGroup groupToAddTo)
        {
            groupToAddTo.AddFunction(NoFunctionId);
            groupToAddTo.AddFunction(NoFunctionId);
            groupToAddTo.AddFunction(NoFunctionId);
            groupToAddTo.AddFunction(NoFunctionId);
            groupToAddTo.AddFunction(NoFunctionId);
        }

        /// <summary>
        /// Builds a page function id with no regularity, for example ("MeterPluginRta", 3) gives
        /// "MeterPluginRta.Page3".
        /// </summary>
        private FunctionId GetPageFuncId(string suffx, int pageNumber)
        {
            return new FunctionId($"{suffx}.Page{pageNumber}");
        }

        /// <summary>
        /// Creates the functions that the group lists name but do not create themselves, and
        /// registers on-demand building of each plugin's meter functions.
        /// </summary>
        protected override void BuildHelperFunctions()
        {
            // create "forwarder" functions for all LCD Meter control spaces
            foreach (int position in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Uf1ScreenSwitches))
            {
                // One adaptor per screen position with the prefix MeterPluginUf1. That is the
                // prefix of the MeterPluginUf1Display* controls and the MeterPluginUf1LcdLow*
                // functions used above.
                new MeterPluginLcdControlAdaptor(AssignerRegularity.Uf1ScreenSwitches, position, "MeterPluginUf1", 8, 10, 7, 19);
            }

            // optional header can say a meter plugin is not selected
            new ReadonlyStringAssignerFunction("Uf1MeterPluginNoPluginSelectedReadout", AssignerRegularity.SwitchGroupExpertFunction
                , 0, 0, "-------");

            // Scroll through all meter plugins
            new SelectedPluginScroller("ScrollSelectedMeterPlugin", "ScreenMeterPluginSelectionList"
                , 1, Uf1TileRegularity, Uf1TileRegular, HostedPluginType.Meter, s_selectedMeterPluginFuncId.Name, $"CurrentScreenMeterPluginSelectionTrackName"
                )
                .AddSelectedPluginMoveFunctions("SelectNextMeterPlugin", "SelectPrevMeterPlugin");

            // The meter views' page functions ("MeterPluginRta.Page1", "MeterPluginRta.CurPageNumber",
            // ...) that the page keys and page swappers here and the plugin mixer GUI name.
            MeterPluginSharedFunctions.BuildFunctions();

            // selected meter view, cycled by the top row keys
            var straightThroughFunction = new StraightThroughFunction(new FunctionId("Uf1TileSelectedMeterView", Uf1TileRegularity, Uf1TileRegular)
                , new ControlId("Uf1TileSelectedMeterView.Ctrl", Uf1TileRegularity, Uf1TileRegular, 0), null, null, true);
            // Cycles the straight-through Uf1TileSelectedMeterView value through Overview,
            // AnalogueMeters and Rta, giving each view its own blinking LED colour: green, blue or
            // cyan. CycleMeterViewModes is the name the top-key groups use, and the
            // EnumDrivenGroupSwapper reads the same view id to choose the paged parameter branch.
            new EnumToSwitch<MeterPlugin360View>(straightThroughFunction.Id, "CycleMeterViewModes", new[] { "Mode", "Meter View Mode" }
                , new List<MeterPlugin360View> { MeterPlugin360View.Overview, MeterPlugin360View.AnalogueMeters, MeterPlugin360View.Rta }
                , new Dictionary<MeterPlugin360View, LedValueEventArgs>
                {
                    { MeterPlugin360View.AnalogueMeters, LedValueEventArgs.Create(LedStatus.LedBlinking, LedColourType.Blue, LedColourType.Blank) },
                    { MeterPlugin360View.Rta, LedValueEventArgs.Create(LedStatus.LedBlinking, LedColourType.Cyan, LedColourType.Blank) },
                    { MeterPlugin360View.Overview, LedValueEventArgs.Create(LedStatus.LedBlinking, LedColourType.Green, LedColourType.Blank) },
                });

            // Named MeterPluginTileCurrentLayoutSubMode, the name used in the static config
            // function list.
            new MeterPluginLayoutSubModeFunction("MeterPluginTileCurrentLayoutSubMode", Uf1TileRegularity, Uf1TileRegular);

            // Named MeterPluginMidZoneMode, the name used in the static config function list.
            new MeterPluginMidZoneModeManager("MeterPluginMidZoneMode", Uf1TileRegularity, Uf1TileRegular);

            // this is the master preset "selecting" button
            new ToggleSwitchFunction(m_presetsActiveFuncId, new[] { "PRESETS" });

            // Internal control bound to m_presetsActiveFuncId. The preset browser's back action
            // sends Off through it to that function, which is the one the presets swapper is keyed
            // on.
            var selectParentCtrl = new AutoEventAssignerControl(Constants.Automatic
                , AssignerRegularity.AssignerInternalSafe, 0, 0);
            // This assignment links the control to the presets function, so the Send in the back
            // action reaches it.
            Assigner.TheAssigner.AssignById(selectParentCtrl.Id, m_presetsActiveFuncId);
            // Preset browser for the Meter plugin type, scoped to this tile. Its display list
            // function feeds the converter below.
            var presetFunctionDisplayMenu = new PresetFileSelector(
                HostedPluginType.Meter
                , Uf1TileRegularity, Uf1TileRegular, 7, 25);

            // only really makes sense for this esp panel, need somewhere to put this functionality
            presetFunctionDisplayMenu.AssignBackToParentMenuAction(
                () => selectParentCtrl.Send(SwitchValueEventArgs.Off));

            // Converter sized to MaxPresetsFileDisplayStringArrayCount (7) entries. Assigning its
            // control to the browser's display list function links the two.
            var presetsNamesConverter = new PresetMenuStringsConverter(Uf1TileRegularity, Uf1TileRegular, MaxPresetsFileDisplayStringArrayCount);
            Assigner.TheAssigner.AssignById(presetsNamesConverter.ConverterCtrlId
                , presetFunctionDisplayMenu.PresetDisplayListFuncId);

            // This text is the low zone display of encoder 4 while the presets are shown. The
            // forwarder that follows picks its target by the presets LED: index 1 (back) when the
            // LED is on, 0 (fine adjust) otherwise.
            new ReadonlyStringAssignerFunction(Constants.MeterPresetLowZoneNameFuncName, Uf1TileRegularity, Uf1TileRegular, 0, "Select");

            // through function for "back" back to meter view or Fine adjust trigger for the meter plugin when not elsewhere engaged
            new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                new FunctionId("PresetsMenuBackOrFine", Uf1TileRegularity, Uf1TileRegular)
                , m_presetsActiveFuncId, AssignerFunctionLocation.Global, curLedValue => curLedValue.LedStatus == LedStatus.LedOn ? 1 : 0
                , AssignerFunctionLocation.Global
                , new FunctionId("Momentary.EncoderFineAdjust", Uf1TileRegularity, Uf1TileRegular)
                , new FunctionId($"NavigateBack.Meter", Uf1TileRegularity, Uf1TileRegular)
            );

            // force plugins to push values for updating on page sub page changes
            foreach (var regularity in HostedPluginType.Meter.GetExpectedRegularities())
            {
                // Registers the callback for each expected Meter regularity, rather than building
                // the per-plugin meter functions now.
                PluginFunctionGroup.RequestPluginInstanceRequiredCallback(regularity, BuildPluginHelperFunctions);
            }
        }

        private void BuildPluginHelperFunctions(AssignerRegularity regularity, int regular)
        {
            // Delegates to the shared PluginMeterAssignerFunctionBuilder singleton with the
            // regularity and regular the callback receives.
            Singleton<PluginMeterAssignerFunctionBuilder>.Instance.EnsureMeterFunctionsBuilt(regularity, regular);
        }

        /// <summary>
        /// Creates the swappers that fill the blank slots of the paged encoder branch. Every group
        /// name here is a literal string that must equal the name built with
        /// Constants.Uf1TilePrefix in the Build and Create methods.
        /// </summary>
        protected override void BuildSelectionFunctions()
        {
            // All swappers here are scoped to the tile regularity and regular. The first one fills
            // PagedParamsOrPresetsSwap, with PagedParams under the entry with no function and
            // Presets under m_presetsActiveFuncId.
            var tileSpecifier = new FunctionGroupSpecifier(Uf1TileRegularity, regular: Uf1TileRegular);

            // swap between paused modes and and active ones based on control value
            new LedDrivenGroupSwapper(
                "PagedParamsOrPresetsCtrl"
                , $"Uf1Tile.MeterPlugin.LargeScreen.Functions.PagedEncoders"
                , "PagedParamsOrPresetsSwap"
                , new FunctionGroupSpecifier[] { tileSpecifier }
                , new[] {
                    new LedDrivenGroupSwapper.FunctionDetails(null, "Uf1Tile.MeterPlugin.LargeScreen.Functions.PagedEncoders.PagedParams")
                    , new LedDrivenGroupSwapper.FunctionDetails(m_presetsActiveFuncId
                        , "Uf1Tile.MeterPlugin.LargeScreen.Functions.PagedEncoders.Presets") }
            );

            // Keyed on the view enum: the null entry picks NoMeterPlugin, and each
            // MeterPlugin360View picks its own branch. These are the same three values that
            // CycleMeterViewModes cycles.
            var presetsPagedFunctionDetails = new List<EnumDrivenGroupSwapper<MeterPlugin360View>.FunctionDetails>();
            presetsPagedFunctionDetails.Add(new EnumDrivenGroupSwapper<MeterPlugin360View>.FunctionDetails(null, "Uf1Tile.MeterPlugin.LargeScreen.Functions.PagedEncoders.PagedParams.NoMeterPlugin"));
            presetsPagedFunctionDetails.Add(new EnumDrivenGroupSwapper<MeterPlugin360View>.FunctionDetails(MeterPlugin360View.Overview, "Uf1Tile.MeterPlugin.LargeScreen.Functions.PagedEncoders.PagedParams.Overview"));
            presetsPagedFunctionDetails.Add(new EnumDrivenGroupSwapper<MeterPlugin360View>.FunctionDetails(MeterPlugin360View.AnalogueMeters, "Uf1Tile.MeterPlugin.LargeScreen.Functions.PagedEncoders.PagedParams.Analogue"));
            presetsPagedFunctionDetails.Add(new EnumDrivenGroupSwapper<MeterPlugin360View>.FunctionDetails(MeterPlugin360View.Rta, "Uf1Tile.MeterPlugin.LargeScreen.Functions.PagedEncoders.PagedParams.Rta"));
            // Watches the same Uf1TileSelectedMeterView function that the EnumToSwitch in
            // BuildHelperFunctions cycles.
            new EnumDrivenGroupSwapper<MeterPlugin360View>(new FunctionId("Uf1TileSelectedMeterView", Uf1TileRegularity, Uf1TileRegular)
            , "SelectedMeterViewCtrl"
            , $"Uf1Tile.MeterPlugin.LargeScreen.Functions.PagedEncoders.PagedParams"
            , "SelectedMeterViewParamsSwap"
            , new FunctionGroupSpecifier[] { tileSpecifier }
            , presetsPagedFunctionDetails.ToArray()
            );

            var currentPageGroupSwaps = new List<LedDrivenGroupSwapper.FunctionDetails>();
            // Two overview pages, matching the two built in CreateOverviewPagedFunctionGroups. For
            // i = 2, MeterPluginOverview.Page2 drives ...Overview.Page2.
            for (int i = 1; i <= 2; i++)
            {
                currentPageGroupSwaps.Add(MakePageGroupDetails($"MeterPluginOverview.Page{i}", $"Uf1Tile.MeterPlugin.LargeScreen.Functions.PagedEncoders.PagedParams.Overview.Page{i}"));
            }
            new LedDrivenGroupSwapper(
                $"MeterPluginOverview"
                , $"Uf1Tile.MeterPlugin.LargeScreen.Functions.PagedEncoders.PagedParams.Overview"
                , "PerPageSwap"
                , new FunctionGroupSpecifier[] { tileSpecifier }
                , currentPageGroupSwaps.ToArray()
            );

            // each "phsyical" page has its own group so don't need to worry about pair wise swapping, but they mirror page 
            // selection and physicals or consistent between hooked plugins
            var analoguePageGroupSwapping = new List<LedDrivenGroupSwapper.FunctionDetails>();
            // Two analogue pages. The page functions use the MeterPluginAnalogueMeters name, while
            // the swapper itself is named MeterPluginAnalogue.
            for (int i = 1; i <= 2; i++)
            {
                analoguePageGroupSwapping.Add(MakePageGroupDetails($"MeterPluginAnalogueMeters.Page{i}", $"Uf1Tile.MeterPlugin.LargeScreen.Functions.PagedEncoders.PagedParams.Analogue.Page{i}"));
            }
            new LedDrivenGroupSwapper(
                $"MeterPluginAnalogue"
                , $"Uf1Tile.MeterPlugin.LargeScreen.Functions.PagedEncoders.PagedParams.Analogue"
                , "PerPageSwap"
                , new FunctionGroupSpecifier[] { tileSpecifier }
                , analoguePageGroupSwapping.ToArray()
            );

            var rtaPageGroupSwaping = new List<LedDrivenGroupSwapper.FunctionDetails>();
            // Three pages, matching the three built in CreateRtaPagedFunctionGroups; changing the
            // page count means changing both places.
            for (int i = 1; i <= 3; i++)
            {
                rtaPageGroupSwaping.Add(MakePageGroupDetails($"MeterPluginRta.Page{i}", $"Uf1Tile.MeterPlugin.LargeScreen.Functions.PagedEncoders.PagedParams.Rta.Page{i}"));
            }
            new LedDrivenGroupSwapper(
                $"MeterPluginRta"
                , $"Uf1Tile.MeterPlugin.LargeScreen.Functions.PagedEncoders.PagedParams.Rta"
                , "PerPageSwap"
                , new FunctionGroupSpecifier[] { tileSpecifier }
                , rtaPageGroupSwaping.ToArray()
            );

        }

        /// <summary>
        /// Pairs a page function, with the SwitchGroupExpertFunction regularity, with the group to
        /// place in PerPageSwap for that page. For example, ("MeterPluginRta.Page3",
        /// "...Rta.Page3").
        /// </summary>
        private LedDrivenGroupSwapper.FunctionDetails MakePageGroupDetails(string pageFuncName, string funcGroup)
        {
            return new LedDrivenGroupSwapper.FunctionDetails(new FunctionId($"{pageFuncName}", AssignerRegularity.SwitchGroupExpertFunction)
                , newContainedGroupName: funcGroup
            );
        }
    }
}
