using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The fixed contract namespace and the "LayerNumber" member name let data already saved under
    /// those names still load.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/PRIRORA.GraphicsAssignerLib")]
    [ProtoContract]
    public class LayerMetadata
    {
        [DataMember, ProtoMember(1)]
        public string LayerId { get; set; }

		[DataMember(Name = "LayerNumber"), ProtoMember(2)]
		public int LayerRegular { get; set; }

        [DataMember, ProtoMember(3)]
        public int TileId { get; set; }

        [DataMember, ProtoMember(4)]
        public string LayerName { get; set; }

        [DataMember, ProtoMember(5)]
        public LedColourType LayerColour { get; set; }

        [DataMember, ProtoMember(6)]
        public LayerType LayerType { get; set; }

        [DataMember, ProtoMember(7)]
        public List<BankMetadata> Banks { get; set; }

        // Helper methods

        public bool IsEmpty
        {
            // A layer with no banks, or whose banks are all empty, counts as empty.
            get 
            {
                if (Banks != null)
                {
                    return Banks.All(bank => bank.IsEmpty);
                }
                return (true);
            }
        }

        public bool LayerOnTile
        {
            get
            {
                if (Banks != null)
                {
                    return Banks.Any(bank => bank.BankOnTile);
                }
                return (false);
            }
        }

        /// <summary>
        /// Resets any data that the user can edit.  This is the layer name and the bank names.  We do not touch the actual bank or layer values
        /// </summary>
        public void ResetUserEditableData(LedColourType defaultLayerColour, LedColourType defaultBankColour)
        {
            // Banks must not be null here, or ForEach throws.
            LayerColour = defaultLayerColour;
            // The default name is built from the layer regular; for example, layer 3 becomes "User
            // 3".
            LayerName = "User " + LayerRegular;
            Banks.ForEach(bank =>
            {
                bank.ResetUserEditableData(defaultBankColour);
            });
        }

        /// <summary>
        /// Used to copy data that is editable by the user.  This is the layer name and the bank names etc.  We do not touch the actual bank or layer values
        /// </summary>
        public void CopyUserEditableData(LayerMetadata layerMetadata, LedColourType defaultBankColour)
        {
            LayerColour = layerMetadata.LayerColour;
            LayerName = layerMetadata.LayerName;

            // Goes over this layer's banks: extra banks in the source are ignored, and banks
            // missing from the source are reset to defaults.
            for (var bankRegular = 0; bankRegular < Banks.Count; bankRegular++)
            {
                if (bankRegular < layerMetadata.Banks.Count)
                {
                    Banks[bankRegular].CopyUserEditableData(layerMetadata.Banks[bankRegular]);
                }
                else
                {
                    Banks[bankRegular].ResetUserEditableData(defaultBankColour);
                }
            }
        }
    }
}
