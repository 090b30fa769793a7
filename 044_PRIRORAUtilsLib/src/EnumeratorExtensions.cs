/*
 * Reads the next count items from an enumerator, advancing it.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    public static class EnumeratorExtensions
    {
        public static T[] Take< T >( this IEnumerator< T > enumerator , int count )
        {
            // With two items left and count 4: [a, b, default, default].
            return Enumerable.Range( 0 , count ).Select( i => enumerator.MoveNext() ? enumerator.Current : default ).ToArray();
        }
    }
}
