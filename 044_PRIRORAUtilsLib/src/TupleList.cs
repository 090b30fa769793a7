/*
 * Adds a two-argument Add, so collection initializers can list pairs as { a, b }.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.UtilsLib
{
    public class TupleList<T1, T2> : List<Tuple<T1, T2>>
    {
        public void Add(T1 item, T2 item2)
        {
            this.Add(new Tuple<T1, T2>(item, item2));
        }
    }
}
