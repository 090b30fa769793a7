/*
 * MADI device settings that add no members; only the type differs, carried as protobuf tag 100.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice
{
    [DataContract]
    [ProtoContract]
    public class GenericMadiDeviceSettings : DeviceSettings
    {
        public GenericMadiDeviceSettings()
        {
        }
    }
}
