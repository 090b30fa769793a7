/*
 * Wraps a list of cue values in a serializable event payload, as field 1 for both DataContract and
 * protobuf.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes 
{
    [DataContract]
    [ProtoContract]
    public class CueListValueEventArgs : AutomationDisplayValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private List<CueValueEventArgs> m_cueList;

        public List<CueValueEventArgs> CueList { get { return m_cueList; } }

        public CueListValueEventArgs(List<CueValueEventArgs> cueList)
        {
            // Stores the caller's list itself rather than a copy, so later edits to that list show
            // through CueList.
            m_cueList = cueList;
        }

        public CueListValueEventArgs()
        {
            m_cueList = new List<CueValueEventArgs>();
        }
    }
}
