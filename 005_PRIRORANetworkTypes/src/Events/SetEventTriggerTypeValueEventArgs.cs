using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [DataContract]
    [ProtoContract]
    public class SetEventTriggerTypeValueEventArgs : EventCmdValueEventArgs
    {
        /// <summary>
        /// Holds the new trigger type for the event given by UniqueId.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private EventTriggerType m_newTriggerType;

        public EventTriggerType NewTriggerType => m_newTriggerType;

        public SetEventTriggerTypeValueEventArgs(int uniqueId, EventTriggerType newTriggerType) : base(uniqueId)
        {
            m_newTriggerType = newTriggerType;
        } // end public constructor

        public SetEventTriggerTypeValueEventArgs()
        {
            // need an empty constructor to support protocol buffers.
        } // end public constructor
    } // end class SetEventTriggerTypeValueEventArgs
} // end namespace PRIRORA.NetworkTypes.Events
