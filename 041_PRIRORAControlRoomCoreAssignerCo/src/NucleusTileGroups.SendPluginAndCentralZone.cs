/*
 * Builds assigner function groups for one tile and one layer option in the partial
 * NucleusTileGroups builder. The side-zone method turns a LayerOption into a send/plugin group
 * under the caller's parent group. Per option it picks named functions, NoFunctionId placeholders,
 * blank groups and nested number and misc subgroups. The central-zone method passes the same
 * parent to four per-tile builders in a fixed order. The only state touched is the parent group
 * the caller passes in, and the port-scoped groups here use LayerPage regularity keyed by
 * portNumber.
 */
namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    using PRIRORA.AssignerLib;
    using PRIRORA.AssignerGroups;
    using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;
    using PRIRORA.DisplayUtils;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UtilsLib;

    public partial class NucleusTileGroups : GroupBuilder
    {
        /// <summary>
        /// Adds one entry to parentFuncGroup: a blank group for options that are not DAW based,
        /// otherwise a send/plugin group. In every recognised-option branch that group gets four
        /// slots in order: a number subgroup or blank group, two single functions, then a misc
        /// subgroup or blank group. NoFunctionId entries and blank groups fill the positions that
        /// have no control, so the slot count stays four whatever the option.
        /// </summary>
        private void BuildSideZoneSendPluginFunctionGroups(FunctionGroup parentFuncGroup, int layer, LayerOption layerOption, int portNumber)
        {
            // Non-DAW options still add a blank group, so the parent gains exactly one entry
            // whichever way this goes.
            if (!layerOption.IsDawBased())
            {
                parentFuncGroup.AddBlankFunctionGroup();
                return;
            }

            // The group name ends in the option's string, so each layer option yields a
            // differently named group for the same port.
            var sendPluginGroup = new FunctionGroup("Send/PluginSwitchFunctions" + UfUtils.LayerOptionString(layerOption), AssignerRegularity.LayerPage, portNumber);
            {                
                parentFuncGroup.AddFunctionGroup(sendPluginGroup);

                if (layerOption == LayerOption.Hui)
                {
                    // For Hui the first slot is a named blank group instead of a number subgroup.
                    sendPluginGroup.AddBlankFunctionGroup("NumberSwitches");

                    var huiSendGroup = new FunctionGroup("HuiSendNumberFunctions.Send", AssignerRegularity.LayerPage, portNumber);
                    {
                        huiSendGroup.AddFunction("PressRelease.SendA");
                        huiSendGroup.AddFunction("PressRelease.SendB");
                        huiSendGroup.AddFunction("PressRelease.SendC");
                        huiSendGroup.AddFunction("PressRelease.SendD");
                        huiSendGroup.AddFunction("PressRelease.SendE");
                        huiSendGroup.AddFunction(GroupBuilder.NoFunctionId);
                        huiSendGroup.AddFunction(GroupBuilder.NoFunctionId);
                        huiSendGroup.AddFunction(GroupBuilder.NoFunctionId);
                    }

                    var huiPluginSlotAccessGroup = new FunctionGroup("HuiSendNumberFunctions.Plugin", AssignerRegularity.LayerPage, portNumber);
                    {
                        huiPluginSlotAccessGroup.AddFunction("PluginSlotAccess1");
                        huiPluginSlotAccessGroup.AddFunction("PluginSlotAccess2");
                        huiPluginSlotAccessGroup.AddFunction("PluginSlotAccess3");
                        huiPluginSlotAccessGroup.AddFunction("PluginSlotAccess4");
                        huiPluginSlotAccessGroup.AddFunction("PluginSlotAccess5");
                        huiPluginSlotAccessGroup.AddFunction(GroupBuilder.NoFunctionId);
                        huiPluginSlotAccessGroup.AddFunction(GroupBuilder.NoFunctionId);
                        huiPluginSlotAccessGroup.AddFunction(GroupBuilder.NoFunctionId);
                    }

                    var huiChannelAccessGroup = new FunctionGroup("HuiSendNumberFunctions.Channel", AssignerRegularity.LayerPage, portNumber);
                    {
                        for (var i = 1; i <= 8; ++i)
                        {
                            huiChannelAccessGroup.AddFunction(GroupBuilder.NoFunctionId);
                        }
                    }

                    // Unlike the groups, these two are per layer rather than per port. They fill
                    // the second and third slots.
                    sendPluginGroup.AddFunction("HuiPluginMode.DisableWhenFlipped", AssignerRegularity.Layers, layer, 0);
                    sendPluginGroup.AddFunction("HuiChannelMode.DisableWhenFlipped", AssignerRegularity.Layers, layer, 0);

                    // The fourth slot is also a named blank group, so with the two per-layer
                    // functions Hui has the same four-slot shape as the other options.
                    sendPluginGroup.AddBlankFunctionGroup("MiscSwitches");
                    var huiMiscSendGroup = new FunctionGroup("HuiSendMiscFunctions.Send", AssignerRegularity.LayerPage, portNumber);
                    {
                        huiMiscSendGroup.AddFunction(GroupBuilder.NoFunctionId);
                        huiMiscSendGroup.AddFunction(GroupBuilder.NoFunctionId);
                        huiMiscSendGroup.AddFunction("Flip");
                    }

                    var huiMiscPluginGroup = new FunctionGroup("HuiSendMiscFunctions.Plugin", AssignerRegularity.LayerPage, portNumber);
                    {
                        huiMiscPluginGroup.AddFunction("HuiPluginEditorScrollDown");
                        huiMiscPluginGroup.AddFunction("HuiPluginEditorScrollUp");
                        huiMiscPluginGroup.AddFunction(GroupBuilder.NoFunctionId);
                    }

                    var huiMiscChannelGroup = new FunctionGroup("HuiSendMiscFunctions.Channel", AssignerRegularity.LayerPage, portNumber);
                    {
                        huiMiscChannelGroup.AddFunction(GroupBuilder.NoFunctionId);
                        huiMiscChannelGroup.AddFunction(GroupBuilder.NoFunctionId);
                        huiMiscChannelGroup.AddFunction(GroupBuilder.NoFunctionId);
                    }
                }
                else if ((layerOption == LayerOption.Command8) || (layerOption == LayerOption.System))
                {
                    // Command8 and System share one layout. The loop passes i from 1 to 8 as the
                    // last argument, giving eight ModeNumberLed entries that differ only in that
                    // value.
                    var sendNumberGroup = new FunctionGroup("SendNumberFunctions" + UfUtils.LayerOptionString(layerOption), AssignerRegularity.LayerPage, portNumber);
                    {
                        sendPluginGroup.AddFunctionGroup(sendNumberGroup);
                        for (var i = 1; i <= 8; ++i)
                        {
                            sendNumberGroup.AddFunction("ModeNumberLed", null, null, i);
                        }
                    }

                    // These two single functions take the second and third slots, between the
                    // number subgroup and the misc subgroup.
                    sendPluginGroup.AddFunction("AssignPlugin");
                    sendPluginGroup.AddFunction("ModeChannelLed");

                    var sendMiscGroup = new FunctionGroup("SendMiscFunctions" + UfUtils.LayerOptionString(layerOption), AssignerRegularity.LayerPage, portNumber);
                    {
                        sendPluginGroup.AddFunctionGroup(sendMiscGroup);
                        // Each misc subgroup here has three entries with Flip third; the first two
                        // are placeholders for this option.
                        sendMiscGroup.AddFunction(GroupBuilder.NoFunctionId);
                        sendMiscGroup.AddFunction(GroupBuilder.NoFunctionId);
                        sendMiscGroup.AddFunction("Flip");
                    }
                }
                else if (layerOption == LayerOption.Custom)
                {
                    // Custom lists eight FaderBank functions by name, one per slot, instead of one
                    // function repeated with an index.
                    var sendNumberGroup = new FunctionGroup("SendNumberFunctions" + UfUtils.LayerOptionString(layerOption), AssignerRegularity.LayerPage, portNumber);
                    {
                        sendPluginGroup.AddFunctionGroup(sendNumberGroup);
                        sendNumberGroup.AddFunction("FaderBank1");
                        sendNumberGroup.AddFunction("FaderBank2");
                        sendNumberGroup.AddFunction("FaderBank3");
                        sendNumberGroup.AddFunction("FaderBank4");
                        sendNumberGroup.AddFunction("FaderBank5");
                        sendNumberGroup.AddFunction("FaderBank6");
                        sendNumberGroup.AddFunction("FaderBank7");
                        sendNumberGroup.AddFunction("FaderBank8");
                    }

                    sendPluginGroup.AddFunction("AssignIFxInserts");
                    // The placeholder holds the third slot, so the misc subgroup still lands in
                    // the fourth.
                    sendPluginGroup.AddFunction(GroupBuilder.NoFunctionId);

                    var sendMiscGroup = new FunctionGroup("SendMiscFunctions" + UfUtils.LayerOptionString(layerOption), AssignerRegularity.LayerPage, portNumber);
                    {
                        sendPluginGroup.AddFunctionGroup(sendMiscGroup);
                        sendMiscGroup.AddFunction("ParameterGroupLeft");
                        sendMiscGroup.AddFunction("ParameterGroupRight");
                        sendMiscGroup.AddFunction("Flip");
                    }
                }
                else if (layerOption == LayerOption.VCA)
                {
                    // VCA has no number subgroup, so a blank group holds the first slot and
                    // AssignDevice takes the second.
                    sendPluginGroup.AddBlankFunctionGroup();
                    sendPluginGroup.AddFunction("AssignDevice");
                    sendPluginGroup.AddFunction(GroupBuilder.NoFunctionId);

                    var sendMiscGroup = new FunctionGroup("SendMiscFunctions" + UfUtils.LayerOptionString(layerOption), AssignerRegularity.LayerPage, portNumber);
                    {
                        sendPluginGroup.AddFunctionGroup(sendMiscGroup);
                        sendMiscGroup.AddFunction("ParameterGroupLeft");
                        sendMiscGroup.AddFunction("ParameterGroupRight");
                        sendMiscGroup.AddFunction("Flip");
                    }
                }
                else if (layerOption == LayerOption.RCP)
                {
                    // RCP matches the Command8/System layout and differs only in the first two
                    // misc entries.
                    var sendNumberGroup = new FunctionGroup("SendNumberFunctions" + UfUtils.LayerOptionString(layerOption), AssignerRegularity.LayerPage, portNumber);
                    {
                        sendPluginGroup.AddFunctionGroup(sendNumberGroup);
                        for (var i = 1; i <= 8; ++i)
                        {
                            sendNumberGroup.AddFunction("ModeNumberLed", null, null, i);
                        }
                    }

                    sendPluginGroup.AddFunction("AssignPlugin");
                    sendPluginGroup.AddFunction("ModeChannelLed");

                    var sendMiscGroup = new FunctionGroup("SendMiscFunctions" + UfUtils.LayerOptionString(layerOption), AssignerRegularity.LayerPage, portNumber);
                    {
                        sendPluginGroup.AddFunctionGroup(sendMiscGroup);
                        sendMiscGroup.AddFunction("PreviousDevice");
                        sendMiscGroup.AddFunction("NextDevice");
                        sendMiscGroup.AddFunction("Flip");
                    }
                }
                else if (layerOption == LayerOption.MixerEffect)
                {
                    // MixerEffect keeps all four slots empty: a blank group, two placeholders,
                    // then another blank group.
                    sendPluginGroup.AddBlankFunctionGroup();
                    sendPluginGroup.AddFunction(GroupBuilder.NoFunctionId);
                    sendPluginGroup.AddFunction(GroupBuilder.NoFunctionId);
                    sendPluginGroup.AddBlankFunctionGroup();
                }
                else if (layerOption == LayerOption.MixerEffectSplit || layerOption == LayerOption.MixerEffectStereo)
                {
                    sendPluginGroup.AddBlankFunctionGroup();

                    // Split and Stereo differ only here: Split gets AssignPlugin in the second
                    // slot and Stereo gets a placeholder. Both end with the same placeholder and
                    // misc subgroup.
                    if (layerOption == LayerOption.MixerEffectSplit)
                    {
                        sendPluginGroup.AddFunction("AssignPlugin");
                    }
                    else
                    {
                        sendPluginGroup.AddFunction(GroupBuilder.NoFunctionId);
                    }

                    sendPluginGroup.AddFunction(GroupBuilder.NoFunctionId);

                    var sendMiscGroup = new FunctionGroup("SendMiscFunctions" + UfUtils.LayerOptionString(layerOption), AssignerRegularity.LayerPage, portNumber);
                    {
                        sendPluginGroup.AddFunctionGroup(sendMiscGroup);
                        sendMiscGroup.AddFunction(GroupBuilder.NoFunctionId);
                        sendMiscGroup.AddFunction(GroupBuilder.NoFunctionId);
                        sendMiscGroup.AddFunction("Flip");
                    }
                }
                else
                {
                    // This can happen if the LayerOption is something we don't know about.
                    sendPluginGroup.AddBlankFunctionGroup();
                    // Unlike the recognised options, this branch adds a single blank entry, and
                    // the assert message names the option that reached it.
                    PriroraAssert.Assert(false, $"Send/Plugin group missing for {layerOption}");
                }
            }
        }

        /// <summary>
        /// Hands the same parent group to the fader, encoder, foot-switch and soft-key builders in
        /// that fixed order. The fader builder gets neither layer nor tile, the encoder builder
        /// gets the layer but not the tile, the foot-switch builder gets tile and layer but no
        /// port, and the soft-key builder gets all of them.
        /// </summary>
        private void BuildCentralZoneLayerOptionFunctionGroups(FunctionGroup parentFuncGroup, int tileRegular, int layer, LayerOption layerOption, int portNumber)
        {
            BuildPerTileFaderFunctionGroups(parentFuncGroup, layerOption, portNumber);
            BuildPerTileEncoderFunctionGroups(parentFuncGroup, layer, layerOption, portNumber);
            BuildPerTileFootSwitchFunctionGroups(parentFuncGroup, tileRegular, layer, layerOption);
            BuildPerTileSoftKeySwitchFunctionGroups(parentFuncGroup, tileRegular, layer, layerOption, portNumber);
        }
    }
}
