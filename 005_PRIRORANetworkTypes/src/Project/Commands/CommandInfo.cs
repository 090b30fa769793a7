using ProtoBuf;
using System.Linq;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Project.Commands
{
    /// <summary>
    /// Class that describes the status of a particular command when it is sent back from core.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class CommandInfo
    {
        /// <summary>
        /// The id ties this status back to the command that was sent.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public int CmdId { get; set; }
        [DataMember]
        [ProtoMember(2)]
        public CommandType CmdType { get; set; }

        public CommandInfo(int id, CommandType type)
        {
            CmdId = id;
            CmdType = type;
        }

        public CommandInfo()
        {
        }
    }
}
