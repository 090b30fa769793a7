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
        // Used by 010
        /// <summary> The PRIRORA 12's power supply and brownout test functions (040 makes them at regular 1). </summary>
        TestMode,
    }
}
