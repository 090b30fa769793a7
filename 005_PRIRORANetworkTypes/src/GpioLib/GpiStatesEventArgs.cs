/*
 * Event payload that pairs a port identifier with a GpioCollection of set or not-set states,
 * serialised under protobuf field numbers 1 and 2. The single-argument constructor leaves the port
 * identifier at 0, and the parameterless one, meant for deserialisers, also leaves the collection
 * null.
 */
using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.GpioLib
{
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class GpiStatesEventArgs : EventArgs
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        private Int32 m_gpioPortUid;
        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        private GpioCollection m_gpioCollection;

        public GpiStatesEventArgs(GpioCollection states)
        {
            m_gpioCollection = states;
        }

        public GpiStatesEventArgs(Int32 gpioPortUid, GpioCollection gpioCollection)
        {
            m_gpioPortUid = gpioPortUid;
            m_gpioCollection = gpioCollection;
        }

        /// <summary>
        /// Deserialisation constructor
        /// </summary>
        public GpiStatesEventArgs()
        {
        }

        public Int32 GpioPortUid
        {
            get { return m_gpioPortUid; }
        }

        public GpioCollection GpioCollection
        {
            get { return m_gpioCollection; }
        }
    }
}
