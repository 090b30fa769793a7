using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Payload for RenameFunctionSlot message to FSys for Betty. Simply contains a slot number (1 - 4) and the
    /// new func name. In the future perhaps we need a payload for a single rename that carries more info
    /// than just int and string.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class SoftKeyRenameFunctionSlotValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// The summary expects a slot from 1 to 4, but nothing here checks the range.
        /// </summary>
        [DataMember, ProtoMember(1)] public int Index { get; set; }

        [DataMember, ProtoMember(2)] public string Name { get; set; }

        /// <summary>
        /// The parameterless constructor below serves deserialization; this one is for senders.
        /// </summary>
        public SoftKeyRenameFunctionSlotValueEventArgs(int index, string newName)
        {
            Index = index;
            Name = newName;
        }

        public SoftKeyRenameFunctionSlotValueEventArgs()
        {
        }
    }

    /// <summary>
    /// ValueEventArgs for reassigning an F Key function.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class SoftKeyReplaceFunctionValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] public int Index { get; set; }

        [DataMember, ProtoMember(2)]
        public MiscAssignerArgs.SoftKeyFunctionMenuItem Item { get; set; }

        /// <summary>
        /// Tells the receiver whether to re-apply key functions after the replacement.
        /// </summary>
        [DataMember, ProtoMember(3)] public bool ReapplyFunctions { get; set; }

        public SoftKeyReplaceFunctionValueEventArgs(int index,
                                                    MiscAssignerArgs.SoftKeyFunctionMenuItem item,
                                                    bool reapplyFunctions)
        {
            Index = index;
            Item = item;
            ReapplyFunctions = reapplyFunctions;
        }

        public SoftKeyReplaceFunctionValueEventArgs()
        {
        }
    }
}
