using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>
    /// Identifies the source to delete by the event id together with the source id.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class DeleteEventSourceValueEventArgs : EventSourceCmdValueEventArgs
    {
        public DeleteEventSourceValueEventArgs(int eventUniqueId, int sourceUniqueId) : base(eventUniqueId, sourceUniqueId)
        {
            // just call base constructor
        } // end public constructor
        public DeleteEventSourceValueEventArgs()
        {
            // need an empty constructor to support protocol buffers.
        } // end public constructor
    } // end class DeleteEventSourceValueEventArgs
} // end namespace PRIRORA.NetworkTypes.Events
