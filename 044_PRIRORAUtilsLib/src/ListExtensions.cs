/*
 * List helpers that remove every item matched by a predicate, do the same through a tree of nested
 * lists, and shuffle in place with a per-thread Random.
 */
namespace PRIRORA.UtilsLib
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    public static class ListExtensions
    {

        static class ThreadSafeRandom
        {
            [ThreadStatic] static Random s_local;

            /// <summary>
            /// Lazily seeded per thread from the tick count and the managed thread id, so threads
            /// starting in the same tick get different seeds.
            /// </summary>
            public static Random ThisThreadsRandom => 
                s_local ?? (s_local = new Random(Environment.TickCount * 31 + Thread.CurrentThread.ManagedThreadId));
        }

        public static int Remove<T, TArg>(
            this IList<T> list, 
            TArg arg, 
            Func<T, TArg, bool> predicate)
        {
            if (list == null)
            {
                return 0;
            }

            // Matches are collected first so the list is not changed while enumerated, and each is
            // then removed by value.
            var allItemsToRemove = list.Where(vm => predicate(vm, arg)).ToArray();

            var removeCount = 0;
            foreach (var itemToRemove in allItemsToRemove)
            {
                list.Remove(itemToRemove);
                removeCount++;
            }
            return removeCount;
        }

        public static int RemoveFromTree<T, TArg>(
            this IList<T> list, 
            TArg arg, 
            Func<T, TArg, bool> predicate, 
            Func<T, IList<T>> getChildren)
        {
            int removeCount = 0;
            if (list != null)
            {
                removeCount += list.Remove<T, TArg>(arg, predicate);
                // After this level's removals, recursion visits the children of the remaining
                // items; a null child list counts zero.
                removeCount += list.Select(getChildren).Sum(children => children.RemoveFromTree(arg, predicate, getChildren));
            }
            return removeCount;
        }

        public static void Shuffle<T>(this IList<T> list)
        {  
            int n = list.Count;  
            while (n > 1) 
            {  
                n--;  
                // Fisher–Yates shuffle: swaps position n with a random position in 0..n.
                int k = ThreadSafeRandom.ThisThreadsRandom.Next(n + 1);
                T value = list[k];  
                list[k] = list[n];  
                list[n] = value;  
            }  
        }
    }
}
