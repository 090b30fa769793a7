/*
 * Holds shared tables of display legends for audio functions, grouped by area. Each table lists
 * alternative wordings of one legend, running from the shortest abbreviation to the longest form.
 * The first entry is never longer than four characters.
 */
namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// All fields are static readonly, so each field always refers to the same array after type
    /// initialization, though the elements of the arrays can still be written.
    /// </summary>
    public static class StandardLegends
    {
        // Filters.
        public static readonly string[] HpfFreqLegends = { "HPF", "FreqHPF", "Freq HPF" };
        /// <summary>
        /// Every array here is ordered by non-decreasing length, so walking forward gives ever
        /// fuller wording. New entries need to keep that order.
        /// </summary>
        public static readonly string[] LpfFreqLegends = { "LPF", "FreqLPF", "Freq LPF" };

        // Solo, Talk, Monitoring.
        public static readonly string[] ZeroGainLegends = { "0 dB" };
        /// <summary>
        /// Single-entry tables offer only one wording at any length.
        /// </summary>
        public static readonly string[] SoloLegends = { "Solo" };
        public static readonly string[] AflLegends = { "AFL" };
        public static readonly string[] PflLegends = { "PFL" };
        /// <summary>
        /// Its first entry is the same as SoloLegends, so at their shortest the two cannot be told
        /// apart.
        /// </summary>
        public static readonly string[] PreTrimSoloLegends = { "Solo", "Trim Solo", "Pre Trim Solo" };
        public static readonly string[] ToneLegends = { "Tone" };
        public static readonly string[] IdentLegends = { "Id", "Ident" };
        /// <summary>
        /// Chosen once during type initialization from Options.Options.IsControlRoomCoreFamily: one
        /// entry when true, two otherwise. A later change to that flag does not alter this array.
        /// </summary>
        public static readonly string[] TalkbackLegends = Options.Options.IsControlRoomCoreFamily ? new[] { "Talk" } : new[] { "TB", "TB IN" };
        public static readonly string[] FeedbackLegends = { "FBck", "FBack", "Feedback" };
        public static readonly string[] SensitivityLegends = { "Sns", "Senstvty", "Sensitivity" };

        // General.
        public static readonly string[] GainLegends = { "Gain" };
        /// <summary>
        /// Starts with the same string as GainLegends and adds only a plural form.
        /// </summary>
        public static readonly string[] GainsLegends = { "Gain", "Gains" };
        public static readonly string[] FreqLegends = { "Freq", "Frequency" };
        public static readonly string[] DelayLegends = { "Dly", "Delay" };
        public static readonly string[] SpeedLegends = { "Spd", "Speed" };
        public static readonly string[] FilterTypeLegends = { "FTyp", "FiltType", "Filter Type" };
        public static readonly string[] SoloBusAssignmentFunctionLegends = { "SBus", "Solo Bus" };
        public static readonly string[] IOCompensationGainFunctionLegends = { "CmpG", "Comp Gain", "Compensation Gain" };
        public static readonly string[] MuteLegends = { "Mute" };
        public static readonly string[] CutLegends = { "Cut" };
        public static readonly string[] LevelLegends = { "Lvl", "Level" };
        /// <summary>
        /// PolarityLegends and AllPassPolarityLegends also start with the Ø sign, so at their
        /// shortest they read the same as PhaseLegends.
        /// </summary>
        public static readonly string[] PhaseLegends = { "Ø" };
        public static readonly string[] PhaseLeftLegends = { "ØL" };
        public static readonly string[] PhaseRightLegends = { "ØR" };
        public static readonly string[] PolarityLegends = { "Ø", "Polarity" };
        public static readonly string[] AllPassPolarityLegends = { "Ø", "All Pass Ø" };
        public static readonly string[] DimLegends = { "Dim" };
        public static readonly string[] DimLevelLegends = { "Dim", "Dim Level" };
        public static readonly string[] BandwidthLegends = { "BW", "Bwdth", "Bandwidth" };
        /// <summary>
        /// This table, DynFiltersInLegends and FxInLegends all start with IN and differ only in
        /// their longer forms.
        /// </summary>
        public static readonly string[] InLegends = { "IN" };

        // Control Room.
        public static readonly string[] RateLegends = { "Rate" };
        public static readonly string[] MonoLegends = { "M", "Mono" };
        public static readonly string[] StereoLegends = { "St", "Stereo" };

        // Dynamics.
        public static readonly string[] DynAttackLegends = { "Atk", "Attack" };
        public static readonly string[] DynReleaseLegends = { "Rel", "Release" };
        public static readonly string[] DynThresholdLegends = { "Thrs", "Thresh", "Threshld", "Threshold" };
        public static readonly string[] DynRatioLegends = { "Rtio", "Ratio" };
        public static readonly string[] DynRangeLegends = { "Rnge", "Range" };
        public static readonly string[] DynMakeUpGainLegends = { "Mkup", "Makeup", "Makeup Gain" };
        public static readonly string[] DynAutoMakeUpGainLegends = { "AMG", "Auto Makeup", "Auto Makeup Gain" };
        public static readonly string[] DynKneeLegends = { "Knee" };
        public static readonly string[] DynFiltersInLegends = { "IN", "Fltrs IN", "Filters IN" };
        public static readonly string[] DynHoldLegends = { "Hold" };
        public static readonly string[] ExtSidechainLegends = { "Key", "Ext Key" };
        public static readonly string[] DynPeakModeLegends = { "Pk", "Peak", "Peak Mode" };

        // EQ.
        public static readonly string[] EQFreqLegends = { "Freq", "Frequency" };
        /// <summary>
        /// EQFreqLegends and EQGainLegends hold the same strings as FreqLegends and GainLegends but
        /// are separate arrays, so changing one leaves the other as it was.
        /// </summary>
        public static readonly string[] EQGainLegends = { "Gain" };
        public static readonly string[] EQQLegends = { "Q" };

        // Panner.
        public static readonly string[] PanLeftRightLegends = { "Pan" };
        public static readonly string[] PanWidthLegends = { "Wid", "Width" };
        public static readonly string[] PanDivergenceLegends = { "Div", "Diverge", "Divergence" };
        public static readonly string[] PanFrontRearDivergenceLegends = { "FRDv", "F/R Div", "F/R Diverge", "F/R Divergence" };
        public static readonly string[] PanFrontRearLegends = { "F/R", "Frt/Rr", "Front/Rear" };
        public static readonly string[] PanBottomTopLegends = { "B/T", "Btm/Top", "Bottom/Top" };
        public static readonly string[] PanDepthLegends = { "Dep", "Depth" };
        public static readonly string[] PanHeightLegends = { "Hght", "Height" };
        /// <summary>
        /// This table and PanFeedLfeOnlyLegends share the first entry LF and differ only in their
        /// longer form.
        /// </summary>
        public static readonly string[] PanLfeLegends = { "LF", "LF Gain" };
        public static readonly string[] PanFeedLfeOnlyLegends = { "LF", "LF Only" };
        public static readonly string[] ThetaPanAngleLegends = { "Ang", "Angle" };
        public static readonly string[] ThetaPanSpreadLegends = { "Sprd", "Spread" };
        /// <summary>
        /// Assigned the very same array object as PanWidthLegends, not a copy, so a write through
        /// either field shows in the other.
        /// </summary>
        public static readonly string[] ThetaPanWidthLegends = PanWidthLegends;
        public static readonly string[] LeftLegPanLeftRightLegends = { "LPan", "Left Pan" };
        public static readonly string[] RightLegPanLeftRightLegends = { "RPan", "Right Pan" };
        public static readonly string[] BalanceLegends = { "Bal", "Balance" };

        // FX.
        public static readonly string[] FxInLegends = { "IN", "FX IN" };
        public static readonly string[] FxMixLegends = { "Mix" };
        public static readonly string[] FxInputGainLegends = { "Gain", "In Gain", "Input Gain" };
        public static readonly string[] FxOutputGainLegends = { "OGn", "Out Gain", "Output Gain" };
        public static readonly string[] FxEQInLegends = { "EQ", "EQ IN" };
        /// <summary>
        /// FxDelayLegends and FxSpeedLegends match DelayLegends and SpeedLegends in content as
        /// separate arrays. ReverbPreDelayLegends repeats the delay pair and adds a longer third
        /// form.
        /// </summary>
        public static readonly string[] FxDelayLegends = { "Dly", "Delay" };
        public static readonly string[] FxTempoDelayLegends = { "Tmp", "Tempo" };
        public static readonly string[] FxWidthLegends = { "Wdth", "Width" };
        public static readonly string[] FxWeightLegends = { "Wght", "Weight" };
        public static readonly string[] FxAmountLegends = { "Amnt", "Amount" };
        public static readonly string[] FxTextureLegends = { "Txtr", "Texture" };
        public static readonly string[] FxSpeedLegends = { "Spd", "Speed" };

        // Modulation : Unifies all FX commands that use a similar functions for modulation frequency and depth.
        public static readonly string[] ModRateLegends = { "Rate", "Mod Rate" };
        /// <summary>
        /// The Low, Mid and High rate and depth variants each pair a four-character short form with
        /// a spelled-out form. MidDepth adds a run-together middle step between them.
        /// </summary>
        public static readonly string[] ModRateLowLegends = { "LoRt", "Lo Rate" };
        public static readonly string[] ModRateMidLegends = { "MdRt", "Mid Rate" };
        public static readonly string[] ModRateHighLegends = { "HiRt", "Hi Rate" };
        public static readonly string[] ModDepthLegends = { "Dpth", "Depth", "ModDepth", "Mod Depth" };
        public static readonly string[] ModDepthLowLegends = { "LoDp", "Lo Depth" };
        public static readonly string[] ModDepthMidLegends = { "MdDp", "MidDepth", "Mid Depth" };
        public static readonly string[] ModDepthHighLegends = { "HiDp", "Hi Depth" };

        // Digital Room.
        public static readonly string[] ReverbSizeLegends = { "Size", "RoomSize", "Room Size" };
        public static readonly string[] ReverbDampingLegends = { "Damp", "Damping" };
        public static readonly string[] ReverbDampingHighLegends = { "DmpH", "Damp Hi", "Damping Hi" };
        public static readonly string[] ReverbDampingLowLegends = { "DmpL", "Damp Lo", "Damping Lo" };
        public static readonly string[] ReverbPreDelayLegends = { "Dly", "Delay", "Pre Delay" };
        public static readonly string[] ReverbColourLegends = { "Col", "Colour" };
        public static readonly string[] ReverbDiffusionLegends = { "Dif", "Diffusion" };
        public static readonly string[] ReverbDecayLegends = { "Dcy", "Decay" };
        public static readonly string[] ReverbERVerbMixLegends = { "ERRv", "ER:RV", "ER : Rev" };
        public static readonly string[] ReverbGateTimeLegends = { "Time", "GateTime", "Gate Time" };
        public static readonly string[] ChorusVoicesLegends = { "Vocs", "Voices" };

        // Meter.
        public static readonly string[] MeterAttackLegends = { "Atk", "Attack" };
        /// <summary>
        /// MeterAttackLegends and MeterReleaseLegends match DynAttackLegends and DynReleaseLegends
        /// in content but are separate arrays.
        /// </summary>
        public static readonly string[] MeterReleaseLegends = { "Rel", "Release" };
        public static readonly string[] MeterTypeLegends = { "Type", "Meter Type" };
        public static readonly string[] MeterPeakHoldTimeLegends = { "Hold", "Peak Hold", "Peak Hold Time" };
    }
}
