using System.Collections.Generic;

namespace PRIRORA.UtilsLib
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// The value stored under the key, or the given default when the key is absent.
        /// </summary>
        public static TValue TryGetValueOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default)
        {
            return dictionary.TryGetValue(key, out TValue value) ? value : defaultValue;
        }
    }
}
