/*
 * File-navigator arguments for offline configuration. They add the items from the last import and
 * a table of file extensions per client data type, and both lists start empty.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion

namespace PRIRORA.NetworkTypes.OfflineConfig
{
    [DataContract, ProtoBuf.ProtoContract()]
    public class OfflineConfigBrowserEventArgs : FileNavigatorAssignerArgs
    {
        [DataMember, ProtoBuf.ProtoMember(1)] public List<OfflineConfigCmdData> LastImportData { get; set; }

        /// <summary>
        /// Each tuple pairs a client data type with an extension string. The list does not prevent
        /// the same data type appearing more than once.
        /// </summary>
        [DataMember, ProtoBuf.ProtoMember(2)]
        public List<Tuple<ClientDataType, string>> ClientTypeFileExtensions { get; set; }

        public OfflineConfigBrowserEventArgs()
        {
            LastImportData = new List<OfflineConfigCmdData>();
            ClientTypeFileExtensions = new List<Tuple<ClientDataType, string>>();
        }
    }
}
