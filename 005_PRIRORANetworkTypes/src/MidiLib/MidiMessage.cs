using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.OutputActionLib;

namespace PRIRORA.NetworkTypes.MidiLib
{
    /// <summary>
    /// Represents a standard MIDI message.
    /// All value ranges are specified by the MIDI standard here:
    /// http://www.indiana.edu/~emusic/etext/MIDI/chapter3_MIDI7.shtml
    /// </summary>
    [DataContract, ProtoContract]
    public class MidiMessage : IInputActionData, IComparable, IOutputActionData
    {
        #region Properties

        /// <summary>Note value range limits</summary>
        public const byte MinMidiNote = 0;

        /// <summary>Note value range limits</summary>
        public const byte MaxMidiNote = 127;

        /// <summary>Note velocity value range limits</summary>
        public const byte MinVelocity = 0;

        /// <summary>Note velocity value range limits</summary>
        public const byte MinOnVelocity = 1;

        /// <summary>Note velocity value range limits</summary>
        public const byte MaxVelocity = 127;

        /// <summary>Program number value range limits</summary>
        public const byte MinProgram = 0;

        /// <summary>Program number value range limits</summary>
        public const byte MaxProgram = 127;

        /// <summary>Pressure value range limits</summary>
        public const byte MaxPressure = 127;

        /// <summary>System Common Message control numbers value range limits</summary>
        public const byte MaxControllerNumber = 127;

        /// <summary>System Common Message control value range limits</summary>
        public const byte MaxControllerValue = 127;

        /// <summary>Channel number value range limits</summary>
        public const byte MinChannel = 0;

        /// <summary>Channel number value range limits</summary>
        public const byte MaxChannel = 15;

        /// <summary>Unsupported message "length"</summary>
        public const byte LengthOfUnsupportedMessage = 0;

        /// <summary>Note Off message length in bytes</summary>
        public const byte NoteOffMessageLength = 3;

        /// <summary>Note On message length in bytes</summary>
        public const byte NoteOnMessageLength = 3;

        /// <summary>Polyphonic Key Pressure message length in bytes</summary>
        public const byte PolyKeyPressureMessageLength = 3;

        /// <summary>Control Change message length in bytes</summary>
        public const byte ControlChangeMessageLength = 3;

        /// <summary>Program Change message length in bytes</summary>
        public const byte ProgramChangeMessageLength = 2;

        /// <summary>Channel Pressure message length in bytes</summary>
        public const byte ChannelPressureMessageLength = 2;

        /// <summary>Pitch Bend message length in bytes</summary>
        public const byte PitchBendMessageLength = 3;

        /// <summary>System message minimum length in bytes</summary>
        public const byte MinimumSystemMessageLength = 2;

        /// <summary>System Reset message length in bytes</summary>
        public const byte SystemResetMessageLength = 1;

        /// <summary>Index of the status byte within the message</summary>
        private const int StatusByteIndex = 0;

        /// <summary>Index of the note number data byte within messages</summary>
        private const int NoteNumberDataByteIndex = 1;

        /// <summary>Index of the program data byte within the message</summary>
        private const int ProgramDataByteIndex = 1;

        /// <summary>Index of the control number data byte within the message</summary>
        private const int ControllerNumberDataByteIndex = 1;

        /// <summary>Index of the note velocity data byte within messages</summary>
        private const int VelocityDataByteIndex = 2;

        /// <summary>Index of the pressure data byte within the message</summary>
        private const int PolyKeyPressureDataByteIndex = 2;

        /// <summary>Index of the controller value data byte within the message</summary>
        private const int ControllerValueDataByteIndex = 2;

        /// <summary>Index of the pressure data byte within the message</summary>
        private const int ChannelPressureDataByteIndex = 1;

        /// <summary>Bit mask for retrieving the command part of the status byte</summary>
        private const byte StatusByteCommandNibbleMask = 0xf0;

        /// <summary>Bit mask for retrieving the channel part of the status byte</summary>
        private const byte StatusByteChannelNibbleMask = 0x0f;

        /// <summary>Bit mask for retrieving data bytes that are within range (0 - 127)</summary>
        private const byte DataByteMask = 0x7f;

        /// <summary>Channel Mode Messages</summary>
        public enum ChannelMode : byte
        {
            /// <summary>All Sound Off</summary>
            AllSoundOff = 120,
            /// <summary>All Notes Off</summary>
            AllNotesOff = 123
        }

        /// <summary>First byte of all MIDI messages that indicates the command</summary>
        public enum Command : byte
        {
            /// <summary>Channel Voice Note Off</summary>
            NoteOff = 0x80,

            /// <summary>Channel Voice Note On</summary>
            NoteOn = 0x90,

            /// <summary>Channel Voice Polyphonic Key Pressure (Aftertouch)</summary>
            PolyKeyPressure = 0xa0,

