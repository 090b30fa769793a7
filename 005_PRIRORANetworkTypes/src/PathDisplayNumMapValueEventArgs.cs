using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Event arguments class that relates a List of the FadersToUsers.oib path Ids to their respective display numbers
    /// </summary>
    /// <remarks>
    /// This can be deprecated in the future when the path lists gets ported to use these two structures
    /// </remarks>
    [DataContract]
    [ProtoContract]
    public class PathDisplayNumMapValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Gets the path to display number relationship
        /// </summary>
        /// <remarks>
        ///     A '-1' value will be at the same index in PathMap as the index that a regular number is unavailable at
        /// </remarks>
        [DataMember]
        [ProtoMember( 1 )]
        private List<int> m_displayNumbers;

        /// <summary>
        /// Gets the path to display number relationship
        /// </summary>
        /// <remarks>
        ///     A '-1' value will be at the same index in DisplayNumMap as the index that a regular number is unavailable at
        /// </remarks>
        public ReadOnlyCollection<int> DisplayNumMap
        {
            // Callers get a read-only view, but it wraps the live list rather than a snapshot.
            get { return m_displayNumbers.AsReadOnly(); }
        }

        /// <summary>
        /// Checks if the DisplayNumMap contains any duplicated path number
        /// </summary>
        /// <remarks>
        /// The implementatin of this method is implemented in this class due to it containing internal fields
        /// </remarks>
        public static bool MapContainsDuplicates( IList<int> displayNumbers )
        {
            // Entries of -1 are ignored when counting. For example, [3, -1, 3, -1] gives 2
            // non-missing values but 1 distinct value, so it returns true. [-1, -1] returns false.
            return displayNumbers.Count( curNum => curNum != -1 ) !=
                   displayNumbers.Where( curNum => curNum != -1 ).Distinct().Count();
        }

        /// <summary>
        /// Create a new PathMapValueEventArgs
        /// </summary>
        /// <param name="displayNumbers">Each item is a display number, -1 if this path is not accessible on the given panel</param>
        public PathDisplayNumMapValueEventArgs( List<int> displayNumbers )
        {
            // The copy throws on null even if the assertion does not stop execution.
            PriroraAssert.Assert( displayNumbers != null );
            m_displayNumbers = new List<int>( displayNumbers );
        }

        /// <summary>
        /// Creates a new PathMapValueEventArgs
        /// </summary>
        public PathDisplayNumMapValueEventArgs()
        {
            m_displayNumbers = new List<int>();
        }

        /// <summary>
        /// Clones the current instance
        /// </summary>
        public override object Clone()
        {
            // base.Clone's copy would share the list, so the list is replaced with its own copy.
            PathDisplayNumMapValueEventArgs obj = (PathDisplayNumMapValueEventArgs)base.Clone();
            obj.m_displayNumbers = new List<int>( m_displayNumbers );

            return obj;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="NetworkTypes.PathDisplayNumMapValueEventArgs"/>.
        /// </summary>
        public override string ToString()
        {
            StringBuilder displayNumbers = new StringBuilder( base.ToString() );

            foreach( int displayNumber in m_displayNumbers )
            {
                displayNumbers.Append( " " + displayNumber );
            }

            return displayNumbers.ToString();
        }

        /// <summary>
        /// Checks if PathMapValueEventArgs is equal to this instance 
        /// </summary>
        /// <param name="other">The other PathMapValueEventArgs</param>
        public bool Equals( PathDisplayNumMapValueEventArgs other )
        {
            if( other is null )
            {
                return false;
            }

            if( ReferenceEquals( other, this ) )
            {
                return true;
            }

            if( other.GetType() != GetType() )
            {
                return false;
            }

            // The maps are compared in order, including -1 entries at matching positions.
            return m_displayNumbers.SequenceEqual( other.m_displayNumbers );
        }

        /// <summary>
        /// Checks if PathMapValueEventArgs is equal to obj
        /// </summary>
        /// <param name="obj">The other PathMapValueEventArgs</param>
        public override bool Equals( Object obj )
        {
            return Equals( obj as PathDisplayNumMapValueEventArgs );
        }

        /// <summary>
        /// Gets the hash code of the current instance
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = 0;

            foreach( int displayNumber in m_displayNumbers )
            {
                //zFold
                hashCode *= 17;
                // A polynomial hash: for the map [2, 5], it gives (0 * 17 + 2) * 17 + 5 = 39.
                // Position affects the result, in step with SequenceEqual.
                hashCode += displayNumber.GetHashCode();
            }

            return hashCode;
        }
    }
}
