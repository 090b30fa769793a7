using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>
    /// Identifies the target event only through the inherited UniqueId. This type adds no fields of
    /// its own.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class AddEventDestinationValueEventArgs : EventCmdValueEventArgs
    {
        public AddEventDestinationValueEventArgs(int uniqueId) : base(uniqueId)
        {
            // just call base constructor
        } // end public constructor

        public AddEventDestinationValueEventArgs()
        {
            // need an empty constructor to support protocol buffers.
        } // end public constructor
        
    } // end class AddEventDestinationValueEventArgs
} // end namespace PRIRORA.NetworkTypes.Events
