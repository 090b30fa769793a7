/*
 * Builds the Nucleus tile assigner network. It runs the shared helper builders first, then creates
 * a set of functions for each regular layer, each virtual MIDI port of that layer, and each DAW
 * channel on that port. Functions are linked by their IDs. Switches combine or choose between
 * other functions. Forwarders read a selector's value as an index and pass it on to one of a
 * listed set of target IDs, and a later stage often names an earlier stage's output as its own
 * target or selector. Last, it adds the chain that opens the NucleusX or PluginMixer GUI page when
 * a layer is selected.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.AssignerGroups;
using PRIRORA.ControlRoomCore.Daw.Functions;
using PRIRORA.ControlRoomCore.Daw.SelectionManagement;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using static PRIRORA.NetworkTypes.AssignerRegularity;
using static PRIRORA.ControlRoomCore.Daw.RegularityUtils;
using HuiMode = PRIRORA.ControlRoomCore.Daw.SelectionManagement.SelectionModeManager.HuiMode;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    public partial class NucleusTileGroups : GroupBuilder
    {
        /// <summary>
        /// The shared builders run before the per-layer loop. The loop only refers to their
        /// functions by ID, and it indexes m_layerOptionIsNoneFunctionIds and
        /// m_huiSelectAssignModeIsPanFunctionIds, so those fields must already hold an entry for
        /// every layer and port index used below.
        /// </summary>
        protected override void BuildHelperFunctions()
        {
            // The Ensure-prefixed calls on UfSharedDawFunctionBuilder come in this order: constant
            // helpers, then general helpers. The coloured HUI V-Pot paging and MCU label adaptor
            // builds follow between this class's own build steps.
            UfSharedDawFunctionBuilder.EnsureConstantHelperFunctionsBuilt();
            UfSharedDawFunctionBuilder.EnsureHelperFunctionsBuilt();
            // The global and tile helper builds come before the enum-to-switch adaptors and
            // current-layer wrappers, matching the order the shared builds are interleaved with.
            BuildGlobalHelperFunctions();
            BuildTileHelperFunctions();
            BuildEnumToSwitchAdaptors();
            UfSharedDawFunctionBuilder.EnsureColouredHuiVPotPagingFunctionsBuilt();
            BuildCurrentLayerWrappers();
            UfSharedDawFunctionBuilder.EnsureMcuLabelAdaptorsBuilt();

            // Each regular layer gets the same set of functions, all addressed by layerIndex on
            // the Layers regularity or by that layer's virtual MIDI ports.
            foreach (var regularLayerIndex in AssignerRegularityHelper.AllRegulars(Layers))
            {
                // Copies the loop value so that every ID built in this iteration uses the same
                // layer number.
                var layerIndex = regularLayerIndex;

                // One select-layer ID on GlobalPort, with function number 0, is shared by the LED
                // adaptor and the validity switch below.
                var selectLayerId = new NetworkFunctionId($"SelectLayer{layerIndex}", GlobalPort, 0);

                // Names the LED function "LED.SelectLayer{n}". The GUI-opening chain at the end of
                // the method reads LED.SelectLayer1 and LED.SelectLayer2 by these names.
                var selectLayerLed = new SwitchToLed(selectLayerId, $"LED.SelectLayer{layerIndex}");
                // Builds SelectLayer{n}IfValid. It chooses between the raw select function and its
                // LED function, using this layer's "layer option is none" function as the
                // selector.
                new TwoToOneSwitch(selectLayerId, new NetworkFunctionId(selectLayerLed.LedFunctionId),
                    new FunctionId($"SelectLayer{layerIndex}IfValid"),
                    m_layerOptionIsNoneFunctionIds[layerIndex]);

                // Every mode but Auto is listed, so LayerSelectionModeIsAutoLatched is driven with
                // the opposite sense of the raw Auto match. The low-zone auto-status selection
                // below depends on this polarity.
                var notAutoSelectionModes = System.Enum.GetValues(typeof(SelectionMode)).Cast<SelectionMode>()
                    .Where(mode => mode != SelectionMode.Auto).ToList();
                // The LED map turns the LED on for every non-Auto mode, so the LED is off only
                // while the layer is in Auto selection mode.
                new EnumToSwitch<SelectionMode>("LayerSelectionMode", Layers, layerIndex, 0,
                    "LayerSelectionModeIsAutoLatched", new[] {"SelA", "SelModeAutoLatch"},
                    notAutoSelectionModes, notAutoSelectionModes.ToDictionary(mode => mode, _ => LedValueEventArgs.On));

                // A single HUI mode function is made per layer. Its ID feeds the send, plugin and
                // channel mode switches below, so all three read the same mode value.
                var huiModeId = new HuiModeGenericFunction("HuiMode", Layers, layerIndex, 0)
                    .GenericAssignerFunction.Id;

                // The send switch reads as true only in SendsPan, with the legend "SEND" and a red
                // sends-only base colour.
                new EnumToSwitch<HuiMode>(huiModeId, "HuiSendMode", new[] {"SEND"}, HuiMode.SendsPan,
                    switchFunctionBaseColour: LedColourType.RedSendsOnly);

                // SendsPan is included among the true states, so plugin mode still reads as
                // selected while sends are showing. The LED dictionary turns the light on only for
                // Plugin itself.
                new EnumToSwitch<HuiMode>(huiModeId, "HuiPluginMode", new[] {"PLUG", "PLUGIN"},
                    new List<HuiMode> {HuiMode.Plugin, HuiMode.SendsPan},
                    new Dictionary<HuiMode, LedValueEventArgs> {{HuiMode.Plugin, LedValueEventArgs.On}},
                    switchFunctionBaseColour: LedColourType.MonarchBlueBackgroundText);

                // Channel mode follows the same pattern as plugin mode: it stays selected through
                // SendsPan but lights only in ChannelView.
                new EnumToSwitch<HuiMode>(huiModeId, "HuiChannelMode", new[] {"CHAN", "CHANNEL"},
                    new List<HuiMode> {HuiMode.ChannelView, HuiMode.SendsPan},
                    new Dictionary<HuiMode, LedValueEventArgs> {{HuiMode.ChannelView, LedValueEventArgs.On}},
                    switchFunctionBaseColour: LedColourType.GreenBackgroundText);

                // This layer's virtual MIDI port range is used both for the flip OR below and,
                // through later calls to the same mapper, for the per-port loop.
                var currentPortRange = LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(layerIndex);

                // LayerFlipActiveLed is true when any VirtualMidiPort{x}.Active in this layer's
                // range is true. For a range of four ports, that makes four inputs to the OR.
                new OrSwitchFunction($"LayerFlipActiveLed",
                    Layers, layerIndex, 0, new[] {"LFlp", "LayerFlip"},
                    currentPortRange.Select(x => new NetworkFunctionId($"VirtualMidiPort{x}.Active")).ToArray(),
                    OrSwitchFunction.SwitchInputBehaviour.InputToFirstFunction);

                // While LayerFlipActiveLed is on, HuiPluginMode.DisableWhenFlipped is switched
                // over to NoFunctionId, so the plugin mode button has no target while the layer is
                // flipped.
                new TwoToOneSwitch(
                    new NetworkFunctionId("HuiPluginMode", Layers, layerIndex),
                    NoFunctionId, new FunctionId("HuiPluginMode.DisableWhenFlipped", Layers, layerIndex, 0),
                    new NetworkFunctionId("LayerFlipActiveLed", Layers, layerIndex));

                // This applies the same flip gating to channel mode, giving
                // HuiChannelMode.DisableWhenFlipped.
                new TwoToOneSwitch(new NetworkFunctionId("HuiChannelMode", Layers, layerIndex),
                    NoFunctionId, new FunctionId("HuiChannelMode.DisableWhenFlipped", Layers, layerIndex, 0),
                    new NetworkFunctionId("LayerFlipActiveLed", Layers, layerIndex));

                // The plugin low-zone forwarders and the HUI plugin control LED are bound only to
                // the first port of the layer's range. For a range starting at port 4, only port 4
                // carries them.
                var firstVirtualMidiPortForLayer = LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(layerIndex).First();

                // Allow special messages to override text zones in plugin mode.

                new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                    new FunctionId("HuiPluginLcdLowZoneVPotBarOrText", DawControlMidiPortPerLayer,
                        firstVirtualMidiPortForLayer, 0),
                    new FunctionId("HuiPluginIsShowingSpecialMessages", DawControlMidiPortPerLayer,
                        firstVirtualMidiPortForLayer, 0),
                    FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
                    new[]
                    {
                        new FunctionId("LCDLowZoneModeVPotBar"),
                        new FunctionId("LCDLowZoneModeText")
                    });

                // Four plugin low-zone text slots, 1 to 4. When HuiPluginIsShowingSpecialMessages
                // is 0, each slot shows HuiPluginEditorVPotText{n} from the first port. When it is
                // 1, the slot shows the layer's Uf8HuiPluginEditorSpecialMessage{n} instead.
                for (var index = 1; index <= 4; index++)
                {
                    // The selector and the first target are addressed per port, while the
                    // special-message target is addressed per layer.
                    new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                        new FunctionId($"HuiPluginLowZoneText{index}", DawControlMidiPortPerLayer,
                            firstVirtualMidiPortForLayer, 0),
                        new FunctionId("HuiPluginIsShowingSpecialMessages", DawControlMidiPortPerLayer,
                            firstVirtualMidiPortForLayer, 0),
                        FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
                        new[]
                        {
                            new FunctionId($"HuiPluginEditorVPotText{index}", DawControlMidiPortPerLayer,
                                firstVirtualMidiPortForLayer, 0),
                            new FunctionId($"Uf8HuiPluginEditorSpecialMessage{index}", Layers,
                                layerIndex, 0)
                        });
                }

                // ### Displaying the top zone #########################################################

                foreach (var portIndex in LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(layerIndex))
                {
                    // CsMute picks the top-zone mode for this port. Index 0 gives
                    // LCDTopModePostPreMode and index 1 gives LCDTopModeMuteMode.
                    new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                        new FunctionId("HuiVSelLCDTopModePostPreOrMute", DawControlMidiPortPerLayer, portIndex, 0),
                        new FunctionId("CsMute", DawControlMidiPortPerLayer, portIndex, 0),
                        FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
                        new[]
                        {
                            new FunctionId("LCDTopModePostPreMode"),
                            new FunctionId("LCDTopModeMuteMode")
                        });

                    // The second stage takes the previous forwarder's output as its index-0
                    // target. When the select-assign-is-pan function reads 0, the post/pre-or-mute
                    // choice is used; when it reads 1, the top zone is switched off.
                    new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                        new FunctionId("HuiVSelLCDTopMode", DawControlMidiPortPerLayer, portIndex, 0),
                        m_huiSelectAssignModeIsPanFunctionIds[portIndex],
                        FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
                        new[]
                        {
                            new FunctionId("HuiVSelLCDTopModePostPreOrMute", DawControlMidiPortPerLayer,
                                portIndex, 0),
                            new FunctionId("LCDTopModeOff")
                        });

                    // This read-only LED is fixed On for the first port of the layer and Off for
                    // every other port. The active and inactive plugin switches below use it to
                    // single out that port.
                    var pluginHuiLedFunction = new ReadonlyLedAssignerFunction("HuiPluginControlEnabled",
                        DawControlMidiPortPerLayer, portIndex, 0, portIndex == firstVirtualMidiPortForLayer
                            ? LedValueEventArgs.On
                            : LedValueEventArgs.Off, new[] {"PCon", "HUI Plugin Control Enabled"});

                    // Active PLUGIN mode is true only when the layer is in HUI plugin mode and
                    // this is the first port. On any other port it stays false.
                    new AndSwitchFunction("ActiveHuiPluginMode",
                        DawControlMidiPortPerLayer, portIndex, 0,
                        new[] {"PLUG", "Active PLUGIN mode"},
                        new NetworkFunctionId[]
                        {
                            new NetworkFunctionId("HuiPluginMode", Layers, layerIndex),
                            new NetworkFunctionId(pluginHuiLedFunction.Id)
                        });

                    // The desired states ask for HuiPluginMode to be off and PCon to be on. So
                    // Inactive PLUGIN mode is true on the first port when plugin mode is not
                    // selected, and false on all other ports.
                    new AndSwitchFunction("InactiveHuiPluginMode",
                        DawControlMidiPortPerLayer, portIndex, 0,
                        new[] {"PLUG", "Inactive PLUGIN mode"},
                        new NetworkFunctionId[]
                        {
                            new NetworkFunctionId("HuiPluginMode", Layers, layerIndex),
                            new NetworkFunctionId(pluginHuiLedFunction.Id)
                        },
                        desiredStates: new[] {false, true});

                    // Four plugin auto-write messages per port. ShowAutoState index 0 gives
                    // DawAutoModeNone, and index 1 gives PluginAutoWrite{n} for this port.
                    for (var messageIndex = 1; messageIndex <= 4; messageIndex++)
                    {
                        // The selector is per layer while the output and the auto-write target are
                        // per port, so every port of a layer follows the same show-auto setting.
                        new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                            new FunctionId($"ShowIfEnabled.PluginAutoWrite{messageIndex}",
                                DawControlMidiPortPerLayer, portIndex, 0),
                            new FunctionId("ShowAutoState", Layers, layerIndex, 0),
                            FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
                            new[]
                            {
                                new FunctionId("DawAutoModeNone"),
                                new FunctionId($"PluginAutoWrite{messageIndex}", DawControlMidiPortPerLayer,
                                    portIndex, 0)
                            });
                    }
                    
                    // These are the DAW channel regulars that belong to this virtual MIDI port.
                    // Each gets its own V-Sel, auto-mode and low-zone chain.
                    foreach (var regularDawControlMidiPort in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(portIndex))
                    {
                        // VSel/VSelOrMute -------------------------------

                        new TwoToOneSwitch(
                            new NetworkFunctionId("VSel", DawControlMidiPortPerChanDaw, regularDawControlMidiPort),
                            new NetworkFunctionId("Mute.VSel", DawControlMidiPortPerChanDaw, regularDawControlMidiPort),
                            new FunctionId("VSelOrMuteVSel", DawControlMidiPortPerChanDaw,
                                regularDawControlMidiPort, 0),
                            new NetworkFunctionId("CsMute", DawControlMidiPortPerLayer, portIndex));

                        // Blank V-Sel when the assign mode isn't pan, since the first input is
                        // inverted, or when sends are active on this channel.
                        var vSelBlank = new OrSwitchFunction("VSelBlank",
                            DawControlMidiPortPerChanDaw, regularDawControlMidiPort, 0, s_vSelBlankLegends,
                            new NetworkFunctionId[]
                            {
                                m_huiSelectAssignModeIsPanFunctionIds[portIndex],
                                new NetworkFunctionId("SendActive", DawControlMidiPortPerChanDaw,
                                    regularDawControlMidiPort)
                            },
                            OrSwitchFunction.SwitchInputBehaviour.InputToFirstFunction,
                            desiredStates: new[] {false, true});

                        // VSelOrMuteVSelOrBlank wraps the V-Sel-or-mute output. When VSelBlank is
                        // on, it switches to NoFunctionId, leaving the control with no target.
                        new TwoToOneSwitch(
                            new NetworkFunctionId("VSelOrMuteVSel", DawControlMidiPortPerChanDaw,
                                regularDawControlMidiPort),
                            new NetworkFunctionId(NoFunctionId),
                            new FunctionId("VSelOrMuteVSelOrBlank", DawControlMidiPortPerChanDaw,
                                regularDawControlMidiPort, 0),
                            new NetworkFunctionId(vSelBlank.Id));

                        // The creator helper builds a further switch named
                        // VSelOrMuteVSelLedOffSwitch between the V-Sel-or-mute function and
                        // LedOffId.
                        TwoToOneSwitchCreator.CreateLockedInputOutputTwoToOneSwitch(
                            new FunctionId("VSelOrMuteVSel", DawControlMidiPortPerChanDaw,
                                regularDawControlMidiPort, 0),
                            LedOffId,
                            new FunctionId("VSelOrMuteVSelLedOffSwitch", DawControlMidiPortPerChanDaw,
                                regularDawControlMidiPort, 0));

                        // Auto/send mode -------------------------------

                        new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                            new FunctionId("NucleusXShowIfEnabled.AutoMode", DawControlMidiPortPerChanDaw,
                                regularDawControlMidiPort, 0),
                            new FunctionId("ShowAutoState", Layers, layerIndex, 0),
                            FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
                            new[]
                            {
                                new FunctionId("DawAutoModeNone"),
                                new FunctionId("AutoMode", DawControlMidiPortPerChanDaw,
                                    regularDawControlMidiPort)
                            });

                        // Stage one of the send low-zone chain: SendActive index 0 gives
                        // LCDLowZoneModeBarText, and index 1 gives LCDLowZoneModeVPotBar.
                        new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                            new FunctionId("HuiSendLowZoneMode", DawControlMidiPortPerChanDaw,
                                regularDawControlMidiPort, 0),
                            new FunctionId("SendActive", DawControlMidiPortPerChanDaw,
                                regularDawControlMidiPort, 0),
                            FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
                            new[]
                            {
                                new FunctionId("LCDLowZoneModeBarText"),
                                new FunctionId("LCDLowZoneModeVPotBar")
                            });

                        // Stage two: because of the inverted polarity, a layer in any mode other
                        // than Auto reads 1 here and shows LCDLowZoneModeAutoStatus. A layer in
                        // Auto reads 0 and falls back to the stage-one send mode.
                        new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                            new FunctionId("HuiLcdLowZoneSendVPotModeOrAutoStatus", DawControlMidiPortPerChanDaw,
                                regularDawControlMidiPort, 0),
                            new FunctionId("LayerSelectionModeIsAutoLatched", Layers, layerIndex, 0),
                            FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
                            new[]
                            {
                                new FunctionId("HuiSendLowZoneMode", DawControlMidiPortPerChanDaw,
                                    regularDawControlMidiPort),
                                new FunctionId("LCDLowZoneModeAutoStatus")
                            });

                        // Stage three: when HuiTrackActive reads 0, the low zone is off whatever
                        // the earlier stages chose. When it reads 1, the stage-two result is
                        // passed through. For example, an active track in Auto with a send active
                        // ends at LCDLowZoneModeVPotBar.
                        new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                            new FunctionId("HuiLcdLowZoneSendVPotModeOrAutoStatusOrOff", DawControlMidiPortPerChanDaw,
                                regularDawControlMidiPort, 0),
                            new FunctionId("HuiTrackActive", DawControlMidiPortPerChanDaw,
                                regularDawControlMidiPort, 0),
                            FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
                            new[]
                            {
                                new FunctionId("LCDLowZoneModeOff"),
                                new FunctionId("HuiLcdLowZoneSendVPotModeOrAutoStatus", DawControlMidiPortPerChanDaw,
                                    regularDawControlMidiPort)
                            });

                        // Top and bottom zone display messages in channel mode -------------------------------

                        new OrSwitchFunction("NameValueShowingTempTextOrPressed",
                            DawControlMidiPortPerChanDaw, regularDawControlMidiPort, 0,
                            new[] {"NVTP", "CM NV Pressed or TempTxt"},
                            new NetworkFunctionId[]
                            {
                                new NetworkFunctionId("NameValueShowingTempDisplayText", DawControlMidiPortPerChanDaw,
                                    regularDawControlMidiPort),
                                new NetworkFunctionId("NameValueHoldExtend", DawControlMidiPortPerChanDaw,
                                    regularDawControlMidiPort)
                            });
                        // Channel-mode LCD zones are active only when a send is active on this
                        // channel and the name/value display is either showing temporary text or
                        // being held.
                        new AndSwitchFunction("ChanModeLcdZonesActive",
                            DawControlMidiPortPerChanDaw, regularDawControlMidiPort, 0,
                            new[] {"CMTV", "CM TopZone TextVis"},
                            new NetworkFunctionId[]
                            {
                                new NetworkFunctionId("SendActive", DawControlMidiPortPerChanDaw,
                                    regularDawControlMidiPort),
                                new NetworkFunctionId("NameValueShowingTempTextOrPressed", DawControlMidiPortPerChanDaw,
                                    regularDawControlMidiPort)
                            });

                        // In channel mode the low zone shows LCDLowZoneModeBarText until
                        // ChanModeLcdZonesActive reads 1, and then it switches to
                        // LCDLowZoneModeVPotBar.
                        new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                            new FunctionId("HuiChannelModeLcdLowZoneMode", DawControlMidiPortPerChanDaw,
                                regularDawControlMidiPort, 0),
                            new FunctionId("ChanModeLcdZonesActive", DawControlMidiPortPerChanDaw,
                                regularDawControlMidiPort, 0),
                            FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
                            new[]
                            {
                                new FunctionId("LCDLowZoneModeBarText"),
                                new FunctionId("LCDLowZoneModeVPotBar")
                            });
                    }
                }
            }

            // Open the NucleusX or PluginMixer GUI on layer select, depending on the layer's layering target.
            foreach (var regularLayer in AssignerRegularityHelper.AllRegulars(Layers))
            {
                // Each layer's GUI opener reads its layering target as an index. Index 0 opens the
                // NucleusX GUI and index 1 opens the PluginMixer GUI, both on the
                // ApplicationFunction port. The openers are named
                // Uf8OpenGuiOnCorrectPageForLayer{n} on GlobalPort, which is how the two
                // forwarders that follow reach them.
                new FunctionForwardingAssignerFunction<EnumValueEventArgs<LayeringTarget>>(
                    $"Uf8OpenGuiOnCorrectPageForLayer{regularLayer}",
                    GlobalPort, 0, 0,
                    new FunctionId("LayeringTargetSelection", Layers, regularLayer, 0),
                    FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
                    new[]
                    {
                        new FunctionId("Open NucleusX GUI", ApplicationFunction, 0, 0),
                        new FunctionId("Open PluginMixer GUI", ApplicationFunction, 0, 0)
                    });
            }

            // Defer layer-triggered plugin GUI open thing to layer 2 and 3 select buttons

            new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                new FunctionId("Uf8LayerSelectedIs2Or3"),
                new FunctionId("LED.SelectLayer2", GlobalPort),
                FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
                new[]
                {
                    new FunctionId("Uf8OpenGuiOnCorrectPageForLayer3", GlobalPort),
                    new FunctionId("Uf8OpenGuiOnCorrectPageForLayer2", GlobalPort)
                });

            // Entry point for opening the GUI on layer select. It reads LED.SelectLayer1 as an
            // index: 0 goes to Uf8LayerSelectedIs2Or3 and 1 goes to the layer 1 opener. That
            // second function then picks layer 2 or 3 from LED.SelectLayer2. With layer 1's LED
            // on, only the layer 1 page opens. Any other layer falls through to the 2-or-3 choice,
            // so a fourth layer would need another stage here.
            new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                new FunctionId("Uf8OpenGuiOnCorrectPageForLayer"),
                new FunctionId("LED.SelectLayer1", GlobalPort),
                FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
                new[]
                {
                    new FunctionId("Uf8LayerSelectedIs2Or3"),
                    new FunctionId("Uf8OpenGuiOnCorrectPageForLayer1", GlobalPort)
                });
        }
    }
}
