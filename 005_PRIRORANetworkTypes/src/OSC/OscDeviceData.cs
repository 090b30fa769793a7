/*
 * Serializable snapshot of one OSC device: its name, address and ports, device type and index, its
 * enabled and echo flags, and its parameters. Both constructors leave ParameterData as an array,
 * substituting an empty one for null.
 */
#region Using Directives

using System;
using System.Runtime.Serialization;

#endregion

namespace PRIRORA.NetworkTypes.OSC
{
    #region Public Types

    [DataContract, ProtoBuf.ProtoContract()]
    public class OscDeviceData
    {
        public OscDeviceData()
        {
            ParameterData = Array.Empty<OscDeviceParameterData>();
        }

        /// <summary>
        /// Null ports stay null, so an unset port can be told apart from port 0. Only parameterData
        /// is replaced when null.
        /// </summary>
        public OscDeviceData(
            string name,
            string ipAddress,
            int? incommingPort,
            int? hostRxPort,
            bool echoParametersToDevice,
            bool deviceEnabled,
            OscDeviceParameterData[] parameterData,
            OscDeviceType deviceType,
            int deviceIndex)
        {
            Name = name;
            IpAddress = ipAddress;
            IncommingPort = incommingPort;
            HostRxPort = hostRxPort;
            EchoParametersToDevice = echoParametersToDevice;
            ParameterData = parameterData ?? Array.Empty<OscDeviceParameterData>();
            DeviceType = deviceType;
            DeviceIndex = deviceIndex;
            DeviceEnabled = deviceEnabled;
        }

        /// <summary>
        /// DataContractSerializer calls this before reading members and runs no constructor.
        /// EchoParametersToDevice is therefore true unless the incoming data carries its own value.
        /// </summary>
        [OnDeserializing]
        internal void DeserialisingHandler(StreamingContext context)
        {
            EchoParametersToDevice = true;
        }

        [DataMember, ProtoBuf.ProtoMember(1)]
        public string Name { get; private set; }

        [DataMember, ProtoBuf.ProtoMember(2)]
        public string IpAddress { get; private set; }

        [DataMember, ProtoBuf.ProtoMember(3)]
        public int? IncommingPort { get; private set; }

        [DataMember, ProtoBuf.ProtoMember(4)]
        public int? HostRxPort { get; private set; }

        /// <summary>
        /// After a DataContractSerializer read whose data lacks this member, it can be null,
        /// because the constructor defaults do not run then.
        /// </summary>
        [DataMember, ProtoBuf.ProtoMember(5)]
        public OscDeviceParameterData[] ParameterData { get; private set; }

        [DataMember, ProtoBuf.ProtoMember(6)]
        public OscDeviceType DeviceType { get; private set; }

        [DataMember, ProtoBuf.ProtoMember(7)]
        public int DeviceIndex { get; private set; }

        /// <summary>
        /// Tags 1 to 9 are fixed on the wire, so new members need new numbers.
        /// </summary>
        [DataMember, ProtoBuf.ProtoMember(8)]
        public bool EchoParametersToDevice { get; private set; }

        [DataMember, ProtoBuf.ProtoMember(9)]
        public bool DeviceEnabled { get; private set; }
    }

    #endregion
}
