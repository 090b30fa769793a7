/*
 * Message holding an ordered list of ints, stored as passed, with value equality over the list
 * contents. RegularityIntListValueEventArgs is registered as its protobuf subtype under field 100.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

using ProtoBuf;

using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(RegularityIntListValueEventArgs))]
    public class IntListValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private List<int> m_IntListValue;
        public List<int> IntListValue => m_IntListValue;

        public IntListValueEventArgs(List<int> intListValue)
        {
            m_IntListValue = intListValue;
        }

        public IntListValueEventArgs()
        {
            m_IntListValue = new List<int>();
        }

        public override string ToString()
        {
            return base.ToString() + " " + IntListValue;
        }

        public override string ToDisplayString()
        {
            StringBuilder sb = new StringBuilder();
            // Writes the values space-separated in list order with a trailing space; for example
            // [4, 7] gives "4 7 ".
            foreach (int value in m_IntListValue)
            {
                sb.Append(value).Append(" ");
            }
            return sb.ToString();
        }

        public override bool Equals(object obj)
        {
            // There is no self check here; the protected overload handles null and reference
            // equality.
            return Equals(obj as IntListValueEventArgs);
        }

        protected bool Equals(IntListValueEventArgs other) {
            if (other == null) return false;
            if (ReferenceEquals(other, this)) return true;
            // An exact type match keeps a base list from equalling a
            // RegularityIntListValueEventArgs that holds the same numbers.
            if (other.GetType() != GetType()) return false;
            // A cheap length check before the element-by-element comparison.
            if (other.IntListValue.Count != IntListValue.Count) return false;

            // Order matters, so [1, 2] and [2, 1] are not equal.
            return IntListValue.SequenceEqual(other.IntListValue);
        }

        public override int GetHashCode() {
            return IntListValue.GetHashCodeOfEnumerable();
        }
    }
}
