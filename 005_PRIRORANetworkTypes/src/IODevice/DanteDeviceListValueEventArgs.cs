/*
 * Wraps a list of Dante device descriptions as a serializable event value, with a shared Empty
 * instance.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice
{
    [DataContract]
    [ProtoContract]
    public class DanteDeviceListValueEventArgs : ValueEventArgs
    {
        public static readonly DanteDeviceListValueEventArgs Empty = new DanteDeviceListValueEventArgs();

        public DanteDeviceListValueEventArgs(List<DanteDeviceInformation> danteDeviceInformation)
        {
            DanteDeviceInformationValue = danteDeviceInformation;
        }

        [DataMember]
        [ProtoMember(1)]
        public List<DanteDeviceInformation> DanteDeviceInformationValue { get; }

        /// <summary>
        /// Both Empty and serializers use this constructor, so Empty's list is null, not an empty
        /// list, and readers must check for null.
        /// </summary>
        private DanteDeviceListValueEventArgs()
        {
            DanteDeviceInformationValue = null;
        }
    }
}
