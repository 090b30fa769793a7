/*
 * Describes a page selection as a layer, a layer option and a soft key bank, sent as a
 * ValueEventArgs payload with value equality. Only the first three properties carry serializer
 * attributes, so SoftKeyBankChange is not written by DataContract or protobuf-net and reads back
 * as false, yet it still takes part in Equals, GetHashCode and ToString.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.LogitonixAssignerArgs
{
    [DataContract]
    [ProtoContract]
    public class NucleusXPageSelectionValueEventArgs : ValueEventArgs, IEquatable<NucleusXPageSelectionValueEventArgs>
    {

        [DataMember(Name = "SelectedLayer")]
        [ProtoMember(1)]
        public int SelectedLayer { get; set; }

        [DataMember(Name = "SelectedLayerOption")]
        [ProtoMember(2)]
        public LayerOption SelectedLayerOption { get; set; }

        [DataMember(Name = "SelectedSoftKeyBank")]
        [ProtoMember(3)]
        public int SelectedSoftKeyBank { get; set; }

        // helper to allow broadcasting where the layer has changed and it was the Soft key bank
        // that was pressed. Because the soft key bank is pressed, the layer remains the same and
        // the client app cannot tell that the soft key was the button pressed.
        public bool SoftKeyBankChange { get; set; }

        public NucleusXPageSelectionValueEventArgs()
        {
        }

        /// <summary>
        /// softKeyBankChange defaults to false, so callers pass it only when flagging a soft key
        /// bank press.
        /// </summary>
        public NucleusXPageSelectionValueEventArgs(int selectedLayer, LayerOption selectedLayerOption,
            int selectedSoftKeyBank, bool softKeyBankChange = false)
        {
            SelectedLayer = selectedLayer;
            SelectedLayerOption = selectedLayerOption;
            SelectedSoftKeyBank = selectedSoftKeyBank;
            SoftKeyBankChange = softKeyBankChange;
        }

        public override string ToString()
        {
            return string.Format("[SelectedLayer {0}], [SelectedLayerOption {1}], [SelectedSoftKeyBank {2}], [SoftKeyBankChange {3}]",
                SelectedLayer, SelectedLayerOption, SelectedSoftKeyBank, SoftKeyBankChange);
        }

        public bool Equals(NucleusXPageSelectionValueEventArgs other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // All four members must match, including SoftKeyBankChange even though it is not
            // serialized.
            return SelectedLayer == other.SelectedLayer && SelectedLayerOption == other.SelectedLayerOption && SelectedSoftKeyBank == other.SelectedSoftKeyBank && SoftKeyBankChange == other.SoftKeyBankChange;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires the exact runtime type before casting, so the cast below cannot fail.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }
            return Equals((NucleusXPageSelectionValueEventArgs)obj);
        }

        /// <summary>
        /// Combines the members with multiplier 397 inside unchecked so overflow wraps. For layer
        /// 2, an option whose integer value is 1, bank 3 and no soft key change: 2*397=794,
        /// 794^1=795, 795*397=315615, 315615^3=315612, 315612*397=125297964, and ^0 leaves
        /// 125297964.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = SelectedLayer;
                hashCode = (hashCode * 397) ^ (int)SelectedLayerOption;
                hashCode = (hashCode * 397) ^ SelectedSoftKeyBank;
                hashCode = (hashCode * 397) ^ SoftKeyBankChange.GetHashCode();
                return hashCode;
            }
        }
    }
}
