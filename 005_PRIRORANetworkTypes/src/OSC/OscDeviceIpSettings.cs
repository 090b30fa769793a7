/*
 * Serializable record of one OSC device's connection settings: index, name, type, IP address, the
 * two ports and the enabled flag. Ports are held as raw strings here, unlike the nullable integers
 * in OscDeviceData. Nothing in this type parses or checks them.
 */
#region Using Directives


using System.Runtime.Serialization;
#endregion

namespace PRIRORA.NetworkTypes.OSC
{
    [DataContract, ProtoBuf.ProtoContract()]
    public class OscDeviceIpSettings
    {
        public OscDeviceIpSettings(int deviceIndex, string name, OscDeviceType deviceType, string ipAddress, string incomingPort, string hostRxPort, bool deviceEnabled)
        {
            DeviceIndex = deviceIndex;
            Name = name;
            DeviceType = deviceType;
            IpAddress = ipAddress;
            IncomingPort = incomingPort;
            HostRxPort = hostRxPort;
            DeviceEnabled = deviceEnabled;
        }

        /// <summary>
        /// Parameterless constructor for the serializers. Every property stays at its default until
        /// members are read.
        /// </summary>
        public OscDeviceIpSettings()
        {
        }

        [DataMember, ProtoBuf.ProtoMember(1)]
        public string Name { get; private set; }

        [DataMember, ProtoBuf.ProtoMember(2)]
        public string IpAddress { get; private set; }

        /// <summary>
        /// Incoming port also sometimes labelled as port
        /// </summary>
        [DataMember, ProtoBuf.ProtoMember(3)]
        public string IncomingPort { get; private set; }

        [DataMember, ProtoBuf.ProtoMember(4)]
        public string HostRxPort { get; private set; }

        /// <summary>
        /// These tag numbers follow this type's own order and do not match the tags of the
        /// same-named properties in OscDeviceData.
        /// </summary>
        [DataMember, ProtoBuf.ProtoMember(5)]
        public OscDeviceType DeviceType { get; private set; }
        
        [DataMember, ProtoBuf.ProtoMember(6)]
        public int DeviceIndex { get; private set; }

        [DataMember, ProtoBuf.ProtoMember(7)]
        public bool DeviceEnabled { get; private set; }
    }
}
