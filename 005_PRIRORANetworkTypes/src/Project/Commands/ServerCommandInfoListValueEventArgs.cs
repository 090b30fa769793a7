/*
 * Serializable event value carrying a list of server command descriptions.
 */
#region Using Directives

using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion

namespace PRIRORA.NetworkTypes.Project.Commands
{
    [DataContract, ProtoBuf.ProtoContract()]
    public class ServerCommandInfoListValueEventArgs : ValueEventArgs
    {
        public ServerCommandInfoListValueEventArgs(List<CommandInfo> cmdInfos)
        {
            // Stores the caller's list as given, including null, whereas the parameterless
            // constructor starts with an empty list. The public setter can replace the list later.
            CommandInfoList = cmdInfos;
        }

        public ServerCommandInfoListValueEventArgs()
        {
            CommandInfoList = new List<CommandInfo>();
        }

        [DataMember, ProtoBuf.ProtoMember(1)]
        public List<CommandInfo> CommandInfoList { get; set; }
    }
}
