/*
 * Prepare message with no data of its own; only its type separates it.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class DeltaPrepareEventArgs : PrepareEventArgs
    {
        public DeltaPrepareEventArgs()
        {
        }
    }
}
