using System;

namespace PRIRORA.NetworkTypes.Enums
{
    /// <summary>
    /// Helpers for turning note values into lengths.
    /// </summary>
    public static class NoteValueUtilities
    {
        public static readonly NoteValue DefaultNoteValue = NoteValue.Quarter;

        /// <summary>
        /// Convert a note value to its value as a fraction of a whole note
        /// For example, HalfDotted note value is 0.75 of a whole note
        /// </summary>
        /// <param name="noteValue">noteValue to convert to a fraction</param>
        public static double GetNoteValueAsFraction(NoteValue noteValue)
        {
            // Dotted adds half the value and triplet takes two thirds of the next longer value.
            // For example, QuarterDotted is 0.25 times 1.5, which is 0.375, and QuarterTriplet is
            // 0.5 divided by 3, which is 1/6.
            switch (noteValue)
            {
                case NoteValue.Whole:
                    return 1.0;
                case NoteValue.HalfDotted:
                    return 0.75;
                case NoteValue.Half:
                    return 0.5;
                case NoteValue.HalfTriplet:
                    return 1.0/3.0;
                case NoteValue.QuarterDotted:
                    return 0.375;
                case NoteValue.Quarter:
                    return 0.25;
                case NoteValue.QuarterTriplet:
                    return 1.0/6.0;
                case NoteValue.EighthDotted:
                    return 0.1875;
                case NoteValue.Eighth:
                    return 0.125;
                case NoteValue.EighthTriplet:
                    return 1.0/12.0;
                case NoteValue.SixteenthDotted:
                    return 0.09375;
                case NoteValue.Sixteenth:
                    return 0.0625;
                case NoteValue.SixteenthTriplet:
                    return 1.0/24.0;
            }
            // Any enum value not listed above, including an out-of-range cast, ends up here.
            throw new ArgumentException("NoteValueUtilities - Fraction cannot be returned due to unknown NoteValue");
        }
    }
}
