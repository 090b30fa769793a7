/*
 * Event payload pairing a GPIO port uid with a GpoCollection; both are fixed at construction and
 * exposed read-only.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.GpioLib;
 
namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class GpoSetStatesValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] private int m_gpioPortUid;
        [DataMember, ProtoMember(2)] private GpoCollection m_gpoCollection;

        public GpoSetStatesValueEventArgs(int gpioPortUid, GpoCollection gpoCollection)
        {
            m_gpioPortUid = gpioPortUid;
            m_gpoCollection = gpoCollection;
        }

        /// <summary>
        /// Leaves the uid at 0 and the collection null until deserialization assigns them.
        /// </summary>
        public GpoSetStatesValueEventArgs()
        {
            
        }
        
        public int GpioPortUid
        {
            get { return m_gpioPortUid; }
        }

        public GpoCollection GpoCollection
        {
            get { return m_gpoCollection; }
        }

        public override string ToString()
        {
            // A uid of 4 gives the base text followed by Port Uid:4, then GPO Collection: and the
            // collection's own string form.
            return base.ToString() +" Port Uid:" + m_gpioPortUid + " GPO Collection:" + m_gpoCollection;
        }
    }
}