            /// <summary>Control Change</summary>
            ControlChange = 0xb0,

            /// <summary>Channel Voice Program Change</summary>
            ProgramChange = 0xc0,

            /// <summary>Channel Voice Channel Pressure (Aftertouch)</summary>
            ChannelPressure = 0xd0,

            /// <summary>Channel Voice Pitch Bend</summary>
            PitchBend = 0xe0,

            /// <summary>System exclusive start (64 + system ID bytes)</summary>
            System = 0xf0,

            /// <summary>Reset the system</summary>
            SystemReset = 0xff
        };

        /// <summary>Array of all possible command byte values, including partial ones (missing the channel component)</summary>
        // ReSharper disable once PotentialNullReferenceException
        private static readonly byte[] s_commandBytes = Enum.GetValues(typeof(Command)).Cast<byte>().ToArray();

        /// <summary>Dictionary of how long every type of message is</summary>
        private static readonly Dictionary<Command, byte> s_messageLengths = new Dictionary<Command, byte>
        {
            {Command.NoteOff, NoteOffMessageLength},
            {Command.NoteOn, NoteOnMessageLength},
            {Command.PolyKeyPressure, PolyKeyPressureMessageLength},
            {Command.ControlChange, ControlChangeMessageLength},
            {Command.ProgramChange, ProgramChangeMessageLength},
            {Command.ChannelPressure, ChannelPressureMessageLength},
            {Command.PitchBend, PitchBendMessageLength},
            {Command.System, MinimumSystemMessageLength},
            {Command.SystemReset, SystemResetMessageLength},
        };

        /// <summary>List of all commands that contain a note number</summary>
        private static readonly Command[] s_noteBasedCommands =
        {
            Command.NoteOff,
            Command.NoteOn,
            Command.PolyKeyPressure
        };

        /// <summary>
        /// Private constructor used by the database
        /// </summary>
        private MidiMessage()
        {
            // The parameterless constructor leaves an empty array rather than null, so the
            // serializer fills the field afterwards and Message can clone it without a null check.
            m_message = Array.Empty<byte>();
        }

        /// <summary>
        /// Private constructor used by the static builder method.
        /// Use the overloaded constructors for validation.
        /// </summary>
        /// <param name="data">raw MIDI data to pack into the midi message object</param>
        private MidiMessage(byte[] data)
        {
            // The array is stored as given, with no copy and no validation. Callers are the
            // builder methods, which create a fresh array and check ranges first.
            m_message = data;
        }

        /// <summary>
        /// Gets the UInt32 values defined by this control for database persistence.
        /// </summary>
        public IEnumerable<int> Numbers
        {
            get
            {
                // Every message reports the single number 1, whatever its content.
                yield return 1;
            }
        }

        /// <summary>
        /// Gets the raw MIDI message bytes.
        /// </summary>
        public byte[] Message => (byte[])m_message.Clone();

        /// <summary>
        /// Gets the commands that contain a note number.
        /// </summary>
        public static IEnumerable<Command> NoteBasedCommands => s_noteBasedCommands;
#endregion

        #region Private "validator" methods for the default midi message
        /// <summary>
        /// Attempts to check for a valid channel.
        /// </summary>
        /// <param name="channel">The channel to check.</param>
        /// <returns>bool true if it was valid.</returns>
        public static bool IsValidChannel(int channel)
        {
            // The channel is zero-based here, 0 to 15, not the 1 to 16 shown to users.
            return channel >= MinChannel && channel <= MaxChannel;
        }

        /// <summary>
        /// Attempts to check for a valid note.
        /// </summary>
        /// <param name="note">the note to check.</param>
        /// <returns>bool true if it was valid.</returns>
        public static bool IsValidNote(int note)
        {
            return note >= MinMidiNote && note <= MaxMidiNote;
        }

        /// <summary>
        /// Attempts to check for a velocity note.
        /// </summary>
        /// <param name="velocity">the velocity of the note to check.</param>
        /// <returns>bool true if it was valid.</returns>
        public static bool IsValidVelocity(int velocity)
        {
            return velocity >= MinVelocity && velocity <= MaxVelocity;
        }

        /// <summary>
        /// Checks for a valid program.
        /// </summary>
        /// <param name="program">the program to check</param>
        /// <returns>bool true if it was valid</returns>
        public static bool IsValidProgram(int program)
        {
            return program >= MinProgram && program <= MaxProgram;
        }

