using System;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
// ReSharper disable PossibleInvalidOperationException

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Used in UDP contract including status messages - contains what canonical server we choose to speak to (and their address)
    /// </summary>
    [DataContract]
    [KnownType(typeof(ServerConnectionData))]
    [ProtoContract]
    public class ServerConnectionData : EndpointConnectionData
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerConnectionData"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="name">The name.</param>
        public ServerConnectionData(ComponentType type, string name)
            : base(type, name)
        {
            // Only this constructor runs InitDefaults. The parameterless constructor leaves
            // ControlSoftwareVersion null until deserialisation fills it.
            InitDefaults();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerConnectionData"/> class.
        /// </summary>
        /// <param name="s">The <see cref="ServerConnectionData" /> instance to copy.</param>
        public ServerConnectionData(ServerConnectionData s)
            : base(s)
        {
            // The base constructor has already copied the endpoint fields; only the
            // server-specific fields are copied here.
            ServerStatus = s.ServerStatus;
            ServerCommand = s.ServerCommand;
            DiscoveryStatus = s.DiscoveryStatus;
            ServerModel = s.ServerModel;
            // A null version becomes an empty string, matching InitDefaults.
            ControlSoftwareVersion = s.ControlSoftwareVersion ?? "";
            ConnectionProtocolMajorVer = s.ConnectionProtocolMajorVer;
            ConnectionProtocolMinorVer = s.ConnectionProtocolMinorVer;
            HideFromUser = s.HideFromUser;
        }

        // only required for serialization
        /// <summary>
        /// Initializes a new instance of the <see cref="ServerConnectionData"/> class.
        /// </summary>
        public ServerConnectionData()
        {
        }

        /// <summary>
        /// Does basic config-independent initialization
        /// </summary>
        private void InitDefaults()
        {
            // said are not *just nulls* this is because null doesn't 
            // deserialize as null .. 
            ControlSoftwareVersion = "";
        }


        /// <summary>
        /// Server status last received
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public ServerConnectionStatus ServerStatus { get; set; }
        /// <summary>
        /// The Last UI Command issued by user
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public ServerConnectionCommand ServerCommand { get; set; }

        /// <summary>
        /// Gets or Sets whether or not this data instance was determined through discovery
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public ServerDiscoveryStatus DiscoveryStatus { get; set; }

        /// <summary>
        /// model of the connected server
        /// </summary>
        [DataMember]
        [ProtoMember(4)]
        public Model ServerModel { get; set; }

        /// <summary>
        /// Version of connected server software version
        /// </summary>
        [DataMember]
        [ProtoMember(5)]
        public string ControlSoftwareVersion { get; set; }

        /// <summary>
        /// Canonical version of the used protocol for *control* commands (e.g. speak camera with one of the servers)
        /// </summary>
        [DataMember]
        [ProtoMember(6)]
        public int ConnectionProtocolMajorVer { get; set; }
        /// <summary>
        /// Canonical version of the used protocol for *control* commands (e.g. speak camera with one of the servers)
        /// </summary>
        [DataMember]
        [ProtoMember(7)]
        public int ConnectionProtocolMinorVer { get; set; }

        /// <summary>
        /// Gets or sets whether or not this data instance is to be 
        /// hidden from the user's view.
        /// </summary>
        [DataMember]
        [ProtoMember(8)]
        public bool HideFromUser { get; set; }

        /// <summary>
        /// Handy for logs
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Address is printed under the label URI, and the endpoint IP is appended last.
            return base.ToString() +
                   string.Format(", Status={0} CMD={1} URI={2} Disc={3} Model={4},", ServerStatus, ServerCommand, Address,
                       DiscoveryStatus, ServerModel) +
                   string.Format(" SW={0} ProtoVer={1}.{2} Hide={3} ", ControlSoftwareVersion, ConnectionProtocolMajorVer,
                       ConnectionProtocolMinorVer, HideFromUser)
                    + "IP=" + EndPointIpAddress;
        }

        /// <summary>
        /// handy for walkthroughs
        /// </summary>
        /// <param name="preamble"></param>
        public new void Show(string preamble)
        {
            // This uses 'new' rather than override, so calling Show through an
            // EndpointConnectionData reference prints only the base fields.
            Console.WriteLine("{0}ServerStatus {1}", preamble, ServerStatus);
            Console.WriteLine("{0}ServerCommand {1}", preamble, ServerCommand);
            Console.WriteLine("{0}DiscoveryStatus {1}", preamble, DiscoveryStatus);
            Console.WriteLine("{0}ServerModel {1}", preamble, ServerModel);
            Console.WriteLine("{0}ControlSoftwareVersion \"{1}\"", preamble, ControlSoftwareVersion);
            Console.WriteLine("{0}ConnectionProtocolMajorVer {1}", preamble, ConnectionProtocolMajorVer);
            Console.WriteLine("{0}ConnectionProtocolMinorVer {1}", preamble, ConnectionProtocolMinorVer);
            Console.WriteLine("{0}HideFromUser {1}", preamble, HideFromUser);

            Console.WriteLine("{0}EndpointConnectionData:", preamble);
            // Base fields are indented by two extra spaces under this header.
            base.Show("  " + preamble);
        }
    }
}
