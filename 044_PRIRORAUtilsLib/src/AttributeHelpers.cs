using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PRIRORA.UtilsLib
{
    public static class AttributeHelpers
    {
        /// <summary>
        /// Each entry of the enum with the attribute put on it, or null for an entry without one.
        /// </summary>
        public static IEnumerable<KeyValuePair<TEnum, TAttribute>> GetFromEnumEntries<TEnum, TAttribute>()
            where TEnum : struct
            where TAttribute : Attribute
        {
            return Enum.GetValues(typeof(TEnum)).Cast<TEnum>().Distinct().Select(entry =>
                new KeyValuePair<TEnum, TAttribute>(entry,
                    typeof(TEnum).GetField(Enum.GetName(typeof(TEnum), entry))?.GetCustomAttribute<TAttribute>()));
        }
    }
}
