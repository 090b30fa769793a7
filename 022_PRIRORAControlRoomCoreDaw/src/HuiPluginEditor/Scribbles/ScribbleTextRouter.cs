using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Daw.HuiPluginEditor.Scribbles
{
	/// <summary>
	/// Routes incoming DAW scribble messages to the correct places.
	/// Read-only assigner functions are created and assigned to appropriate source/target combos.
	/// Parameter values and names are routed to <see cref="PluginEditorScribbleFunctions"/>
	/// </summary>
    public class ScribbleTextRouter
    {
        #region fields and ctor
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(ScribbleTextRouter), SourceLevels.Error);

        private readonly int m_port;
	    private readonly EditAssignModeController m_modeController;

	    private readonly PluginEditorScribbleFunctions m_scribbleFunctions;

		private bool m_receivingCachedPluginSlotInfo;
        private string m_selectedPluginNameAndSlotInfo;
        private int m_currentActiveInsertSlot;
        private Tuple<int, int> m_paramPageInformation;
        private InsertsPage m_currentInsertsPage;
        private readonly SpecialMessageWrapper m_specialMessage = new SpecialMessageWrapper();

		public ScribbleTextRouter(int port, EditAssignModeController modeController, PluginEditorScribbleFunctions scribbles)
        {
            m_port = port;
	        m_modeController = modeController;
	        m_modeController.EditorModeChanged += ModeControllerEditorModeChanged;

            m_scribbleFunctions = scribbles;

			CreateAndAssignReceiverControls();
        }
        #endregion

	    #region public properties, events

	    public event EventHandler CurrentActiveInsertSlotChanged;
	    public event EventHandler ParamPageInformationChanged;
	    public event EventHandler CurrentInsertsPageChanged;
        public Tuple<int, int> ParamPageInformation
	    {
	        get => m_paramPageInformation;
	        private set
	        {
	            // Reference comparison means an equal but newly created tuple still raises the
	            // event; (0, 0) assigned twice notifies twice.
	            if (!ReferenceEquals(m_paramPageInformation, value))
	            {
	                m_paramPageInformation = value;
	                ParamPageInformationChanged?.Invoke(this, EventArgs.Empty);
	            }
	        }
	    }

	    public InsertsPage CurrentInsertsPage
	    {
	        get => m_currentInsertsPage;
	        private set
	        {
                if (value != m_currentInsertsPage)
	            {
                    m_currentInsertsPage = value;
	                CurrentInsertsPageChanged?.Invoke(this, EventArgs.Empty);
	            }
	        }
	    }

        public int CurrentActiveInsertSlot
	    {
	        get => m_currentActiveInsertSlot;
	        private set
	        {
	            if (value != m_currentActiveInsertSlot)
	            {
	                m_currentActiveInsertSlot = value;
	                CurrentActiveInsertSlotChanged?.Invoke(this, EventArgs.Empty);
	            }
	        }
	    }
	    #endregion

		#region private methods

		private void CreateAndAssignReceiverControls()
	    {
            // indexes 1-4 are the upper scribbles, 5-8 the lower scribbles
            for (int i = 1; i <= 8; i++)
            {
                // Indices 1-4 map to upper controls 1-4, and indices 5-8 map to lower controls
                // 1-4.
                var isUpper = i < 5;
                var index = isUpper ? i : i - 4;

                var scribbleControl = new EventAssignerControl($"ScribReceiver.{(isUpper ? "Upper" : "Lower")}", AssignerRegularity.Either, m_port, index);
                if (isUpper)
                {
                    scribbleControl.DisplayChanged += UpperScribbleCtrlDisplayChanged;
                }
                else
                {
                    scribbleControl.DisplayChanged += LowerScribbleCtrlDisplayChanged;
                }

                // Each control is bound to the label function with the combined index 1-8, while
                // the control itself uses the 1-4 index within its row.
                Assigner.TheAssigner.AssignById(scribbleControl.Id, new FunctionId($"CsLabel{i}", AssignerRegularity.Either, m_port, 0));
            }
	    }

        // scribble text received
        // indexes are 1-8 starting from the left
        // 1: Scribble 1A     5: Scribble 1B
        // 2: Scribble 2A     6: Scribble 2B
        // 3: Scribble 3A     7: Scribble 3B
        // 4: Scribble 4A     8: Scribble 4B
        private void UpperScribbleCtrlDisplayChanged(object sender, ValueEventArgs e)
        {
            try
            {
                // get the assigner control
                if (sender is EventAssignerControl ctrl && e is TextValueEventArgs textEvent)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, $"UpperScribbleCtrlDisplayChanged index {ctrl.Index} {textEvent.TxtValue} {m_modeController.EditorMode}");
                    // Special messages are checked before anything else, so while one is showing
                    // the scribble text bypasses caching and parameter handling.
                    if (ShouldSendTextToSpecialMessageLocation(textEvent.TxtValue, ctrl.Index, false))
                    {
                        BuildAndDisplaySpecialMessage(textEvent.TxtValue, ctrl.Index, false);
                    }
	                else if(ReceivingCachedPluginSlotInfo(textEvent.TxtValue, ctrl.Index))
                    {
                        // Index 4 is the last upper segment, so the cache is displayed and caching
                        // stops only there; indices 1-3 only collect text.
                        if (ctrl.Index == 4)
                        {
                            DisplayCachedPluginNameAndSlotInfo();
                            m_receivingCachedPluginSlotInfo = false;
                        }
	                }
	                else if (m_modeController.EditorMode == EditAssignMode.Param)
	                {
	                    m_scribbleFunctions.SetUpperParameterString(textEvent.TxtValue, ctrl.Index);
	                }
                    else if(m_modeController.EditorMode == EditAssignMode.Insert)
                    {
                        CheckForStartOfInsertInfoMessage(textEvent.TxtValue, ctrl.Index);
                    }
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, $"UpperScribbleCtrlDisplayChanged threw {ex}");
                // The error is traced and then rethrown, so exceptions still reach whoever raised
                // the display event.
                throw;
            }
        }

        private void LowerScribbleCtrlDisplayChanged(object sender, ValueEventArgs e)
        {
            try
            {
                // get the assigner control
                if (sender is EventAssignerControl ctrl && e is TextValueEventArgs textEvent)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, $"LowerScribbleCtrlDisplayChanged index {ctrl.Index} {textEvent.TxtValue} {m_modeController.EditorMode}");
                    if (ShouldSendTextToSpecialMessageLocation(textEvent.TxtValue, ctrl.Index, true))
                    {
                        BuildAndDisplaySpecialMessage(textEvent.TxtValue, ctrl.Index, true);
                    }
                    else if(!m_modeController.InsertModeActiveOrPending)
                    {
                        m_scribbleFunctions.SetLowerParameterString(textEvent.TxtValue, ctrl.Index);
                    }
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, $"LowerScribbleCtrlDisplayChanged threw {ex}");
                throw;
            }
        }

        /// <summary>
        /// When in insert mode, upper scribble 1 indicates which inserts page we're looking at.
        /// When we're switching pages, we clear the cached strings so we don't display
        ///  old data when we switch pages
        /// </summary>
        /// <param name="txtValue">string we got on upper1 scribble</param>
        /// <param name="index">index. 1 = upper 1</param>
        private void CheckForStartOfInsertInfoMessage(string txtValue, int index)
        {
            if (index == 1)
            {
                var insertTextTrimmed = txtValue.Trim();
                bool isInserts1Thru4 = insertTextTrimmed.Equals("Insert 1-4", StringComparison.Ordinal);
                bool isInsert5 = insertTextTrimmed.Equals("Insert 5", StringComparison.Ordinal);
                if (isInserts1Thru4 || isInsert5)
                {
                    // Only the two exact page labels reset the insert state; any other text on
                    // upper index 1 leaves the page, slot and param info unchanged.
                    CurrentInsertsPage = isInserts1Thru4 ? InsertsPage.InsertsOneToFour : InsertsPage.InsertFive;
                    s_trace.TraceEvent(TraceEventType.Information, 0, $"CheckForStartOfInsertInfoMessage got DAW-sent inserts page \"{CurrentInsertsPage}\"");
                    m_scribbleFunctions.ClearUpperAndLowerParameterStrings();
                    // Zero means no active slot, because valid slots are 1-5.
                    CurrentActiveInsertSlot = 0;
                    // A new tuple instance is needed to raise the change event, since the setter
                    // compares references, not values.
                    ParamPageInformation = new Tuple<int, int>(0, 0);
                }
            }
        }

        /// <summary>
        /// Determines when we're switching back to the main page after an insert
        /// is selected (ie, when we should show data about that plugin instance)
        ///
        /// The DAW takes a while to push out the scribble data for the selected, which we push out
        ///  immediately (for speed) but we need to put it somewhere we can find it.
        /// It seems to flip though the defaults several time before they're actually set,
        ///  and storing those as well just messes things up.
        ///
        /// The latter _part_ of the change sequence is usually the correct text, so we cache the latter half
        ///  until a local index that signifies we've sent it all.
        ///
        /// Also, sending the names on command is super-important because if the user scrolls down, we want to
        ///  be able to display the first plugin when going back to the main insert page.
        /// </summary>
        /// <param name="text">text received</param>
        /// <param name="index">index of display</param>
        /// <returns>true if we're receiving a large scribble message and need to cache the string</returns>
        private bool ReceivingCachedPluginSlotInfo(string text, int index)
        {
            s_trace.TraceEvent(TraceEventType.Information, $"CachingPluginSlotInfo called with '{text}' at index {index}");

            // if we're a being sent a sequence whose first string starts with page
            // that's an indicator that the next (well, last) string is the one we want to
            // display in the editor panel area of the LCD
            if (index == 1 && text.StartsWith("Page ", StringComparison.Ordinal) && text.Contains("/"))
            {
                s_trace.TraceEvent(TraceEventType.Information, $"CachingPluginSlotInfo called. Started caching with '{text}'");
                m_receivingCachedPluginSlotInfo = true;
                // The cache is reset before appending so that segments from an earlier, unfinished
                // sequence are not mixed into this one.
                m_selectedPluginNameAndSlotInfo = string.Empty;

                // take the chance to update variable param page info if we're on this page
                SetPageInformationFromScribble(text);
            }
            else if (m_receivingCachedPluginSlotInfo)
            {
                // append the info
                m_selectedPluginNameAndSlotInfo += text;
            }

            return m_receivingCachedPluginSlotInfo;
        }

        /// <summary>
        /// Sets parameter page information based on the display text
        ///  sends the page text to lower zone 8
        /// </summary>
        /// <param name="pageInfoStr">param page info string</param>
        private void SetPageInformationFromScribble(string pageInfoStr)
        {
            // Keeps only the first 10 characters; a page string shorter than 10 throws
            // ArgumentOutOfRangeException here, which reaches the display handler's catch and is
            // rethrown.
            pageInfoStr = pageInfoStr.Substring(0, 10);
            s_trace.TraceEvent(TraceEventType.Information, $"SetPageInformation sent text '{pageInfoStr}' to fn");
            m_scribbleFunctions.SetLowerParameterString(pageInfoStr, 8);

            // do the split on a 5-char length
            string pageVals = pageInfoStr.Substring(5, 5);
            // get page index for the current variable param
            // format is x/y where x is our var index and y is the number of pages
            string[] pageInfo = pageVals.Split('/');
            int page = 0, pageOf = 0;
            // Short-circuiting means a failed parse of the first part leaves pageOf at 0, and a
            // failed second parse can leave page set while pageOf is 0.
            if ((pageInfo.Length == 2) && int.TryParse(pageInfo[0], out page) && int.TryParse(pageInfo[1], out pageOf))
            {
                s_trace.TraceEvent(TraceEventType.Information, $"SetPageInformation got {page} and {pageOf}");
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"SetPageInformation encountered bad string data {pageVals}");
            }
            // Published even when parsing failed, so listeners may receive a partial value such as
            // (2, 0) or (0, 0).
            ParamPageInformation = new Tuple<int, int>(page, pageOf);
        }

        /// <summary>
        /// Displays the cached plugin name and slot information
        /// These plugins' depths are very variable
        ///  *_ß ßß@*100%Cd ßßß1
        ///  *_Summit Audio Two Bu@*100%Cd ßßß2
        ///  *_Inflator ßßßßßßßßßßßßß*100%Cd ßßß3
        /// </summary>
        private void DisplayCachedPluginNameAndSlotInfo()
        {
            s_trace.TraceEvent(TraceEventType.Information, $"DisplayCachedPluginNameAndSlotInfo called with {m_selectedPluginNameAndSlotInfo}");
            // Only an exact 30-character cache is used: 23 characters of plugin name followed by 7
            // of slot and depth. Any other length discards the cached text without changing the
            // display or the slot.
            if (m_selectedPluginNameAndSlotInfo.Length == 30)
            {
                // get slot # and depth info separated from the bulk string
                string slotDepthStr = m_selectedPluginNameAndSlotInfo.Substring(23, 7).Trim();
                // plugin name string is the "leftover"
                string pluginNameStr = m_selectedPluginNameAndSlotInfo.Substring(0, 23).Trim();
                // The name is abbreviated to 16 characters only after trimming, so trailing
                // padding does not count against the limit.
                if (pluginNameStr.Length > 16)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, $"DisplayCachedPluginNameAndSlotInfo plugin name string {pluginNameStr} is too long, shortening to QuanoViaManager.TopStringMaxLength chars!");
                    pluginNameStr = pluginNameStr.Abbreviate(16);
                }

                // Force the names to upper zone in this case ONLY
	            m_scribbleFunctions.SetUpperParameterString(pluginNameStr, 5);
                m_scribbleFunctions.SetUpperParameterString(slotDepthStr, 6);

                // update slot #
                UpdateSlotNumberFromInfoString(slotDepthStr);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"DisplayCachedPluginNameAndSlotInfo did not find the correct length cached info string");
            }
        }

        /// <summary>
        /// Updates the current slot number based a practical slot info string
        /// expects a string in format "d  Sln" where d is the plugin tail length and
        /// n is the current slot index. do some validation before we assume we've gotten the
        /// right data.
        /// </summary>
        /// <param name="slotInfoStr"></param>
        private void UpdateSlotNumberFromInfoString(string slotInfoStr)
        {
            char[] strChars = slotInfoStr.ToCharArray();
            // The slot text must still be exactly 7 characters after trimming, and the slot digit
            // sits at position 5, so any leading or trailing space in the field makes this check
            // fail and the slot is left unchanged.
            if ((strChars.Length == 7) && char.IsDigit(strChars[5]))
            {
                int slotIndex = (int)char.GetNumericValue(strChars[5]);
                // Only slots 1-5 are accepted; a 0 or a digit above 5 is ignored, and the earlier
                // value stays in place.
                if (slotIndex > 0 && slotIndex <= 5)
                {
                    s_trace.TraceEvent(TraceEventType.Information, $"UpdateSlotNumberFromInfoString setting CurrentActiveInsert to {slotIndex}");
                    CurrentActiveInsertSlot = slotIndex; // 1-5
                }
            }
        }

        private bool ShouldSendTextToSpecialMessageLocation(string text, int index, bool isLowerMessage)
        {
            bool showInInsertPage = m_scribbleFunctions.IsShowingSpecialMessages;

            // the first segment decides whether a special message starts
            if (index == 1)
            {
                // The state is re-evaluated only on index 1; for indices 2-4 the flag from the
                // last index-1 segment carries over, so a whole four-segment group follows the
                // decision made by its first segment.
                showInInsertPage = PluginMessageUtils.TextIsPartOfSpecialMessage(text, index, isLowerMessage);

                // if we're showing a special message, set the I/O page page info displays to sensible defaults
                if (showInInsertPage && !isLowerMessage)
                {
                    // The accumulator is reset only when an upper group starts. Lower segments
                    // append to the lower part left from the previous message until the next upper
                    // start.
                    m_specialMessage.Clear();
                    ParamPageInformation = new Tuple<int, int>(0, 0);
                }
            }

            // tell the scribble manager to preview special messages or not
            // Real-estate is sparse.
            // if we see one or more segments that indicate we're in a special message state, we go for it
            m_scribbleFunctions.SetIsShowingSpecialMessages(showInInsertPage);

            // Returns the value as read back from the scribble functions after setting it, rather
            // than the local flag.
            return m_scribbleFunctions.IsShowingSpecialMessages;
        }

        /// <summary>
        /// If we're receiving special messages, they're sent in segments
        /// <see cref="PluginMessageUtils"/>
        /// Upper and lower sections are different
        /// we accumulate the parts and attempt to build a sensible complete message every time we get the last segment (4)
        /// </summary>
        /// <param name="text">the segment's string value</param>
        /// <param name="index">the ordinal position of the segment. 4 is last always</param>
        /// <param name="isLower">true if this is a lower-part segment</param>
        private void BuildAndDisplaySpecialMessage(string text, int index, bool isLower)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, $"BuildAndDisplaySpecialMessage called with {text} {index} islower={isLower}");

            m_specialMessage.AddSectionToUpperOrLower(text, isLower);


            // if it's the last segment
            if (index == 4)
            {
                // Used only for tracing; the display decisions below use the upper and lower parts
                // separately.
                var theMessage = m_specialMessage.UpperMesssageString + m_specialMessage.LowerMesssageString;
                string upperMessage, lowerMessage;
                bool hasFullUpperMessage = PluginMessageUtils.TryGetCompleteFormattedUpperMessage(m_specialMessage.UpperMesssageString, out upperMessage);
                // The lower message is formatted using the upper result, so it depends on the
                // upper part having been gathered first.
                bool hasFullLowerMessage = PluginMessageUtils.TryGetCompleteFormattedLowerMessage(m_specialMessage.LowerMesssageString, upperMessage, out lowerMessage);

                s_trace.TraceEvent(TraceEventType.Information, 0, $"BuildAndDisplaySpecialMessage got \"{theMessage}\" upper={hasFullUpperMessage} lower={hasFullLowerMessage}");

                if (!isLower)
                {
                    // An upper-only message is shown as soon as its last upper segment arrives;
                    // any other upper message waits for the lower group to complete it.
                    if (hasFullUpperMessage && PluginMessageUtils.IsMessageDisplayedOnUpperScribbleOnly(m_specialMessage.UpperMesssageString))
                    {
                        DisplaySpecialMessageOnLcd(upperMessage); // don't wait for the lower string
                    }
                }
                else if (hasFullLowerMessage)
                {
                    DisplaySpecialMessageOnLcd(lowerMessage);
                }
            }
        }

        private void DisplaySpecialMessageOnLcd(string message)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "DisplaySpecialMessageOnLcdLowerZone called with \"{0}\"", message);

            m_scribbleFunctions.SetNewSpecialMessageText(message);
        }

        private void ModeControllerEditorModeChanged(object sender, EventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, $"ModeControllerEditorModeChanged. now {m_modeController.EditorMode}");

            // turn on the red light during a mode change. The light will go off after the new
            // values are sent, which is when the insert variable strings update is complete.
            m_scribbleFunctions.UpperZoneTextEnabledFunction.SendLedStatusToDisplays(m_modeController.EditorMode == EditAssignMode.Param ? LedStatus.Flashing : LedStatus.On);

            if (m_modeController.EditorMode == EditAssignMode.Insert)
            {
               // Clearing on entry to insert mode stops parameter strings from the previous mode
               // staying on the display.
               m_scribbleFunctions.ClearUpperAndLowerParameterStrings();
            }
        }
		#endregion
	}

    /// <summary>
    /// Accumulates special message texts.
    /// </summary>
    public class SpecialMessageWrapper
    {
        public SpecialMessageWrapper()
        {
            Clear();
        }

        public string UpperMesssageString { get; private set; }
        public string LowerMesssageString { get;  private set; }

        public void Clear()
        {
            UpperMesssageString = string.Empty;
            LowerMesssageString = string.Empty;
        }

        public void AddSectionToUpperOrLower(string section, bool isLower)
        {
            if(isLower)
            {
                LowerMesssageString += section;
            }
            else
            {
                UpperMesssageString += section;
            }
        }
    }

    public enum InsertsPage
    {
        InsertsOneToFour, // 0
        InsertFive        // 1
    }
}

namespace PRIRORA.ControlRoomCore.Daw.HuiPluginEditor
{
    public enum EditAssignMode
    {
        Insert, // effects/plugins
        Param,
        /// <summary>
        /// The DAW's Insert/Param key lit: the parameters of the insert being edited.
        /// </summary>
        Assign = Param,
    }
}
