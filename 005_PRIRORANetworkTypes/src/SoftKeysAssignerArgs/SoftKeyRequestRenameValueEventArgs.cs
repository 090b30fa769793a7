/*
 * Asks for the soft key at one index within a group to be renamed, carrying group, index and new
 * name as a serializable value event. The three-argument constructor sets them, and the empty
 * constructor serves deserializers.
 */
using System;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.SoftKeysAssignerArgs
{
    [DataContract]
    [ProtoContract]
    public class SoftKeyRequestRenameValueEventArgs : ValueEventArgs
    {

        [DataMember]
        [ProtoMember(1)]
        public SoftKeyGroupId Group { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public Int32 Index { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public String NewName { get; set; }

        public SoftKeyRequestRenameValueEventArgs(SoftKeyGroupId group, Int32 index, String newName)
        {
            Group = group;
            Index = index;
            NewName = newName;
        }

        public SoftKeyRequestRenameValueEventArgs() : base()
        {

        }
    }

}
