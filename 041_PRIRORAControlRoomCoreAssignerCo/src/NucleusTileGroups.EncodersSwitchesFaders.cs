/*
 * Builds the function groups that a nucleus tile's encoders, switches, faders and foot switch
 * expose for one DAW control port and layer, attaching each new group under a parent group
 * supplied by the caller. Encoder and fader groups get one run of slots per DAW channel regular of
 * the port, a fixed number of functions per strip (four for encoders, two or three for faders).
 * That fixed count keeps every strip's slots at the same offsets. MCU encoder groups and non-HUI
 * fader groups are cached per port in static dictionaries, so every layer and tile on a port
 * shares one instance. A blank eight-strip encoder group is built once and kept statically. Foot
 * switch groups start as placeholders and are then registered with a soft key set found by a
 * generated name.
 */
using System.Diagnostics;

using PRIRORA.AssignerLib;
using PRIRORA.AssignerGroups;
using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.ControlRoomCore.Daw.HuiChannelMode;
using PRIRORA.ControlRoomCore.Metering;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    public partial class NucleusTileGroups : GroupBuilder
    {
        /// <summary>
        /// Adds one "EncoderFunctions" group, suffixed by the layer option string, to the parent,
        /// then fills it according to the layer option: HUI, MCU-based or Ableton Live 10.
        /// </summary>
        private void BuildPerTileEncoderFunctionGroups(FunctionGroup parentFuncGroup, int layer, LayerOption layerOption, int portNumber)
        {
            // For a non-DAW option the parent still gets one blank child for this call before the
            // assertion fires and the method returns.
            if (!layerOption.IsDawBased())
            {
                parentFuncGroup.AddBlankFunctionGroup();
                PriroraAssert.Fail($"BuildPerTileEncoderFunctionGroups: unsupported layerOption {layerOption}");
                return;
            }

            var encoderFunctions = new FunctionGroup($"EncoderFunctions{UfUtils.LayerOptionString(layerOption)}", AssignerRegularity.GroupMode, portNumber);
            parentFuncGroup.AddFunctionGroup(encoderFunctions);

            if (layerOption == LayerOption.HuiMcuAssigner)
            {
                // On the HUI path, the only child added to encoderFunctions in this method is this
                // blank "SendPlugin" group.
                encoderFunctions.AddBlankFunctionGroup("SendPlugin");
                //for Send mode / not over layer or tile - this has no strips
                {
                    var huiSendModeEncoderFunctionGroup = new FunctionGroup("HuiEncoderFunctions.SendMode", AssignerRegularity.GroupMode, portNumber);
                    huiSendModeEncoderFunctionGroup.AddBlankFunctionGroup("Blankable");

                    //per-fader in layer
                    var huiSendModeStripEncodersFunctionGroup = new FunctionGroup("HuiEncoderFunctions.Strips.SendMode", AssignerRegularity.GroupMode, portNumber);
                    // Each strip gets four slots in a fixed order: select-default, pot, fine-mode
                    // request, pot again. This is the same four-per-strip shape as the blank
                    // strips group further down.
                    foreach (var regular in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(portNumber))
                    {
                        huiSendModeStripEncodersFunctionGroup.AddFunction("VSelSetDefault",   AssignerRegularity.MouseRegular, regular);
                        huiSendModeStripEncodersFunctionGroup.AddFunction("VPot", AssignerRegularity.MouseRegular, regular);
                        huiSendModeStripEncodersFunctionGroup.AddFunction("UF8 EncoderFineModeRequest",   AssignerRegularity.MouseRegular, regular);
                        huiSendModeStripEncodersFunctionGroup.AddFunction("VPot", AssignerRegularity.MouseRegular, regular);
                    }
                }

                //channel mode - need two layers of strips: first is generic set, second per strip
                {
                    var huiChanModeEncoderFunctionGroup = new FunctionGroup("HuiEncoderFunctions.ChanMode", AssignerRegularity.GroupMode, portNumber);
                    var huiChanModeStripEncodersFunctionGroup = new FunctionGroup("HuiEncoderFunctions.Strips.ChanMode", AssignerRegularity.GroupMode, portNumber);
                    huiChanModeEncoderFunctionGroup.AddFunctionGroup(huiChanModeStripEncodersFunctionGroup);

                    //per-fader in layer
                    foreach (var regular in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(portNumber))
                    {
                        // The strip's regular is mapped to a channel-view section. If that section
                        // has an encoder parameter name, the four slots become push, encoder,
                        // touch and encoder functions for that parameter. These are keyed by
                        // GroupModeDaw and the layer rather than by the strip's regular.
                        var sectionName = ChannelViewNameEx.MapDawChannelToParamRegular(regular);
                        string paramName;
                        if (ChannelViewNameEx.TryGetChannelViewParamNameForEncoderRegular(sectionName, out paramName))
                        {
                            huiChanModeStripEncodersFunctionGroup.AddFunction("ChanViewVPotPush" + paramName, AssignerRegularity.GroupModeDaw, layer); 
                            huiChanModeStripEncodersFunctionGroup.AddFunction("ChanViewVPotEncoder" + paramName, AssignerRegularity.GroupModeDaw, layer); 
                            huiChanModeStripEncodersFunctionGroup.AddFunction("ChanViewVPotTouch" + paramName, AssignerRegularity.GroupModeDaw, layer); 
                            huiChanModeStripEncodersFunctionGroup.AddFunction("ChanViewVPotEncoder" + paramName, AssignerRegularity.GroupModeDaw, layer); 
                        }
                        else
                        {                            
                            // Strips with no channel-view parameter still take four empty slots,
                            // so later strips keep their offsets.
                            huiChanModeStripEncodersFunctionGroup.AddFunction(NoFunctionId);
                            huiChanModeStripEncodersFunctionGroup.AddFunction(NoFunctionId);
                            huiChanModeStripEncodersFunctionGroup.AddFunction(NoFunctionId);
                            huiChanModeStripEncodersFunctionGroup.AddFunction(NoFunctionId);
                        }
                    }

                }

                //plugin mode
                {
                    var huiPluginModeEncoderFunctionGroup = new FunctionGroup("HuiEncoderFunctions.PluginMode", AssignerRegularity.GroupMode, portNumber);
                    var huiPluginModeStripEncodersFunctionGroup = new FunctionGroup("HuiEncoderFunctions.Strips.PluginMode", AssignerRegularity.GroupMode, portNumber);
                    huiPluginModeEncoderFunctionGroup.AddFunctionGroup(huiPluginModeStripEncodersFunctionGroup);

                    //per-fader in layer - all are synambiguous, so no regulars needed
                    for (int i = 1; i <= 8; i++)
                    {
                        if (i <= 4)
                        {
                            huiPluginModeStripEncodersFunctionGroup.AddFunction(NoFunctionId);
                            huiPluginModeStripEncodersFunctionGroup.AddFunction("PluginVPot" + i);
                            huiPluginModeStripEncodersFunctionGroup.AddFunction(NoFunctionId);
                            huiPluginModeStripEncodersFunctionGroup.AddFunction("PluginVPot" + i);
                        }
                        else if (i == 8)
                        {
                            huiPluginModeStripEncodersFunctionGroup.AddFunction(NoFunctionId);
                            huiPluginModeStripEncodersFunctionGroup.AddFunction("PluginScroll"); 
                            huiPluginModeStripEncodersFunctionGroup.AddFunction(NoFunctionId);
                            huiPluginModeStripEncodersFunctionGroup.AddFunction(NoFunctionId);
                        }
                        else
                        {
                            huiPluginModeStripEncodersFunctionGroup.AddFunction(NoFunctionId);
                            huiPluginModeStripEncodersFunctionGroup.AddFunction(NoFunctionId);
                            huiPluginModeStripEncodersFunctionGroup.AddFunction(NoFunctionId);
                            huiPluginModeStripEncodersFunctionGroup.AddFunction(NoFunctionId);
                        }
                    }
                }
            }
            else if(layerOption.IsMcuBased())
            {
                FunctionGroup fe;

                // The first call for a port builds the group and stores it. Later calls, for any
                // layer or tile on that port, get the same instance back, so it is added to
                // several parents.
                if (!s_portMcuEncoderFunctionGroups.TryGetValue(portNumber, out fe))
                {
                    fe = new FunctionGroup("McuEncoderFunctions.SubGroup", AssignerRegularity.GroupMode, portNumber);
                    
                    //per-fader in layer
                    var mcuEncoderFunctionGroup = new FunctionGroup("McuEncoderFunctions.Strips", AssignerRegularity.GroupMode, portNumber);
                    fe.AddFunctionGroup(mcuEncoderFunctionGroup);
                    foreach (var regular in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(portNumber))
                    {
                        //selector (100% dedicated) 
                        mcuEncoderFunctionGroup.AddFunction("VSel", AssignerRegularity.MouseRegular, regular);
                        // Per strip: "VSel" as selector, "VPot", an empty third slot, and "VPot"
                        // again in the fourth slot.
                        mcuEncoderFunctionGroup.AddFunction("VPot", AssignerRegularity.MouseRegular, regular);
                        mcuEncoderFunctionGroup.AddFunction(NoFunctionId);
                        mcuEncoderFunctionGroup.AddFunction("VPot", AssignerRegularity.MouseRegular, regular);
                    }

                    s_portMcuEncoderFunctionGroups[portNumber] = fe;
                }

                // For Ableton Live 10 the shared port group is added under the name
                // "AbletonLiveVPotMode". Other MCU-based options add it with no name.
                if (layerOption == LayerOption.AbletonLive10)
                {
                    encoderFunctions.AddFunctionGroup(fe, "AbletonLiveVPotMode");

                    // The Ableton IO mode strips mirror the MCU layout, except the second slot
                    // uses "VPot.Slow" in place of "VPot".
                    var abletonEncoderFunctionGroup = new FunctionGroup("AbletonIoModeEncoderFunctions.SubGroup", AssignerRegularity.GroupMode, portNumber);
                    
                    //per-fader encoder/VSel in layer
                    var abletonStripEncoderFunctionGroup = new FunctionGroup("AbletonIoModeEncoderFunctions.Strips", AssignerRegularity.GroupMode, portNumber);
                    abletonEncoderFunctionGroup.AddFunctionGroup(abletonStripEncoderFunctionGroup);
                    foreach (var regular in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(portNumber))
                    {
                        //selector (100% dedicated - uses a call to slow down VolumeEncoder) 
                        abletonStripEncoderFunctionGroup.AddFunction("VSel", AssignerRegularity.MouseRegular, regular);
                        abletonStripEncoderFunctionGroup.AddFunction("VPot.Slow", AssignerRegularity.MouseRegular, regular);
                        abletonStripEncoderFunctionGroup.AddFunction(NoFunctionId);
                        abletonStripEncoderFunctionGroup.AddFunction("VPot", AssignerRegularity.MouseRegular, regular);
                    }
                }
                else
                {
                    encoderFunctions.AddFunctionGroup(fe);
                }
            }
            else
            {
                // Reached only for a DAW-based option that is neither HUI nor MCU-based. Here
                // encoderFunctions is already attached, so the parent gets both that group and
                // this blank one.
                parentFuncGroup.AddBlankFunctionGroup();
                PriroraAssert.Fail($"Cannot make an encoder group for unknown layer option {layerOption}");
            }

            {
                // Built lazily on the first call: eight strips of four empty slots each, 32 in
                // all. Base regularity and no port number mean a single instance serves every
                // port.
                if (s_blankEncodersStripsFunctionGroup == null)
                {
                    var blankEncoderFunctionGroup = new FunctionGroup("EncoderFunctions.Strips.Blank", AssignerRegularity.Base);
                    for (int i = 0; i < 8; i++)
                    {
                        blankEncoderFunctionGroup.AddFunction(NoFunctionId);
                        blankEncoderFunctionGroup.AddFunction(NoFunctionId);
                        blankEncoderFunctionGroup.AddFunction(NoFunctionId);
                        blankEncoderFunctionGroup.AddFunction(NoFunctionId);
                    }
                    s_blankEncodersStripsFunctionGroup = blankEncoderFunctionGroup;
                }
            }
        }
        
        /// <summary>
        /// The central zone on a port gets the same switch groups as a tile.
        /// </summary>
        private void BuildCentralZonePortFunctionGroups(FunctionGroup parentFuncGroup, int portNumber)
        {
            BuildPerTileSwitchFunctionGroups(parentFuncGroup, portNumber);
        }

        
        /// <summary>
        /// Adds a "SwitchFunctions" group with a blank "SelectionMode" child to the parent.
        /// </summary>
        private void BuildPerTileSwitchFunctionGroups(FunctionGroup parentFuncGroup, int portNumber)
        {
            var buttonFunctionGroup = new FunctionGroup("SwitchFunctions", AssignerRegularity.GroupMode, portNumber);
            parentFuncGroup.AddFunctionGroup(buttonFunctionGroup);
            buttonFunctionGroup.AddBlankFunctionGroup("SelectionMode");

            // Receives only the port number, not the parent group built above.
            BuildStripSwitchesFunctionGroups(portNumber);
        }

        
        /// <summary>
        /// Adds one fader group to the parent. HUI gets a new group on every call; other DAW
        /// options reuse a group cached per port.
        /// </summary>
        private void BuildPerTileFaderFunctionGroups(FunctionGroup parentFuncGroup, LayerOption layerOption, int portNumber)
        {
            if (!layerOption.IsDawBased())
            {
                parentFuncGroup.AddBlankFunctionGroup();
                PriroraAssert.Fail($"BuildPerTileFaderFunctionGroups: unsupported layerOption {layerOption}");
                return;
            }

            if (layerOption == LayerOption.HuiMcuAssigner)
            {
                // Per strip: a touch-sense label redirect, then fader gain, plus an empty PFL slot
                // when the backstop PFL option is on. That gives two or three slots per strip.
                var huiFaderFunctionGroup = new FunctionGroup("HuiFaderFunctions", AssignerRegularity.GroupMode, portNumber);

                //per-fader in layer
                foreach (int regular in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(portNumber))
                {
                    huiFaderFunctionGroup.AddFunction("LabelRedirect.TouchSense", AssignerRegularity.MouseRegular, regular);
                    huiFaderFunctionGroup.AddFunction("FaderGain", AssignerRegularity.MouseRegular, regular);

                    // This option is read on every HUI call, so the HUI layout follows the
                    // option's current value.
                    if (Options.Options.HasBackstopPfl)
                    {
                        huiFaderFunctionGroup.AddFunction(NoFunctionId); //Blank PFL
                    }
                }
                parentFuncGroup.AddFunctionGroup(huiFaderFunctionGroup);
            }
            else
            {
                FunctionGroup portGroup;
                // The cached group takes its layout from the option value at the time of the first
                // build for the port. Later calls reuse that layout even if HasBackstopPfl
                // changes.
                if (!s_portFaderFunctionGroups.TryGetValue(portNumber, out portGroup))
                {
                    portGroup = new FunctionGroup("FaderFunctions", AssignerRegularity.GroupMode, portNumber);
                    s_portFaderFunctionGroups[portNumber] = portGroup;

                    foreach (int regular in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(portNumber))
                    {
                        // The first slot is left empty where the HUI layout has its touch-sense
                        // redirect, so fader gain stays second in both layouts.
                        portGroup.AddFunction(NoFunctionId); //Blank Select
                        portGroup.AddFunction("FaderGain", AssignerRegularity.MouseRegular, regular);

                        if (Options.Options.HasBackstopPfl)
                        {
                            portGroup.AddFunction(NoFunctionId); //Blank PFL
                        }
                    }
                }
                parentFuncGroup.AddFunctionGroup(portGroup);
            }
        }
        
        /// <summary>
        /// Build FuncGroups as encountered - do not pre-emptively build all Tiles.
        /// </summary>
        private void BuildPerTileFootSwitchFunctionGroups(FunctionGroup parentFuncGroup, int tileRegular, int layer, LayerOption layerOption)
        {
            // The prefix names both the function group and the suffix of the soft key set looked
            // up below, so the two names must stay in step.
            var prefix = "FootSwitch";

            //Create FuncGroup + Actionlist, label: FootSwitchFunctions[Layer]
            var softKeyFunctionGroup = new SoftKeyFunctionGroup(
                prefix + "Functions" + UfUtils.LayerLayerOptionString(layer, layerOption),
                AssignerRegularity.SoftKey,
                tileRegular);
            // The group is named "FootSwitchFunctions" followed by the layer and layer-option
            // string. Its regularity is SoftKey, keyed by the tile's regular.
            parentFuncGroup.AddFunctionGroup(softKeyFunctionGroup);

            //Throw in some placeholders
            softKeyFunctionGroup.AddPlaceholderFunction(1);
            // Placeholders are added for functions 1 and 2 only.
            softKeyFunctionGroup.AddPlaceholderFunction(2);

            //Find the matching SoftKeySet:
            var keySetName = UfGuiSoftKeyHelper.GenerateRelatedSoftKeySetName(
                layerRegularity:      AssignerRegularity.GroupModeDaw,
                layerRegular:         layer,
                layerOption:          layerOption,
                tileRegularity:       AssignerRegularity.LogitonixTileRegularity,
                tileRegular:          tileRegular,
                relatedSoftKeySuffix: prefix);
            // The set name is generated from the layer (GroupModeDaw), the layer option, the tile
            // regular and the "FootSwitch" suffix. The tile regular uses the tile regularity of
            // the soft key scheme.
            var keySet = Singleton<SoftKeySetStore>.Instance.GetSoftKeySet(keySetName);
            // If no set matches, an error is traced and the group stays attached with only its two
            // placeholders, never registered as a function replacer.
            if (keySet == null)
            {
                s_trace.TraceEvent(TraceEventType.Error,
                    "Failed to find SoftKeySet '" + keySetName + "'");
                return;
            }
            //and register it as a function replacer
            keySet.RegisterFunctionReplacer(softKeyFunctionGroup);
        }        
    }
}
