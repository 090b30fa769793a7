/*
 * Event payload that carries one GpioCollection, exposed read-only through its property.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.GpioLib;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class GpioCollectionValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] private GpioCollection m_gpioCollection;

        public GpioCollectionValueEventArgs(GpioCollection states)
        {
            m_gpioCollection = states;
        }

        /// <summary>
        /// Leaves the collection null until deserialization assigns it, so readers of a
        /// default-built instance must expect null.
        /// </summary>
        public GpioCollectionValueEventArgs()
        {}
        
        public GpioCollection GpioCollection
        {
            get { return m_gpioCollection; }
        }
    }
}
