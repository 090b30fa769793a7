/*
 * Formats a hash set as "[a, b]" through AsString, optionally transforming each element's text.
 */
using System.Collections.Generic;
using System.Text;

namespace PRIRORA.UtilsLib
{
    public static class HashSetExtensions
    {
        public static string ToAllString< T >( this HashSet< T > hashSet, System.Func< string , string > modifier = null)
        {
            // A null set yields "", unlike AsString's "NULL!".
            if ( null == hashSet )
            {
                return "";
            }

            StringBuilder sb = new StringBuilder( "[" );
            // Order follows the set's own enumeration.
            sb.Append( ( (IEnumerable<T>)hashSet ).AsString( separator : ", ", modifier: modifier ) );
            sb.Append( "]" );
            return sb.ToString();
        }
    }
}
