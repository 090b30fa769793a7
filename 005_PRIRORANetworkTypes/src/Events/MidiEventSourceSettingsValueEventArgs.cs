using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.NetworkTypes.EventManagement.Display;
using PRIRORA.NetworkTypes.MidiLib;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>
    /// Used to store info for each individual action
    /// </summary>
    [DataContract, ProtoContract]
    public class MidiEventSourceSettingsValueEventArgs : EventSourceSettingsValueEventArgs
    {
        #region Variables

        [DataMember, ProtoMember(1)] private readonly MidiMessage m_message;

        [DataMember, ProtoMember(2)] private readonly bool m_respondToAllChannels;

        [DataMember, ProtoMember(3)] private readonly bool m_pulseFire;

        #endregion

        #region Properties

        public override string SettingsClassName
        {
            get { return "MidiEventSourceSettings"; }
        }

        public MidiMessage Message
        {
            get { return m_message; }
        }

        public bool RespondToAllChannels
        {
            get { return m_respondToAllChannels; }
        }

        /// <summary>
        /// For controllers (knobs and position), we can toggle or pulse fire
        /// for toggle, we toggle states 0/127/0, for pulse we toggle 127/0/127/0/127 and always return to 'off'
        /// </summary>
        public bool PulseFire
        {
            get { return m_pulseFire; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// creationType is optional and defaults to Unknown, matching the other sources.
        /// </summary>
        public MidiEventSourceSettingsValueEventArgs(int eventRoutingId, int sourceRoutingId, bool isEnabled,
            bool state, MidiMessage message, bool respondToAllChannels, bool pulseFire, bool sourceStatusIsIgnored,
            bool sourceIsEventTally, ModuleCreationType creationType = ModuleCreationType.Unknown)
            : base(eventRoutingId, sourceRoutingId, isEnabled, state, creationType, sourceStatusIsIgnored,
                sourceIsEventTally)
        {
            m_message = message;

            m_respondToAllChannels = respondToAllChannels;

            m_pulseFire = pulseFire;
        }

        /// <summary>
        /// Constructor required for serialisation
        /// </summary>
        public MidiEventSourceSettingsValueEventArgs()
        {
        }

        #endregion
    }
}
