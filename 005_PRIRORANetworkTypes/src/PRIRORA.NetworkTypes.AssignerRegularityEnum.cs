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
        /// Values from here on are numbered by position; adding a member anywhere but the end
        /// shifts every later value in stored data.
        /// </summary>
        PerStrip,
        
        PerBay,
        
        PerSurface,
        
        PerProxy,
        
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
        
        PerLayer,
        
        PerBank,
        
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
        
        PerControlledDaw,
        
        PerDawControlMidiPort,
        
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
        /// Follows the obsolete member, which keeps its slot so later values keep their numbers.
        /// </summary>
        PerOscControlPath,

        PerDawLayer,

        PerNucleusXTile,

        PerSoftKey,

        PerSoftKeyBank,

        PerPluginControllerTile,
        
        PerNativeChannelStripPlugin,
        
        PerNativeBusCompPlugin,
        
        PerPluginMixerChannelStripSlot,
        
        PerPluginMixerBusCompSlot,
        
        PerPluginMixerBusCompThumbnailSlot,

        PerPrirora12Unit,

        PerPrirora12AnalogueInput,

        PerPrirora12DigitalInput,

        PerPrirora12PlaybackReturn,

        PerPrirora12TalkbackChan,
        
        PerPrirora12MonitorOut,
        
        PerPrirora12LineOut,

        PerPrirora12HeadphoneOut,

        PerPrirora12AflBus,

        PerUf1Tile,

        /// <summary>
        /// New members go after this one so existing numbers stay the same.
        /// </summary>
        PerPrirora4kBChannelStripPlugin,
        // Used by 025
        variable,
        variableControl,
        // Used by 018
        Prirora12AudioEngineInputInput1,
        Prirora12AudioEngineInputInput2,
        Prirora12AudioEngineInputVirtualTalkbackOne,
        Prirora12AudioEngineInputVirtualTalkbackTwo,
        Prirora12AudioEngineDspUsbLoopbackCapture,
        Prirora12AudioEngineEngineOutputAuxX,
        Prirora12AudioEngineEngineOutputAuxY,
        Prirora12AudioEngineEngineOutputMain,
        PluginMixers,
        UsbBusses,
        AvbBusses,
        WindowsAudioOutputLeg1,
        PluginMixersBus1,
        ReaperResourceRegular,
        // Used by 030
        /// <summary> UF8 (Nucleus X) layers; 024 names them x0000006C. </summary>
        PerUf8Layer,
        LayerRegulars = PerUf8Layer,
        LayerHeaderRegulars = PerUf8Layer,
        // Used by 022
        /// <summary> UF1 layers, one to a DAW as the UF8 layers are. </summary>
        UfLayer,
        /// <summary> The plugin editor's V-Pot automation functions, one set to a DAW. </summary>
        PluginVPotAutomationControl,
        // 022's names for a DAW control MIDI port (regulars 1 to 12).
        Centre = PerDawControlMidiPort,
        DawControlMidiPort = PerDawControlMidiPort,
        Menu = PerDawControlMidiPort,
        VirtualMidiPort = PerDawControlMidiPort,
        RegVirtualMidiPort = PerDawControlMidiPort,
        Dynamic16BitType = PerDawControlMidiPort,
        RegularAndZeroIndex = PerDawControlMidiPort,
        Either = PerDawControlMidiPort,
        ControlSurfaceportsWithEthernet = PerDawControlMidiPort,
        PerPortRegular = PerDawControlMidiPort,
        FirstSelectedChannel = PerDawControlMidiPort,
        Session = PerDawControlMidiPort,
        HuiParameterModeManageSelectedTrackIsPluginControl = PerDawControlMidiPort,
        // 022's names for a DAW channel (eight to a port).
        RegPerDawChan = PerDawChan,
        PerDawChanRegular = PerDawChan,
        PerDawChannel = PerDawChan,
        DawChannel = PerDawChan,
        CurrentDawFirstChannelType = PerDawChan,
        ControlSurfacePerDawchannel = PerDawChan,
        FirstSelectedChannelAndLayer = PerDawChan,
        NonRelativeNotANumberType = PerDawChan,
        TestPage = PerDawChan,
        ControlRoom = PerDawChan,
        ChannelStrip = PerDawChan,
        // 022's names for a DAW and its layer (the layer takes its DAW's number).
        DawLayer = PerDawLayer,
        LayerSpecific = PerDawLayer,
        LayerToDawCompleteNameAndValue = PerDawLayer,
        Dynamic8BitType = PerDawLayer,
        Daw = PerControlledDaw,
        RegDaw = PerControlledDaw,
        CurrentMonitorChanFunction = PerControlledDaw,
        // 022's names for the UF8 and UF1 layers.
        RegLayerMaster = PerUf8Layer,
        LayerFSends = PerUf8Layer,
        SingleNonRelative = PerUf8Layer,
        ControlSurfaceLayers = PerUf8Layer,
        Layer = PerUf8Layer,
        RegLayer = UfLayer,
        LayerBTestPage = UfLayer,
        // 022's names for the automatic controls, which AutoEventAssignerControl numbers itself.
        Automatic = PerAutomatic,
        DawLayerMidiPort = PerAutomatic,
        Neutral = PerAutomatic,
        FullyFlexible = PerAutomatic,
        Dynamic = PerAutomatic,
        LayerToPanning = PerAutomatic,
        Bidirectional16BitIndex = PerAutomatic,
        // 022's other names.
        RegNucleusXSourceTile = PerNucleusXTile,
        RegPerNucleusStrip = PerStrip,
        WholeConsole = PerConsole,
        Private = PerConsole,
        NotMapped = NotSet,
    }
}
