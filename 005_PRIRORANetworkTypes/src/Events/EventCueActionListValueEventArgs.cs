/*
 * Carries a list of cue-action records as one value for both DataContract and protobuf-net
 * serialization. The list passed in is stored and returned by reference, so the caller and this
 * object share it.
 */
namespace PRIRORA.NetworkTypes.Events
{
    using ProtoBuf;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    [ProtoContract]
    public class EventCueActionListValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private List<EventCueActionValueEventArgs> m_cueActionList;

        public List<EventCueActionValueEventArgs> CueActionList => m_cueActionList;

        public EventCueActionListValueEventArgs(List<EventCueActionValueEventArgs> cueActionList)
        {
            m_cueActionList = cueActionList;
        }

        /// <summary>
        /// Starts with an empty list, so CueActionList is not null when this object is built
        /// directly.
        /// </summary>
        public EventCueActionListValueEventArgs()
        {
            m_cueActionList = new List<EventCueActionValueEventArgs>();
        }
    }
}
