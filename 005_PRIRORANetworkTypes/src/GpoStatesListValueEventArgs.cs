/*
 * Event payload that wraps a list of GpoStatesEventArgs.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.GpioLib;
 
namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class GpoStatesListValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] private List<GpoStatesEventArgs> m_gpoStates;

        /// <summary>
        /// Stores the caller's list by reference, and GpoStates hands back that same list, so edits
        /// on either side are shared; the parameterless constructor supplies an empty list instead.
        /// </summary>
        public GpoStatesListValueEventArgs(List<GpoStatesEventArgs> gpoStates)
        {
            m_gpoStates = gpoStates;
        }

        public GpoStatesListValueEventArgs()
        {
            m_gpoStates = new List<GpoStatesEventArgs>();
        }

        public List<GpoStatesEventArgs> GpoStates
        {
            get { return m_gpoStates; }
        }
    }
}
