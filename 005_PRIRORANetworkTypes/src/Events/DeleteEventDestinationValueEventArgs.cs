using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>
    /// Identifies the destination to delete by the event id together with the destination id.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class DeleteEventDestinationValueEventArgs : EventDestinationCmdValueEventArgs
    {
        public DeleteEventDestinationValueEventArgs(int eventUniqueId, int destinationUniqueId) : base(eventUniqueId, destinationUniqueId)
        {
            // just call base constructor
        } // end public constructor
        public DeleteEventDestinationValueEventArgs()
        {
            // need an empty constructor to support protocol buffers.
        } // end public constructor
    } // end class DeleteEventDestinationValueEventArgs
} // end namespace PRIRORA.NetworkTypes.Events
