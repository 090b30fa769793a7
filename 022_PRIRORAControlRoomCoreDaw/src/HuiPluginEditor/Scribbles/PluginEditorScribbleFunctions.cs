/*
 * Sets out the HUI plugin-editor LCD layout: area lengths, the area numbers valid for each zone,
 * and the DAW message texts to look for. PluginEditorScribbleFunctions creates one readonly string
 * function for each upper area (1 to 6) and each lower area (1 to 5 and 8). It keeps per-area text
 * in three dictionaries. While special messages are shown, the lower areas display the message
 * pieces and the upper areas are blank. Otherwise the stored parameter and V-Pot text is shown,
 * and any mode switch or clear redraws every area.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Daw.HuiPluginEditor.Scribbles
{
    public static class HuiPluginConstants
    {
        public const int IndividualHuiScribbleLen = 10;
        public const int NumScribblesPerBank = 4;
        public const int PageControlStripIndex = 8;
        /// <summary>
        /// A bank of four 10-character HUI areas gives 40 characters.
        /// </summary>
        public const int BankScribbleLen = IndividualHuiScribbleLen * NumScribblesPerBank;
        /// <summary>
        /// One LCD area holds 19 characters.
        /// </summary>
        public const int LcdScribbleLen = 19;

        /// <summary>
        /// Also listed in the partial-message set, so it is matched on its leading part rather than
        /// as a whole line.
        /// </summary>
        private const string DialogOnScreenMsg = "Pro Tools has a dialog onscreen!";
        internal const string PressAnInsertMsg = "Press a channel strip's INSERT switch";
        private const string MustBeCtrllerOneMsg = "HUI must be MIDI Controller #1";
        private const string FixedOrVelSenseModeMsg = "Plug-In controls are now in";

        /// <summary>
        /// Five areas of 19 characters allow special-message text of up to 95 characters.
        /// </summary>
        public static readonly int NumberOfMessageScribbles = 5;

        /// <summary>
        /// The complete upper-line DAW messages that are recognised for display.
        /// </summary>
        public static readonly IReadOnlyList<string> UpperDawMsgsToDisplayMsgs = new List<string>
        {
            "Session closing, please wait...",
            "No Pro Tools session is currently open.",
            DialogOnScreenMsg,
            "Session loading...please wait",
            PressAnInsertMsg,
            MustBeCtrllerOneMsg,
            FixedOrVelSenseModeMsg,
        };

        /// <summary>
        /// The lower-line counterparts, matched the same way as the upper list.
        /// </summary>
        public static readonly IReadOnlyList<string> LowerDawMsgsToDisplayMsgs = new List<string>
        {
            "Enter = OK, F8/Esc = Cancel",
            "to assign an insert.",
            "to assign/edit inserts.",
            "velocity sensitve mode.",
            "fixed mode."
        };

        // we must scan for these instead of usual strings.
        private static readonly List<string> s_upperPartialDawMessages = new List<string>
        {
            DialogOnScreenMsg,
            PressAnInsertMsg,
            MustBeCtrllerOneMsg,
            FixedOrVelSenseModeMsg
        };

        public static readonly HashSet<string> AllUpperPartialMessagesSet =
            new HashSet<string>(s_upperPartialDawMessages);

        /// <summary>
        /// Areas 1 to 4 carry the plugin parameters.
        /// </summary>
        private static readonly HashSet<int> s_pluginParamRegulars = new HashSet<int>()
        {
            1,
            2,
            3,
            4,
        };

        /// <summary>
        /// Area 8 is added to the four parameter areas.
        /// </summary>
        private static readonly HashSet<int> s_pluginEncoderRegulars = new HashSet<int>()
        {
            // all params, plus Track 8 - this Track 8 LCD area is locked to only being used as the plugin page.
            1,
            2,
            3,
            4,
            PageControlStripIndex,
        };

        /// <summary>
        /// Areas 5 and 6 are added to the parameter areas for the upper zone.
        /// </summary>
        private static readonly HashSet<int> s_pluginUpperLcdZoneRegulars = new HashSet<int>()
        {
            // all params, plus the upper LCD messages for both the lower and upper LCD text.
            1,
            2,
            3,
            4,
            5,
            6,
        };

        /// <summary>
        /// Area 5 and area 8 are added to the parameter areas for the lower zone.
        /// </summary>
        private static readonly HashSet<int> s_pluginLowerLcdZoneRegulars = new HashSet<int>()
        {
            // all params, plus the lower LCD messages for both the lower and upper LCD text.
            1,
            2,
            3,
            4,
            5,
            PageControlStripIndex,
        };

        /// <summary>
        /// List views of the sets above. The constructor and the redraw loops iterate over these.
        /// </summary>
        public static readonly IReadOnlyList<int> ValidPluginParamRegulars = s_pluginParamRegulars.ToList();
        public static readonly IReadOnlyList<int> ValidPluginEncoderRegulars = s_pluginEncoderRegulars.ToList();
        public static readonly IReadOnlyList<int> ValidUpperZoneLcdScribbleRegulars = s_pluginUpperLcdZoneRegulars.ToList();
        public static readonly IReadOnlyList<int> ValidLowerZoneLcdScribbleRegulars = s_pluginLowerLcdZoneRegulars.ToList();
    }


    public class PluginEditorScribbleFunctions
    {
        public PluginEditorScribbleFunctions(int portRegular,
                                             ReadonlyLedAssignerFunction showingSpecialPluginMessagesFunction)

        {
            ShowingSpecialPluginMessagesFunction = showingSpecialPluginMessagesFunction;

            foreach (var scribbleId in HuiPluginConstants.ValidUpperZoneLcdScribbleRegulars)
            {
                // Seeding every key with an empty string means UpdateAllScribbles can index the
                // dictionary for every upper area.
                m_upperZonePluginParamStrings[scribbleId] = string.Empty;

                // The areas are made under the names the surfaces' soft keys and text forwarders
                // read them by: the parameter areas as the editor's switch texts (upper) and V-Pot
                // texts (lower), upper 5 and 6 as the plugin name and its insert info, lower 8 as
                // the parameter page.
                var function = new ReadonlyStringAssignerFunction(
                    scribbleId == 5 ? "HuiPluginEditorPluginNameText" :
                    scribbleId == 6 ? "HuiPluginEditorInsertInfoText" : $"HuiPluginEditorSwitchText{scribbleId}",
                    AssignerRegularity.Menu,
                    portRegular,
                    0);
                UpperZoneFunctions.Add(scribbleId, function);
            }

            foreach (var scribbleId in HuiPluginConstants.ValidLowerZoneLcdScribbleRegulars)
            {
                // Both lower dictionaries get the same keys, so the redraw can read either one in
                // either mode.
                m_lowerZoneSpecialMessageStrings[scribbleId] = string.Empty;
                m_lowerZonePluginVPotStrings[scribbleId] = string.Empty;

                // For example, area 3 is HuiPluginEditorVPotText3, area 8 is
                // HuiPluginEditorParamPageText, and area 5 is HuiPluginLowerZone5.
                var function = new ReadonlyStringAssignerFunction(
                    HuiPluginConstants.ValidPluginParamRegulars.Contains(scribbleId) ? $"HuiPluginEditorVPotText{scribbleId}" :
                    scribbleId == HuiPluginConstants.PageControlStripIndex ? "HuiPluginEditorParamPageText" : $"HuiPluginLowerZone{scribbleId}",
                    AssignerRegularity.Menu,
                    portRegular,
                    0);
                LowerZoneFunctions.Add(scribbleId, function);
            }

            // Created here but never driven by this class.
            UpperZoneTextEnabledFunction =
                new ReadonlyLedAssignerFunction("HuiPluginUpperZoneTextEnabled",
                    AssignerRegularity.Menu,
                    portRegular,
                    0);
        }

        public ReadonlyLedAssignerFunction UpperZoneTextEnabledFunction { get; }

        /// <summary>
        /// Receives the On or Off state whenever the special-message mode changes.
        /// </summary>
        public ReadonlyLedAssignerFunction ShowingSpecialPluginMessagesFunction { get; }

        public bool IsShowingSpecialMessages { get; private set; }

        /// <summary>
        /// Does nothing if the mode is unchanged. On a change it blanks the stored message pieces,
        /// redraws every area, and then sends the new state as an LED status.
        /// </summary>
        public void SetIsShowingSpecialMessages(bool showingSpecialMessages)
        {
            if (IsShowingSpecialMessages != showingSpecialMessages)
            {
                IsShowingSpecialMessages = showingSpecialMessages;
                foreach (int scribbleId in HuiPluginConstants.ValidLowerZoneLcdScribbleRegulars)
                {
                    m_lowerZoneSpecialMessageStrings[scribbleId] = string.Empty;
                }

                UpdateAllScribbles();
                ShowingSpecialPluginMessagesFunction.SendLedStatusToDisplays(
                     IsShowingSpecialMessages ? LedStatus.On : LedStatus.Off);
            }
        }

        /// <summary>
        /// Pads the message to 95 characters and cuts it into 19-character pieces for areas 1 to 5.
        /// For example, a 30-character text gives area 1 characters 0 to 18, area 2 characters 19
        /// to 29 plus 8 spaces, and blank areas 3 to 5. Text beyond 95 characters is dropped. The
        /// redraw shows these pieces only while special messages are on.
        /// </summary>
        public void SetNewSpecialMessageText(string newSpecialMessage)
        {
            for (int i = 1; i <= HuiPluginConstants.NumberOfMessageScribbles; ++i)
            {
                int index = i - 1;

                newSpecialMessage = newSpecialMessage.PadRight(
                    HuiPluginConstants.NumberOfMessageScribbles * HuiPluginConstants.LcdScribbleLen);
                m_lowerZoneSpecialMessageStrings[i] = newSpecialMessage.Substring(index * HuiPluginConstants.LcdScribbleLen, HuiPluginConstants.LcdScribbleLen);
            }

            UpdateAllScribbles();
        }

        /// <summary>
        /// Unknown areas are ignored. Text is always stored but shown only outside special-message
        /// mode, and the redraw restores it later.
        /// </summary>
        public void SetUpperParameterString(string text, int scribbleRegular)
        {
            if (m_upperZonePluginParamStrings.ContainsKey(scribbleRegular))
            {
                m_upperZonePluginParamStrings[scribbleRegular] = text;

                if (!IsShowingSpecialMessages)
                {
                    SetUpperZoneFunctionText(m_upperZonePluginParamStrings[scribbleRegular], scribbleRegular);
                }
            }
        }

        /// <summary>
        /// Same rule as the upper setter, applied to the lower zone's V-Pot text, which includes
        /// area 8.
        /// </summary>
        public void SetLowerParameterString(string text, int scribbleRegular)
        {
            if (m_lowerZonePluginVPotStrings.ContainsKey(scribbleRegular))
            {
                m_lowerZonePluginVPotStrings[scribbleRegular] = text;

                if (!IsShowingSpecialMessages)
                {
                    SetLowerZoneFunctionText(m_lowerZonePluginVPotStrings[scribbleRegular], scribbleRegular);
                }
            }
        }

        /// <summary>
        /// Special-message pieces are left as they are, so an active message stays on the lower
        /// zone.
        /// </summary>
        public void ClearUpperAndLowerParameterStrings()
        {
            foreach (int scribbleId in HuiPluginConstants.ValidUpperZoneLcdScribbleRegulars)
            {
                m_upperZonePluginParamStrings[scribbleId] = string.Empty;
            }

            foreach (int scribbleId in HuiPluginConstants.ValidLowerZoneLcdScribbleRegulars)
            {
                m_lowerZonePluginVPotStrings[scribbleId] = string.Empty;
            }

            UpdateAllScribbles();
        }

        private void UpdateAllScribbles()
        {
            // In message mode, area 8 has no piece and so shows its empty entry.
            foreach (int scribbleId in HuiPluginConstants.ValidLowerZoneLcdScribbleRegulars)
            {
                SetLowerZoneFunctionText(
                    (IsShowingSpecialMessages) ? m_lowerZoneSpecialMessageStrings[scribbleId] : m_lowerZonePluginVPotStrings[scribbleId],
                    scribbleId);
            }

            foreach (int scribbleId in HuiPluginConstants.ValidUpperZoneLcdScribbleRegulars)
            {
                // Upper areas get parameter text only while special messages are not shown and are
                // blank otherwise, matching SetUpperParameterString.
                SetUpperZoneFunctionText(
                    IsShowingSpecialMessages ? string.Empty : m_upperZonePluginParamStrings[scribbleId],
                    scribbleId);
            }
        }

        private Dictionary<int, ReadonlyStringAssignerFunction> UpperZoneFunctions { get; } =
            new Dictionary<int, ReadonlyStringAssignerFunction>();

        private Dictionary<int, ReadonlyStringAssignerFunction> LowerZoneFunctions { get; } =
            new Dictionary<int, ReadonlyStringAssignerFunction>();

        /// <summary>
        /// Areas without a function are silently skipped.
        /// </summary>
        private void SetUpperZoneFunctionText(string text, int scribbleIndex)
        {
            if (UpperZoneFunctions.TryGetValue(scribbleIndex, out ReadonlyStringAssignerFunction function))
            {
                function.SendToDisplays(new TextValueEventArgs(text));
            }
        }

        private void SetLowerZoneFunctionText(string text, int scribbleIndex)
        {
            if (LowerZoneFunctions.TryGetValue(scribbleIndex, out ReadonlyStringAssignerFunction function))
            {
                function.SendToDisplays(new TextValueEventArgs(text));
            }
        }

        /// <summary>
        /// Only areas 1 to 5 ever get text, from SetNewSpecialMessageText. Switching modes blanks
        /// them all.
        /// </summary>
        private readonly Dictionary<int, string> m_lowerZoneSpecialMessageStrings = new Dictionary<int, string>();

        private readonly Dictionary<int, string> m_upperZonePluginParamStrings = new Dictionary<int, string>();
        private readonly Dictionary<int, string> m_lowerZonePluginVPotStrings = new Dictionary<int, string>();
    }
}