        /// <summary>
        /// Return whether or not the given byte is a valid status byte for an incoming midi message.
        /// </summary>
        /// <param name="possibleStatusByte">byte to check whether or not it is a valid status byte.</param>
        /// <returns>bool true if the byte is a valid status byte, false otherwise.</returns>
        public static bool IsValidStatusByte(byte possibleStatusByte)
        {
            // Mask status byte upper nibble to get the command portion
            int commandPortion = possibleStatusByte & StatusByteCommandNibbleMask;

            // Check for commands and partial commands and early-out if we find a match
            return s_commandBytes.Any(supportedCommand => possibleStatusByte == supportedCommand || commandPortion == supportedCommand);
        }

        /// <summary>
        /// Returns how many bytes are needed for each midi commmand.
        /// </summary>
        /// <param name="statusByte">the byte to check</param>
        /// <param name="length">the return length of the bytes</param>
        /// <returns>bool true if it was successful</returns>
        public static bool GetMessageLengthForCommand(byte statusByte, out byte length)
        {
            // A System Reset status byte maps to its own command. Any other status byte maps to
            // its upper nibble, so 0x93 is looked up as NoteOn.
            var command = GetCommandFromStatusByte(statusByte);
            if (s_messageLengths.ContainsKey(command))
            {
                length = s_messageLengths[command];
                return true;
            }

            // An unknown command gives length 0 together with a false result, so callers must
            // check the return value before using the length.
            length = LengthOfUnsupportedMessage;
            return false;
        }

        /// <summary>
        /// Build a MIDI message
        /// </summary>
        /// <param name="command">MIDI command</param>
        /// <param name="channel">midi channel number</param>
        /// <returns>MIDI status byte (command + channel)</returns>
        private static byte BuildStatusByte(Command command, int channel)
        {
            // Only the low four bits of the channel are kept. For example, NoteOn on channel 17
            // gives 0x90 | 0x01 = 0x91, which is channel 1.
            return (byte)((byte)command | (channel & StatusByteChannelNibbleMask) );
        }

        /// <summary>
        /// Build a new MIDI message from raw bytes.
        /// </summary>
        /// <param name="data">raw midi bytes.</param>
        /// <returns>a new MIDI message containing the specified bytes.</returns>
        public static MidiMessage BuildFromRawBytes(byte[] data)
        {
            // This check runs before any indexing because a null array would otherwise throw. An
            // empty, non-null array still throws on data[0].
            if (data == null)
            {
                return null;
            }

            // System Reset is the one single-byte message, so it must be accepted before the
            // minimum length check below.
            if (data[StatusByteIndex] == (byte)Command.SystemReset)
            {
                return BuildSystemReset();
            }

            if (data.Length < 2)
            {
                return null;
            }

            // Decode the status byte
            byte rawStatusByte = data[StatusByteIndex];
            Command command = GetCommandFromStatusByte(rawStatusByte);
            // This rejects status bytes whose upper nibble is not a known command, such as 0x70.
            if (!s_messageLengths.ContainsKey(command))
            {
                // we don't support commands like SYSEX yet - they can have different lengths
                return null;
            }

            // System messages only need a minimum length. Every other command must match its fixed
            // length exactly, or indexing in the switch could run past the end.
            if (command == Command.System)
            {
                if (data.Length < 2)
                {
                    return null;
                }
            }
            else if (data.Length != s_messageLengths[command])
            {
                return null;
            }

            // The channel is taken from the low nibble of the status byte and passed back through
            // a builder, which rebuilds the status byte itself.
            int channel = (rawStatusByte & StatusByteChannelNibbleMask);
            // Construct the message. We can also pull out the command and channel as start time while we're 
            // here since the below calls all have to do it to validate anyway. The following build*() methods 
            // will recheck validity, and they'll only be called on very infrequent updates, so no need to 
            // worry about the extra validity checks.
            // Note: This could use a small amount of optimization as we could replace the following calls 
            //       with shared constructors if performance is critical.
            switch (command)
            {
                case Command.NoteOff:
                    // Each builder re-validates its data bytes, so a data byte above 127 makes
                    // this method return null instead of masking the value.
                    return BuildNoteOff(channel, data[NoteNumberDataByteIndex], data[VelocityDataByteIndex]);
                    
                case Command.NoteOn:
                    return BuildNoteOn(channel, data[NoteNumberDataByteIndex], data[VelocityDataByteIndex]);
                    
                case Command.PolyKeyPressure:
                    return BuildPolyKeyPressure(channel, data[NoteNumberDataByteIndex], data[VelocityDataByteIndex]);
                    
                case Command.ControlChange:
                    // The note and velocity indexes are reused because they are the same positions
                    // as the controller number and value (bytes 1 and 2).
                    return BuildControlChange(channel, data[NoteNumberDataByteIndex], data[VelocityDataByteIndex]);
                    
                case Command.ProgramChange:
                    return BuildProgramChange(channel, data[NoteNumberDataByteIndex]);
                case Command.ChannelPressure:
                    return BuildChannelPressure(channel, data[NoteNumberDataByteIndex]);
                case Command.PitchBend:
                    // Pitch bend data bytes are masked to 7 bits rather than rejected, so this
                    // case never returns null for out-of-range data.
                    return BuildPitchBend(channel, data[NoteNumberDataByteIndex], data[VelocityDataByteIndex]);

                case Command.System:
                    // Byte 1 is passed separately as the manufacturer ID, and the remaining bytes
                    // from index 2 onward become the payload. A 2-byte system message gives an
                    // empty payload.
                    byte[] systemData = new byte[data.Length - 2];
                    Array.Copy(data, 2, systemData, 0, data.Length - 2);
                    return BuildSystem(data[NoteNumberDataByteIndex], systemData);

                default:
                    // This is reached only for a command that is in the length table but has no
                    // case here.
                    throw new ArgumentOutOfRangeException("data");
            }
        }

