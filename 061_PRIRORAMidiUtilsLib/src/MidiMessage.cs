using System.Linq;

namespace PRIRORA.MidiUtilsLib
{
    /// <summary>
    /// One message to send on a MIDI port, as the bytes that go on the wire. Sequences, delays and
    /// system exclusive messages are messages too, so a MidiSequence can hold any of them.
    /// </summary>
    public abstract class MidiMessage
    {
        /// <summary>
        /// Channel voice status nibbles.
        /// </summary>
        public const byte NoteOffStatus = 0x80;
        public const byte NoteOnStatus = 0x90;
        public const byte PolyKeyPressureStatus = 0xA0;
        public const byte ControlChangeStatus = 0xB0;
        public const byte ProgramChangeStatus = 0xC0;
        public const byte ChannelPressureStatus = 0xD0;
        public const byte PitchWheelStatus = 0xE0;

        /// <summary>
        /// System messages.
        /// </summary>
        public const byte SysExStart = 0xF0;
        public const byte QuarterFrame = 0xF1;
        public const byte SongPositionPointer = 0xF2;
        public const byte TuneRequest = 0xF6;
        public const byte SysExEnd = 0xF7;

        /// <summary>
        /// The bytes of the message; empty for a message that puts nothing on the wire.
        /// </summary>
        public abstract byte[] ToBinary();

        public override string ToString()
        {
            return string.Join(" ", ToBinary().Select(b => b.ToString("X2")));
        }
    }

    /// <summary>
    /// A three-byte channel voice message. The channel keeps its low four bits and each data byte
    /// its low seven, as the MIDI wire format allows no more.
    /// </summary>
    public abstract class ChannelMessage : MidiMessage
    {
        protected ChannelMessage(byte status, int channel, int data1, int data2)
        {
            Channel = channel & 0x0F;
            Data1 = data1 & 0x7F;
            Data2 = data2 & 0x7F;
            m_status = status;
        }

        private readonly byte m_status;

        public int Channel { get; }
        public int Data1 { get; }
        public int Data2 { get; }

        public override byte[] ToBinary()
        {
            return new[] { (byte)(m_status | Channel), (byte)Data1, (byte)Data2 };
        }
    }

    public class NoteOnMessage : ChannelMessage
    {
        public NoteOnMessage(int channel, int note, int velocity)
            : base(NoteOnStatus, channel, note, velocity)
        {
        }

        public int Note => Data1;
        public int Velocity => Data2;
    }

    public class ControlChangeMessage : ChannelMessage
    {
        public ControlChangeMessage(int channel, int controller, int value)
            : base(ControlChangeStatus, channel, controller, value)
        {
        }

        public int Controller => Data1;
        public int Value => Data2;
    }

    /// <summary>
    /// Pitch wheel: the least significant seven bits go first on the wire, then the most
    /// significant seven.
    /// </summary>
    public class PitchWheelMessage : ChannelMessage
    {
        public PitchWheelMessage(int channel, int lsb, int msb)
            : base(PitchWheelStatus, channel, lsb, msb)
        {
        }

        public int Lsb => Data1;
        public int Msb => Data2;
    }
}
