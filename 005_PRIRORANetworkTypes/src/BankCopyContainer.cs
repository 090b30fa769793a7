/*
 * Serializable payload pairing a list of DraggedPathRegulars with one DestinationPathRegular, plus
 * an event-args wrapper that carries it as one ValueEventArgs value. Both types use DataContract
 * and protobuf-net attributes, so the ProtoMember tags fix the wire layout.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class BankCopyContainerValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Tag 1 is this field's identity on the wire, so renumbering it breaks decoding of
        /// messages written with the old tag.
        /// </summary>
        [DataMember, ProtoMember(1)] private BankCopyContainer m_bankCopyContainer;

        public BankCopyContainer BankCopyContainer
        {
            get { return m_bankCopyContainer; }
            set { m_bankCopyContainer = value; }
        }

        public BankCopyContainerValueEventArgs(BankCopyContainer bankCopyContainer)
        {
            m_bankCopyContainer = bankCopyContainer;
        }

        public BankCopyContainerValueEventArgs()
        {
        }
    }

    [DataContract]
    [ProtoContract]
    public class BankCopyContainer
    {
        [DataMember, ProtoMember(1)] private List<int> m_draggedPathRegulars;
        [DataMember, ProtoMember(2)] private int m_destinationPathRegular;

        public List<int> DraggedPathRegulars
        {
            get { return m_draggedPathRegulars; }
            set { m_draggedPathRegulars = value; }
        }

        public int DestinationPathRegular
        {
            get { return m_destinationPathRegular; }
            set { m_destinationPathRegular = value; }
        }

        /// <summary>
        /// Stores the caller's list by reference, so later changes to that list show through
        /// DraggedPathRegulars.
        /// </summary>
        public BankCopyContainer(List<int> draggedPathRegulars, int destinationPathRegular)
        {
            m_draggedPathRegulars = draggedPathRegulars;
            m_destinationPathRegular = destinationPathRegular;
        }

        /// <summary>
        /// A new instance gets an empty list rather than null, and DestinationPathRegular stays at
        /// 0.
        /// </summary>
        public BankCopyContainer()
        {
            m_draggedPathRegulars = new List<int>();
        }
    }
}