        /// <summary>
        /// Internal method for figuring out whether or not this message is valid.
        /// </summary>
        /// <param name="data">the midi message to check</param>
        /// <returns>bool true if it is a valid midi message.</returns>
        private static bool IsMessageValid(byte[] data)
        {
            if (data == null)
            {
                return false;
            }

            // SystemReset is a special case because its command code is also
            // the status byte, which is also the message itself.
            if (data[StatusByteIndex] == (byte)Command.SystemReset)
            {
                // A lone 0xFF counts as valid whatever the array length. Any trailing bytes after
                // it are not checked.
                return true;
            }

            if (data.Length < 2)
            {
                return false;
            }

            // This stays false for commands that are not in the length table, so unknown status
            // bytes are invalid.
            bool hasRequiredLength = false;
            // Get the command from the status byte
            Command command = GetCommandFromStatusByte(data[StatusByteIndex]);
            // Get the number of bytes we are expecting
            byte expectedLength;
            if (s_messageLengths.TryGetValue(command, out expectedLength))
            {
                if (command == Command.System)
                {
                    // System messages can be variable length
                    hasRequiredLength = (data.Length >= expectedLength);
                }
                else
                {
                    // Ensure they match
                    hasRequiredLength = (data.Length == expectedLength);
                }
            }

            return hasRequiredLength;
        }

        /// <summary>
        /// Check to see if the message is valid.
        /// </summary>
        public bool Valid => IsMessageValid(m_message);
        #endregion

        #region Public builder methods for different types of MIDI messages
        /// <summary>
        /// Build a MIDI NOTE OFF message.
        /// </summary>
        /// <param name="channel">MIDI channel number.</param>
        /// <param name="note">MIDI note number.</param>
        /// <param name="velocity">MIDI velocity value.</param>
        /// <returns>MIDI note off message object.</returns>
        public static MidiMessage BuildNoteOff(int channel, byte note, byte velocity)
        {
            if (!IsValidChannel(channel) || !IsValidNote(note) || !IsValidVelocity(velocity))
            {
                return null;
            }

            return new MidiMessage(new[]
            {
                BuildStatusByte(Command.NoteOff, channel),
                note,
                velocity
            });
        }

        /// <summary>
        /// Build a MIDI NOTE ON message.
        /// </summary>
        /// <param name="channel">MIDI channel number.</param>
        /// <param name="note">MIDI note number.</param>
        /// <param name="velocity">MIDI velocity value.</param>
        /// <returns>MIDI note on message object.</returns>
        public static MidiMessage BuildNoteOn(int channel, byte note, byte velocity)
        {
            if (!IsValidChannel(channel) || !IsValidNote(note) || !IsValidVelocity(velocity))
            {
                return null;
            }

            return new MidiMessage(new[]
            {
                BuildStatusByte(Command.NoteOn, channel),
                note,
                velocity
            });
        }

        /// <summary>
        /// Build a MIDI POLY KEY PRESSURE message.
        /// </summary>
        /// <param name="channel">MIDI channel number.</param>
        /// <param name="note">MIDI note number.</param>
        /// <param name="pressure">MIDI pressure value.</param>
        /// <returns>MIDI poly key pressure message object, or NULL on error.</returns>
        public static MidiMessage BuildPolyKeyPressure(int channel, byte note, byte pressure)
        {
            // Pressure is a byte, so only the upper bound of 127 needs checking.
            if (!IsValidChannel(channel) || !IsValidNote(note) || pressure > MaxPressure)
            {
                return null;
            }

            return new MidiMessage(new[]
            {
                BuildStatusByte(Command.PolyKeyPressure, channel),
                note,
                pressure
            });
        }

