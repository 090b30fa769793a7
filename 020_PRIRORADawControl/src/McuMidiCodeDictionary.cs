using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// Maps console messages to the MIDI note numbers they are sent as; each subclass supplies one
    /// fixed table.
    /// </summary>
    public abstract class McuMidiCodeDictionary
    {
        /// <summary>
        /// Marks a message with no code; int.MaxValue is outside the MIDI note range 0-127.
        /// </summary>
        public const int                    InvalidMcuCode                  = int.MaxValue;

        /// <summary>
        /// DAW MIDI control protocol, where we send NoteOn messages in response to user (or other surface switch) changes...
        /// </summary>
        private readonly Dictionary<DawControlMessage, DawMessageCodeInfo>  m_messageToMidiNoteOn;

        protected McuMidiCodeDictionary(Dictionary<DawControlMessage, DawMessageCodeInfo> messageToMidiNoteOn)
        {
            PriroraAssert.Assert(messageToMidiNoteOn != null);
            m_messageToMidiNoteOn       = messageToMidiNoteOn;
        }

        /// <summary>
        /// Returns null when the message has no entry; an entry holding InvalidMcuCode is returned
        /// as it is.
        /// </summary>
        public DawMessageCodeInfo McuMidiNoteOnCode(DawControlMessage message)
        {
            if (m_messageToMidiNoteOn.TryGetValue(message, out DawMessageCodeInfo value))
                return value;

            return null;
        }
    }
}
