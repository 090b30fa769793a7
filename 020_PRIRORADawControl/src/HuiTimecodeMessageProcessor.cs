/*
 * Turns HUI timecode SysEx into an 11-character display string. UpdateTimecodeStringFromSysExData
 * stores up to eight payload bytes in reverse order, and SetFormatLedState records which
 * display-format LEDs are lit. GetCurrentTimecodeString renders the stored bytes right-aligned,
 * with a delimiter chosen from those LED states. The stored bytes persist between calls, so a
 * short message replaces only some of them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.MidiUtilsLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl
{
    public class HuiTimecodeMessageProcessor
    {
        public enum Format
        {
            Smpte,
            BarBeats,
            FeetFrames,
            SamplesHourMinSec
        }

        private const byte                  HuiFirstMessageDataByteIndex    = 6;
        private readonly byte[]             m_timecodeData;

        private const int                   TimecodeStringLen               = 11;
        private const int                   TimecodeDataLen                 = 8;

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("HuiTimecodeMessageProcessor", System.Diagnostics.SourceLevels.Information);

        /// <summary>
        /// Only these three formats can be lit. SamplesHourMinSec has no entry, so
        /// SetFormatLedState ignores it, and it is the result when nothing is lit.
        /// </summary>
        private readonly Dictionary<Format, bool> m_displayFormatLedStates = new Dictionary<Format, bool>
        {
            { Format.BarBeats, false },
            { Format.Smpte, false },
            { Format.FeetFrames, false }
        };

        public HuiTimecodeMessageProcessor()
        {
            m_timecodeData              = new byte[TimecodeDataLen];
        }

        public void SetFormatLedState(Format format, bool ledState)
        {
            if (m_displayFormatLedStates.ContainsKey(format))
            {
                m_displayFormatLedStates[format]                            = ledState;
            }
        }

        /// <summary>
        /// When several LEDs are lit, Smpte wins, then BarBeats, then FeetFrames.
        /// </summary>
        private Format GetDisplayFormatFromLedStates()
        {
            if (m_displayFormatLedStates[Format.Smpte])
                return Format.Smpte;

            if (m_displayFormatLedStates[Format.BarBeats])
                return Format.BarBeats;

            if (m_displayFormatLedStates[Format.FeetFrames])
                return Format.FeetFrames;

            return Format.SamplesHourMinSec;
        }


        /// <summary>
        /// Returns every byte from index 6 on. Exactly 6 bytes give a new empty array, and fewer
        /// give Array.Empty.
        /// </summary>
        public static byte[] GetHuiSysExDataPayload(byte[] data)
        {
            if (data.Length >= HuiFirstMessageDataByteIndex)
            {
                var payload = new byte[data.Length - HuiFirstMessageDataByteIndex];
                Array.Copy(data, HuiFirstMessageDataByteIndex, payload, 0, payload.Length);
                return payload;
            }

            return Array.Empty<byte>();
        }

        public void UpdateTimecodeStringFromSysExData(byte[] sysExData)
        {
            // The first payload byte goes to index 7 and later bytes count down, so storage is in
            // reverse order. Bytes after the eighth are logged and dropped. Slots a short message
            // does not reach keep their old values.
            int j = TimecodeDataLen - 1;
            for (int i = HuiFirstMessageDataByteIndex; i < sysExData.Length; i++)
            {
                if (j >= 0)
                {
                    m_timecodeData[j--] = sysExData[i];
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, $"UpdateTimecodeStringFromSysExData: incorrect timecode data length {sysExData.Length}");
                }
            }
        }

        public string GetCurrentTimecodeString()
        {
            return GenerateTimecodeString(m_timecodeData);
        }

        private string GenerateTimecodeString(byte[] timecodeData)
        {
            var message = new char[TimecodeStringLen];

            char delimiter;

            // Smpte falls to the default ':'. No lit LED gives '.', and both bars/beats and
            // feet/frames give '|'.
            switch (GetDisplayFormatFromLedStates())
            {
                case Format.SamplesHourMinSec:
                    delimiter = '.';
                    break;

                case Format.BarBeats:
                    delimiter = '|';
                    break;

                case Format.FeetFrames:
                    delimiter = '|';
                    break;

                default:
                    delimiter = ':';
                    break;
            }

            for (int i = 0; i < TimecodeStringLen; ++i)
            {
                message[i] = ' ';
            }

            // Fills from the right end leftwards, starting with index 7, which holds the first
            // payload byte. The first byte received therefore becomes the rightmost character, and
            // unused positions on the left stay spaces.
            int stringIndex = TimecodeStringLen - 1;

            for (int i = TimecodeDataLen - 1; i >= 0; i--)
            {
                // A ZeroChar byte becomes a delimiter with a space to its left.
                if (timecodeData[i] == AsciiStringUtils.ZeroChar)
                {
                    message[stringIndex--] = delimiter;
                    // One byte can take two positions, so eight bytes may need more than the 11
                    // slots. These -1 checks stop writing at the left edge.
                    if (stringIndex == -1)
                        break;

                    message[stringIndex--] = ' ';
                    if (stringIndex == -1)
                        break;
                }
                else if (AsciiStringUtils.IsChar(timecodeData[i]))
                {
                    message[stringIndex--] = (char)timecodeData[i];
                    if (stringIndex == -1)
                        break;
                }
                else
                {
                    // Any other byte carries a digit in its low four bits, and bit 0x10 puts a
                    // delimiter to the digit's right. Example: 0x13 writes ':' then '3', which
                    // reads "3:" when Smpte is lit.
                    if ((timecodeData[i] & 0x10) > 0)
                    {
                        message[stringIndex--] = delimiter;
                        if (stringIndex == -1)
                            break;
                    }
                    message[stringIndex--] = (char)((timecodeData[i] & 0x0F) + '0');
                    if (stringIndex == -1)
                        break;
                }
            }

            return new string(message);
        }
    }
}
