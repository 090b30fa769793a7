/*
 * Carries a list of ConsoleConfigPathInfo entries as one message.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [ProtoContract, DataContract]
    public class ConsoleConfigPathInfoListEventArgs : ValueEventArgs
    {

        /// <summary>
        /// Keeps the caller's list itself, so later changes to it show in this message; a null
        /// argument is stored as null.
        /// </summary>
        public ConsoleConfigPathInfoListEventArgs(List<ConsoleConfigPathInfo> paths)
        {
            PathConfigList = paths;
        }

        // Parameterless constructor to satisfy ProtoBuffer serialisation
        public ConsoleConfigPathInfoListEventArgs()
        {
            PathConfigList = new List<ConsoleConfigPathInfo>();
        }

        [ProtoMember(1), DataMember]
        public List<ConsoleConfigPathInfo> PathConfigList { get; private set; }
    }
}
