/*
 * Describes one Dante device by an optional index, a name and a classification, as a read-only
 * serializable record.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice
{
    [DataContract]
    [ProtoContract]
    public class DanteDeviceInformation
    {
        public DanteDeviceInformation(int? index, string name, Classification classification)
        {
            Index = index;
            Name = name;
            Classification = classification;
        }

        [DataMember]
        [ProtoMember(1)]
        public int? Index { get; }

        [DataMember]
        [ProtoMember(2)]
        public string Name { get; } = string.Empty;

        [DataMember]
        [ProtoMember(3)]
        public Classification Classification { get; } = Classification.None;
        /// <summary>
        /// This constructor is for serializers; the property initializers leave Name empty and
        /// Classification as None instead of null.
        /// </summary>
        private DanteDeviceInformation()
        { }
    }
}
