/*
 * Settings for a GPI event source: the GpiInputAction to respond to and whether the input is
 * inverted. Creation type is passed as Unknown, the status-ignored and event-tally flags are
 * forwarded, and switch-follows stays false.
 */
using System;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.NetworkTypes.EventManagement.Display;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>
    /// Used to store info for each individual action
    /// </summary>
    [DataContract, ProtoContract]
    public class GpiEventSourceSettingsValueEventArgs : EventSourceSettingsValueEventArgs
    {
        #region Variables

        /// <summary>
        /// These fields are not readonly, unlike the fader, function, MIDI and path-control
        /// settings, but this class only assigns them in its constructor.
        /// </summary>
        [DataMember, ProtoMember(1)] private GpiInputAction m_action;

        [DataMember, ProtoMember(2)] private bool m_inverted;

        #endregion

        #region Properties

        public override string SettingsClassName
        {
            get { return "GpiEventSourceSettings"; }
        }

        public GpiInputAction Action
        {
            get { return m_action; }
        }

        public bool Inverted
        {
            get { return m_inverted; }
        }

        #endregion

        #region Constructors

        public GpiEventSourceSettingsValueEventArgs(int eventRoutingId, int sourceRoutingId, bool isEnabled, bool state,
            GpiInputAction action, bool inverted, bool sourceStatusIsIgnored, bool sourceIsEventTally)
            : base(eventRoutingId, sourceRoutingId, isEnabled, state, ModuleCreationType.Unknown,
                sourceStatusIsIgnored, sourceIsEventTally)
        {
            m_action = action;

            m_inverted = inverted;
        }

        /// <summary>
        /// Constructor required for serialisation
        /// </summary>
        public GpiEventSourceSettingsValueEventArgs()
        {
        }

        #endregion
    }
}
