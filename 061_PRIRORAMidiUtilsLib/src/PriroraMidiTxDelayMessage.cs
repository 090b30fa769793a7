using System;

namespace PRIRORA.MidiUtilsLib
{
    /// <summary>
    /// A pause in a sequence: nothing goes on the wire, and the sender waits this long before it
    /// sends the messages after it (for example between a modifier key press and the key it
    /// modifies).
    /// </summary>
    public class PriroraMidiTxDelayMessage : MidiMessage
    {
        public PriroraMidiTxDelayMessage(int delayMs)
        {
            DelayMs = delayMs;
        }

        public int DelayMs { get; }

        public override byte[] ToBinary()
        {
            return Array.Empty<byte>();
        }

        public override string ToString()
        {
            return $"Delay {DelayMs}ms";
        }
    }
}
