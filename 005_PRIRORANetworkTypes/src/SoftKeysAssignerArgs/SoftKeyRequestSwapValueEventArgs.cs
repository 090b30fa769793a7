/*
 * Asks for the soft key at one index within a group to take a different function menu item,
 * carrying group, index and the new item as a serializable value event. The three-argument
 * constructor fills all three; the empty constructor leaves them at their defaults for
 * deserializers.
 */
using System;
using ProtoBuf;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.MiscAssignerArgs;

namespace PRIRORA.NetworkTypes.SoftKeysAssignerArgs
{
    [DataContract]
    [ProtoContract]
    public class SoftKeyRequestSwapValueEventArgs : ValueEventArgs
    {

        [DataMember]
        [ProtoMember(1)]
        public SoftKeyGroupId Group { get; set; }

        [DataMember]
        [ProtoMember(2)] 
        public Int32 Index { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public SoftKeyFunctionMenuItem NewFunction { get; set; }

        public SoftKeyRequestSwapValueEventArgs(SoftKeyGroupId group, Int32 index, SoftKeyFunctionMenuItem newFunction)
        {
            Group = group;
            Index = index;
            NewFunction = newFunction;
        }

        public SoftKeyRequestSwapValueEventArgs() : base()
        {
            
        }
    }

}
