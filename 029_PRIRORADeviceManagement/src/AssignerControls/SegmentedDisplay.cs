using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using PRIRORA.DeviceManagement.IO.SegmentedDisplay;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Laws;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// Shows parameter values as text on a row of segmented digits, left to right in array order,
    /// or in test mode lights a count of segments proportional to the value.
    /// </summary>
    public class SegmentedDisplay : IDisplayer
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SegmentedDisplay", SourceLevels.Information);


        /// <summary>
        /// Shared by every instance for left padding, so it must stay immutable; its properties are
        /// get-only.
        /// </summary>
        private static SegmentedDigitData s_blankSegmentedDisplay = new SegmentedDigitData();


        private readonly SegmentedDigit[] m_segmentedDigits;
        private readonly int m_numSegmentedDigits;
        private bool m_testModeEnabled;
        private ILaw m_testModeLaw;

        private readonly int m_numTotalSegments;

        private bool m_isOutputValid;

        private readonly string m_invalidString;

        private readonly int m_negativeLimit;
        private readonly int m_positiveLimit;

        private readonly bool m_padIntsWithLeadingZeros;

        public SegmentedDisplay(SegmentedDigit[] segmentedDigits, bool padIntsWithLeadingZeros = true)
        {
            PriroraAssert.Assert(segmentedDigits != null, "SegmentedDisplay provided null parameter for segmentedDigits");
            m_segmentedDigits = segmentedDigits;
            m_numSegmentedDigits = segmentedDigits.Length;
            m_padIntsWithLeadingZeros = padIntsWithLeadingZeros;

            // Cache the total number of segments to enable test-mode
            foreach (SegmentedDigit disp in segmentedDigits)
            {
                // Summed once here because test mode scales values across every segment of every
                // digit.
                m_numTotalSegments += disp.GetNumberOfSegments();
            }

            // One '-' per digit, so an out-of-range or null value fills the whole display.
            m_invalidString = new string('-', m_numSegmentedDigits);
            // One digit is kept for the minus sign: with 4 digits the range is -999 to 9999.
            m_negativeLimit = (int)-(Math.Pow(10, m_numSegmentedDigits-1) - 1);
            // With 4 digits this is 10^4 - 1 = 9999, the largest value that fits without a sign.
            m_positiveLimit = (int)Math.Pow(10, m_numSegmentedDigits) - 1;

        }

        /// <summary>
        /// Puts displayer in or out of test mode. In test mode we don't show values - we just turn 
        /// on a number of LEDs - and when the prepare args come we convert real values to a number
        /// of active LEDs
        /// </summary>
        /// <param name="enable"></param>
        public void SetTestMode(bool enable)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Testmode set to {enable}");
            // Every digit is blanked on both entry and exit so nothing from the previous mode
            // stays lit.
            m_testModeEnabled = enable;
            foreach (SegmentedDigit digit in m_segmentedDigits)
            {
                digit.TurnDisplayOff();
            }
        }

        public void RequestPrepare(PrepareEventArgs e)
        {
            // The law is rebuilt on every prepare so test mode maps the current parameter range
            // onto 0 to the total segment count.
            m_testModeLaw = LawBuilder.MakeMeALaw(e, maxControlPosition: m_numTotalSegments);
            // Stays false until the first prepare arrives, so values sent before that are dropped.
            m_isOutputValid = e.OutputValid != OutputValidity.Invalid;

            // If display output currently invalid then turn off the display and leave it. It will remain off until
            // the next prepare event. Doing it this way allows us to turn off a display from a prepare even which
            // is our de facto way to parse information about the new value (like units etc.)
            if (!m_isOutputValid)
            {
                foreach (SegmentedDigit segment in m_segmentedDigits)
                {
                    segment.TurnDisplayOff();
                }
            }
        }

        public void RequestDisplayValue(ValueEventArgs e, bool? controlTouched = null, uint? msSinceControlInput = null)
        {
            // If we don't have a prepare event yet or the prepare was in output invalid, don't do anything
            if (!m_isOutputValid)
            {
                return;
            }

            // Test mode needs a real value for its law; int, text and other args are logged and
            // ignored.
            if (m_testModeEnabled)
            {
                var realValueEventArgs = e as RealValueEventArgs;
                if (realValueEventArgs == null)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, $"Testmode expecting real Args. Received {e}");
                    return;
                }
                int testModeValue = Convert.ToInt32(m_testModeLaw.FunctionToControl(realValueEventArgs.RealValue));
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Converted {realValueEventArgs.RealValue} to light up {testModeValue} segments");

                int segmentLitSoFar = 0;
                for (int segmentedDigitIdx = 0; segmentedDigitIdx < m_numSegmentedDigits; segmentedDigitIdx++)
                {
                    // Can exceed this digit's segment count or go negative; IlluminateNMonoleds is
                    // given the raw remainder. For 3 digits of 8 segments and a value of 10, the
                    // digits get 10, 2 and -6.
                    int segmentsToDisplay = testModeValue - segmentLitSoFar;
                    SegmentedDigit segmentedDigitToDisplay = m_segmentedDigits[segmentedDigitIdx];
                    segmentedDigitToDisplay.IlluminateNMonoleds(segmentsToDisplay);
                    segmentLitSoFar += segmentedDigitToDisplay.GetNumberOfSegments();
                }
                return;
            }

            string valueString;
            switch (e)
            {
                case TextValueEventArgs textEvent:
                    // Text longer than the display is cut to one character per digit before
                    // conversion.
                    valueString = StringHelperFunctions.Truncate(textEvent.TxtValue, m_numSegmentedDigits);
                    break;
                case IntValueEventArgs integerEvent:
                    valueString = GetDisplayStringFromInt(integerEvent.IntValue);
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "Converted int '{0}' to '{1}'", integerEvent.IntValue, valueString);
                    break;
                // Must precede nothing that would match it first; the switch takes the first
                // matching case, so derived args types need to come before their base.
                case NullableIntValueEventArgs integerEvent:
                    valueString = GetDisplayStringFromNullableInt(integerEvent.NullableIntValue);
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "Converted nullable int '{0}' to '{1}'", integerEvent.NullableIntValue, valueString);
                    break;
                // Listed before RealValueEventArgs so a derived display type is matched by its
                // effective value rather than its raw one.
                case DisplayRealValueEventArgs displayEvent:
                    valueString = GetDisplayStringFromDouble(displayEvent.EffectiveValue);
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "Converted display real value '{0}' to '{1}'", displayEvent.EffectiveValue, valueString);
                    break;
                case RealValueEventArgs realEvent:
                    valueString = GetDisplayStringFromDouble(realEvent.RealValue);
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "Converted real value '{0}' to '{1}'", realEvent.RealValue, valueString);
                    break;
                default:
                    s_trace.TraceEvent(TraceEventType.Warning, 0, $"Display received unsupported args{e}");
                    return;
            }
            var segmentedDigitData = ConvertStringToSegmentedDigitData(valueString);
            UpdateDisplays(segmentedDigitData);
        }



        private void UpdateDisplays(SegmentedDigitData[] segmentedDigitData)
        {
            // Each digit is written exactly once per update, so the array must have one entry per
            // digit.
            PriroraAssert.Assert(segmentedDigitData.Length == m_numSegmentedDigits, "SegmentedDisplay UpdateDisplays input array length didn't match number of segmented digits");
            for (int digitIdx = 0; digitIdx < m_numSegmentedDigits; digitIdx++)
            {
                m_segmentedDigits[digitIdx].DisplayValue(segmentedDigitData[digitIdx].Character, segmentedDigitData[digitIdx].HasDecimalPoint);
            }
        }

        private bool IsOutsideRange(double value)
        {
            // Compared as double so real values just past a limit, such as 9999.4 on 4 digits, are
            // rejected too.
            return value < m_negativeLimit || value > m_positiveLimit;
        }

        private string GetDisplayStringFromInt(int value)
        {
            if (IsOutsideRange(value))
            {
                return m_invalidString;
            }
            // With padding on 4 digits, 7 becomes "0007"; without padding it is "7" and is later
            // right-aligned with spaces.
            string formatString = m_padIntsWithLeadingZeros ? "D" + (value < 0 ? m_numSegmentedDigits - 1 : m_numSegmentedDigits).ToString() : "D";
            return value.ToString(formatString, CultureInfo.InvariantCulture);
        }

        private string GetDisplayStringFromNullableInt(int? value)
        {
            if (value == null)
            {
                return m_invalidString;
            }
            return GetDisplayStringFromInt(value.Value);
        }

        private string GetDisplayStringFromDouble(double value)
        {
            if (IsOutsideRange(value))
            {
                return m_invalidString;
            }
            // The rounded integer text, sign included, gives how many digits are left for
            // decimals. For 4 digits, 12.345 becomes "12", leaving 2 places, giving "12.35".
            int integerPartLength = value.ToString("F0", CultureInfo.InvariantCulture).Length;
            int decimalPlaces = m_numSegmentedDigits - integerPartLength;
            // "F" adds no group separators, so every digit shows a number; the conversion below
            // truncates any overflow.
            return value.ToString($"F{decimalPlaces}", CultureInfo.InvariantCulture);
        }

        private SegmentedDigitData[] ConvertStringToSegmentedDigitData(string displayString)
        {
            // Errors to account for:
            // Number of segments > string length - display pads as appropriate on the left
            // Number of segments < string length - ignore extra data
            // '.' in the middle of the string - show '.' as separate display character

            var segmentedDigitDataList = new List<SegmentedDigitData>(m_numSegmentedDigits);

            int charIdx;
            // charIdx is also advanced inside the loop to consume a '.' merged into the previous
            // digit.
            for (charIdx = 0; charIdx < displayString.Length; charIdx++)
            {
                var character = displayString[charIdx];
                SegmentedDigitData currentSegmentedDataDigit;
                if (character == '.')
                {
                    // If we see a '.' it means that the previous character printed actually stands against the '.'
                    // So to print out two decimal places 1234.56 we print '1' with no decimal point, '2' with decimal point
                    // ... and so on to '5' with no decimal point and '6' with a decimal point
                    currentSegmentedDataDigit = new SegmentedDigitData(' ', true);
                }
                else
                {
                    bool hasDecimalPoint = false;
                    int nextCharIdx = charIdx + 1;
                    if (nextCharIdx < displayString.Length && displayString[nextCharIdx] == '.')
                    {
                        hasDecimalPoint = true;
                        // Skips the '.' so it is not emitted again as a separate blank digit.
                        charIdx++;
                    }
                    currentSegmentedDataDigit = new SegmentedDigitData(character, hasDecimalPoint);
                }

                segmentedDigitDataList.Add(currentSegmentedDataDigit);
                // Stops once every digit is filled, so extra characters on the right are dropped.
                if (segmentedDigitDataList.Count == m_numSegmentedDigits)
                {
                    break;
                }
                
            }

            // For shorter string we pad with spaces
            int spaceToPad = m_numSegmentedDigits - segmentedDigitDataList.Count;
            for (charIdx = 0; charIdx < spaceToPad; charIdx++)
            {
                // Inserting at the front right-aligns short strings, for example "7" on 4 digits
                // shows as blank, blank, blank, 7.
                segmentedDigitDataList.Insert(0, s_blankSegmentedDisplay);
            }

            return segmentedDigitDataList.ToArray();
        }

        /// <summary>
        /// One digit's content: the character plus whether its decimal point is lit.
        /// </summary>
        private class SegmentedDigitData
        {
            public char Character { get; }
            public bool HasDecimalPoint { get; }

            public SegmentedDigitData(char character = ' ', bool hasDecimalPoint = false)
            {
                Character = character;
                HasDecimalPoint = hasDecimalPoint;
            }

            public override string ToString()
            {
                return $"SegmentedDigitData character: {Character}, has decimal point: {HasDecimalPoint}";
            }
        }
    }
}
