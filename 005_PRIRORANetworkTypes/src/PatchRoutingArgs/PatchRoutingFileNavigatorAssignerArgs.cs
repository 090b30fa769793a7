/*
 * Carries patch routing file-navigator state for both DataContract and protobuf serialization. It
 * adds a current patch name, a save-inhibited flag and a directory item to the inherited navigator
 * arguments.
 */
#region Using Derivatives

using System;
using ProtoBuf;
using System.Runtime.Serialization;

#endregion

namespace PRIRORA.NetworkTypes.PatchRoutingArgs
{
    [DataContract]
    [ProtoContract]
    public class PatchRoutingFileNavigatorAssignerArgs : FileNavigatorAssignerArgs
    {
        public PatchRoutingFileNavigatorAssignerArgs()
        {
            
        }
        [DataMember]
        [ProtoMember(1)]
        public String CurrentPatch { get; set; }
        [DataMember]
        [ProtoMember(2)]
        public Boolean SaveInhibited { get; set; }
        [DataMember]
        [ProtoMember(3)]
        public DirItem CurrentPatchDirItem { get; set; }
    }
}
