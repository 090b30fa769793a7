using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;


namespace PRIRORA.UtilsLib
{
    public static class EnumerableExtensions
    {
        public static IEnumerable< T > WhereNotNull< T >( this IEnumerable< T > e ) where T : class
        {
            // Evaluated lazily, so the source is read only when the result is enumerated.
            return e.Where( i => i != null );
        }

        /// <summary>
        /// Strings the content of an Enumerable into a contiguous string.
        /// </summary>
        /// <param name="enumerable">The Enumerable.</param>
        /// <param name="separateLines">If the elements are to be separated into lines, true, otherwise false.</param>
        /// <param name="wrapInQuotes">if set to <c>true</c> [wrap elements in quotes].</param>
        /// <param name="separator">The text to be placed between successive elements of the sequence.</param>
        /// <param name="linePrefix">The text to be placed in front of each element.</param>
        /// <param name="modifier">Modifier to be applied to Sequence Element strings.</param>
        /// <returns>An string of the Contents of the Enumerable.</returns>
        public static string AsString( this IEnumerable enumerable, bool separateLines = false, bool wrapInQuotes = false, string separator = " ", string linePrefix = null, Func< string , string > modifier = null )
        {
            if ( null == enumerable )
            {
                // A null sequence gives the marker text "NULL!". An empty one gives "", so the two
                // cases stay distinguishable.
                return "NULL!";
            }
            return enumerable.Cast< object >().AsString( separateLines, wrapInQuotes, separator, linePrefix, modifier );
        }

