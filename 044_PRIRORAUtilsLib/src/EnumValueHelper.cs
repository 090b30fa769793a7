/*
 * Returns an enum value's Description attribute text, or its name when there is none;
 * EnumExtensions.TryGetEnumValue matches strings against this.
 */
using System.ComponentModel;
using System.Linq;


namespace PRIRORA.UtilsLib
{
    public static class EnumValueHelper<TEnum> where TEnum : struct
    {
        public static string GetEnumValueDisplayName(TEnum value)
        {
            DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            // An unattributed member Red yields "Red".
            return attributes.Length == 0 ? value.ToString() : attributes.First().Description;
        }
    }
}
