/*
 * Resolves the colour an LED shows: a value colour of Off is replaced by a base colour, taken
 * directly or from PrepareEventArgs, and event args contribute MainColour only when they are
 * LedValueEventArgs.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
    public static class LedColour
    {
        private static LedColourType GetDisplayColour(this ValueEventArgs value, LedColourType baseColour)
        {
            return value is LedValueEventArgs ? GetDisplayColour((value as LedValueEventArgs).MainColour, baseColour) : baseColour;
        }

        private static LedColourType GetDisplayColour(this ValueEventArgs value, PrepareEventArgs prepareEventArgs)
        {
            return value.GetDisplayColour(prepareEventArgs.BaseColour);
        }

        public static LedColourType GetDisplayColour(LedColourType valueColour, PrepareEventArgs prepareEventArgs)
        {
            return GetDisplayColour(valueColour, prepareEventArgs.BaseColour);
        }

        public static LedColourType GetDisplayColour(LedColourType valueColour, LedColourType baseColour)
        {
            // For example, Off over a Pink base gives Pink, while SkyBlue gives SkyBlue whatever
            // the base.
            return valueColour == LedColourType.Off ? baseColour : valueColour;
        }
    }
}