        /// <summary>
        /// Build a MIDI CONTROL CHANGE message.
        /// </summary>
        /// <param name="channel">MIDI channel number</param>
        /// <param name="control">MIDI control message </param>
        /// <param name="value">MIDI value</param>
        /// <returns>MIDI control message object, or NULL on error.</returns>
        public static MidiMessage BuildControlChange(int channel, byte control, byte value)
        {
            if (!IsValidChannel(channel) || control > MaxControllerNumber || value > MaxControllerValue)
            {
                return null;
            }

            return new MidiMessage(new[]
            {
                BuildStatusByte(Command.ControlChange, channel),
                control,
                value
            });
        }

        public bool IsControlChangeAllSoundOff()
        {
            // The command is checked before validity, so an empty message array would throw here
            // rather than return false.
            if (GetCommand() != Command.ControlChange)
            {
                return false;
            }
            if (!IsMessageValid(m_message))
            {
                return false;
            }

            // Byte 1 holds the controller number, and it is compared against the channel mode
            // number 120.
            return (byte)ChannelMode.AllSoundOff == m_message[ControllerNumberDataByteIndex];
        }

        /// <summary>
        /// Returns true only for a valid Control Change message whose controller number is the All
        /// Notes Off mode number 123.
        /// </summary>
        public bool IsControlChangeAllNotesOff()
        {
            if (GetCommand() != Command.ControlChange)
            {
                return false;
            }
            if (!IsMessageValid(m_message))
            {
                return false;
            }
            // Byte 1 holds the controller number, and it is compared against the channel mode
            // number 123.
            return (byte)ChannelMode.AllNotesOff == m_message[ControllerNumberDataByteIndex];
        }

        /// <summary>
        /// Build a MIDI PROGRAM CHANGE message.
        /// </summary>
        /// <param name="channel">MIDI channel number</param>
        /// <param name="program">MIDI program number</param>
        /// <returns>MIDI program change message object, or NULL on error.</returns>
        public static MidiMessage BuildProgramChange(int channel, byte program)
        {
            if (!IsValidChannel(channel) || !IsValidProgram(program))
            {
                return null;
            }

            return new MidiMessage(new[]
            {
                BuildStatusByte(Command.ProgramChange, channel),
                program
            });
        }

        /// <summary>
        /// Build a MIDI CHANNEL PRESSURE message.
        /// </summary>
        /// <param name="channel">MIDI channel number</param>
        /// <param name="pressure">MIDI pressure value</param>
        /// <returns>MIDI channel pressure message object, or NULL on error.</returns>
        public static MidiMessage BuildChannelPressure(int channel, byte pressure)
        {
            if (!IsValidChannel(channel) || pressure > MaxPressure)
            {
                return null;
            }

            return new MidiMessage(new[]
            {
                BuildStatusByte(Command.ChannelPressure, channel),
                pressure
            });
        }

        /// <summary>
        /// Build a MIDI PITCH WHEEL message.
        /// NOTE: range has no validity checking - there may not be invalid values for the 
        ///       pitch wheel value so accept any value here, and mask off the unused bits
        /// </summary>
        /// <param name="channel">MIDI channel number</param>
        /// <param name="range">Pitch bend value</param>
        /// <returns>MIDI pitch wheel message, or NULL on error.</returns>
        public static MidiMessage BuildPitchBend(int channel, short range)
        {
            // The 14-bit value is split into 7-bit halves, least significant first. For example,
            // 8192 gives bytes 0x00 and 0x40. Bits above 13, including the sign bit of a negative
            // value, are dropped.
            if (!IsValidChannel(channel))
            {
                return null;
            }

            return new MidiMessage(new[]
            {
                BuildStatusByte(Command.PitchBend, channel),
                (byte)(range & DataByteMask),
                (byte)((range >> 7) & DataByteMask)
            });
        }

        /// <summary>
        /// Build a MIDI PITCH WHEEL message.
        /// NOTE: range has no validity checking - there may not be invalid values for the 
        ///       pitch wheel value so accept any value here, and mask off the unused bits
        /// </summary>
        /// <param name="channel">MIDI channel number</param>
        /// <param name="rangeLsb">Pitch bend value least significant byte</param>
        /// <param name="rangeMsb">Pitch bend value most significant byte</param>
        /// <returns>MIDI pitch wheel message, or NULL on error.</returns>
        public static MidiMessage BuildPitchBend(int channel, byte rangeLsb, byte rangeMsb)
        {
            if (!IsValidChannel(channel))
            {
                return null;
            }

            return new MidiMessage(new[]
            {
                BuildStatusByte(Command.PitchBend, channel),
                (byte)(rangeLsb & DataByteMask),
                (byte)(rangeMsb & DataByteMask)
            });
        }

