/*
 * Builds trees of assigner function groups for three areas of a control surface: the navigation
 * zone (encoder modes, transport and cursor keys), the LCD rows of each channel strip, and the
 * strip switches. Each function's place in its group is its row, so NoFunctionId, LedOffId and
 * LedOnId fill unused slots and keep later rows at fixed positions. Most groups are keyed by the
 * DAW control port number or by a channel index. The navigation and LCD builders first reject
 * layer options that are not DAW based. Two static groups are built on the first navigation call
 * and reused by every later call.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.ControlRoomCore.Daw.HuiChannelMode;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System.Linq;
using System.Text;
using LayerOption = PRIRORA.NetworkTypes.LayerOption;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    public partial class NucleusTileGroups : GroupBuilder
    {
        /// <summary>
        /// Adds one navigation group to the parent for this layer option and port, then fills it
        /// row by row. Child groups are attached before they are filled, so their order among
        /// siblings follows the order of the AddFunctionGroup calls, not the order in which they
        /// are filled.
        /// </summary>
        private void BuildNavigationZoneFunctionGroups(FunctionGroup parentFuncGroup, int layer, LayerOption layerOption, int portNumber)
        {
            // For a non-DAW option, a blank group still takes the parent's slot so later sibling
            // groups keep their positions. The assert then reports the option, and the method
            // returns before anything else is added.
            if (!layerOption.IsDawBased())
            {
                parentFuncGroup.AddBlankFunctionGroup();
                PriroraAssert.Fail($"BuildNavigationZoneFunctionGroups: unsupported layerOption {layerOption}");
                return;
            }

            // The layer option string is part of the group name, so each option builds its own
            // group even on the same port.
            var funcGroup = new FunctionGroup($"NavigationFunctions{layerOption.LayerOptionString()}", 
                AssignerRegularity.ControlRoomPlugin, portNumber);
            parentFuncGroup.AddFunctionGroup(funcGroup);

            // Encoder functions
            funcGroup.AddBlankFunctionGroup("NavEncoder");
            // Each encoder sub-mode group has the same two-slot shape: the active function in the
            // first slot and NoFunctionId in the second.
            var encoderFunctions = new FunctionGroup($"NavEncoderFunctions.Chan{layerOption.LayerOptionString()}", AssignerRegularity.ControlRoomPlugin, portNumber);
            encoderFunctions.AddFunction("EncoderChanScroll");
            encoderFunctions.AddFunction(NoFunctionId);
            var encoderNavFunctions = new FunctionGroup($"NavEncoderFunctions.Nav{layerOption.LayerOptionString()}", 
                AssignerRegularity.ControlRoomPlugin, portNumber);
            encoderNavFunctions.AddFunction("NavModeEncoder");
            encoderNavFunctions.AddFunction(NoFunctionId);
            // The nudge sub-mode is built only for HUI-based options; other options get no nudge
            // group at all.
            if (layerOption.IsHuiBased())
            {
                var nudgeFunctions = new FunctionGroup(
                    $"NavEncoderFunctions.Nudge{layerOption.LayerOptionString()}",
                        AssignerRegularity.ControlRoomPlugin, portNumber);
                nudgeFunctions.AddFunction("EncoderTimelineNudgeScroll");
                nudgeFunctions.AddFunction(NoFunctionId);
            }

            // Built only while the static field is still null. Later calls for any layer option or
            // port skip this block and keep the first group, which is why it takes FinalFormat
            // regularity and no port number.
            if (s_mouseScrollEncoderFunctionGroup == null)
            {
                // shouldn't change per daw or per control room layout, so generate once
                var mouseScrollEncoderFunctions =
                    new FunctionGroup($"NavEncoderFunctions.MouseScroll", AssignerRegularity.FinalFormat);
                mouseScrollEncoderFunctions.AddFunction("MouseScrollAssignerFunction");
                mouseScrollEncoderFunctions.AddFunction(NoFunctionId);
                s_mouseScrollEncoderFunctionGroup = mouseScrollEncoderFunctions;
            }

            // The mode rows run in this order: channel encoder mode, cursor transport mode, nav
            // encoder mode, nudge mode or a placeholder, focus mode, bank down, bank up.
            funcGroup.AddFunction($"ChanEncoderMode{layerOption.LayerOptionString()}");
            funcGroup.AddFunction("NucleusCursorTransportMode");

            funcGroup.AddFunction($"NavEncoderMode{layerOption.LayerOptionString()}");
            if (layerOption.IsHuiBased())
            {
                funcGroup.AddFunction($"NudgeEncoderMode{layerOption.LayerOptionString()}");
            }
            else
            {
                // The placeholder keeps FocusEncoderMode and the bank switches at the same rows
                // for options that have no nudge mode.
                funcGroup.AddFunction(NoFunctionId);
            }
            funcGroup.AddFunction($"FocusEncoderMode{layerOption.LayerOptionString()}");
            funcGroup.AddFunction("BankDown");
            funcGroup.AddFunction("BankUp");

            // Cursor functions
            funcGroup.AddBlankFunctionGroup("NavCursor");
            // Transport functions (same across all tile layers for any given DAW)
            var transportFunctions = new FunctionGroup(
                $"NavCursorFunctions.Transport{layerOption.LayerOptionString()}",
                    AssignerRegularity.ControlRoomPlugin, portNumber);
            // Record sits directly in the transport group. The four arrow-key transport functions
            // live in the child group attached on the next lines.
            transportFunctions.AddFunction("TransportMaster.Rec");
            var transportArrowFunctions = new FunctionGroup(
                $"NavCursorArrowFunctions.Transport{layerOption.LayerOptionString()}",
                    AssignerRegularity.ControlRoomPlugin, portNumber);
            transportFunctions.AddFunctionGroup(transportArrowFunctions);
            transportArrowFunctions.AddFunction("TransportMaster.Play");
            transportArrowFunctions.AddFunction("TransportMaster.Stop");
            transportArrowFunctions.AddFunction("TransportMaster.Rw");
            transportArrowFunctions.AddFunction("TransportMaster.Fw");

            // Navigation/cursoring functions change per DAW and per control room layout...
            var navCursorFunctions = new FunctionGroup(
                $"NavCursorFunctions.Normal{layerOption.LayerOptionString()}",
                    AssignerRegularity.ControlRoomPlugin, portNumber);
            // This tests for exactly LayerOption.HUI, not IsHuiBased(). Any other option,
            // HUI-based or not, takes the else branch and gets Zoom or LaunchClip plus the
            // MCU-style cursor group.
            if (layerOption == LayerOption.HUI)
            {
                // The PRIRORA-mode toggle uses HuiControlRoomOverlay regularity keyed by layer,
                // not by port number.
                navCursorFunctions.AddFunction("HuiNavPriroraMode", AssignerRegularity.HuiControlRoomOverlay, layer);
                // In this branch the arrow slot is a named blank group. The four HUI cursor
                // functions go into their own group keyed by port rather than being attached here.
                navCursorFunctions.AddBlankFunctionGroup("NavCursorArrow");
                // in HUI mode (non-PRIRORA), there are 4 cursor navigation functions...
                var cursorNavigation4Functions = new FunctionGroup(
                      $"NavCursorArrowFunctions.Normal{layerOption.LayerOptionString()}.HuiMode",
                    AssignerRegularity.ControlRoomPlugin, portNumber);
                cursorNavigation4Functions.AddFunction("CursorUp");
                cursorNavigation4Functions.AddFunction("CursorDown");
                cursorNavigation4Functions.AddFunction("CursorLeft");
                cursorNavigation4Functions.AddFunction("CursorRight");
                // In PRIRORA mode, there are 4 alternative cursor navigation functions that call PriroraHui... functions.
                if (s_priroraModeHuiNavigationCursorArrowFunctionGroup == null)
                {
                    // shouldn't change per daw or per control room layout, so generate once
                    var cursorNavigation4FunctionsPrirora = new FunctionGroup(
                        $"NavCursorArrowFunctions.Normal{layerOption.LayerOptionString()}.PriroraMode",
                            AssignerRegularity.ControlRoomFixed);
                    cursorNavigation4FunctionsPrirora.AddFunction("PRIRORAHuiUp");
                    cursorNavigation4FunctionsPrirora.AddFunction("PRIRORAHuiDown");
                    cursorNavigation4FunctionsPrirora.AddFunction("PRIRORAHuiLeft");
                    cursorNavigation4FunctionsPrirora.AddFunction("PRIRORAHuiRight");
                    // Saved in a static field, so every later HUI call reuses this group, whatever
                    // its layer or port.
                    s_priroraModeHuiNavigationCursorArrowFunctionGroup = cursorNavigation4FunctionsPrirora;
                }
            }
            else
            {
                // The first row of the normal cursor group holds LaunchClip for MCU_Clip and Zoom
                // for every other non-HUI option.
                if (layerOption != LayerOption.MCU_Clip)
                {
                    navCursorFunctions.AddFunction("Zoom");
                }
                else
                {
                    navCursorFunctions.AddFunction("LaunchClip");
                }
                // in MCU mode, there are 4 cursor navigation functions...
                var cursorNavigation4Functions = new FunctionGroup(
                    $"NavCursorArrowFunctions{layerOption.LayerOptionString()}",
                        AssignerRegularity.ControlRoomPlugin, portNumber);
                // Attached before it is filled, so it becomes the second entry of the normal
                // cursor group, right after Zoom or LaunchClip.
                navCursorFunctions.AddFunctionGroup(cursorNavigation4Functions);
                cursorNavigation4Functions.AddFunction("CursorUp");
                cursorNavigation4Functions.AddFunction("CursorDown");
                cursorNavigation4Functions.AddFunction("CursorLeft");
                cursorNavigation4Functions.AddFunction("CursorRight");
            }
        }

        /// <summary>
        /// Adds the LCD group to the parent. It has three header rows, then one strip group per
        /// channel index of the port, then one trailing group slot. For HUI it also builds three
        /// separate LCD page groups (send, plugin and channel views); for MCU-based options it
        /// builds one.
        /// </summary>
        private void BuildLcdFunctionGroups(FunctionGroup parentFuncGroup, int layer, LayerOption layerOption, int portNumber)
        {
            // These are declared once and written by the out arguments of the channel-view lookups
            // in each strip iteration, so a value is only read right after a successful lookup.
            string encoderViewParamRegularity;
            string switchViewParamRegularity;

            // As in the navigation builder, a blank group holds the parent slot and the method
            // stops after the assert.
            if (!layerOption.IsDawBased())
            {
                parentFuncGroup.AddBlankFunctionGroup();
                PriroraAssert.Fail($"BuildLcdFunctionGroups: unsupported layerOption {layerOption}");
                return;
            }

            // Converted to an array because the channel indices are enumerated up to three times
            // in one call (the common strip loop, then the HUI or MCU strip loops).
            var chanIndices = RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(portNumber).ToArray();

            // LCD functions
            var lcdVariableFunctions = new FunctionGroup($"LcdFunctions{layerOption.LayerOptionString()}", 
                AssignerRegularity.ControlRoomPlugin, portNumber);
            parentFuncGroup.AddFunctionGroup(lcdVariableFunctions);
            // always add row 0
            lcdVariableFunctions.AddFunction("DawOffline");
            // row 1 can change per configurator
            if (layerOption.IsMcuBased())
            {
                // Both Cubase MCU options put the meter on the left; every other MCU-based option
                // puts it on the right. Either function uses fixed regularity instead of the port.
                lcdVariableFunctions.AddFunction(layerOption == LayerOption.MCU_Cubase || layerOption == LayerOption.MCU_Cubase_SecondSurface
                    ? "LCDMcuLayoutSubModeMeterOnLeft" : "LCDMcuLayoutSubModeMeterOnRight",
                    AssignerRegularity.ControlRoomFixed);
            }
            else
            {
                lcdVariableFunctions.AddFunction(NoFunctionId);
            }

            // always add row 2
            lcdVariableFunctions.AddFunction(NoFunctionId);
            // add per channel function groups
            foreach (var chanIndex in chanIndices)
            {
                // Each channel strip has eight rows: the meter in row 0, placeholders in rows 1 to
                // 4, options that depend on the layer in rows 5 and 6, and a placeholder in row 7.
                var chanFunctions = new FunctionGroup($"ChanLcdFunctions{layerOption.LayerOptionString()}", 
                    AssignerRegularity.ControlRoomPluginChannel, chanIndex);
                lcdVariableFunctions.AddFunctionGroup(chanFunctions);
                // always add row 0
                chanFunctions.AddFunction("Meter");
                // row 1 would normally be a function
                chanFunctions.AddFunction(NoFunctionId);
                // always add row 2
                chanFunctions.AddFunction(NoFunctionId);
                // always add row 3
                chanFunctions.AddFunction(NoFunctionId);
                // always add row 4
                chanFunctions.AddFunction(NoFunctionId);
                // rows 5 and 6 are updated
                if (layerOption == LayerOption.HUI)
                {
                    // For HUI, row 5 holds the track name and row 6 holds the gain, which is keyed
                    // per channel.
                    chanFunctions.AddFunction("HuiTrackName");    // name
                    chanFunctions.AddFunction("HuiFaderGainOrNoFunction", AssignerRegularity.ControlRoomPluginChannel, chanIndex);    // gain etc..
                }
                else
                {
                    // For non-HUI options, row 5 holds the channel-keyed gain only for the two
                    // Cubase MCU options and is a placeholder otherwise.
                    chanFunctions.AddFunction(
                        // In Cubase, if GainHack is not enabled the fader gain is flipped onto the to rotary encoders below (row 6, pan).           
                        layerOption == LayerOption.MCU_Cubase 
                        || layerOption == LayerOption.MCU_Cubase_SecondSurface
                        ? new FunctionId($"FaderGainIfNotFlipped", AssignerRegularity.ControlRoomPluginChannel, chanIndex, 0)
                        : NoFunctionId
                        );    // gain etc

                    // Only MCU_Cubase gets the Cubase upper text. MCU_Cubase_SecondSurface gets
                    // the generic McuUpperLcdText even though it shares the Cubase gain and meter
                    // rows.
                    if (layerOption == LayerOption.MCU_Cubase)
                    {
                        chanFunctions.AddFunction("CubaseMcuUpperLcdText", 
                            AssignerRegularity.ControlRoomPluginChannel, chanIndex);           // channel name, gain, VPot or send etc
                    }
                    else
                    {
                        chanFunctions.AddFunction("McuUpperLcdText", 
                            AssignerRegularity.ControlRoomPluginChannel, chanIndex);           // channel name, gain, VPot or send etc
                    }
                }
                chanFunctions.AddFunction(NoFunctionId);                               // unused
            }
            // The trailing slot is a blank group named SendPlugin for HUI; any other option adds a
            // group by name, and that name matches the one built for MCU-based options further
            // down.
            if (layerOption == LayerOption.HUI)
            {
                lcdVariableFunctions.AddBlankFunctionGroup("SendPlugin");
            }
            else
            {
                lcdVariableFunctions.AddFunctionGroup($"McuLcdFunctions{layerOption.LayerOptionString()}");
            }
            if (layerOption == LayerOption.HUI)
            {
                // Note: in HUI mode we generate another function group with more controller levels (Daw was slow at processing the large num with LCD groups)
                // in PRIRORA Plugin mode, the top area usually shows AV sends
                var huiFunctions = new FunctionGroup($"HuiLcdFunctions.Send", AssignerRegularity.ControlRoomPlugin, portNumber);
                huiFunctions.AddFunction("LCDHuiLayoutSubModeNormal", AssignerRegularity.ControlRoomFixed);
                huiFunctions.AddFunction(LedOffId);
                foreach (var chanIndex in chanIndices)
                {
                    // Each send strip has nine rows: the low-zone send or auto status, the
                    // auto-mode indicator, auto status, name and value, VSel, mute VSel, record
                    // ready, an unused off LED and the on LED.
                    var chanFunctions = new FunctionGroup($"HuiLcdFunctions.Send.Strip",
                    AssignerRegularity.ControlRoomPluginChannel, chanIndex);
                    huiFunctions.AddFunctionGroup(chanFunctions);
                    chanFunctions.AddFunction("HuiLcdLowZoneSendVPotModeOrAutoStatusOrOff", AssignerRegularity.ControlRoomPluginChannel, chanIndex);
                    chanFunctions.AddFunction("NucleusXShowIfEnabled.AutoMode");
                    chanFunctions.AddFunction("DawAutoStatus");
                    chanFunctions.AddFunction("NameValue");
                    chanFunctions.AddFunction("VSel");
                    chanFunctions.AddFunction("Mute.VSel");
                    chanFunctions.AddFunction("RecReady");
                    chanFunctions.AddFunction(LedOffId); // Unused
                    chanFunctions.AddFunction(LedOnId); // 'PRIRORA' mode (this function group's regularity assumes that layer will be SpecialFunctions1)
                }
                var hui2Functions = new FunctionGroup($"HuiLcdFunctions.Plugin", AssignerRegularity.ControlRoomPlugin, portNumber);
                hui2Functions.AddFunction("LCDHuiLayoutSubModePlugin", AssignerRegularity.ControlRoomFixed);
                hui2Functions.AddFunction(LedOnId);
                {
                    // in PRIRORA Plugin mode, the bottom area usually shows plugin VPot and plugins
                    int chanPluginViewChannel = 1;
                    foreach (var chanIndex in chanIndices)
                    {
                        var chanPluginViewFunctions = new FunctionGroup($"HuiLcdFunctions.Plugin.Strip",
                            AssignerRegularity.StripChannelSubModeBased, (portNumber - 1) * 8 + chanPluginViewChannel);
                        hui2Functions.AddFunctionGroup(chanPluginViewFunctions);
                        // Top zone
                        if (chanPluginViewChannel <= 4) // VPot pages 1-4 at chan 1-4
                        {
                            // VPot pages
                            chanPluginViewFunctions.AddFunction("HuiPluginLcdLowZoneVPotBarOrText", AssignerRegularity.ControlRoomPlugin, portNumber);
                        }
                        else if (chanPluginViewChannel == 8) // PRIRORA page at chan 8
                        {
                            chanPluginViewFunctions.AddFunction("LCDLowZoneModeText", AssignerRegularity.ControlRoomFixed);
                        }
                        else // chan 5, 6, 7
                        {
                            chanPluginViewFunctions.AddFunction(NoFunctionId);
                        }
                        // Enabled checkbox
                        if (chanPluginViewChannel >= 1 && chanPluginViewChannel <= 4) // auto-write vpot pages 1-4 at chan 1-4
                        {
                            // The column number is written into the name, so column 2 adds
                            // ShowIfEnabled.PluginAutoWrite2.
                            chanPluginViewFunctions.AddFunction($"ShowIfEnabled.PluginAutoWrite{chanPluginViewChannel}", AssignerRegularity.ControlRoomPlugin, portNumber);
                        }
                        else // chan 5-8, 
                        {
                            chanPluginViewFunctions.AddFunction(NoFunctionId);
                        }
                        // Rows so far: top zone (0), enabled checkbox (1), and this placeholder
                        // (2). The bottom-zone text that follows is row 3.
                        chanPluginViewFunctions.AddFunction(NoFunctionId);
                        // Bottom zone
                        if (chanPluginViewChannel <= 4) // column 1-4
                        {
                            // Plugin name
                            chanPluginViewFunctions.AddFunction($"HuiPluginLowZoneText{chanPluginViewChannel}", AssignerRegularity.ControlRoomPlugin, portNumber);
                        }
                        else if (chanPluginViewChannel == 8)// PRIRORA page at chan 8
                        {
                            // editor param page text
                            chanPluginViewFunctions.AddFunction("HuiPluginEditorParamPageText", AssignerRegularity.ControlRoomPlugin, portNumber);
                        }
                        else // chan 5-7
                        {
                            chanPluginViewFunctions.AddFunction(NoFunctionId);
                        }
                        // Rows 4 to 6 are placeholders, so Insert lands at row 7 and the on LED at
                        // row 8, giving nine rows like the send strips.
                        chanPluginViewFunctions.AddFunction(NoFunctionId);
                        chanPluginViewFunctions.AddFunction(NoFunctionId);
                        chanPluginViewFunctions.AddFunction(NoFunctionId);
                        // Insert is keyed by the DAW channel index, while the strip group itself
                        // is keyed by the computed column value.
                        chanPluginViewFunctions.AddFunction("Insert", AssignerRegularity.ControlRoomPluginChannel, chanIndex);
                        chanPluginViewFunctions.AddFunction(LedOnId);
                        chanPluginViewChannel += 1;
                    }
                    // in PRIRORA Plugin mode, the top area usually shows name/value/switches
                    var hui3Functions = new FunctionGroup($"HuiLcdFunctions.Chan", 
                        AssignerRegularity.ControlRoomPlugin, portNumber);
                    hui3Functions.AddFunction("LCDHuiLayoutSubModeChannel",
                        AssignerRegularity.ControlRoomFixed);
                    hui3Functions.AddFunction(LedOnId);
                    foreach (var chanIndex in chanIndices)
                    {
                        // Here the strip group is keyed by the channel index itself, not by a
                        // column value computed from the port.
                        var chanChannelViewFunctions = new FunctionGroup($"HuiChanLcdFunctions.Chan.Strip",
                            AssignerRegularity.StripChannelSubModeBased, chanIndex);
                        hui3Functions.AddFunctionGroup(chanChannelViewFunctions);
                        // The DAW channel is mapped once to a channel-view index, which is reused
                        // for the encoder and switch lookups below. When a lookup fails, that row
                        // gets a placeholder, so the row count stays the same.
                        var chanViewIndex = ChannelViewNameEx.MapDawChannelToParamRegular(chanIndex);
                        if (ChannelViewNameEx.TryGetChannelViewParamNameForEncoderRegular(
                            chanViewIndex, out encoderViewParamRegularity))
                        {
                            // The channel-view functions are keyed by layer with overlay
                            // regularity, not by channel or port, so a single name suffix is used
                            // across strips.
                            chanChannelViewFunctions.AddFunction($"ChanViewLowZoneMode{encoderViewParamRegularity}",
                                AssignerRegularity.HuiControlRoomOverlay, layer);
                        }
                        else
                        {
                            chanChannelViewFunctions.AddFunction(NoFunctionId);   // top zone name
                        }
                        chanChannelViewFunctions.AddFunction(NoFunctionId);                                   // top zone plus/minus
                        chanChannelViewFunctions.AddFunction(NoFunctionId);                                   // unused

                        // Name/value
                        if (ChannelViewNameEx.TryGetChannelViewParamNameForEncoderRegular(
                            chanViewIndex, out encoderViewParamRegularity))
                        {
                            chanChannelViewFunctions.AddFunction($"ChanViewNameValue{encoderViewParamRegularity}",
                                AssignerRegularity.HuiControlRoomOverlay, layer);
                        }
                        else
                        {
                            chanChannelViewFunctions.AddFunction(NoFunctionId);
                        }
                        // VSelect switches
                        if (ChannelViewNameEx.TryGetChannelViewParamNameForSwitchRegular(
                            chanViewIndex, out switchViewParamRegularity))
                        {
                            // The same switch function fills two rows in a row (rows 4 and 5). On
                            // a failed lookup, both rows get placeholders.
                            chanChannelViewFunctions.AddFunction($"ChanViewVSelectSwitch{switchViewParamRegularity}",
                                AssignerRegularity.HuiControlRoomOverlay, layer);
                            chanChannelViewFunctions.AddFunction($"ChanViewVSelectSwitch{switchViewParamRegularity}",
                                AssignerRegularity.HuiControlRoomOverlay, layer);
                        }
                        else
                        {
                            chanChannelViewFunctions.AddFunction(NoFunctionId);
                            chanChannelViewFunctions.AddFunction(NoFunctionId);
                        }
                        chanChannelViewFunctions.AddFunction(NoFunctionId);                                   // vpot text
                        // Row 7 holds the first-selected-in-layer indicator, keyed per channel,
                        // and row 8 the on LED. This matches the nine-row shape of the other HUI
                        // pages.
                        chanChannelViewFunctions.AddFunction("ChanIsFirstSelectedInLayer", 
                            AssignerRegularity.ControlRoomPluginChannel, chanIndex);
                        chanChannelViewFunctions.AddFunction(LedOnId);
                    }
                }
            }
            else if (layerOption.IsMcuBased())
            {
                // Note: in MCU mode we generate another function group with more controller levels (Daw was slow at processing the large num with LCD groups)
                var mcuFunctions = new FunctionGroup($"McuLcdFunctions{layerOption.LayerOptionString()}",
                    AssignerRegularity.ControlRoomPlugin, portNumber);
                // The MCU page header is a placeholder in row 0 and an off LED in row 1, with no
                // layout sub-mode function as on the HUI pages.
                mcuFunctions.AddFunction(NoFunctionId);
                mcuFunctions.AddFunction(LedOffId);      // row 1
                foreach (var chanIndex in chanIndices)
                {
                    var chanFunctions = new FunctionGroup(
                        $"McuLcdFunctions{layerOption.LayerOptionString()}.Strip",
                        AssignerRegularity.ControlRoomPluginChannel, chanIndex);
                    mcuFunctions.AddFunctionGroup(chanFunctions);
                    // Top zone
                    // Mode, OFF, TRIM, FD
                    chanFunctions.AddFunction("LCDLowZoneModeVPotBar", AssignerRegularity.ControlRoomFixed);
                    chanFunctions.AddFunction(NoFunctionId); // plus/minus
                    chanFunctions.AddFunction(NoFunctionId);
                    // Bottom zone
                    if (layerOption == LayerOption.MCU_Cubase)
                    {
                        // Only MCU_Cubase gets the Cubase lower text keyed per channel. Every
                        // other MCU-based option, including the Cubase second surface, adds
                        // McuLowerLcdText with no explicit regularity.
                        chanFunctions.AddFunction("CubaseMcuLowerLcdText",                 // chan vpot
                            AssignerRegularity.ControlRoomPluginChannel, chanIndex);
                    }
                    else
                    {
                        chanFunctions.AddFunction("McuLowerLcdText");                 // chan vpot
                    }
                    chanFunctions.AddFunction(NoFunctionId); // send mute flashing
                    chanFunctions.AddFunction(NoFunctionId);
                    chanFunctions.AddFunction("RecReady");
                    chanFunctions.AddFunction(LedOffId);
                    chanFunctions.AddFunction(LedOnId);
                }
            }
        }
        /// <summary>
        /// Runs every strip-switch builder for one port in a fixed sequence: common, HUI and MCU
        /// selection, then mute and solo, then the Pro Tools HUI and Logic Pro MCU selection
        /// managers, and the blank strip functions last. No layer option is checked here.
        /// </summary>
        private void BuildStripSwitchesFunctionGroups(int portRegular)
        {
            BuildPerPortCommonSelectionSwitchFunctionGroups(portRegular);
            BuildPerPortHuiSelectionSwitchFunctionGroups(portRegular);
            BuildPerPortMcuSelectionSwitchFunctionGroups(portRegular);
            BuildPerPortMuteSwitchFunctionGroups(portRegular);
            BuildPerPortSoloSwitchFunctionGroups(portRegular);
            BuildProToolsHuiSelectionManagerFunctionGroups(portRegular);
            BuildLogicProMcuSelectionManagerFunctionGroups(portRegular);
            BuildBlankStripSwitchFunctions(portRegular);
        }
    }
}
