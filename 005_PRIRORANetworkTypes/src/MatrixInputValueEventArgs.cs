using System;
using System.Globalization;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Handles passing information when a matrix input is updated
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class MatrixInputValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Regularity of the object assigned to the input
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public AssignerRegularity Regularity { get; private set; }
        
        /// <summary>
        /// Regular of the object assigned to the input
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public int Regular { get; private set; }

        /// <summary>
        /// Input number of this input
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public int InputNumber { get; private set; }

        /// <summary>
        /// Returns the string representation of an instance of MatrixInputValueEventArgs
        /// </summary>
        public override String ToString()
        {
            return base.ToString() + " " + Regularity.ToString() + " " + Regular.ToString() + " " + InputNumber.ToString();
        }

        /// <summary>
        /// Returns the string representation of the object for displaying in user facing error messages
        /// </summary>
        public override String ToDisplayString()
        {

            // The input number is padded to three digits, so input 7 is shown as "007".
            return $"{AssignerRegularityHelper.Label( Regularity )} {Regular} input {InputNumber:000}";

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkTypes.MatrixInputValueEventArgs"/> class
        /// </summary>
        public MatrixInputValueEventArgs()
        {
            // The default is NotSet rather than a real regularity.
            Regularity  = AssignerRegularity.NotSet;
            Regular     = 0;
            InputNumber = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkTypes.MatrixInputValueEventArgs"/> class
        /// </summary>
        /// <param name="regularity">Regularity value</param>
        /// <param name="regular">regular value</param>
        /// <param name="inputNumber">Input number value</param>
        public MatrixInputValueEventArgs( AssignerRegularity regularity, Int32 regular, Int32 inputNumber )
            : base()
        {
            Regularity = regularity;
            Regular = regular;
            InputNumber = inputNumber;
        }

        /// <summary>
        /// Custom written Equals method for the overload of input MatrixInputValueEventArgs objects
        /// </summary>
        /// <param name="other">The other MatrixInputValueEventArgs</param>
        public bool Equals( MatrixInputValueEventArgs other )
        {
            if( other == null )
            {
                return false;
            }

            if( ReferenceEquals( this, other ) )
            {
                return true;
            }

            if( other.GetType() != GetType() )
            {
                return false;
            }

            return Regularity  == other.Regularity
                && Regular     == other.Regular
                && InputNumber == other.InputNumber;
        }

        /// <summary>
        /// Equalses the specified object.
        /// </summary>
        /// <param name="obj">The object to complete method on</param>
        public override Boolean Equals( Object obj )
        {
            return Equals( obj as MatrixInputValueEventArgs );
        }

        /// <summary>
        /// Gets the hash code of the current instance
        /// </summary>
        public override Int32 GetHashCode()
        {
            // XOR hash. Equal values cancel each other, so Regular 5 with InputNumber 5
            // contributes 0. Equal objects still get equal hashes.
            return Convert.ToInt32( Regularity, CultureInfo.InvariantCulture ) ^ Regular ^ InputNumber;
        }
    }
}
