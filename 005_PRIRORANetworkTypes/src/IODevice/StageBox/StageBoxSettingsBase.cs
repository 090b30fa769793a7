/*
 * Abstract DeviceSettings branch that registers the four stage-box settings types with
 * protobuf-net under tags 100 to 103. Changing a tag breaks the decoding of data written with the
 * old one.
 */
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.IODevice.StageBox
{
    [DataContract]
    [ProtoBuf.ProtoContract]
    [ProtoBuf.ProtoInclude(100, typeof(D3232Settings))]
    [ProtoBuf.ProtoInclude(101, typeof(Ml3232Settings))]
    [ProtoBuf.ProtoInclude(102, typeof(MlI32Settings))]
    [ProtoBuf.ProtoInclude(103, typeof(MlO32Settings))]
    public abstract class StageBoxSettingsBase : DeviceSettings
    {
        protected StageBoxSettingsBase()
        {
        }
    }
}
