using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;


namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Represents a connection based on the connected endpoints
    /// </summary>
    [DataContract, KnownType(typeof(ServerConnectionData))]
    [KnownType(typeof(ConnectivityClientConnectionData))]
    [ProtoContract]
    [ProtoInclude(100, typeof(ServerConnectionData))]
    [ProtoInclude(101, typeof(ConnectivityClientConnectionData))]
    public class EndpointConnectionData
    {
        /// <summary>
        /// Whether the endpoint is local
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private bool m_isLocal;

        /// <summary>
        /// Gets or sets whether the endpoint is local.
        /// </summary>
        public bool IsLocal
        {
            get
            {
                return m_isLocal;
            }

            set
            {
                m_isLocal = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EndpointConnectionData"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="name">The name.</param>
        public EndpointConnectionData(ComponentType type, string name)
        {
            // Machine name and user name both take the same name argument. The process id comes
            // from the running process, so an instance built this way always describes the local
            // process.
            EndpointType = type;
            EndpointNetworkComponentType = "Oh dear.";
            EndpointMachineName = name;
            EndpointUserName = name;
            EndpointProcessId = ProcessUtil.GetProcessId();

        }

        /// <summary>
        /// Copying constructor
        /// </summary>
        /// <param name="e">The Object to be copied.</param>
        public EndpointConnectionData(EndpointConnectionData e)
        {
            // Every field is copied, including the private m_instanceId. The derived copy
            // constructors rely on this one, so a member added to this class must be added here
            // too.
            EndpointType = e.EndpointType;
            EndpointNetworkComponentType = e.EndpointNetworkComponentType;

            EndPointIpAddress = e.EndPointIpAddress;
            EndpointMachineName = e.EndpointMachineName;
            EndpointUserName = e.EndpointUserName;
            EndpointProcessId = e.EndpointProcessId;
            Address = e.Address;
            StatusMessage = e.StatusMessage;
            m_instanceId = e.m_instanceId;
            Index = e.Index;
            ConnectivityMode = e.ConnectivityMode;
            IsLocal = e.IsLocal;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EndpointConnectionData"/> class.
        /// </summary>
        public EndpointConnectionData()
        {
        }


        /// <summary>
        /// Gets or Sets the endpoint type.
        /// </summary>
        /// <value>The type of the endpoint.</value>
        [DataMember]
        [ProtoMember(2)]
        public ComponentType EndpointType { get; set; }

        /// <summary>
        /// Description of the network machine type - used primarily for Connectivity MMI to discern settings
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public string EndpointNetworkComponentType { get; set; }

        /// <summary>
        /// Network machine name
        /// </summary>
        /// <value>The name of the machine.</value>
        [DataMember]
        [ProtoMember(4)]
        public string EndpointMachineName { get; set; }

        /// <summary>
        /// Gets or sets the endpoint user name.
        /// </summary>
        /// <value>The name of the user.</value>
        [DataMember]
        [ProtoMember(5)]
        public string EndpointUserName { get; set; }

        /// <summary>
        /// Gets or sets the OS-supplied process id.
        /// </summary>
        /// <value>The process id.</value>
        [DataMember]
        [ProtoMember(6)]
        public int EndpointProcessId { get; set; }

        /// <summary>
        /// the Ip address of the Endpoint
        /// </summary>
        [DataMember]
        [ProtoMember(8)]
        public string EndPointIpAddress { get; set; }

        #region IInstanceId implementation
        /// <summary>
        /// Gets or sets the connection status message.
        /// </summary>
        /// <value>The status message.</value>
        [DataMember]
        [ProtoMember(10)]
        public string StatusMessage { get; set; }


        /// <summary>
        /// default instance id of an endpoint
        /// </summary>
        public const int DefaultEndpointId = -1;
        /// <summary>
        /// Instance ID. This means that endpoints are uniquely identified by (type, Process ID, and Instance ID)
        /// </summary>
        [DataMember]
        [ProtoMember(11)]
        private int m_instanceId = DefaultEndpointId;
        /// <summary>
        /// Gets or Sets the instance id of the component
        /// </summary>
        /// <value>The instance id.</value>
        public int InstanceId
        {
            get
            {
                return m_instanceId;
            }

            set
            {
                m_instanceId = value;
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets the Remote Address string for the component.
        /// </summary>
        /// <remarks>
        /// For RS232 this would be 'COM12:'. For UDP its a string that looks like '224.2.2.6:1024'
        /// </remarks>
        /// <value>The address.</value>
        [DataMember]
        [ProtoMember(12)]
        public string Address { get; set; }

        /// <summary>
        /// Index value into array of clients
        /// </summary>
        /// <value>The client index.</value>
        [DataMember]
        [ProtoMember(13)]
        public int? Index { get; set; }


        /// <summary>
        /// Gets or Sets connectivity mode used by various processes
        /// Occasionally necessary where SL talks between two non-Neutron components.
        /// In these cases we'd expect the string to be 'JCII' mainly.
        /// </summary>
        /// <value>The connectivity mode.</value>
        [DataMember]
        [ProtoMember(14)]
        public string ConnectivityMode { get; set; }

        /// <summary>
        /// std equality comparator
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(EndpointConnectionData other)
        {
            // Identity is machine name (ordinal, so case-sensitive), endpoint type and process id
            // only. Instance id, index, address and status are ignored, so two instances in one
            // process that differ only in InstanceId compare equal.
            if (other == null)
            {
                return false;
            }

            // The runtime types must match exactly, so a ServerConnectionData never equals a
            // ConnectivityClientConnectionData even when all three identity fields agree.
            if (other.GetType() != GetType())
            {
                return false;
            }

            return string.Equals(this.EndpointMachineName, other.EndpointMachineName, StringComparison.Ordinal)
                && this.EndpointType == other.EndpointType
                && this.EndpointProcessId == other.EndpointProcessId;
        }

        /// <summary>
        /// standard override
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
            {
                return true;
            }

            // A null or non-endpoint obj becomes null through 'as', and the typed overload then
            // returns false.
            return Equals(obj as EndpointConnectionData);
        }

        /// <summary>
        /// std override
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash uses the same three fields as Equals; keep the two in step. With machine
            // hash h, type hash t and pid hash p: hash2 = 18h + t and the result is 18*hash2 + p,
            // which can overflow and wrap in an unchecked context.
            int hash1 = EndpointMachineName == null ? 0 : EndpointMachineName.GetHashCode();
            int hash2 = hash1 + ((hash1 * 17) + EndpointType.GetHashCode());
            return hash2 + ((hash2 * 17) + EndpointProcessId.GetHashCode());
        }

        /// <summary>
        /// Returns a support-friendly description
        /// </summary>
        /// <returns>Diagnostics friendly string</returns>
        public string DiagName()
        {
            // Produces machine name, type, instance id and LOCAL or REMOTE joined by hyphens; an
            // unset instance id shows as -1.
            return string.Format("{0}-{1}-{2}-{3}", EndpointMachineName, EndpointType, InstanceId,
                IsLocal ? "LOCAL" : "REMOTE");
        }

        /// <summary>
        /// standard override
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Index is formatted with the invariant culture, and a null Index prints as the
            // literal "null".
            return string.Format("{0}_{1}:Id={2} PID={3} local={4} Idx={5} UsrNme={6}",
                EndpointMachineName,
                ComponentTypeEx.ShortEnumName(EndpointType),
                InstanceId,
                EndpointProcessId,
                IsLocal,
                Index == null ? "null" : Index.Value.ToString(CultureInfo.InvariantCulture),
                EndpointUserName);
        }

        /// <summary>
        /// Handy debug tool for code-walkthroughs
        /// </summary>
        /// <param name="preamble"></param>
        public virtual void Show(string preamble)
        {
            // Writes to the console only; ServerConnectionData hides this method with its own
            // Show.
            Console.WriteLine("{0}Is Local {1}", preamble, IsLocal);
            Console.WriteLine("{0}Endpoint Type {1}", preamble, EndpointType);
            Console.WriteLine("{0}Endpoint Network Component Type {1}", preamble, EndpointNetworkComponentType);
            Console.WriteLine("{0}Endpoint Machine Name \"{1}\"", preamble, EndpointMachineName);
            Console.WriteLine("{0}Endpoint User Name \"{1}\"", preamble, EndpointUserName);
            Console.WriteLine("{0}Endpoint Process ID {1}", preamble, EndpointProcessId);
            Console.WriteLine("{0}Endpoint IP Address [{1}]", preamble, EndPointIpAddress);
            Console.WriteLine("{0}Status Message \"{1}\"", preamble, StatusMessage);
            Console.WriteLine("{0}Instance ID {1}", preamble, InstanceId);
            Console.WriteLine("{0}Address \"{1}\"", preamble, Address);
            Console.WriteLine("{0}Index {1}", preamble, Index == null ? "null" : Index.Value.ToString(CultureInfo.InvariantCulture));


            Console.WriteLine("{0}Connectivity Mode \"{1}\"", preamble, ConnectivityMode);
        }
    }
}
