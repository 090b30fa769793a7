/*
 * Immutable message carrying an int that may be absent. A missing value displays as a dash and
 * hashes to 0.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class NullableIntValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public readonly int? NullableIntValue;

        public NullableIntValueEventArgs()
        {
            // An explicit null, the same as the field's default, so a default instance means no
            // value.
            NullableIntValue = null;
        }
        public NullableIntValueEventArgs(int? nullableIntValue)
        {
            NullableIntValue = nullableIntValue;
        }

        public override string ToString()
        {
            return base.ToString() + " " + NullableIntValue;
        }

        public override string ToDisplayString()
        {
            if(!NullableIntValue.HasValue)
            {
                // An absent value displays as "-" rather than as an empty string.
                return "-";
            }
            return NullableIntValue.ToString();
        }

        public bool Equals(NullableIntValueEventArgs other)
        {
            if (other == null) return false;
            if (other.GetType() != GetType()) return false;

            // Nullable equality treats two nulls as equal and treats a null as unequal to any
            // number.
            return NullableIntValue.Equals(other.NullableIntValue);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(obj, this)) return true;
            return Equals(obj as NullableIntValueEventArgs);
        }

        public override int GetHashCode() {
            // Null hashes to 0, the same as the value 0, but Equals still tells the two apart.
            if (!NullableIntValue.HasValue) return 0;

            return NullableIntValue.Value;
        }

    }
}
