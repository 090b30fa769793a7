/*
 * Carries the output states for one GPIO port as event data, serialised under both attribute sets.
 * It derives directly from EventArgs.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.GpioLib
{
    [DataContract]
    [ProtoContract]
    public class GpoStatesEventArgs : EventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private int m_gpioPortUid;

        [DataMember]
        [ProtoMember(2)]
        private GpioCollection m_gpioCollection;

        /// <summary>
        /// Leaves the port id at its default of 0.
        /// </summary>
        public GpoStatesEventArgs(GpioCollection states)
        {
            m_gpioCollection = states;
        }

        public GpoStatesEventArgs(int gpioPortUid, GpioCollection gpioCollection)
        {
            m_gpioPortUid = gpioPortUid;
            m_gpioCollection = gpioCollection;
        }

        /// <summary>
        /// Leaves both fields at their defaults, so the collection is null until the serialiser
        /// sets it.
        /// </summary>
        public GpoStatesEventArgs()
        {
            // empty constructor for protocol buffers.
        }

        public int GpioPortUid => m_gpioPortUid;
        public GpioCollection GpioCollection => m_gpioCollection;
    }
}
