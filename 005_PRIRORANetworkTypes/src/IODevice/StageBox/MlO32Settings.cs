/*
 * Output-only counterpart holding a DAC settings array under protobuf subtype tag 103; the
 * constructor starts it as an empty array.
 */
using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.IODevice.StageBox
{
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class MlO32Settings : StageBoxSettingsBase, IHasDacSettings
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public DacSettings[] Dacs { get; set; }

        public MlO32Settings()
        {
            Dacs = Array.Empty<DacSettings>();
        }
    }
}
