/*
 * Carries the plugins seen in one host as a ValueEventArgs payload, serializing the private list
 * and host fields directly and exposing them only through getters, with the list wrapped
 * read-only.
 */
using ProtoBuf;
using PRIRORA.NetworkTypes.Enums.DawControl;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.LogitonixAssignerArgs
{
    [DataContract]
    [ProtoContract]
    public class PluginInformationListValueEventArgs : ValueEventArgs
    {
        [ProtoMember(1)]
        [DataMember]
        private List<PluginInformation> m_pluginInfoList;
        [ProtoMember(2)]
        [DataMember]
        private PluginHost m_host;

        /// <summary>
        /// Keeps the caller's list, so the read-only view reflects later changes to it; a null list
        /// makes PluginInfoList throw.
        /// </summary>
        public PluginInformationListValueEventArgs(List<PluginInformation> pluginInfoList, PluginHost host)
        {
            m_pluginInfoList = pluginInfoList;
            m_host = host;
        }

        public PluginInformationListValueEventArgs() : this(new List<PluginInformation>(), PluginHost.NotSet)
        {
        }

        public IReadOnlyList<PluginInformation> PluginInfoList => m_pluginInfoList.AsReadOnly();
        public PluginHost Host => m_host;
    }
}
