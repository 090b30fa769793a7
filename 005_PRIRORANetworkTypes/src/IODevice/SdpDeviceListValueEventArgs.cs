/*
 * Wraps a list of integer-keyed SdpDeviceInformation pairs as a serialisable ValueEventArgs. The
 * shared Empty instance comes from the private constructor, so its list is null rather than empty,
 * and consumers must check for null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.IODevice
{
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class SdpDeviceListValueEventArgs : ValueEventArgs
    {
        public static readonly SdpDeviceListValueEventArgs Empty = new SdpDeviceListValueEventArgs();

        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public List<Tuple<Int32, SdpDeviceInformation>> SdpDeviceInformationValue { get; }

        public SdpDeviceListValueEventArgs(List<Tuple<Int32, SdpDeviceInformation>> sdpDeviceInformation)
        {
            SdpDeviceInformationValue = sdpDeviceInformation;
        }

        /// <summary>
        /// Deserialisation constructor
        /// </summary>
        private SdpDeviceListValueEventArgs()
        {
            SdpDeviceInformationValue = null;
        }
    }
}
