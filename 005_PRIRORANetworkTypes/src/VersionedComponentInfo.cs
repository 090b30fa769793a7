/*
 * Immutable record of a component's name, integer version, connector, daisy-chain index and local
 * flag, marked for data contract serialization only, with no protobuf attributes.
 */
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    public class VersionedComponentInfo
    {
        [DataMember]
        private readonly string m_deviceName;
        [DataMember]
        private readonly int m_connector;
        /// <summary>
        /// The version is an int here, unlike the version strings in VersionData.
        /// </summary>
        [DataMember]
        private readonly int m_currentVersion;
        [DataMember]
        private readonly int m_daisyChainIndex;
        [DataMember]
        private readonly bool m_isLocal;

        /// <summary>
        /// A null deviceName becomes empty, so DeviceName is never null for objects built by this
        /// constructor; daisyChainIndex and isLocal default to 0 and false.
        /// </summary>
        public VersionedComponentInfo(string deviceName, int currentVersion, int connector, int daisyChainIndex = 0, bool isLocal = false)
        {
            m_deviceName = deviceName ?? string.Empty;
            m_connector = connector;
            m_currentVersion = currentVersion;
            m_daisyChainIndex = daisyChainIndex;
            m_isLocal = isLocal;
        }

        public string DeviceName
        {
            get { return m_deviceName; }
        }
 
        public int CurrentVersion
        {
            get { return m_currentVersion; }
        }

        public int Connector
        {
            get { return m_connector; }
        }

        public int DaisyChainIndex
        {
            get { return m_daisyChainIndex; }
        }

        public bool IsLocal
        {
            get { return m_isLocal; }
        }
    }
}
