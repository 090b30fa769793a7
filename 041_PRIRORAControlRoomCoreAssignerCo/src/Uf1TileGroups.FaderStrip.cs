/*
 * Builds the function-group tree for one UF1 layer's fader strip area, picking a HUI layout when
 * layerOption is Hui and an MCU layout for every other option. Both paths walk the layer's virtual
 * MIDI ports and each port's per-DAW-channel regulars, filling one channel-scoped group per
 * channel with an ordered list of function ids. Each id's scope comes from its regularity: Channel
 * uses chanInRecord, Daw uses masterPort or the current port, DawInstance uses the port's DAW,
 * World uses 0, and UfLayer uses layerRegular. The MCU path also builds one layer-wide
 * master-fader group, and the method returns faderStripsGroup.
 */
using PRIRORA.AssignerGroups;
using System.Collections.Immutable;
using PRIRORA.ControlRoomCore.Metering;
using PRIRORA.NetworkTypes;
using static PRIRORA.ControlRoomCore.Daw.LayerToVirtualMidiPortMapper;
using static PRIRORA.AssignerGroups.GroupBuilder;
using PRIRORA.ControlRoomCore.Daw;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    public partial class Uf1TileGroups : GroupBuilder
    {
        /// <summary>
        /// layerRegular scopes every UfLayer group and UfLayer function here. masterPort is the Daw
        /// regular for Flip, AssignPanSur and the master-fader gain. Any option other than Hui
        /// takes the else branch, and that branch puts the option's name into its group names, so
        /// each MCU option gives distinct names.
        /// </summary>
        private FunctionGroup BuildFaderStripFunctionGroup(LayerOption layerOption, int layerRegular, int masterPort)
        {
            // Left unassigned here because each branch below assigns it before the single return
            // at the end.
            FunctionGroup faderStripsGroup;
            if (layerOption == LayerOption.Hui)
            {
                faderStripsGroup = new FunctionGroup("Uf1Tile.Functions.FaderStripArea.Hui",
                    AssignerRegularity.UfLayer, regular: layerRegular);

                // The HUI root holds a blank HuiTrackOrPlugin group and then, after both loops,
                // one NoFunctionId entry. The MCU root has the same two-part shape, with
                // McuTrackOrMaster and a master-fader entry.
                faderStripsGroup.AddBlankFunctionGroup("HuiTrackOrPlugin");

                var huiTrackFaderGroup = new FunctionGroup("HuiTrackFaderFunctions", AssignerRegularity.UfLayer, layerRegular);
                huiTrackFaderGroup.AddBlankFunctionGroup("DawChanSwap");

                // The outer loop takes the virtual MIDI ports in this layer's range, and the inner
                // loop takes each per-DAW-channel regular on that port. One channel group is built
                // per channel, port by port.
                foreach (var midiPort in GetVirtualMidiPortRangeForLayerAndRegularity(layerRegular, AssignerRegularity.UfLayer))
                {
                    foreach (var chanInRecord in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(midiPort))
                    {
                        // The group name is the same for every channel, so only the Channel
                        // regular chanInRecord tells the groups apart.
                        var huiTrackFaderGroupForChannel = new FunctionGroup("HuiTrackFaderFunctions.Uf1Channel",   AssignerRegularity.Channel,  chanInRecord);
                        // This entry is scoped to the DAW by the loop's midiPort, while Flip at
                        // the end of the list uses masterPort. World entries such as
                        // LCDHuiLayoutSubModeNormal use 0, so they are the same for every channel.
                        huiTrackFaderGroupForChannel.AddFunction("HuiVSelLCDTopMode", AssignerRegularity.Daw, midiPort, 0);
                        huiTrackFaderGroupForChannel.AddFunction("VSelOrMuteVSelOrBlank", AssignerRegularity.Channel, chanInRecord);
                        // NoFunctionId and LedOnId calls still take a place in the call sequence.
                        // Removing or adding any call shifts the position of every entry after it.
                        huiTrackFaderGroupForChannel.AddFunction(NoFunctionId);
                        huiTrackFaderGroupForChannel.AddFunction(NoFunctionId);
                        huiTrackFaderGroupForChannel.AddFunction("SendActive", AssignerRegularity.Channel, chanInRecord);
                        huiTrackFaderGroupForChannel.AddFunction("LCDHuiLayoutSubModeNormal", AssignerRegularity.World, 0, 0);
                        huiTrackFaderGroupForChannel.AddFunction("Meter", AssignerRegularity.Channel, chanInRecord);
                        huiTrackFaderGroupForChannel.AddFunction("HuiTrackName", AssignerRegularity.Channel, chanInRecord);
                        huiTrackFaderGroupForChannel.AddFunction("HuiFaderGainOrNoFunction", AssignerRegularity.Channel, chanInRecord);
                        huiTrackFaderGroupForChannel.AddFunction("Uf1HuiLcdLowZoneSendVPotModeOrOff", AssignerRegularity.Channel, chanInRecord);
                        huiTrackFaderGroupForChannel.AddFunction("Uf1ShowIfEnabled.AutoMode", AssignerRegularity.Channel, chanInRecord);
                        huiTrackFaderGroupForChannel.AddFunction("DawAutoStatus", AssignerRegularity.Channel, chanInRecord);
                        huiTrackFaderGroupForChannel.AddFunction("NameValue", AssignerRegularity.Channel, chanInRecord);
                        huiTrackFaderGroupForChannel.AddFunction("LowZoneSubModeColour", AssignerRegularity.World, 0, 0);
                        huiTrackFaderGroupForChannel.AddFunction("VSel", AssignerRegularity.Channel, chanInRecord);
                        huiTrackFaderGroupForChannel.AddFunction("Mute.VSel", AssignerRegularity.Channel, chanInRecord);
                        huiTrackFaderGroupForChannel.AddFunction("RecReady", AssignerRegularity.Channel, chanInRecord);
                        // VPot is added twice here, once before and once after VSelSetDefault. The
                        // MCU list below has the same VPot pair around VSel.
                        huiTrackFaderGroupForChannel.AddFunction("VPot", AssignerRegularity.Channel, chanInRecord);
                        huiTrackFaderGroupForChannel.AddFunction("VSelSetDefault", AssignerRegularity.Channel, chanInRecord);
                        huiTrackFaderGroupForChannel.AddFunction("VPot", AssignerRegularity.Channel, chanInRecord);
                        huiTrackFaderGroupForChannel.AddFunction("UF1 EncoderFineModeRequest", AssignerRegularity.Channel, chanInRecord);
                        huiTrackFaderGroupForChannel.AddFunction("Solo", AssignerRegularity.Channel, chanInRecord);
                        huiTrackFaderGroupForChannel.AddFunction("Mute", AssignerRegularity.Channel, chanInRecord);
                        // The blank SelectButtonSwap group sits between Mute and the touch-sense
                        // entry. The normal and auto select groups built next hold the two choices
                        // for that select button.
                        huiTrackFaderGroupForChannel.AddBlankFunctionGroup("SelectButtonSwap");

                        // In the normal variant the select button gets DawSel. In the auto variant
                        // it gets SetAutoStateSwitch.
                        var huiTrackFaderNormalSelectFunction = new FunctionGroup("HuiTrackFaderNormalSelectFunction.Uf1Channel", AssignerRegularity.Channel, chanInRecord);
                        var huiTrackFaderAutoSelectFunction = new FunctionGroup("HuiTrackFaderAutoSelectFunction.Uf1Channel", AssignerRegularity.Channel, chanInRecord);
                        huiTrackFaderNormalSelectFunction.AddFunction("DawSel", AssignerRegularity.Channel, chanInRecord);
                        huiTrackFaderAutoSelectFunction.AddFunction("SetAutoStateSwitch", AssignerRegularity.Channel, chanInRecord);
                        // These three entries follow the select swap: touch sense, fader gain, and
                        // Flip, which is scoped to masterPort.
                        huiTrackFaderGroupForChannel.AddFunction("LabelRedirect.TouchSense", AssignerRegularity.Channel, chanInRecord);
                        huiTrackFaderGroupForChannel.AddFunction("FaderGain", AssignerRegularity.Channel, chanInRecord);
                        huiTrackFaderGroupForChannel.AddFunction("Flip", AssignerRegularity.Daw, masterPort, 0);
                    }
                }

                // This uses the same port and channel walk as the track groups, but fills a
                // plugin-mode entry list.
                var huiPluginFaderGroup = new FunctionGroup("HuiPluginFaderFunctions", AssignerRegularity.UfLayer, layerRegular);
                huiPluginFaderGroup.AddBlankFunctionGroup("DawChanSwap");
                foreach (var midiPort in GetVirtualMidiPortRangeForLayerAndRegularity(layerRegular, AssignerRegularity.UfLayer))
                {
                    foreach (var chanInRecord in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(midiPort))
                    {
                        var huiPluginFaderGroupForChannel = new FunctionGroup("HuiPluginFaderFunctions.Uf1Channel", AssignerRegularity.Channel, chanInRecord);
                        // Several plugin entries use the UfLayer regularity with layerRegular
                        // instead of the channel. Every channel group of the layer therefore
                        // points at the same layer-wide editor, bypass and compare functions.
                        huiPluginFaderGroupForChannel.AddFunction("LCDTopModeSubModeSpecific", AssignerRegularity.World, 0, 0);
                        // The same layer-scoped bypass-or-compare entry fills two adjacent
                        // positions.
                        huiPluginFaderGroupForChannel.AddFunction("HuiPluginBypassOrCompareInParamMode", AssignerRegularity.UfLayer, layerRegular, 0);
                        huiPluginFaderGroupForChannel.AddFunction("HuiPluginBypassOrCompareInParamMode", AssignerRegularity.UfLayer, layerRegular, 0);
                        huiPluginFaderGroupForChannel.AddFunction(NoFunctionId);
                        huiPluginFaderGroupForChannel.AddFunction(LedOnId);
                        huiPluginFaderGroupForChannel.AddFunction("LCDHuiLayoutSubModePlugin", AssignerRegularity.World, 0, 0);
                        huiPluginFaderGroupForChannel.AddFunction("Meter", AssignerRegularity.Channel, chanInRecord);
                        huiPluginFaderGroupForChannel.AddFunction("HuiTrackName", AssignerRegularity.Channel, chanInRecord);
                        huiPluginFaderGroupForChannel.AddFunction("HuiFaderGainOrNoFunction", AssignerRegularity.Channel, chanInRecord);
                        huiPluginFaderGroupForChannel.AddFunction("LCDLowZoneModeText", AssignerRegularity.World, 0, 0);
                        huiPluginFaderGroupForChannel.AddFunction("Uf1ShowIfEnabled.AutoMode", AssignerRegularity.Channel, chanInRecord);
                        huiPluginFaderGroupForChannel.AddFunction(NoFunctionId);
                        huiPluginFaderGroupForChannel.AddFunction("Uf1HuiPluginEditor.CurScrolledInsert", AssignerRegularity.UfLayer, layerRegular, 0);
                        // This low-zone colour is scoped to the DAW by masterPort, not by the
                        // current port.
                        huiPluginFaderGroupForChannel.AddFunction("Uf1HuiPluginModeLowZoneColour", AssignerRegularity.Daw, masterPort, 0);
                        // Four placeholders keep the following selector and scroller entries at
                        // their positions.
                        huiPluginFaderGroupForChannel.AddFunction(NoFunctionId);
                        huiPluginFaderGroupForChannel.AddFunction(NoFunctionId);
                        huiPluginFaderGroupForChannel.AddFunction(NoFunctionId);
                        huiPluginFaderGroupForChannel.AddFunction(NoFunctionId);
                        huiPluginFaderGroupForChannel.AddFunction("Uf1HuiPluginEditor.Selector", AssignerRegularity.UfLayer, layerRegular, 0);
                        huiPluginFaderGroupForChannel.AddFunction("Uf1HuiPluginEditor.Scroller", AssignerRegularity.UfLayer, layerRegular, 0);
                        huiPluginFaderGroupForChannel.AddFunction(NoFunctionId);
                        huiPluginFaderGroupForChannel.AddFunction("Solo", AssignerRegularity.Channel, chanInRecord);
                        huiPluginFaderGroupForChannel.AddFunction("Mute", AssignerRegularity.Channel, chanInRecord);
                        huiPluginFaderGroupForChannel.AddBlankFunctionGroup("SelectButtonSwap");

                        var huiPluginFaderNormalSelectFunction = new FunctionGroup("HuiPluginFaderNormalSelectFunction.Uf1Channel", AssignerRegularity.Channel, chanInRecord);
                        var huiPluginFaderAutoSelectFunction = new FunctionGroup("HuiPluginFaderAutoSelectFunction.Uf1Channel", AssignerRegularity.Channel, chanInRecord);
                        // In plugin mode the normal select button maps to Insert.SinglePressSwitch
                        // rather than DawSel; the auto variant is the same as in track mode.
                        huiPluginFaderNormalSelectFunction.AddFunction("Insert.SinglePressSwitch", AssignerRegularity.Channel, chanInRecord);
                        huiPluginFaderAutoSelectFunction.AddFunction("SetAutoStateSwitch", AssignerRegularity.Channel, chanInRecord);
                        huiPluginFaderGroupForChannel.AddFunction("LabelRedirect.TouchSense", AssignerRegularity.Channel, chanInRecord);
                        huiPluginFaderGroupForChannel.AddFunction("FaderGain", AssignerRegularity.Channel, chanInRecord);
                        // Where the track list ends with Flip, the plugin list ends with this
                        // layer-scoped compare indicator.
                        huiPluginFaderGroupForChannel.AddFunction("HuiPluginModeShowCompare", AssignerRegularity.UfLayer, layerRegular, 0);
                    }
                }


                // Completes the root's two-part shape after the blank HuiTrackOrPlugin group.
                faderStripsGroup.AddFunction(NoFunctionId);
            }
            else
            {
                // For example, FlipWithMaster gives the name
                // "Uf1Tile.Functions.FaderStripArea.Mcu.FlipWithMaster".
                faderStripsGroup = new FunctionGroup($"Uf1Tile.Functions.FaderStripArea.Mcu.{layerOption}",
                    AssignerRegularity.UfLayer, regular: layerRegular);

                faderStripsGroup.AddBlankFunctionGroup("McuTrackOrMaster");
                // With FlipWithMaster this position gets NoFunctionId. Every other MCU option gets
                // McuShowMasterFader scoped to this layer.
                faderStripsGroup.AddFunction(layerOption == LayerOption.FlipWithMaster ? NoFunctionId : new FunctionId("McuShowMasterFader", AssignerRegularity.UfLayer, layerRegular, 0));

                // The name includes the option so each MCU option yields its own group name.
                var mcuTrackFaderGroup = new FunctionGroup($"McuTrackFaderFunctions.{layerOption}", AssignerRegularity.UfLayer, layerRegular);
                mcuTrackFaderGroup.AddBlankFunctionGroup("DawChanSwap");

                foreach (var midiPort in GetVirtualMidiPortRangeForLayerAndRegularity(layerRegular, AssignerRegularity.UfLayer))
                {
                    foreach (var chanInRecord in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(midiPort))
                    {
                        var mcuTrackFaderGroupForChannel = new FunctionGroup($"McuTrackFaderFunctions.Uf1Channel.{layerOption}", AssignerRegularity.Channel, chanInRecord);
                        mcuTrackFaderGroupForChannel.AddFunction("LCDTopModeTextMode", AssignerRegularity.World, 0, 0);
                        mcuTrackFaderGroupForChannel.AddFunction("AssignPanSur", AssignerRegularity.Daw, masterPort);
                        mcuTrackFaderGroupForChannel.AddFunction("AssignPanSur", AssignerRegularity.Daw, masterPort);
                        // This entry is scoped by DawInstance to the value
                        // GetDawForVirtualMidiPort returns for the current port. It follows the
                        // port being walked rather than masterPort.
                        mcuTrackFaderGroupForChannel.AddFunction("CurrentlySelectedUf1MasterStripSelectedChannel", AssignerRegularity.DawInstance, GetDawForVirtualMidiPort(midiPort), 0);
                        mcuTrackFaderGroupForChannel.AddFunction(LedOnId);
                        mcuTrackFaderGroupForChannel.AddFunction(NoFunctionId);
                        mcuTrackFaderGroupForChannel.AddFunction("Meter", AssignerRegularity.Channel, chanInRecord);
                        // Both CubaseMcuLowerPageRemoved and CubaseMcuUpperPageRemoved get
                        // FaderGainIfNotFlipped here. Every other option, FlipWithMaster included,
                        // gets NoFunctionId.
                        mcuTrackFaderGroupForChannel.AddFunction(layerOption == LayerOption.CubaseMcuLowerPageRemoved || layerOption == LayerOption.CubaseMcuUpperPageRemoved ?
                            new FunctionId("FaderGainIfNotFlipped", AssignerRegularity.Channel, chanInRecord) : NoFunctionId);
                        // Only CubaseMcuLowerPageRemoved selects CubaseMcuUpperPageRemovedLcdText.
                        // CubaseMcuUpperPageRemoved falls to McuUpperLcdText, like the other
                        // options.
                        mcuTrackFaderGroupForChannel.AddFunction(layerOption == LayerOption.CubaseMcuLowerPageRemoved ? "CubaseMcuUpperPageRemovedLcdText" : "McuUpperLcdText", AssignerRegularity.Channel, chanInRecord, 0);
                        mcuTrackFaderGroupForChannel.AddFunction("LCDLowZoneModeVPotBar", AssignerRegularity.World, 0, 0);
                        mcuTrackFaderGroupForChannel.AddFunction(NoFunctionId);
                        mcuTrackFaderGroupForChannel.AddFunction(NoFunctionId);
                        // Only CubaseMcuLowerPageRemoved selects CubaseMcuLowerPageRemovedLcdText.
                        // All other options, CubaseMcuUpperPageRemoved included, get
                        // McuLowerLcdText.
                        mcuTrackFaderGroupForChannel.AddFunction(layerOption == LayerOption.CubaseMcuLowerPageRemoved ? "CubaseMcuLowerPageRemovedLcdText" : "McuLowerLcdText", AssignerRegularity.Channel, chanInRecord, 0);
                        mcuTrackFaderGroupForChannel.AddFunction("LowZoneSubModeColour", AssignerRegularity.World, 0, 0);
                        mcuTrackFaderGroupForChannel.AddFunction(NoFunctionId);
                        mcuTrackFaderGroupForChannel.AddFunction(NoFunctionId);
                        mcuTrackFaderGroupForChannel.AddFunction("RecReady", AssignerRegularity.Channel, chanInRecord);
                        mcuTrackFaderGroupForChannel.AddFunction("VPot", AssignerRegularity.Channel, chanInRecord);
                        mcuTrackFaderGroupForChannel.AddFunction("VSel", AssignerRegularity.Channel, chanInRecord);
                        mcuTrackFaderGroupForChannel.AddFunction("VPot", AssignerRegularity.Channel, chanInRecord);
                        mcuTrackFaderGroupForChannel.AddFunction(NoFunctionId);
                        // Solo and Mute sit at the same positions as in the HUI lists, just before
                        // the select entry.
                        mcuTrackFaderGroupForChannel.AddFunction("Solo", AssignerRegularity.Channel, chanInRecord);
                        mcuTrackFaderGroupForChannel.AddFunction("Mute", AssignerRegularity.Channel, chanInRecord);
                        // This name carries layerRegular as well as the option. With layerRegular
                        // 2 and FlipWithMaster it is
                        // "McuTrackFaderSelectFunction.Uf1Channel.Layer2.FlipWithMaster".
                        FunctionGroup mcuTrackFaderSelectFunction = new FunctionGroup($"McuTrackFaderSelectFunction.Uf1Channel.Layer{layerRegular}.{layerOption}", AssignerRegularity.Channel, chanInRecord);
                        // The select group takes its place in the channel list here, between Mute
                        // and the NoFunctionId. DawSel is then added to the select group, not to
                        // the channel list.
                        mcuTrackFaderGroupForChannel.AddFunctionGroup(mcuTrackFaderSelectFunction);
                        mcuTrackFaderSelectFunction.AddFunction("DawSel", AssignerRegularity.Channel, chanInRecord);
                        mcuTrackFaderGroupForChannel.AddFunction(NoFunctionId);
                        mcuTrackFaderGroupForChannel.AddFunction("FaderGain", AssignerRegularity.Channel, chanInRecord);
                        // FlipWithMaster gets NoFunctionId in the Flip position. Every other
                        // option gets Flip scoped to masterPort, as in the HUI track list.
                        mcuTrackFaderGroupForChannel.AddFunction(layerOption == LayerOption.FlipWithMaster ? NoFunctionId : new FunctionId("Flip", AssignerRegularity.Daw, masterPort));
                    }
                }

                // The master-fader group is built once per layer, outside the channel loops. The
                // bare braces below only limit the scope of its locals.
                var mcuMasterFaderGroup = new FunctionGroup($"McuMasterFaderFunctions.{layerOption}", AssignerRegularity.UfLayer, layerRegular);
                {
                    var mcuMasterFaderGroupForLayer = new FunctionGroup($"McuMasterFaderFunctions.SubGroup.{layerOption}", AssignerRegularity.UfLayer, layerRegular);
                    mcuMasterFaderGroup.AddFunctionGroup(mcuMasterFaderGroupForLayer);
                    // This list follows the channel list position by position. Channel-scoped
                    // entries are replaced by World text functions or NoFunctionId, because the
                    // master strip has no chanInRecord.
                    mcuMasterFaderGroupForLayer.AddFunction("LCDTopModeTextMode", AssignerRegularity.World, 0, 0);
                    mcuMasterFaderGroupForLayer.AddFunction("AssignPanSur", AssignerRegularity.Daw, masterPort, 0);
                    mcuMasterFaderGroupForLayer.AddFunction("AssignPanSur", AssignerRegularity.Daw, masterPort, 0);
                    mcuMasterFaderGroupForLayer.AddFunction("McuMasterFaderChanSlotText", AssignerRegularity.World, 0, 0);
                    mcuMasterFaderGroupForLayer.AddFunction(LedOnId);
                    mcuMasterFaderGroupForLayer.AddFunction(NoFunctionId);
                    mcuMasterFaderGroupForLayer.AddFunction(NoFunctionId);
                    // Only CubaseMcuLowerPageRemoved gets MasterFaderGainIfNotFlipped here.
                    // CubaseMcuUpperPageRemoved gets NoFunctionId, even though its channel strips
                    // get FaderGainIfNotFlipped in the matching position.
                    mcuMasterFaderGroupForLayer.AddFunction(layerOption == LayerOption.CubaseMcuLowerPageRemoved ? new FunctionId("MasterFaderGainIfNotFlipped", AssignerRegularity.Daw, masterPort) : NoFunctionId);
                    mcuMasterFaderGroupForLayer.AddFunction(NoFunctionId);
                    mcuMasterFaderGroupForLayer.AddFunction(NoFunctionId);
                    mcuMasterFaderGroupForLayer.AddFunction(NoFunctionId);
                    mcuMasterFaderGroupForLayer.AddFunction(NoFunctionId);
                    mcuMasterFaderGroupForLayer.AddFunction("McuMasterFaderNameText", AssignerRegularity.World, 0, 0);
                    mcuMasterFaderGroupForLayer.AddFunction("LowZoneSubModeColour", AssignerRegularity.World, 0, 0);
                    // This run of nine placeholders covers the positions that hold RecReady, VPot,
                    // VSel, Solo and Mute in the channel list.
                    mcuMasterFaderGroupForLayer.AddFunction(NoFunctionId);
                    mcuMasterFaderGroupForLayer.AddFunction(NoFunctionId);
                    mcuMasterFaderGroupForLayer.AddFunction(NoFunctionId);
                    mcuMasterFaderGroupForLayer.AddFunction(NoFunctionId);
                    mcuMasterFaderGroupForLayer.AddFunction(NoFunctionId);
                    mcuMasterFaderGroupForLayer.AddFunction(NoFunctionId);
                    mcuMasterFaderGroupForLayer.AddFunction(NoFunctionId);
                    mcuMasterFaderGroupForLayer.AddFunction(NoFunctionId);
                    mcuMasterFaderGroupForLayer.AddFunction(NoFunctionId);
                    {
                        // The master select group is scoped to the layer and holds only a
                        // NoFunctionId. It sits in the position the channel select group uses, but
                        // the master select button has no function.
                        var mcuMasterFaderSelectFunction = new FunctionGroup($"McuMasterFaderSelectFunction.{layerOption}", AssignerRegularity.UfLayer, layerRegular);
                        mcuMasterFaderGroupForLayer.AddFunctionGroup(mcuMasterFaderSelectFunction);
                        mcuMasterFaderSelectFunction.AddFunction(NoFunctionId);
                        mcuMasterFaderGroupForLayer.AddFunction(NoFunctionId);
                        // Unlike the option-dependent entry above, this master gain is added for
                        // every MCU option. It sits in the position FaderGain holds in the channel
                        // list.
                        mcuMasterFaderGroupForLayer.AddFunction("MasterFaderGainIfNotFlipped", AssignerRegularity.Daw, masterPort, 0);
                        mcuMasterFaderGroupForLayer.AddFunction(NoFunctionId);
                    }
                }
            }
            // Both branches have assigned faderStripsGroup by this point; the same variable is
            // returned for HUI and MCU.
            return faderStripsGroup;
        }
    }
}
