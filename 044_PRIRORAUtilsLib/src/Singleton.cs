/*
 * Instance is created lazily by Nested's static constructor on first access, once per T. The
 * constructor counts constructions per T and logs an assert failure for every one after the first.
 */
using System;

namespace PRIRORA.UtilsLib
{
    [Serializable]
    public class Singleton<T> where T : new()
    {
        private static int s_numObjects;

        public static T Instance => Nested.instance;

        public Singleton()
        {
            ++s_numObjects;
            PriroraAssert.Assert(s_numObjects==1);
        }

        [Serializable]
        private class Nested
        {
            public static readonly T instance; 

            static Nested()
            {
                instance = new T();
            }
        }
    }
}
