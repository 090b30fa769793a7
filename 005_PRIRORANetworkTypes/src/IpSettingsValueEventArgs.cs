using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Net;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Holds all of the network address IPSettings for the application.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class IpSettingsListValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private List<IpSettingsValueEventArgs> m_ipSettingsValueList;

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="IpSettingsListValueEventArgs"/> class.
        /// </summary>
        public IpSettingsListValueEventArgs() : this(new List<IpSettingsValueEventArgs>())
        {
        }

        /// <summary>
        /// specific initalization with supplied IP settings objects
        /// </summary>
        /// <param name="ipSettingsValueList">The ip settings value list.</param>
        public IpSettingsListValueEventArgs(List<IpSettingsValueEventArgs> ipSettingsValueList)
        {
            // The caller's list is kept by reference rather than copied, so later changes to that
            // list show through AdapterSettingsData.
            m_ipSettingsValueList = ipSettingsValueList;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets all of the adapter's 'IP Settings'.
        /// </summary>
        public IReadOnlyList<IpSettingsValueEventArgs> AdapterSettingsData
        {
            // AsReadOnly wraps the same list without taking a snapshot.
            get { return m_ipSettingsValueList.AsReadOnly(); }
        }
        #endregion
    }


    /// <summary>
    /// A Data Contract class used to contain all of the information for a network configuration
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class IpSettingsValueEventArgs : ValueEventArgs
    {
        #region Fields

        // default value if the config file contains no value.
        private readonly string m_defaultIpAddrStr = IPAddress.Any.ToString();

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="IpSettingsValueEventArgs"/> class.
        /// </summary>
        public IpSettingsValueEventArgs()
        {
            ConnectionName = "Unknown";
            ConfigurationErrorString = "";
            Mode = AdapterAddressMode.Dhcp;
            IpAddress = m_defaultIpAddrStr;
            SubnetMask = m_defaultIpAddrStr;
            Gateway = m_defaultIpAddrStr;
            UniqueAdapterIdentifier = "Unknown";
            ExternalConnectionOrder = 0;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Network Connection name must be unique in the system.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public string ConnectionName { get; set; }

        /// <summary>
        /// Gets or sets the adapter address mode.
        /// </summary>
        /// <value>The adapter address mode.</value>
        [DataMember]
        [ProtoMember(2)]
        public AdapterAddressMode Mode { get; set; }

        /// <summary>
        /// Gets or sets an IP v4 or v6 IP address
        /// </summary>
        /// <value>The IP address.</value>
        [DataMember]
        [ProtoMember(3)]
        public string IpAddress { get; set; }

        /// <summary>
        /// Gets or sets the subnet mask.
        /// </summary>
        /// <value>The subnet mask.</value>
        [DataMember]
        [ProtoMember(4)]
        public string SubnetMask { get; set; }

        /// <summary>
        /// Gets or sets the gateway.
        /// </summary>
        /// <value>The gateway.</value>
        [DataMember]
        [ProtoMember(5)]
        public string Gateway { get; set; }

        /// <summary>
        /// Gets or sets the adapter identifier string.
        /// </summary>
        /// <value>The adapter identifier string.</value>
        [Obsolete("Obsolete after the new NIC development. Not included Equals() and GetHasCode(). Kept in place for legacy")]
        [DataMember]
        [ProtoMember(6)]
        public string NetAdapterIdString { get; set; }

        /// <summary>
        /// Gets or sets the configuration error string.
        /// </summary>
        /// <value>The configuration error string.</value>
        [DataMember]
        [ProtoMember(7)]
        public string ConfigurationErrorString { get; set; }

        /// <summary>
        /// Gets or sets the unique identifier for adapter.
        /// </summary>
        [DataMember]
        [ProtoMember(8)]
        public string UniqueAdapterIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the order of external connection.
        /// </summary>
        [DataMember]
        [ProtoMember(9)]
        public int ExternalConnectionOrder { get; set; }

        #endregion

        #region IEquatable<IpSettingsValueEventArgs> Members

        /// <summary>
        /// std equality comparator
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(IpSettingsValueEventArgs other)
        {
            if (other == null)
            {
                return false;
            }

            if (other.GetType() != GetType())
            {
                return false;
            }

            // ConnectionName and NetAdapterIdString take no part in equality, so settings that
            // differ only in those fields are equal. The static object.Equals accepts null strings
            // on either side.
            return  Equals(IpAddress, other.IpAddress) &&
                Equals(SubnetMask, other.SubnetMask) &&
                Equals(Gateway, other.Gateway) &&
                Equals(ConfigurationErrorString, other.ConfigurationErrorString) &&
                Mode == other.Mode &&
                Equals(UniqueAdapterIdentifier, other.UniqueAdapterIdentifier) &&
                ExternalConnectionOrder == other.ExternalConnectionOrder;
        }

        /// <summary>
        /// std override
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
            {
                return true;
            }

            return Equals(obj as IpSettingsValueEventArgs);
        }

        /// <summary>
        /// std override
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // combine the field hashes with * and + operators; null strings hash as empty.
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + (IpAddress ?? "").GetHashCode();
                hash = hash * 31 + (SubnetMask ?? "").GetHashCode();
                hash = hash * 31 + (Gateway ?? "").GetHashCode();
                hash = hash * 31 + Mode.GetHashCode();
                hash = hash * 31 + (ConfigurationErrorString ?? "").GetHashCode();
                hash = hash * 31 + (UniqueAdapterIdentifier ?? "").GetHashCode();
                return hash;
            }
        }
        /// <summary>
        /// For debugging only
        /// </summary>
        /// <returns>A string</returns>
        public override string ToString()
        {
            // Gateway and ExternalConnectionOrder are left out of this text.
            return String.Format("{0} {1} {2} {3} {4} {5}",UniqueAdapterIdentifier, ConnectionName, Mode, IpAddress, SubnetMask, ConfigurationErrorString);
        }

        #endregion
    }
}
