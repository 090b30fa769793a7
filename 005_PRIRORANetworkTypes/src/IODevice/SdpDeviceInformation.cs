/*
 * Immutable record of a device's name and its session parameters, exposed as get-only properties
 * tagged with protobuf field numbers 1 to 9, so that numbering must stay fixed for existing
 * payloads. String properties start as empty strings rather than null, so the name-only
 * constructor yields empty session text and a zero channel count and sample rate. The full
 * constructor assigns exactly what it is given, null included.
 */
using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.IODevice
{
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class SdpDeviceInformation
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public string Name { get; } = string.Empty;
        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        public string SessionInformation { get; } = string.Empty;
        [DataMember]
        [ProtoBuf.ProtoMember(3)]
        public string SessionAddress { get; } = string.Empty;
        [DataMember]
        [ProtoBuf.ProtoMember(4)]
        public string SessionId { get; } = string.Empty;
        [DataMember]
        [ProtoBuf.ProtoMember(5)]
        public UInt16 SessionNumChannels { get; }
        [DataMember]
        [ProtoBuf.ProtoMember(6)]
        public UInt32 SessionSampleRate { get; }
        [DataMember]
        [ProtoBuf.ProtoMember(7)]
        public string SessionClockDomain { get; } = string.Empty;
        [DataMember]
        [ProtoBuf.ProtoMember(8)]
        public string PrimaryDestinationAddress { get; } = string.Empty;
        [DataMember]
        [ProtoBuf.ProtoMember(9)]
        public string SecondaryDestinationAddress { get; } = string.Empty;
        /// <summary>
        /// Copies each argument unchanged, with no range or format checks, so SessionNumChannels
        /// can be anything from 0 to 65535 and SessionSampleRate anything from 0 to 4294967295.
        /// </summary>
        public SdpDeviceInformation(string name, string sessionInformation, string sessionAddress, string sessionId, UInt16 sessionNumChannels, UInt32 sessionSampleRate, string sessionClockDomain, string primaryDestinationAddress, string secondaryDestinationAddress)
        {
            Name = name;
            SessionInformation = sessionInformation;
            SessionAddress = sessionAddress;
            SessionId = sessionId;
            SessionNumChannels = sessionNumChannels;
            SessionSampleRate = sessionSampleRate;
            SessionClockDomain = sessionClockDomain;
            PrimaryDestinationAddress = primaryDestinationAddress;
            SecondaryDestinationAddress = secondaryDestinationAddress;
        }
        /// <summary>
        /// Only Name is set; every other string stays empty and both numbers stay 0.
        /// </summary>
        public SdpDeviceInformation(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Deserialisation constructor
        /// </summary>
        private SdpDeviceInformation()
        {
        }
    }
}
