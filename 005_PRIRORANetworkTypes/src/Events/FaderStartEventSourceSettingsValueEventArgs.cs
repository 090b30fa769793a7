/*
 * Settings for a fader-start event source: the fader is found by regularity, regular and index,
 * with a flag to ignore mute. It follows the shape of the fader settings but has no gain threshold
 * or ignore-regular flag, so its protobuf tags 3 and 4 hold different fields than the same tags
 * there. The fields are readonly and set only by the full constructor.
 */
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.EventManagement.Display;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>
    /// Used to store info for each individual action
    /// </summary>
    [DataContract, ProtoContract]
    public class FaderStartEventSourceSettingsValueEventArgs : EventSourceSettingsValueEventArgs
    {
        #region Variables

        [DataMember, ProtoMember(1)] private readonly AssignerRegularity m_regularity;
        [DataMember, ProtoMember(2)] private readonly int m_regular;
        [DataMember, ProtoMember(3)] private readonly int m_faderIndex;
        [DataMember, ProtoMember(4)] private readonly bool m_ignoreMute;

        #endregion

        #region Properties

        public override string SettingsClassName
        {
            get { return "FaderStartEventSourceSettings"; }
        }

        public AssignerRegularity Regularity
        {
            get { return m_regularity; }
        }

        public int Regular
        {
            get { return m_regular; }
        }

        public int FaderIndex
        {
            get { return m_faderIndex; }
        }

        public bool IgnoreMute
        {
            get { return m_ignoreMute; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Only sourceStatusIsIgnored is forwarded. Creation type is Unknown, and the event-tally
        /// and switch-follows flags keep their false defaults.
        /// </summary>
        public FaderStartEventSourceSettingsValueEventArgs(int eventRoutingId, int sourceRoutingId, bool isEnabled,
            bool state, AssignerRegularity regularity, int regular, int faderIndex, bool ignoreMute,
            bool sourceStatusIsIgnored)
            : base(eventRoutingId, sourceRoutingId, isEnabled, state, ModuleCreationType.Unknown,
                sourceStatusIsIgnored)
        {
            m_regularity = regularity;
            m_regular = regular;
            m_faderIndex = faderIndex;
            m_ignoreMute = ignoreMute;
        }

        /// <summary>
        /// Constructor required for serialisation
        /// </summary>
        public FaderStartEventSourceSettingsValueEventArgs()
        {
        }

        #endregion
    }
}
