/*
 * Serializable event value listing the offline configuration items to import. The list starts
 * empty, and its public setter lets callers replace it, including with null.
 */
#region Using Directives

using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion

namespace PRIRORA.NetworkTypes.OfflineConfig
{
    [DataContract, ProtoBuf.ProtoContract()]
    public class ImportValueEventArgs : ValueEventArgs
    {
        public ImportValueEventArgs()
        {
            ImportCmdDatas = new List<OfflineConfigCmdData>();
        }

        [DataMember, ProtoBuf.ProtoMember(1)]
        public List<OfflineConfigCmdData> ImportCmdDatas { get; set; }
    }
}
