/*
 * Builds two parallel trees for one UF GUI page. The first is a tree of control groups whose
 * controls are addressed by "DataRoot.<page>..." paths. The second is a tree of function groups
 * naming the assigner functions behind those controls. BuildControlGroups and BuildFunctionGroups
 * walk layers, tiles, soft keys, view keys, secondary transport keys, foot switches and MIDI CC
 * tiles in matching order, and at most levels the function entries line up one for one with the
 * controls, with GroupBuilder.NoFunctionId or placeholder functions filling slots that have no
 * real function. BuildFunctionGroups attaches only the first layer, the first soft key bank and
 * the first MIDI CC bank at named swap points, while the other groups come from
 * UfGuiFunctionGroupStore's CreateAndStore methods. BuildSelectionFunctions then builds the
 * per-layer selection functions, the page selection function, a controls monitor and a
 * UfGuiGroupSwapper that receives the store and swap point names.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.LogitonixAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.ControlRoomCore.AssignerConfig.UfGui
{
    /// <summary>
    /// Holds no instance state; its only field is the class-wide trace source that some error
    /// messages go through instead of the methods' trace argument.
    /// </summary>
    static class UfGuiConfigHelper
    {
        /// <summary>
        /// Adds page-wide controls directly to parentControlGroup, then nested groups: plug-in
        /// mixer global settings, one header group per layer, a single layer config group holding
        /// the per-tile key configuration, and a MIDI CC group with per-tile controls. Every group
        /// id here is created with LayerRegular; layerRegularity and tileRegularity only decide how
        /// many layer and tile groups are made and which data index each addresses. The three key
        /// counts set per-tile group counts, and a count of zero or less skips that loop. trace
        /// receives Verbose messages for each key group.
        /// </summary>
        public static void BuildControlGroups(
            ControlGroup parentControlGroup,
            AssignerRegularity layerRegularity,
            AssignerRegularity tileRegularity,
            string ufPageName,
            int numSoftKeys,
            int numViewKeys,
            int numSecondaryTransportKeys,
            SeverityTraceSource trace
            )
        {
            // The 23 page-level controls go in a fixed order: page selection, app tab, shortcuts,
            // eight SaveLoad entries plus Clear, the same nine for MidiCcSaveLoad, user bank
            // options and page options. BuildFunctionGroups adds its page-level functions in a
            // sequence that matches this one slot for slot, so keep both sequences in mind when
            // inserting or moving a control here.
            parentControlGroup.AddControl("DataRoot." + ufPageName + ".PageSelection");
            parentControlGroup.AddControl("DataRoot." + ufPageName + ".OpenAppOnTab");
            parentControlGroup.AddControl("DataRoot." + ufPageName + ".PredefinedShortcuts");
            parentControlGroup.AddControl("DataRoot." + ufPageName + ".SaveLoad.CurrentProfile");
            parentControlGroup.AddControl("DataRoot." + ufPageName + ".SaveLoad.ProfileNameAndStatus");
            parentControlGroup.AddControl("DataRoot." + ufPageName + ".SaveLoad.ErrorFeedback");
            parentControlGroup.AddControl("DataRoot." + ufPageName + ".SaveLoad.SaveAsPath");
            parentControlGroup.AddControl("DataRoot." + ufPageName + ".SaveLoad.LoadNewPath");
            parentControlGroup.AddControl("DataRoot." + ufPageName + ".SaveLoad.NeedToSave");
            parentControlGroup.AddControl("DataRoot." + ufPageName + ".SaveLoad.DefaultFileDialogPath");
            parentControlGroup.AddControl("DataRoot." + ufPageName + ".SaveLoad.Save");
            // SaveLoad.Clear sits in the slot where BuildFunctionGroups adds
            // GroupBuilder.NoFunctionId right after its prefixed Save function.
            parentControlGroup.AddControl("DataRoot." + ufPageName + ".SaveLoad.Clear");
            parentControlGroup.AddControl("DataRoot." + ufPageName + ".MidiCcSaveLoad.CurrentProfile");
            parentControlGroup.AddControl("DataRoot." + ufPageName + ".MidiCcSaveLoad.ProfileNameAndStatus");
            parentControlGroup.AddControl("DataRoot." + ufPageName + ".MidiCcSaveLoad.ErrorFeedback");
            parentControlGroup.AddControl("DataRoot." + ufPageName + ".MidiCcSaveLoad.SaveAsPath");
            parentControlGroup.AddControl("DataRoot." + ufPageName + ".MidiCcSaveLoad.LoadNewPath");
            parentControlGroup.AddControl("DataRoot." + ufPageName + ".MidiCcSaveLoad.NeedToSave");
            parentControlGroup.AddControl("DataRoot." + ufPageName + ".MidiCcSaveLoad.DefaultFileDialogPath");
            parentControlGroup.AddControl("DataRoot." + ufPageName + ".MidiCcSaveLoad.Save");
            parentControlGroup.AddControl("DataRoot." + ufPageName + ".MidiCcSaveLoad.Clear");
            parentControlGroup.AddControl("DataRoot." + ufPageName + ".UserBanks.Options");
            parentControlGroup.AddControl("DataRoot." + ufPageName + ".ShowPageOptions");

            // The global settings group is added to the parent after the branches below, even when
            // tileRegularity matches neither case and the group holds no controls.
            var pluginMixerGlobalSettingsControlGroup
                = new ControlGroup(
                    new ControlGroupId(
                        ufPageName + " Plug-in Mixer Global Settings Group",
                        AssignerRegularity.LayerRegular)
                    );
            // TileRegular pages get four plug-in mixer settings; MultiTileMidiCcPages pages get
            // two Uf1-specific settings instead.
            if(tileRegularity == AssignerRegularity.TileRegular)
            {
                pluginMixerGlobalSettingsControlGroup.AddControl("DataRoot." + ufPageName + ".PluginMixerGlobalSettings.SelectedParameterFollowsPlugin");
                pluginMixerGlobalSettingsControlGroup.AddControl("DataRoot." + ufPageName + ".PluginMixerGlobalSettings.FaderBankingFollowsPlugin");
                pluginMixerGlobalSettingsControlGroup.AddControl("DataRoot." + ufPageName + ".PluginMixerGlobalSettings.FaderTouchSelectsTrack");
                pluginMixerGlobalSettingsControlGroup.AddControl("DataRoot." + ufPageName + ".PluginMixerGlobalSettings.AutoScrollPluginMixer");
            }
            else if(tileRegularity == AssignerRegularity.MultiTileMidiCcPages)
            {
                pluginMixerGlobalSettingsControlGroup.AddControl("DataRoot." + ufPageName + ".PluginMixerGlobalSettings.Uf1FollowsSelectedPluginMixerChannel");
                pluginMixerGlobalSettingsControlGroup.AddControl("DataRoot." + ufPageName + ".PluginMixerGlobalSettings.Uf1AutoPageToPluginMixerParameter");
            }
            else
            {
                // Reported through the class-wide s_trace rather than the trace argument, so it is
                // emitted under s_trace's Information level no matter how trace is set up.
                s_trace.TraceEvent(TraceEventType.Error, "Invalid tile regularity for global settings control group.");
            }
            parentControlGroup.AddControlGroup(pluginMixerGlobalSettingsControlGroup);

            // One header group per value yielded by AssignerRegularityHelper.AllRegulars;
            // layerIndex is the regular number used in group names, while ToIndex converts it for
            // the LayerHeaders[...] paths.
            foreach(var layerIndex in AssignerRegularityHelper.AllRegulars(layerRegularity))
            {
                var layerHeaderConfigControlGroup
                    = new ControlGroup(
                        new ControlGroupId(
                            string.Format("{0} Layer {1} Header Config Control Group", ufPageName, layerIndex),
                            AssignerRegularity.LayerRegular)
                        );

                // Paths use the converted dataIndex but the group name keeps layerIndex, so the
                // name and the paths of one layer can show different numbers.
                var dataIndex = AssignerRegularityHelper.ToIndex(layerRegularity, layerIndex);
                layerHeaderConfigControlGroup.AddControl("DataRoot." + ufPageName + ".LayerHeaders[" + dataIndex + "].LayerName");
                layerHeaderConfigControlGroup.AddControl("DataRoot." + ufPageName + ".LayerHeaders[" + dataIndex + "].DawSetupInfo");
                layerHeaderConfigControlGroup.AddControl("DataRoot." + ufPageName + ".LayerHeaders[" + dataIndex + "].LayeringTargetSelection");
                layerHeaderConfigControlGroup.AddControl("DataRoot." + ufPageName + ".LayerHeaders[" + dataIndex + "].LayerOptionSelection");
                layerHeaderConfigControlGroup.AddControl("DataRoot." + ufPageName + ".LayerHeaders[" + dataIndex + "].IsSelected");
                layerHeaderConfigControlGroup.AddControl("DataRoot." + ufPageName + ".LayerHeaders[" + dataIndex + "].IsTransportMaster");

                // Revert is placed in its own group nested in the header group; its position
                // matches the blank function group that BuildFunctionGroups puts at
                // layerHeaderLayerOptionSwapPoint in each layer header function group.
                var revertConfigControlGroup
                    = new ControlGroup(
                        new ControlGroupId(
                            string.Format("{0} Layer {1} LayerOption Header Config Control Group", ufPageName, layerIndex),
                            AssignerRegularity.LayerRegular)
                        );
                revertConfigControlGroup.AddControl("DataRoot." + ufPageName + ".LayerHeaders[" + dataIndex + "].Revert");
                layerHeaderConfigControlGroup.AddControlGroup(revertConfigControlGroup);
                // Each layer's header group is attached to the parent, one after another, just as
                // every layer header function group is attached on the function side.
                parentControlGroup.AddControlGroup(layerHeaderConfigControlGroup);
            }

            // Only one layer config group is built and its paths carry no layer index; on the
            // function side only the first layer function group is attached, at layerSwapPoint,
            // and the others come from the store.
            var layerConfigControlGroup
                = new ControlGroup(
                    new ControlGroupId(
                        ufPageName + " Layer Config Control Group",
                        AssignerRegularity.LayerRegular)
                    );

            // The layer option group collects, in order: selected bank option, available DAW
            // commands, one group per tile, four advanced HUI/MCU settings, two master fader
            // settings and the Cubase/Nuendo setting; BuildFunctionGroups fills each DAW-based
            // layer option function group in the same order.
            var layerOptionConfigControlGroup
                = new ControlGroup(
                    new ControlGroupId(
                        ufPageName + " LayerOption Config Control Group",
                        AssignerRegularity.LayerRegular)
                    );
            layerOptionConfigControlGroup.AddControl("DataRoot." + ufPageName + ".UserBanks.SelectedOption");

            layerOptionConfigControlGroup.AddControl("DataRoot." + ufPageName + ".AvailableDawCommands");
            // Each tile group holds one soft key bank group followed by one group per view key,
            // secondary transport key and foot switch, each of six controls. Example: 8 soft keys,
            // 4 view keys and 2 secondary transport keys give 14 key groups plus one per foot
            // switch, six controls each.
            foreach(var tileIndex in AssignerRegularityHelper.AllRegulars(tileRegularity))
            {
                var tileConfigControlGroup
                    = new ControlGroup(
                        new ControlGroupId(
                            string.Format("{0} Tile {1} Config Control Group", ufPageName, tileIndex),
                            AssignerRegularity.LayerRegular)
                        );

                // dataIndex is the converted tile index that selects the UserKeys, ViewKeys,
                // SecondaryTransportKeys and FootSwitchKeys entries; tileIndex only appears in
                // group names.
                var dataIndex = AssignerRegularityHelper.ToIndex(tileRegularity, tileIndex);

                // One soft key bank group per tile with no bank index in its paths, whereas the
                // function side creates numOfSoftKeyBanks bank groups per tile and attaches only
                // the first at softKeyBankSwapPoint.
                var softKeyBankConfigControlGroup
                    = new ControlGroup(
                        new ControlGroupId(
                             string.Format("{0} Tile {1} SoftKeyBank Config Control Group", ufPageName, tileIndex),
                            AssignerRegularity.LayerRegular)
                        );

                // Soft keys count from 1 and are converted through SoftKeyRegular for the
                // CustomKeys index, whereas view keys, secondary transport keys and foot switches
                // below compute a zero-based index by hand.
                for(var softKeyIndex = 1; softKeyIndex <= numSoftKeys; softKeyIndex++)
                {
                    var softKeyConfigControlGroup
                        = new ControlGroup(
                            new ControlGroupId(
                                string.Format("{0} Tile {1} SoftKey Config Control Group {2}", ufPageName, tileIndex, softKeyIndex),
                                AssignerRegularity.LayerRegular)
                            );
                    var dataIndex2 = AssignerRegularityHelper.ToIndex(AssignerRegularity.SoftKeyRegular, softKeyIndex);

                    // The six paths per key follow one order: name, custom name, key command,
                    // command index, function type, colour; BuildFunctionGroups adds its six
                    // functions per key in the same order.
                    var userKeyNamePath = string.Format("DataRoot.{0}.UserKeys[{1}].CustomKeys[{2}].UserKeyName", ufPageName, dataIndex, dataIndex2);
                    var customNamePath = string.Format("DataRoot.{0}.UserKeys[{1}].CustomKeys[{2}].CustomName", ufPageName, dataIndex, dataIndex2);
                    var keyCommandPath = string.Format("DataRoot.{0}.UserKeys[{1}].CustomKeys[{2}].KeyCommand", ufPageName, dataIndex, dataIndex2);
                    var commandIndexPath = string.Format("DataRoot.{0}.UserKeys[{1}].CustomKeys[{2}].CommandIndex", ufPageName, dataIndex, dataIndex2);
                    var funcTypePath = string.Format("DataRoot.{0}.UserKeys[{1}].CustomKeys[{2}].FunctionTypeSelection", ufPageName, dataIndex, dataIndex2);
                    var colourPath = string.Format("DataRoot.{0}.UserKeys[{1}].CustomKeys[{2}].Colour", ufPageName, dataIndex, dataIndex2);
                    softKeyConfigControlGroup.AddControl(new ControlId(userKeyNamePath));
                    softKeyConfigControlGroup.AddControl(new ControlId(customNamePath));
                    softKeyConfigControlGroup.AddControl(new ControlId(keyCommandPath));
                    softKeyConfigControlGroup.AddControl(new ControlId(commandIndexPath));
                    softKeyConfigControlGroup.AddControl(new ControlId(funcTypePath));
                    softKeyConfigControlGroup.AddControl(new ControlId(colourPath));
                    // Only the name path is traced, standing for the whole set of six.
                    trace.TraceEvent(TraceEventType.Verbose, "Adding softKey controls [" + userKeyNamePath + "]");
                    softKeyBankConfigControlGroup.AddControlGroup(softKeyConfigControlGroup);
                }
                tileConfigControlGroup.AddControlGroup(softKeyBankConfigControlGroup);
                
                // Counting from 0 lets viewKeyIndex go straight into CustomKeys[...], while
                // viewKeyNumber is the 1-based number for the group name; the first view key is
                // named "... Control Group 1" and addresses CustomKeys[0].
                for(var viewKeyIndex = 0; viewKeyIndex < numViewKeys; viewKeyIndex++)
                {
                    var viewKeyNumber = viewKeyIndex + 1;
                    var viewKeyConfigControlGroup
                        = new ControlGroup(
                            new ControlGroupId(
                                string.Format("{0} Tile {1} ViewKey SoftKey Config Control Group {2}", ufPageName, tileIndex, viewKeyNumber),
                                AssignerRegularity.LayerRegular)
                            );

                    var userKeyNamePath = string.Format("DataRoot.{0}.ViewKeys[{1}].CustomKeys[{2}].UserKeyName", ufPageName, dataIndex, viewKeyIndex);
                    var customNamePath = string.Format("DataRoot.{0}.ViewKeys[{1}].CustomKeys[{2}].CustomName", ufPageName, dataIndex, viewKeyIndex);
                    var keyCommandPath = string.Format("DataRoot.{0}.ViewKeys[{1}].CustomKeys[{2}].KeyCommand", ufPageName, dataIndex, viewKeyIndex);
                    var commandIndexPath = string.Format("DataRoot.{0}.ViewKeys[{1}].CustomKeys[{2}].CommandIndex", ufPageName, dataIndex, viewKeyIndex);
                    var funcTypePath = string.Format("DataRoot.{0}.ViewKeys[{1}].CustomKeys[{2}].FunctionTypeSelection", ufPageName, dataIndex, viewKeyIndex);
                    var colourPath = string.Format("DataRoot.{0}.ViewKeys[{1}].CustomKeys[{2}].Colour", ufPageName, dataIndex, viewKeyIndex);
                    viewKeyConfigControlGroup.AddControl(new ControlId(userKeyNamePath));
                    viewKeyConfigControlGroup.AddControl(new ControlId(customNamePath));
                    viewKeyConfigControlGroup.AddControl(new ControlId(keyCommandPath));
                    viewKeyConfigControlGroup.AddControl(new ControlId(commandIndexPath));
                    viewKeyConfigControlGroup.AddControl(new ControlId(funcTypePath));
                    viewKeyConfigControlGroup.AddControl(new ControlId(colourPath));

                    trace.TraceEvent(TraceEventType.Verbose, "Adding ViewKey SoftKey Config Controls [" + userKeyNamePath + "]");
                    tileConfigControlGroup.AddControlGroup(viewKeyConfigControlGroup);
                }

                // Same scheme as view keys: secondaryTransportKeyIndex 1 gives group number 2 and
                // the path index CustomKeys[1].
                for(var secondaryTransportKeyIndex = 0; secondaryTransportKeyIndex < numSecondaryTransportKeys; secondaryTransportKeyIndex++)
                {
                    var secondaryTransportKeyNumber = secondaryTransportKeyIndex + 1;
                    var secondaryTransportConfigControlGroup
                        = new ControlGroup(
                            new ControlGroupId(
                                string.Format("{0} Tile {1} SecondaryTransportKey SoftKey Config Control Group {2}", ufPageName, tileIndex, secondaryTransportKeyNumber),
                                AssignerRegularity.LayerRegular)
                            );

                    var userKeyNamePath = string.Format("DataRoot.{0}.SecondaryTransportKeys[{1}].CustomKeys[{2}].UserKeyName", ufPageName, dataIndex, secondaryTransportKeyIndex);
                    var customNamePath = string.Format("DataRoot.{0}.SecondaryTransportKeys[{1}].CustomKeys[{2}].CustomName", ufPageName, dataIndex, secondaryTransportKeyIndex);
                    var keyCommandPath = string.Format("DataRoot.{0}.SecondaryTransportKeys[{1}].CustomKeys[{2}].KeyCommand", ufPageName, dataIndex, secondaryTransportKeyIndex);
                    var commandIndexPath = string.Format("DataRoot.{0}.SecondaryTransportKeys[{1}].CustomKeys[{2}].CommandIndex", ufPageName, dataIndex, secondaryTransportKeyIndex);
                    var funcTypePath = string.Format("DataRoot.{0}.SecondaryTransportKeys[{1}].CustomKeys[{2}].FunctionTypeSelection", ufPageName, dataIndex, secondaryTransportKeyIndex);
                    var colourPath = string.Format("DataRoot.{0}.SecondaryTransportKeys[{1}].CustomKeys[{2}].Colour", ufPageName, dataIndex, secondaryTransportKeyIndex);
                    secondaryTransportConfigControlGroup.AddControl(new ControlId(userKeyNamePath));
                    secondaryTransportConfigControlGroup.AddControl(new ControlId(customNamePath));
                    secondaryTransportConfigControlGroup.AddControl(new ControlId(keyCommandPath));
                    secondaryTransportConfigControlGroup.AddControl(new ControlId(commandIndexPath));
                    secondaryTransportConfigControlGroup.AddControl(new ControlId(funcTypePath));
                    secondaryTransportConfigControlGroup.AddControl(new ControlId(colourPath));

                    trace.TraceEvent(TraceEventType.Verbose, "Adding SecondaryTransportKey SoftKey Config Controls [" + userKeyNamePath + "]");
                    tileConfigControlGroup.AddControlGroup(secondaryTransportConfigControlGroup);
                }

                // Foot switch numbers come from ControlRoomConstants.AllFootSwitchNumbers and are
                // treated as 1-based, so number 1 becomes footSwitchIdx 0 in the paths while the
                // group name keeps the number.
                foreach(var footSwitchNumber in ControlRoomConstants.AllFootSwitchNumbers)
                {
                    var footSwitchConfigControlGroup
                        = new ControlGroup(
                            new ControlGroupId(
                                string.Format("{0} Tile {1} FootSwitch SoftKey Config Control Group {2}", ufPageName, tileIndex, footSwitchNumber),
                                AssignerRegularity.LayerRegular)
                            );

                    var footSwitchIdx = footSwitchNumber - 1;
                    var userKeyNamePath = string.Format("DataRoot.{0}.FootSwitchKeys[{1}].CustomKeys[{2}].UserKeyName", ufPageName, dataIndex, footSwitchIdx);
                    var customNamePath = string.Format("DataRoot.{0}.FootSwitchKeys[{1}].CustomKeys[{2}].CustomName", ufPageName, dataIndex, footSwitchIdx);
                    var keyCommandPath = string.Format("DataRoot.{0}.FootSwitchKeys[{1}].CustomKeys[{2}].KeyCommand", ufPageName, dataIndex, footSwitchIdx);
                    var commandIndexPath = string.Format("DataRoot.{0}.FootSwitchKeys[{1}].CustomKeys[{2}].CommandIndex", ufPageName, dataIndex, footSwitchIdx);
                    var funcTypePath = string.Format("DataRoot.{0}.FootSwitchKeys[{1}].CustomKeys[{2}].FunctionTypeSelection", ufPageName, dataIndex, footSwitchIdx);
                    var colourPath = string.Format("DataRoot.{0}.FootSwitchKeys[{1}].CustomKeys[{2}].Colour", ufPageName, dataIndex, footSwitchIdx);
                    // On the function side the slot matching the Colour path for a foot switch is
                    // GroupBuilder.NoFunctionId.
                    footSwitchConfigControlGroup.AddControl(new ControlId(userKeyNamePath));
                    footSwitchConfigControlGroup.AddControl(new ControlId(customNamePath));
                    footSwitchConfigControlGroup.AddControl(new ControlId(keyCommandPath));
                    footSwitchConfigControlGroup.AddControl(new ControlId(commandIndexPath));
                    footSwitchConfigControlGroup.AddControl(new ControlId(funcTypePath));
                    footSwitchConfigControlGroup.AddControl(new ControlId(colourPath));

                    trace.TraceEvent(TraceEventType.Verbose, "Adding FootSwitch SoftKey Config Controls [" + userKeyNamePath + "]");
                    tileConfigControlGroup.AddControlGroup(footSwitchConfigControlGroup);
                }

                // Every tile group goes under the one layer option group, so that group carries
                // all tiles of the page.
                layerOptionConfigControlGroup.AddControlGroup(tileConfigControlGroup);
            }

            // These four settings fill four slots; on the function side HUI-based options put
            // three functions and a NoFunctionId there, and MCU-based options put four
            // NoFunctionIds.
            layerOptionConfigControlGroup.AddControl("DataRoot." + ufPageName + ".AdvancedHUISettings.Pan");
            layerOptionConfigControlGroup.AddControl("DataRoot." + ufPageName + ".AdvancedHUISettings.Sends");
            layerOptionConfigControlGroup.AddControl("DataRoot." + ufPageName + ".AdvancedHUISettings.ShowAuto");
            layerOptionConfigControlGroup.AddControl("DataRoot." + ufPageName + ".AdvancedMCUSettings.DisableHandshaking");

            // These match functions that BuildFunctionGroups creates only when layerRegularity is
            // Uf1Master and the option is not ProToolsHui; otherwise both slots hold NoFunctionId.
            layerOptionConfigControlGroup.AddControl("DataRoot." + ufPageName + ".EnableUfMasterFaderAutoSelect");
            layerOptionConfigControlGroup.AddControl("DataRoot." + ufPageName + ".UfMasterFaderSelectDawChanRange");

            // Matches a function that exists only for CubaseMackieMcu on the function side, with
            // NoFunctionId for every other option.
            layerOptionConfigControlGroup.AddControl("DataRoot." + ufPageName + ".CubaseNuendoSetToTwelveDb");

            // IsTransportMaster is added before the nested layer option group, whereas in each
            // layer function group TransportMaster follows the blank layer option slot.
            layerConfigControlGroup.AddControl("DataRoot." + ufPageName + ".IsTransportMaster");
            layerConfigControlGroup.AddControlGroup(layerOptionConfigControlGroup);
            parentControlGroup.AddControlGroup(layerConfigControlGroup);

            // MidiCc
            parentControlGroup.AddControl("DataRoot." + ufPageName + ".MidiCcUserBanks.Options");

            // Holds the selected MIDI CC bank option and one selected-bank group that contains,
            // per tile, a control group and a program change group.
            var midiCcConfigControlGroup
                = new ControlGroup(
                    new ControlGroupId(
                        ufPageName + " MidiCc Config Control Group",
                        AssignerRegularity.LayerRegular)
                    );
            parentControlGroup.AddControlGroup(midiCcConfigControlGroup);

            midiCcConfigControlGroup.AddControl("DataRoot." + ufPageName + ".MidiCcUserBanks.SelectedOption");

            var midiCcTileConfigControlGroup
                = new ControlGroup(
                    new ControlGroupId(
                        ufPageName + " MidiCc Selected Bank Config Control Group",
                        AssignerRegularity.LayerRegular)
                    );
            midiCcConfigControlGroup.AddControlGroup(midiCcTileConfigControlGroup);

            // Per tile, dataIndex picks the MidiCcControls[...] and
            // MidiCcProgramChangeControls[...] entries; the paths carry no bank index, in line
            // with the single MIDI CC bank group attached at midiCcBankSwapPoint on the function
            // side.
            foreach(var tileIndex in AssignerRegularityHelper.AllRegulars(tileRegularity))
            {
                var midiCcTileIndividualConfigControlGroup
                    = new ControlGroup(
                        new ControlGroupId(
                             ufPageName + " MidiCc Selected Tile" + tileIndex + "Config Control Group",
                            AssignerRegularity.LayerRegular)
                        );
                midiCcTileConfigControlGroup.AddControlGroup(midiCcTileIndividualConfigControlGroup);
                var dataIndex = AssignerRegularityHelper.ToIndex(tileRegularity, tileIndex);

                // The number of controls is the sum of all quantities in
                // MidiCcControlTypeAndQuantitiesDict, each with four paths. Example: quantities 8
                // and 8 give controlIndex 0 to 15 and 64 paths per tile; the function side also
                // adds four entries per control, two functions and two placeholders.
                for(var controlIndex = 0; controlIndex < MidiCcInformation.MidiCcControlTypeAndQuantitiesDict.Values.Sum(); controlIndex++)
                {
                    midiCcTileIndividualConfigControlGroup.AddControl("DataRoot." + ufPageName + ".MidiCcControls[" + dataIndex + "].Control[" + controlIndex + "].MidiChannelNumber");
                    midiCcTileIndividualConfigControlGroup.AddControl("DataRoot." + ufPageName + ".MidiCcControls[" + dataIndex + "].Control[" + controlIndex + "].MidiCcNumber");
                    midiCcTileIndividualConfigControlGroup.AddControl("DataRoot." + ufPageName + ".MidiCcControls[" + dataIndex + "].Control[" + controlIndex + "].Name");
                    midiCcTileIndividualConfigControlGroup.AddControl("DataRoot." + ufPageName + ".MidiCcControls[" + dataIndex + "].Control[" + controlIndex + "].Colour");
                }

                var midiCcTileIndividualProgramChangeConfigControlGroup
                    = new ControlGroup(
                        new ControlGroupId(
                             ufPageName + " MidiCc Selected Tile" + tileIndex + "Program Change Config Control Group",
                            AssignerRegularity.LayerRegular)
                        );
                midiCcTileConfigControlGroup.AddControlGroup(midiCcTileIndividualProgramChangeConfigControlGroup);

                // Eight program change controls per tile with seven paths each;
                // BuildFunctionGroups loops argument 1 to 8 with one Address function and six
                // placeholders, matching these seven paths in order.
                const int numberOfProgramChangeControls = 8;
                for(var controlIndex = 0; controlIndex < numberOfProgramChangeControls; controlIndex++)
                {
                    midiCcTileIndividualProgramChangeConfigControlGroup.AddControl("DataRoot." + ufPageName + ".MidiCcProgramChangeControls[" + dataIndex + "].Control[" + controlIndex + "].Address");
                    midiCcTileIndividualProgramChangeConfigControlGroup.AddControl("DataRoot." + ufPageName + ".MidiCcProgramChangeControls[" + dataIndex + "].Control[" + controlIndex + "].MidiChannelNumber");
                    midiCcTileIndividualProgramChangeConfigControlGroup.AddControl("DataRoot." + ufPageName + ".MidiCcProgramChangeControls[" + dataIndex + "].Control[" + controlIndex + "].Bank");
                    midiCcTileIndividualProgramChangeConfigControlGroup.AddControl("DataRoot." + ufPageName + ".MidiCcProgramChangeControls[" + dataIndex + "].Control[" + controlIndex + "].SubBank");
                    midiCcTileIndividualProgramChangeConfigControlGroup.AddControl("DataRoot." + ufPageName + ".MidiCcProgramChangeControls[" + dataIndex + "].Control[" + controlIndex + "].ProgramChangeValue");
                    midiCcTileIndividualProgramChangeConfigControlGroup.AddControl("DataRoot." + ufPageName + ".MidiCcProgramChangeControls[" + dataIndex + "].Control[" + controlIndex + "].Name");
                    midiCcTileIndividualProgramChangeConfigControlGroup.AddControl("DataRoot." + ufPageName + ".MidiCcProgramChangeControls[" + dataIndex + "].Control[" + controlIndex + "].Colour");
                }
            }
        }

        /// <summary>
        /// Builds the function group tree that runs alongside BuildControlGroups: page functions,
        /// plug-in mixer global settings, per-layer header groups with per-layer-option revert
        /// groups, per-layer groups for each DAW-based option and tile, and MIDI CC groups per
        /// layer, bank and tile. Groups from the store's CreateAndStore methods are attached only
        /// where a swap point or the header loop adds them, so most layers and banks are reachable
        /// only through the store. Each MIDI CC tile group is also registered with its MidiCcSet
        /// and ProgramChangeSet when those are found.
        /// </summary>
        public static void BuildFunctionGroups(
            FunctionGroup parentFunctionGroup,
            UfGuiFunctionGroupStore ufGuiFunctionGroupStore,
            FunctionId[] pluginMixerFunctionIds,
            AssignerRegularity layerRegularity,
            AssignerRegularity tileRegularity,
            AssignerRegularity softKeyRegularity,
            int numOfSoftKeyBanks,
            int numOfSoftKeys,
            string layerHeaderLayerOptionSwapPoint,
            string layerOptionSwapPoint,
            string softKeyBankSwapPoint,
            string layerSwapPoint,
            string midiCcBankSwapPoint,
            string midiCcLayerSwapPoint,
            string prefix,
            string profilesSettingsFunctionNamePrefix,
            string showPageOptionsFunctionName,
            int numViewKeys,
            int numSecondaryTransportKeys,
            SeverityTraceSource trace)
        {
            // Nulls and NotSet regularities are checked up front; counts and swap point strings
            // are not checked, and a count of zero or less only skips its loop.
            PriroraAssert.Assert(parentFunctionGroup != null, "parentFunctionGroup is null.");
            PriroraAssert.Assert(ufGuiFunctionGroupStore != null, "ufGuiFunctionGroupStore is null.");
            PriroraAssert.Assert(pluginMixerFunctionIds != null, "pluginMixerFunctionIds is null.");
            PriroraAssert.Assert(layerRegularity != AssignerRegularity.NotSet, "layerRegularity is NotSet.");
            PriroraAssert.Assert(tileRegularity != AssignerRegularity.NotSet, "tileRegularity is NotSet.");
            PriroraAssert.Assert(softKeyRegularity != AssignerRegularity.NotSet, "softKeyRegularity is NotSet.");
            PriroraAssert.Assert(trace != null, "trace is null.");

            // Page-level functions follow the page-level controls of BuildControlGroups one per
            // control; the "Select ... Page GUI Toggler" entry sits opposite OpenAppOnTab and is
            // the only one using FaderbankRegular.
            parentFunctionGroup.AddFunction(prefix + "PageSelection", AssignerRegularity.PageRegular);
            parentFunctionGroup.AddFunction("Select " + prefix + " Page GUI Toggler", AssignerRegularity.FaderbankRegular);
            parentFunctionGroup.AddFunction(prefix + "PredefinedShortcuts", AssignerRegularity.PageRegular);
            parentFunctionGroup.AddFunction(profilesSettingsFunctionNamePrefix + ".CurrentProfile", AssignerRegularity.PageRegular);
            parentFunctionGroup.AddFunction(profilesSettingsFunctionNamePrefix + ".ProfileNameAndStatus", AssignerRegularity.PageRegular);
            parentFunctionGroup.AddFunction(profilesSettingsFunctionNamePrefix + ".ErrorFeedback", AssignerRegularity.PageRegular);
            parentFunctionGroup.AddFunction(profilesSettingsFunctionNamePrefix + ".SaveAsPath", AssignerRegularity.PageRegular);
            parentFunctionGroup.AddFunction(profilesSettingsFunctionNamePrefix + ".LoadNewPath", AssignerRegularity.PageRegular);
            parentFunctionGroup.AddFunction(profilesSettingsFunctionNamePrefix + ".NeedToSave", AssignerRegularity.PageRegular);
            parentFunctionGroup.AddFunction(profilesSettingsFunctionNamePrefix + ".DefaultFileDialogPath", AssignerRegularity.PageRegular);
            parentFunctionGroup.AddFunction(profilesSettingsFunctionNamePrefix + ".Save", AssignerRegularity.PageRegular);
            // NoFunctionId fills the slot of SaveLoad.Clear, since the prefixed profile set has no
            // Clear function, unlike the MIDI CC profile set below.
            parentFunctionGroup.AddFunction(GroupBuilder.NoFunctionId);

            // MIDI CC profile names are fixed and use neither prefix nor
            // profilesSettingsFunctionNamePrefix.
            parentFunctionGroup.AddFunction("MidiCcProfileSettings.CurrentProfile", AssignerRegularity.PageRegular);
            parentFunctionGroup.AddFunction("MidiCcProfileSettings.ProfileNameAndStatus", AssignerRegularity.PageRegular);
            parentFunctionGroup.AddFunction("MidiCcProfileSettings.ErrorFeedback", AssignerRegularity.PageRegular);
            parentFunctionGroup.AddFunction("MidiCcProfileSettings.SaveAsPath", AssignerRegularity.PageRegular);
            parentFunctionGroup.AddFunction("MidiCcProfileSettings.LoadNewPath", AssignerRegularity.PageRegular);
            parentFunctionGroup.AddFunction("MidiCcProfileSettings.NeedToSave", AssignerRegularity.PageRegular);
            parentFunctionGroup.AddFunction("MidiCcProfileSettings.DefaultFileDialogPath", AssignerRegularity.PageRegular);
            parentFunctionGroup.AddFunction("MidiCcProfileSettings.Save", AssignerRegularity.PageRegular);
            parentFunctionGroup.AddFunction("MidiCcProfileSettings.Clear", AssignerRegularity.PageRegular);

            // SoftKeyBanks sits opposite UserBanks.Options and the show-page-options function
            // opposite ShowPageOptions.
            parentFunctionGroup.AddFunction(prefix + "SoftKeyBanks", AssignerRegularity.PageRegular);
            parentFunctionGroup.AddFunction(showPageOptionsFunctionName, AssignerRegularity.PageRegular);

            // Takes the caller's function ids as given, in array order; an empty array leaves the
            // group empty.
            var windowPluginMixerGlobalSettingsFunctionGroup
                = new FunctionGroup(
                    new FunctionGroupId(
                        prefix + " Plug-in Mixer Global Settings Group",
                        AssignerRegularity.PageRegular)
                    );
            foreach(var pluginMixerFunctionId in pluginMixerFunctionIds)
            {
                windowPluginMixerGlobalSettingsFunctionGroup.AddFunction(pluginMixerFunctionId);
            }

            // A null swap point name is passed here, as for every group in this method that is not
            // placed at a named slot.
            parentFunctionGroup.AddFunctionGroup(windowPluginMixerGlobalSettingsFunctionGroup, null);

            // Unlike the layer function groups below, every layer's header group is attached to
            // the parent.
            foreach(var layerIndex in AssignerRegularityHelper.AllRegulars(layerRegularity))
            {
                // Header functions follow the header controls; "Select <prefix> Layer n" sits
                // opposite IsSelected, is PageRegular, and has the same name as the
                // GroupSelectionFunction built for that layer in BuildSelectionFunctions.
                var layerHeaderFunctionGroup = ufGuiFunctionGroupStore.CreateAndStoreLayerHeaderFunctionGroup(layerIndex);
                layerHeaderFunctionGroup.AddFunction(prefix + "LayerName", layerRegularity, layerIndex);
                layerHeaderFunctionGroup.AddFunction(prefix + "DawSetupInfo", layerRegularity, layerIndex);
                layerHeaderFunctionGroup.AddFunction("LayeringTargetSelection", layerRegularity, layerIndex);
                layerHeaderFunctionGroup.AddFunction("LayerOptionSelection", layerRegularity, layerIndex);
                layerHeaderFunctionGroup.AddFunction("Select " + prefix + " Layer " + layerIndex, AssignerRegularity.PageRegular);
                layerHeaderFunctionGroup.AddFunction("TransportMaster", layerRegularity, layerIndex);

                // Every option except NotSet gets a revert group from the store; none of them is
                // attached here, only the blank group at layerHeaderLayerOptionSwapPoint.
                foreach(var layerOption in LayerOptionEx.AllValidOptions)
                {
                    if(layerOption == LayerOption.NotSet)
                        continue;

                    var layerOptionFunctionGroup = ufGuiFunctionGroupStore.CreateAndStoreLayerHeaderLayerOptionFunctionGroup(layerIndex, layerOption);

                    // DAW-based options pass the option's integer value as an extra argument,
                    // giving each DAW option its own revert function; plug-in mixer uses one
                    // PageRegular function and MIDI CC one function per layer.
                    if(LayerOptionEx.IsDawBased(layerOption))
                    {
                        layerOptionFunctionGroup.AddFunction(prefix + "RevertConfig", layerRegularity, layerIndex, (int)layerOption);
                    }
                    else if(layerOption == LayerOption.PluginMixer)
                    {
                        layerOptionFunctionGroup.AddFunction(prefix + "PluginMixerRevertConfig", AssignerRegularity.PageRegular);
                    }
                    else if(layerOption == LayerOption.MidiCc)
                    {
                        layerOptionFunctionGroup.AddFunction(prefix + "MidiCcRevertConfig", layerRegularity, layerIndex);
                    }
                    else
                    {
                        // An option with no revert function still gets a one-entry group, holding
                        // NoFunctionId, so it has the same single slot as the others.
                        trace.TraceEvent(TraceEventType.Error, 0, $"Need a new revert function for unhandled LayerOption: {layerOption}, using NoFunctionId for now.");
                        layerOptionFunctionGroup.AddFunction(GroupBuilder.NoFunctionId);
                    }
                }

                // BlankFunctionGroupId reserves the slot named layerHeaderLayerOptionSwapPoint, at
                // the position of the Revert control group.
                layerHeaderFunctionGroup.AddFunctionGroup(FunctionGroup.BlankFunctionGroupId, layerHeaderLayerOptionSwapPoint);
                parentFunctionGroup.AddFunctionGroup(layerHeaderFunctionGroup, null);
            }

            // first lets only the first layer's function group be attached, at layerSwapPoint; the
            // other layers' groups are built the same way but are reachable only through the
            // store.
            var first = true;
            foreach(var layerIndex in AssignerRegularityHelper.AllRegulars(layerRegularity))
            {
                var layerFunctionGroup = ufGuiFunctionGroupStore.CreateAndStoreLayerFunctionGroup(layerIndex);
                // The blank group at layerOptionSwapPoint comes before TransportMaster; none of
                // the layer option groups built below is added to layerFunctionGroup in this
                // method.
                layerFunctionGroup.AddBlankFunctionGroup(layerOptionSwapPoint);

                // Only DAW-based options get soft key configuration here; the MIDI CC layer option
                // group is built in the last section.
                foreach(var layerOption in LayerOptionEx.AllValidDawBasedLayerOptions)
                {
                    var layerOptionFunctionGroup
                        = ufGuiFunctionGroupStore.CreateAndStoreLayerOptionFunctionGroup(layerIndex, layerOption);
                    // These two entries match UserBanks.SelectedOption and AvailableDawCommands;
                    // the DawCommands name starts with the option's text form.
                    layerOptionFunctionGroup.AddFunction("SoftKeyBankSelection", layerRegularity, layerIndex);
                    layerOptionFunctionGroup.AddFunction(layerOption + " DawCommands", AssignerRegularity.PageRegular);

                    foreach(var tileIndex in AssignerRegularityHelper.AllRegulars(tileRegularity))
                    {
                        // Each tile group gets the first soft key bank at softKeyBankSwapPoint,
                        // then view key, secondary transport key and foot switch groups, in the
                        // order of the tile controls.
                        var dawSetupFunctionGroup
                            = ufGuiFunctionGroupStore.CreateAndStoreTileFunctionGroup(
                                layerIndex,
                                layerOption,
                                tileIndex);

                        // first3 lets only bank 1 be attached at softKeyBankSwapPoint; banks 2 to
                        // numOfSoftKeyBanks are filled with button groups but not attached.
                        // Example: with 4 banks each tile has one attached bank and three that
                        // exist only through the store.
                        var first3 = true;
                        for(var softKeyBankIndex = 1; softKeyBankIndex <= numOfSoftKeyBanks; softKeyBankIndex++)
                        {
                            var softKeyBankFunctionGroup
                                = ufGuiFunctionGroupStore.CreateAndStoreSoftKeyBankFunctionGroup(
                                    layerIndex,
                                    layerOption,
                                    tileIndex,
                                    softKeyBankIndex);

                            for(var softKeyIndex = 1; softKeyIndex <= numOfSoftKeys; softKeyIndex++)
                            {
                                // The id embeds layer, the option's integer value, tile, bank and
                                // key, so each button group name differs across the page.
                                var buttonFunctionGroup
                                    = new FunctionGroup(
                                     new FunctionGroupId(
                                         $"{prefix} Layer {layerIndex} LayerOption {((int)layerOption)} Tile {tileIndex} SoftKeyBank {softKeyBankIndex} SoftKey {softKeyIndex} Config Function Group",
                                        AssignerRegularity.LayerRegular)
                                    );
                                // The set name depends on the bank index, so each bank gets its
                                // own function names while the key number stays the function
                                // argument.
                                var softKeySetName
                                    = UfGuiSoftKeyHelper.GenerateSoftKeySetName(
                                        layerRegularity,
                                        layerIndex,
                                        layerOption,
                                        tileRegularity,
                                        tileIndex,
                                        softKeyBankIndex);
                                // Six functions in the order of the six soft key control paths;
                                // they use the softKeyRegularity argument, while view, secondary
                                // transport and foot switch keys below always use SoftKeyRegular.
                                buttonFunctionGroup.AddFunction(new FunctionId(softKeySetName + " Name", softKeyRegularity, softKeyIndex));
                                buttonFunctionGroup.AddFunction(new FunctionId(softKeySetName + " Custom Name", softKeyRegularity, softKeyIndex));
                                buttonFunctionGroup.AddFunction(new FunctionId(softKeySetName + " KeyCommand", softKeyRegularity, softKeyIndex));
                                buttonFunctionGroup.AddFunction(new FunctionId(softKeySetName + " CommandIndex", softKeyRegularity, softKeyIndex));
                                buttonFunctionGroup.AddFunction(new FunctionId(softKeySetName + " FunctionType", softKeyRegularity, softKeyIndex));
                                buttonFunctionGroup.AddFunction(new FunctionId(softKeySetName + " Colour", softKeyRegularity, softKeyIndex));
                                trace.TraceEvent(TraceEventType.Verbose, "Adding SoftKey Set \"" + softKeySetName + "\" of functions.");
                                softKeyBankFunctionGroup.AddFunctionGroup(buttonFunctionGroup, null);
                            }

                            if(first3)
                            {
                                dawSetupFunctionGroup.AddFunctionGroup(softKeyBankFunctionGroup, softKeyBankSwapPoint);
                                first3 = false;
                            }
                        }

                        // View keys count 1 to numViewKeys here while the control side counts 0 to
                        // numViewKeys - 1; both give the same number of groups, and the 1-based
                        // number is the function argument.
                        for(var viewKeyNumber = 1; viewKeyNumber <= numViewKeys; viewKeyNumber++)
                        {
                            var buttonFunctionGroup
                                = new FunctionGroup(
                                 new FunctionGroupId(
                                     $"{prefix} Layer {layerIndex} LayerOption {((int)layerOption)} Tile {tileIndex} ViewKey {viewKeyNumber} SoftKey Config Function Group",
                                    AssignerRegularity.LayerRegular)
                                );

                            // The related set name takes a key-kind string instead of a bank
                            // index, matching these groups being attached once per tile rather
                            // than per bank.
                            var softKeySetName
                                    = UfGuiSoftKeyHelper.GenerateRelatedSoftKeySetName(
                                        layerRegularity,
                                        layerIndex,
                                        layerOption,
                                        tileRegularity,
                                        tileIndex,
                                        "ViewKey");
                            buttonFunctionGroup.AddFunction(new FunctionId(softKeySetName + " Name", AssignerRegularity.SoftKeyRegular, viewKeyNumber));
                            buttonFunctionGroup.AddFunction(new FunctionId(softKeySetName + " Custom Name", AssignerRegularity.SoftKeyRegular, viewKeyNumber));
                            buttonFunctionGroup.AddFunction(new FunctionId(softKeySetName + " KeyCommand", AssignerRegularity.SoftKeyRegular, viewKeyNumber));
                            buttonFunctionGroup.AddFunction(new FunctionId(softKeySetName + " CommandIndex", AssignerRegularity.SoftKeyRegular, viewKeyNumber));
                            buttonFunctionGroup.AddFunction(new FunctionId(softKeySetName + " FunctionType", AssignerRegularity.SoftKeyRegular, viewKeyNumber));
                            buttonFunctionGroup.AddFunction(new FunctionId(softKeySetName + " Colour", AssignerRegularity.SoftKeyRegular, viewKeyNumber));
                            trace.TraceEvent(TraceEventType.Verbose, "Adding ViewKey SoftKey Set \"" + softKeySetName + "\" of functions.");
                            dawSetupFunctionGroup.AddFunctionGroup(buttonFunctionGroup, null);
                        }

                        // Same scheme as view keys, with "SecondaryTransportKey" as the kind
                        // string and the 1-based number as argument.
                        for(var secondaryTransportKeyNumber = 1; secondaryTransportKeyNumber <= numSecondaryTransportKeys; secondaryTransportKeyNumber++)
                        {
                            var buttonFunctionGroup
                                = new FunctionGroup(
                                 new FunctionGroupId(
                                     $"{prefix} Layer {layerIndex} LayerOption {((int)layerOption)} Tile {tileIndex} SecondaryTransportKey {secondaryTransportKeyNumber} SoftKey Config Function Group",
                                    AssignerRegularity.LayerRegular)
                                );

                            var softKeySetName
                                    = UfGuiSoftKeyHelper.GenerateRelatedSoftKeySetName(
                                        layerRegularity,
                                        layerIndex,
                                        layerOption,
                                        tileRegularity,
                                        tileIndex,
                                        "SecondaryTransportKey");

                            buttonFunctionGroup.AddFunction(new FunctionId(softKeySetName + " Name", AssignerRegularity.SoftKeyRegular, secondaryTransportKeyNumber));
                            buttonFunctionGroup.AddFunction(new FunctionId(softKeySetName + " Custom Name", AssignerRegularity.SoftKeyRegular, secondaryTransportKeyNumber));
                            buttonFunctionGroup.AddFunction(new FunctionId(softKeySetName + " KeyCommand", AssignerRegularity.SoftKeyRegular, secondaryTransportKeyNumber));
                            buttonFunctionGroup.AddFunction(new FunctionId(softKeySetName + " CommandIndex", AssignerRegularity.SoftKeyRegular, secondaryTransportKeyNumber));
                            buttonFunctionGroup.AddFunction(new FunctionId(softKeySetName + " FunctionType", AssignerRegularity.SoftKeyRegular, secondaryTransportKeyNumber));
                            buttonFunctionGroup.AddFunction(new FunctionId(softKeySetName + " Colour", AssignerRegularity.SoftKeyRegular, secondaryTransportKeyNumber));
                            trace.TraceEvent(TraceEventType.Verbose, "Adding SecondaryTransportKey SoftKey Set \"" + softKeySetName + "\" of functions.");
                            dawSetupFunctionGroup.AddFunctionGroup(buttonFunctionGroup, null);
                        }

                        // The foot switch number is used unchanged as the function argument, while
                        // the control side subtracts one for the CustomKeys index.
                        foreach(var footSwitchNumber in ControlRoomConstants.AllFootSwitchNumbers)
                        {
                            var buttonFunctionGroup
                                = new FunctionGroup(
                                 new FunctionGroupId(
                                     $"{prefix} Layer {layerIndex} LayerOption {((int)layerOption)} Tile {tileIndex} FootSwitch {footSwitchNumber} SoftKey Config Function Group",
                                    AssignerRegularity.LayerRegular)
                                );

                            var softKeySetName
                                = UfGuiSoftKeyHelper.GenerateRelatedSoftKeySetName(
                                        layerRegularity,
                                        layerIndex,
                                        layerOption,
                                        tileRegularity,
                                        tileIndex,
                                        "FootSwitch");
                            buttonFunctionGroup.AddFunction(new FunctionId(softKeySetName + " Name", AssignerRegularity.SoftKeyRegular, footSwitchNumber));
                            buttonFunctionGroup.AddFunction(new FunctionId(softKeySetName + " Custom Name", AssignerRegularity.SoftKeyRegular, footSwitchNumber));
                            buttonFunctionGroup.AddFunction(new FunctionId(softKeySetName + " KeyCommand", AssignerRegularity.SoftKeyRegular, footSwitchNumber));
                            buttonFunctionGroup.AddFunction(new FunctionId(softKeySetName + " CommandIndex", AssignerRegularity.SoftKeyRegular, footSwitchNumber));
                            buttonFunctionGroup.AddFunction(new FunctionId(softKeySetName + " FunctionType", AssignerRegularity.SoftKeyRegular, footSwitchNumber));
                            // The sixth slot, opposite the foot switch Colour path, is
                            // NoFunctionId, so foot switches get five real functions.
                            buttonFunctionGroup.AddFunction(GroupBuilder.NoFunctionId);
                            trace.TraceEvent(TraceEventType.Verbose, "Adding FootSwitch SoftKey Set \"" + softKeySetName + "\" of functions.");
                            dawSetupFunctionGroup.AddFunctionGroup(buttonFunctionGroup, null);
                        }

                        // The tile group is added without a swap point, so every tile stays in its
                        // layer option group.
                        layerOptionFunctionGroup.AddFunctionGroup(dawSetupFunctionGroup, null);
                    }

                    // HUI options fill the four advanced setting slots with three functions and
                    // NoFunctionId, MCU options with four NoFunctionIds; an option that is neither
                    // adds nothing here.
                    if(LayerOptionEx.IsHuiBased(layerOption))
                    {
                        layerOptionFunctionGroup.AddFunction("PanModeAutoFine", layerRegularity, layerIndex);
                        layerOptionFunctionGroup.AddFunction("SendModeAutoFine", layerRegularity, layerIndex);
                        layerOptionFunctionGroup.AddFunction("ShowAutoState", layerRegularity, layerIndex);
                        layerOptionFunctionGroup.AddFunction(GroupBuilder.NoFunctionId);
                    }
                    else if(LayerOptionEx.IsMcuBased(layerOption))
                    {
                        layerOptionFunctionGroup.AddFunction(GroupBuilder.NoFunctionId);
                        layerOptionFunctionGroup.AddFunction(GroupBuilder.NoFunctionId);
                        layerOptionFunctionGroup.AddFunction(GroupBuilder.NoFunctionId);
                        layerOptionFunctionGroup.AddFunction(GroupBuilder.NoFunctionId);
                    }

                    // Master strip functions are made only on Uf1Master layers and not for
                    // ProToolsHui, otherwise both slots get NoFunctionId. Example: a Uf1Master
                    // layer with CubaseMackieMcu gets "Uf1MasterStripAutoSelect.CubaseMackieMcu".
                    layerOptionFunctionGroup.AddFunction(layerRegularity == AssignerRegularity.Uf1Master && layerOption != LayerOption.ProToolsHui
                        ? new FunctionId($"Uf1MasterStripAutoSelect.{layerOption}", layerRegularity, layerIndex)
                        : GroupBuilder.NoFunctionId);
                    layerOptionFunctionGroup.AddFunction(layerRegularity == AssignerRegularity.Uf1Master && layerOption != LayerOption.ProToolsHui
                        ? new FunctionId($"Uf1MasterStripChanRange.{layerOption}", layerRegularity, layerIndex)
                        : GroupBuilder.NoFunctionId);

                    // For CubaseMackieMcu the argument is the DAW mapped from the first virtual
                    // MIDI port of this layer, with DawLayer regularity; LINQ First throws if that
                    // port range is empty.
                    layerOptionFunctionGroup.AddFunction(layerOption == LayerOption.CubaseMackieMcu
                        ? new FunctionId("CubaseNuendoSetToTwelveDb", AssignerRegularity.DawLayer,
                            LayerToVirtualMidiPortMapper.GetDawForVirtualMidiPort(
                                LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayerAndRegularity(layerIndex, layerRegularity).First()))
                        : GroupBuilder.NoFunctionId);
                }

                // TransportMaster comes after the blank layer option slot in every layer group.
                layerFunctionGroup.AddFunction("TransportMaster", layerRegularity, layerIndex);

                // Same first-only attachment as for the header swap slots: only the first layer's
                // group enters the parent tree.
                if(first)
                {
                    parentFunctionGroup.AddFunctionGroup(layerFunctionGroup, layerSwapPoint);
                    first = false;
                }
            }

            // first2 lets only the first layer's MIDI CC layer option group be attached, at
            // midiCcLayerSwapPoint.
            var first2 = true;
            // MidiCcBanks is added to the parent before any MIDI CC group, as
            // MidiCcUserBanks.Options comes before the MIDI CC control group.
            parentFunctionGroup.AddFunction(prefix + "MidiCcBanks", AssignerRegularity.PageRegular);
            foreach(var layerIndex in AssignerRegularityHelper.AllRegulars(layerRegularity))
            {
                // Checked once per layer; MIDI CC tiles are built only for the two tile
                // regularities that BuildControlGroups also handles.
                PriroraAssert.Assert(
                    tileRegularity == AssignerRegularity.MultiTileMidiCcPages || tileRegularity == AssignerRegularity.TileRegular,
                    "TileRegularity in UfGuiConfigHelper is not setup of MidiCc.");

                // LINQ First throws if the layer maps to no virtual MIDI ports; the first port
                // becomes the argument of every MIDI CC and Address function for this layer.
                var midiPortNumber = LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayerAndRegularity(layerIndex, layerRegularity).First();
                // The MIDI CC layer option group comes from the same store method as the DAW-based
                // options, keyed by LayerOption.MidiCc.
                var midiCcLayerOptionFunctionGroup = ufGuiFunctionGroupStore.CreateAndStoreLayerOptionFunctionGroup(layerIndex, LayerOption.MidiCc);

                midiCcLayerOptionFunctionGroup.AddFunction("MidiCcBankSelection", layerRegularity, layerIndex);

                var first3 = true;
                // The bank count is fixed at 5 here and does not depend on numOfSoftKeyBanks.
                for(var softKeyBankNumber = 1; softKeyBankNumber <= 5; softKeyBankNumber++)
                {
                    var midiCcBankGroup = ufGuiFunctionGroupStore.CreateAndStoreMidiCcBankSoftKeyFunctionGroup(layerIndex, softKeyBankNumber);

                    // Tiles run from Min to Max of tileRegularity inclusive, instead of through
                    // AllRegulars as in the other loops.
                    for(var tileIndex = AssignerRegularityHelper.Min(tileRegularity);
                        tileIndex <= AssignerRegularityHelper.Max(tileRegularity);
                        tileIndex++)
                    {
                        // Every tile group in a bank shares the name "<bank group name>.Tile"; the
                        // tile regularity and index passed to SoftKeyFunctionGroup tell them
                        // apart.
                        var midiCcTileGroup = new SoftKeyFunctionGroup(midiCcBankGroup.Id.Name + ".Tile", tileRegularity, tileIndex);
                        midiCcBankGroup.AddFunctionGroup(midiCcTileGroup, null);

                        // The set name combines prefix, layer, bank and tile, and it is also the
                        // key for looking up the MidiCcSet and ProgramChangeSet below.
                        var midiCcSetName = MidiCcInformation.GenerateGuiConfigSetName(prefix, layerIndex, softKeyBankNumber, tileIndex);
                        // For each control type and each i from 1 to its quantity there are four
                        // entries: MIDI channel and CC functions carrying the port number, then
                        // two placeholders. Example: a type with quantity 8 adds 32 entries per
                        // tile.
                        foreach(var controlType in MidiCcInformation.MidiCcControlTypeAndQuantitiesDict.Keys)
                        {
                            for(var i = 1; i <= MidiCcInformation.MidiCcControlTypeAndQuantitiesDict[controlType]; i++)
                            {
                                midiCcTileGroup.AddFunction(midiCcSetName + "." + controlType + i + ".MidiChannel", AssignerRegularity.LayerLedRegular, midiPortNumber);
                                midiCcTileGroup.AddFunction(midiCcSetName + "." + controlType + i + ".MidiCc", AssignerRegularity.LayerLedRegular, midiPortNumber);

                                // Each placeholder value is the type's base index from
                                // ControlTypeToGuiConfigIndexDict plus the offset MidiCcSet gives
                                // for control i.
                                midiCcTileGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToGuiConfigIndexDict[controlType] + MidiCcSet.GetFunctionIndex(i));
                                midiCcTileGroup.AddPlaceholderFunction(MidiCcInformation.ControlTypeToGuiConfigIndexDict[controlType] + MidiCcSet.GetColourIndex(i));
                            }
                        }

                        // A second group per tile, named "<bank group name>.Tile.ProgramChange",
                        // holds the program change entries.
                        var midiCcProgramChangeTileGroup = new SoftKeyFunctionGroup(midiCcBankGroup.Id.Name + ".Tile.ProgramChange", tileRegularity, tileIndex);
                        midiCcBankGroup.AddFunctionGroup(midiCcProgramChangeTileGroup, null);
                        // Arguments 1 to 8 each add one real Address function and six
                        // placeholders, for channel, bank, sub bank, value, name and colour, in
                        // the order of the seven program change control paths.
                        for(var argument = 1; argument <= 8; argument++)
                        {
                            midiCcProgramChangeTileGroup.AddFunction(midiCcSetName + argument + ".Address", AssignerRegularity.LayerLedRegular, midiPortNumber);
                            midiCcProgramChangeTileGroup.AddPlaceholderFunction(ProgramChangeSet.GetFunctionIndex(argument, ProgramChangeSet.ProgramChangeFunctionType.Channel));
                            midiCcProgramChangeTileGroup.AddPlaceholderFunction(ProgramChangeSet.GetFunctionIndex(argument, ProgramChangeSet.ProgramChangeFunctionType.Bank));
                            midiCcProgramChangeTileGroup.AddPlaceholderFunction(ProgramChangeSet.GetFunctionIndex(argument, ProgramChangeSet.ProgramChangeFunctionType.SubBank));
                            midiCcProgramChangeTileGroup.AddPlaceholderFunction(ProgramChangeSet.GetFunctionIndex(argument, ProgramChangeSet.ProgramChangeFunctionType.ProgramChangeValue));
                            midiCcProgramChangeTileGroup.AddPlaceholderFunction(ProgramChangeSet.GetFunctionIndex(argument, ProgramChangeSet.ProgramChangeFunctionType.Name));
                            midiCcProgramChangeTileGroup.AddPlaceholderFunction(ProgramChangeSet.GetFunctionIndex(argument, ProgramChangeSet.ProgramChangeFunctionType.Colour));
                        }

                        // The set is looked up by set name; when found, the tile group is
                        // registered with it as a function replacer, and when missing only an
                        // error goes to s_trace and the group is left as built.
                        var midiCcSet = Singleton<MidiCcSetStore>.Instance.GetMidiCcSet(midiCcSetName);
                        if(midiCcSet == null)
                        {
                            s_trace.TraceEvent(TraceEventType.Error, "Failed to find MidiCcSet for tile '" + midiCcSetName + "'");
                        }
                        else
                        {
                            midiCcSet.RegisterFunctionReplacer(midiCcTileGroup);
                        }

                        // Same lookup and registration for the program change set, against the
                        // program change tile group.
                        var programChangeSet = Singleton<ProgramChangeSetStore>.Instance.GetProgramChangeSet(midiCcSetName);
                        if(programChangeSet == null)
                        {
                            s_trace.TraceEvent(TraceEventType.Error, "Failed to find ProgramChangeSet for tile '" + midiCcSetName + "'");
                        }
                        else
                        {
                            programChangeSet.RegisterFunctionReplacer(midiCcProgramChangeTileGroup);
                        }
                    }

                    // Only bank 1's group is attached at midiCcBankSwapPoint; banks 2 to 5 are
                    // filled and reachable only through the store.
                    if(first3)
                    {
                        midiCcLayerOptionFunctionGroup.AddFunctionGroup(midiCcBankGroup, midiCcBankSwapPoint);
                        first3 = false;
                    }
                } // for each soft key bank

                if(first2)
                {
                    parentFunctionGroup.AddFunctionGroup(midiCcLayerOptionFunctionGroup, midiCcLayerSwapPoint);
                    first2 = false;
                }
            } // for each layer
        }

        /// <summary>
        /// Creates one GroupSelectionFunction per layer sharing one intercancel set, the page
        /// selection function, a UfGuiControlsMonitor bound to that function's id, and a
        /// UfGuiGroupSwapper over configFunctionGroup and ufGuiFunctionGroupStore. Nothing is
        /// returned.
        /// </summary>
        public static void BuildSelectionFunctions(
            string prefix,
            FunctionGroup configFunctionGroup,
            UfGuiFunctionGroupStore ufGuiFunctionGroupStore,
            AssignerRegularity layerRegularity,
            AssignerRegularity tileRegularity,
            int firstBank,
            string layerSwapPoint,
            string layerOptionSwapPoint,
            string softKeyBankSwapPoint,
            string layerHeaderLayerOptionSwapPoint,
            string midiCcBankSwapPoint,
            string midiCcOptionSwapPoint,
            SeverityTraceSource trace
            )
        {
            // One set is shared by every layer's selection function built in the loop below.
            var selectLayerIntercancelSet
                = new GroupSelectionFunctionIntercancelSet();

            foreach(var layerIndex in AssignerRegularityHelper.AllRegulars(layerRegularity))
            {
                // The name and the single string argument are both "Select <prefix> Layer n", the
                // name of the PageRegular function in each layer header group; the last argument
                // is true only for the layer equal to Min(layerRegularity).
                new GroupSelectionFunction(
                    string.Format("Select {0} Layer {1}", prefix, layerIndex),
                    AssignerRegularity.PageRegular,
                    0,
                    0,
                    new[] { string.Format("Select {0} Layer {1}", prefix, layerIndex) },
                    selectLayerIntercancelSet,
                    LedColourType.Normal,
                    layerIndex == AssignerRegularityHelper.Min(layerRegularity)
                );
            }

            // Page Selection function
            var startValue
                = new NucleusXPageSelectionValueEventArgs(
                    AssignerRegularityHelper.Min(layerRegularity),
                    LayerOption.NotSet,
                    firstBank,
                    false);
            // The start value picks the lowest layer, LayerOption.NotSet, firstBank and false; the
            // id prefix + "PageSelection" with PageRegular and 0 names the first page function
            // added in BuildFunctionGroups.
            var pageSelectionAssignerFunction
                = new UfPageSelectionAssignerFunction(
                    new FunctionId(
                        prefix + "PageSelection",
                        AssignerRegularity.PageRegular,
                        0
                    ),
                    startValue);
            // Passing the swapper below the same swap point strings given to BuildFunctionGroups
            // lets it address the slots that method filled; midiCcOptionSwapPoint here is the
            // counterpart of midiCcLayerSwapPoint there.
            new UfGuiControlsMonitor(pageSelectionAssignerFunction.Id, prefix, layerRegularity, firstBank);

            // UF1 GUI main window group swap
            new UfGuiGroupSwapper(
                configFunctionGroup,
                layerSwapPoint,
                layerOptionSwapPoint,
                softKeyBankSwapPoint,
                layerHeaderLayerOptionSwapPoint,
                midiCcBankSwapPoint,
                midiCcOptionSwapPoint,
                tileRegularity,
                pageSelectionAssignerFunction.Id,
                ufGuiFunctionGroupStore,
                trace);
        }

        /// <summary>
        /// Class-wide trace source at Information level, used for the unhandled tile regularity
        /// error and missing MIDI CC or program change sets; all other messages use the trace
        /// argument.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(UfGuiConfigHelper), SourceLevels.Information);
    }
}