        /// <summary>
        /// Strings the content of an Enumerable into a contiguous string.
        /// </summary>
        /// <typeparam name="T">Type of the enumerables elements</typeparam>
        /// <param name="enumerable">The Enumerable.</param>
        /// <param name="separateLines">If the elements are to be separated into lines, true, otherwise false.</param>
        /// <param name="wrapInQuotes">if set to <c>true</c> [wrap elements in quotes].</param>
        /// <param name="separator">The text to be placed between successive elements of the sequence.</param>
        /// <param name="linePrefix">The text to be placed in front of each element.</param>
        /// <param name="modifier">Modifier to be applied to Sequence Element strings.</param>
        /// <returns>An string of the Contents of the Enumerable.</returns>
        public static string AsString< T >( this IEnumerable< T > enumerable, bool separateLines = false, bool wrapInQuotes = false, string separator = " ", string linePrefix = null, Func< string , string > modifier = null )
        {
            if ( null == enumerable )
            {
                return "NULL!";
            }
            // The source is materialized once so the last element can be detected by count and the
            // source is enumerated only once.
            T[] collectionOfString = enumerable.ToArray();
            int elementCount = collectionOfString.Length;
            if ( 0 == elementCount )
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            // The prefix goes before the first element here. Later elements get it after each line
            // break.
            if ( false == string.IsNullOrEmpty( linePrefix ) )
            {
                sb.Append( linePrefix );
            }
            int elementPosition = 0;
            foreach ( T str in collectionOfString )
            {
                elementPosition++;

                bool isLastElement = ( elementPosition == elementCount );

                if ( wrapInQuotes )
                {
                    sb.Append( "\"" );
                }
                if ( null != modifier )
                {
                    // The modifier receives null for null elements.
                    sb.Append( modifier( str?.ToString() ) );
                }
                else
                {
                    sb.Append( str );
                }
                if ( wrapInQuotes )
                {
                    sb.Append( "\"" );
                }

                // Separators go only between elements, never after the last. For example, {1,2,3}
                // with the defaults gives "1 2 3".
                if ( false == isLastElement )
                {
                    if ( true == separateLines )
                    {
                        // In line mode a whitespace-only separator is dropped because the line
                        // break already separates. Separator "," gives "a," then a new line, then
                        // "b".
                        if ( false == string.IsNullOrWhiteSpace( separator ) )
                        {
                            sb.Append( separator );
                        }
                        sb.AppendLine();

                        if ( false == string.IsNullOrEmpty( linePrefix ) )
                        {
                            sb.Append( linePrefix );
                        }
                    }
                    else
                    {
                        sb.Append( separator );
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Enumerates the elements after the specified elements, starting with it.
        /// </summary>
        /// <typeparam name="T">The element type of the sequence.</typeparam>
        /// <param name="elements">The sequence to enumerate the elements from.</param>
        /// <param name="targetElement">The sequence element from which the expansion will begin.</param>
        /// <returns>Returns the sequence element starting with the specified element.</returns>
        [DebuggerNonUserCode]
        public static IEnumerable<T> From<T>( this IEnumerable<T> elements, T targetElement ) where T : class
        {
            // With the class constraint, != compares references. The result starts at the target
            // itself and is empty when the target is absent.
            return elements.SkipWhile( element => element != targetElement );
        }

        /// <summary>
        /// Enumerates the elements before the specified element (including it).
        /// </summary>
        /// <typeparam name="T">The element type of the sequence.</typeparam>
        /// <param name="elements">The sequence to enumerater the elements of.</param>
        /// <param name="targetElement">The sequence element the expansion ends at.</param>
        /// <returns>Returns the sequence element ending with the specified element.</returns>
        [DebuggerNonUserCode]
        public static IEnumerable<T> Until<T>( this IEnumerable<T> elements, T targetElement ) where T : class
        {
            // Yields up to and including the first reference-equal target, or the whole sequence
            // when the target is absent.
            foreach ( T element in elements )
            {
                yield return element;

                if ( element == targetElement )
                {
                    break;
                }
            }
        }

        /// <summary>
        /// SHAME - Expands all parents children as well as all their parents children (etc).
        /// </summary>
        /// <typeparam name="T">The element type of the sequence.</typeparam>
        /// <param name="parents">The initial parent sequence to traverse.</param>
        /// <param name="getChildren">The method to select children from a given parent.</param>
        /// <returns>Returns a sequence containing all elements nested with in the initial sequence nested by the provided method (parents before children).</returns>
        public static IEnumerable<T> DeepTraverseParentToChild<T>( this IEnumerable<T> parents, Func<T, IEnumerable<T>> getChildren ) where T : class
        {
            // Depth-first pre-order: each parent is yielded before its children. A null sequence,
            // including one returned by getChildren, yields nothing. The parent/child graph must
            // be acyclic, or the recursion never ends.
            if ( null == parents )
            {
                yield break;
            }

            foreach ( T parent in parents )
            {
                yield return parent;

                // Null elements are yielded but never expanded.
                if ( null != parent )
                {
                    foreach ( T child in DeepTraverseParentToChild( getChildren( parent ), getChildren ) )
                    {
                        yield return child;
                    }
                }
            }
        }

        /// <summary>
        /// FAME - Expands all parents children as well as all their parents children (etc).
        /// </summary>
        /// <typeparam name="T">The element type of the sequence.</typeparam>
        /// <param name="parents">The initial parent sequence to traverse.</param>
        /// <param name="getChildren">The method to select children from a given parent.</param>
        /// <returns>Returns a sequence containing all elements nested with in the initial sequence nested by the provided method (children before parents).</returns>
        public static IEnumerable<T> DeepTraverseChildToParent<T>( this IEnumerable<T> parents, Func<T, IEnumerable<T>> getChildren ) where T : class
        {
            // Depth-first post-order: all descendants are yielded before their parent. Null
            // sequences yield nothing.
            if ( null == parents )
            {
                yield break;
            }

            foreach ( T parent in parents )
            {
                // Null elements are yielded but never expanded.
                if ( null != parent )
                {
                    foreach ( T child in DeepTraverseChildToParent( getChildren( parent ), getChildren ) )
                    {
                        yield return child;
                    }
                }

                yield return parent;
            }
        }

        /// <summary>
        /// Expands all parents children as well as all their parents children (etc) into a list;
        /// </summary>
        /// <typeparam name="T">The element type of the sequence.</typeparam>
        /// <param name="parents">The initial parent sequence to traverse.</param>
        /// <param name="resultsList">(Optional) The results list in which to store.</param>
        /// <returns>Returns the resultsList.</returns>
        public static List< T > DeepTraversalToList< T >( this IEnumerable< T > parents, List< T > resultsList = null ) where T : class, IEnumerable< T >
        {
            // A single list is threaded through the recursion and returned. A caller-supplied list
            // is appended to, not cleared. Each element is itself the enumerable of its children.
            // The traversal is eager and pre-order.
            List< T > newResultsList = resultsList ?? new List< T >();

            if ( null == parents )
            {
                return newResultsList;
            }

            foreach ( T parent in parents )
            {
                newResultsList.Add( parent );

                ( parent ).DeepTraversalToList( newResultsList );
            }

            return newResultsList;
        }

        /// <summary>
        /// Gets only the most nested children within the expansion of nested children from an initial sequence.
        /// </summary>
        /// <typeparam name="T">The element type of the sequence.</typeparam>
        /// <param name="parents">The initial parent sequence to traverse.</param>
        /// <param name="getChildren">The method to select children from a given parent.</param>
        /// <returns>Returns all childless elements nested with in the initial sequence nested by the provided method.</returns>
        public static IEnumerable<T> GetMostNestedChildren<T>( this IEnumerable<T> parents, Func<T, IList<T>> getChildren )
        {
            // parents must not be null, and getChildren must not return null. Null elements are
            // skipped. Only childless elements are yielded, in depth-first order.
            foreach ( T parent in parents )
            {
                if ( null == parent )
                {
                    continue;
                }
                IList<T> children = getChildren( parent );
                if ( children.Any() )
                {
                    foreach ( T child in GetMostNestedChildren( children, getChildren ) )
                    {
                        yield return child;
                    }
                }
                else
                {
                    yield return parent;
                }
            }
        }

        /// <summary>
        /// Expands an enumberable elements by interleaving contigious blocks
        /// </summary>
        /// <param name="enumerable">Enumerable to be expanded.</param>
        /// <param name="numBlocks">The number of blocks to take elements from.</param>
        /// <returns>Interleaved sequence of elements.</returns>
        public static IEnumerable< object > SelfInterleave( this IEnumerable< object > enumerable, int numBlocks )
        {
            object[] collection = enumerable.ToArray();
            // Integer division, so numBlocks must be non-zero. With 6 items and 3 blocks,
            // blockLength is 2 and the output is items 0,2,4,1,3,5. Items beyond
            // numBlocks*blockLength are not yielded. For example, item 6 of 7 is not.
            int blockLength = collection.Length/numBlocks;
            // Each enumerator starts at its block's first item over the same array. Each one
            // advances by one item per round.
            IEnumerator< object >[] blockEnumerators = Enumerable.Range( 0 , numBlocks ).Select( k => collection.Skip( k*blockLength ).GetEnumerator() ).ToArray();

            for ( int i = 0 ; i < blockLength ; ++i )
            {
                // One round takes the next item from each block in block order. The round stops at
                // the first enumerator that has run out.
                foreach ( IEnumerator< object > enumerator in blockEnumerators.TakeWhile( e => e.MoveNext() ) )
                {
                    yield return enumerator.Current;
                }
            }
        }

        /// <summary>
        /// Builds a Read Only ObservableCollection from an Enumerable.
        /// </summary>
        /// <typeparam name="T">Type of items for enumerable.</typeparam>
        /// <param name="enumerable">Enumerable to convert into Read Only ObservableCollection.</param>
        /// <returns>Read-Only ObservableCollection based upon Enumerable.</returns>
        public static ReadOnlyObservableCollection< T > BuildReadOnlyObservableCollection< T >( this IEnumerable< T > enumerable )
        {
            // The items are copied into a new ObservableCollection that no caller can reach, so
            // the result never raises change events. Later changes to the source are not
            // reflected.
            return new ReadOnlyObservableCollection< T >( new ObservableCollection<T>( enumerable ) );
        }

        /// <summary>
        /// Builds a Read Only Collection from an Enumerable.
        /// </summary>
        /// <typeparam name="T">Type of items for enumerable.</typeparam>
        /// <param name="enumerable">Enumerable to convert into Read Only Collection.</param>
        /// <returns>Read-Only Collection based upon Enumerable.</returns>
        public static ReadOnlyCollection< T > BuildReadOnlyCollection< T >( this IEnumerable< T > enumerable )
        {
            // A snapshot. Later changes to the source are not reflected.
            return enumerable.ToList().AsReadOnly();
        }
        
        /// <summary>
        /// Extension that allows us to iterate through a enumerable
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            // Runs immediately over the whole sequence, unlike deferred LINQ operators.
            foreach (T item in enumerable)
            {
                action(item);
            }
        }

        public static void ForEach<T>( this IEnumerable< T > enumerable, Action< T, int > action )
        {
            // The index is zero-based and counts every item passed to the action.
            int index = 0;
            foreach ( T item in enumerable )
            {
                action( item, index++ );
            }
        }

        /// <summary>
        /// Checks if the specified enumerable contains any duplicate items.
        /// </summary>
        /// <remarks>
        /// This function is much faster than doing:
        /// <code>
        /// enumerable.Count() == enumerable.Distinct().Count()
        /// </code>
        /// Example:
        /// <code>
        /// int avg = 0;
        /// for (int i = 0; i &lt; 1000; i++)
        /// {
        ///     Stopwatch sw = Stopwatch.StartNew();
        ///     bool hasDuplicates1 = testData.ContainsDuplicates();
        ///     long fastTime = sw.ElapsedMilliseconds;
        ///     sw.Restart();
        ///     bool hasDuplicates2 = testData.Count() == testData.Distinct().Count();
        ///     long inefficientTime = sw.ElapsedMilliseconds;
        ///     int diff = inefficientTime - fastTime;
        ///     avg += diff;
        /// }
        /// avg /= 1000;
        /// Console.WriteLine(avg);
        /// </code>
        /// Output: 300
        /// </remarks>
        /// <typeparam name="T">The type of the enumerable.</typeparam>
        /// <param name="enumerable">The collection to check for duplicates.</param>
        /// <returns><c>true</c> if it contains duplicates, <c>false</c> if not.</returns>
        #pragma warning disable S3245 // Documentation about performance is not rule S3245
        public static bool ContainsDuplicates< T >( this IEnumerable< T > enumerable )
        #pragma warning restore S3245
        {
            // Any stops at the first item the set rejects, so enumeration ends at the first
            // duplicate. The default equality comparer is used. An empty sequence gives false.
            HashSet<T> set = new HashSet< T >();
            return enumerable.Any( item => ! set.Add(item) );
        }

        /// <summary>
        /// Creates a <see cref="HashSet{T}"/> from an <see cref="IEnumerable{T}"/>.
        /// </summary>
        public static HashSet< T > ToHashSet< T >( this IEnumerable< T > enumerable, IEqualityComparer< T > comparer = null )
        {
            // A null comparer means the default equality comparer for T.
            return new HashSet< T >( enumerable, comparer );
        }

        /// <summary>
        /// Gets the hashcode of an <see cref="IEnumerable{T}"/>.
        /// </summary>
        public static int GetHashCodeOfEnumerable< T >( this IEnumerable< T > enumerable )
        {
            unchecked
            {
                if ( null == enumerable )
                {
                    // A null sequence hashes to 0, while an empty one hashes to 17.
                    return 0;
                }

                int hashCode = 17;
                unchecked
                {
                    foreach ( T item in enumerable )
                    {
                        // The hash is order-sensitive and null items count as 0. {1,2} gives
                        // (17*23+1)*23+2 = 9018, while {2,1} gives 9040. Overflow wraps silently.
                        hashCode = ( hashCode * 23 ) + ( item?.GetHashCode() ?? 0 );
                    }
                    return hashCode;
                }
            }
        }
    }
}
