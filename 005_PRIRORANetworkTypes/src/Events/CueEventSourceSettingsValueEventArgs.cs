/*
 * Carries the settings of a cue-driven event source over DataContract and protobuf, adding a cue
 * id and an output action index to the common source settings. It reports a fixed settings class
 * name and passes creation type Unknown to the base.
 */
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.EventManagement.Display;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [DataContract, ProtoContract]
    public class CueEventSourceSettingsValueEventArgs : EventSourceSettingsValueEventArgs
    {
        #region Variables

        [DataMember, ProtoMember(1)] private int m_cueUniqueId;

        [DataMember, ProtoMember(2)] private int m_outputActionIndex;

        #endregion

        #region Properties

        public override string SettingsClassName
        {
            get { return "CueEventSourceSettings"; }
        }

        public int CueUniqueId { get { return m_cueUniqueId; } }

        public int OutputActionIndex { get { return m_outputActionIndex; } }

        #endregion

        #region Constructors

        /// <summary>
        /// Only the status-ignored flag is forwarded, so the base defaults leave the event-tally
        /// and switch-follows flags false.
        /// </summary>
        public CueEventSourceSettingsValueEventArgs(int eventRoutingId, int sourceRoutingId, bool isEnabled, bool state, int cueUniqueId, int outputActionIndex, bool sourceStatusIsIgnored)
            : base(eventRoutingId, sourceRoutingId, isEnabled, state, ModuleCreationType.Unknown, sourceStatusIsIgnored)
        {
            m_cueUniqueId = cueUniqueId;

            m_outputActionIndex = outputActionIndex;
        }

        /// <summary>
        /// Constructor required for serialisation
        /// </summary>
        public CueEventSourceSettingsValueEventArgs()
        {
        }

        #endregion
    }
}
