/*
 * Input action triggered by a MidiMessage, plus a respond-to-all-channels flag, stored as protobuf
 * fields 1 and 2 of this subtype. Valid reports false when the message is null or reports itself
 * invalid, and ToString prints a placeholder rather than failing on a null message. As in the
 * other subclasses, enabled is passed to the base as armed, and the parameterless constructor
 * exists for deserialisation.
 */
using System;
using System.Runtime.Serialization;

using PRIRORA.NetworkTypes.MidiLib;

namespace PRIRORA.NetworkTypes.InputActionLib
{
    [DataContract]
    [ProtoBuf.ProtoContract]
    public sealed class MidiInputActionEventArgs : InputActionEventArgs
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        readonly private MidiMessage m_message;
        public MidiMessage Message
        {
            get { return m_message; }
        }

        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        readonly private Boolean m_respondToAllChannels;
        public Boolean RespondToAllChannels
        {
            get { return m_respondToAllChannels; }
        }

        public MidiInputActionEventArgs() { }

        public MidiInputActionEventArgs(
            MidiMessage message,
            Boolean enabled,
            Boolean oneShot,
            Boolean hasFired,
            Boolean respondToAllChannels) : base(enabled, oneShot, hasFired)
        {
            m_message = message;
            m_respondToAllChannels = respondToAllChannels;
        }

        public MidiInputActionEventArgs(
            MidiMessage message,
            Boolean enabled,
            Boolean oneShot,
            Boolean respondToAllChannels) : base(enabled, oneShot)
        {
            m_message = message;
            m_respondToAllChannels = respondToAllChannels;
        }

        /// <summary>
        /// Example: an instance built by the parameterless constructor has a null message, so it is
        /// not valid.
        /// </summary>
        public override bool Valid
        {
            get
            {
                return (m_message != null && m_message.Valid);
            }
        }

        /// <summary>
        /// Gives text such as MidiInputActionEventArgs: Respond to all channels:True Message:[...],
        /// using the message's own ToString.
        /// </summary>
        public override string ToString()
        {
            return String.Format("MidiInputActionEventArgs: Respond to all channels:{0} Message:[{1}]",
                m_respondToAllChannels,
                (m_message != null) ? m_message.ToString() : "NULL MESSAGE!");
        }
    }
}
