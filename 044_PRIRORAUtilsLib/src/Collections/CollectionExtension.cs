/*
 * Adds each item of a sequence to any ICollection in enumeration order, after asserting that
 * neither the collection nor the sequence is null.
 */
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.UtilsLib.Collections
{
    public static class CollectionExtension
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> newItems)
        {
            PriroraAssert.Assert(collection != null, "collection != null");
            PriroraAssert.Assert(newItems != null, "newItems != null");
            foreach (var newItem in newItems)
            {
                collection.Add(newItem);
            }
        }
    }
}
