/*
 * Settings for an event source driven by a fader. The fader is found by regularity, regular and
 * index, with flags to ignore the regular and to ignore mute, plus a gain threshold and whether
 * triggering happens above it. All fields are readonly and set once by the full constructor, while
 * the parameterless one leaves them at their defaults for deserialisation. Creation type is passed
 * as Unknown and only the status-ignored flag is forwarded, so both event-tally flags stay false.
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
    public class FaderEventSourceSettingsValueEventArgs : EventSourceSettingsValueEventArgs
    {
        #region Variables

        [DataMember, ProtoMember(1)] private readonly AssignerRegularity m_regularity;
        [DataMember, ProtoMember(2)] private readonly int m_regular;
        [DataMember, ProtoMember(3)] private readonly bool m_ignoreRegular;
        [DataMember, ProtoMember(4)] private readonly int m_faderIndex;
        [DataMember, ProtoMember(5)] private readonly bool m_ignoreMute;
        [DataMember, ProtoMember(6)] private readonly double m_triggerGainValue;
        /// <summary>
        /// Only protobuf carries this flag, because it has no DataMember attribute. After a
        /// DataContract round trip it reads false.
        /// </summary>
        [ProtoMember(7)] private readonly bool m_triggerGainAbove;

        #endregion

        #region Properties

        public override string SettingsClassName
        {
            get { return "FaderEventSourceSettings"; }
        }

        public AssignerRegularity Regularity
        {
            get { return m_regularity; }
        }

        public int Regular
        {
            get { return m_regular; }
        }

        public bool IgnoreRegular
        {
            get { return m_ignoreRegular; }
        }

        public int FaderIndex
        {
            get { return m_faderIndex; }
        }

        public bool IgnoreMute
        {
            get { return m_ignoreMute; }
        }

        public double TriggerGainValue
        {
            get { return m_triggerGainValue; }
        }

        public bool TriggerGainAbove
        {
            get { return m_triggerGainAbove; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The moduleRoutingId parameter fills the same base slot that the other source settings
        /// pass as sourceRoutingId.
        /// </summary>
        public FaderEventSourceSettingsValueEventArgs(int eventRoutingId, int moduleRoutingId, bool isEnabled, bool state,
            AssignerRegularity regularity, int regular, bool ignoreRegular, int faderIndex, bool ignoreMute,
            double triggerGainValue, bool triggerGainAbove, bool sourceStatusIsIgnored)
            : base(eventRoutingId, moduleRoutingId, isEnabled, state, ModuleCreationType.Unknown, sourceStatusIsIgnored)
        {
            m_regularity = regularity;
            m_regular = regular;
            m_ignoreRegular = ignoreRegular;
            m_faderIndex = faderIndex;
            m_ignoreMute = ignoreMute;
            m_triggerGainValue = triggerGainValue;
            m_triggerGainAbove = triggerGainAbove;
        }

        /// <summary>
        /// Constructor required for serialisation
        /// </summary>
        public FaderEventSourceSettingsValueEventArgs()
        {
        }

        #endregion
    }
}
