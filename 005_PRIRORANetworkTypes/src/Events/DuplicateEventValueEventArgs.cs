using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>
    /// Carries only the id of the event to duplicate.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class DuplicateEventValueEventArgs : EventCmdValueEventArgs
    {
        public DuplicateEventValueEventArgs(int eventUniqueId) : base(eventUniqueId)
        {
            // just call base constructor
        } // end public constructor
        public DuplicateEventValueEventArgs()
        {
            // need an empty constructor to support protocol buffers.
        } // end public constructor
    } // end class DuplicateEventValueEventArgs
} // end namespace PRIRORA.NetworkTypes.Events
