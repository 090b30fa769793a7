/*
 * Builds several families of assigner functions that the DAW control layers share. The families
 * are recoloured HUI V-Pot paging switches, fixed read-only constants for display and mode enums,
 * LED-selected forwarding functions that choose between fader, V-Pot and text sources, and Cubase
 * MCU label adaptors. Each public method guards its build with its own flag under one shared lock,
 * so only its first call does any work. Objects are made per DAW, per virtual MIDI port of that
 * DAW, or per DAW channel. Later objects refer to earlier ones by FunctionId or by taking their
 * Id.
 */
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.ControlRoomCore.Daw.McuScribbles;
using PRIRORA.GenericFunctionLib;
using PRIRORA.LogitonixDisplay;
using PRIRORA.NetworkTypes;
using System.Linq;
using static PRIRORA.AssignerGroups.GroupBuilder;
using static PRIRORA.ControlRoomCore.Daw.LayerToVirtualMidiPortMapper;
using static PRIRORA.ControlRoomCore.Daw.RegularityUtils;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    /// <summary>
    /// Holds no state apart from the four build flags. Every member is a static Ensure method that
    /// can be called repeatedly and does work only on its first call.
    /// </summary>
    public static class UfSharedDawFunctionBuilder
    {
        /// <summary>
        /// One lock is shared by all four Ensure methods. It covers only the read-and-set of the
        /// flags, never the building itself.
        /// </summary>
        private static readonly object s_lock = new object();
        /// <summary>
        /// Each flag turns true as soon as its method's first call gets through the lock, before
        /// any function is built, and nothing resets it. If that build throws, later calls still
        /// return without building again.
        /// </summary>
        private static bool s_huiVPotPagingFuncsBuilt = false;
        private static bool s_constantHelperFuncsBuilt = false;
        private static bool s_helperFuncsBuilt = false;
        private static bool s_mcuLabelHelperFuncsBuilt = false;

        /// <summary>
        /// For every virtual MIDI port of every DAW, builds a four-object chain that joins a
        /// recoloured SelectSoftKeyVPot with CsMute and ActiveHuiPluginMode for that port.
        /// </summary>
        public static void EnsureColouredHuiVPotPagingFunctionsBuilt()
        {
            var alreadyBuilt = false;
            // Reading and setting the flag in one locked step means that exactly one of any number
            // of concurrent callers sees false and goes on to build. All the others see true.
            lock (s_lock)
            {
                alreadyBuilt = s_huiVPotPagingFuncsBuilt;
                s_huiVPotPagingFuncsBuilt = true;
            }

            // This return also happens while the first caller is still building, because the build
            // runs after the lock is released.
            if (alreadyBuilt)
            {
                return;
            }

            // Each DAW regular, and then each virtual MIDI port the mapper gives that DAW, gets
            // its own chain below.
            foreach (var daw in AssignerRegularityHelper.AllRegulars(AssignerRegularity.DawTypeRegular))
            {
                foreach (var layerToVirtualMidiPort in GetVirtualMidiPortRangeForDaw(daw))
                {
                    // Makes a per-port copy, named RecolouredSelectSoftKeyVPot, of the single
                    // non-regular SelectSoftKeyVPot at index 0. The copy pairs that port's
                    // ActiveHuiPluginMode with InverseColour and Flashing.
                    var onSwitch = new BaseColourChangeSwitch(
                        "SelectSoftKeyVPot",
                        AssignerRegularity.NotRegular,
                        0,
                        0,
                        "RecolouredSelectSoftKeyVPot",
                        new BaseColourChangeSwitch.LedFunctionAndColour[]
                        {
                            new BaseColourChangeSwitch.LedFunctionAndColour(
                                new FunctionId(
                                    "ActiveHuiPluginMode",
                                    AssignerRegularity.DawControlMidiPortRegular,
                                    layerToVirtualMidiPort,
                                    0),
                                LedColourType.InverseColour,
                                LedStatus.Flashing)
                        },
                        null,
                        null,
                        AssignerRegularity.DawControlMidiPortRegular,
                        layerToVirtualMidiPort,
                        0);
                    // The Id comes from the switch's own ColourChangeAssignerFunction, so the rest
                    // of the chain refers to the per-port recoloured copy and not to the shared
                    // source. The switch must therefore be built before this line.
                    var baseOnFunctionId = new NetworkFunctionId(
                        onSwitch.ColourChangeAssignerFunction.Id);
                    // This is CsMute on the same port in the AssignerFunction location. It is
                    // passed twice to the two-to-one switch below.
                    var baseOffFunctionId = new NetworkFunctionId(
                        "CsMute",
                        AssignerRegularity.DawControlMidiPortRegular,
                        layerToVirtualMidiPort,
                        0,
                        AssignerFunctionLocation.AssignerFunction);
                    // First stage, CsMute.ShowV-PotWhenMuteOff, built per port from the recoloured
                    // V-Pot switch and CsMute. Its CombinedSwitchFunction Id feeds the final
                    // switch further down.
                    var twoToOneSwitch = new TwoToOneSwitch(
                        baseOnFunctionId,
                        baseOffFunctionId,
                        new FunctionId(
                            "CsMute.ShowV-PotWhenMuteOff",
                            AssignerRegularity.DawControlMidiPortRegular,
                            layerToVirtualMidiPort,
                            0),
                        baseOffFunctionId,
                        null);
                    // Second stage: an AND over the recoloured V-Pot switch and this port's
                    // ActiveHuiPluginMode. Alongside its two inputs it takes a two-entry flag
                    // array, {true, false}.
                    var combinedFunction = new AndSwitchFunction(
                        "Combined_SelectSoftKeyVPot_CsMute_Changeover",
                        AssignerRegularity.DawControlMidiPortRegular,
                        layerToVirtualMidiPort,
                        0,
                        null,
                        new NetworkFunctionId[]
                        {
                            baseOnFunctionId,
                            new NetworkFunctionId(
                                "ActiveHuiPluginMode",
                                AssignerRegularity.DawControlMidiPortRegular,
                                layerToVirtualMidiPort,
                                0,
                                AssignerFunctionLocation.AssignerFunction)
                        },
                        false,
                        false,
                        default(LedColourType),
                        false,
                        new bool[] { true, false });
                    // Both Ids are read from objects built above, so the first two-to-one switch
                    // and the AND function have to exist before this point.
                    var combinedOnFunctionId = new NetworkFunctionId(
                        twoToOneSwitch.CombinedSwitchFunction.Id);
                    var combinedOffFunctionId = new NetworkFunctionId(
                        combinedFunction.Id);

                    // Final stage, Combined_SelectSoftKeyVPot_CsMute, joins the recoloured switch,
                    // the first stage's combined function and the AND function. Example: a DAW
                    // with three ports gets three separate chains, and each chain names only its
                    // own port index.
                    var combinedSwitch = new TwoToOneSwitch(
                        baseOnFunctionId,
                        combinedOnFunctionId,
                        new FunctionId(
                            "Combined_SelectSoftKeyVPot_CsMute",
                            AssignerRegularity.DawControlMidiPortRegular,
                            layerToVirtualMidiPort,
                            0),
                        combinedOffFunctionId);
                }
            }
        }

        /// <summary>
        /// Builds non-regular read-only constants for display and mode enums, plus one fixed text.
        /// None of them vary by DAW or port.
        /// </summary>
        public static void EnsureConstantHelperFunctionsBuilt()
        {
            var alreadyBuilt = false;
            lock (s_lock)
            {
                alreadyBuilt = s_constantHelperFuncsBuilt;
                s_constantHelperFuncsBuilt = true;
            }

            if (alreadyBuilt)
            {
                return;
            }

            // Under NotRegular every constant sits at index 0. This local only gives that index a
            // name for the calls below.
            var dawForNonePramMode = 0;
            // Each function below yields the enum member passed to its constructor. Go by that
            // argument, not by the local variable's name.
            var NcTopZoneMode = new ReadonlyEnumAssignerFunction<NcGraphicsTopMode>(
                "LCDTopModeOff",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NcGraphicsTopMode.Off,
                null);
            var NcTopZoneTextModeMode = new ReadonlyEnumAssignerFunction<NcGraphicsTopMode>(
                "LCDTopModeTextMode",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NcGraphicsTopMode.ZoneText,
                null);
            var NcTopZoneModePostPreMode = new ReadonlyEnumAssignerFunction<NcGraphicsTopMode>(
                "LCDTopModePostPreMode",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NcGraphicsTopMode.PostPreIndication,
                null);
            var NcTopZoneModeMuteMode = new ReadonlyEnumAssignerFunction<NcGraphicsTopMode>(
                "LCDTopModeMuteMode",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NcGraphicsTopMode.MuteIndication,
                null);
            // LCDTopModeSubModeSpecific sits among the top-mode constants and yields
            // NcGraphicsTopMode.SubModeSpecific.
            var NcZoneModeSubmode = new ReadonlyEnumAssignerFunction<NcGraphicsTopMode>(
                "LCDTopModeSubModeSpecific",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NcGraphicsTopMode.SubModeSpecific,
                null);
            var NcTopZoneUniversalColourMode = new ReadonlyEnumAssignerFunction<NcGraphicsTopMode>(
                "LCDTopZoneTextUserColour",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NcGraphicsTopMode.ZoneTextUserColourModeForAll,
                null);
            // Read the HUI layout constants by their string names and enum values.
            // LCDHuiLayoutSubModeChannel yields ChannelMode, LCDHuiLayoutSubModePlugin yields
            // PluginMode and LCDHuiLayoutSubModeFader yields FaderMode, whatever the locals are
            // called.
            var huiLayoutchannelMode = new ReadonlyEnumAssignerFunction<NcGraphicsHuiLayoutSubMode>(
                "LCDHuiLayoutSubModeNormal",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NcGraphicsHuiLayoutSubMode.NormalMode,
                null);
            var huiLayoutPluginMode = new ReadonlyEnumAssignerFunction<NcGraphicsHuiLayoutSubMode>(
                "LCDHuiLayoutSubModeChannel",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NcGraphicsHuiLayoutSubMode.ChannelMode,
                null);
            var huiLayoutfaderMode = new ReadonlyEnumAssignerFunction<NcGraphicsHuiLayoutSubMode>(
                "LCDHuiLayoutSubModePlugin",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NcGraphicsHuiLayoutSubMode.PluginMode,
                null);
            var huiLayoutControlMode = new ReadonlyEnumAssignerFunction<NcGraphicsHuiLayoutSubMode>(
                "LCDHuiLayoutSubModeFader",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NcGraphicsHuiLayoutSubMode.FaderMode,
                null);
            // LCDMcuLayoutSubModeMeterOnLeft yields MeterOverBase, and
            // LCDMcuLayoutSubModeMeterOnRight yields MeterBeforeBase.
            var mcuLayoutMeterOverBase = new ReadonlyEnumAssignerFunction<NcGraphicsMcuLayoutSubMode>(
                "LCDMcuLayoutSubModeMeterOnLeft",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NcGraphicsMcuLayoutSubMode.MeterOverBase,
                null);
            var mcuLayoutMeterBeforeBase = new ReadonlyEnumAssignerFunction<NcGraphicsMcuLayoutSubMode>(
                "LCDMcuLayoutSubModeMeterOnRight",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NcGraphicsMcuLayoutSubMode.MeterBeforeBase,
                null);
            var mcuLayoutFaderMode = new ReadonlyEnumAssignerFunction<NcGraphicsMcuLayoutSubMode>(
                "LCDMcuLayoutSubModeFader",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NcGraphicsMcuLayoutSubMode.FaderMode,
                null);
            // The NucleusX low-zone constants cover eight values, from HuiCenteredBarMode through
            // LowZoneOff, each under its own LCDLowZoneMode name.
            var nucleusXLowZoneModeV1Bar = new ReadonlyEnumAssignerFunction<NucleusXGraphicsLowZoneMode>(
                "LCDLowZoneModeVPotBar",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NucleusXGraphicsLowZoneMode.HuiCenteredBarMode,
                null);
            var nucleusXLowZoneModeAutoStatusMode = new ReadonlyEnumAssignerFunction<NucleusXGraphicsLowZoneMode>(
                "LCDLowZoneModeAutoStatus",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NucleusXGraphicsLowZoneMode.AutomationIndicatorMode,
                null);
            var nucleusXLowZoneModeTextMode = new ReadonlyEnumAssignerFunction<NucleusXGraphicsLowZoneMode>(
                "LCDLowZoneModeText",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NucleusXGraphicsLowZoneMode.UserText,
                null);
            var nucleusXLowZoneModeTextBarMode = new ReadonlyEnumAssignerFunction<NucleusXGraphicsLowZoneMode>(
                "LCDLowZoneModeBarText",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NucleusXGraphicsLowZoneMode.BarOrText,
                null);
            var nucleusXLowZoneModeV1LevelMeter = new ReadonlyEnumAssignerFunction<NucleusXGraphicsLowZoneMode>(
                "LCDLowZoneModeMeterPluginCentred",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NucleusXGraphicsLowZoneMode.HuiCenteredLevelMeter,
                null);
            var nucleusXLowZoneModeV1ReadOut = new ReadonlyEnumAssignerFunction<NucleusXGraphicsLowZoneMode>(
                "LCDLowZoneModeMeterPluginParamValue",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NucleusXGraphicsLowZoneMode.HuiCenteredReadOut,
                null);
            var nucleusXLowZoneModeSingleCentredText = new ReadonlyEnumAssignerFunction<NucleusXGraphicsLowZoneMode>(
                "LCDLowZoneModeSingleCentredText",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NucleusXGraphicsLowZoneMode.SingleFieldCentredText,
                null);
            var nucleusXLowZoneModeOff = new ReadonlyEnumAssignerFunction<NucleusXGraphicsLowZoneMode>(
                "LCDLowZoneModeOff",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NucleusXGraphicsLowZoneMode.LowZoneOff,
                null);
            // Gives fixed None values for the automation mode here and for the layer option just
            // below.
            var autoModeNone = new ReadonlyEnumAssignerFunction<DawAutoMode>(
                "DawAutoModeNone",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                DawAutoMode.None,
                null);
            var layerOptionReadOnlyNone = new ReadonlyEnumAssignerFunction<LayerOption>(
                "LayerOptionNone",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                LayerOption.None,
                null);
            var uF1MidZoneModeOff = new ReadonlyEnumAssignerFunction<NcUf1MidZoneMode>(
                "MidZoneOff",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NcUf1MidZoneMode.Off,
                null);
            var uF1MidZoneModeSelect = new ReadonlyEnumAssignerFunction<NcUf1MidZoneMode>(
                "MidZoneModeSelect",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NcUf1MidZoneMode.Select,
                null);
            var uF1MidZoneModeNormal = new ReadonlyEnumAssignerFunction<NcUf1MidZoneMode>(
                "MidZoneNormal",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NcUf1MidZoneMode.Normal,
                null);
            var uF1MidZoneModeChannelExpand = new ReadonlyEnumAssignerFunction<NcUf1MidZoneMode>(
                "MidZoneChannelExpand",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NcUf1MidZoneMode.ChannelExpanded,
                null);
            // MidZoneSoloClearHidden yields NcUf1MidZoneMode.Select, the same value as
            // MidZoneModeSelect, under a separate name.
            var uF1MidZoneModeChannelSoloClear = new ReadonlyEnumAssignerFunction<NcUf1MidZoneMode>(
                "MidZoneSoloClearHidden",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NcUf1MidZoneMode.Select,
                null);
            // The three low-bar constants give NormalMode, MuteMode and PrePostMode of
            // NcUf1LowbarColourMode.
            var uF1LowBarModeNormal = new ReadonlyEnumAssignerFunction<NcUf1LowbarColourMode>(
                "LowBarNormal",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NcUf1LowbarColourMode.NormalMode,
                null);
            var uF1LowBarModeMute = new ReadonlyEnumAssignerFunction<NcUf1LowbarColourMode>(
                "LowBarMute",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NcUf1LowbarColourMode.MuteMode,
                null);
            var uF1LowBarModePrePost = new ReadonlyEnumAssignerFunction<NcUf1LowbarColourMode>(
                "LowBarPrePost",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NcUf1LowbarColourMode.PrePostMode,
                null);
            // The two small-LCD low-zone colour constants are TurnKnobColourByMode and Default.
            var uF1SmallLcdLowZoneModeColour = new ReadonlyEnumAssignerFunction<NcUf1SmallLcdLowZoneColour>(
                "LowZoneSubModeColour",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NcUf1SmallLcdLowZoneColour.TurnKnobColourByMode,
                null);
            var uF1SmallLcdLowZoneModeDefaultColour = new ReadonlyEnumAssignerFunction<NcUf1SmallLcdLowZoneColour>(
                "LowZoneDefaultColour",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                NcUf1SmallLcdLowZoneColour.Default,
                null);
            // A fixed text function holding "MASTER". The same string is also the single entry of
            // the array passed last.
            var widgetToDawMasterText = new ReadonlyStringAssignerFunction(
                "McuMasterFaderNameText",
                AssignerRegularity.NotRegular,
                dawForNonePramMode,
                0,
                "MASTER",
                new string[] { "MASTER" });
        }

        /// <summary>
        /// Builds forwarding functions whose target is chosen by another function's LED status.
        /// Some are built per DAW for plugin slots, and others per port and per channel for fader,
        /// V-Pot and readout routing.
        /// </summary>
        public static void EnsureHelperFunctionsBuilt()
        {
            var alreadyBuilt = false;
            lock (s_lock)
            {
                alreadyBuilt = s_helperFuncsBuilt;
                s_helperFuncsBuilt = true;
            }

            if (alreadyBuilt)
            {
                return;
            }

            // First pass, once per DAW: a console-stored default, then HUI plugin-slot forwarders
            // on that DAW's first virtual MIDI port.
            foreach (var daw in AssignerRegularityHelper.AllRegulars(
                AssignerRegularity.DawTypeRegular))
            {
                // DefaultVSelect is declared for each DAW and kept in the console settings.
                var defaultVselectOVerride = new SwitchBoolGenericFunction(
                    functionId: new FunctionId("DefaultVSelect", AssignerRegularity.DawTypeRegular, daw, 0),
                    legends: new string[] { "DFVS", "SEND DFLT", "SEND DEFAULT" },
                    initValue: BoolValueEventArgs.True,
                    storageClass: GenericFunctionStorageClass.ConsoleStorage);
                // Only the first port of each DAW gets the plugin-slot forwarders. The DAW's other
                // ports get none from this loop.
                var firstVirtualMidiPort = GetFirstVirtualMidiPortForDaw(daw);

                // j runs from 1 to 4 inclusive, giving names such as HuiPluginSelOrNoFunction1
                // through HuiPluginSelOrNoFunction4.
                for (var j = 1; j <= 4; j++)
                {
                    // Forwards according to the LED of HuiParamModeWaitingForDawData on the same
                    // port. The selector maps AlwaysOn to 0 and every other status to 1, choosing
                    // PluginSel{j} or NoFunctionId in array order. Example: for j=2, an AlwaysOn
                    // LED forwards to PluginSel2, while an off or flashing LED forwards to no
                    // function.
                    var chanFunctionBtn = new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                        new FunctionId(
                            string.Format("HuiPluginSelOrNoFunction{0}", j),
                            AssignerRegularity.DawControlMidiPortRegular,
                            firstVirtualMidiPort,
                            0),
                        new FunctionId(
                            "HuiParamModeWaitingForDawData",
                            AssignerRegularity.DawControlMidiPortRegular, firstVirtualMidiPort, 0),
                        curLedValue => curLedValue.LedStatus == LedStatus.AlwaysOn ? 0 : 1,
                        new FunctionId[]
                        {
                            new FunctionId(
                                string.Format("PluginSel{0}", j),
                                AssignerRegularity.DawControlMidiPortRegular,
                                firstVirtualMidiPort,
                                0),
                            NoFunctionId
                        });
                    // Uses the same control LED and selector as the forwarder above, choosing
                    // between HuiPluginEditorSwitchText{j} and NoFunctionId.
                    var chanFunctionFnKey = new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                        new FunctionId(
                            string.Format("HuiPluginEditorSwitchTextOrNoFunction{0}", j),
                            AssignerRegularity.DawControlMidiPortRegular,
                            firstVirtualMidiPort,
                            0),
                        new FunctionId(
                            "HuiParamModeWaitingForDawData",
                            AssignerRegularity.DawControlMidiPortRegular, firstVirtualMidiPort, 0),
                        curLedValue => curLedValue.LedStatus == LedStatus.AlwaysOn ? 0 : 1,
                        new FunctionId[]
                        {
                            new FunctionId(
                                string.Format("HuiPluginEditorSwitchText{0}", j),
                                AssignerRegularity.DawControlMidiPortRegular,
                                firstVirtualMidiPort,
                                0),
                            NoFunctionId
                        });
                }
            }

            // Second pass, once per DAW control MIDI port i. It does not depend on the DAW loop
            // above.
            foreach (var i in AssignerRegularityHelper.AllRegulars(
                AssignerRegularity.DawControlMidiPortRegular))
            {
                // When Flip on port i is AlwaysOn, this selects MasterFaderGain. Any other Flip
                // status selects NoFunctionId.
                var masterChanFunctionLed = new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                    new FunctionId(
                        "MasterFaderGainIfNotFlipped",
                        AssignerRegularity.DawControlMidiPortRegular,
                        i,
                        0),
                    new FunctionId(
                        "Flip",
                        AssignerRegularity.DawControlMidiPortRegular,
                        i, 0),
                    curLedValue => curLedValue.LedStatus == LedStatus.AlwaysOn ? 0 : 1,
                    new FunctionId[]
                    {
                        new FunctionId("MasterFaderGain", AssignerRegularity.DawControlMidiPortRegular, i, 0),
                        NoFunctionId
                    });

                // Port i owns eight consecutive channel regulars starting at 8*(i-1)+1. Example:
                // port 1 gives channels 1 to 8, and port 3 gives 17 to 24.
                foreach (var j in Enumerable.Range(8 * (i - 1) + 1, 8))
                {
                    // Depends only on i, so it is the same for all eight channels of a port. It
                    // decides which DAW's first port carries the AssignIO control used below.
                    var dawForPort = LayerToVirtualMidiPortMapper.GetDawForVirtualMidiPort(i);
                    // Channel j follows Flip on its own port i. AlwaysOn selects FaderGain for j,
                    // and anything else selects NoFunctionId.
                    var chanFunctionLed = new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                        new FunctionId(
                            "FaderGainIfNotFlipped",
                            AssignerRegularity.DawChannelRegular,
                            j,
                            0),
                        new FunctionId(
                            "Flip",
                            AssignerRegularity.DawControlMidiPortRegular,
                            i, 0),
                        curLedValue => curLedValue.LedStatus == LedStatus.AlwaysOn ? 0 : 1,
                        new FunctionId[]
                        {
                            new FunctionId("FaderGain", AssignerRegularity.DawChannelRegular, j, 0),
                            NoFunctionId
                        });
                    // Here the control is AssignIO on the first port of the DAW that owns port i,
                    // so all ports of one DAW share a single control. Both location arguments are
                    // AssignerFunction. AlwaysOn selects VPot, and any other status selects
                    // VPot.Slow.
                    var perStripFlippableWithV1Function = new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                        new FunctionId(
                            "VPotOrVPotSlow",
                            AssignerRegularity.DawChannelRegular,
                            j,
                            0),
                        new FunctionId(
                            "AssignIO",
                            AssignerRegularity.DawControlMidiPortRegular,
                            LayerToVirtualMidiPortMapper.GetFirstVirtualMidiPortForDaw(dawForPort),
                            0),
                        AssignerFunctionLocation.AssignerFunction,
                        curLedValue => curLedValue.LedStatus == LedStatus.AlwaysOn ? 0 : 1,
                        AssignerFunctionLocation.AssignerFunction,
                        new FunctionId[]
                        {
                            new FunctionId("VPot", AssignerRegularity.DawChannelRegular, j, 0),
                            new FunctionId("VPot.Slow", AssignerRegularity.DawChannelRegular, j, 0)
                        });
                    // Flip AlwaysOn selects FaderGain. Otherwise the target is McuLowerLcdText, a
                    // name EnsureMcuLabelAdaptorsBuilt also gives a per-channel pass-through
                    // function.
                    var perStripFlippableOverrideFnKey = new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                        new FunctionId(
                            "McuFaderGainReadoutRegardlessOfFlip",
                            AssignerRegularity.DawChannelRegular,
                            j,
                            0),
                        new FunctionId(
                            "Flip",
                            AssignerRegularity.DawControlMidiPortRegular,
                            i, 0),
                        curLedValue => curLedValue.LedStatus == LedStatus.AlwaysOn ? 0 : 1,
                        new FunctionId[]
                        {
                            new FunctionId("FaderGain", AssignerRegularity.DawChannelRegular, j, 0),
                            new FunctionId("McuLowerLcdText", AssignerRegularity.DawChannelRegular, j, 0)
                        });
                    // Flip AlwaysOn selects FaderGain. Otherwise the target is the plain VPot of
                    // the same channel.
                    var perStripFlippableOverrideFnKeyVpot = new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                        new FunctionId(
                            "FaderGainRegardlessOfFlip",
                            AssignerRegularity.DawChannelRegular,
                            j,
                            0),
                        new FunctionId(
                            "Flip",
                            AssignerRegularity.DawControlMidiPortRegular,
                            i, 0),
                        curLedValue => curLedValue.LedStatus == LedStatus.AlwaysOn ? 0 : 1,
                        new FunctionId[]
                        {
                            new FunctionId("FaderGain", AssignerRegularity.DawChannelRegular, j, 0),
                            new FunctionId("VPot", AssignerRegularity.DawChannelRegular, j, 0)
                        });
                    // The second target is the VPotOrVPotSlow forwarder built above for this
                    // channel, so the result goes through two choices: first Flip, then AssignIO.
                    // Example: with Flip off and AssignIO AlwaysOn, channel j ends at VPot.
                    var perStripFlippableOverrideSlowFnKeyVpot = new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                        new FunctionId(
                            "SlowFaderGainRegardlessOfFlip",
                            AssignerRegularity.DawChannelRegular,
                            j,
                            0),
                        new FunctionId(
                            "Flip",
                            AssignerRegularity.DawControlMidiPortRegular,
                            i, 0),
                        curLedValue => curLedValue.LedStatus == LedStatus.AlwaysOn ? 0 : 1,
                        new FunctionId[]
                        {
                            new FunctionId("FaderGain", AssignerRegularity.DawChannelRegular, j, 0),
                            new FunctionId("VPotOrVPotSlow", AssignerRegularity.DawChannelRegular, j, 0)
                        });
                    // The targets are in the opposite order here. HuiTrackActive AlwaysOn gives
                    // NoFunctionId, and any other status gives FaderGainRegardlessOfFlip, which
                    // then makes its own choice by Flip.
                    var perStripFlippableWithV1FaderGainFunction = new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                        new FunctionId(
                            "HuiFaderGainOrNoFunction",
                            AssignerRegularity.DawChannelRegular,
                            j,
                            0),
                        new FunctionId(
                            "HuiTrackActive",
                            AssignerRegularity.DawChannelRegular,
                            j,
                            0),
                        curLedValue => curLedValue.LedStatus == LedStatus.AlwaysOn ? 0 : 1,
                        new FunctionId[]
                        {
                            NoFunctionId,
                            new FunctionId("FaderGainRegardlessOfFlip", AssignerRegularity.DawChannelRegular, j, 0)
                        });
                    // Flip AlwaysOn selects FaderGain. Otherwise the target is NameValue for the
                    // same channel.
                    var perStripFlippableFaderReadoutHui = new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                        new FunctionId(
                            "HuiFaderGainReadoutRegardlessOfFlip",
                            AssignerRegularity.DawChannelRegular,
                            j,
                            0),
                        new FunctionId(
                            "Flip",
                            AssignerRegularity.DawControlMidiPortRegular,
                            i, 0),
                        curLedValue => curLedValue.LedStatus == LedStatus.AlwaysOn ? 0 : 1,
                        new FunctionId[]
                        {
                            new FunctionId("FaderGain", AssignerRegularity.DawChannelRegular, j, 0),
                            new FunctionId("NameValue", AssignerRegularity.DawChannelRegular, j, 0)
                        });
                    // Works like HuiFaderGainOrNoFunction. HuiTrackActive AlwaysOn yields
                    // NoFunctionId, and otherwise the target is the readout forwarder just above,
                    // which then chooses by Flip.
                    var perStripFlippableHuiFaderReadoutOrNoFunction = new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                        new FunctionId(
                            "HuiFaderGainReadoutOrNoFunction",
                            AssignerRegularity.DawChannelRegular,
                            j,
                            0),
                        new FunctionId(
                            "HuiTrackActive",
                            AssignerRegularity.DawChannelRegular,
                            j,
                            0),
                        curLedValue => curLedValue.LedStatus == LedStatus.AlwaysOn ? 0 : 1,
                        new FunctionId[]
                        {
                            NoFunctionId,
                            new FunctionId("HuiFaderGainReadoutRegardlessOfFlip", AssignerRegularity.DawChannelRegular, j, 0)
                        });
                }
            }
        }

        /// <summary>
        /// Builds the Cubase detection switch, page-number text and label squishers for each DAW,
        /// plus two pass-through LCD text functions for every channel.
        /// </summary>
        public static void EnsureMcuLabelAdaptorsBuilt()
        {
            var alreadyBuilt = false;
            lock (s_lock)
            {
                alreadyBuilt = s_mcuLabelHelperFuncsBuilt;
                s_mcuLabelHelperFuncsBuilt = true;
            }

            if (alreadyBuilt)
            {
                return;
            }

            // Once per DAW: a Cubase-protocol switch and a shared page-number text and set. Then,
            // for each of that DAW's ports, four label squishers and the per-channel
            // pass-throughs.
            foreach (var daw in AssignerRegularityHelper.AllRegulars(
                AssignerRegularity.DawTypeRegular))
            {
                // One CubaseActiveOnDaw id per DAW. It is passed as the enable function to every
                // squisher built for that DAW's ports.
                var dawIsCubaseFunctionId = new FunctionId(
                    "CubaseActiveOnDaw",
                    AssignerRegularity.DawTypeRegular,
                    daw,
                    0);

                // Maps DawPortConfiguredProtocol on the DAW's first port onto the
                // CubaseActiveOnDaw switch, with Cubase as the only DawType in the list. No
                // reference is kept, so constructing it is all this statement does.
                new EnumToSwitch<DawType>(
                    new FunctionId(
                        "DawPortConfiguredProtocol",
                        AssignerRegularity.DawControlMidiPortRegular,
                        GetFirstVirtualMidiPortForDaw(daw),
                        0),
                    dawIsCubaseFunctionId,
                    new string[] { "CAON", "Cubase Active On Daw" },
                    new System.Collections.Generic.List<DawType> { DawType.Cubase },
                    null,
                    null,
                    null,
                    null,
                    true,
                    true);

                // One CubasePageNumber text per DAW, starting as "00/00". It is handed to both
                // drop-page squishers on every port of the DAW.
                var dawCubasePageNumberFunc = new ReadonlyStringAssignerFunction(
                    "CubasePageNumber",
                    AssignerRegularity.DawTypeRegular,
                    daw,
                    0,
                    "00/00",
                    null);
                // Created once per DAW, outside the port loop, so every port of a DAW passes the
                // same page-number set to its drop-page squishers.
                var dawCubasePageNumberFuncSet = new CubaseLabelSquisher.PageNumberFunctions();

                // Each virtual MIDI port of the DAW gets its own four squishers.
                foreach (var layerToVirtualMidiPort in GetVirtualMidiPortRangeForDaw(daw))
                {
                    // The raw upper squisher reads PathScribble and produces
                    // CubaseMcuUpperLcdText. The raw lower one reads PathLabel and produces
                    // CubaseMcuLowerLcdText.
                    var upperRawFunc = new CubaseLabelSquisher(
                        layerToVirtualMidiPort,
                        "PathScribble",
                        "CubaseMcuUpperLcdText",
                        new string[] { "CLbl", "CubaseUpperLabel" },
                        8,
                        enableFunctionId: dawIsCubaseFunctionId);
                    var lowerRawFunc = new CubaseLabelSquisher(
                        layerToVirtualMidiPort,
                        "PathLabel",
                        "CubaseMcuLowerLcdText",
                        new string[] { "CLbl", "CubaseLowerLabel" },
                        13,
                        enableFunctionId: dawIsCubaseFunctionId);
                    // The drop-page variants keep the raw squishers' sources and numeric
                    // arguments. They add the DAW's page-number function, a 1 for upper and a 0
                    // for lower, and the shared set, and they produce the PageRemoved texts.
                    var upperDropPageFunc = new CubaseLabelSquisher(
                        layerToVirtualMidiPort,
                        "PathScribble",
                        "CubaseMcuUpperPageRemovedLcdText",
                        new string[] { "CLbl", "CubaseUpperLabel" },
                        8,
                        dawCubasePageNumberFunc,
                        1,
                        dawCubasePageNumberFuncSet,
                        enableFunctionId: dawIsCubaseFunctionId);
                    var lowerDropPageFunc = new CubaseLabelSquisher(
                        layerToVirtualMidiPort,
                        "PathLabel",
                        "CubaseMcuLowerPageRemovedLcdText",
                        new string[] { "CLbl", "CubaseLowerLabel" },
                        13,
                        dawCubasePageNumberFunc,
                        0,
                        dawCubasePageNumberFuncSet,
                        enableFunctionId: dawIsCubaseFunctionId);

                    // Each squisher is registered with its partner in both directions, and raw
                    // pairs only with raw. Changing one registration without its mirror leaves the
                    // link one-sided.
                    upperRawFunc.RegisterOtherDisplay(lowerRawFunc);
                    lowerRawFunc.RegisterOtherDisplay(upperRawFunc);

                    // The drop-page squishers are paired with each other in the same two-way
                    // manner.
                    upperDropPageFunc.RegisterOtherDisplay(lowerDropPageFunc);
                    lowerDropPageFunc.RegisterOtherDisplay(upperDropPageFunc);

                    // The channels are this port's per-DAW channel regulars as given by
                    // RegularityUtils. Each of them gets the two pass-through functions.
                    foreach (var i in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(layerToVirtualMidiPort))
                    {
                        // McuUpperLcdText passes channel i's PathLabel straight through, and
                        // McuLowerLcdText below passes PathScribble. This is the opposite pairing
                        // to the raw squishers, which feed PathScribble to the upper text.
                        new StraightThroughFunction(
                            "McuUpperLcdText",
                            new NetworkFunctionId(
                                "PathLabel",
                                AssignerRegularity.DawChannelRegular,
                                i,
                                0,
                                location: AssignerFunctionLocation.AssignerFunction));
                        // This McuLowerLcdText is the name that
                        // McuFaderGainReadoutRegardlessOfFlip selects when Flip is not AlwaysOn.
                        new StraightThroughFunction(
                            "McuLowerLcdText",
                            new NetworkFunctionId(
                                "PathScribble",
                                AssignerRegularity.DawChannelRegular,
                                i,
                                0,
                                location: AssignerFunctionLocation.AssignerFunction));
                    }
                }
            }
        }
    }
}
