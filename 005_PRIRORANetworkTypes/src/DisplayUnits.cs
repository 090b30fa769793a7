/*
 * Names the unit a value is shown in, stored as a byte. Sixteen base units hold 0 to 15,
 * DistanceFeetAndInches holds 16 and Samples holds 17. Every other member is an alias of one of
 * these, so many names can stand for one stored value.
 */
namespace PRIRORA.NetworkTypes
{
    public enum DisplayUnits : byte
    {
        /// <summary>
        /// DisplayUnitsUnknown is 0 and so the default for an unset value; many aliases share it,
        /// so ToString or a name lookup on 0 may give any of them, and code has to compare values
        /// rather than names.
        /// </summary>
        DisplayUnitsUnknown = 0,
        DisplayUnitsAuto = 1,
        DisplayUnitsSeconds = 2,
        DisplayUnitsMinutes = 3,
        DisplayUnitsMilliseconds = 4,
        DisplayUnitsBpm = 5,
        DisplayUnitsHz = 6,
        DisplayUnitsMeters = 7,
        DisplayUnitsCentimeters = 8,
        DisplayUnitsFeet = 9,
        DisplayUnitsInches = 10,
        DisplayUnitsFrames = 11,
        DisplayUnitsRelativeLoudnessK = 12,
        DisplayUnitsAbsoluteLoudnessK = 13,
        DisplayUnitsRelativeLoudnessU = 14,
        DisplayUnitsAbsoluteLoudnessU = 15,
        Default = DisplayUnitsUnknown,
        /// <summary>
        /// The short aliases repeat base values: FrequencyCPM, BPM and Bpm are all 5, and m and s
        /// are Minutes 3 and Seconds 2. A case-insensitive Enum.Parse of "bpm" matches BPM and Bpm,
        /// and both give 5.
        /// </summary>
        TimeSeconds = DisplayUnitsSeconds,
        TimeMinutes = DisplayUnitsMinutes,
        TimeMilliseconds = DisplayUnitsMilliseconds,
        TimeTimecode = DisplayUnitsFrames,
        FrequencyHz = DisplayUnitsHz,
        FrequencyCPM = DisplayUnitsBpm,
        DistanceMeters = DisplayUnitsMeters,
        DistanceCentimeters = DisplayUnitsCentimeters,
        DistanceFeet = DisplayUnitsFeet,
        /// <summary>
        /// DistanceFeetAndInches has its own value, 16, rather than being an alias, so it stays
        /// distinct from DistanceFeet at 9.
        /// </summary>
        DistanceFeetAndInches = 16,
        BPM = DisplayUnitsBpm,
        Bpm = DisplayUnitsBpm,
        Centimeters = DisplayUnitsCentimeters,
        Feet = DisplayUnitsFeet,
        Frames = DisplayUnitsFrames,
        Hz = DisplayUnitsHz,
        Inches = DisplayUnitsInches,
        Meters = DisplayUnitsMeters,
        MilliSeconds = DisplayUnitsMilliseconds,
        Minutes = DisplayUnitsMinutes,
        Seconds = DisplayUnitsSeconds,
        Toggle = DisplayUnitsUnknown,
        m = DisplayUnitsMinutes,
        s = DisplayUnitsSeconds,

        // Names the later parts (013 to 047) use. Units that need no conversion are Unknown, the
        // value 035 shows as it is; Samples is new.

        /// <summary> Delay in samples (035 DelayDisplayString). </summary>
        Samples = 17,

        /// <summary>
        /// Each loudness name maps to the K or U base value as written:
        /// LkfsReplacementForLufsDeprecated is 13 and LufsReplacementForLkfsDeprecated is 15.
        /// </summary>
        LkfsReplacementForLufsDeprecated = DisplayUnitsAbsoluteLoudnessK,
        LufsReplacementForLkfsDeprecated = DisplayUnitsAbsoluteLoudnessU,
        LkDeprecatedLkPlusTenLufs = DisplayUnitsRelativeLoudnessK,
        LkPlusTenLufsReplacementForLkDeprecated = DisplayUnitsRelativeLoudnessU,
        None = DisplayUnitsUnknown,
        NoUnits = DisplayUnitsUnknown,
        DisplayUnitsText = DisplayUnitsUnknown,
        RealNoUnits = DisplayUnitsUnknown,
        NotSet = DisplayUnitsUnknown,
        State = DisplayUnitsUnknown,
        Labels = DisplayUnitsUnknown,
        Text = DisplayUnitsUnknown,
        nothing = DisplayUnitsUnknown,
        SeparateDisplays = DisplayUnitsUnknown,
        Boolean = DisplayUnitsUnknown,
        SelectArg = DisplayUnitsUnknown,
        Plain = DisplayUnitsUnknown,
        Normalised = DisplayUnitsUnknown,
        Not = DisplayUnitsUnknown,
        Integer = DisplayUnitsUnknown,
        Leds = DisplayUnitsUnknown,
        DefaultUnits = DisplayUnitsUnknown,
        IntegerUnits = DisplayUnitsUnknown,
        Same = DisplayUnitsUnknown,
        Native = DisplayUnitsUnknown,
        Metric1Decimal = DisplayUnitsUnknown,
        Relative = DisplayUnitsUnknown,
        EmphasisBars = DisplayUnitsUnknown,
        Decimals = DisplayUnitsUnknown,
        Points = DisplayUnitsUnknown,
        Step = DisplayUnitsUnknown,
        Decibels = DisplayUnitsUnknown,

        // Used by 036
        /// <summary> A time, in the base time unit (036 TileOrderAssignerFunction passes it). </summary>
        Time = DisplayUnitsSeconds,
    }
}
