/*
 * Value event payload that pairs an AssignerRegularity, a plain integer and an
 * FftOverlayControllerType, serialized under both DataContract and protobuf. Private setters mean
 * the values can only be set by a constructor or a serializer. Equality requires the same runtime
 * type and all three values to match, and the hash mixes the same three values.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class FftOverlayControllerRegRegTypeValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public AssignerRegularity Regularity { get; private set; }

        [DataMember]
        [ProtoMember(2)]
        public int Regular { get; private set; }

        [DataMember]
        [ProtoMember(3)]
        public FftOverlayControllerType Type { get; private set; }

        public FftOverlayControllerRegRegTypeValueEventArgs(AssignerRegularity regularity, int regular,
            FftOverlayControllerType type)
        {
            Regularity = regularity;
            Regular = regular;
            Type = type;
        }

        /// <summary>
        /// Defaults are NotSet, 0 and None.
        /// </summary>
        public FftOverlayControllerRegRegTypeValueEventArgs()
        {
            Regularity = AssignerRegularity.NotSet;
            Regular = 0;
            Type = FftOverlayControllerType.None;
        }

        public bool Equals(FftOverlayControllerRegRegTypeValueEventArgs other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (other.GetType() != GetType())
            {
                return false;
            }
            return Regularity == other.Regularity && Regular == other.Regular && Type == other.Type;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FftOverlayControllerRegRegTypeValueEventArgs);
        }

        /// <summary>
        /// Multiply-by-397-then-XOR chain, unchecked so overflow wraps silently. Regularity 2,
        /// Regular 5, Type 1: 2*397=794, 794^5=799, 799*397=317203, 317203^1=317202.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = (int)Regularity;
                hashCode = (hashCode*397) ^ Regular;
                hashCode = (hashCode*397) ^ (int)Type;
                return hashCode;
            }
        }
    }
}
