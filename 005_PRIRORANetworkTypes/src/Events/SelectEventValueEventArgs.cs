using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>
    /// Carries only the id of the event to select.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class SelectEventValueEventArgs : EventCmdValueEventArgs
    {
        public SelectEventValueEventArgs(int uniqueId) : base(uniqueId)
        {
            // just call base constructor
        } // end public constructor
        public SelectEventValueEventArgs()
        {
            // need an empty constructor to support protocol buffers.
        } // end public constructor
    } // end class SelectEventValueEventArgs
} // end namespace PRIRORA.NetworkTypes.Events
