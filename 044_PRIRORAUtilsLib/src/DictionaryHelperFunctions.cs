using System.Collections.Generic;

namespace PRIRORA.UtilsLib
{
    public static class DictionaryHelperFunctions
    {
        /// <summary>
        /// Builds the value-to-key table of a dictionary. With <paramref name="valuesAreUnique"/> a
        /// value that stands twice throws ArgumentException; without it the first key met for a
        /// value is kept.
        /// </summary>
        public static Dictionary<TValue, TKey> MakeReverseLookup<TKey, TValue>(this IDictionary<TKey, TValue> forward, bool valuesAreUnique = true)
        {
            var reverse = new Dictionary<TValue, TKey>(forward.Count);
            foreach (var pair in forward)
            {
                if (valuesAreUnique)
                {
                    reverse.Add(pair.Value, pair.Key);
                }
                else if (!reverse.ContainsKey(pair.Value))
                {
                    reverse[pair.Value] = pair.Key;
                }
            }

            return reverse;
        }

        /// <summary>
        /// The value stored under the key, or <paramref name="defaultValue"/> when there is none.
        /// </summary>
        public static TValue TryGetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
        {
            return dictionary.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static TValue TryGetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
        {
            return dictionary.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static TValue TryGetValueOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
        {
            return dictionary.TryGetValue(key, out var value) ? value : defaultValue;
        }
    }
}
