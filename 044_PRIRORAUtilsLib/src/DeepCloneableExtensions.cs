/*
 * Extension that lazily maps a sequence of IDeepCloneable items to their deep clones, casting each
 * clone back to T.
 */
namespace PRIRORA.UtilsLib
{
    using System.Collections.Generic;
    using System.Linq;

    public static class DeepCloneableExtensions
    {
        public static IEnumerable<T> DeepClones<T>(this IEnumerable<T> items) where T : IDeepCloneable
        {
            return items.Select(item => (T)item.DeepClone());
        }
    }
}
