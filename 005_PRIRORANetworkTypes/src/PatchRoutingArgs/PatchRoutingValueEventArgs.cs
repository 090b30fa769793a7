/*
 * Packages a patch routing command with a path and a string argument as a serializable value
 * event. The three-argument constructor sets the values; the empty constructor lets deserializers
 * fill them through the private setters.
 */
using System;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.PatchRoutingArgs
{
    [DataContract]
    [ProtoContract]
    public class PatchRoutingValueEventArgs : ValueEventArgs
    {
        public PatchRoutingValueEventArgs(){}
        public PatchRoutingValueEventArgs(PatchRoutingCommand command, String filePath, String argument)  
        {
            PatchRoutingCmd = command;
            PathArgument = filePath;
            StringArgument = argument;
        }
		[DataMember]
        [ProtoMember(1)]
        public PatchRoutingCommand PatchRoutingCmd { get; private set; }
		[DataMember]
        [ProtoMember(2)]
        public String PathArgument { get; private set; }
		[DataMember]
        [ProtoMember(3)]
        public String StringArgument { get; private set; }
    }
}
