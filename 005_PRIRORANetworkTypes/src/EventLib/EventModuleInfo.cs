/*
 * Extends EventInfo with a second id that names a module within the event. Equality, hashing and
 * ordering are inherited and use only the event id, so two instances that differ only in module id
 * count as equal. Protobuf stores this field in the subtype's own message under ProtoInclude tag
 * 100, so its tag 1 does not clash with the base's.
 */
using System.Linq;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.OutputActionLib;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.EventLib
{
    [DataContract, ProtoContract]
    public class EventModuleInfo : EventInfo
    {
        #region Variables

        [DataMember, ProtoMember(1)] private int m_eventModuleUniqueId;

        #endregion

        #region Properties
        /// <summary>
        /// Unique Id used to get the event module from the Event
        /// </summary>
        public int EventModuleUniqueId
        {
            get { return m_eventModuleUniqueId; }
        }
        #endregion

        #region Constructors

        private EventModuleInfo()
        {
        }

        public EventModuleInfo(int eventUniqueId, int eventModuleUniqueId) : base(eventUniqueId)
        {
            m_eventModuleUniqueId = eventModuleUniqueId;
        }
        #endregion
    }
}
