using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.LogitonixAssignerArgs
{
    /// <summary>
    /// The selected layer, its layer option and bank of a user-function page (NucleusX or UF1).
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class UfPageSelectionValueEventArgs : ValueEventArgs, IEquatable<UfPageSelectionValueEventArgs>
    {
        [DataMember(Name = "SelectedLayer")]
        [ProtoMember(1)]
        public int SelectedLayer { get; set; }

        [DataMember(Name = "SelectedLayerOption")]
        [ProtoMember(2)]
        public LayerOption SelectedLayerOption { get; set; }

        [DataMember(Name = "SelectedBank")]
        [ProtoMember(3)]
        public int SelectedBank { get; set; }

        /// <summary>
        /// Set when the page changed because a bank was selected, the layer staying the same; not
        /// sent over the wire.
        /// </summary>
        public bool BankChange { get; set; }

        public UfPageSelectionValueEventArgs()
        {
        }

        public UfPageSelectionValueEventArgs(int selectedLayer, LayerOption selectedLayerOption, int selectedBank, bool bankChange = false)
        {
            SelectedLayer = selectedLayer;
            SelectedLayerOption = selectedLayerOption;
            SelectedBank = selectedBank;
            BankChange = bankChange;
        }

        public override string ToString()
        {
            return string.Format("[SelectedLayer {0}], [SelectedLayerOption {1}], [SelectedBank {2}], [BankChange {3}]",
                SelectedLayer, SelectedLayerOption, SelectedBank, BankChange);
        }

        public bool Equals(UfPageSelectionValueEventArgs other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return SelectedLayer == other.SelectedLayer && SelectedLayerOption == other.SelectedLayerOption && SelectedBank == other.SelectedBank && BankChange == other.BankChange;
        }

        public override bool Equals(object obj)
        {
            if (obj == null || obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((UfPageSelectionValueEventArgs)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = SelectedLayer;
                hashCode = (hashCode * 397) ^ (int)SelectedLayerOption;
                hashCode = (hashCode * 397) ^ SelectedBank;
                hashCode = (hashCode * 397) ^ BankChange.GetHashCode();
                return hashCode;
            }
        }
    }
}
