/*
 * Describes the version state of one device as an immutable, serializable record: name, current
 * and required version, status text, update flag, connector, daisy-chain index, card, button label
 * and serial. The constants supply status and button texts for those fields. Equals and
 * GetHashCode use the same eight members and leave out DaisyChainIndex and ButtonLabel, so records
 * that differ only in those two count as equal and hash alike.
 */
using System;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class VersionData : IEquatable<VersionData>
    {
        /// <summary>
        /// Status texts; the first four start with "Error:".
        /// </summary>
        public const string ConnectionLostMessage = "Error: Connection lost";
        public const string NotConnectedMessage = "Error: Not connected";
        public const string NoCurrentVersionErrorMessage = "Error: No current version";
        public const string MissingUpdateFileErrorMessage = "Error: Missing update file";
        public const string NoValidUpdateFileMessage = "No valid update file found";
        public const string VerifyingUpdateFile = "Verifying update file";
        public const string UpToDateMessage = "Up to date";
        public const string UpdateDeviceMessage = "Press and hold button to start update";
        public const string AutoUpdatePendingMessage = "Automatic update pending";
        public const string UpdateDeviceReferMessage = "Press and hold button to start update (refer to install notes)";
        public const string UpdateRequiredMessage = "Update required (refer to install notes)";
        public const string ExportMessage = "Press and hold button to export update file";
        public const string RestartRequiredMessage = "Console restart required";
        /// <summary>
        /// Button texts; UpdateLabel has the same text as the constructor's default buttonLabel.
        /// </summary>
        public const string UpdateLabel = "Update";
        public const string ExportLabel = "Export";

        /// <summary>
        /// The readonly fields are set only by the main constructor; the parameterless one leaves
        /// strings null and numbers 0.
        /// </summary>
        [ProtoMember(1)][DataMember]
        private readonly string m_name;
        [ProtoMember(2)][DataMember]
        private readonly string m_currentVersion;
        [ProtoMember(3)][DataMember]
        private readonly string m_requiredVersion;
        [ProtoMember(4)][DataMember]
        private readonly string m_status;
        [ProtoMember(5)][DataMember]
        private readonly bool m_updateRequired;
        [ProtoMember(6)][DataMember]
        private readonly int m_connector;
        [ProtoMember(7)][DataMember]
        private readonly int m_daisyChainIndex;
        [ProtoMember(8)][DataMember]
        private readonly int m_card;
        [ProtoMember(9)][DataMember]
        private readonly string m_buttonLabel;
        [ProtoMember(10)][DataMember]
        private readonly string m_deviceSerial;

        public string Name
        {
            get { return m_name; }
        }

        public string CurrentVersion
        {
            get { return m_currentVersion; }
        }

        public string RequiredVersion
        {
            get { return m_requiredVersion; }
        }

        public string Status
        {
            get { return m_status; }
        }

        public bool UpdateRequired
        {
            get { return m_updateRequired; }
        }

        public int Connector
        {
            get { return m_connector; }
        }

        public int DaisyChainIndex
        {
            get { return m_daisyChainIndex; }
        }

        public int Card
        {
            get { return m_card; }
        }

        public string ButtonLabel
        {
            get { return m_buttonLabel; }
        }

        public string DeviceSerial
        {
            get { return m_deviceSerial; }
        }

        /// <summary>
        /// Stores every argument as given, without validation; omitted optional values give the
        /// "Update" label, zeros and a null serial.
        /// </summary>
        public VersionData(string name, string current, string required, string status, bool updateRequired, string buttonLabel = "Update", int connector = 0, int daisyChainIndex = 0, int card = 0, string deviceSerial = null)
        {
            m_name = name;
            m_currentVersion = current;
            m_requiredVersion = required;
            m_status = status;
            m_buttonLabel = buttonLabel;
            m_updateRequired = updateRequired;
            m_connector = connector;
            m_daisyChainIndex = daisyChainIndex;
            m_card = card;
            m_deviceSerial = deviceSerial;
        }

        public VersionData()
        {
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as VersionData);
        }

        public override int GetHashCode()
        {
            // unchecked lets the chain of multiplications by 397 wrap on overflow instead of
            // throwing in a checked build.
            unchecked
            {
                // Null strings contribute 0, so a default-constructed record still hashes.
                var hashCode = (m_name != null ? m_name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (m_currentVersion != null ? m_currentVersion.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (m_requiredVersion != null ? m_requiredVersion.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (m_status != null ? m_status.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ m_updateRequired.GetHashCode();
                hashCode = (hashCode * 397) ^ m_connector;
                // m_daisyChainIndex and m_buttonLabel are skipped, matching the members Equals
                // compares.
                hashCode = (hashCode * 397) ^ m_card;
                hashCode = (hashCode * 397) ^ (m_deviceSerial != null ? m_deviceSerial.GetHashCode() : 0);
                return hashCode;
            }
        }

        public bool Equals(VersionData other)
        {
            // A null argument gives false, and so does the failed cast passed in from
            // Equals(object).
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Ordinal comparison, so case and culture matter; two nulls count as equal.
            return String.Equals(m_name, other.m_name, StringComparison.Ordinal) &&
                   String.Equals(m_currentVersion, other.m_currentVersion, StringComparison.Ordinal) &&
                   String.Equals(m_requiredVersion, other.m_requiredVersion, StringComparison.Ordinal) &&
                   String.Equals(m_status, other.m_status, StringComparison.Ordinal) &&
                   m_updateRequired.Equals(other.m_updateRequired) &&
                   m_connector == other.m_connector &&
                   m_card == other.m_card &&
                   (m_deviceSerial == other.m_deviceSerial);
        }
    }
}
