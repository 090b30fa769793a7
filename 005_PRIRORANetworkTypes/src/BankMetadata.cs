/*
 * Serializable record of one bank: its number, name, colour, on-tile flag and RegularAndRegularity
 * entries, with helpers that test, reset or copy the user-editable parts. The explicit contract
 * namespace and the BankNumber member name fix the XML names whatever the C# namespace or property
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/PRIRORA.GraphicsAssignerLib")]
    [ProtoContract]
    public class BankMetadata
    {
        [DataMember(Name = "BankNumber"), ProtoMember(1)]
        public int BankRegular { get; set; }

        [DataMember, ProtoMember(2)]
        public string BankName { get; set; }

        [DataMember, ProtoMember(3)]
        public LedColourType BankColour { get; set; }

        [DataMember, ProtoMember(4)]
        public List<RegularAndRegularity> Regulars { get; set; }

        [DataMember, ProtoMember(5)]
        public bool BankOnTile { get; set; }

        // Helper methods

        public bool IsEmpty
        {
            get
            {
                // A null Regulars list counts as empty, and because All is true on an empty
                // sequence, an empty list counts as empty too.
                if (Regulars != null)
                {
                    return (Regulars.All(regular => regular.Regularity == AssignerRegularity.NotSet));
                }
                return (true);
            }
        }

        /// <summary>
        /// Regulars must be non-null; its length is kept and each slot becomes
        /// RegularAndRegularity.Empty, while BankRegular and BankOnTile are untouched.
        /// </summary>
        public void ResetUserEditableData(LedColourType defaultBankColour)
        {
            BankColour = defaultBankColour;
            BankName = String.Empty;

            for (int i = 0; i < Regulars.Count; i++)
            {
                Regulars[i] = RegularAndRegularity.Empty;
            }
        }

        public void CopyUserEditableData(BankMetadata bankMetadata)
        {
            BankColour = bankMetadata.BankColour;
            BankName = bankMetadata.BankName;

            // Walks this bank's own length: with four local slots and a source of two, slots 0 and
            // 1 are copied, slots 2 and 3 become Empty, and any extra source entries are ignored.
            for (var i = 0; i < Regulars.Count; i++)
            {
                if (i < bankMetadata.Regulars.Count)
                {
                    Regulars[i] = bankMetadata.Regulars[i];
                }
                else
                {
                    Regulars[i] = RegularAndRegularity.Empty;
                }
            }
        }
    }
    
}
