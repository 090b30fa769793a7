/*
 * Value message holding a settable list of doubles. Lists are compared element by element with
 * double.Equals, so NaN entries match each other, and the hash is built from the list's contents.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class DoubleListValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public List<double> DoubleListValue { get; set; }


        public DoubleListValueEventArgs(List<double> doubleListValue)
        {
            // The list is kept by reference and may be null; ToString handles the null case.
            DoubleListValue = doubleListValue;
        }

        public DoubleListValueEventArgs()
        {
            DoubleListValue = new List<double>();
        }


        protected bool Equals(DoubleListValueEventArgs other)
        {
            if (other == null) return false;
            if (ReferenceEquals(other, this)) return true;
            if (other.GetType() != GetType()) return false;

            // Matching counts guarantee that index i exists in the other list.
            if (other.DoubleListValue.Count != DoubleListValue.Count) return false;
            return !DoubleListValue.Where((t, i) => !t.Equals(other.DoubleListValue[i])).Any();
        }


        public override bool Equals(object obj) => Equals(obj as DoubleListValueEventArgs);


        public override int GetHashCode() => DoubleListValue.GetHashCodeOfEnumerable();


        public override string ToString()
        {
            // A null list is shown as "(null list)" instead of its elements.
            return DoubleListValue == null
                ? base.ToString() + " (null list)"
                : base.ToString() + " " + DoubleListValue.AsString(false, true);
        }
    }
}
