/*
 * Equality compares the regularities in order and needs the exact same runtime type, while the
 * hash falls back to 0 when the list is null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using ProtoBuf;

using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// This message wraps a List of Regularity's,
    /// so that we can transfer Regularity's in a packet.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class RegularityListValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public List<AssignerRegularity> Regularities { get; set; }

        public RegularityListValueEventArgs()
        {
            // Starts empty; the other constructor stores the given list as passed.
            Regularities = new List<AssignerRegularity>();
        }

        public RegularityListValueEventArgs(List<AssignerRegularity> regularities)
        {
            Regularities = regularities;
        }

        public bool Equals(RegularityListValueEventArgs other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this,other)) return true;
            if (other.GetType() != GetType()) return false;

            // Compares in order using each regularity's own Equals.
            return Regularities.SequenceEqual(other.Regularities);
        }

        public override bool Equals(object obj) {
            return Equals(obj as RegularityListValueEventArgs);
        }

        public override int GetHashCode() {
            var hash = 0;
            // A null list hashes to 0 instead of throwing.
            if (Regularities != null) {
                hash = Regularities.GetHashCodeOfEnumerable();
            }
            return hash;
        }
    }
}
