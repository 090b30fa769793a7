/*
 * Serializable event value carrying a port lock status, read back through Status.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice
{
    [DataContract]
    [ProtoContract]
    public class PortLockValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        readonly PortLock m_portLock;

        public PortLockValueEventArgs(PortLock portLock)
        {
            m_portLock = portLock;
        }

        /// <summary>
        /// Used by serializers; it leaves the lock at PortLock's default value.
        /// </summary>
        public PortLockValueEventArgs()
        { }

        public PortLock Status => m_portLock;
    }
}
