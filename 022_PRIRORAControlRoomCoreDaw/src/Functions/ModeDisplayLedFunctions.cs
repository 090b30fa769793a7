/*
 * Turns a short mode string, received from a display control assigned to a given function, into
 * LED states: one channel LED and a numbered LED for each value from min to max. Each text update
 * is checked against the accepted dotted formats, stripped of a trailing dot, an inner dot and a
 * trailing digit, then matched against known mode codes. The match decides whether the channel LED
 * lights and which number LEDs light. Null args, non-text args and rejected strings leave every
 * LED dark.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

#pragma warning disable 649

namespace PRIRORA.ControlRoomCore.Daw.Functions
{
    internal class ModeDisplayLedFunctions
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("ModeDisplayLedFunctions", SourceLevels.Warning);

        /// <summary>
        /// Legends for the single channel LED function.
        /// </summary>
        private static readonly string[] s_modeLegends = {"Chan", "Mode Chan", "Mode Channel"};
        private readonly ReadonlyLedAssignerFunction m_channelLedFunction;

        /// <summary>
        /// Keyed by LED number from min to max inclusive. All entries share one function name and
        /// differ only by index.
        /// </summary>
        private readonly Dictionary<int, ReadonlyLedAssignerFunction> m_numberLedFunctions =
            new Dictionary<int, ReadonlyLedAssignerFunction>();

        private readonly int m_maxLedNumber;
        private readonly int m_minLedNumber;
        private string m_stringValue = string.Empty;

        public ModeDisplayLedFunctions(FunctionId modeStringFunctionId, string channelLedFunctionName,
            string numberLedFunctionName, int minLedNumber, int maxLedNumber,
            LedColourType ledFunctionBaseColour)
        {
            m_channelLedFunction = new ReadonlyLedAssignerFunction(channelLedFunctionName,
                modeStringFunctionId.Regularity, modeStringFunctionId.Regular, 0, LedStatus.AllDark,
                legends: s_modeLegends, baseColour: ledFunctionBaseColour);

            m_minLedNumber = minLedNumber;
            m_maxLedNumber = maxLedNumber;

            for (int i = m_minLedNumber; i <= m_maxLedNumber; i++)
            {
                var f = new ReadonlyLedAssignerFunction(numberLedFunctionName,
                    modeStringFunctionId.Regularity, modeStringFunctionId.Regular, i,
                    LedStatus.AllDark, legends: new[] {"Mode " + i}, baseColour: ledFunctionBaseColour);
                m_numberLedFunctions.Add(i, f);
            }

            var control = new DisplayIfValidEventAssignerControl(numberLedFunctionName + ".ModeDisplayControl",
                modeStringFunctionId.Regularity, modeStringFunctionId.Regular,
                modeStringFunctionId.Index);
            control.DisplayIfValidChanged += StringValueChanged;
            // The control is assigned to the mode string function itself, so its text drives
            // StringValueChanged.
            Assigner.TheAssigner.AssignById(control, modeStringFunctionId);
        }

        private void StringValueChanged(object sender, ValueEventArgs e)
        {
            // Null args are treated as an empty string, which darkens every LED.
            if (e == null)
            {
                m_stringValue = string.Empty;
            }
            else if (e is TextValueEventArgs txtE)
            {
                m_stringValue = txtE.TxtValue ?? string.Empty;
            }
            else
            {
                m_stringValue = string.Empty;
                s_trace.TraceEvent(TraceEventType.Error,
                    String.Format("StringValueChanged received unsupported args {0}", e));
            }

            UpdateLedFunctions();
        }

        private void UpdateLedFunctions()
        {
            string str = m_stringValue;
            s_trace.TraceEvent(TraceEventType.Verbose,
                "UpdateLedFunctions displaying LEDs for string \"{0}\"", str);

            //checks for formats with dots between letters e.g. C.S. or P.2
            if (str.Length > 4 || (str.Length > 3 && (str[1] != '.' || str[3] != '.'))
                               || str.Length > 2 && !(str[1] == '.' ^ str[2] == '.'))
            {
                // Reached for strings longer than four characters, four characters without dots at
                // positions 1 and 3, or three characters without exactly one dot at position 1 or
                // 2. For example, "C.S.", "S.2", "CS." and "IN" pass, but "PAN" fails. A failed
                // string is treated as empty.
                s_trace.TraceEvent(TraceEventType.Warning,
                    "UpdateFunctions received unrecognised string \"{0}\"", str);
                str = string.Empty;
            }

            //strip dots from formats e.g. C.S.
            bool showDot = false;
            // A trailing dot is removed and remembered. For example, "C.S." becomes "C.S" with
            // showDot true.
            if (str.Length > 0 && str[str.Length - 1] == '.')
            {
                showDot = true;
                str = str.Substring(0, str.Length - 1);
            }

            //strip dots from P.2 and S.2 modes
            if (str.Length > 1 && str[1] == '.')
            {
                // Removes the dot after the first letter, so "C.S" becomes "CS" and "P.2" becomes
                // "P2".
                str = str.Remove(1, 1);
            }

            //strip and parse numbers at the end e.g. 2 in S.2
            int? numberToDisplay = null;
            // Only a single final digit is taken, so "P2" becomes "P" with number 2.
            if (str.Length > 0)
            {
                char lastChar = str[str.Length - 1];
                if (lastChar >= '0' && lastChar <= '9')
                {
                    str = str.Substring(0, str.Length - 1);
                    numberToDisplay = lastChar - '0';
                }
            }

            bool displayChannel;
            int? displayNumber;
            switch (str)
            {
                // These two-letter codes light the channel LED only when a trailing dot was
                // present: "C.S." lights it, "CS" does not.
                case "IN":
                case "PL":
                case "EQ":
                case "PN":
                case "CS":
                    displayChannel = showDot;
                    displayNumber = null;
                    break;

                // "SE" lights the channel LED with or without a dot.
                case "SE":
                    displayChannel = true;
                    displayNumber = null;
                    break;

                // Single-letter codes show the parsed digit, or no number when none followed the
                // letter.
                case "P":
                case "M":
                case "E":
                case "S":
                case "G":
                    displayChannel = false;
                    displayNumber = numberToDisplay;
                    break;

                // These codes, like the default case, leave every LED dark.
                case "E_":
                case "P_":
                case "S_":
                case "C_":
                    displayChannel = false;
                    displayNumber = null;
                    break;

                // Also covers the empty string left by a rejected or null value.
                default:
                    displayChannel = false;
                    displayNumber = null;
                    break;
            }

            DisplayChannel(displayChannel);
            DisplayNumber(displayNumber);
        }

        private void DisplayChannel(bool channelIndicator)
        {
            m_channelLedFunction.SendLedStatusToDisplays(
                channelIndicator ? LedStatus.OneLit : LedStatus.AllDark);
        }

        /// <summary>
        /// A number within min..max lights its own LED. A number above max but below 2×max−1 lights
        /// max and the remainder. For example, with min 1 and max 4, 6 lights LEDs 4 and 2, 7
        /// lights nothing, and 0 lights nothing.
        /// </summary>
        private void DisplayNumber(int? numberToDisplay)
        {
            var toLight = new HashSet<int>();

            if (numberToDisplay != null)
            {
                int num = (int) numberToDisplay;
                if (num >= m_minLedNumber && num <= m_maxLedNumber)
                    toLight.Add(num);
                else if (num > m_maxLedNumber && num < 2 * m_maxLedNumber - 1)
                {
                    toLight.Add(m_maxLedNumber);
                    toLight.Add(num - m_maxLedNumber);
                }
            }

            // The LED list string is built only when verbose tracing is enabled.
            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                s_trace.TraceEvent(TraceEventType.Verbose, "Lighting LEDs: " +
                                                           toLight.OrderBy(i => i).AsString(false, false, ","));
            }

            // Every numbered LED receives a status, so LEDs lit by a previous string are darkened.
            foreach (KeyValuePair<int, ReadonlyLedAssignerFunction> pair in m_numberLedFunctions)
            {
                pair.Value.SendLedStatusToDisplays(toLight.Contains(pair.Key)
                    ? LedStatus.OneLit
                    : LedStatus.AllDark);
            }
        }
    }
}
