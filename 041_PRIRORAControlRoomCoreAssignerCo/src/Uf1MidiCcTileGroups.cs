/*
 * Builds the assigner configuration for a MIDI CC tile. It does this in four overridden steps:
 * control groups that name the physical controls and display fields, function groups that hold
 * what each control does per layer and bank, helper functions for legends and fixed strings, and
 * the swappers and toggles that choose which function group is live. Groups are linked by dotted
 * names rather than by references, and blank groups such as LayerSwapPoint, BankSwapPoint,
 * FlipSwap, ScrollSwap, FiveToEight and ProgramChangeSwap mark where a selected child group goes.
 * Each function group gets as many entries as its matching control group has controls. MIDI CC
 * sets and program change sets are fetched from singleton stores by a name built from layer and
 * bank, and each lookup that fails is logged.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.AssignerConfig.Uf1;
using PRIRORA.ControlRoomCore.AssignerConfig.TileControlAdaptors;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    /// <summary>
    /// Most groups, functions and swappers are created with new and the result is not kept in a
    /// field. The only class members are the trace source and the regularity constant, so
    /// everything the four build steps share travels through name strings and function ids.
    /// </summary>
    public class Uf1MidiCcTileGroups : GroupBuilder
    {
        /// <summary>
        /// Logs an error when a MIDI CC set or program change set is not found by name. The
        /// Information level lets those Error events through.
        /// </summary>
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("Uf1MidiCcTileGroups", SourceLevels.Information);

        #region Control Group Building

        /// <summary>
        /// Regularity shared by the tile's groups and by several tile-level functions. It is a raw
        /// number cast to AssignerRegularity. Its Min() is passed into every set name built with
        /// GenerateTileSetName, so changing it changes group identities and set names together.
        /// </summary>
        private const AssignerRegularity Uf1TileRegularity = (AssignerRegularity) 103;

        /// <summary>
        /// Builds two separate control trees, each with its own parent and layer group. The first
        /// holds the fader strip, main section and transport; the second holds the large screen.
        /// The sub-builders run in the order fader strip, main section, transport, which is also
        /// the order BuildFunctionGroups uses within each layer.
        /// </summary>
        protected override void BuildControlGroups()
        {
            // Build the layered group containing control reactions.
            var parentControlGroup = new ControlGroup(new ControlGroupId("Uf1Tile.MidiCc.Controls",
                Uf1TileRegularity, 1));
            var layerControlGroup = new ControlGroup(new ControlGroupId("Uf1Tile.MidiCc.Controls.Layer",
                Uf1TileRegularity, 1));
            // Each sub-builder names its group by appending to parentGroup.Id.Name. The fader
            // strip group therefore becomes "Uf1Tile.MidiCc.Controls.Layer.FaderStrip", and its
            // innermost group becomes "Uf1Tile.MidiCc.Controls.Layer.FaderStrip.Bank.Flip.Scroll".
            parentControlGroup.AddControlGroup(layerControlGroup);
            BuildFaderStripControlGroup(layerControlGroup);
            BuildMainSectionControlGroup(layerControlGroup);
            BuildTransportControlGroup(layerControlGroup);

            // Build the group for controls associated with the large screen UF1.
            var screenParentControlGroup = new ControlGroup("Uf1Tile.MidiCc.LargeScreen.Controls",
                Uf1TileRegularity, 1);
            // The large-screen controls sit under their own layer group. This matches the separate
            // "Uf1Tile.MidiCc.LargeScreen.Functions" tree, which gets its own layer swapper in
            // BuildSelectionFunctions.
            var screenLayerControlGroup = new ControlGroup(new ControlGroupId("Uf1Tile.MidiCc.LargeScreen.Controls.Layer",
                Uf1TileRegularity, 1));
            screenParentControlGroup.AddControlGroup(screenLayerControlGroup);
            BuildLcdAreaControlGroup(screenLayerControlGroup);
        }

        /// <summary>
        /// Adds ten controls: five cursor switches, then rewind, forward, stop, play and record.
        /// BuildTransportFunctionGroup adds ten entries in the same sequence, with NoFunctionId for
        /// the first five. A control added here needs a matching entry there to keep the two lists
        /// the same length.
        /// </summary>
        private void BuildTransportControlGroup(ControlGroup parentGroup)
        {
            var transportControlGroup = new ControlGroup(parentGroup.Id.Name + ".TransportControls",
                Uf1TileRegularity, 1);
            parentGroup.AddControlGroup(transportControlGroup);

            transportControlGroup.AddControl("Evratix.Uf1.Cursor.OkSwitch");
            transportControlGroup.AddControl("Evratix.Uf1.Cursor.UpSwitch");
            transportControlGroup.AddControl("Evratix.Uf1.Cursor.DownSwitch");
            transportControlGroup.AddControl("Evratix.Uf1.Cursor.LeftSwitch");
            transportControlGroup.AddControl("Evratix.Uf1.Cursor.RightSwitch");
            transportControlGroup.AddControl("Evratix.Uf1.Transport.RewindSwitch");
            transportControlGroup.AddControl("Evratix.Uf1.Transport.ForwardSwitch");
            transportControlGroup.AddControl("Evratix.Uf1.Transport.StopSwitch");
            transportControlGroup.AddControl("Evratix.Uf1.Transport.PlaySwitch");
            transportControlGroup.AddControl("Evratix.Uf1.Transport.RecordSwitch");
        }

        /// <summary>
        /// Only the innermost Scroll group holds controls; Bank and Flip are pure nesting. The
        /// function side mirrors this layout. Each bank function group has a FlipSwap point, each
        /// Fader or Encoder screen has a ScrollSwap point, and the per-strip scroll groups supply
        /// the entries. The Scroll group here holds 22 controls, and each scroll function group in
        /// BuildFaderStripFunctionGroup adds 22 entries.
        /// </summary>
        private void BuildFaderStripControlGroup(ControlGroup parentGroup)
        {
            var faderStripControlGroup = new ControlGroup(parentGroup.Id.Name + ".FaderStrip",
                Uf1TileRegularity, 1);
            parentGroup.AddControlGroup(faderStripControlGroup);

            var fiveOrMoreBankControlGroup = new ControlGroup(faderStripControlGroup.Id.Name + ".Bank",
                Uf1TileRegularity, 1);
            faderStripControlGroup.AddControlGroup(fiveOrMoreBankControlGroup);

            var flipControlGroup = new ControlGroup(fiveOrMoreBankControlGroup.Id.Name + ".Flip",
                Uf1TileRegularity, 1);
            fiveOrMoreBankControlGroup.AddControlGroup(flipControlGroup);

            var scrollControlGroup = new ControlGroup(flipControlGroup.Id.Name + ".Scroll",
                Uf1TileRegularity, 1);
            flipControlGroup.AddControlGroup(scrollControlGroup);

            // Small display.
            scrollControlGroup.AddControl("Evratix.Uf1.SmallDisplay.TopMode");
            scrollControlGroup.AddControl("Evratix.Uf1.SmallDisplay.TopString");
            scrollControlGroup.AddControl("Evratix.Uf1.SmallDisplay.ChanSlot");
            scrollControlGroup.AddControl("Evratix.Uf1.SmallDisplay.TopZoneOn");
            scrollControlGroup.AddControl("Evratix.Uf1.SmallDisplay.TrackName");
            scrollControlGroup.AddControl("MidiCcMainTrackNameStringAdapter");
            scrollControlGroup.AddControl("Evratix.Uf1.SmallDisplay.FaderGainString");
            scrollControlGroup.AddControl("Evratix.Uf1.SmallDisplay.LowZoneMode");
            scrollControlGroup.AddControl("Evratix.Uf1.SmallDisplay.LowZoneColour");
            scrollControlGroup.AddControl("Evratix.Uf1.SmallDisplay.LowBarValue");
            // These two entries are the REGCall regular 1 outputs of the main label squisher.
            // BuildHelperFunctions creates Uf1MidiCcMainLabelSquisher at REGCall regular 1, and
            // the scroll function groups place it at that same regular.
            scrollControlGroup.AddControl("Uf1MidiCcMainLabelSquisher.TopMidiCcFunction",
                AssignerRegularity.REGCall, 1, 0);
            scrollControlGroup.AddControl("Uf1MidiCcMainLabelSquisher.BottomMidiCcFunction",
                AssignerRegularity.REGCall, 1, 0);
            scrollControlGroup.AddControl("Evratix.Uf1.SmallDisplay.LowString");

            // Nine strip hardware controls follow the thirteen display entries above, making 22 in
            // total. Among them are the select-colour LED control and the flip switch. The flip
            // switch's counterpart in every scroll function group is the per-layer Uf1FlipMidiCc
            // toggle.
            scrollControlGroup.AddControl("Evratix.Uf1.Strip.TopSwitch");
            scrollControlGroup.AddControl("Evratix.Uf1.Strip.Encoder.Switch");
            scrollControlGroup.AddControl("Evratix.Uf1.Strip.Encoder.Position");
            scrollControlGroup.AddControl("Evratix.Uf1.Strip.Encoder.Touch");
            scrollControlGroup.AddControl("Evratix.Uf1.Strip.SelectSwitch");
            scrollControlGroup.AddControl("Uf1MidiCcSelColourRealToLedControl");
            scrollControlGroup.AddControl("Evratix.Uf1.Strip.Fader.Touch");
            scrollControlGroup.AddControl("Evratix.Uf1.Strip.Fader.Position");
            scrollControlGroup.AddControl("Evratix.Uf1.Strip.FlipSwitch");
        }

        /// <summary>
        /// Seven controls, matched by the seven entries of BuildMainSectionFunctionGroup. That
        /// method's inline comments name the controls that receive NoFunctionId, which shows the
        /// two lists are paired by position.
        /// </summary>
        private void BuildMainSectionControlGroup(ControlGroup parentGroup)
        {
            var mainSectionControlGroup = new ControlGroup(parentGroup.Id.Name + ".MainSection",
                Uf1TileRegularity, 1);
            parentGroup.AddControlGroup(mainSectionControlGroup);

            mainSectionControlGroup.AddControl("Evratix.Uf1.General.ScrubShuttleSwitch");
            mainSectionControlGroup.AddControl("Evratix.Uf1.JogWheel.Encoder.Position");
            // The 5-8 switch and both V-pot mode switches are added with an explicit
            // Uf1TileRegularity regular 1 and a trailing 0. The other four controls here use the
            // name-only overload.
            mainSectionControlGroup.AddControl("Evratix.Uf1.General.FiveToEightSwitch", Uf1TileRegularity, 1, 0);
            mainSectionControlGroup.AddControl("Evratix.Uf1.General.VpotModeSwitch", Uf1TileRegularity, 1, 0);
            mainSectionControlGroup.AddControl("Evratix.Uf1.General.VpotModeSwitch.PH", Uf1TileRegularity, 1, 0);
            mainSectionControlGroup.AddControl("Evratix.Uf1.Channel.Encoder.Position");
            mainSectionControlGroup.AddControl("Evratix.Uf1.Channel.Encoder.Touch");
        }

        /// <summary>
        /// Unlike the fader strip, this tree places controls at several levels. There are four at
        /// layer level and three at bank level. The FiveToEight level gets eleven per REGCall
        /// regular and the ProgramChange level three per regular. BuildLcdAreaFunctionGroup mirrors
        /// these counts: four layer functions, three bank functions, eleven per regular in each
        /// OneToFour and FiveToEight soft-key group, and three per regular in each StandardMode and
        /// ProgramChange group.
        /// </summary>
        private void BuildLcdAreaControlGroup(ControlGroup parentGroup)
        {
            parentGroup.AddControl("Evratix.Uf1.LargeDisplay.Timecode", Uf1TileRegularity, 1, 0);
            parentGroup.AddControl("Evratix.Uf1.LargeDisplay.MidZoneMode", Uf1TileRegularity, 1, 0);
            parentGroup.AddControl("Evratix.Uf1.LargeDisplay.SelAssignStr");
            parentGroup.AddControl("Evratix.Uf1.LargeDisplay.TopMode", Uf1TileRegularity, 1, 0);

            // Build bank control group.
            var fiveOrMoreBankControlGroup = new ControlGroup(parentGroup.Id.Name + ".Bank",
                Uf1TileRegularity, 1);
            parentGroup.AddControlGroup(fiveOrMoreBankControlGroup);

            // The bank function group adds the bank string first, then the previous-bank and
            // next-bank select functions. That is the same order as these three controls.
            fiveOrMoreBankControlGroup.AddControl("Evratix.Uf1.LargeDisplay.StringArray2", Uf1TileRegularity, 1, 0);
            fiveOrMoreBankControlGroup.AddControl("Evratix.Uf1.General.PrevPageSwitch", Uf1TileRegularity, 1, 0);
            fiveOrMoreBankControlGroup.AddControl("Evratix.Uf1.General.NextPageSwitch", Uf1TileRegularity, 1, 0);

            // Build flip screen.
            var flipControlGroup = new ControlGroup(fiveOrMoreBankControlGroup.Id.Name + ".Flip",
                Uf1TileRegularity, 1);
            fiveOrMoreBankControlGroup.AddControlGroup(flipControlGroup);

            // Build 5-8-screen keys.
            var fiveToEightControlGroup = new ControlGroup(flipControlGroup.Id.Name + ".FiveToEight",
                Uf1TileRegularity, 1);
            flipControlGroup.AddControlGroup(fiveToEightControlGroup);

            // Build fader strip 'ProgramChange' custom function controls. 
            var programChangeControlGroup = new ControlGroup(fiveToEightControlGroup.Id.Name + "ProgramChange",
                Uf1TileRegularity, 1);
            fiveToEightControlGroup.AddControlGroup(programChangeControlGroup);
            // Each REGCall regular adds one column of controls. Names built from reg differ per
            // column: for regular 2 the key switch is "...ScreenKey2Switch" and the encoder
            // controls are "...ScreenEncoder2.Switch", ".Touch" and ".Position". Entries passed
            // reg as their regular are likewise distinct per column.
            foreach (var reg in AssignerRegularity.REGCall.AllRegulars())
            {
                // Buttons below fader strip which widen the fader strip view to show more control functions, from left to right.
                programChangeControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.TopZoneOn", AssignerRegularity.REGCall, reg, 0);
                programChangeControlGroup.AddControl("Evratix.Uf1.Screen.ScreenKey" + reg + "Switch");
                programChangeControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.TopString", AssignerRegularity.REGCall, reg, 0);

                // Build 5-8-screen encoder controls.
                fiveToEightControlGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder" + reg + ".Switch");
                fiveToEightControlGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder" + reg + ".Touch");
                fiveToEightControlGroup.AddControl("Evratix.Uf1.Screen.ScreenEncoder" + reg + ".Position");
                fiveToEightControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowBarValue", AssignerRegularity.REGCall, reg, 0);
                fiveToEightControlGroup.AddControl("Uf1MidiCcLabelSquisher.TopMidiCcFunction", AssignerRegularity.REGCall, reg, 0);
                fiveToEightControlGroup.AddControl("Uf1MidiCcLabelSquisher.BottomMidiCcFunction", AssignerRegularity.REGCall, reg, 0);

                fiveToEightControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowString", AssignerRegularity.REGCall, reg, 0);
                fiveToEightControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowZoneColour", AssignerRegularity.REGCall, reg, 0);
                fiveToEightControlGroup.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowZoneMode", AssignerRegularity.REGCall, reg, 0);

                // The two foot switches take no regular and no reg in their names. Each pass of
                // the loop therefore adds the same two control names again, keeping each column at
                // eleven entries.
                fiveToEightControlGroup.AddControl("Evratix.Uf1.FootSwitchA");
                fiveToEightControlGroup.AddControl("Evratix.Uf1.FootSwitchB");
            }
        }

        #endregion

        #region Function Group Building

        /// <summary>
        /// Each root function group holds only a blank LayerSwapPoint. One layer group per
        /// REGTwelve regular is then built for each tree. The layer groups are not added to the
        /// roots here. BuildSelectionFunctions passes the root name, "LayerSwapPoint" and names
        /// such as "Uf1Tile.MidiCc.Functions.Layer2" to an LedDrivenGroupSwapper.
        /// </summary>
        protected override void BuildFunctionGroups()
        {
            // Empty layered function group.
            new FunctionGroup("Uf1Tile.MidiCc.Functions", Uf1TileRegularity, 1)
                .AddBlankFunctionGroup("LayerSwapPoint");
            foreach (var layerRegular in AssignerRegularity.REGTwelve.AllRegulars())
            {
                // Build the layered group containing function reactions. Need to wrap them as functions need to be
                // assigned to currently active assigner layer.
                var parentFunctionGroup = new FunctionGroup("Uf1Tile.MidiCc.Functions.Layer" + layerRegular,
                    Uf1TileRegularity, 1);

                // Layer-dependent builders take layerRegular. They use it to bind the per-layer
                // flip toggle, 5-8 switch and program-change mode function, and to find the
                // layer's DAW regular. The transport builder needs no layer because its functions
                // all use REGNone.
                BuildFaderStripFunctionGroup(parentFunctionGroup, layerRegular);
                BuildMainSectionFunctionGroup(parentFunctionGroup, layerRegular);
                BuildTransportFunctionGroup(parentFunctionGroup);
            }

            // Build the large UF1 screen control groups.
            new FunctionGroup("Uf1Tile.MidiCc.LargeScreen.Functions", Uf1TileRegularity, 1)
                .AddBlankFunctionGroup("LayerSwapPoint");
            foreach (var layerRegular in AssignerRegularity.REGTwelve.AllRegulars())
            {
                // Build the layered group containing function reactions. Need to wrap them as functions need to be
                // assigned to currently active assigner layer.
                var parentFunctionGroup = new FunctionGroup("Uf1Tile.MidiCc.LargeScreen.Functions.Layer" + layerRegular,
                    Uf1TileRegularity, 1);

                BuildLcdAreaFunctionGroup(parentFunctionGroup, layerRegular);
            }
        }

        /// <summary>
        /// Ten entries in the same order as the ten transport controls. The five NoFunctionId
        /// entries sit opposite the cursor switches. The transport functions use REGNone regular 0,
        /// so every layer's transport group lists the same function ids.
        /// </summary>
        private void BuildTransportFunctionGroup(FunctionGroup parentGroup)
        {
            var transportFunctionGroup = new FunctionGroup(parentGroup.Id.Name + ".TransportControls",
                Uf1TileRegularity, 1);
            parentGroup.AddFunctionGroup(transportFunctionGroup);

            transportFunctionGroup.AddFunction(NoFunctionId);
            transportFunctionGroup.AddFunction(NoFunctionId);
            transportFunctionGroup.AddFunction(NoFunctionId);
            transportFunctionGroup.AddFunction(NoFunctionId);
            transportFunctionGroup.AddFunction(NoFunctionId);
            transportFunctionGroup.AddFunction("MidiCc.Rw", AssignerRegularity.REGNone, 0, 0);
            transportFunctionGroup.AddFunction("MidiCc.Fw", AssignerRegularity.REGNone, 0, 0);

            transportFunctionGroup.AddFunction("MidiCc.Stop", AssignerRegularity.REGNone, 0, 0);
            transportFunctionGroup.AddFunction("MidiCc.Play", AssignerRegularity.REGNone, 0, 0);
            transportFunctionGroup.AddFunction("MidiCc.Rec", AssignerRegularity.REGNone, 0, 0);
        }

        /// <summary>
        /// For one layer, builds five banks. Each bank has a Fader screen and an Encoder screen,
        /// and each screen has one soft-key scroll group per strip. For layer 2, bank 3, strip 4
        /// the scroll group is named
        /// "Uf1Tile.MidiCc.Functions.Layer2.FaderStrip.Bank3.Fader.Scroll" at REGEighteen regular
        /// 4. Bank and screen groups are not attached to their parents; BuildSelectionFunctions
        /// finds them by these names and swaps them in at BankSwapPoint, FlipSwap and ScrollSwap.
        /// </summary>
        private void BuildFaderStripFunctionGroup(FunctionGroup parentGroup, int layerRegular)
        {
            // Build fader strip functions for this layer.
            var faderStripFunctionGroup = new FunctionGroup(parentGroup.Id.Name + ".FaderStrip", Uf1TileRegularity, 1);
            parentGroup.AddFunctionGroup(faderStripFunctionGroup);

            // BankSwapPoint is the only entry of the fader strip group. The bank groups built
            // below are placed there by the per-layer bank swapper keyed to the
            // "SelectUf1MidiCcKey.Layer{n}.Bank{b}" functions.
            faderStripFunctionGroup.AddBlankFunctionGroup("BankSwapPoint");

            // Banks of controls for >= 5 track regisers.

            var dawForLayer = LayerToVirtualMidiPortMapper.GetDawForVirtualMidiPort(
                LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayerAndRegularity(layerRegular,
                    AssignerRegularity.REGTwelve).First());

            // Banks run from 1 to 5. The same bound appears in BuildLcdAreaFunctionGroup, in the
            // "b/5" bank strings of BuildHelperFunctions and in each bank loop of
            // BuildSelectionFunctions, so a different bank count means changing all of them.
            for (int bank = 1; bank <= 5; ++bank)
            {
                // The name "...FaderStrip.Bank" plus the bank number is what the bank swapper in
                // BuildSelectionFunctions refers to. The control side has a single "Bank" group,
                // and whichever bank function group is selected is placed at BankSwapPoint.
                var fiveOrMoreBankControlGroup = new FunctionGroup(faderStripFunctionGroup.Id.Name + ".Bank" + bank,
                    Uf1TileRegularity, 1);
                fiveOrMoreBankControlGroup.AddBlankFunctionGroup("FlipSwap");

                // Build the fader flip key screen.
                var flipControlGroup = new FunctionGroup(fiveOrMoreBankControlGroup.Id.Name + ".Fader",
                    Uf1TileRegularity, 1);
                // ScrollSwap is filled per strip. The RegularityRegularGroupSwapper built for this
                // layer's DAW is given this screen's name and the ".Scroll" group name.
                flipControlGroup.AddBlankFunctionGroup("ScrollSwap");

                // Build all scroller control names.
                for (int encoderIndex = 1; encoderIndex <= MidiCcInformation.MidiCcControlTypeAndQuantitiesDict[MidiCcInformation.MidiCcControlType.Fader];
                    ++encoderIndex)
                {
                    // The scroll group's regular is the 1-based strip index at REGEighteen. The
                    // master strip scroller in BuildSelectionFunctions is also built with
                    // REGEighteen. The loop bound is the Fader quantity from
                    // MidiCcControlTypeAndQuantitiesDict.
                    var scrollControlGroup = new SoftKeyFunctionGroup(flipControlGroup.Id.Name + ".Scroll",
                        AssignerRegularity.REGEighteen, encoderIndex);

                    // Small display.
                    scrollControlGroup.AddFunction("LCDTopModeTextMode", AssignerRegularity.REGNone, 0, 0);
                    // A placeholder index is the control type's base index from
                    // ControlTypeToTileIndexDict plus the strip index. For strip 3 with a Switch
                    // base of b, the placeholder is b + 3, so strips get distinct indices within
                    // each control type.
                    scrollControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Switch] + encoderIndex);
                    // Bound to this layer's DAW regular through dawForLayer, so the strips of
                    // different layers list the scroller entry for their own DAW.
                    scrollControlGroup.AddFunction("CurrentlySelectedMidiCcMasterStripScroller", AssignerRegularity.REGDaw, dawForLayer, 0);
                    scrollControlGroup.AddFunction(LedOnId);
                    scrollControlGroup.AddFunction("Uf1MidiCcMasterTrackNameAdapter", Uf1TileRegularity, 1, 0);

                    // In the Fader screen, these two slots and four later ones use Fader-type
                    // placeholders. The Encoder screen below uses Encoder-type placeholders in
                    // exactly those slots, and Fader-type ones where this screen uses
                    // Encoder-type. That swap is the only difference between the two screens' 22
                    // entries.
                    scrollControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Fader] + encoderIndex);
                    scrollControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Fader] + encoderIndex);
                    scrollControlGroup.AddFunction("LCDLowZoneModeVPotBar", AssignerRegularity.REGNone, 0, 0);
                    scrollControlGroup.AddFunction(NoFunctionId);

                    scrollControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Encoder] + encoderIndex);
                    scrollControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.VPotSwitch] + encoderIndex);
                    scrollControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Encoder] + encoderIndex);
                    scrollControlGroup.AddFunction("Uf1MidiCcMainLabelSquisher", AssignerRegularity.REGCall, 1, 0);

                    scrollControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Switch] + encoderIndex);
                    scrollControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.VPotSwitch] + encoderIndex);
                    scrollControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Encoder] + encoderIndex);
                    scrollControlGroup.AddFunction(NoFunctionId);

                    scrollControlGroup.AddFunction("Uf1MidiCcSelColour", Uf1TileRegularity, 1, 0);
                    scrollControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Fader] + encoderIndex);
                    scrollControlGroup.AddFunction(NoFunctionId);

                    scrollControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Fader] + encoderIndex);
                    // The last entry is the per-layer flip toggle at REGTwelve layerRegular.
                    // BuildSelectionFunctions creates a ToggleSwitchFunction with this name and
                    // regular and passes its Id to both flip swappers of every bank.
                    scrollControlGroup.AddFunction("Uf1FlipMidiCc", AssignerRegularity.REGTwelve, layerRegular, 0);

                    // Register function replacer with the MIDI CC set.
                    var midiCcSetName =
                        MidiCcInformation.GenerateTileSetName("UF1", layerRegular, bank, Uf1TileRegularity.Min());
                    // The set name depends only on layer and bank. Every strip of a bank, on both
                    // screens, is therefore registered with the same MIDI CC set.
                    var midiCcSet = Singleton<UfGui.MidiCcSetStore>.Instance.GetMidiCcSet(midiCcSetName);
                    // A missing set is logged, and continue moves to the next strip. The scroll
                    // group has already been built, so only its registration as a function
                    // replacer is skipped.
                    if (midiCcSet == null)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, $"Failed to find MidiCcSet for Uf1 '{midiCcSetName}'");
                        continue;
                    }
                    midiCcSet.RegisterFunctionReplacer(scrollControlGroup);
                }

                // Build all fader encoder control names.
                var encoderControlGroup = new FunctionGroup(fiveOrMoreBankControlGroup.Id.Name + ".Encoder",
                    Uf1TileRegularity, 1);
                // The Encoder screen for the same bank, built like the Fader screen with its own
                // ScrollSwap point. Its strip loop is also bounded by the Fader quantity.
                encoderControlGroup.AddBlankFunctionGroup("ScrollSwap");

                for (int encoderIndex = 1; encoderIndex <= MidiCcInformation.MidiCcControlTypeAndQuantitiesDict[MidiCcInformation.MidiCcControlType.Fader];
                    ++encoderIndex)
                {
                    var scrollControlGroup = new SoftKeyFunctionGroup(encoderControlGroup.Id.Name + ".Scroll",
                        AssignerRegularity.REGEighteen, encoderIndex);

                    // Small display.
                    scrollControlGroup.AddFunction("LCDTopModeTextMode", AssignerRegularity.REGNone, 0, 0);
                    scrollControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Switch] + encoderIndex);
                    scrollControlGroup.AddFunction("CurrentlySelectedMidiCcMasterStripScroller", AssignerRegularity.REGDaw, dawForLayer, 0);
                    scrollControlGroup.AddFunction(LedOnId);
                    scrollControlGroup.AddFunction("Uf1MidiCcMasterTrackNameAdapter", Uf1TileRegularity, 1, 0);

                    scrollControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Encoder] + encoderIndex);
                    scrollControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Encoder] + encoderIndex);
                    scrollControlGroup.AddFunction("LCDLowZoneModeVPotBar", AssignerRegularity.REGNone, 0, 0);
                    scrollControlGroup.AddFunction(NoFunctionId);

                    scrollControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Fader] + encoderIndex);
                    scrollControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.VPotSwitch] + encoderIndex);
                    scrollControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Fader] + encoderIndex);
                    scrollControlGroup.AddFunction("Uf1MidiCcMainLabelSquisher", AssignerRegularity.REGCall, 1, 0);

                    scrollControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Switch] + encoderIndex);
                    scrollControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.VPotSwitch] + encoderIndex);
                    scrollControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Fader] + encoderIndex);
                    scrollControlGroup.AddFunction(NoFunctionId);

                    scrollControlGroup.AddFunction("Uf1MidiCcSelColour", Uf1TileRegularity, 1, 0);
                    scrollControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Encoder] + encoderIndex);
                    scrollControlGroup.AddFunction(NoFunctionId);

                    scrollControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Encoder] + encoderIndex);
                    scrollControlGroup.AddFunction("Uf1FlipMidiCc", AssignerRegularity.REGTwelve, layerRegular, 0);

                    // Register function replacer with the MIDI CC set.
                    var midiCcSetName =
                        MidiCcInformation.GenerateTileSetName("UF1", layerRegular, bank, Uf1TileRegularity.Min());
                    var midiCcSet = Singleton<UfGui.MidiCcSetStore>.Instance.GetMidiCcSet(midiCcSetName);
                    if (midiCcSet == null)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, $"Failed to find MidiCcSet for Uf1 '{midiCcSetName}'");
                        // As with the Fader screen, continue is the last step of the strip loop
                        // anyway. A missing set only skips registration for this strip.
                        continue;
                    }
                    midiCcSet.RegisterFunctionReplacer(scrollControlGroup);
                }

            }
        }

        /// <summary>
        /// Seven entries placed by position opposite the seven main section controls. The inline
        /// comments mark the two controls left without a function.
        /// </summary>
        private void BuildMainSectionFunctionGroup(FunctionGroup parentGroup, int layerRegular)
        {
            var mainSectionFunctionGroup = new FunctionGroup(parentGroup.Id.Name + ".MainSection", Uf1TileRegularity, 1);
            parentGroup.AddFunctionGroup(mainSectionFunctionGroup);
            var dawForLayer = LayerToVirtualMidiPortMapper.GetDawForVirtualMidiPort(
                LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayerAndRegularity(layerRegular,
                    AssignerRegularity.REGTwelve).First());

            mainSectionFunctionGroup.AddFunction("MidiCc.TcScrub", AssignerRegularity.REGNone, 0, 0);
            mainSectionFunctionGroup.AddFunction("MidiCc.JogWheelOrNavMode", AssignerRegularity.REGNone, 0, 0);
            // The 5-8 switch and the program-change mode toggle are per layer.
            // BuildSelectionFunctions keys its FiveToEight swappers to
            // FunctionId("FiveToEightSwitch", REGTwelve, layer). It also creates the
            // Uf1MidiCcProgramChangeMode toggle under the same name and regular.
            mainSectionFunctionGroup.AddFunction("FiveToEightSwitch", AssignerRegularity.REGTwelve, layerRegular, 0);
            mainSectionFunctionGroup.AddFunction("Uf1MidiCcProgramChangeMode", AssignerRegularity.REGTwelve, layerRegular, 0);
            mainSectionFunctionGroup.AddFunction(NoFunctionId); // VpotModeSwitch.PH

            // The channel encoder drives MidiCcMasterStripScroller at this layer's DAW regular.
            // BuildSelectionFunctions creates one such scroller per REGDaw regular, together with
            // the swapper that fills this layer's ScrollSwap points.
            mainSectionFunctionGroup.AddFunction("MidiCcMasterStripScroller", AssignerRegularity.REGDaw, dawForLayer, 0);
            mainSectionFunctionGroup.AddFunction(NoFunctionId); // Channel.Encoder.Touch
        }

        /// <summary>
        /// Builds one layer of the large-screen tree. There are four layer-level display functions,
        /// then five bank groups. Each bank has Fader and Encoder screens, each screen is split
        /// into OneToFour and FiveToEight halves, and each half is split into StandardMode and
        /// ProgramChange groups. Nested groups are linked only by dotted name and blank points that
        /// BuildSelectionFunctions fills. The soft-key halves and StandardMode groups are
        /// registered with the bank's MIDI CC set, and the ProgramChange groups with its program
        /// change set.
        /// </summary>
        private void BuildLcdAreaFunctionGroup(FunctionGroup parentGroup, int layerRegular)
        {
            LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayerAndRegularity(layerRegular,
                AssignerRegularity.REGTwelve).First();

            // Four entries matching the four layer-level large-screen controls. They use REGNone,
            // so every layer lists the same function ids here.
            parentGroup.AddFunction("MidiCc.Timecode", AssignerRegularity.REGNone, 0, 0);
            parentGroup.AddFunction("MidZoneNormal", AssignerRegularity.REGNone, 0, 0);
            parentGroup.AddFunction("MidiCcModeSegmentString", AssignerRegularity.REGNone, 0, 0);
            parentGroup.AddFunction("LCDTopModeTextMode", AssignerRegularity.REGNone, 0, 0);

            // Build large display bank controls
            parentGroup.AddBlankFunctionGroup("BankSwapPoint");
            // One bank group per bank, each named "...Layer{n}.Bank{b}". The radio group built per
            // layer in BuildSelectionFunctions refers to these names and places the chosen one at
            // BankSwapPoint.
            for (int bank = 1; bank <= 5; ++bank)
            {
                // Bank >=5 tracks controls associated with large UF1 screen.
                var fiveOrMoreBankControlGroup = new FunctionGroup(parentGroup.Id.Name + ".Bank" + bank,
                    Uf1TileRegularity, 1);

                // The bank string "MidiCcBank{b}String" is the read-only "b/5" text built in
                // BuildHelperFunctions.
                fiveOrMoreBankControlGroup.AddFunction("MidiCcBank" + bank + "String", AssignerRegularity.REGNone, 0, 0);
                // Previous and next point at the neighbouring bank's radio function. For layer 2,
                // bank 3 they are "SelectUf1MidiCcKey.Layer2.Bank2" and "...Bank4". Bank 1 gets
                // NoFunctionId for previous and bank 5 for next, so no entry names a bank 0 or 6,
                // which BuildSelectionFunctions never creates.
                if (bank == 1)
                {
                    fiveOrMoreBankControlGroup.AddFunction(NoFunctionId);
                }
                else
                {
                    fiveOrMoreBankControlGroup.AddFunction("SelectUf1MidiCcKey.Layer" + layerRegular + ".Bank" + (bank - 1));
                }
                if (bank == 5)
                {
                    fiveOrMoreBankControlGroup.AddFunction(NoFunctionId);
                }
                else
                {
                    fiveOrMoreBankControlGroup.AddFunction("SelectUf1MidiCcKey.Layer" + layerRegular + ".Bank" + (bank + 1));
                }
                fiveOrMoreBankControlGroup.AddBlankFunctionGroup("FlipSwap");

                // Fader flip key controls.
                var flipControlGroup = new FunctionGroup(fiveOrMoreBankControlGroup.Id.Name + ".Fader",
                    Uf1TileRegularity, 1);
                // FiveToEight is filled with either the OneToFour or the FiveToEight group below.
                // The choice belongs to a swapper keyed to this layer's FiveToEightSwitch
                // function.
                flipControlGroup.AddBlankFunctionGroup("FiveToEight");

                // 1-4-screen keys.
                var oneToFourControlGroup = new SoftKeyFunctionGroup(flipControlGroup.Id.Name + ".OneToFour",
                    Uf1TileRegularity, 1);
                // ProgramChangeSwap is filled with either the StandardMode or the ProgramChange
                // group below, under this layer's Uf1MidiCcProgramChangeMode toggle.
                oneToFourControlGroup.AddBlankFunctionGroup("ProgramChangeSwap");

                var standardModeControlGroup = new SoftKeyFunctionGroup(oneToFourControlGroup.Id.Name + ".StandardMode",
                    Uf1TileRegularity, 1);
                var programChangeControlGroup = new SoftKeyFunctionGroup(oneToFourControlGroup.Id.Name + ".ProgramChange",
                    Uf1TileRegularity, 1);
                // On each pass for a REGCall regular, three entries go to StandardMode, three to
                // ProgramChange and eleven to the OneToFour group itself. StandardMode
                // placeholders use the Switch base index plus the regular.
                foreach (var reg in AssignerRegularity.REGCall.AllRegulars())
                {
                    // Build 1-4-screen lcd strip view control names.
                    standardModeControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Switch] + reg);
                    standardModeControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Switch] + reg);
                    standardModeControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Switch] + reg);

                    // Program change placeholders use the bare regular, with no control-type base
                    // added. For regular 2 all three entries are placeholder 2.
                    programChangeControlGroup.AddPlaceholderFunction(reg);
                    programChangeControlGroup.AddPlaceholderFunction(reg);
                    programChangeControlGroup.AddPlaceholderFunction(reg);

                    var midiCcSetName =
                        MidiCcInformation.GenerateTileSetName("UF1", layerRegular, bank, Uf1TileRegularity.Min());
                    // The set name depends only on layer and bank, so this loop fetches the same
                    // set on every pass. programChangeControlGroup is registered with it once per
                    // regular. A missing set is logged, and building carries on without
                    // registration.
                    var pc = Singleton<UfGui.ProgramChangeSetStore>.Instance.GetProgramChangeSet(midiCcSetName);
                    if (pc == null)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, $"Failed to find ProgramChangeSet for Uf1 '{midiCcSetName}'");
                    }
                    else
                    {
                        pc.RegisterFunctionReplacer(programChangeControlGroup);
                    }

                    oneToFourControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.VPotSwitch] + reg);
                    oneToFourControlGroup.AddFunction(NoFunctionId);
                    oneToFourControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Fader] + reg);
                    oneToFourControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Fader] + reg);
                    oneToFourControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.VPotSwitch] + reg);
                    oneToFourControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Fader] + reg);

                    oneToFourControlGroup.AddFunction("Uf1MidiCcLabelSquisher", AssignerRegularity.REGCall, reg, 0);
                    oneToFourControlGroup.AddFunction(NoFunctionId);

                    oneToFourControlGroup.AddFunction("LCDLowZoneModeVPotBar", AssignerRegularity.REGNone, 0, 0);
                    // Both foot-switch placeholders use fixed offsets 1 and 2 rather than the
                    // regular. Each column therefore adds the same two FootSwitch indices.
                    oneToFourControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.FootSwitch] + 1); // SelKeys.Legend
                    oneToFourControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.FootSwitch] + 2); // Zone2 encoder legend
                }

                // 5-8-screen keys.
                var fiveToEightControlGroup = new SoftKeyFunctionGroup(flipControlGroup.Id.Name + ".FiveToEight",
                    Uf1TileRegularity, 1);
                fiveToEightControlGroup.AddBlankFunctionGroup("ProgramChangeSwap");


                // The 5-8 half repeats the 1-4 layout with 4 added to each strip-based index. For
                // regular 1 the Switch placeholder is the Switch base plus 5, and the program
                // change placeholder is 5. The squisher keeps the unshifted regular, and the
                // foot-switch entries keep their fixed offsets.
                var standardModeControlGroup2 = new SoftKeyFunctionGroup(fiveToEightControlGroup.Id.Name + ".StandardMode",
                    Uf1TileRegularity, 1);
                var programChangeControlGroup2 = new SoftKeyFunctionGroup(fiveToEightControlGroup.Id.Name + ".ProgramChange",
                    Uf1TileRegularity, 1);
                foreach (var reg in AssignerRegularity.REGCall.AllRegulars())
                {
                    // Build 5-8-screen lcd strip view control names.
                    standardModeControlGroup2.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Switch] + reg + 4);
                    standardModeControlGroup2.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Switch] + reg + 4);
                    standardModeControlGroup2.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Switch] + reg + 4);

                    programChangeControlGroup2.AddPlaceholderFunction(reg + 4);
                    programChangeControlGroup2.AddPlaceholderFunction(reg + 4);
                    programChangeControlGroup2.AddPlaceholderFunction(reg + 4);

                    var midiCcSetName =
                        MidiCcInformation.GenerateTileSetName("UF1", layerRegular, bank, Uf1TileRegularity.Min());
                    var pc = Singleton<UfGui.ProgramChangeSetStore>.Instance.GetProgramChangeSet(midiCcSetName);
                    if (pc == null)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, $"Failed to find ProgramChangeSet for Uf1 '{midiCcSetName}'");
                    }
                    else
                    {
                        pc.RegisterFunctionReplacer(programChangeControlGroup2);
                    }

                    fiveToEightControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.VPotSwitch] + reg + 4);
                    fiveToEightControlGroup.AddFunction(NoFunctionId);
                    fiveToEightControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Fader] + reg + 4);
                    fiveToEightControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Fader] + reg + 4);
                    fiveToEightControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.VPotSwitch] + reg + 4);
                    fiveToEightControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Fader] + reg + 4);

                    fiveToEightControlGroup.AddFunction("Uf1MidiCcLabelSquisher", AssignerRegularity.REGCall, reg, 0);
                    fiveToEightControlGroup.AddFunction(NoFunctionId);
                    fiveToEightControlGroup.AddFunction("LCDLowZoneModeVPotBar", AssignerRegularity.REGNone, 0, 0);
                    fiveToEightControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.FootSwitch] + 1); // SelKeys.Legend
                    fiveToEightControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.FootSwitch] + 2); // Zone2 encoder legend
                }

                {
                    // Registered once per bank, after both halves are filled. The two soft-key
                    // halves and both StandardMode groups go to the MIDI CC set; the ProgramChange
                    // groups were registered with the program change set inside the loops. A
                    // missing set is logged, and the Encoder screen below is still built.
                    var midiCcSetName =
                        MidiCcInformation.GenerateTileSetName("UF1", layerRegular, bank, Uf1TileRegularity.Min());
                    var midiCcSet = Singleton<UfGui.MidiCcSetStore>.Instance.GetMidiCcSet(midiCcSetName);
                    if (midiCcSet == null)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, $"Failed to find MidiCcSet for Uf1 '{midiCcSetName}'");
                    }
                    else
                    {
                        midiCcSet.RegisterFunctionReplacer(oneToFourControlGroup);
                        midiCcSet.RegisterFunctionReplacer(fiveToEightControlGroup);
                        midiCcSet.RegisterFunctionReplacer(standardModeControlGroup);
                        midiCcSet.RegisterFunctionReplacer(standardModeControlGroup2);
                    }
                }

                {
                    // Encoder key screen.
                    var encoderControlGroup = new FunctionGroup(fiveOrMoreBankControlGroup.Id.Name + ".Encoder", Uf1TileRegularity, 1);
                    // The Encoder screen repeats the Fader screen's layout. Where the Fader screen
                    // uses Fader-type placeholders, this one uses Encoder-type ones. Its
                    // FiveToEight and ProgramChangeSwap points have their own swappers in
                    // BuildSelectionFunctions, named with ".Encoder".
                    encoderControlGroup.AddBlankFunctionGroup("FiveToEight");

                    // 1-4-screen keys.
                    var encoderOneToFourControlGroup = new SoftKeyFunctionGroup(encoderControlGroup.Id.Name + ".OneToFour",
                        Uf1TileRegularity, 1);
                    encoderOneToFourControlGroup.AddBlankFunctionGroup("ProgramChangeSwap");

                    var encoderStandardModeControlGroup = new SoftKeyFunctionGroup(encoderOneToFourControlGroup.Id.Name + ".StandardMode",
                        Uf1TileRegularity, 1);
                    var encoderProgramChangeControlGroup = new SoftKeyFunctionGroup(encoderOneToFourControlGroup.Id.Name + ".ProgramChange",
                        Uf1TileRegularity, 1);
                    foreach (var reg in AssignerRegularity.REGCall.AllRegulars())
                    {
                        // Build 1-4-screen lcd strip view control names.
                        encoderStandardModeControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Switch] + reg);
                        encoderStandardModeControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Switch] + reg);
                        encoderStandardModeControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Switch] + reg);

                        encoderProgramChangeControlGroup.AddPlaceholderFunction(reg);
                        encoderProgramChangeControlGroup.AddPlaceholderFunction(reg);
                        encoderProgramChangeControlGroup.AddPlaceholderFunction(reg);

                        var midiCcSetName =
                            MidiCcInformation.GenerateTileSetName("UF1", layerRegular, bank, Uf1TileRegularity.Min());
                        var pc = Singleton<UfGui.ProgramChangeSetStore>.Instance.GetProgramChangeSet(midiCcSetName);
                        if (pc == null)
                        {
                            s_trace.TraceEvent(TraceEventType.Error, $"Failed to find ProgramChangeSet for Uf1 '{midiCcSetName}'");
                        }
                        else
                        {
                            pc.RegisterFunctionReplacer(encoderProgramChangeControlGroup);
                        }

                        encoderOneToFourControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.VPotSwitch] + reg);
                        encoderOneToFourControlGroup.AddFunction(NoFunctionId);
                        // These Encoder-type placeholders take the slots where the Fader screen's
                        // OneToFour group has Fader-type ones. The other entries match one for
                        // one.
                        encoderOneToFourControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Encoder] + reg);
                        encoderOneToFourControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Encoder] + reg);
                        encoderOneToFourControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.VPotSwitch] + reg);
                        encoderOneToFourControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Encoder] + reg);

                        encoderOneToFourControlGroup.AddFunction("Uf1MidiCcLabelSquisher", AssignerRegularity.REGCall, reg, 0);
                        encoderOneToFourControlGroup.AddFunction(NoFunctionId);
                        encoderOneToFourControlGroup.AddFunction("LCDLowZoneModeVPotBar", AssignerRegularity.REGNone, 0, 0);
                        encoderOneToFourControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.FootSwitch] + 1); // SelKeys.Legend
                        encoderOneToFourControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.FootSwitch] + 2); // Zone2 encoder legend
                    }

                    // 5-8-screen keys.
                    var encoderFiveToEightControlGroup = new SoftKeyFunctionGroup(encoderControlGroup.Id.Name + ".FiveToEight",
                        Uf1TileRegularity, 1);
                    encoderFiveToEightControlGroup.AddBlankFunctionGroup("ProgramChangeSwap");

                    var encoderStandardModeControlGroup2 = new SoftKeyFunctionGroup(encoderFiveToEightControlGroup.Id.Name + ".StandardMode",
                        Uf1TileRegularity, 1);
                    var encoderProgramChangeControlGroup2 = new SoftKeyFunctionGroup(encoderFiveToEightControlGroup.Id.Name + ".ProgramChange",
                        Uf1TileRegularity, 1);
                    foreach (var reg in AssignerRegularity.REGCall.AllRegulars())
                    {
                        // Build 5-8-screen lcd strip view control names.
                        encoderStandardModeControlGroup2.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Switch] + reg + 4);
                        encoderStandardModeControlGroup2.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Switch] + reg + 4);
                        encoderStandardModeControlGroup2.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Switch] + reg + 4);

                        encoderProgramChangeControlGroup2.AddPlaceholderFunction(reg + 4);
                        encoderProgramChangeControlGroup2.AddPlaceholderFunction(reg + 4);
                        encoderProgramChangeControlGroup2.AddPlaceholderFunction(reg + 4);

                        var midiCcSetName =
                            MidiCcInformation.GenerateTileSetName("UF1", layerRegular, bank, Uf1TileRegularity.Min());
                        var pc = Singleton<UfGui.ProgramChangeSetStore>.Instance.GetProgramChangeSet(midiCcSetName);
                        if (pc == null)
                        {
                            s_trace.TraceEvent(TraceEventType.Error, $"Failed to find ProgramChangeSet for Uf1 '{midiCcSetName}'");
                        }
                        else
                        {
                            pc.RegisterFunctionReplacer(encoderProgramChangeControlGroup2);
                        }

                        encoderFiveToEightControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.VPotSwitch] + reg + 4);
                        encoderFiveToEightControlGroup.AddFunction(NoFunctionId);
                        encoderFiveToEightControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Encoder] + reg + 4);
                        encoderFiveToEightControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Encoder] + reg + 4);
                        encoderFiveToEightControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.VPotSwitch] + reg + 4);
                        encoderFiveToEightControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.Encoder] + reg + 4);

                        encoderFiveToEightControlGroup.AddFunction("Uf1MidiCcLabelSquisher", AssignerRegularity.REGCall, reg, 0);
                        encoderFiveToEightControlGroup.AddFunction(NoFunctionId);
                        encoderFiveToEightControlGroup.AddFunction("LCDLowZoneModeVPotBar", AssignerRegularity.REGNone, 0, 0);
                        encoderFiveToEightControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.FootSwitch] + 1); // SelKeys.Legend
                        encoderFiveToEightControlGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToTileIndexDict[MidiCcInformation.MidiCcControlType.FootSwitch] + 2); // Zone2 encoder legend
                    }

                    // The same layer-and-bank name as the Fader screen's lookup, so both screens
                    // of a bank register with one MIDI CC set.
                    var encoderMidiCcSetName =
                        MidiCcInformation.GenerateTileSetName("UF1", layerRegular, bank, Uf1TileRegularity.Min());
                    var encoderMidiCcSet = Singleton<UfGui.MidiCcSetStore>.Instance.GetMidiCcSet(encoderMidiCcSetName);
                    if (encoderMidiCcSet == null)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, $"Failed to find MidiCcSet for Uf1 '{encoderMidiCcSetName}'");
                        // continue moves to the next bank. Because this block is the last
                        // statement of the bank loop, the effect is only that the four encoder
                        // groups stay unregistered.
                        continue;
                    }
                    encoderMidiCcSet.RegisterFunctionReplacer(encoderOneToFourControlGroup);
                    encoderMidiCcSet.RegisterFunctionReplacer(encoderFiveToEightControlGroup);
                    encoderMidiCcSet.RegisterFunctionReplacer(encoderStandardModeControlGroup);
                    encoderMidiCcSet.RegisterFunctionReplacer(encoderStandardModeControlGroup2);
                }
            }
        }
       

        #endregion

        #region Abstraction Function Group Building
        /// <summary>
        /// Creates the functions that other groups list by name: the label squishers, the track
        /// name forwarder, the mode and bank strings, and the select-key colour.
        /// </summary>
        protected override void BuildHelperFunctions()
        {
            // Shared by every squisher and by GetBestLegend, so all truncated legends use the same
            // width. The main squisher is at REGCall regular 1, the regular the fader strip scroll
            // groups use for it. The loop adds one "Uf1MidiCcLabelSquisher" per REGCall regular
            // for the large-screen columns.
            const int legendMaxLength = 8;

            // Build default UF1 midicc legend trucation functions.
            new MidiCcLabelSquisher("Uf1MidiCcMainLabelSquisher", AssignerRegularity.REGCall, 1, 0, legendMaxLength);

            // Build a helper function that truncates the midicc legend strings to fit the display.
            foreach (var reg in AssignerRegularity.REGCall.AllRegulars())
            {
                new MidiCcLabelSquisher("Uf1MidiCcLabelSquisher", AssignerRegularity.REGCall, reg, 0, legendMaxLength);
            }

            // Forward the best fitting main track name legend to the master track name display.
            var nameLegendFunction = new EventAssignerControl("MidiCcMainTrackNameStringAdapter",
                Uf1TileRegularity, 1, 0);
            // This is the Uf1MidiCcMasterTrackNameAdapter entry that each fader strip scroll group
            // lists. It gets its text only from the handler below.
            var masterTrackFaderStringFunction = new ReadonlyStringAssignerFunction("Uf1MidiCcMasterTrackNameAdapter",
                Uf1TileRegularity, 1, 0);
            // Each PrepareChanged event of the track name control is turned into a
            // TextValueEventArgs holding GetBestLegend's pick within legendMaxLength, and sent to
            // the displays of the read-only function. The lambda captures
            // masterTrackFaderStringFunction, which stays reachable as long as the handler stays
            // subscribed.
            nameLegendFunction.PrepareChanged +=
                (_, e) => masterTrackFaderStringFunction.SendToDisplays(new TextValueEventArgs(MidiCcLabelSquisher.GetBestLegend(e,
                    legendMaxLength)));

            // Build large display mode string.
            new ReadonlyStringAssignerFunction("MidiCcModeSegmentString", AssignerRegularity.REGNone, 0, 0,
                "CC");

            // Build bank string functions.
            for (int bank = 1; bank <= 5; ++bank)
            {
                // For bank 3 this yields "3/5". bank + "/" is string concatenation, so 5 is then
                // appended as text. The denominator is a fixed 5 and has to follow the bank loops
                // if the bank count changes.
                new ReadonlyStringAssignerFunction("MidiCcBank" + bank + "String", AssignerRegularity.REGNone, 0, 0,
                    bank + "/" + 5);
            }

            // A read-only real source fixed at DA_CYAN with three zero values, at
            // Uf1TileRegularity regular 1. The RealToLed below reads it through its Id.
            var midiCcSelKeyColourFunction = new ReadonlyRealAssignerFunction("DefaultMidiCcSelKeyColourFunction",
                 Uf1TileRegularity, 1, 0, DisplayAs.DA_CYAN, 0d, 0d, 0d);

            // Creates the "Uf1MidiCcSelColour" function listed in every scroll group. Its map has
            // one entry, at 0, giving LedValueEventArgs.On, and the fallback is also On.
            new RealToLed(midiCcSelKeyColourFunction.Id, "Uf1MidiCcSelColour",
                new[] { "MSCl", "MidiCc Select Colour" },
                new SortedDictionary<double, LedValueEventArgs>
                    { { 0d, LedValueEventArgs.On } },
                    LedValueEventArgs.On);
        }
        #endregion

        #region Selection Function Builder


        /// <summary>
        /// Builds every swapper and toggle, tying together the groups built earlier purely by name.
        /// Two swappers pick the layer group of each tree. Per layer, a radio group and a swapper
        /// pick the bank. Per layer and bank, swappers handle the 5-8 half, the flip screen and the
        /// program-change mode. Per DAW, a swapper picks the strip scroll group. The name strings
        /// here match the ones built in BuildFunctionGroups, since the group objects are never
        /// passed between methods.
        /// </summary>
        protected override void BuildSelectionFunctions()
        {
            // Control screen swap design.
            const string swapAssignerName = "MidiCcLayerSelected";
            const string ledDrivenSwapName = "Uf1Tile.MidiCc.Functions";
            const string referencePointName = "LayerSwapPoint";
            // One specifier at Uf1TileRegularity regular 1, reused by the swappers and the radio
            // group below. That is the regularity and regular the tile's non-scroll function
            // groups were built with.
            FunctionGroupSpecifier[] parentGroupSpecifier =
            {
                new FunctionGroupSpecifier(Uf1TileRegularity, 1, 0)
            };
            // Three select functions map to Layer1 through Layer3. Only these three layer groups
            // can be placed at LayerSwapPoint by this swapper, whatever number of REGTwelve
            // regulars BuildFunctionGroups builds.
            LedDrivenGroupSwapper.FunctionDetails[] afterFunctionGroups =
            {
                new LedDrivenGroupSwapper.FunctionDetails(new FunctionId("Uf1SelectLayer1", AssignerRegularity.REGNone, 0, 0), "Uf1Tile.MidiCc.Functions.Layer1"),
                new LedDrivenGroupSwapper.FunctionDetails(new FunctionId("Uf1SelectLayer2", AssignerRegularity.REGNone, 0, 0), "Uf1Tile.MidiCc.Functions.Layer2"),
                new LedDrivenGroupSwapper.FunctionDetails(new FunctionId("Uf1SelectLayer3", AssignerRegularity.REGNone, 0, 0), "Uf1Tile.MidiCc.Functions.Layer3"),
            };
            new LedDrivenGroupSwapper(swapAssignerName, ledDrivenSwapName, referencePointName, parentGroupSpecifier, afterFunctionGroups);


            // Control screen swap design.
            const string controlSwapAssignerName = "MidiCcLcdSectionLayerSelected";
            // The large-screen tree's layer swapper reuses the same three select function ids.
            // Both layer swappers are therefore keyed to the same functions.
            const string controlledSwapName = "Uf1Tile.MidiCc.LargeScreen.Functions";
            const string controlledSwapPoint = "LayerSwapPoint";
            FunctionGroupSpecifier[] controlParentGroups =
            {
                new FunctionGroupSpecifier(Uf1TileRegularity, 1, 0)
            };
            LedDrivenGroupSwapper.FunctionDetails[] controlAfterFunctionGroups =
            {
                new LedDrivenGroupSwapper.FunctionDetails(new FunctionId("Uf1SelectLayer1", AssignerRegularity.REGNone, 0, 0), "Uf1Tile.MidiCc.LargeScreen.Functions.Layer1"),
                new LedDrivenGroupSwapper.FunctionDetails(new FunctionId("Uf1SelectLayer2", AssignerRegularity.REGNone, 0, 0), "Uf1Tile.MidiCc.LargeScreen.Functions.Layer2"),
                new LedDrivenGroupSwapper.FunctionDetails(new FunctionId("Uf1SelectLayer3", AssignerRegularity.REGNone, 0, 0), "Uf1Tile.MidiCc.LargeScreen.Functions.Layer3"),
            };
            new LedDrivenGroupSwapper(controlSwapAssignerName, controlledSwapName, controlledSwapPoint,
                controlParentGroups, controlAfterFunctionGroups);

            // Design a radio group swapper that selects a MIDI CC MIDI controller set.
            var screenBankFunctionDetails = new List<RadioGroupSelectionFunctions.FunctionDetails>();
            // Two lists, refilled for each layer, that collect the five bank entries for the radio
            // group and the fader strip swapper.
            var regularSwitchMidiCcSet = new List<LedDrivenGroupSwapper.FunctionDetails>();

            foreach (int layerRegular in AssignerRegularity.REGTwelve.AllRegulars())
            {
                for (int bank = 1; bank <= 5; ++bank)
                {
                    // The radio entry for a bank selects the large-screen group
                    // "...LargeScreen.Functions.Layer{n}.Bank{b}". These are the names the
                    // previous-bank and next-bank functions in BuildLcdAreaFunctionGroup point at.
                    screenBankFunctionDetails.Add(new RadioGroupSelectionFunctions.FunctionDetails("SelectUf1MidiCcKey.Layer" + layerRegular + ".Bank" + bank, new[] { "Uf1S" }, "Uf1Tile.MidiCc.LargeScreen.Functions.Layer" + layerRegular + ".Bank" + bank));
                    // The same select name, at Uf1TileRegularity regular 1, keys the fader strip
                    // bank group "...Layer{n}.FaderStrip.Bank{b}". One bank key therefore appears
                    // in both the radio group and the fader strip swapper.
                    regularSwitchMidiCcSet.Add(new LedDrivenGroupSwapper.FunctionDetails(new FunctionId("SelectUf1MidiCcKey.Layer" + layerRegular + ".Bank" + bank, Uf1TileRegularity, 1, 0), "Uf1Tile.MidiCc.Functions.Layer" + layerRegular + ".FaderStrip.Bank" + bank));
                }

                // The radio group fills BankSwapPoint of this layer's large-screen group, and the
                // swapper fills BankSwapPoint of this layer's fader strip group.
                new RadioGroupSelectionFunctions(Uf1TileRegularity, 1, 0, "Uf1Tile.MidiCc.LargeScreen.Functions.Layer" + layerRegular, "BankSwapPoint", parentGroupSpecifier, screenBankFunctionDetails.ToArray());
                new LedDrivenGroupSwapper("Uf1MidiCcFaderStripBankSwap.Layer" + layerRegular, "Uf1Tile.MidiCc.Functions.Layer" + layerRegular + ".FaderStrip", "BankSwapPoint", parentGroupSpecifier, regularSwitchMidiCcSet.ToArray());

                // Clearing after each layer keeps every radio group and swapper to its own five
                // entries. Without it, layer 2 would receive ten entries, five of them naming
                // layer 1 groups.
                screenBankFunctionDetails.Clear();
                regularSwitchMidiCcSet.Clear();
            }

            // Build flip screens. When the layer changes, update the flip screen that is active for the current layer.
            foreach (var layerRegular in AssignerRegularity.REGTwelve.AllRegulars())
            {
                // One flip toggle per layer, with the same name and regular as the last entry of
                // each of this layer's scroll groups. Its Id keys both flip swappers of every
                // bank.
                var flipControl = new ToggleSwitchFunction("Uf1FlipMidiCc", AssignerRegularity.REGTwelve, layerRegular, 0);
                for (int bank = 1; bank <= 5; ++bank)
                {
                    // The small screen flip set.
                    var flipKeyScreen = new LedDrivenGroupSwapper.FunctionDetails[]
                    {
                        new LedDrivenGroupSwapper.FunctionDetails(null, "Uf1Tile.MidiCc.LargeScreen.Functions.Layer" + layerRegular + ".Bank" + bank + ".Fader.OneToFour"),
                        new LedDrivenGroupSwapper.FunctionDetails(new FunctionId("FiveToEightSwitch", AssignerRegularity.REGTwelve, layerRegular, 0), "Uf1Tile.MidiCc.LargeScreen.Functions.Layer" + layerRegular + ".Bank" + bank + ".Fader.FiveToEight")
                    };
                    // Fills the FiveToEight point of the large-screen Fader screen. The first
                    // entry has no function id; the second is keyed to this layer's
                    // FiveToEightSwitch, which the main section binds to the 5-8 switch control.
                    new LedDrivenGroupSwapper("FiveToEightMidiCc.Layer" + layerRegular + ".Bank" + bank + ".Fader", new[] { "Uf1Tile.MidiCc.LargeScreen.Functions.Layer" + layerRegular + ".Bank" + bank + ".Fader" },
                        new[] { "FiveToEight" }, parentGroupSpecifier, flipKeyScreen);

                    var encoderScreen = new LedDrivenGroupSwapper.FunctionDetails[]
                    {
                        new LedDrivenGroupSwapper.FunctionDetails(null, "Uf1Tile.MidiCc.LargeScreen.Functions.Layer" + layerRegular + ".Bank" + bank + ".Encoder.OneToFour"),
                        new LedDrivenGroupSwapper.FunctionDetails(new FunctionId("FiveToEightSwitch", AssignerRegularity.REGTwelve, layerRegular, 0), "Uf1Tile.MidiCc.LargeScreen.Functions.Layer" + layerRegular + ".Bank" + bank + ".Encoder.FiveToEight")
                    };
                    // The same choice for the large-screen Encoder screen, with its own swapper
                    // name ending ".Encoder".
                    new LedDrivenGroupSwapper("FiveToEightMidiCc.Layer" + layerRegular + ".Bank" + bank + ".Encoder", new[] { "Uf1Tile.MidiCc.LargeScreen.Functions.Layer" + layerRegular + ".Bank" + bank + ".Encoder" },
                        new[] { "FiveToEight" }, parentGroupSpecifier, encoderScreen);

                    // The main Uf1 screen flip set.
                    var mainFaderScreen = new LedDrivenGroupSwapper.FunctionDetails[]
                    {
                        new LedDrivenGroupSwapper.FunctionDetails(null, "Uf1Tile.MidiCc.LargeScreen.Functions.Layer" + layerRegular + ".Bank" + bank + ".Encoder"),
                        new LedDrivenGroupSwapper.FunctionDetails(flipControl.Id, "Uf1Tile.MidiCc.LargeScreen.Functions.Layer" + layerRegular + ".Bank" + bank + ".Fader")
                    };
                    // Fills FlipSwap of the large-screen bank group. The flip toggle is paired
                    // with the Fader screen there.
                    new LedDrivenGroupSwapper("Uf1FlipMidiCc.FaderStrip.Layer" + layerRegular + ".Bank" + bank, new[] { "Uf1Tile.MidiCc.LargeScreen.Functions.Layer" + layerRegular + ".Bank" + bank },
                         new[] { "FlipSwap" }, parentGroupSpecifier, mainFaderScreen);

                    // On the fader strip the flip toggle is paired with the Encoder screen, and
                    // the entry with no function id is paired with the Fader screen. This is the
                    // opposite of the large-screen pairing above.
                    var mainEncoderScreen = new LedDrivenGroupSwapper.FunctionDetails[]
                    {
                        new LedDrivenGroupSwapper.FunctionDetails(null, "Uf1Tile.MidiCc.Functions.Layer" + layerRegular + ".FaderStrip.Bank" + bank + ".Fader"),
                        new LedDrivenGroupSwapper.FunctionDetails(flipControl.Id, "Uf1Tile.MidiCc.Functions.Layer" + layerRegular + ".FaderStrip.Bank" + bank + ".Encoder")
                    };
                    new LedDrivenGroupSwapper("Uf1FlipMidiCc.FaderStrip.Layer" + layerRegular + ".FaderStrip.Bank" + bank, new[] { "Uf1Tile.MidiCc.Functions.Layer" + layerRegular + ".FaderStrip.Bank" + bank },
                         new[] { "FlipSwap" }, parentGroupSpecifier, mainEncoderScreen);
                }
            }

            // For each midiCc track master strip scroller assigner, make the master track scrollers switchable
            // between the fader and encoder strip scroller screens of every bank.
            foreach (var reg in AssignerRegularity.REGDaw.AllRegulars())
            {
                // One scroller per REGDaw regular. Its range is the Fader quantity, the same bound
                // the fader strip builder uses for its strips, and it is built with REGEighteen,
                // the regularity of the per-strip scroll groups.
                int numTouchstripFunctions =
                    MidiCcInformation.MidiCcControlTypeAndQuantitiesDict[MidiCcInformation.MidiCcControlType.Fader];
                var scroller = new Uf1MasterStripScrollerFunction("MidiCcMasterStripScroller", reg,
                    new[] {"UScr", "Uf1 MidiCc Scroller"},
                    1, numTouchstripFunctions, numTouchstripFunctions, AssignerRegularity.REGEighteen);

                // Three parallel lists in which entry i of each describes the same screen: its
                // group id, its ".Scroll" group name and its swap point. They must grow in step.
                var functionGroupIds = new List<FunctionGroupId>();
                var functionGroupIdBelongsTo = new List<string>();
                var swapMethod = new List<string>();

                // Determine the layer this assigner belongs to.
                var layer =
                    LayerToVirtualMidiPortMapper.GetLayerForVirtualMidiPort(LayerToVirtualMidiPortMapper
                        .GetFirstVirtualMidiPortForDaw(reg));

                // layer comes from the reverse mapping of the one the function builders use, from
                // the DAW's first virtual MIDI port back to a layer. For each bank the Fader
                // screen is added before the Encoder screen, so bank 2 of layer 1 fills zero-based
                // entries 2 and 3 with "...Layer1.FaderStrip.Bank2.Fader" and "...Bank2.Encoder".
                for (int bank = 1; bank <= 5; ++bank)
                {
                    // Fader screen scroll groups.
                    functionGroupIds.Add(new FunctionGroupId("Uf1Tile.MidiCc.Functions.Layer" +
                                                         layer + ".FaderStrip.Bank" + (bank) + ".Fader",Uf1TileRegularity, 1, 0));
                    functionGroupIdBelongsTo.Add("Uf1Tile.MidiCc.Functions.Layer" +
                                                 layer + ".FaderStrip.Bank" + (bank) + ".Fader.Scroll");
                    swapMethod.Add("ScrollSwap");

                    // Encoder screen scroll groups.
                    functionGroupIds.Add(new FunctionGroupId("Uf1Tile.MidiCc.Functions.Layer" +
                                                         layer + ".FaderStrip.Bank" + (bank) + ".Encoder",Uf1TileRegularity, 1, 0));
                    functionGroupIdBelongsTo.Add("Uf1Tile.MidiCc.Functions.Layer" +
                                                 layer + ".FaderStrip.Bank" + (bank) + ".Encoder.Scroll");
                    swapMethod.Add("ScrollSwap");
                }

                // Keyed to the scroller's id and given all ten screens of this DAW's layer. Every
                // entry uses the ScrollSwap point.
                new RegularityRegularGroupSwapper(scroller.Id, functionGroupIds,
                    swapMethod, functionGroupIdBelongsTo);
            }

            // Program Change screen mode swapper.
            foreach (var layerRegular in AssignerRegularity.REGTwelve.AllRegulars())
            {
                // One program-change mode toggle per layer, with the same name and regular as the
                // main section entry placed opposite the first V-pot mode switch. For each bank,
                // four swappers put either the StandardMode or the ProgramChange group at the
                // ProgramChangeSwap point of the 1-4 and 5-8 halves of the Fader and Encoder
                // screens. The entry with no function id selects StandardMode.
                var progChangeModeControl = new ToggleSwitchFunction("Uf1MidiCcProgramChangeMode", AssignerRegularity.REGTwelve, layerRegular, 0);

                for (int bank = 1; bank <= 5; ++bank)
                {
                   // The One-to-Four flip set.
                    var oneToFourFlipKeyScreen = new LedDrivenGroupSwapper.FunctionDetails[]
                    {
                        new LedDrivenGroupSwapper.FunctionDetails(null, "Uf1Tile.MidiCc.LargeScreen.Functions.Layer" + layerRegular + ".Bank" + bank + ".Fader.OneToFour.StandardMode"),
                        new LedDrivenGroupSwapper.FunctionDetails(progChangeModeControl.Id, "Uf1Tile.MidiCc.LargeScreen.Functions.Layer" + layerRegular + ".Bank" + bank + ".Fader.OneToFour.ProgramChange")
                    };
                    new LedDrivenGroupSwapper("FiveToEightMidiCc.Layer" + layerRegular + ".Bank" + bank + ".Fader.OneToFour.ProgramChange", new[] { "Uf1Tile.MidiCc.LargeScreen.Functions.Layer" + layerRegular + ".Bank" + bank + ".Fader.OneToFour" },
                        new[] { "ProgramChangeSwap" }, parentGroupSpecifier, oneToFourFlipKeyScreen);

                    // The 5-8 swapper
                    var fiveToEightFlipKeyScreen = new LedDrivenGroupSwapper.FunctionDetails[]
                    {
                        new LedDrivenGroupSwapper.FunctionDetails(null, "Uf1Tile.MidiCc.LargeScreen.Functions.Layer" + layerRegular + ".Bank" + bank + ".Fader.FiveToEight.StandardMode"),
                        new LedDrivenGroupSwapper.FunctionDetails(progChangeModeControl.Id, "Uf1Tile.MidiCc.LargeScreen.Functions.Layer" + layerRegular + ".Bank" + bank + ".Fader.FiveToEight.ProgramChange")
                    };
                    new LedDrivenGroupSwapper("FiveToEightMidiCc.Layer" + layerRegular + ".Bank" + bank + ".Fader.FiveToEight.ProgramChange", new[] { "Uf1Tile.MidiCc.LargeScreen.Functions.Layer" + layerRegular + ".Bank" + bank + ".Fader.FiveToEight" },
                        new[] { "ProgramChangeSwap" }, parentGroupSpecifier, fiveToEightFlipKeyScreen);

                    // The One-to-Four flip set for encoder buttons.
                    var oneToFourEncoderFlipKeyScreen = new LedDrivenGroupSwapper.FunctionDetails[]
                    {
                        new LedDrivenGroupSwapper.FunctionDetails(null, "Uf1Tile.MidiCc.LargeScreen.Functions.Layer" + layerRegular + ".Bank" + bank + ".Encoder.OneToFour.StandardMode"),
                        new LedDrivenGroupSwapper.FunctionDetails(progChangeModeControl.Id, "Uf1Tile.MidiCc.LargeScreen.Functions.Layer" + layerRegular + ".Bank" + bank + ".Encoder.OneToFour.ProgramChange")
                    };
                    // The Encoder-screen pair mirrors the Fader-screen pair above. Only ".Fader"
                    // changes to ".Encoder" in the swapper names and group names.
                    new LedDrivenGroupSwapper("FiveToEightMidiCc.Layer" + layerRegular + ".Bank" + bank + ".Encoder.OneToFour.ProgramChange", new[] { "Uf1Tile.MidiCc.LargeScreen.Functions.Layer" + layerRegular + ".Bank" + bank + ".Encoder.OneToFour" },
                        new[] { "ProgramChangeSwap" }, parentGroupSpecifier, oneToFourEncoderFlipKeyScreen);

                    // The 5-8 swapper for encoder buttons.
                    var fiveToEightEncoderFlipKeyScreen = new LedDrivenGroupSwapper.FunctionDetails[]
                    {
                        new LedDrivenGroupSwapper.FunctionDetails(null, "Uf1Tile.MidiCc.LargeScreen.Functions.Layer" + layerRegular + ".Bank" + bank + ".Encoder.FiveToEight.StandardMode"),
                        new LedDrivenGroupSwapper.FunctionDetails(progChangeModeControl.Id, "Uf1Tile.MidiCc.LargeScreen.Functions.Layer" + layerRegular + ".Bank" + bank + ".Encoder.FiveToEight.ProgramChange")
                    };
                    new LedDrivenGroupSwapper("FiveToEightMidiCc.Layer" + layerRegular + ".Bank" + bank + ".Encoder.FiveToEight.ProgramChange", new[] { "Uf1Tile.MidiCc.LargeScreen.Functions.Layer" + layerRegular + ".Bank" + bank + ".Encoder.FiveToEight" },
                        new[] { "ProgramChangeSwap" }, parentGroupSpecifier, fiveToEightEncoderFlipKeyScreen);
                }
            }
        }
        #endregion
    }
}
