namespace PRIRORA.NetworkTypes
{
    public enum DisplayUnits : byte
    {
        /// <summary>
        /// Byte-backed. Unknown is 0 and differs from Auto at 1.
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
        /// <summary>
        /// The loudness units come in relative and absolute pairs, K at 12–13 and U at 14–15.
        /// </summary>
        DisplayUnitsRelativeLoudnessK = 12,
        DisplayUnitsAbsoluteLoudnessK = 13,
        DisplayUnitsRelativeLoudnessU = 14,
        DisplayUnitsAbsoluteLoudnessU = 15,
        Default = DisplayUnitsUnknown,
        TimeSeconds = DisplayUnitsSeconds,
        TimeMinutes = DisplayUnitsMinutes,
        TimeMilliseconds = DisplayUnitsMilliseconds,
        TimeTimecode = DisplayUnitsFrames,
        FrequencyHz = DisplayUnitsHz,
        FrequencyCPM = DisplayUnitsBpm,
        DistanceMeters = DisplayUnitsMeters,
        DistanceCentimeters = DisplayUnitsCentimeters,
        DistanceFeet = DisplayUnitsFeet,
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
        // Used by 025
        Native = DisplayUnitsUnknown,
        NoUnits = DisplayUnitsUnknown,
        Metric1Decimal = DisplayUnitsUnknown,
        None = DisplayUnitsUnknown,
        NotSet = DisplayUnitsUnknown,
        Same = DisplayUnitsUnknown,
        Text = DisplayUnitsUnknown,
        Labels = DisplayUnitsUnknown,
        Boolean = DisplayUnitsUnknown,
        IntegerUnits = DisplayUnitsUnknown,
        Relative = DisplayUnitsUnknown,
        // Used by 035
        Samples = DisplayUnitsUnknown,
        LkfsReplacementForLufsDeprecated = DisplayUnitsAbsoluteLoudnessK,
        LufsReplacementForLkfsDeprecated = DisplayUnitsAbsoluteLoudnessU,
        LkDeprecatedLkPlusTenLufs = DisplayUnitsRelativeLoudnessK,
        LkPlusTenLufsReplacementForLkDeprecated = DisplayUnitsRelativeLoudnessU,
        // Used by 017
        RealNoUnits = DisplayUnitsUnknown,
        DisplayUnitsText = DisplayUnitsUnknown,
        // Used by 022
        Leds = DisplayUnitsUnknown,
        Not = DisplayUnitsUnknown,
        Integer = DisplayUnitsUnknown,
    }
}
