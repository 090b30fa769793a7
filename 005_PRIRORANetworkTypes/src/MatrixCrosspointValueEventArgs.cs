using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Handles passing information when a matrix crosspoint is updated
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class MatrixCrosspointValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// matrix number value being sent
        /// </summary>
        [DataMember]
        [ProtoMember( 1 )]
        public Int32 MatrixNum { get; private set; }

        /// <summary>
        /// input number value being sent
        /// </summary>
        [DataMember]
        [ProtoMember( 2 )]
        public int InputNum { get; private set; }

        /// <summary>
        /// output regularity value being sent
        /// </summary>
        [DataMember]
        [ProtoMember( 3 )]
        public AssignerRegularity OutputRegularity { get; private set; }

        /// <summary>
        /// output regular value being sent
        /// </summary>
        [DataMember]
        [ProtoMember( 4 )]
        public int OutputRegular { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkTypes.MatrixCrosspointValueEventArgs"/> class
        /// </summary>
        /// <param name="matrixNum">Matrix number value being sent</param>
        /// <param name="inputNum">Input number value being sent</param>
        /// <param name="outputRegularity">Output regularity value being sent</param>
        /// <param name="outputRegular">Output regular value being sent</param>
        public MatrixCrosspointValueEventArgs( Int32 matrixNum, Int32 inputNum, AssignerRegularity outputRegularity, Int32 outputRegular )
            : base()
        {
            MatrixNum = matrixNum;
            InputNum = inputNum;
            OutputRegularity = outputRegularity;
            OutputRegular = outputRegular;
        }

        /// <summary>
        /// Parameterless constructor for deserialization. OutputRegularity stays at the enum's zero
        /// value.
        /// </summary>
        public MatrixCrosspointValueEventArgs()
        {
        }

        /// <summary>
        /// Checks if MatrixCrosspointValueEventArgs is equal to obj 
        /// </summary>
        /// <param name="obj">The other MatrixCrosspointValueEventArgs</param>
        public override bool Equals( Object obj )
        {
            return Equals( obj as MatrixCrosspointValueEventArgs );
        }

        /// <summary>
        /// Custom written Equals method for the overload of input MatrixCrosspointValueEventArgs objects
        /// </summary>
        /// <param name="other">The other MatrixCrosspointValueEventArgs</param>
        protected bool Equals( MatrixCrosspointValueEventArgs other )
        {
            if( other == null )
            {
                return false;
            }

            if( ReferenceEquals( other, this ) )
            {
                return true;
            }

            // This exact type check keeps Equals symmetric between this class and any subclass.
            if( other.GetType() != GetType() )
            {
                return false;
            }

            return MatrixNum      == other.MatrixNum 
                && InputNum       == other.InputNum 
                && OutputRegularity == other.OutputRegularity 
                && OutputRegular    == other.OutputRegular;
        }

        /// <summary>
        /// Gets the hash code of the current instance
        /// </summary>
        public override int GetHashCode()
        {
            // Each field is folded in with multiply-by-397 and XOR. Field order therefore changes
            // the hash, matching the order in Equals.
            unchecked
            {
                var hashCode = MatrixNum;
                hashCode = (hashCode * 397) ^ InputNum;
                // The enum is cast to its int value so it can be mixed into the hash.
                hashCode = (hashCode * 397) ^ (Int32)OutputRegularity;
                hashCode = (hashCode * 397) ^ OutputRegular;
                return hashCode;
            }
        }
    }
}
