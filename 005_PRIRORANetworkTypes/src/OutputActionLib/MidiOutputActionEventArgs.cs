/*
 * Output action whose payload is a MIDI message, plus a flag for sending that message on all
 * channels. It overrides Valid and ToString so that a missing or invalid message is reported
 * rather than treated as usable.
 */
#region Using Directives

using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.MidiLib;

#endregion

namespace PRIRORA.NetworkTypes.OutputActionLib
{
    [DataContract, ProtoBuf.ProtoContract()]
    public class MidiOutputActionEventArgs : OutputActionEventArgs
    {
        [DataMember, ProtoBuf.ProtoMember(1)] private readonly MidiMessage m_message;
        [DataMember, ProtoBuf.ProtoMember(2)] private readonly bool m_sendToAllChannels;

        private MidiOutputActionEventArgs()
        {
        }

        public MidiOutputActionEventArgs(MidiMessage message, bool enabled, bool oneShot, bool hasFired,
            bool sendToAllChannels)
            : base(enabled, oneShot, hasFired)
        {
            m_message = message;
            m_sendToAllChannels = sendToAllChannels;
        }

        /// <summary>
        /// Without hasFired, the base constructor leaves HasFired false.
        /// </summary>
        public MidiOutputActionEventArgs(MidiMessage message, bool enabled, bool oneShot, bool sendToAllChannels)
            : base(enabled, oneShot)
        {
            m_message = message;
            m_sendToAllChannels = sendToAllChannels;
        }

        public MidiMessage Message
        {
            get { return m_message; }
        }

        public bool SendToAllChannels
        {
            get { return m_sendToAllChannels; }
        }

        /// <summary>
        /// False when the message is null; otherwise whatever the message reports as its own
        /// validity.
        /// </summary>
        public override bool Valid
        {
            get { return m_message != null && m_message.Valid; }
        }

        public override string ToString()
        {
            // A null message prints as NULL MESSAGE!, so building the text never calls ToString on
            // null.
            return $"MidiOutputActionEventArgs: Send to all channels:{m_sendToAllChannels.ToString()} Message:[{(m_message?.ToString() ?? "NULL MESSAGE!")}]";
        }
    }
}
