using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>
    /// Carries only the id of the event to delete.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class DeleteEventValueEventArgs : EventCmdValueEventArgs
    {
        public DeleteEventValueEventArgs(int eventUniqueId) : base(eventUniqueId)
        {
            // just call base constructor
        } // end public constructor
        public DeleteEventValueEventArgs()
        {
            // need an empty constructor to support protocol buffers.
        } // end public constructor
    } // end class DeleteEventValueEventArgs
} // end namespace PRIRORA.NetworkTypes.Events
