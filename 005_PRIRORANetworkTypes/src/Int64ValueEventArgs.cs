/*
 * Immutable message wrapping one long. Equality needs the exact same runtime type and value, and
 * the hash follows long.GetHashCode, so equal instances hash alike.
 */
using System.Globalization;
using System.Runtime.Serialization;

using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class Int64ValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public readonly long IntValue;

        public Int64ValueEventArgs(long intValue)
        {
            IntValue = intValue;
        }

        /// <summary>
        /// The parameterless form leaves IntValue at 0 for the serializer to fill.
        /// </summary>
        public Int64ValueEventArgs()
        { }

        public override string ToString()
        {
            return base.ToString() + " " + IntValue;
        }
        public override string ToDisplayString()
        {
            // Invariant culture keeps the digits and sign independent of the machine locale,
            // unlike the plain concatenation in ToString.
            return IntValue.ToString(CultureInfo.InvariantCulture);
        }

        public bool Equals(Int64ValueEventArgs other)
        {
            if (other == null) return false;
            if (other.GetType() != GetType()) return false;

            return IntValue.Equals(other.IntValue);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(obj, this)) return true;
            return Equals(obj as Int64ValueEventArgs);
        }

        public override int GetHashCode() {
            return IntValue.GetHashCode();
        }
    }
}
