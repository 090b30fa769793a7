using System;

namespace PRIRORA.MeterSlotsLib {
    public enum SignalFormat {
        Linear,
        Logarithmic,
        NumberOfLitSegments,
        // Names callers in 016, 022 and 028 use: fractions of full scale are linear, dBFS
        // logarithmic, and the DAW's meters come as counts of lit segments.
        SignalFormatLin = Linear,
        Fraction = Linear,
        DecibelsFullScale = Logarithmic,
        Digital = NumberOfLitSegments,
    }

    /// <summary>
    /// Meter type numbers as meter entries carry them (short). 028's USB audio device keeps its
    /// normalised levels in type 0, the one type its metering profile has.
    /// </summary>
    public static class MeterType {
        public const short MinimumLevelNormalised = 0;
    }

    /// <summary>
    /// Layout versions of a device's meter slots; a version-1 profile holds one meter type.
    /// </summary>
    public enum SlotVersion {
        Version1 = 1,
    }

    /// <summary>
    /// Bit flags, so values combine; SlotVal | Overload is 5.
    /// </summary>
    [Flags]
    public enum ManuallyUpdatedFields {
        None = 0,
        SlotVal = 1,
        PeakHoldVal = 2,
        Overload = 4,
    }

    /// <summary>
    /// Members are kept in this order because the enum values are positional.
    /// </summary>
    public enum MeterDisplayType {
        SignalSmall,
        SignalLarge,
        SignalOverview,
        SignalOverloadable,
        CompressorSmall,
        CompressorLarge,
        BiDirectional,
        Spl,
        SplFs,
        AutoGain,
        PhaseScopeSignal,
        BroadcastSignal,
        BlitsProgressBar,
        PathAutoMix,
        CompressorSmallRangeWithBroadcastSignalResolution,
        LoudnessPlus9,
        LoudnessPlus18,
        TruePeak,
        BbcPpm,
        BusComp,
        GenericGainReductionNeedle,
        PrimarySourceExpanderLevel,
        PrimarySourceExpanderDuckLevel,
        PrimarySourceExpanderGainReduction,
    }
}
