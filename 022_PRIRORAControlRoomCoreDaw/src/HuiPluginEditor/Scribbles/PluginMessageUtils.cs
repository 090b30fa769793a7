using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Daw.HuiPluginEditor.Scribbles
{
    public static class PluginMessageUtils
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PluginMessageUtils", SourceLevels.Warning);

        /// <summary>
        /// Checks whether the 10-character area at the given 1-based index matches the same slice
        /// of any known message, padded to 40 characters. For example, index 2 compares characters
        /// 10-19.
        /// </summary>
        public static bool TextIsPartOfSpecialMessage(string text, int index, bool isLowerMessage)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0,
                $"TextIsPartOfSpecialMessage called with \"{text}\" at index {index} lower={isLowerMessage}");

            // search Message list, if found return true else return false
            bool isPartOfSpecialMessage = false;

            if (!string.IsNullOrEmpty(text))
            {
                var messages = GetMessagesToScanFor(isLowerMessage);

                foreach (var message in messages)
                {
                    var messageToScan = message;
                    if (messageToScan.Length < HuiPluginConstants.BankScribbleLen)
                    {
                        messageToScan = messageToScan.PadRight(HuiPluginConstants.BankScribbleLen);
                    }

                    int index1 = (index - 1) * HuiPluginConstants.IndividualHuiScribbleLen;
                    int subLen = HuiPluginConstants.IndividualHuiScribbleLen;

                    // A message longer than 40 characters is not truncated, so its later slices
                    // are compared as they stand. An index above 4 would throw for messages of 40
                    // characters or fewer.
                    string stringToScanFromDawMessages = messageToScan.Substring(index1, subLen);
                    s_trace.TraceEvent(TraceEventType.Verbose, 0,
                        $"TextIsPartOfSpecialMessage scanning {stringToScanFromDawMessages} for {text} at pos {index} islower={isLowerMessage}");

                    // The comparison is exact, so the text must include its trailing spaces to
                    // match the padded slice.
                    isPartOfSpecialMessage = stringToScanFromDawMessages.Equals(text);

                    if (isPartOfSpecialMessage)
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0,
                            "TextIsPartOfSpecialMessage \"" + text + "\" equals \"" + stringToScanFromDawMessages + "\"!");
                        break;
                    }
                }
            }

            return isPartOfSpecialMessage;
        }

        public static IReadOnlyList<string> GetMessagesToScanFor(bool isLower)
        {
            return isLower 
                ? HuiPluginConstants.LowerDawMsgsToDisplayMsgs 
                : HuiPluginConstants.UpperDawMsgsToDisplayMsgs;
        }

        private static HashSet<string> m_upperMessagesSet =
            new HashSet<string>(HuiPluginConstants.UpperDawMsgsToDisplayMsgs);

        private static HashSet<string> m_lowerMessagesSet =
            new HashSet<string>(HuiPluginConstants.LowerDawMsgsToDisplayMsgs);

        public static bool TryGetCompleteFormattedUpperMessage(string message, out string formattedVersion)
        {
            formattedVersion = "";
            // Surrounding whitespace from the display is ignored when looking up a complete
            // message.
            message = message.Trim();
            bool retVal = m_upperMessagesSet.Contains(message);
            if (retVal)
            {
                formattedVersion = AutoFormatMessageForLcds(message.Trim());
            }

            return retVal;
        }

        /// <summary>
        /// Whether a message (as formatted for the LCDs, or as the DAW sent it) is the DAW asking
        /// for a channel strip's INSERT switch to be pressed.
        /// </summary>
        public static bool IsInsertSelectMessage(string message)
        {
            var words = message.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            return string.Join(" ", words).StartsWith(HuiPluginConstants.PressAnInsertMsg, System.StringComparison.Ordinal);
        }

        /// <summary>
        /// A null message would throw here. Messages outside the partial set are treated as
        /// upper-only.
        /// </summary>
        public static bool IsMessageDisplayedOnUpperScribbleOnly(string message)
        {
            return !HuiPluginConstants.AllUpperPartialMessagesSet.Contains(message.Trim());
        }

        public static bool TryGetCompleteFormattedLowerMessage(string message, string upperMessage, out string formattedVersion)
        {
            formattedVersion = "";
            message = message.Trim();
            bool retVal = m_lowerMessagesSet.Contains(message);
            if (retVal)
            {
                formattedVersion = AutoFormatMessageForLcds(message, upperMessage);
            }

            return retVal;
        }

        /// <summary>
        /// 'Old style' LCD scribbles are 19 chars wide and are made up of 2 * 10 char scribbles, one atop the other - twinned
        /// This function insures that a 'word' is displayed fully in one scribble (or more if necessary)
        /// </summary>
        /// <param name="message">Incoming message</param>
        /// <param name="inputMessage">Any existing parial message in the upper scribble</param>
        /// <returns>A version of the message spaced out for the LCD screens</returns>
        private static string AutoFormatMessageForLcds(string message, string inputMessage = "")
        {
            var outputMessage = inputMessage;
            var messageParts = message.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);

            // Counts the 19-character lines already used. For an empty input, (0-1)/19 truncates
            // to 0, giving 1 line.
            int numParts = 1 + ((outputMessage.Length - 1) / HuiPluginConstants.LcdScribbleLen);

            foreach (var messagePart in messageParts)
            {
                if (messagePart.Length > HuiPluginConstants.LcdScribbleLen)
                {
                    // This should not happen.
                    s_trace.TraceEvent(TraceEventType.Error, 0, "AutoFormatMessageForLcds bad length for {0}", messagePart);
                }

                var outLen = outputMessage.Length + messagePart.Length;

                // If a word would spill into a further line, the output is padded to the end of
                // the current line first. For example, with 15 characters used, a 6-letter word
                // makes 21, so padding reaches 19 and the word starts at 19.
                int requiredParts = 1 + ((outLen - 1) / HuiPluginConstants.LcdScribbleLen);
                if (requiredParts > numParts)
                {
                    // This new word should not be attached to the prior partial. Pad to a new Line.
                    outputMessage = outputMessage.PadRight(numParts * HuiPluginConstants.LcdScribbleLen);
                    numParts = requiredParts;
                }

                outputMessage += messagePart;

                // No space is added when the text ends exactly at a line boundary, so the next
                // line does not start with a space.
                if (0 != outLen % HuiPluginConstants.LcdScribbleLen)
                {
                    outputMessage += " ";
                }
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, "AutoFormatMessageForLcds returning \"{0}\" from \"{1}\"", outputMessage, message);

            return outputMessage;
        }
    }
}
