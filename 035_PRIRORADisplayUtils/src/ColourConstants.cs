/*
 * Holds the fixed LED colour assignments for mix paths, processing functions, DAW controls and
 * display modes, plus two lookups that turn a value into a colour. Most entries are compile-time
 * constants. The few that depend on the product family are static readonly and are read from
 * Options once, when the type is initialized. GetRegularityColour folds a slave regularity onto
 * its master before looking it up in MasterRegularityDefaultColours. GetRehearsalModeColour
 * indexes a private table by mode number. Both pass Off as the fallback for a key with no entry.
 * Many names share one colour, so a colour value alone does not identify what it was assigned to.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Every readonly field is assigned once, during type initialization, and is shared
    /// process-wide.
    /// </summary>
    public static class ColourConstants
    {
        /// <summary>
        /// Colours for each kind of mix path. The values here match the entries in
        /// MasterRegularityDefaultColours, but that table repeats them as literals, except
        /// TalkbackColour, which it reads directly. Editing one of these constants therefore does
        /// not change what GetRegularityColour returns, so both places have to be changed together.
        /// </summary>
        public const LedColourType ChanColour = LedColourType.PathLed;
        public const LedColourType AuxColour = LedColourType.Lime;
        public const LedColourType StemColour = LedColourType.LimeBright;
        public const LedColourType TrackBusColour = LedColourType.Pink;
        public const LedColourType MixMinusColour = LedColourType.YellowGreen;
        public const LedColourType VcaColour = LedColourType.Orange;
        public const LedColourType MasterColour = LedColourType.PathLed;
        /// <summary>
        /// The master label uses JackLed, unlike the PathLed of the master path itself.
        /// </summary>
        public const LedColourType MasterLabelColour = LedColourType.JackLed;
        public const LedColourType MatrixColour = LedColourType.YellowGreen;
        public const LedColourType SoloChanColour = LedColourType.Plum;
        public const LedColourType MuteGroupMasterColour = LedColourType.Pink;
        public const LedColourType TalkbackGroupColour = LedColourType.LimeBright;
        /// <summary>
        /// Static readonly rather than const because it depends on the product family option.
        /// Static field initializers run in textual order, and MasterRegularityDefaultColours reads
        /// this field, so it must stay declared above that table; declared below it, the table
        /// would capture the enum's default value instead of PathLed or Pink.
        /// </summary>
        public static readonly LedColourType TalkbackColour = Options.Options.IsControlRoomCoreFamily ? LedColourType.PathLed : LedColourType.Pink;
        public const LedColourType AflColour = LedColourType.YellowGreen;
        public const LedColourType PflColour = LedColourType.YellowBright;
        public const LedColourType DawChanColour = LedColourType.Turquoise;
        public const LedColourType OscControlColour = LedColourType.SkyBlue;
        /// <summary>
        /// Default colours for user layers and processing categories. Several repeat a later
        /// non-default constant with the same value, such as DefaultEQColour and EQColour, both
        /// Orange. They are separate constants and are not linked.
        /// </summary>
        public const LedColourType DefaultUserLayerColor = LedColourType.YellowBright;
        public const LedColourType DefaultAutoMixColour = LedColourType.LimeBright;
        public const LedColourType DefaultChorusColour = LedColourType.Pink;
        public const LedColourType DefaultDawControlFunctionColour = LedColourType.Turquoise;
        public const LedColourType DefaultDelayColour = LedColourType.Lime;
        public const LedColourType DefaultDynColour = LedColourType.PathLed;
        public const LedColourType DefaultEQColour = LedColourType.Orange;
        public const LedColourType DefaultFlangerColour = LedColourType.Pink;
        public const LedColourType DefaultFXColour = LedColourType.YellowGreen;
        public const LedColourType DefaultInsertColour = LedColourType.YellowGreen;
        /// <summary>
        /// Off is not a colour of its own here: LedColour.GetDisplayColour replaces an Off value
        /// colour with the base colour, so a crosspoint shown through it with this default takes
        /// whatever base colour its caller supplies.
        /// </summary>
        public const LedColourType DefaultMatrixCrosspointColour = LedColourType.Off;
        public const LedColourType DefaultModulationColour = LedColourType.Pink;
        public const LedColourType DefaultMuteColour = LedColourType.JackLed;
        public const LedColourType DefaultMuteGroupColour = LedColourType.Pink;
        public const LedColourType DefaultPannerColour = LedColourType.LimeBright;
        public const LedColourType DefaultPathLiveSettingsColour = LedColourType.YellowBright;
        public const LedColourType DefaultReverbColour = LedColourType.Plum;
        public const LedColourType DefaultSoloSwitchColour = LedColourType.YellowGreen;
        public const LedColourType DefaultToolsColour = LedColourType.SkyBlue;
        /// <summary>
        /// Default colour per master regularity, with each Dry variant mapped to the same colour as
        /// its plain counterpart; for example, PerAux and PerDryAux are both Lime. Keys must be
        /// unique, because a duplicate makes the collection initializer throw during type
        /// initialization, and that failure then breaks every use of ColourConstants.
        /// </summary>
        public static readonly System.Collections.Generic.Dictionary<PRIRORA.NetworkTypes.AssignerRegularity, PRIRORA.NetworkTypes.LedColourType> MasterRegularityDefaultColours = new System.Collections.Generic.Dictionary<PRIRORA.NetworkTypes.AssignerRegularity, PRIRORA.NetworkTypes.LedColourType>()
        {{ PRIRORA.NetworkTypes.AssignerRegularity.PerChan, PRIRORA.NetworkTypes.LedColourType.PathLed}, { PRIRORA.NetworkTypes.AssignerRegularity.PerDryChan, PRIRORA.NetworkTypes.LedColourType.PathLed}, { PRIRORA.NetworkTypes.AssignerRegularity.PerAux, PRIRORA.NetworkTypes.LedColourType.Lime}, { PRIRORA.NetworkTypes.AssignerRegularity.PerDryAux, PRIRORA.NetworkTypes.LedColourType.Lime}, { PRIRORA.NetworkTypes.AssignerRegularity.PerStem, PRIRORA.NetworkTypes.LedColourType.LimeBright}, { PRIRORA.NetworkTypes.AssignerRegularity.PerDryStem, PRIRORA.NetworkTypes.LedColourType.LimeBright}, { PRIRORA.NetworkTypes.AssignerRegularity.PerMaster, PRIRORA.NetworkTypes.LedColourType.PathLed}, { PRIRORA.NetworkTypes.AssignerRegularity.PerDryMaster, PRIRORA.NetworkTypes.LedColourType.PathLed}, { PRIRORA.NetworkTypes.AssignerRegularity.PerVca, PRIRORA.NetworkTypes.LedColourType.Orange}, { PRIRORA.NetworkTypes.AssignerRegularity.PerTalkbackChan, TalkbackColour}, { PRIRORA.NetworkTypes.AssignerRegularity.PerSoloChan, PRIRORA.NetworkTypes.LedColourType.Plum}, { PRIRORA.NetworkTypes.AssignerRegularity.PerMatrixChan, PRIRORA.NetworkTypes.LedColourType.YellowGreen}, { PRIRORA.NetworkTypes.AssignerRegularity.PerTrackBus, PRIRORA.NetworkTypes.LedColourType.Pink}, { PRIRORA.NetworkTypes.AssignerRegularity.PerTalkbackGroup, PRIRORA.NetworkTypes.LedColourType.LimeBright}, { PRIRORA.NetworkTypes.AssignerRegularity.PerMuteGroup, PRIRORA.NetworkTypes.LedColourType.Pink}, { PRIRORA.NetworkTypes.AssignerRegularity.PerMixMinus, PRIRORA.NetworkTypes.LedColourType.YellowGreen}, { PRIRORA.NetworkTypes.AssignerRegularity.PerAflBus, PRIRORA.NetworkTypes.LedColourType.YellowGreen}, { PRIRORA.NetworkTypes.AssignerRegularity.PerPflBus, PRIRORA.NetworkTypes.LedColourType.YellowBright}, { PRIRORA.NetworkTypes.AssignerRegularity.PerDawChan, PRIRORA.NetworkTypes.LedColourType.Turquoise}, { PRIRORA.NetworkTypes.AssignerRegularity.PerOscControlPath, PRIRORA.NetworkTypes.LedColourType.SkyBlue}};
        /// <summary>
        /// Returns the colour of the master regularity, so a slave always shows the same colour as
        /// its master. For example, PerVca has an entry and gives Orange.
        /// </summary>
        public static PRIRORA.NetworkTypes.LedColourType GetRegularityColour(AssignerRegularity regularity)
        {
            // Folding onto the master first means the table only needs master regularities; a
            // slave whose master is PerVca would resolve to Orange exactly as PerVca does.
            var baseRegularity = AssignerRegularityHelper.IsSlaveRegularity(regularity) ? AssignerRegularityHelper.GetMasterRegularity(regularity) : regularity;

            // Off is passed as the fallback for a regularity without an entry; through
            // LedColour.GetDisplayColour, an Off colour is then replaced by the caller's base
            // colour.
            return MasterRegularityDefaultColours.TryGetValueOrDefault(baseRegularity, LedColourType.Off);
        }
        /// <summary>
        /// Chosen from the product family when the type initializes: Red on the broadcast family,
        /// YellowGreen otherwise.
        /// </summary>
        public static readonly LedColourType SoloClearColour = Options.Options.IsBroadcastFamily ? LedColourType.Red : LedColourType.YellowGreen;
        /// <summary>
        /// PathLed on the control-room core family, JackLed otherwise, and fixed from type
        /// initialization on like the other readonly entries.
        /// </summary>
        public static readonly LedColourType InputIoSourceControlColour = Options.Options.IsControlRoomCoreFamily ? LedColourType.PathLed : LedColourType.JackLed;
        public const LedColourType DefaultInputColour = LedColourType.LimeBright;
        public const LedColourType DefaultFormatColour = LedColourType.Off;
        /// <summary>
        /// Per-function colours. Related variants share a colour: the four chorus types are Pink,
        /// the reverb types Plum, and the delay types, including the tape echo, Lime.
        /// </summary>
        public const LedColourType AllPassColour = LedColourType.SkyBlue;
        public const LedColourType AmbisonicsColour = LedColourType.SkyBlue;
        public const LedColourType AmpCabColour = LedColourType.YellowGreen;
        public const LedColourType AutoBpmColour = LedColourType.SkyBlue;
        public const LedColourType AutoGainColour = LedColourType.LimeBright;
        public const LedColourType AutoMixColour = LedColourType.LimeBright;
        public const LedColourType AutoPanColour = LedColourType.YellowGreen;
        public const LedColourType BackfeedColour = LedColourType.YellowGreen;
        public const LedColourType BackfeedWrappedBusFunctionColour = LedColourType.JackLed;
        public const LedColourType BackfeedOwnedCrosspointColour = LedColourType.JackLed;
        public const LedColourType BasicDelayColour = LedColourType.Lime;
        public const LedColourType BassAmpColour = LedColourType.YellowGreen;
        public const LedColourType BbcPpmColour = LedColourType.SkyBlue;
        public const LedColourType BinauralRendererColour = LedColourType.SkyBlue;
        public const LedColourType BlitsGeneratorColour = LedColourType.SkyBlue;
        public const LedColourType BlitzerColour = LedColourType.PathLed;
        /// <summary>
        /// The low, medium and high ratio settings use Red, YellowGreen and Pink. These are the
        /// same three colours, in the same order, as the slow, medium and fast times of the primary
        /// source expander further down.
        /// </summary>
        public const LedColourType BlitzerLowRatioColour = LedColourType.Red;
        public const LedColourType BlitzerMediumRatioColour = LedColourType.YellowGreen;
        public const LedColourType BlitzerHighRatioColour = LedColourType.Pink;
        public const LedColourType BusCompColour = LedColourType.PathLed;
        public const LedColourType ChorusBandSplitColour = LedColourType.Pink;
        public const LedColourType ChorusGuitarColour = LedColourType.Pink;
        public const LedColourType ChorusStereoColour = LedColourType.Pink;
        public const LedColourType ChorusVocalColour = LedColourType.Pink;
        public const LedColourType CompressorColour = LedColourType.PathLed;
        public const LedColourType CueColour = LedColourType.JackLed;
        public const LedColourType DawChanFunctionColour = LedColourType.Turquoise;
        public const LedColourType DawPortFunctionColour = LedColourType.Turquoise;
        public const LedColourType DeEsserColour = LedColourType.PathLed;
        public const LedColourType DelayColour = LedColourType.Lime;
        public const LedColourType DeNoiserColour = LedColourType.YellowGreen;
        public const LedColourType DownMixerColour = LedColourType.LimeBright;
        public const LedColourType DrawEQColour = LedColourType.Orange;
        public const LedColourType DynamicEQColour = LedColourType.PathLed;
        /// <summary>
        /// Each of the four dynamic EQ bands has its own colour, and all four differ from the
        /// PathLed of DynamicEQColour itself.
        /// </summary>
        public const LedColourType DynamicEQBand1Colour = LedColourType.YellowBright;
        public const LedColourType DynamicEQBand2Colour = LedColourType.JackLed;
        public const LedColourType DynamicEQBand3Colour = LedColourType.Turquoise;
        public const LedColourType DynamicEQBand4Colour = LedColourType.Pink;
        public const LedColourType DynamicsDeEsserColour = LedColourType.Turquoise;
        public const LedColourType EnhancerColour = LedColourType.YellowGreen;
        public const LedColourType EQColour = LedColourType.Orange;
        public const LedColourType FftAnalyserColour = LedColourType.SkyBlue;
        public const LedColourType FftOverlayCentreSectionColour = LedColourType.SkyBlue;
        public const LedColourType FftOverlayPerPathColour = LedColourType.Orange;
        public const LedColourType FftOverlayFrontPanelEnableColour = LedColourType.Orange;
        public const LedColourType FftOverlayFollowSelectedColour = LedColourType.PathLed;
        public const LedColourType FilterColour = LedColourType.Plum;
        public const LedColourType FlangerBandsplitColour = LedColourType.Pink;
        public const LedColourType FlangerClassicColour = LedColourType.Pink;
        public const LedColourType FlangerEnvelopeColour = LedColourType.Pink;
        public const LedColourType FlangerPanningColour = LedColourType.Pink;
        public const LedColourType FollowMainMixColour = LedColourType.Orange;
        public const LedColourType FuncGenColour = LedColourType.SkyBlue;
        public const LedColourType GateColour = LedColourType.YellowBright;
        public const LedColourType GraphicEQColour = LedColourType.Orange;
        public const LedColourType InputColour = LedColourType.LimeBright;
        public const LedColourType InsertAColour = LedColourType.YellowGreen;
        public const LedColourType InsertBColour = LedColourType.Pink;
        public const LedColourType ListenMicCompColour = LedColourType.PathLed;
        /// <summary>
        /// Off, like MatrixCrosspointColour, leaves the colour to the base colour when passed
        /// through LedColour.GetDisplayColour.
        /// </summary>
        public const LedColourType LoudnessMeterColour = LedColourType.Off;
        public const LedColourType LtRtDecoderColour = LedColourType.LimeBright;
        public const LedColourType LtRtDownMixerColour = LedColourType.LimeBright;
        public const LedColourType MatrixCrosspointColour = LedColourType.Off;
        public const LedColourType MatrixMixerColour = LedColourType.YellowGreen;
        public const LedColourType MEqColour = LedColourType.Orange;
        public const LedColourType MonitorSectionColour = LedColourType.YellowBright;
        public const LedColourType MonitorSectionOutput2Colour = LedColourType.Turquoise;
        public const LedColourType MonitorSectionAutoDimColour = LedColourType.LimeBright;
        public const LedColourType MultiTapDelayColour = LedColourType.Lime;
        public const LedColourType MultiBandCompColour = LedColourType.PathLed;
        public const LedColourType MultiFormatMonitoringColour = LedColourType.SkyBlue;
        public const LedColourType MultiFormatMonitoringBassManagementColour = LedColourType.Plum;
        public const LedColourType MultiFormatMonitoringFolddownColour = LedColourType.Pink;
        public const LedColourType MuteColour = LedColourType.JackLed;
        public const LedColourType MuteGroupAssignmentColour = LedColourType.Pink;
        public const LedColourType OutputColour = LedColourType.Orange;
        public const LedColourType PannerColour = LedColourType.LimeBright;
        public const LedColourType ParametricEQColour = LedColourType.Orange;
        public const LedColourType PathEventColour = LedColourType.Turquoise;
        public const LedColourType PathLiveColour = LedColourType.JackLed;
        public const LedColourType PathLiveSettingsColour = LedColourType.YellowBright;
        public const LedColourType PhaserClassicColour = LedColourType.Pink;
        public const LedColourType PhaseScopeColour = LedColourType.SkyBlue;
        public const LedColourType PitchShifterColour = LedColourType.YellowGreen;
        public const LedColourType PingPongDelayColour = LedColourType.Lime;
        public const LedColourType PrimarySourceExpanderColour = LedColourType.PathLed;
        public const LedColourType PrimarySourceExpanderThresholdColour = LedColourType.Orange;
        public const LedColourType PrimarySourceExpanderDepthColour = LedColourType.Lime;
        public const LedColourType PrimarySourceExpanderSlowTimeColour = LedColourType.Red;
        public const LedColourType PrimarySourceExpanderMediumTimeColour = LedColourType.YellowGreen;
        public const LedColourType PrimarySourceExpanderFastTimeColour = LedColourType.Pink;
        public const LedColourType PrimarySourceExpanderDetectorModeColour = LedColourType.YellowGreen;
        public const LedColourType RackGateColour = LedColourType.PathLed;
        public const LedColourType ReverbColour = LedColourType.Plum;
        public const LedColourType ReverbDegenColour = LedColourType.Plum;
        public const LedColourType ReverbGatedColour = LedColourType.Plum;
        public const LedColourType ReverbHallColour = LedColourType.Plum;
        public const LedColourType ReverbPlateColour = LedColourType.Plum;
        public const LedColourType RoutedIndicatorColour = LedColourType.PathLed;
        public const LedColourType RtaColour = LedColourType.SkyBlue;
        public const LedColourType SignalDetectorColour = LedColourType.SkyBlue;
        public const LedColourType SimpleDelayColour = LedColourType.Lime;
        public const LedColourType SnapshotProtectColour = LedColourType.Plum;
        public const LedColourType SoloBlockColour = LedColourType.YellowGreen;
        public const LedColourType SoloDirectInputColour = LedColourType.LimeBright;
        public const LedColourType SplMeterColour = LedColourType.SkyBlue;
        public const LedColourType SecondFaderColour = LedColourType.LimeBright;
        public const LedColourType StereoIdentGeneratorColour = LedColourType.SkyBlue;
        public const LedColourType StereoMonitoringColour = LedColourType.SkyBlue;
        public const LedColourType StudioMonitorColour = LedColourType.YellowBright;
        public const LedColourType SubSynthColour = LedColourType.YellowGreen;
        public const LedColourType SummerColour = LedColourType.SkyBlue;
        public const LedColourType TapeEchoColour = LedColourType.Lime;
        public const LedColourType TransferFunctionAnalyserColour = LedColourType.SkyBlue;
        public const LedColourType TransientShaperColour = LedColourType.PathLed;
        public const LedColourType TransmissionModeSettingsColour = LedColourType.YellowBright;
        public const LedColourType TruePeakMeterColour = LedColourType.Pink;
        public const LedColourType UpMixerColour = LedColourType.LimeBright;
        public const LedColourType VhdColour = LedColourType.YellowGreen;
        /// <summary>
        /// Colours for DAW control. Record and mute both use JackLed, matching MuteColour, while
        /// pan uses LimeBright, like PannerColour.
        /// </summary>
        public const LedColourType DawAutoColour = LedColourType.PathLed;
        public const LedColourType DawKeyboardModifierColour = LedColourType.YellowGreen;
        public const LedColourType DawTransportColour = LedColourType.PathLed;
        public const LedColourType DawPanColour = LedColourType.LimeBright;
        public const LedColourType DawSendColour = LedColourType.Lime;
        public const LedColourType DawRecColour = LedColourType.JackLed;
        public const LedColourType DawMuteColour = LedColourType.JackLed;
        public const LedColourType DawSelectColour = LedColourType.YellowGreen;
        public const LedColourType DawMasterColour = LedColourType.LimeBright;
        public const LedColourType AfvColour = LedColourType.PathLed;
        public const LedColourType EffectiveFaderGainColour = LedColourType.Turquoise;
        public const LedColourType FocusLockColour = LedColourType.PathLed;
        public const LedColourType MasterTileUserModeColour = LedColourType.PathLed;
        public const LedColourType PathLinkColour = LedColourType.Orange;
        public const LedColourType PreFaderColour = LedColourType.PathLed;
        public const LedColourType ScreenFollowSelectColour = LedColourType.PathLed;
        public const LedColourType DynamicAutomationColour = LedColourType.Orange;
        public const LedColourType PhantomPowerColour = LedColourType.JackLed;
        /// <summary>
        /// Query mode states: compressed uses PathLed and expanded uses Plum, while the expanded
        /// view's inputs and outputs use PathLed and JackLed.
        /// </summary>
        public const LedColourType QueryModeCompressed = LedColourType.PathLed;
        public const LedColourType QueryModeExpanded = LedColourType.Plum;
        public const LedColourType QueryModeExpandedIn = LedColourType.PathLed;
        public const LedColourType QueryModeExpandedOut = LedColourType.JackLed;
        /// <summary>
        /// Flip show mode uses PathLed for its default setting and Plum for the fader setting.
        /// </summary>
        public const LedColourType FlipShowModeDefault = LedColourType.PathLed;
        public const LedColourType FlipShowModeFader = LedColourType.Plum;
        /// <summary>
        /// Rehearsal mode number to colour. Keys run from -1 to 8, ten in all, and each key has a
        /// different colour. Off is not among them, so Off from GetRehearsalModeColour comes only
        /// from its fallback for an unlisted number.
        /// </summary>
        private static readonly Dictionary<int, LedColourType> s_rehearsalModeColours = new Dictionary<int, LedColourType>()
        {
            {-1, LedColourType.Red}, {0, LedColourType.Pink}, {1, LedColourType.Plum}, {2, LedColourType.PathLed}, {3, LedColourType.SkyBlue}, {4, LedColourType.LimeBright}, {5, LedColourType.YellowGreen}, {6, LedColourType.YellowBright}, {7, LedColourType.JackLed}, {8, LedColourType.Orange},
        };
        /// <summary>
        /// For example, mode 3 gives SkyBlue and -1 gives Red, while 9 or -2, having no entry, get
        /// the Off passed as the fallback.
        /// </summary>
        public static LedColourType GetRehearsalModeColour(int modeNumber)
        {
            return s_rehearsalModeColours.TryGetValueOrDefault(modeNumber, LedColourType.Off);
        }
        /// <summary>
        /// Named with nameof, so the source name follows any rename of the class.
        /// </summary>
        public static readonly SeverityTraceSource Trace = new SeverityTraceSource(nameof(ColourConstants));
        public const LedColourType AppManagerCheckBoxColour = LedColourType.YellowBright;
        public const LedColourType DisplayDefaultFunctionColour = LedColourType.Red;
        /// <summary>
        /// These three are static readonly rather than const, so they cannot be used where a
        /// constant expression is required, such as a switch case label or an attribute argument.
        /// </summary>
        public static readonly LedColourType DawControlSetupColour = LedColourType.Orange;
        public static readonly LedColourType DawControlHuiColour = LedColourType.PathLed;
        public static readonly LedColourType DawControlMcuColour = LedColourType.LimeBright;
        /// <summary>
        /// Edit group palette in a fixed order: eleven entries, Off first and then ten distinct
        /// colours, with Orange and Red left out. Inserting or reordering entries shifts the colour
        /// found at every later index.
        /// </summary>
        public static readonly List<LedColourType> EditGroupLedColours = new List<LedColourType>()
        {
            LedColourType.Off, LedColourType.LimeBright, LedColourType.YellowGreen, LedColourType.Lime, LedColourType.PathLed, LedColourType.JackLed, LedColourType.Turquoise, LedColourType.Plum, LedColourType.SkyBlue, LedColourType.YellowBright, LedColourType.Pink,
        };
        /// <summary>
        /// Setup object row colours: nine distinct entries starting with Off, leaving out SkyBlue,
        /// Turquoise, YellowBright and Red. As with EditGroupLedColours, each position maps to a
        /// colour, so reordering the entries changes that mapping.
        /// </summary>
        public static readonly List<LedColourType> SetupObjectRowColourTypes = new List<LedColourType>()
        {
            LedColourType.Off, LedColourType.JackLed, LedColourType.PathLed, LedColourType.LimeBright, LedColourType.Orange, LedColourType.Lime, LedColourType.YellowGreen, LedColourType.Pink, LedColourType.Plum,
        };
    }
}
