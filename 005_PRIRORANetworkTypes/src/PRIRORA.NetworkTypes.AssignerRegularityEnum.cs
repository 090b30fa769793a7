/*
 * Defines AssignerRegularity, the granularity at which an assigner is applied, as plain integer
 * values. NotSet and the Per... members from PerStrip to PerPrirora4kBChannelStripPlugin take
 * consecutive implicit numbers from 0 to 104, and the members from UfLayer onward set their
 * numbers explicitly from 107. Every name after variableControl is an alias: it reuses the number
 * of a member declared above and compares equal to it, so code that tests for a regularity treats
 * all of its names the same way. Because members are told apart only by number, any value kept or
 * exchanged as its number reads as a different member once that number moves.
 */
namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The regularity with which an assigner is applied
    /// </summary>
    public enum AssignerRegularity
    {
        /// <summary>
        /// Not Set
        /// </summary>
        NotSet,

        /// <summary>
        /// No member from here to PerPrirora4kBChannelStripPlugin has an initialiser, so each is
        /// one more than the member before it: PerStrip is 1, PerConsole 5, PerAutomatic 22,
        /// PerNucleusXTile 85 and PerUf1Tile 103. Inserting, removing or reordering a member in
        /// this run shifts every later implicit number, and the aliases below would then follow
        /// their new targets.
        /// </summary>
        PerStrip,
        
        PerBay,
        
        /// <summary>
        /// PerSurface is 3, and its only alias below is x00000003.
        /// </summary>
        PerSurface,
        
        PerProxy,
        
        /// <summary>
        /// PerConsole is 5. Regular5, Global and the long run of names starting at Regular5 below
        /// all equal this value, so a test such as regularity == AssignerRegularity.PerConsole is
        /// true for each of them.
        /// </summary>
        PerConsole,
        
        PerChan,
        
        PerDspChan,
        
        PerAux,
        
        PerDspAux,
        
        PerStem,
        
        PerDspStem,
        
        PerMaster,
        
        PerDspMaster,
        
        PerDryChan,
        
        PerDspDryChan,
        
        PerDryAux,
        
        PerDspDryAux,
        
        PerDryStem,
        
        PerDspDryStem,
        
        PerDryMaster,
        
        PerDspDryMaster,
        
        /// <summary>
        /// PerAutomatic is 22; Auto, Dynamic, PowerOf2 and the other names in the Auto group below
        /// are aliases of it.
        /// </summary>
        PerAutomatic,
        
        PerAssigner,
        
        PerRackObject,
        
        PerDspRackObject,
        
        PerRack,
        
        PerRackSlot,
        
        PerSlaveRackMeter,
        
        PerMuteGroup,
        
        PerVca,
        
        PerTalkbackChan,
        
        PerDspTalkbackChan,
        
        /// <summary>
        /// PerLayer is 33, but none of the layer-like aliases below point here: Layer, Layers and
        /// DawLayer equal PerUf8Layer (108), LayerRegular equals PerConsole (5) and LayerStrip
        /// equals PerStrip (1).
        /// </summary>
        PerLayer,
        
        PerBank,
        
        /// <summary>
        /// PerSoloBus is 35. The alias Solo below is not this value but PerPrirora12AflBus (102).
        /// </summary>
        PerSoloBus,
        
        PerSoloChan,
        
        PerDspSoloChan,
        
        PerMatrixChan,
        
        PerDspMatrixChan,
        
        PerMatrix,
        
        PerMadiCard,
        
        PerBlacklightCard,
        
        PerEffectsLoop,
        
        PerInternalIO,
        
        PerRehearsalSlot,
        
        PerAutomationCue,
        
        PerRemoteIODevice,
        
        PerNetworkIOCard,
        
        PerTrackBus,
        
        PerDspTrackBus,
        
        PerMixMinus,
        
        PerDspMixMinus,
        
        PerAutoMixGroup,
        
        PerAflBus,
        
        PerDspAflBus,
        
        PerPflBus,
        
        PerDspPflBus,
        
        PerToneBus,
        
        PerDspToneBus,
        
        PerIdentBus,
        
        PerDspIdentBus,
        
        PerStudioMonitor,
        
        PerMonitorSection,
        
        PerEvent,
        
        PerScreen,
        
        PerKvmCard,
        
        PerMeterBridgeSlot,
        
        PerControllerChan,
        
        PerControllerMaster,

        PerLocalAutomatedSurface,
        
        PerRemoteAutomatedSurface,

        PerTacoBank,
        
        /// <summary>
        /// PerControlledDaw is 73, the target of Daw, P5, PerDaw and the other names in the Daw
        /// group below.
        /// </summary>
        PerControlledDaw,
        
        /// <summary>
        /// PerDawControlMidiPort is 74, the target of DawControlMidiPort, P6, MidiPort and the
        /// other names in that group below.
        /// </summary>
        PerDawControlMidiPort,
        
        /// <summary>
        /// PerDawChan is 75. Channel and ChannelStrip below equal this value, not PerChan (6).
        /// </summary>
        PerDawChan,
        
        PerMeterBridgeScreen,

        PerChannelView,

        PerIpMidiPort,
        
        PerSignalSwitcher,

        PerTalkbackGroup,

        PerOscDevice,

        /// <summary>
        ///  To support backwards compatible serialisation
        /// </summary>
        [System.Obsolete("Not in use anymore")]
        PerLogitonixPlugin,

        /// <summary>
        /// PerOscControlPath is 83 only because the obsolete PerLogitonixPlugin above still holds
        /// 82. Removing that member would lower this member and every later implicit member by one.
        /// </summary>
        PerOscControlPath,

        /// <summary>
        /// PerDawLayer is 84, and only NucleusChannelStrip aliases it. DawLayer and
        /// NucleusXPerDawLayer below equal PerUf8Layer (108) instead.
        /// </summary>
        PerDawLayer,

        /// <summary>
        /// PerNucleusXTile is 85. x00000055, Regular85 and Eighths_Of_Input_Signals all equal it;
        /// Eighths_Of_Input_Signals is declared among the explicit members, but its position does
        /// not change its value.
        /// </summary>
        PerNucleusXTile,

        /// <summary>
        /// PerSoftKey is 86, which x00000056 and SoftKey below equal; PerSoftKeyBank follows as 87.
        /// </summary>
        PerSoftKey,

        PerSoftKeyBank,

        /// <summary>
        /// PerPluginControllerTile is 88, and PluginControllerTile, Custom1 and Scope below equal
        /// it.
        /// </summary>
        PerPluginControllerTile,
        
        /// <summary>
        /// PerNativeChannelStripPlugin is 89, which matches the alias Regular89.
        /// PerNativeBusCompPlugin follows as 90, and the three plugin mixer slot members after it
        /// are 91 to 93.
        /// </summary>
        PerNativeChannelStripPlugin,
        
        PerNativeBusCompPlugin,
        
        PerPluginMixerChannelStripSlot,
        
        PerPluginMixerBusCompSlot,
        
        PerPluginMixerBusCompThumbnailSlot,

        /// <summary>
        /// The PRIRORA12 members run from PerPrirora12Unit (94) to PerPrirora12AflBus (102).
        /// PerPrirora12LineOut (100) is the only one with no alias below.
        /// </summary>
        PerPrirora12Unit,

        PerPrirora12AnalogueInput,

        PerPrirora12DigitalInput,

        PerPrirora12PlaybackReturn,

        PerPrirora12TalkbackChan,
        
        PerPrirora12MonitorOut,
        
        PerPrirora12LineOut,

        PerPrirora12HeadphoneOut,

        PerPrirora12AflBus,

        /// <summary>
        /// PerUf1Tile is 103, which matches x00000067, Regular103 and T_103_TileRegular below.
        /// </summary>
        PerUf1Tile,

        /// <summary>
        /// PerPrirora4kBChannelStripPlugin is 104, the last implicit value. A member added straight
        /// after it with no initialiser would take 105, because UfLayer sets its own number.
        /// </summary>
        PerPrirora4kBChannelStripPlugin,

        // Names the parts brought in later (001, 007, 010, 016 to 041) use. New regularities first:
        // 107, 108, 110 and 113 are the numbers callers give them (x0000006B, x0000006C, Regular110,
        // Regular113); the others are numbered from 114, leaving 105, 106, 109, 111 and 112 free.

        /// <summary> UF1 layers; x0000006B and T_107_LayerRegular give 107. </summary>
        UfLayer = 107,

        /// <summary> UF8 layers; x0000006C gives 108. </summary>
        PerUf8Layer = 108,

        /// <summary> Strips of the UF8 tiles; Regular110 gives 110. </summary>
        PerTileStripRegularity = 110,

        /// <summary> 4K E channel strip plugin; Regular113 gives 113 (Lcd4kEName). </summary>
        PerPrirora4kEChannelStripPlugin = 113,

        /// <summary> Meter plugin. </summary>
        PerPriroraMeterPlugin = 114,

        /// <summary> USB busses; ControlRoomConstants.MaxNumberOfUsbAudioDeviceMeters = 29. </summary>
        UsbBusses = 115,

        /// <summary> Channel strip plugin target. </summary>
        WindowsAudioOutputLeg1 = 116,

        /// <summary> Channel strip plugin target. </summary>
        PluginMixersBus1 = 117,

        /// <summary> Channel strip plugin target. </summary>
        AvbBusses = 118,

        /// <summary> Meter plugin target. </summary>
        ReaperResourceRegular = 119,

        /// <summary> PRIRORA12 monitor bus (033); only MonitorBus 1 is used. </summary>
        MonitorBus = 120,

        /// <summary> 018 audio engine path. </summary>
        Prirora12AudioEngineInputInput1 = 121,

        /// <summary> 018 audio engine path. </summary>
        Prirora12AudioEngineInputInput2 = 122,

        /// <summary> 018 audio engine path. </summary>
        Prirora12AudioEngineInputVirtualTalkbackOne = 123,

        /// <summary> 018 audio engine path. </summary>
        Prirora12AudioEngineInputVirtualTalkbackTwo = 124,

        /// <summary> 018 audio engine path. </summary>
        Prirora12AudioEngineEngineOutputAuxX = 125,

        /// <summary> 018 audio engine path. </summary>
        Prirora12AudioEngineEngineOutputAuxY = 126,

        /// <summary> 018 audio engine path. </summary>
        Prirora12AudioEngineEngineOutputMain = 127,

        /// <summary> 018 audio engine path. </summary>
        Prirora12AudioEngineDspUsbLoopbackCapture = 128,

        /// <summary> 033 Prirora12PathConfig path. </summary>
        Prirora12Monitor = 129,

        /// <summary> 033 Prirora12PathConfig path. </summary>
        Prirora12MonitorBuses = 130,

        /// <summary> 033 Prirora12PathConfig path. </summary>
        Prirora12MonitorInputs = 131,

        /// <summary> 033 Prirora12PathConfig path. </summary>
        Prirora12MonitorTalkbackInputs = 132,

        /// <summary> 033 Prirora12PathConfig path. </summary>
        Prirora12MonitorBusRouting = 133,

        /// <summary> 033 Prirora12PathConfig path. </summary>
        Prirora12WordClockInput = 134,

        /// <summary> 033 Prirora12PathConfig path. </summary>
        Prirora12MainInput = 135,

        /// <summary> 033 Prirora12PathConfig path. </summary>
        Prirora12MainTalkbackInput = 136,

        /// <summary> 033 Prirora12PathConfig path. </summary>
        Prirora12SurroundIo = 137,

        /// <summary> 033 Prirora12PathConfig path. </summary>
        Prirora12AltsAndTb = 138,

        /// <summary> 033 Prirora12PathConfig path. </summary>
        Prirora12MainOutput = 139,

        /// <summary> 033 Prirora12PathConfig path. </summary>
        Prirora12AesSource = 140,

        /// <summary> 033 Prirora12PathConfig path. </summary>
        Prirora12TalkbackFromInput = 141,

        /// <summary> 033 Prirora12PathConfig path. </summary>
        Prirora12TalkbackFromClient = 142,

        /// <summary> 033 Prirora12PathConfig path. </summary>
        Prirora12TalkbackFromMics = 143,

        /// <summary> 033 Prirora12PathConfig path. </summary>
        Prirora12Meter = 144,

        /// <summary> ADAT input ports. </summary>
        Prirora12AdatIn = 145,

        /// <summary> PRIRORA12 centre section. </summary>
        Prirora12CentreSection = 146,

        /// <summary> PRIRORA12 DSP; regular 1. </summary>
        Prirora12Dsp = 147,

        /// <summary> 032 DSP index map: PC left localise. </summary>
        LocalisePcLeft = 148,

        /// <summary> 032 DSP index map: PC right localise. </summary>
        LocalisePcRight = 149,

        /// <summary> MacOS virtual MIDI endpoints. </summary>
        MacVirtualMidiInputAssignerRegular = 150,

        /// <summary> Plugin mixer meter plugin slots. </summary>
        PerMeterPluginSlot = 151,

        /// <summary> Plugin slots of the project. </summary>
        PerProjectPluginSlot = 152,

        /// <summary> Tiles a plugin mix can exclude (PluginCommonConfiguration m_tilesExcluded). </summary>
        Eighths_Of_Input_Signals = PerNucleusXTile,

        /// <summary> UF1 screen switch positions. </summary>
        Uf1ScreenSwitches = 154,

        /// <summary> MIDI endpoints (MidiEndpointId.Source/Destination). </summary>
        MidiEndpoint = 155,

        /// <summary> PRIRORA12 test mode controls; callers use regular 1. </summary>
        TestMode = 156,

        /// <summary> 041 PluginFunctionGroup virtual (encoded) regulars. </summary>
        Virtual = 158,

        /// <summary> 025 AssignerVariable: the function of a variable. </summary>
        variable = 159,

        /// <summary> 025 AssignerVariable: the control of a variable. </summary>
        variableControl = 160,

        // Other names for the regularities above and the written ones.

        Global = PerConsole,
        /// <summary>
        /// From here on every member is an alias, and no new number is declared. Enum.Parse accepts
        /// any of these names, but for a value shared by several names Enum.GetName and ToString
        /// may return any one of them, not necessarily the Per... name. A switch cannot list two
        /// names with the same value as separate case labels.
        /// </summary>
        Regular5 = PerConsole,
        T_005_GlobalRegular = PerConsole,
        SoftRegular = PerConsole,
        TileMatrix = PerConsole,
        REGNone = PerConsole,
        Constant = PerConsole,
        None = PerConsole,
        Permanent = PerConsole,
        LayerRegular = PerConsole,
        PageRegular = PerConsole,
        LegacySingular = PerConsole,
        UNIT1 = PerConsole,
        Singular = PerConsole,
        One_to_one = PerConsole,
        World = PerConsole,
        Boolean = PerConsole,
        CriticalAlwaysSend = PerConsole,
        System = PerConsole,
        Page = PerConsole,
        Continuous = PerConsole,
        StaticGui = PerConsole,
        Regular09 = PerConsole,
        Regular07 = PerConsole,
        PowerOf3 = PerConsole,
        ControlRoomFixed = PerConsole,
        UniqueLayerHeaderAssignerRegular = PerConsole,
        Special = PerConsole,
        Generic = PerConsole,
        Fake = PerConsole,
        AllMOsX_AllTilesXEncoders_Global_LCD = PerConsole,
        WholeConsole = PerConsole,
        SwitchGroupExpertFunction = PerConsole,
        OutputState = PerConsole,
        HardRegular = PerConsole,
        Blank = PerConsole,
        Any = PerConsole,
        AppInstance1 = PerConsole,
        Index00 = PerConsole,
        GuiPage = PerConsole,
        PerGuiPage = PerConsole,
        Eight = PerConsole,
        KeyListener = PerConsole,
        GlobalParams = PerConsole,
        CampusWide = PerConsole,
        Unspecified = PerConsole,
        UniqueMacVirtualMidiAssignerRegular = PerConsole,
        SimpleControlProtocol = PerConsole,
        RegularityPluginMixer = PerConsole,
        RegularityNoControl = PerConsole,
        P3 = PerConsole,
        Network = PerConsole,
        Logitonix = PerConsole,
        Layer1Selection = PerConsole,
        Irregular = PerConsole,
        MusterNonCritical = PerConsole,
        Nucleus = PerConsole,
        PlugInAddon = PerConsole,
        ONCHANGE = PerConsole,
        My1Gui = PerConsole,
        Module = PerConsole,
        MeterSlots = PerConsole,
        GuiGlobal = PerConsole,
        DiscreteInfo = PerConsole,
        DAW_AssigningUs = PerConsole,
        DAW = PerConsole,
        Control = PerConsole,
        ControlBank = PerConsole,
        AssignerSingleton = PerConsole,
        AssignerInternalSafe = PerConsole,
        AssignerConfig = PerConsole,
        /// <summary>
        /// All and Any are single values equal to PerConsole (5), not combinations of other
        /// members; the enum has no Flags attribute.
        /// </summary>
        All = PerConsole,
        Fixed = PerConsole,
        /// <summary>
        /// Surface here is PerConsole (5), not PerSurface (3).
        /// </summary>
        Surface = PerConsole,
        StaticGuiFunctions = PerConsole,
        StaticGuiControls = PerConsole,
        OrderedPluginsTrackers = PerConsole,
        Base = PerConsole,
        LogitonixNucleusRegularity = PerConsole,
        AppInstance0 = PerConsole,
        TileInfo = PerConsole,
        /// <summary>
        /// Undefined, Unspecified, NonRegular and NotRegular equal PerConsole (5), not NotSet. A
        /// check for an unset regularity has to test NotSet or the aliases listed after this run.
        /// </summary>
        Undefined = PerConsole,
        DawSetupRegular = PerConsole,
        FaderbankRegular = PerConsole,
        FinalFormat = PerConsole,
        FileData = PerConsole,
        ControlRoomLayerRegularity = PerConsole,
        InterfaceTab = PerConsole,
        ConnectedPluginNoHostedPluginIsSelected = PerConsole,
        OrderedPluginsControllingDaw = PerConsole,
        Preset = PerConsole,
        AllTheTime = PerConsole,
        NonRegular = PerConsole,
        Host = PerConsole,
        ChannelSetup = PerConsole,
        Consume = PerConsole,
        Insert = PerConsole,
        GlobalEuphonixStatus = PerConsole,
        NotRegular = PerConsole,
        GlobalPort = PerConsole,
        ApplicationFunction = PerConsole,

        /// <summary>
        /// These names equal NotSet (0), which is also the value of default(AssignerRegularity), so
        /// an enum field that has never been set reads as any of them.
        /// </summary>
        NeverAssigned = NotSet,
        Unassigned = NotSet,
        RegularityNoFunction = NotSet,
        Invalid = NotSet,
        NotMapped = NotSet,
        No = NotSet,
        DAW_Generic = NotSet,
        RegularityRegularity = NotSet,

        Auto = PerAutomatic,
        // 022 makes its automatic controls under these names: AutoEventAssignerControl numbers
        // only the controls of PerAutomatic, so under another value they would share one id.
        DawLayerMidiPort = PerAutomatic,
        Neutral = PerAutomatic,
        FullyFlexible = PerAutomatic,
        Automatic = PerAutomatic,
        LayerToPanning = PerAutomatic,
        Bidirectional16BitIndex = PerAutomatic,
        Dynamic = PerAutomatic,
        // 036 and 041 make their automatic controls under these names too.
        PowerOf2 = PerAutomatic,
        NucleusXLayerSelection = PerAutomatic,
        LayerOptionSelection = PerAutomatic,
        MasterStripFollowsDawSelectionState = PerAutomatic,

        /// <summary>
        /// x00000003 equals PerSurface (3).
        /// </summary>
        x00000003 = PerSurface,

        /// <summary>
        /// These names take their value from PerNucleusXTile (85). If the implicit run above were
        /// renumbered they would follow it, and names that carry a number, such as Regular85, would
        /// no longer match their value.
        /// </summary>
        x00000055 = PerNucleusXTile,
        Regular85 = PerNucleusXTile,
        NucleusXTile = PerNucleusXTile,
        AssignerRegularity1 = PerNucleusXTile,
        Tile1 = PerNucleusXTile,
        LogitonixTileRegularity = PerNucleusXTile,
        NucApp = PerNucleusXTile,
        EvratixRightTile = PerNucleusXTile,
        Regular = PerNucleusXTile,
        Assigner = PerNucleusXTile,
        NucleusX = PerNucleusXTile,
        /// <summary>
        /// master, in lower case, is 85 (PerNucleusXTile), not PerMaster (12).
        /// </summary>
        master = PerNucleusXTile,
        PerEncoderTile = PerNucleusXTile,
        Single = PerNucleusXTile,
        DawCtrl = PerNucleusXTile,
        RegNucleusXSourceTile = PerNucleusXTile,
        NucleusXDevice = PerNucleusXTile,
        LayerOption = PerNucleusXTile,
        Tile_PerSoftKeySet = PerNucleusXTile,
        TileRegular = PerNucleusXTile,

        /// <summary>
        /// Tile and the other names in this group are PerUf1Tile (103), whereas Tile1 and
        /// TileRegular above are PerNucleusXTile (85).
        /// </summary>
        x00000067 = PerUf1Tile,
        Regular103 = PerUf1Tile,
        T_103_TileRegular = PerUf1Tile,
        Tile = PerUf1Tile,
        UfTile = PerUf1Tile,
        TileRegular_UF1 = PerUf1Tile,
        UF1Tile = PerUf1Tile,
        Uf1Tile = PerUf1Tile,
        CpUf1Tile = PerUf1Tile,
        Header = PerUf1Tile,
        Plugin = PerUf1Tile,
        InterfaceRelated = PerUf1Tile,
        Regularity_001 = PerUf1Tile,
        P1 = PerUf1Tile,
        MultiTileMidiCcPages = PerUf1Tile,

        PluginControllerTile = PerPluginControllerTile,
        Custom1 = PerPluginControllerTile,
        TileRegular_EVRATIX_VIRTUAL = PerPluginControllerTile,
        Scope = PerPluginControllerTile,

        /// <summary>
        /// These names equal PerPrirora12Unit (94).
        /// </summary>
        Prirora12MainUnit = PerPrirora12Unit,
        Prirora12Device = PerPrirora12Unit,
        Prirora12Tile = PerPrirora12Unit,
        MixConnectControl = PerPrirora12Unit,
        Prirora12_Legacy = PerPrirora12Unit,
        Prirora12Gui = PerPrirora12Unit,
        TimeAndEventTriggered = PerPrirora12Unit,

        /// <summary>
        /// These aliases equal the explicit 110, so renumbering the implicit run above does not
        /// move them.
        /// </summary>
        Regular110 = PerTileStripRegularity,
        PerStripUf = PerTileStripRegularity,
        SubRegular = PerTileStripRegularity,
        Device = PerTileStripRegularity,
        RegPerNucleusStrip = PerTileStripRegularity,

        /// <summary>
        /// Strip and the other names in this group equal PerStrip (1).
        /// </summary>
        Strip = PerStrip,
        LgxChannelRegular_Mackie = PerStrip,
        REGCall = PerStrip,
        String = PerStrip,
        REGEighteen = PerStrip,
        LayerStrip = PerStrip,

        /// <summary>
        /// These names equal UfLayer (107), not PerUf8Layer (108).
        /// </summary>
        x0000006B = UfLayer,
        T_107_LayerRegular = UfLayer,
        Plugins = UfLayer,
        P7 = UfLayer,
        P9 = UfLayer,
        Uf1 = UfLayer,
        REGTwelve = UfLayer,
        RegLayer = UfLayer,
        LayerBTestPage = UfLayer,
        ProductLayerUf1 = UfLayer,
        TileRegularityLower = UfLayer,
        Uf1Master = UfLayer,
        PluginVPotAutomationControl = UfLayer,

        /// <summary>
        /// x0000006C and the names after it equal PerUf8Layer (108), the largest layer group in the
        /// enum.
        /// </summary>
        x0000006C = PerUf8Layer,
        Huge = PerUf8Layer,
        NucleusXLayer = PerUf8Layer,
        LayerRegulars = PerUf8Layer,
        LayerHeaderRegulars = PerUf8Layer,
        Std = PerUf8Layer,
        LTotal = PerUf8Layer,
        RegLayerMaster = PerUf8Layer,
        MidiCcLayerAssign1 = PerUf8Layer,
        LayerFSends = PerUf8Layer,
        ProductLayerUf8 = PerUf8Layer,
        DawCtrlRegularityLower = PerUf8Layer,
        HuiControlRoomOverlay = PerUf8Layer,
        GroupModeDaw = PerUf8Layer,
        GenericFunction_PerLayerDaw = PerUf8Layer,
        LayerActivatedRegularity = PerUf8Layer,
        PerDawChannelLayerIn8Layers = PerUf8Layer,
        PerNoNotificationIn8Layers = PerUf8Layer,
        ControlSurfaceLayers = PerUf8Layer,
        SingleNonRelative = PerUf8Layer,
        Layers = PerUf8Layer,
        Layering = PerUf8Layer,
        // 022 SelectionModeManager: its layer is a RegLayerMaster regular, grouped with
        // SelectionSwitchesSelectionModeControl (SingleNonRelative).
        Layer = PerUf8Layer,
        // The DAW layer of 022, 036 and 041 is the UF8 layer: they name one function on it under
        // these and the names above alike (LayerOptionSelection, LayerSelectionMode,
        // ChannelViewModeActive, HuiPluginMode).
        DawLayer = PerUf8Layer,
        /// <summary>
        /// NucleusXPerDawLayer equals PerUf8Layer (108), not PerDawLayer (84).
        /// </summary>
        NucleusXPerDawLayer = PerUf8Layer,
        LayerToDawCompleteNameAndValue = PerUf8Layer,
        LayerSpecific = PerUf8Layer,

        /// <summary>
        /// NucleusChannelStrip is the only alias of PerDawLayer (84).
        /// </summary>
        NucleusChannelStrip = PerDawLayer,

        /// <summary>
        /// Daw and the names after it up to DisplayControlRegular equal PerControlledDaw (73).
        /// Local in this group is 73 as well.
        /// </summary>
        Daw = PerControlledDaw,
        // 041 Uf1TileGroups: P5 is the DAW (CubaseActiveOnDaw, DefaultVSelect per DAW), P6 a DAW
        // control MIDI port (GetFirstPortForLayer, the centre section's TcShuttle, CsMute, Pan),
        // P8 a DAW channel (VSel, SendActive, HuiTrackActive over the DAW's first channels).
        P5 = PerControlledDaw,
        RegDaw = PerControlledDaw,
        ControlRoomMidi = PerControlledDaw,
        REGDaw = PerControlledDaw,
        DawRegular = PerControlledDaw,
        DawTypeRegular = PerControlledDaw,
        DawInstance = PerControlledDaw,
        MasterStripChannel = PerControlledDaw,
        PluginMixers = PerControlledDaw,
        PluginMain = PerControlledDaw,
        Local = PerControlledDaw,
        ROHost = PerControlledDaw,
        OrderedPluginsFunctions = PerControlledDaw,
        AllRegulars = PerControlledDaw,
        PriroraPlugin = PerControlledDaw,
        TileRegular_EVRATIX_VIRTUAL_MCU = PerControlledDaw,
        LgxReservedSoftRegular_DynamicDawHostNumbers = PerControlledDaw,
        VstHostRemotePlugins = PerControlledDaw,
        LayeringDaw = PerControlledDaw,
        CrNamedStudio = PerControlledDaw,
        CrLayeringDaw = PerControlledDaw,
        Dynamic8BitType = PerControlledDaw,
        CurrentMonitorChanFunction = PerControlledDaw,
        NativeDaw = PerControlledDaw,
        PerDaw = PerControlledDaw,
        Dawctrl203 = PerControlledDaw,
        Controller = PerControlledDaw,
        DawSetupInfo = PerControlledDaw,
        DisplayControlRegular = PerControlledDaw,

        /// <summary>
        /// DawControlMidiPort and the names after it up to Private equal PerDawControlMidiPort
        /// (74).
        /// </summary>
        DawControlMidiPort = PerDawControlMidiPort,
        P6 = PerDawControlMidiPort,
        DawControlMidiPortRegular = PerDawControlMidiPort,
        VirtualMidiPort = PerDawControlMidiPort,
        MidiPort = PerDawControlMidiPort,
        Midi = PerDawControlMidiPort,
        RouterMidiNode = PerDawControlMidiPort,
        SinglePort = PerDawControlMidiPort,
        FrontLeftNearSwitch = PerDawControlMidiPort,
        ControlRoomPlugin = PerDawControlMidiPort,
        GroupMode = PerDawControlMidiPort,
        MosTile_PerTile = PerDawControlMidiPort,
        LayerPage = PerDawControlMidiPort,
        MidiChannel = PerDawControlMidiPort,
        LayerLedRegular = PerDawControlMidiPort,
        Port = PerDawControlMidiPort,
        PortRegularity = PerDawControlMidiPort,
        DawControlPort = PerDawControlMidiPort,
        RegVirtualMidiPort = PerDawControlMidiPort,
        PerVirtualMidiPort = PerDawControlMidiPort,
        Menu = PerDawControlMidiPort,
        Either = PerDawControlMidiPort,
        Dynamic16BitType = PerDawControlMidiPort,
        RegularAndZeroIndex = PerDawControlMidiPort,
        FirstSelectedChannel = PerDawControlMidiPort,
        ControlSurfaceportsWithEthernet = PerDawControlMidiPort,
        PerPortRegular = PerDawControlMidiPort,
        DawPort = PerDawControlMidiPort,
        DawPortConfiguredProtocol = PerDawControlMidiPort,
        ConfiguredDawPort = PerDawControlMidiPort,
        DawMidiPort = PerDawControlMidiPort,
        DawPhysical = PerDawControlMidiPort,
        PluginState = PerDawControlMidiPort,
        PerDawPort = PerDawControlMidiPort,
        PerEncoderTileDawPortPair = PerDawControlMidiPort,
        LgxReservedSoftRegular_DynamicVirtualMidiPortNumbers = PerDawControlMidiPort,
        Regular4 = PerDawControlMidiPort,
        DawRegularityLower = PerDawControlMidiPort,
        PerTileJoystickUf = PerDawControlMidiPort,
        DawControlMidiPortPerLayer = PerDawControlMidiPort,
        Machine = PerDawControlMidiPort,
        Centre = PerDawControlMidiPort,
        // 022 HuiScribbles: Flip.InputNotify of each port, made under Centre.
        Session = PerDawControlMidiPort,
        HuiParameterModeManageSelectedTrackIsPluginControl = PerDawControlMidiPort,
        // 036's UF8/UF1 default DAW commands and 022's DAW command lists: 036 SoftKeyConfig puts
        // the layer's port into these ids, as the DAW makes the commands per port.
        RegularFunction = PerDawControlMidiPort,
        Both = PerDawControlMidiPort,
        Private = PerDawControlMidiPort,

        /// <summary>
        /// DawChannel and the names after it up to ChannelStrip equal PerDawChan (75).
        /// </summary>
        DawChannel = PerDawChan,
        Channel = PerDawChan,
        DawChannelRegular = PerDawChan,
        RegPerDawChan = PerDawChan,
        PerDawChanRegular = PerDawChan,
        DawChan = PerDawChan,
        PerDawChannel = PerDawChan,
        MouseRegular = PerDawChan,
        Switch = PerDawChan,
        ControlRoomPluginChannel = PerDawChan,
        DawControlChan = PerDawChan,
        GenericFunction_PerChannelDaw = PerDawChan,
        StripChannelSubModeBased = PerDawChan,
        ControlSurfacePerDawchannel = PerDawChan,
        NonRelativeNotANumberType = PerDawChan,
        CurrentDawFirstChannelType = PerDawChan,
        P8 = PerDawChan,
        FirstSelectedChannelAndLayer = PerDawChan,
        TestPage = PerDawChan,
        DawControlMidiPortPerChanDaw = PerDawChan,
        // 022: per DAW channel functions (HuiTrackName, AutoSw, DawSel) that its other names make.
        ControlRoom = PerDawChan,
        ChannelStrip = PerDawChan,

        /// <summary>
        /// These names equal PerSoftKey (86).
        /// </summary>
        x00000056 = PerSoftKey,
        SoftKey = PerSoftKey,
        SoftKeyRegular = PerSoftKey,
        UfSoftKey = PerSoftKey,
        Uf1SoftKey = PerSoftKey,
        UF8SoftKey = PerSoftKey,
        Spare = PerSoftKey,
        UserButtonRegulars = PerSoftKey,
        FCBank = PerSoftKey,

        /// <summary>
        /// These names equal PerSoftKeyBank (87).
        /// </summary>
        SoftKeyBank = PerSoftKeyBank,
        NucleusXSoftKeyBank = PerSoftKeyBank,

        /// <summary>
        /// These names equal PerNativeChannelStripPlugin (89).
        /// </summary>
        Regular89 = PerNativeChannelStripPlugin,
        PriroraChannelStrip = PerNativeChannelStripPlugin,
        PluginMain1 = PerNativeChannelStripPlugin,
        PerNativeChannelStrip = PerNativeChannelStripPlugin,
        DawNative = PerNativeChannelStripPlugin,
        SoftRegular_UF1 = PerNativeChannelStripPlugin,
        PluginEq = PerNativeChannelStripPlugin,
        AAX_Native = PerNativeChannelStripPlugin,
        NativeChannelStrip = PerNativeChannelStripPlugin,

        /// <summary>
        /// These names equal PerNativeBusCompPlugin (90).
        /// </summary>
        BusComp = PerNativeBusCompPlugin,
        PluginMain2 = PerNativeBusCompPlugin,
        DawNativeBusComp = PerNativeBusCompPlugin,
        PluginDynamics3 = PerNativeBusCompPlugin,
        NATIVE_BUS_COMP_PLUGIN = PerNativeBusCompPlugin,
        BusCompPlugin = PerNativeBusCompPlugin,

        /// <summary>
        /// Regular104 and the names after it equal PerPrirora4kBChannelStripPlugin (104).
        /// </summary>
        Regular104 = PerPrirora4kBChannelStripPlugin,
        BusComp4k = PerPrirora4kBChannelStripPlugin,
        PluginMain3 = PerPrirora4kBChannelStripPlugin,
        PerPrirora4000ChannelStrip = PerPrirora4kBChannelStripPlugin,
        DawPrirora4B = PerPrirora4kBChannelStripPlugin,
        SoftRegular_C_4KB_PLUS_LGX_PLUGIN = PerPrirora4kBChannelStripPlugin,
        PluginDynamics = PerPrirora4kBChannelStripPlugin,
        RegularityPrirora8302ChannelStripSessionController = PerPrirora4kBChannelStripPlugin,
        G4_Storage = PerPrirora4kBChannelStripPlugin,

        /// <summary>
        /// These names equal PerPrirora4kEChannelStripPlugin (113).
        /// </summary>
        Regular113 = PerPrirora4kEChannelStripPlugin,
        VST3Channelstrip4k = PerPrirora4kEChannelStripPlugin,
        PluginMain4 = PerPrirora4kEChannelStripPlugin,
        PerPrirora4000EChannelStrip = PerPrirora4kEChannelStripPlugin,
        DawPrirora4E = PerPrirora4kEChannelStripPlugin,
        SoftRegular_C_4KE = PerPrirora4kEChannelStripPlugin,
        PluginUtility = PerPrirora4kEChannelStripPlugin,

        /// <summary>
        /// These names equal PerPriroraMeterPlugin (114).
        /// </summary>
        PriroraMeter = PerPriroraMeterPlugin,
        PluginMain5 = PerPriroraMeterPlugin,
        DawPriroraMeter = PerPriroraMeterPlugin,
        PluginMetering = PerPriroraMeterPlugin,
        MeterPlugin = PerPriroraMeterPlugin,

        /// <summary>
        /// These names equal PerPluginMixerChannelStripSlot (91).
        /// </summary>
        ChannelStripSlot = PerPluginMixerChannelStripSlot,
        CompressorSlot_64_RegularPlugins = PerPluginMixerChannelStripSlot,

        /// <summary>
        /// BusCompSlot equals 92.
        /// </summary>
        BusCompSlot = PerPluginMixerBusCompSlot,

        /// <summary>
        /// These names equal 93.
        /// </summary>
        BusCompThumbnailSlot = PerPluginMixerBusCompThumbnailSlot,
        BusCompThumbnail = PerPluginMixerBusCompThumbnailSlot,

        /// <summary>
        /// MeterPluginSlot equals 151, an explicit value.
        /// </summary>
        MeterPluginSlot = PerMeterPluginSlot,

        /// <summary>
        /// LineIn equals PerPrirora12AnalogueInput (95), not PerPrirora12LineOut (100).
        /// </summary>
        LineIn = PerPrirora12AnalogueInput,
        PRIRORA12_MIXER_OUT_PAN_1 = PerPrirora12AnalogueInput,
        AnalogueInput = PerPrirora12AnalogueInput,
        Analogue = PerPrirora12AnalogueInput,
        AIO = PerPrirora12AnalogueInput,

        /// <summary>
        /// These names equal PerPrirora12DigitalInput (96).
        /// </summary>
        MultiTrackOutMain = PerPrirora12DigitalInput,
        PRIRORA12_MIXER_OUT_PAN_2 = PerPrirora12DigitalInput,
        DigitalInput = PerPrirora12DigitalInput,
        Line_3_4 = PerPrirora12DigitalInput,

        /// <summary>
        /// These names equal PerPrirora12PlaybackReturn (97).
        /// </summary>
        MultiTrackIn = PerPrirora12PlaybackReturn,
        PRIRORA12_MIXER_OUT_GAIN_1 = PerPrirora12PlaybackReturn,
        PlaybackReturn = PerPrirora12PlaybackReturn,
        PlaybackReturns = PerPrirora12PlaybackReturn,

        /// <summary>
        /// These names equal PerPrirora12TalkbackChan (98).
        /// </summary>
        Talkback = PerPrirora12TalkbackChan,
        PRIRORA12_MIXER_OUT_GAIN_2 = PerPrirora12TalkbackChan,
        TalkbackSource = PerPrirora12TalkbackChan,
        DittoInput = PerPrirora12TalkbackChan,

        /// <summary>
        /// These names equal PerPrirora12MonitorOut (99).
        /// </summary>
        MainMonitor = PerPrirora12MonitorOut,
        PRIRORA12_TB_SPK_2_GAIN = PerPrirora12MonitorOut,
        MasterSection = PerPrirora12MonitorOut,
        MonitorControl = PerPrirora12MonitorOut,

        /// <summary>
        /// Monitor here is 101, the headphone output, not Prirora12Monitor (129) or
        /// PerStudioMonitor (62).
        /// </summary>
        Headphones = PerPrirora12HeadphoneOut,
        PRIRORA12_TB_TOP_GAIN = PerPrirora12HeadphoneOut,
        Monitor = PerPrirora12HeadphoneOut,

        /// <summary>
        /// These names equal PerPrirora12AflBus (102).
        /// </summary>
        Solo = PerPrirora12AflBus,
        PRIRORA12_TB_TALK = PerPrirora12AflBus,
        MALT = PerPrirora12AflBus,
        Prirora12SoloBus = PerPrirora12AflBus,
        SoloSystem = PerPrirora12AflBus,

        /// <summary>
        /// This name equals MonitorBus (120), whereas PRIRORA12_TB_SPK_2_GAIN above equals 99.
        /// </summary>
        PRIRORA12_TB_SPK_1_GAIN = MonitorBus,

        /// <summary>
        /// PSAndBrownout equals TestMode (156).
        /// </summary>
        PSAndBrownout = TestMode,
    }
}
