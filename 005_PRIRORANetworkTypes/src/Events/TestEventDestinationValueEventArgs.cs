using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [DataContract]
    [ProtoContract]
    public class TestEventDestinationValueEventArgs : EventDestinationCmdValueEventArgs
    {
        /// <summary>
        /// The value passed in selects the on test or the off test for the addressed destination. A
        /// value that is absent deserializes as false.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private bool m_on;

        public bool On => m_on;

        public TestEventDestinationValueEventArgs(int eventUniqueId, int destinationUniqueId, bool on) : base(eventUniqueId, destinationUniqueId)
        {
            m_on = on;
        } // end public constructor

        public TestEventDestinationValueEventArgs()
        {
            // need an empty constructor to support protocol buffers.
        } // end public constructor
    } // end class TestEventDestinationValueEventArgs
} // end namespace PRIRORA.NetworkTypes.Events
