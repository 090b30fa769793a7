/*
 * Stage-box settings with only an ADC settings array, under protobuf subtype tag 102; the array
 * starts empty after construction.
 */
using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.IODevice.StageBox
{
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class MlI32Settings : StageBoxSettingsBase, IHasAdcSettings
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public AdcSettings[] Adcs { get; set; }

        public MlI32Settings()
        {
            Adcs = Array.Empty<AdcSettings>();
        }
    }
}
