using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>
    /// Sets the enabled flag of the event given by UniqueId. A message that leaves the flag out
    /// reads as false.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class SetEventEnabledValueEventArgs : EventCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private bool m_isEnabled;

        public SetEventEnabledValueEventArgs(int uniqueId, bool isEnabled) : base(uniqueId)
        {
            m_isEnabled = isEnabled;
        } // end public constructor

        public SetEventEnabledValueEventArgs()
        {
            // need an empty constructor to support protocol buffers.
        } // end public constructor

        public bool IsEnabled => m_isEnabled;
    } // end class SetEventEnabledValueEventArgs
} // end namespace PRIRORA.NetworkTypes.Events
