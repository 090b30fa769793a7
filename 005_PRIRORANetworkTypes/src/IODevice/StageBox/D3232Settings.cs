/*
 * Stage-box settings carrying arrays of AES input-pair and output-pair settings, registered under
 * protobuf subtype tag 100 of StageBoxSettingsBase. Both arrays start empty rather than null,
 * though the public setters accept any value.
 */
using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.IODevice.StageBox
{
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class D3232Settings : StageBoxSettingsBase, IHasAesInputPairSettings, IHasAesOutputPairSettings
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public AesInputPairSettings[] AesInputs { get; set; }

        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        public AesOutputPairSettings[] AesOutputs { get; set; }

        public D3232Settings()
        {
            AesInputs = Array.Empty<AesInputPairSettings>();
            AesOutputs = Array.Empty<AesOutputPairSettings>();
        }
    }
}
