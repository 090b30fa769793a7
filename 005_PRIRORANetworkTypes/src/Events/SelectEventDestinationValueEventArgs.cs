using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>
    /// Carries only the ids of the event and the destination to select.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class SelectEventDestinationValueEventArgs : EventDestinationCmdValueEventArgs
    {
        public SelectEventDestinationValueEventArgs(int eventUniqueId, int destinationUniqueId) : base(eventUniqueId, destinationUniqueId)
        {
            // just call base constructor
        } // end public constructor
        public SelectEventDestinationValueEventArgs()
        {
            // need an empty constructor to support protocol buffers.
        } // end public constructor
    } // end class SelectEventDestinationValueEventArgs
} // end namespace PRIRORA.NetworkTypes.Events
