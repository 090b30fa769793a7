/*
 * Serializable event value carrying one I/O settings object for a device, addressed by DeviceIndex
 * and by SettingsIndex within that device.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.IODevice.StageBox;

namespace PRIRORA.NetworkTypes.IODevice
{
    [DataContract]
    [ProtoContract]
    [KnownType(typeof(AdcSettings))]
    [KnownType(typeof(DacSettings))]
    [KnownType(typeof(AesInputPairSettings))]
    [KnownType(typeof(AesOutputPairSettings))]
    public class DeviceIOSettingsValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public int DeviceIndex { get; set; }

        /// <summary>
        /// Because the type is object, protobuf needs DynamicType to record the concrete type, and
        /// DataContract accepts the four settings classes listed as known types.
        /// </summary>
        [DataMember]
        [ProtoMember(2, DynamicType = true)]
        public object Settings { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public int SettingsIndex { get; set; }
    }
}
