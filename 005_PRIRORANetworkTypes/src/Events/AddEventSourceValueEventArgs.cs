using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>
    /// Carries only the inherited event UniqueId. This type adds no fields of its own.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class AddEventSourceValueEventArgs : EventCmdValueEventArgs
    {
        public AddEventSourceValueEventArgs(int uniqueId) : base(uniqueId)
        {
            // just call base constructor
        } // end public constructor

        public AddEventSourceValueEventArgs()
        {
            // need an empty constructor to support protocol buffers.
        } // end public constructor

    } // end class AddEventSourceValueEventArgs
} // end namespace PRIRORA.NetworkTypes.Events
