/*
 * Builds the assigner function groups behind a tile's soft keys for a DAW layer option: the
 * per-tile V-Pot soft key switches, five banks of user soft keys, the V-Pot mode buttons and the
 * selection mode buttons. Each builder creates a named FunctionGroup with the per-tile regularity
 * and the port number, appends it to the caller's parent group, and then adds function ids in a
 * fixed order, so an entry's position is what ties it to a control. Each switch entry takes four
 * consecutive slots, and two small helpers fill those slots. The soft key banks hold placeholders
 * and are registered with matching sets fetched from the shared SoftKeySetStore singleton. Layer
 * options that are not DAW based get blank groups instead.
 */
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.ControlRoomCore.Daw.HuiChannelMode;
using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    public partial class NucleusTileGroups : GroupBuilder
    {
        /// <summary>
        /// Builds the per-tile soft key switch function group for the given LayerOption ('Send', 'Inst', EQ', 'Track', 'Strip', 'Group', 'Marker', 'Nudge', 'SoloClear')
        /// </summary>
        /// <param name="parentFuncGroup">FuncGroup to which to add this function group</param>
        /// <param name="tileRegular">Regularity number for tile 1..n (not 1-based)</param>
        /// <param name="layerOption">The LayerOption to build for</param>
        /// <param name="portNumber">MIDI port number (not 1-based)</param>
        private void BuildPerTileSoftKeySwitchFunctionGroups(FunctionGroup parentFuncGroup, int tileRegular, int layer, LayerOption layerOption, int portNumber)
        {
            // The outer group is appended to the parent before any content is added, so the parent
            // gains this child even when the option is not DAW based and only the blank group
            // below goes into it.
            FunctionGroup vpotSoftKeyFunctionGroup = new FunctionGroup("TileVpotSoftKeyFunctions" + UfUtils.LayerOptionString(layerOption), AssignerRegularity.MosTile_PerTile, portNumber);
            parentFuncGroup.AddFunctionGroup(vpotSoftKeyFunctionGroup);

            // For a non-DAW option the blank group gets a null name and nothing else follows, so
            // the outer group ends up with this one blank child.
            vpotSoftKeyFunctionGroup.AddBlankFunctionGroup(layerOption.IsDawBased() ? "SoftKeyPage" : null);

            if (layerOption.IsDawBased())
            {
                // The name comes from UfUtils.LayerOptionString, so each option gets a distinct
                // name. In the Send case this group only receives a blank 'SendPlugin' child; for
                // every other option it receives the Vpot subgroup built in the else branch.
                FunctionGroup perTileSoftKeyFuncGroup =
                    new FunctionGroup(
                        "TileSoftKeyFunctions.Vpot" + UfUtils.LayerOptionString(layerOption),
                        AssignerRegularity.MosTile_PerTile, portNumber);

                // Send is the only option that gets three HUI-style layouts (send, plugin and
                // channel) instead of a fixed list of top switch assignments.
                if (layerOption == LayerOption.LayerOptionSend)
                {
                    perTileSoftKeyFuncGroup.AddBlankFunctionGroup("SendPlugin");

                    // The DAW channel regulars for this MIDI port are materialised once because
                    // both the send loop and the channel loop walk them; each regular yields one
                    // four-slot switch entry in those two groups.
                    var regulars = RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(portNumber).ToArray();

                    FunctionGroup huiSendFuncGroup =
                        new FunctionGroup(
                            "HuiTileSoftKeyFunctions.Vpot.Send",
                            AssignerRegularity.MosTile_PerTile, portNumber);

                    // Base function in Vsel mode
                    huiSendFuncGroup.AddFunction("HuiVSelLCDTopMode");
                    // Per channel: the VSel/mute switch goes in the first slot, then two empty
                    // slots, then SendActive in the fourth slot, where the other layouts put their
                    // LED id. Both functions use the per-channel DAW regularity keyed by the same
                    // regular.
                    foreach (var regular in regulars)
                    {
                        huiSendFuncGroup.AddFunction("VSelOrMuteVSelOrBlank", AssignerRegularity.GenericFunction_PerChannelDaw, regular);
                        huiSendFuncGroup.AddFunction(GroupBuilder.NoFunctionId);
                        huiSendFuncGroup.AddFunction(GroupBuilder.NoFunctionId);
                        huiSendFuncGroup.AddFunction("SendActive", AssignerRegularity.GenericFunction_PerChannelDaw, regular);
                    }

                    // Unlike the send and channel layouts, the plugin layout has a fixed eight
                    // switch entries, whatever number of channel regulars the port has.
                    FunctionGroup huiPluginFuncGroup =
                        new FunctionGroup(
                            "HuiTileSoftKeyFunctions.Vpot.Plugin",
                            AssignerRegularity.MosTile_PerTile, portNumber);

                    // The leading mode entry uses the global LCD regularity here, whereas the send
                    // and channel layouts lead with HuiVSelLCDTopMode and no regularity.
                    huiPluginFuncGroup.AddFunction("LCDTopModeSubModeSpecific", AssignerRegularity.AllMOsX_AllTilesXEncoders_Global_LCD);
                    // Switches 1 to 4 select a plugin and show editor switch text with the switch
                    // number appended; for example, i = 3 adds 'HuiPluginSelOrNoFunction3' and
                    // 'HuiPluginEditorSwitchTextOrNoFunction3'. Switches 5 and 6 are text only,
                    // for the plugin name and insert info, and switches 7 and 8 put bypass and
                    // compare in both the first and the third slot.
                    for (int i = 1; i <= 8; ++i)
                    {
                        if (i <= 4)
                        {
                            huiPluginFuncGroup.AddFunction("HuiPluginSelOrNoFunction" + i);
                            huiPluginFuncGroup.AddFunction(GroupBuilder.NoFunctionId);
                            huiPluginFuncGroup.AddFunction("HuiPluginEditorSwitchTextOrNoFunction" + i);
                        }
                        else if (i == 5)
                        {
                            huiPluginFuncGroup.AddFunction(GroupBuilder.NoFunctionId);
                            huiPluginFuncGroup.AddFunction(GroupBuilder.NoFunctionId);
                            huiPluginFuncGroup.AddFunction("HuiPluginEditorPluginNameText");
                        }
                        else if (i == 6)
                        {
                            huiPluginFuncGroup.AddFunction(GroupBuilder.NoFunctionId);
                            huiPluginFuncGroup.AddFunction(GroupBuilder.NoFunctionId);
                            huiPluginFuncGroup.AddFunction("HuiPluginEditorInsertInfoText");
                        }
                        else if (i == 7)
                        {
                            huiPluginFuncGroup.AddFunction("PluginBypass");
                            huiPluginFuncGroup.AddFunction(GroupBuilder.NoFunctionId);
                            huiPluginFuncGroup.AddFunction("PluginBypass");
                        }
                        else if (i == 8)
                        {
                            huiPluginFuncGroup.AddFunction("PluginCompare");
                            huiPluginFuncGroup.AddFunction(GroupBuilder.NoFunctionId);
                            huiPluginFuncGroup.AddFunction("PluginCompare");
                        }
                        // This fourth slot is added after whichever branch ran, so each of the
                        // eight switches gets exactly four entries. Unlike the other slots it is
                        // keyed per tile by portNumber.
                        huiPluginFuncGroup.AddFunction("PluginInsertParam", AssignerRegularity.MosTile_PerTile, portNumber);
                    }

                    // The channel layout has the same shape as the send layout: a leading mode
                    // entry, then one four-slot entry per channel regular.
                    FunctionGroup huiChannelFuncGroup =
                        new FunctionGroup(
                            "HuiTileSoftKeyFunctions.Vpot.Channel",
                            AssignerRegularity.MosTile_PerTile, portNumber);

                    huiChannelFuncGroup.AddFunction("HuiVSelLCDTopMode");
                    foreach (int regular in regulars)
                    {
                        string paramName;
                        // A DAW channel regular is first mapped to a parameter regular and then to
                        // a channel-view parameter name. The name is appended to both function
                        // names, and both functions are keyed by the layer with the per-layer DAW
                        // regularity.
                        if (ChannelViewNameEx.TryGetChannelViewParamNameForSwitchRegular(ChannelViewNameEx.MapDawChannelToParamRegular(regular), out paramName))
                        {
                            huiChannelFuncGroup.AddFunction("ChanViewVSelectSwitch" + paramName, AssignerRegularity.GenericFunction_PerLayerDaw, layer);
                            huiChannelFuncGroup.AddFunction(GroupBuilder.NoFunctionId);
                            huiChannelFuncGroup.AddFunction(GroupBuilder.NoFunctionId);
                            huiChannelFuncGroup.AddFunction("ChanViewTopZoneTextVisible" + paramName, AssignerRegularity.GenericFunction_PerLayerDaw, layer);
                        }
                        else
                        {
                            // Channels without a channel-view parameter get three empty slots and
                            // LedOffId. The blank helper further down uses LedOnId instead.
                            huiChannelFuncGroup.AddFunction(GroupBuilder.NoFunctionId);
                            huiChannelFuncGroup.AddFunction(GroupBuilder.NoFunctionId);
                            huiChannelFuncGroup.AddFunction(GroupBuilder.NoFunctionId);
                            huiChannelFuncGroup.AddFunction(GroupBuilder.LedOffId);
                        }
                    }
                }
                else
                {
                    // For every option other than Send, a leading mode entry is followed by eight
                    // four-slot switch entries, giving 33 entries. Each branch below adds exactly
                    // eight, counting blank helper calls, so positions stay aligned across
                    // options.
                    FunctionGroup perTileVpotFuncGroup =
                        new FunctionGroup(
                            "TileSoftKeyFunctions.Vpot." + layerOption,
                            AssignerRegularity.MosTile_PerTile, portNumber);
                    perTileSoftKeyFuncGroup.AddFunctionGroup(perTileVpotFuncGroup);

                    // This mode entry uses the global LCD regularity, so it is not keyed to this
                    // tile or port.
                    perTileVpotFuncGroup.AddFunction("LCDTopModeTextMode", AssignerRegularity.AllMOsX_AllTilesXEncoders_Global_LCD);

                    if (layerOption == LayerOption.LayerOptionInst)
                    {
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "AssignSend");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "AssignInst");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "AssignEQ");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "AssignTrack");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "Group");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "Marker");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "Nudge");
                        // Inst fills seven switches and leaves the eighth blank.
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);

                    }
                    else if (layerOption == LayerOption.LayerOptionEQ)
                    {
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "AssignFxSends");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "AssignEQ");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "AssignStrip");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "AssignVstInstruments");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "NameVal");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "AssignRouting");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "AssignSendsFxIFx1stInsert");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "AssignMasterInsert");
                    }
                    else if (layerOption == LayerOption.LayerOptionTrack)
                    {
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "AssignSend");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "AssignIO");
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                    }
                    else if (layerOption == LayerOption.LayerOptionStrip)
                    {
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "AssignSend");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "AssignInsertBypass");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "AssignTrack");
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                    }
                    else if (layerOption == LayerOption.LayerOptionGroup)
                    {
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "ShowSends");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "ShowCues");
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                    }
                    else if (layerOption == LayerOption.LayerOptionMarker)
                    {
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "ShowAuxGroups");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "ShowAuxBusses");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "ShowMixGroups");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "ShowMixBusses");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "ShowEqStriptools");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "ShowDynStriptools");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "ShowMicPreSection");
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                    }
                    else if (layerOption == LayerOption.LayerOptionNudge)
                    {
                        // Nudge leaves its fifth switch blank between assignments, so a blank
                        // entry is not always at the end of a list.
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "AssignSend");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "ShowDynStriptools");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "AssignEQ");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "AssignTrack");
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "Marker");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "Nudge");
                        AddTopSwitchAssignments(perTileVpotFuncGroup, "SoloClear");
                    }
                    else if (layerOption == LayerOption.LayerOptionSoloClear)
                    {
                        // SoloClear has no top switch assignments; all eight entries are empty
                        // with LED on.
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                        AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                    }
                    else
                    {
                        // An unhandled option is traced as an error but still gets eight blank
                        // switches, so its group has the same size as the handled cases.
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "No V-POT soft key switch assignments for LayerOption {0}", layerOption);
                        for (int i = 0; i < 8; ++i)
                        {
                            AddTopSwitchNoFunctionAssignments(perTileVpotFuncGroup);
                        }
                    }
                }

                // There are five soft key banks per DAW option, matching the five
                // SelectSoftKeyBank entries in the V-Pot mode group. Here i is both part of the
                // group names and the bank number used to look up the soft key set.
                for (int i = 1; i <= 5; ++i)
                {
                    FunctionGroup bankSoftKeyFunctions =
                          new FunctionGroup(
                                "TileSoftKeyFunctions.Bank" + i + UfUtils.LayerOptionString(layerOption),
                                AssignerRegularity.MosTile_PerTile, portNumber);

                    // The inner group is keyed by the tile regular with the per-soft-key-set
                    // regularity rather than by port. Its name also carries the layer, so the same
                    // option on two layers gives two different names.
                    SoftKeyFunctionGroup softKeyFuncGroup =
                          new SoftKeyFunctionGroup(
                                "TileSoftKeyFunctions.Bank" + i +  "SoftKeys" + UfUtils.LayerLayerOptionString(layer, layerOption),
                                AssignerRegularity.Tile_PerSoftKeySet, tileRegular);

                    bankSoftKeyFunctions.AddFunctionGroup(softKeyFuncGroup);

                    // Each bank's group starts with the same global text-mode entry as the V-Pot
                    // layouts, so the four-slot soft key entries begin at the second position.
                    softKeyFuncGroup.AddFunction("LCDTopModeTextMode", AssignerRegularity.AllMOsX_AllTilesXEncoders_Global_LCD);

                    // Each of the eight soft keys takes four slots: function placeholder, colour
                    // placeholder, label, and LED on. The two placeholders carry indexes from
                    // SoftKeySet.GetFunctionIndex and GetColourIndex rather than named functions.
                    for (int soft_key = 1; soft_key <= 8; ++soft_key)
                    {
                        // Function
                        softKeyFuncGroup.AddPlaceholderFunction(SoftKeySet.GetFunctionIndex(soft_key, true));
                        softKeyFuncGroup.AddPlaceholderFunction(SoftKeySet.GetColourIndex(soft_key));
                        softKeyFuncGroup.AddSoftKeyLabelFunction(soft_key);
                        softKeyFuncGroup.AddFunction(LedOnId);
                    }

                    // The set name is derived from the inputs that set this group apart (layer,
                    // layer option, tile regular and bank number), so each bank on each tile looks
                    // up its own set.
                    string softKeySetName = UfGuiSoftKeyHelper.GenerateSoftKeySetName(AssignerRegularity.GenericFunction_PerLayerDaw, layer, layerOption, AssignerRegularity.Tile_PerSoftKeySet, tileRegular, i);
                    SoftKeySet softKeySet = Singleton<SoftKeySetStore>.Instance.GetSoftKeySet(softKeySetName);
                    // A missing set is only traced, and the loop moves on to the next bank, so
                    // this bank's group is not registered with any set.
                    if (null == softKeySet)
                    {
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "Failed to find SoftKeySet for Uf8 '" + softKeySetName + "'");
                    }
                    else
                    {
                        // The group is registered with its set only after all of its slots have
                        // been added, which ties the filled placeholder slots to that set.
                        softKeySet.RegisterFunctionReplacer(softKeyFuncGroup);
                    }
                }
            }
        }

        /// <summary>
        /// Fills one switch entry with no function in the first three slots and LED on in the
        /// fourth; used to pad layouts out to eight switches.
        /// </summary>
        private void AddTopSwitchNoFunctionAssignments(FunctionGroup functionGroup)
        {
            functionGroup.AddFunction(GroupBuilder.NoFunctionId);
            functionGroup.AddFunction(GroupBuilder.NoFunctionId);
            functionGroup.AddFunction(GroupBuilder.NoFunctionId);
            functionGroup.AddFunction(GroupBuilder.LedOnId);
        }

        /// <summary>
        /// Fills one switch entry with the named function in both the first and third slots, an
        /// empty second slot and LED on in the fourth; for example, 'Marker' gives Marker, none,
        /// Marker, LedOn.
        /// </summary>
        private void AddTopSwitchAssignments(FunctionGroup functionGroup, string switchFunctionName)
        {
            functionGroup.AddFunction(switchFunctionName);
            functionGroup.AddFunction(GroupBuilder.NoFunctionId);
            functionGroup.AddFunction(switchFunctionName);
            functionGroup.AddFunction(GroupBuilder.LedOnId);
        }

        /// <summary>
        /// Builds the V-Pot modes function group for the given LayerOption ('Send', 'Inst', EQ', 'Track', 'Strip', 'Group', 'Marker', 'Nudge', 'SoloClear')
        /// </summary>
        /// <param name="parentFunctionGroup">FuncGroup to which to add this function group</param>
        /// <param name="layerOption">The LayerOption to build for</param>
        /// <param name="portNumber">MIDI port number (not 1-based)</param>
        private void BuildVpotModeFunctionGroups(FunctionGroup parentFunctionGroup, LayerOption layerOption, int portNumber)
        {
            // Only DAW-based options have V-Pot modes.
            if (!layerOption.IsDawBased())
            {
                // The blank group is added before the assertion and the method returns after it,
                // so the parent still gains one child here if execution continues past the
                // failure.
                parentFunctionGroup.AddBlankFunctionGroup();
                PriroraAssert.Fail(string.Format("BuildVpotModeFunctionGroups: unsupported layerOption {0}", layerOption));
                return;
            }

            // The mode group holds eight entries in order: the V-Pot select, five bank selects, a
            // pan entry and one option-specific function.
            FunctionGroup vpotModeFuncGroup = new FunctionGroup("VPotModeFunctions" + UfUtils.LayerOptionString(layerOption), AssignerRegularity.MosTile_PerTile, portNumber);
            parentFunctionGroup.AddFunctionGroup(vpotModeFuncGroup);
            // Send uses a combined select/mute function keyed per tile by port; every other option
            // uses a global select function that is not tied to this port.
            vpotModeFuncGroup.AddFunction(layerOption == LayerOption.LayerOptionSend
                                          ? new NetworkFunctionId("Combined_SelectSoftKeyVPot_CsMute", AssignerRegularity.MosTile_PerTile, portNumber)
                                          : new NetworkFunctionId("SelectSoftKeyVPot", AssignerRegularity.AllMOsX_AllTilesXEncoders_Global_LCD));

            // Bank numbers 1 to 5 match the five soft key banks built per tile.
            for (int i = 1; i <= 5; ++i)
            {
                vpotModeFuncGroup.AddFunction("SelectSoftKeyBank" + i, AssignerRegularity.AllMOsX_AllTilesXEncoders_Global_LCD);
            }

            // The pan entry depends on the protocol family: Pan for HUI, AssignPanSur for MCU, and
            // an empty slot for any other DAW-based option, so the slot exists in every case.
            if (layerOption.IsHuiBased())
            {
                vpotModeFuncGroup.AddFunction("Pan");
            }
            else if (layerOption.IsMcuBased())
            {
                vpotModeFuncGroup.AddFunction("AssignPanSur");
            }
            else
            {
                vpotModeFuncGroup.AddFunction(NoFunctionId);
            }

            // The last entry is chosen per option. For example, EQ, Group, Nudge and SoloClear all
            // get EdShift, and Inst and Marker both get EdAlt; unlisted options get an empty slot,
            // so the group still has eight entries.
            switch (layerOption)
            {
                case LayerOption.LayerOptionSend:
                    vpotModeFuncGroup.AddFunction("UF8 SwitchFineMode");
                    break;
                case LayerOption.LayerOptionInst:
                case LayerOption.LayerOptionMarker:
                    vpotModeFuncGroup.AddFunction("EdAlt");
                    break;
                case LayerOption.LayerOptionEQ:
                case LayerOption.LayerOptionGroup:
                case LayerOption.LayerOptionNudge:
                case LayerOption.LayerOptionSoloClear:
                    vpotModeFuncGroup.AddFunction("EdShift");
                    break;
                case LayerOption.LayerOptionTrack:
                    vpotModeFuncGroup.AddFunction("LaunchScene");
                    break;
                case LayerOption.LayerOptionStrip:
                    vpotModeFuncGroup.AddFunction("SoloClear");
                    break;
                default:
                    vpotModeFuncGroup.AddFunction(NoFunctionId);
                    break;
            }
        }

        /// <summary>
        /// Builds a Mode Select function group for the given LayerOption ('Send', 'Inst', EQ', 'Track', 'Strip', 'Group', 'Marker', 'Nudge', 'SoloClear')
        /// </summary>
        /// <param name="parentFuncGroup">FuncGroup to which to add this function group</param>
        /// <param name="layerOption">The LayerOption to build for</param>
        /// <param name="portNumber">MIDI port number (not 1-based)</param>
        private void BuildSelectionModeFunctionGroups(FunctionGroup parentFuncGroup, LayerOption layerOption, int portNumber)
        {
            // Same guard as the V-Pot mode builder: a non-DAW option adds one blank group, asserts
            // and returns.
            if (!layerOption.IsDawBased())
            {
                parentFuncGroup.AddBlankFunctionGroup();
                PriroraAssert.Fail(string.Format("BuildSelectionModeFunctionGroups: unsupported layerOption {0}", layerOption));
                return;
            }

            FunctionGroup selectionModeFunctionGroup =
                new FunctionGroup("SelectionModeFunctions" + UfUtils.LayerOptionString(layerOption), AssignerRegularity.MosTile_PerTile, portNumber);
            parentFuncGroup.AddFunctionGroup(selectionModeFunctionGroup);

            // Three entries in fixed order: normal, record, then auto or an empty slot.
            selectionModeFunctionGroup.AddFunction("NormalModeSwitch");
            selectionModeFunctionGroup.AddFunction("RecordModeSwitch");
            // Only Send and Inst get an auto mode switch. Every other DAW-based option keeps the
            // third slot empty, so the group size stays the same.
            if (layerOption == LayerOption.LayerOptionSend || layerOption == LayerOption.LayerOptionInst)
            {
                selectionModeFunctionGroup.AddFunction("AutoModeSwitch");
            }
            else
            {
                selectionModeFunctionGroup.AddFunction(NoFunctionId);
            }
        }
    }
}
