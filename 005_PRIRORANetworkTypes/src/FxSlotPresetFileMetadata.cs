/*
 * File metadata with the added EffectsRackType of the saved slot preset, which ToString appends
 * after the base text, separated by a space.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class FxSlotPresetFileMetadata : FileMetadata
    {
        [DataMember, ProtoMember(1)]
        public EffectsRackType SavedEffectsRackSlotType { get; set; }

        public FxSlotPresetFileMetadata()
        {
            
        }

        public override string ToString()
        {
            return base.ToString() + " " + SavedEffectsRackSlotType;
        }
    }
}
