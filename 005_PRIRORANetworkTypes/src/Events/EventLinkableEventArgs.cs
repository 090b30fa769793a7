/*
 * Carries a link from an event module to a cue. It holds the unique ids plus an event name, a
 * module index, a scene name and a cue number, and renders most of these in ToString.
 */
namespace PRIRORA.NetworkTypes.Events
{
    using ProtoBuf;
    using System.Runtime.Serialization;
    using System.Text;

    [DataContract]
    [ProtoContract]
    public class EventLinkableEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private int m_eventUniqueId;

        [DataMember]
        [ProtoMember(2)]
        private int m_eventModuleUniqueId;

        [DataMember]
        [ProtoMember(3)]
        private int m_cueUniqueId;

        [DataMember]
        [ProtoMember(4)]
        private string m_eventName;

        [DataMember]
        [ProtoMember(5)]
        private int m_eventModuleIndex;

        [DataMember]
        [ProtoMember(6)]
        private string m_sceneName;

        [DataMember]
        [ProtoMember(7)]
        private string m_cueNumber;

        public int EventUniqueId => m_eventUniqueId;
        public int EventModuleUniqueId => m_eventModuleUniqueId;
        public int CueUniqueId => m_cueUniqueId;
        public string EventName => m_eventName;
        public int EventModuleIndex => m_eventModuleIndex;
        public string SceneName => m_sceneName;
        public string CueNumber => m_cueNumber;

        /// <summary>
        /// Parameter names differ from the stored names: cueName is stored as SceneName, and
        /// eventId, eventModuleId and cueId become the three unique ids.
        /// </summary>
        public EventLinkableEventArgs(int eventId, int eventModuleId, int cueId, string eventName, int eventModuleIndex, string cueName, string cueNumber)
        {
            m_eventUniqueId = eventId;
            m_eventModuleUniqueId = eventModuleId;
            m_cueUniqueId = cueId;
            m_eventName = eventName;
            m_eventModuleIndex = eventModuleIndex;
            m_sceneName = cueName;
            m_cueNumber = cueNumber;
        }

        public EventLinkableEventArgs()
        {
        }

        /// <summary>
        /// Appends to the base text in a fixed order: event id, event name, cue id, cue number,
        /// scene name. EventModuleUniqueId and EventModuleIndex are not printed, and a null string
        /// appends nothing. For example, event 7 named Intro with cue 3, number 1.2 and scene
        /// Opening adds " Event Id 7 Name Intro Cue Id 3 Scene Number 1.2 Name Opening".
        /// </summary>
        public override string ToString()
        {
            StringBuilder strOut = new StringBuilder(base.ToString());
            strOut.Append(" Event Id ");
            strOut.Append(EventUniqueId);
            strOut.Append(" Name ");
            strOut.Append(this.EventName);
            strOut.Append(" Cue Id ");
            strOut.Append(CueUniqueId);
            strOut.Append(" Scene Number ");
            strOut.Append(CueNumber);
            strOut.Append(" Name ");
            strOut.Append(SceneName);

            return strOut.ToString();
        }
    }
}
