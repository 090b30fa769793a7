/*
 * Abstract base for the settings of each kind of event source sent over the network. It adds three
 * flags to the module settings held by EventModuleSettingsValueEventArgs. It also registers each
 * concrete source type with both serializers, so a value typed as this base round-trips as its
 * real subtype. Subclasses pass routing ids, enabled state, state and flags up through the
 * protected constructor; the parameterless one is for deserialisation.
 */
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.EventManagement.Display;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>
    /// ProtoInclude tags 100 to 107 identify the subtype on the wire, so an existing tag must keep
    /// its type. A new source type needs both a KnownType and a ProtoInclude with an unused tag.
    /// </summary>
    [ProtoContract, KnownType(typeof(CueEventSourceSettingsValueEventArgs)),
    KnownType(typeof(GpiEventSourceSettingsValueEventArgs)),
    KnownType(typeof(MidiEventSourceSettingsValueEventArgs)),
    KnownType(typeof(UserKeyEventSourceSettingsValueEventArgs)),
    KnownType(typeof(FunctionEventSourceSettingsValueEventArgs)),
    KnownType(typeof(FaderStartEventSourceSettingsValueEventArgs)),
    KnownType(typeof(PathControlEventSourceSettingsValueEventArgs)),
    KnownType(typeof(FaderEventSourceSettingsValueEventArgs)),
    DataContract, ProtoInclude(100, typeof(CueEventSourceSettingsValueEventArgs)),
                ProtoInclude(101, typeof(GpiEventSourceSettingsValueEventArgs)),
                ProtoInclude(102, typeof(MidiEventSourceSettingsValueEventArgs)),
                ProtoInclude(103, typeof(UserKeyEventSourceSettingsValueEventArgs)),
                ProtoInclude(104, typeof(FunctionEventSourceSettingsValueEventArgs)),
                ProtoInclude(105, typeof(FaderStartEventSourceSettingsValueEventArgs)),
                ProtoInclude(106, typeof(PathControlEventSourceSettingsValueEventArgs)),
                ProtoInclude(107, typeof(FaderEventSourceSettingsValueEventArgs))]
    public abstract class EventSourceSettingsValueEventArgs : EventModuleSettingsValueEventArgs
    {
        #region Variables

        /// <summary>
        /// Protobuf tags 1 to 3 here live in this type's own sub-message, so subclasses reuse tags
        /// from 1 for their own fields.
        /// </summary>
        [DataMember, ProtoMember(1)] private bool m_sourceStatusIsIgnored;

        [DataMember, ProtoMember(2)] private bool m_sourceIsEventTally;

        [DataMember, ProtoMember(3)] private bool m_switchFollowsEventTally;

        #endregion

        #region Properties

        public bool SourceStatusIsIgnored
        {
            get { return m_sourceStatusIsIgnored; }
        }

        public bool SourceIsEventTally
        {
            get { return m_sourceIsEventTally; }
        }

        public bool SwitchFollowsEventTally
        {
            get { return m_switchFollowsEventTally; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Defaults set creation type Unknown and all three flags false. Cue, Fader and FaderStart
        /// forward only the status-ignored flag. Gpi, Function and Midi add event tally. UserKey
        /// and PathControl pass false for event tally and forward switch-follows.
        /// </summary>
        protected EventSourceSettingsValueEventArgs(int eventRoutingId, int sourceRoutingId, bool isEnabled, bool state, ModuleCreationType creationType = ModuleCreationType.Unknown, bool sourceStatusIsIgnored = false, bool sourceIsEventTally = false, bool switchFollowsEventTally = false)
            : base(eventRoutingId, sourceRoutingId, isEnabled, state, creationType)
        {
            m_sourceStatusIsIgnored = sourceStatusIsIgnored;

            m_sourceIsEventTally = sourceIsEventTally;

            m_switchFollowsEventTally = switchFollowsEventTally;
        }

        /// <summary>
        /// Constructor required for serialisation
        /// </summary>
        protected EventSourceSettingsValueEventArgs()
        {
        }

        #endregion
    }
}
