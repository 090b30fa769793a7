using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [DataContract]
    [ProtoContract]
    public class TestEventSourceValueEventArgs : EventSourceCmdValueEventArgs
    {
        /// <summary>
        /// The value passed in selects the on test or the off test for the addressed source. A
        /// value that is absent deserializes as false.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private bool m_on;

        public bool On => m_on;

        public TestEventSourceValueEventArgs(int eventUniqueId, int sourceUniqueId, bool on) : base(eventUniqueId, sourceUniqueId)
        {
            m_on = on;
        } // end public constructor

        public TestEventSourceValueEventArgs()
        {
            // need an empty constructor to support protocol buffers.
        } // end public constructor

    } // end class TestEventSourceValueEventArgs
} // end namespace PRIRORA.NetworkTypes.Events
