using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.MidiUtilsLib
{
    /// <summary>
    /// Messages sent one after another on one port. A sequence may hold other sequences; null
    /// entries are skipped, so a caller can pass null for a step that is not wanted.
    /// </summary>
    public class MidiSequence : MidiMessage
    {
        private readonly List<MidiMessage> m_messages = new List<MidiMessage>();

        public MidiSequence(params MidiMessage[] messages)
        {
            if (messages != null)
            {
                foreach (MidiMessage message in messages)
                {
                    Add(message);
                }
            }
        }

        public void Add(MidiMessage message)
        {
            if (message != null)
            {
                m_messages.Add(message);
            }
        }

        /// <summary>
        /// The messages in send order with nested sequences flattened: channel, system exclusive
        /// and delay messages only.
        /// </summary>
        public IEnumerable<MidiMessage> Messages
        {
            get
            {
                foreach (MidiMessage message in m_messages)
                {
                    if (message is MidiSequence sequence)
                    {
                        foreach (MidiMessage inner in sequence.Messages)
                        {
                            yield return inner;
                        }
                    }
                    else
                    {
                        yield return message;
                    }
                }
            }
        }

        /// <summary>
        /// All the bytes of the sequence in order; delays put nothing on the wire.
        /// </summary>
        public override byte[] ToBinary()
        {
            return Messages.SelectMany(m => m.ToBinary()).ToArray();
        }

        public override string ToString()
        {
            return string.Join(" | ", Messages.Select(m => m.ToString()));
        }
    }
}
