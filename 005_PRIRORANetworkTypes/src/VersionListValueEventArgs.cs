/*
 * Carries a list of VersionData records as a serializable event value and renders it as text, one
 * "Name: CurrentVersion" line per record. The list is set at construction, and Versions hands out
 * copies, so callers can't add or remove stored records.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// This is an event class that returns a list of version information on all daisy chained tiles
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class VersionListValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly List<VersionData> m_versions = new List<VersionData>();

        /// <summary>
        /// Replaces the initializer's empty list with a copy of the arguments; no arguments gives
        /// an empty list, while a null array makes ToList throw.
        /// </summary>
        public VersionListValueEventArgs(params VersionData[] versionData)
        {
            m_versions = versionData.ToList();
        }

        public VersionListValueEventArgs()
        {}

        public List<VersionData> Versions
        {
            // Returns a new list on each call: adding or removing items there doesn't touch
            // m_versions, though the records themselves are shared.
            get { return new List<VersionData>(m_versions); }
        }

        public string GetVersionsString()
        {
            StringBuilder builder = new StringBuilder();
            foreach (VersionData versionData in m_versions)
            {
                // AppendLine ends every entry, the last one included, with a newline.
                builder.AppendLine(versionData.Name + ": " + versionData.CurrentVersion);
            }
            return builder.ToString();
        }

        public override string ToString()
        {
            return m_versions.Count == 0 ? "No versions" : GetVersionsString();
        }

    }
}
