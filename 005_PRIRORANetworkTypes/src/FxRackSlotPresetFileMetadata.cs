/*
 * File metadata with added counts of saved rack presets and saved slot presets, both serialized.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class FxRackSlotPresetFileMetadata : FileMetadata
    {
        [DataMember, ProtoMember(1)]
        public int NumSavedRackPresets { get; set; }

        [DataMember, ProtoMember(2)]
        public int NumSavedSlotPresets { get; set; }

        public FxRackSlotPresetFileMetadata()
        {

        }

        public override string ToString()
        {
            // Appends the rack count and then the slot count, for example the base text followed
            // by 3 5.
            return string.Format("{0} {1} {2}", base.ToString(), NumSavedRackPresets, NumSavedSlotPresets);
        }
    }
}
