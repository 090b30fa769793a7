/*
 * Stage-box settings holding both ADC and DAC setting arrays, under protobuf subtype tag 101 of
 * StageBoxSettingsBase. The constructor starts both as empty arrays, so readers need not handle
 * null by default.
 */
using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.IODevice.StageBox
{
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class Ml3232Settings : StageBoxSettingsBase, IHasAdcSettings, IHasDacSettings
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public AdcSettings[] Adcs { get; set; }

        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        public DacSettings[] Dacs { get; set; }

        public Ml3232Settings()
        {
            Adcs = Array.Empty<AdcSettings>();
            Dacs = Array.Empty<DacSettings>();
        }
    }
}
