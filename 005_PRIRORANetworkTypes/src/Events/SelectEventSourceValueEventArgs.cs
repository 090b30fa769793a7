using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>
    /// Carries only the ids of the event and the source to select.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class SelectEventSourceValueEventArgs : EventSourceCmdValueEventArgs
    {
        public SelectEventSourceValueEventArgs(int eventUniqueId, int sourceUniqueId) : base(eventUniqueId, sourceUniqueId)
        {
            // just call base constructor
        } // end public constructor
        public SelectEventSourceValueEventArgs()
        {
            // need an empty constructor to support protocol buffers.
        } // end public constructor
    } // end class SelectEventSourceValueEventArgs
} // end namespace PRIRORA.NetworkTypes.Events
