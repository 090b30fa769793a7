using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System.Diagnostics;

namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    /// Adaptor to restrict text string length from a Text message to a preset number of characters
    /// for display on a number of screens.
    /// </summary>
    public class TextLengthLimit
    {
        /// <summary>
        /// ID for the control that receives the original text
        /// </summary>
        public ControlId IncomingTextControl => m_textControl.Id;

        /// <summary>
        /// ID for the text function that will limit the string lengths
        /// </summary>
        public FunctionId LengthLimitedFunctionId => m_limitedTextFunction.Id;

        /// <summary>
        /// Set up the adaptor based on the ID for the original text control
        /// </summary>
        /// <param name="originalFunctionId">Incoming control used to update the text</param>
        /// <param name="limitedTextFunctionName">Longer function name for text reassignment</param>
        /// <param name="maxCharacters">Maximum number of characters allowed for display</param>
        public TextLengthLimit(FunctionId originalFunctionId, string limitedTextFunctionName, int maxCharacters)
            : this(new FunctionId(limitedTextFunctionName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index),
                new ControlId(limitedTextFunctionName + ".TextLengthLimitCtrl", originalFunctionId.Regularity ,originalFunctionId.Regular, originalFunctionId.Index),
                maxCharacters)
        {
            // Assigned only after the chained constructor has built the control, so the control
            // exists before any prepare or display reaches it.
            Assigner.TheAssigner.AssignById(m_textControl, originalFunctionId);
        }

        /// <summary>
        /// Set up the adaptor based on the IDs to use for the functions & controls.
        /// </summary>
        /// <param name="functionId">function ID for the text limiter function</param>
        /// <param name="controlId">Control ID for the text limiter control</param>
        /// <param name="maxCharacters">Maximum number of characters allowed for display</param>
        public TextLengthLimit(FunctionId functionId, ControlId controlId, int maxCharacters)
        {
            m_maxChars = maxCharacters;

            // The function is created after the control, but the control only uses it once events
            // arrive.
            m_textControl = new TextControl(controlId, this);
            m_limitedTextFunction = new TextFunction(functionId);
        }

        /// <summary>
        /// Handle received prepare data - pass it on straight to the limited function
        /// </summary>
        private void PassThroughPrepareData(PrepareEventArgs e)
        {
            HelperFunctions.PassOnPrepareData(e, m_limitedTextFunction);
        }

        /// <summary>
        /// Handle received text and pass to display with length limitation
        /// </summary>
        private void RestrictAndDisplayValue(ValueEventArgs e)
        {
            // strip down the received value to be the TxtValue or StringListValue
            string textToSend = string.Empty;
            
            // A null text value is treated as empty so that RestrictString gets a string.
            if (e is TextValueEventArgs tv)
            {
                textToSend = tv.TxtValue ?? string.Empty;
            }
            else if (e is StringListValueEventArgs sl)
            {
                // return longest acceptable value, or shortest if they're all too long
                bool acceptableFound = false;
                int longestAcceptable = 0;
                int shortest = int.MaxValue;

                // A null entry in the list would throw on Length.
                foreach (string possibleString in sl.StringListValue)
                {
                    int sLength = possibleString.Length;
                    
                    // Once any string fits, strings that are too long are no longer considered. An
                    // empty or all-empty list leaves textToSend empty.
                    if (sLength <= m_maxChars)
                    {
                        if (sLength > longestAcceptable)
                        {
                            // longest so far
                            textToSend = possibleString;
                            longestAcceptable = sLength;
                            // found an acceptable value so don't display too long or search for shortest
                            acceptableFound = true;
                        }
                    }
                    else if (!acceptableFound && sLength < shortest)
                    {
                        textToSend = possibleString;
                        shortest = sLength;
                    }
                }
            }
            else
            {
                // Unsupported value types still send an empty string on, which clears the
                // displays.
                s_trace.TraceEvent(TraceEventType.Error, "Received unsupported value type from control {0}: {1}",
                    m_textControl.Id, e);
            }

            // now restrict the string received
            string sendString = RestrictString(textToSend);
            m_limitedTextFunction.SendToDisplays(new TextValueEventArgs(sendString));
        }

        private string RestrictString(string stringReceived)
        {
            // The string is shortened to m_maxChars using Compact from UtilsLib rather than being
            // cut off.
            return stringReceived.Compact(m_maxChars);
        }


        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("TextLengthLimit", SourceLevels.Warning);

        private class TextControl : AssignerControl
        {
            public TextControl(ControlId controlId, TextLengthLimit lengthLimitAdaptor)
                : base(controlId)
            {
                m_lengthLimitAdaptor = lengthLimitAdaptor;
            }

            public override void Prepare(PrepareEventArgs e)
            {
                m_lengthLimitAdaptor.PassThroughPrepareData(e);
            }
            public override void Display(ValueEventArgs e)
            {
                m_lengthLimitAdaptor.RestrictAndDisplayValue(e);
            }

            private readonly TextLengthLimit m_lengthLimitAdaptor;
        }

        private class TextFunction : AssignerFunction
        {
            public TextFunction(FunctionId functionId)
                :base (functionId, DisplayAs.Text, null, InputValidity.Ignored)
            {
                // nothing to see here
            }
            protected internal override void Input(ValueEventArgs e)
            {
                // not bothered
            }
        }

        private readonly TextControl m_textControl;
        private readonly TextFunction m_limitedTextFunction;
        private readonly int m_maxChars;

    }
}
