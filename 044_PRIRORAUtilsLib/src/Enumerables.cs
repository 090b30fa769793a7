using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    public static class Enumerables
    {                
        /// <summary>
        /// Flatten the specified enumerables (IEnumerables of IEnumerables).
        /// </summary>
        /// <param name="enumerables">The IEnumerables containing IEnumerables to be combined into a single IEnumerable.</param>
        /// <returns>A single IEnumerable</returns>
        /// <typeparam name="TEnumerable">The type of the enumerable.</typeparam>
        public static IEnumerable< TEnumerable > Flatten< TEnumerable >( params IEnumerable< TEnumerable >[] enumerables )
        {
            // The result is lazy. The sequences are concatenated in argument order each time it is
            // enumerated.
            return new Inner< TEnumerable >( enumerables ).Flattened;
        }

        private class Inner< TEnumerable >
        {
            private readonly IEnumerable< TEnumerable >[] m_enumerables;

            /// <summary>
            /// Initializes a new instance of the Inner class.
            /// </summary>
            /// <param name="enumerables">The enumerables to be combined into a single IEnumerable.</param>
            public Inner( params IEnumerable< TEnumerable >[] enumerables )
            {
                m_enumerables = enumerables;
            }

            /// <summary>
            /// Every access returns a fresh deferred query over the stored array.
            /// </summary>
            public IEnumerable< TEnumerable > Flattened => m_enumerables.SelectMany( enumerable => enumerable );
        }
    }
}
