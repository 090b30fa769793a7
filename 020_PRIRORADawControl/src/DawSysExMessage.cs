using System.Collections.Generic;
using PRIRORA.MidiUtilsLib;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// A system exclusive message for a DAW control protocol: a message id and its payload. The
    /// protocol's subclass frames them (header, model id, terminator) in ToBinary.
    /// </summary>
    public abstract class DawSysExMessage : MidiMessage
    {
        protected DawSysExMessage(byte[] sysExPayload, byte sysExMessageId)
        {
            Payload = sysExPayload ?? System.Array.Empty<byte>();
            SysExMessageId = sysExMessageId;
        }

        public IReadOnlyList<byte> Payload { get; }

        public byte SysExMessageId { get; }
    }
}
