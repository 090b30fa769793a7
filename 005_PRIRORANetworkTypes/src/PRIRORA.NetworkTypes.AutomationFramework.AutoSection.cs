namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The sections available for automation. The dictionary of automation sections require this order.
    /// </summary>
    public enum AutoSection
    {
        /// <summary>
        /// Unused / NotSet
        /// </summary>
        NotSet,

        /// <summary>
        /// An unused section type
        /// </summary>
        Test,

        /// <summary>
        /// The saved track format (analogue, PCM, DSD etc).
        /// </summary>
        Format,

        /// <summary>
        /// The input routing.
        /// </summary>
        InputRoute,

        /// <summary>
        /// The DAW Input routing (IODevice Automation, which is Max Track and not on AES50/M2)
        /// </summary>
        Input,

        /// <summary>
        /// Track labels
        /// </summary>
        Labels,

        /// <summary>
        /// The value that the input was delayed by (PCM only).
        /// </summary>
        Delay,

        /// <summary>
        /// Filter (HPF/LPF) values
        /// </summary>
        Filter,

        /// <summary>
        /// AVR (all pass filter) (OUTDATED).
        /// </summary>
        AllPassFilter,

        /// <summary>
        /// Equalisation values (bands 1 thru 4).
        /// </summary>
        EQ,

        /// <summary>
        /// Dynamics threshold, ratio, attack, release etc.
        /// </summary>
        Compressor,

        /// <summary>
        /// Dynamics gate threshold etc (band 4).
        /// </summary>
        Gate,
        
        /// <summary>
        /// Channel dynamics used for RackSlots in Processing Order
        /// </summary>
        Inserts,

        /// <summary>
        /// Aux sends (A - L) per output.
        /// </summary>
        Sends,

        /// <summary>
        /// Aux sends (1 - 12) per output.
        /// </summary>
        AuxSends,

        /// <summary>
        /// Level and front patch status.
        /// </summary>
        Fader,

        /// <summary>
        /// The mute status (Muted or Open).
        /// </summary>
        Mute,

        /// <summary>
        /// /// Cross Panning Section (Left to Right).
        /// </summary>
        Panning,

        /// <summary>
        /// Channel ID and VCA Assignment (bitfield).
        /// </summary>
        VcaGrouping,

        /// <summary>
        /// Channel to Stem pairing assignment.
        /// </summary>
        BusRouting,

        /// <summary>
        /// Currently unused.
        /// </summary>
        Output,

        /// <summary>
        /// Output routing settings, i.e. speaker delay and where Direct Out to Preview. Tied to Sample Rate.
        /// </summary>
        OutputRouting,

        /// <summary>
        /// Various mode Mask values.
        /// </summary>
        Layers,

        /// <summary>
        /// Fx Library parameter assignments.
        /// </summary>
        FxParams,

        /// <summary>
        /// Automation moving to GPIO Control Section
        /// </summary>
        GpioSettings,

        /// <summary>
        /// Currently displayed meter settings.
        /// </summary>
        Metering,

        /// <summary>
        /// DSP settings.
        /// </summary>
        ProcessingOrder,

        /// <summary>
        /// MuteGroup assignment (single group per channel required).
        /// </summary>
        MuteGroup,

        /// <summary>
        /// Bus Creation Setup
        /// </summary>
        BusSettings,

        /// <summary>
        /// Solo Setup
        /// </summary>
        Solo,

        /// <summary>
        /// Matrix Setup
        /// </summary>
        Matrix,

        /// <summary>
        /// Effect Type Setup
        /// </summary>
        FxType,

        /// <summary>
        /// Display Settings (Faders, Mutes, Solos etc)
        /// </summary>
        DisplaySettings,

        /// <summary>
        /// Master Bus routing
        /// </summary>
        DspMasterBusRouting,

        /// <summary>
        /// Stem Bus routing
        /// </summary>
        DspStemBusRouting,

        /// <summary>
        /// Aux Bus routing
        /// </summary>
        DspAuxBusRouting,

        /// <summary>
        /// Dry Master Bus routing
        /// </summary>
        DryMasterBusRouting,

        /// <summary>
        /// Dry Stem Bus routing
        /// </summary>
        DryStemBusRouting,

        /// <summary>
        /// Dry Aux Bus routing
        /// </summary>
        DryAuxBusRouting,

        /// <summary>
        /// Muting via the path from AES50/M2 or MADI or DSP, for a Stereo path the is combined and mute to L and R
        /// </summary>
        PathMute,

        /// <summary>
        /// Dynamics - i.e. 3 stages of compression/gate
        /// </summary>
        Dynamics1,

        /// <summary>
        /// Dynamics - ie another 3 stages of compression or gate (SL4000 returns)
        /// </summary>
        Dynamics2,

        /// <summary>
        /// Track/Multi-track Bus routing
        /// </summary>
        TrackBusRouting,

        /// <summary>
        /// Mix-Minus (Post Fader) outputs
        /// </summary>
        MixMinusBusRouting,

        /// <summary>
        /// AutoMix Group changed
        /// </summary>
        AutoMix,

        /// <summary>
        /// For Audio Follows Video, has the Audio in the Input Delay sent to the Video Server
        /// </summary>
        Afv,

        /// <summary>
        /// Second Fader (i.e. the one found on the look faders)
        /// </summary>
        Fader2,

        /// <summary>
        /// Remote Fader (Positional Ring Slave for a Linear/Ribbon Motor Fader) should be Send Only
        /// </summary>
        FaderRemote,

        /// <summary>
        /// Channel live flag, i.e. is the Channel Muted because it was contributing and is unlit
        /// </summary>
        PathLive,

        /// <summary>
        /// Sections are numbered by position and the dictionary of automation sections relies on
        /// this order; add new sections only at the end.
        /// </summary>
        DawControl,

        /// <summary>
        /// Dynamic Automation Modes & Acceptance Level
        /// </summary>
        DynamicAutomation,

        /// <summary>
        /// Signal Switching Settings
        /// </summary>
        SignalSwitcher,

        /// <summary>
        /// Talkback
        /// </summary>
        Talkback,
        
        /// <summary>
        /// Moving or removing any section shifts the number of every section after it.
        /// </summary>
        BackfeedControl,

        /// <summary>
        /// FFT Overlay, consisting of various FFT parameters
        /// </summary>
        FftOverlay,

        /// <summary>
        /// Osc Settings
        /// </summary>
        Osc,

        /// <summary>
        /// Path event settings, a toggle bitfield for event categories.
        /// </summary>
        PathEvents,

        /// <summary>
        /// Dedicated Fx parameter assignments that should only be enabled for showfile-scene. Chainmaps will ignore this section.
        /// </summary>
        FxParamsShowfileSceneOnly,

        /// <summary>
        /// Enable/Disable settings for User Keys, stored at Show File Scene level but treated like Monitor settings for Copy/Paste
        /// </summary>
        UserKeyAssignments,

        /// <summary>
        /// Surface Monitor settings
        /// </summary>
        Monitor,
        
        /// <summary>
        /// Adaptive Learning sound correction filter
        /// </summary>
        AudioConfiguration,
        AUTO_SECTION_EXTERNAL_CONTROL,
        NOT_SET = NotSet,

        // Names the later parts (013 to 041) use for written sections; section25, section59,
        // section5, section2 and Auto4 carry the numbers of Metering, Monitor, Labels, Format and Input.

        section25 = Metering,
        section59 = Monitor,
        FixedFunction = Monitor,
        section5 = Labels,
        section2 = Format,
        Auto2 = Format,
        Auto4 = Input,
        None = NotSet,
        Unknown = NotSet,
        Ungrouped = NotSet,
        Others = NotSet,
        Routing = BusRouting,
        DirectFeed = OutputRouting,
        Negative = Output,
        Settings = BusSettings,
        Monitoring = Solo,
        Master = DspMasterBusRouting,
        TestAndSetup = AudioConfiguration,
    }
}
