using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Handles passing information when a matrix bank is updated
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class MatrixBankValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// matrix number value being sent
        /// </summary>
        [DataMember]
        [ProtoMember( 1 )]
        public int MatrixNum { get; private set; }

        /// <summary>
        /// input number value being sent
        /// </summary>
        [DataMember]
        [ProtoMember( 2 )]
        public int StartInputNum { get; private set; }

        /// <summary>
        /// start layer index value being sent
        /// </summary>
        [DataMember]
        [ProtoMember( 3 )]
        public int StartLayerIndex { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkTypes.MatrixBankValueEventArgs"/> class.
        /// </summary>
        /// <param name="matrixNum">Matrix number value being sent</param>
        /// <param name="startInputNum">Start input number value being sent</param>
        /// <param name="startLayerIndex">Start layer number being sent</param>
        public MatrixBankValueEventArgs( Int32 matrixNum, Int32 startInputNum, Int32 startLayerIndex ) : base()
        {
            MatrixNum         = matrixNum;
            StartInputNum     = startInputNum;
            StartLayerIndex = startLayerIndex;
        }

        /// <summary>
        /// Parameterless constructor for deserialization. All values stay at 0.
        /// </summary>
        public MatrixBankValueEventArgs()
        {
        }

        /// <summary>
        /// Checks if MatrixBankValueEventArgs is equal to obj
        /// </summary>
        /// <param name="obj">The other MatrixBankValueEventArgs</param>
        public override bool Equals(Object obj)
        {
            return Equals( obj as MatrixBankValueEventArgs );
        }

        /// <summary>
        /// Custom written Equals method for the overload of input MatrixBankValueEventArgs objects
        /// </summary>
        /// <param name="other">The other MatrixBankValueEventArgs</param>
        public bool Equals( MatrixBankValueEventArgs other )
        {
            if( other == null )
            {
                return false;
            }

            if( ReferenceEquals( this, other ) )
            {
                return true;
            }

            // The exact runtime types must match, so a subclass instance is never equal to a base
            // instance.
            if( other.GetType() != GetType() )
            {
                return false;
            }

            return MatrixNum      == other.MatrixNum 
                && StartInputNum  == other.StartInputNum
                && StartLayerIndex == other.StartLayerIndex;
        }

        /// <summary>
        /// Gets the hash code of the current instance
        /// </summary>
        public override int GetHashCode()
        {
            // Overflow wraps silently even if checked arithmetic is enabled for the build. For
            // example, the values 1, 2, 3 give ((1 * 397) ^ 2) * 397 ^ 3.
            unchecked
            {
                var hashCode = MatrixNum;
                hashCode = (hashCode * 397) ^ StartInputNum;
                hashCode = (hashCode * 397) ^ StartLayerIndex;
                return hashCode;
            }
        }
    }
}
