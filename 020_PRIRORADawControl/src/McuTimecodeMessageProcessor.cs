#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Text.RegularExpressions;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

#endregion

namespace PRIRORA.DawControl
{
    /// <summary>
    /// Handles and combines up the timecode-related messages for the PRIRORA controller.
    /// On this controller, there are two parts:
    ///     1) Parses hihgest level message to determine if should display SMPTE or BarBeats.
    ///     2) Gets ASCII payloads from low-level Mackie Control timecode messages (controllers or systeexclusive)
    ///     and then parses these into a single string which is visible in the DawControl with tags.
    /// 
    /// Reference: http://uaudio.com/webzine/2006/june/content/roland/mackiecontrol4.html
    /// </summary>
    public class McuTimecodeMessageProcessor
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("McuTimecodeMessageProcessor", SourceLevels.Information);


        /// <summary>
        /// The order is fixed because the Dot, Slash and Colon index constants point into this
        /// list.
        /// </summary>
        private static readonly List<char> s_separatorChars = new List<char> {'.', '/', ':'};

        private enum Mode
        {
            Smpte,
            BarBeats,
            SamplesHms
        }

        private Mode m_displayMode = Mode.Smpte; // The displayed in the Timecode display of the daw control.
        private readonly DawType m_dawType;

        private readonly char m_barbeatsSeparatorChar;
        private readonly char m_smpteSeparatorChar;

        private bool m_smpteLedOn;
        private bool m_barBeatsLedOn;

        /// <summary>
        /// Holds 11 raw MCU digit bytes, which render into a 16-character field with room for the
        /// separators.
        /// </summary>
        private const int McuTimecodeDataArrayLen = 11;
        private const int McuTimecodeStringLen = 16;

        private const int LowControllerNumberValue = 0x40; //64
        private const int HighControllerNumberValue = 0x49; // 73

        private const int DotSeparatorIdx = 0;
        private const int SlashSeparatorIdx = 1;
        private const int ColonSeparatorIdx = 2;

        private readonly byte[] m_timecodeMidiByteArray = new byte[McuTimecodeDataArrayLen];
        private readonly char[] m_timecodeMessageChars = new char[McuTimecodeStringLen];

        /// <summary>
        /// The latest processed timecode string. 
        /// </summary>
        public string FullTimecodeString { get; private set; }

        /// <summary>
        /// The event other subscribers can subscribe to in order to be notifed of a timecode update. 
        /// </summary>
        public event EventHandler TimecodeMessageUpdated;

        /// <summary>
        /// Returns true if the controller is in the Mackie equivalent of BarBeats mode. 
        /// </summary>
        public bool IsBarBeatsMode => m_displayMode == Mode.BarBeats;

        /// <summary>
        /// Returns the separator char for the current mode: SMPTE or BarBeats
        /// </summary>
        private char SeparatorCharForMode => IsBarBeatsMode ? m_barbeatsSeparatorChar : m_smpteSeparatorChar;
        
        public McuTimecodeMessageProcessor(DawType dawType)
        {
            m_dawType = dawType;

            // Clear the buffer. 
            for (var i = 0; i < McuTimecodeDataArrayLen; i++)
            {
                // Starts as 0x20 so that before any data arrives each digit is taken to be blank.
                m_timecodeMidiByteArray[i] = 0x20;
            }

            // NOTE: The "s_separatorChars" array is always going to be in Smpte order, i.e. HH.MM.SS.FF
            // However the order those are displayed in Timecode isn't always the same.
            switch (m_dawType)
            {
                case DawType.Cubase:
                case DawType.Ableton:
                case DawType.StudioOne:
                    m_barbeatsSeparatorChar = s_separatorChars[DotSeparatorIdx];
                    break;
                default:
                    m_barbeatsSeparatorChar = s_separatorChars[SlashSeparatorIdx];
                    break;
            }

            // Separators are the same regardless of DawMode. 
            m_smpteSeparatorChar = s_separatorChars[ColonSeparatorIdx];
        }

        public void ProcessSmpteNoteOnLedData(DawControlValue value)
        {
            if (!(value is LedDawControlValue ledValue)) return;
            m_smpteLedOn = ledValue.Value == LedDawControlValue.LedState.LedOn;
            SetDisplayMode();
        }

        public void ProcessBarBeatNoteOnLedData(DawControlValue value)
        {
            if (!(value is LedDawControlValue ledValue)) return;
            m_barBeatsLedOn = ledValue.Value == LedDawControlValue.LedState.LedOn;
            SetDisplayMode();
        }

