/*
 * Event payload that wraps a list of GpiStatesEventArgs.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.GpioLib;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class GpiStatesListValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] private List<GpiStatesEventArgs> m_gpiStates;

        /// <summary>
        /// Keeps the caller's list by reference, and the getter returns that same list, so changes
        /// made on either side are seen by both; the parameterless constructor supplies an empty
        /// list instead.
        /// </summary>
        public GpiStatesListValueEventArgs(List<GpiStatesEventArgs> gpiStates)
        {
            m_gpiStates = gpiStates;
        }

        public GpiStatesListValueEventArgs()
        {
            m_gpiStates = new List<GpiStatesEventArgs>();
        }

        public List<GpiStatesEventArgs> GpiStates
        {
            get { return m_gpiStates; }
        }
    }
}
