/*
 * Immutable message wrapping one int, with equality on the exact runtime type and the value, and a
 * display form in invariant culture.
 */
using System.Globalization;
using System.Runtime.Serialization;

using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class IntValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public readonly int IntValue;

        public IntValueEventArgs(int intValue)
        {
            IntValue = intValue;
        }

        /// <summary>
        /// Leaves IntValue at 0 for the serializer to fill.
        /// </summary>
        public IntValueEventArgs()
        { }

        public override string ToString()
        {
            return base.ToString() + " " + IntValue;
        }
        public override string ToDisplayString()
        {
            return IntValue.ToString(CultureInfo.InvariantCulture);
        }

        public bool Equals(IntValueEventArgs other)
        {
            if (other == null) return false;
            if (other.GetType() != GetType()) return false;

            return IntValue.Equals(other.IntValue);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(obj, this)) return true;
            return Equals(obj as IntValueEventArgs);
        }

        public override int GetHashCode() {
            // The value is its own hash; for example 7 hashes to 7, so equal instances always hash
            // alike.
            return IntValue;
        }
    }
}