        /// <summary>
        /// Build a MIDI SYSTEM message.
        /// </summary>
        /// <param name="manufacturerId">MIDI system exclusive vendor ID.</param>
        /// <param name="data">MIDI data values.</param>
        /// <returns>MIDI system message, or NULL on error.</returns>
        public static MidiMessage BuildSystem(byte manufacturerId, byte[] data)
        {
            // Passing null data throws here. The two header bytes are followed by the payload, and
            // every byte is masked to 7 bits.
            byte[] newBuf = new byte[2 + data.Length];
            newBuf[0] = (byte)Command.System;
            newBuf[1] = (byte)(manufacturerId & DataByteMask);

            int index = 2;
            for (int msgIndex = 0; msgIndex < data.Length; ++msgIndex)
            {
                newBuf[index++] = (byte)(data[msgIndex] & DataByteMask);
            }

            return new MidiMessage(newBuf);
        }

        /// <summary>
        /// Build a SYSTEM message.
        /// </summary>
        /// <param name="manufacturerId">MIDI system exclusive vendor ID.</param>
        /// <param name="modelId">MIDI system exclusive model ID.</param>
        /// <param name="data">MIDI data values.</param>
        /// <returns>MIDI system message, or NULL on error.</returns>
        public static MidiMessage BuildSystem(byte manufacturerId, byte modelId, byte[] data)
        {
            // The header is three bytes: the command, the manufacturer ID and the model ID. Every
            // payload byte is masked to 7 bits.
            var newBuf = new byte[3 + data.Length];
            newBuf[0] = (byte)Command.System;
            newBuf[1] = (byte)(manufacturerId & DataByteMask);
            newBuf[2] = (byte)(modelId & DataByteMask);

            int index = 3;
            for (int msgIndex = 0; msgIndex < data.Length; ++msgIndex)
            {
                newBuf[index++] = (byte)(data[msgIndex] & DataByteMask);
            }

            return new MidiMessage(newBuf);
        }

        /// <summary>
        /// Build a MIDI SYSTEM RESET message.
        /// </summary>
        /// <returns>MIDI system reset message.</returns>
        public static MidiMessage BuildSystemReset()
        {
            return new MidiMessage(new[] { (byte)Command.SystemReset });
        }

        /// <summary>
        /// Static method to build a MIDI message.
        /// </summary>
        /// <param name="command">the command to encode</param>
        /// <param name="channel">midi channel number</param>
        /// <param name="noteNumber">MIDI note number</param>
        /// <param name="noteVelocity">MIDI velocity value</param>
        /// <param name="programNumber">MIDI program number</param>
        /// <param name="controlNumber">MIDI control number</param>
        /// <param name="controlValue">MIDI control value</param>
        /// <returns>num constructed from the command</returns>
        public static MidiMessage BuildCommonMessage(
            Command command,
            int channel,
            byte noteNumber,
            byte noteVelocity,
            byte programNumber,
            byte controlNumber,
            byte controlValue)
        {
            MidiMessage newMessage;
            switch (command)
            {
                case Command.NoteOn:
                    newMessage = BuildNoteOn(channel, noteNumber, noteVelocity);
                    break;

                case Command.NoteOff:
                    // A note off built this way always uses velocity 0, and the noteVelocity
                    // argument is ignored.
                    newMessage = BuildNoteOff(channel, noteNumber, MinVelocity);
                    break;

                case Command.ProgramChange:
                    newMessage = BuildProgramChange(channel, programNumber);
                    break;

                case Command.ControlChange:
                    newMessage = BuildControlChange(channel, controlNumber, controlValue);
                    break;

                default:
                    // Commands other than the four above produce null instead of an exception.
                    newMessage = null;
                    break;
            }
            return newMessage;
        }
#endregion

        #region Public properties and methods to interrogate messages (mostly used by the playlists)

