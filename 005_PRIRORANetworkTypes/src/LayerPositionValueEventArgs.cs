/*
 * Message naming a layer and an index within it. Both are settable properties, and both take part
 * in equality and hashing.
 */
using System;
using System.Runtime.Serialization;

using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class LayerPositionValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public string LayerName { get; set; }
        [DataMember]
        [ProtoMember(2)]
        public int LayerIndex { get; set; }

        public override string ToString()
        {
            return base.ToString() + " " + LayerName + " " + LayerIndex;
        }
        public override string ToDisplayString()
        {
            // For example, layer "Main" at index 2 displays as "Main 2", and a null name gives "
            // 2".
            return $"{LayerName} {LayerIndex}";
        }

        public LayerPositionValueEventArgs()
        {
            // Needed for Protobuf serialization
        }

        public LayerPositionValueEventArgs(string layerName, int layerIndex)
        {
            LayerName = layerName;
            LayerIndex = layerIndex;
        }

        public bool Equals(LayerPositionValueEventArgs other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // A subclass instance never equals a base instance holding the same data.
            if (other.GetType() != GetType()) return false;

            // The ordinal comparison is case-sensitive and independent of culture, so "main" and
            // "Main" differ, while two null names are equal.
            return
                String.Equals(LayerName, other.LayerName, StringComparison.Ordinal)
                && LayerIndex == other.LayerIndex;
        }

        public override bool Equals(object obj) {
            return Equals(obj as LayerPositionValueEventArgs);
        }

        public override int GetHashCode() {
            // A null name contributes 0, so the hash is then just the index.
            return (LayerName?.GetHashCode() ?? 0) ^ LayerIndex;
        }
    }
}