        /// <summary>
        /// Bar/beats needs only its LED lit and samples/HMS needs both LEDs off. Both lit falls
        /// back to SMPTE. The string is re-rendered only when the mode changes.
        /// </summary>
        private void SetDisplayMode()
        {
            Mode newMode;
            if (m_barBeatsLedOn && !m_smpteLedOn)
            {
                newMode = Mode.BarBeats;
            }
            else if (!m_barBeatsLedOn && m_smpteLedOn)
            {
                newMode = Mode.Smpte;
            }
            else if (!m_barBeatsLedOn && !m_smpteLedOn)
            {
                newMode = Mode.SamplesHms;
            }
            else
            {
                // Defaults to SMPTE. 
                newMode = Mode.Smpte;
            }

            // It changed!
            if (newMode != m_displayMode)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, $"SetDisplayMode called with {newMode}");

                // Mode changed; just have to change separator chars. 
                m_displayMode = newMode;

                // Re-render string in new mode.
                UpdateTimecodeStringFromByteArray();
            }
        }

        public void ProcessSingleCharFromControllerMessage(int controller, int midiValue)
        {
            // Filter for proper ID
            if (controller < LowControllerNumberValue || controller > HighControllerNumberValue)
                return;
            // Clip out the two place marker on the incoming value. Remapping value to an array position.
            var chanId = controller & 0b00001111; // mask the 4 lsbs which contain the channel
            UpdateSingleTimecodeByte(chanId, (byte) midiValue);
        }

        public void ProcessMultipleCharsFromSysExMessage(byte[] data)
        {
            var dawEvent = McuSysExUtils.GetMcuSysExDataPayload(data);
            if (dawEvent.Length == 0)
                return;
            {
                // Turn Assignment Mode Message payloads into appropriate char.
                // First byte is zone: Use below representation. 
                //
                // C   C C CC C C  C C  C C.C C.C C.C C  C C
                // 7 6 5 4 3 2 1 0 d3 p  d2 p  d1 p  d0
                // A A x x x x x x 
                // Since unittext is an array of chars starting from loul (aka pos 11) to hi (aka, pos 0, aka where displayStuff is the first three characters), 
                // Ugly workaround to strange bug. MACKIE CONTROL INCORRECT DOCUMENTTION: Byte zero is actually either A0 or A1 - not value to highest index of first character. 
                for (int iterArg = McuTimecodeDataArrayLen - 1,
                        dataPos = 1;
                    dataPos < dawEvent.Length && iterArg >= 0;
                    dataPos++)
                {
                    m_timecodeMidiByteArray[iterArg--] = dawEvent[dataPos];
                }

                UpdateTimecodeStringFromByteArray();
            }
        }

        private void UpdateTimecodeStringFromByteArray()
        {
            // Start with 16 empty characters. And then work with individual characters when they are
            // seperated by separator characters. 
            ClearTimecodeChars();

            // Iterate for each MCU char. (Can only be 11 MCU chars for the maximum sequence HH.MM.SS.FF)
            // Use for 16 chars because position does double duty as space keeper.

            var position = McuTimecodeStringLen - 1;
            // Digits are written right to left from position 15, with a separator first where the
            // digit's flag asks for one. Position 0 is never written and stays a space.
            for (var mcuChar = 0; mcuChar < McuTimecodeDataArrayLen; mcuChar++)
            {
                // Converts value to ascii value e.g. character between 0x20 (space) and 0x5f '_' (underscore).
                // using << and & in combination to mask out first or second set.
                // NOTE: Portion of byte is in line with portion of MIDI byte indicating the "end" of the MCU character. 
                // NOTE: Mackie uses a different assignment scheme than MIDI/DAW...
                var ascii = AsciiStringUtils.TranslateMcuMidiByteToAscii(m_timecodeMidiByteArray[mcuChar],
                    out var needsSeparator);

                // Only continue if span a separator and our position hasn't been filled completely for time position.
                if (position > 0 & needsSeparator)
                {
                    m_timecodeMessageChars[position--] = SeparatorCharForMode;
                }

                if (position > 0)
                {
                    m_timecodeMessageChars[position--] = ascii;
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error,
                        "UpdateTimecodeStringFromByteArray: Failed to build a complete time position string. Bad time position data.");
                }
            }

            // Every rebuild raises the update event, even when the text is unchanged.
            FullTimecodeString = GetProcessedPositionString(m_timecodeMessageChars);

            OnTimecodeMessageUpdated();
        }

        private string GetProcessedPositionString(char[] timecodeMessageChars)
        {
            string str;
            switch (m_dawType)
            {
                case DawType.LogicProX:
                    str = GetLogicProProcessedPosition(timecodeMessageChars);
                    break;
                case DawType.Ableton:
                    str = GetAbletonProcessedPosition(timecodeMessageChars);
                    break;
                case DawType.Cubase:
                    str = GetCubaseProcessedPosition(timecodeMessageChars);
                    break;
                case DawType.StudioOne:
                    str = GetStudioOneProcessedPosition(timecodeMessageChars);
                    break;
                default:
                    str = new string(timecodeMessageChars).Trim();
                    break;
            }

            // All DAW formats are right-aligned to 16 characters. A longer string stays as it is.
            return str.PadLeft(McuTimecodeStringLen);
        }

        private string GetCubaseProcessedPosition(char[] timecodeMessageChars)
        {
            var str = new string(timecodeMessageChars).Trim();
            if (m_displayMode == Mode.Smpte)
            {
                return Regex.Replace(str, "\\s", "");
            }

            return str;
        }

        /**
         * Adjust MIDI Time Code position string to display values identically to Ableton.
         */
        private string GetAbletonProcessedPosition(char[] timecodeMessageChars)
        {
            var str = new string(timecodeMessageChars).Trim();
            if (m_displayMode != Mode.BarBeats) return str;
            // Sub-division is not used in bar-beats mode and is always zero so we cut it off.
            str = str.TrimStart('0');
            var indexOf = str.LastIndexOf(m_barbeatsSeparatorChar);
            if (indexOf != -1)
            {
                str = str.Substring(0, indexOf);
            }

            // Remove preceding zeroes for beat and bar in display mode.
            var charArray = str.ToCharArray();
            for (var index = 0; index < charArray.Length; index++)
            {
                if (charArray[index] != m_barbeatsSeparatorChar) continue;
                var num = index + 1;
                var num2 = index + 2;
                if (num < charArray.Length && charArray[num] == '0')
                {
                    charArray[num] = ' ';
                }

                if (num2 < charArray.Length && charArray[num2] == '0')
                {
                    charArray[num2] = ' ';
                }
            }

            return new string(charArray);
        }

        private string GetLogicProProcessedPosition(char[] timecodeMessageChars)
        {
            var str = new string(timecodeMessageChars).Trim();
            if (m_displayMode == Mode.BarBeats && str.Length >= 3)
            {
                str = str.Insert(str.Length - 3, " ");
            }

            return str;
        }

        private string GetStudioOneProcessedPosition(char[] timecodeMessageChars)
        {
            // if pos contains a separator, it is well parsed, don't change it
            // example 0000010117:98:00' : raw content by device from Studio One
            // example 000101.01.1.098 : bars|beat|division|tick : the position will looks like this after this sub function
            // example 00:00:00:00.00' : raw content by device from Studio One
            // example 00:00:00:00.000 : hours:minutes:seconds:frames.? : and this is what we should get in the end of this function
            for (var iter = 0; iter < timecodeMessageChars.Length; ++iter)
            {
                if (s_separatorChars.Contains(timecodeMessageChars[iter]))
                {
                    return new string(timecodeMessageChars).Trim();
                }
            }

            // The raw digits are regrouped with separators before the characters at offsets 3, 5
            // and 7 from the end. The buffer is 3 longer than the input to leave room for the
            // separators.
            if (m_displayMode == Mode.Smpte || m_displayMode == Mode.BarBeats)
            {
                var timecode = new char[timecodeMessageChars.Length + 3];
                var charPos = timecodeMessageChars.Length - 1;
                var timecodePos = timecode.Length - 1;
                var offsets = new HashSet<int> {charPos - 3, charPos - 5, charPos - 7};
                while (charPos >= 0)
                {
                    // The digit third from the end is skipped when it is zero. The trimmed output
                    // then has one character fewer.
                    if (charPos == timecodeMessageChars.Length - 3 && timecodeMessageChars[charPos] == '0')
                    {
                        // We don't care for the last digit, hide the last zero if the preceding value is zero
                        charPos--;
                    }

                    // separator position can be 2, 4 and 6
                    if (offsets.Contains(charPos))
                    {
                        timecode[timecodePos] = SeparatorCharForMode;
                        timecodePos--;
                    }

                    if (charPos == timecodeMessageChars.Length - 10 && m_displayMode == Mode.Smpte)
                    {
                        // Remove the trailing 0 
                        timecode[timecodePos] = ' ';
                    }
                    else
                    {
                        timecode[timecodePos] = timecodeMessageChars[charPos];
                    }

                    charPos--;
                    timecodePos--;
                }

                // Trims the '\0' too, because skipped digits leave unwritten slots at the front of
                // the buffer.
                return new string(timecode).Trim('\0', ' ');
            }

            return new string(timecodeMessageChars).Trim();
        }

        private void UpdateSingleTimecodeByte(int arrayIndex, byte value)
        {
            // Indexes outside 0 to 10 are ignored rather than written past the array.
            if (arrayIndex < 0 || arrayIndex >= McuTimecodeDataArrayLen)
                return;

            m_timecodeMidiByteArray[arrayIndex] = value;
            UpdateTimecodeStringFromByteArray();
        }

        private void ClearTimecodeChars()
        {
            for (var i = 0; i < McuTimecodeStringLen; i++)
                m_timecodeMessageChars[i] = ' ';
        }

        private void OnTimecodeMessageUpdated()
        {
            TimecodeMessageUpdated?.Invoke(this, EventArgs.Empty);
        }
    }
}