        /// <summary>
        /// Construct a string for a midi message using our internal format
        /// </summary>
        /// <returns>Representation of the midi message</returns>
        public override string ToString()
        {
            var builder = new StringBuilder("Midi Message ");

            if (m_message == null)
            {
                builder.Append("[INVALID]");
                return builder.ToString();
            }

            // When the message is an empty array, which is what the private constructor leaves,
            // GetCommand throws here.
            var command = GetCommand();
            builder.Append("[Cmd:");
            builder.Append(command);
            builder.Append("]");

            byte channel = Channel;
            builder.Append("[Ch:");
            builder.Append(channel);
            builder.Append("]");

            for (int msgIndex = 1; msgIndex < m_message.Length; ++msgIndex)
            {
                builder.Append("[");
                builder.Append(m_message[msgIndex]);
                builder.Append("]");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Extract the MIDI command from the status byte.
        /// </summary>
        /// <param name="status">status byte value</param>
        /// <returns>command id associated with status byte</returns>
        private static Command GetCommandFromStatusByte(byte status)
        {
            // 0xFF is checked first as a full byte because masking it would give 0xF0, which is
            // System. Other status bytes from 0xF1 to 0xFE also fall through to System.
            if (Enum.IsDefined(typeof(Command), status))
            {
                return (Command)status;
            }

            // The cast may produce a value with no enum member, such as 0x00. Callers rely on the
            // length table lookup to reject it.
            return (Command)(status & StatusByteCommandNibbleMask);
        }

        /// <summary>
        /// Get the Command from the midi message.
        /// </summary>
        /// <returns>The command for this message.</returns>
        public Command GetCommand()
        {
            return GetCommandFromStatusByte(m_message[0]);
        }

        /// <summary>
        /// Gets the type of the command.
        /// </summary>
        public Command CommandType => GetCommand();

        /// <summary>
        /// Get the channel from the midi message.
        /// </summary>
        public byte Channel => (byte)(m_message[0] & 0x0F);

        /// <summary>
        /// Get the note add the byte buffer.  Only call with midi commands that contain a note.
        /// </summary>
        public byte GetNote()
        {
            var command = GetCommand();
            if (!NoteBasedCommands.Contains(command))
            {
                // Only NoteOff, NoteOn and PolyKeyPressure carry a note number in byte 1.
                throw new InvalidOperationException("MIDI message has no concept of \"note number\"");
            }

            return m_message[NoteNumberDataByteIndex];
        }

        /// <summary>
        /// Get the velocity from the MIDI message.  Only call with commands that have a velocity.
        /// </summary>
        public byte GetVelocity()
        {
            var command = GetCommand();
            // PolyKeyPressure also has a note but carries pressure in byte 2, so it is excluded
            // here.
            if (command == Command.NoteOff || command == Command.NoteOn)
            {
                return m_message[VelocityDataByteIndex];
            }

            throw new InvalidOperationException("MIDI message does not describe a command with velocity");
        }

        /// <summary>
        /// Get the program from the midi message.  Only call with commands that have a program number
        /// </summary>
        /// <returns>byte value of the program number</returns>
        public byte GetProgram()
        {
            if (GetCommand() != Command.ProgramChange)
            {
                throw new InvalidOperationException("MIDI message does not describe a program change");
            }

            return m_message[ProgramDataByteIndex];
        }

        /// <summary>
        /// Get the controller number from the midi message.
        /// </summary>
        /// <returns>the controller number.</returns>
        public byte GetControllerNumber()
        {
            if(GetCommand() != Command.ControlChange)
            {
                throw new InvalidOperationException("MIDI message does not describe a control change");
            }

            return m_message[ControllerNumberDataByteIndex];
        }

        /// <summary>
        /// Get the controller value for the midi message.
        /// </summary>
        /// <returns>the message value</returns>
        public byte GetControllerValue()
        {
            if (GetCommand()!= Command.ControlChange)
            {
                throw new InvalidOperationException("MIDI message does not describe a control change");
            }

            return m_message[ControllerValueDataByteIndex];
        }
#endregion

        #region Compares and Equality
        /// <summary>
        /// The member we are serializing.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private byte[] m_message;

        /// <summary>
        /// Compare this midi message to the other one
        /// </summary>
        /// <param name="obj">the object to compare </param>
        /// <returns>an int to indicate equality or difference</returns>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            // Some quick checks for equality and null comparison
            MidiMessage other = obj as MidiMessage;
            if ((object)other == null)
            {
                return 1;
            }

            if ((object)this == (object)other)
            {
                return 0;
            }

            // Messages are ordered by length first and then byte by byte. A shorter message sorts
            // before a longer one whatever its bytes are.
            int messageResult = Message.Length - other.Message.Length;
            if (messageResult == 0)
            {
                for (int octetOffset = 0; octetOffset < Message.Length; ++octetOffset)
                {
                    // Each byte difference is at most 255 in either direction, so the subtraction
                    // cannot overflow an int.
                    messageResult = Message[octetOffset] - other.Message[octetOffset];
                    if (messageResult != 0)
                    {
                        break;
                    }
                }
            }

            return messageResult;
        }

        /// <summary>
        /// Get the hashcode of the message
        /// </summary>
        /// <returns>hashcode of the message</returns>
        public override int GetHashCode()
        {
            int hash;
            // XOR of the bytes means that the same bytes in a different order give the same hash.
            // That is allowed, because only equal messages need equal hashes.
            hash = Message.Length.GetHashCode();
            foreach (byte octet in Message)
            {
                hash ^= octet.GetHashCode();
            }

            return hash;
        }

        /// <summary>
        /// Used to compare two midi message objects
        /// </summary>
        /// <param name="left">left hand side of test</param>
        /// <param name="right">right hand side of test</param>
        /// <returns>0 if both parameters are equal, else the ordering difference</returns>
        private static int Compare(MidiMessage left, MidiMessage right)
        {
            if ((object)left == (object)right)
            {
                return 0;
            }

            if ((object)left == null)
            {
                // A null left operand sorts first. A null right operand is handled by CompareTo,
                // which returns 1.
                return -1;
            }

            return left.CompareTo(right);
        }

        /// <summary>
        /// Equality method (via object passed in)
        /// </summary>
        /// <param name="obj">object to compare against</param>
        /// <returns>True if both are equal, else returns False</returns>
        public override bool Equals(object obj)
        {
            // quick reject
            MidiMessage other = obj as MidiMessage;
            if ((object)other == null)
            {
                return false;
            }

            return CompareTo(other) == 0;
        }

        /// <summary>
        /// Equality method (via another MIDI message object)
        /// </summary>
        /// <param name="other">object to compare against</param>
        /// <returns>True if both are equal, else returns False</returns>
        public bool Equals(MidiMessage other)
        {
            return Compare(this, other) == 0;
        }

        /// <summary>
        /// Equality operator
        /// </summary>
        /// <param name="left">first parameter to test</param>
        /// <param name="right">second parameter to test -- for equality with first</param>
        /// <returns>True if both parameters are equal, else returns False</returns>
        public static bool operator ==(MidiMessage left, MidiMessage right)
        {
            if ((object)left == null)
            {
                // Two nulls compare equal, and null against a non-null message compares unequal.
                return (object)right == null;
            }

            return left.Equals(right);
        }

        /// <summary>
        /// Not equal operator
        /// </summary>
        /// <param name="left">first parameter to test</param>
        /// <param name="right">second parameter to test -- for not-equality with the first</param>
        /// <returns>True if both parameters are not equal, else returns False</returns>
        public static bool operator !=(MidiMessage left, MidiMessage right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Less than operator
        /// </summary>
        /// <param name="left">first parameter to test</param>
        /// <param name="right">second parameter to test -- for less-than with the first</param>
        /// <returns>True if the first parameters is less than the 2nd one, else returns False</returns>
        public static bool operator <(MidiMessage left, MidiMessage right)
        {
            return Compare(left, right) < 0;
        }

        /// <summary>
        /// Greater than operator
        /// </summary>
        /// <param name="left">first parameter to test</param>
        /// <param name="right">second parameter to test -- for greater-than with the first</param>
        /// <returns>True if the first parameters is greater than the 2nd one, else returns False</returns>
        public static bool operator >(MidiMessage left, MidiMessage right)
        {
            return Compare(left, right) > 0;
        }

        /// <summary>
        /// Less than or equal operator
        /// </summary>
        /// <param name="left">first parameter to test</param>
        /// <param name="right">second parameter to test -- for less-than-or-equal with the first</param>
        /// <returns>True if the first parameters is less than or equal to the 2nd one, else returns False</returns>
        public static bool operator <=(MidiMessage left, MidiMessage right)
        {
            return Compare(left, right) <= 0;
        }

        /// <summary>
        /// Greater than or equal operator
        /// </summary>
        /// <param name="left">first parameter to test</param>
        /// <param name="right">second parameter to test -- for greater-than-or-equal with the first</param>
        /// <returns>True if the first parameters is greater than or equal to the 2nd one, else returns False</returns>
        public static bool operator >=(MidiMessage left, MidiMessage right)
        {
            return Compare(left, right) >= 0;
        }

        /// <summary>
        /// Clones this message but overrides the channel with the one specified
        /// </summary>
        /// <param name="channel">the channel to use</param>
        /// <returns>a new midi message cloned from the original, but using the specified channel</returns>
        public MidiMessage CloneOnChannel(byte channel)
        {
            var newBytes = (byte[])m_message.Clone();
            // The command comes from the original status byte, so only the channel nibble changes.
            // The message is then rebuilt to validate it, which gives null if the data bytes are
            // invalid.
            newBytes[StatusByteIndex] = BuildStatusByte(GetCommand(), channel);

            return BuildFromRawBytes(newBytes);
        }
        #endregion

        /// <summary>
        /// Determines if this midi message is the same as another one, ignoring the channel
        /// </summary>
        /// <param name="midiMessage">the message to compare with</param>
        /// <returns>whether or not they are equivalent</returns>
        public bool SameMessageAnyChannel(MidiMessage midiMessage)
        {
            // Passing a null argument throws here.
            if (Message.Length != midiMessage.Message.Length)
            {
                return false;
            }

            // Check the command, which is the top 4 bits.
            var thisCommandByte = (byte)(Message[0] & 0xF0);
            // The top nibble is compared, so the two System Reset (0xFF) and System (0xF0)
            // messages share the same value, 0xF0.
            var thatCommandByte = (byte)(midiMessage.Message[0] & 0xF0);
            if (thisCommandByte != thatCommandByte)
            {
                return false;
            }

            // No need to check the channel

            // Check the other data bytes
            for (var index = 1; index < Message.Length; ++index)
            {
                if (Message[index] != midiMessage.Message[index])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
