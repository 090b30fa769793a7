/*
 * Translates SelectAssignMode values to and from text and sorts them into groups. Each mode has a
 * short scribble label, as read from the surface, and a longer user-facing string. The label table
 * is reversed once at type initialisation so scribble text can be parsed back into a mode. The
 * predicates group modes as pan, send bus, flip, unsupported or intercancelling for callers such
 * as the Select-Assign converter and the name generators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    public static class SelectAssignModeEx
    {
        /// <summary>
        /// The labels are all distinct, so reversing this table loses no mode.
        /// </summary>
        static readonly Dictionary<SelectAssignMode, string> s_modeToLabel = new Dictionary<SelectAssignMode, string>
        {
            { SelectAssignMode.Blank, ""}, 
            { SelectAssignMode.Pan, "Pan"}, 
            { SelectAssignMode.PanR, "PanR"}, 
            { SelectAssignMode.SendA, "SndA"}, 
            { SelectAssignMode.SendB, "SndB"}, 
            { SelectAssignMode.SendC, "SndC"}, 
            { SelectAssignMode.SendD, "SndD"}, 
            { SelectAssignMode.SendE, "SndE"}, 
            { SelectAssignMode.Assign, "ASGN"}, 
            { SelectAssignMode.Flip, "FLIP"}, 
            { SelectAssignMode.Default, "DFLT"},
            { SelectAssignMode.Input, "Inp"},
            { SelectAssignMode.Output, "Out"}
        };

        /// <summary>
        /// These strings are only ever output; just the labels above are parsed back, e.g. the
        /// label "SndA" rather than "Send A".
        /// </summary>
        static readonly Dictionary<SelectAssignMode, string> s_modeToUiString = new Dictionary<SelectAssignMode, string>
        {
            { SelectAssignMode.Blank, ""}, 
            { SelectAssignMode.Pan, "Pan"}, 
            { SelectAssignMode.PanR, "Pan R"}, 
            { SelectAssignMode.SendA, "Send A"}, 
            { SelectAssignMode.SendB, "Send B"}, 
            { SelectAssignMode.SendC, "Send C"}, 
            { SelectAssignMode.SendD, "Send D"}, 
            { SelectAssignMode.SendE, "Send E"}, 
            { SelectAssignMode.Assign, "Assign"}, 
            { SelectAssignMode.Flip, "FLIP"}, 
            { SelectAssignMode.Default, "Default"},
            { SelectAssignMode.Input, "Input"},
            { SelectAssignMode.Output, "Output"}
        };

        /// <summary>
        /// IsSendBus is true only for these five modes.
        /// </summary>
        static readonly SelectAssignMode[] s_sendModes = new[]
        {
            SelectAssignMode.SendA, SelectAssignMode.SendB, SelectAssignMode.SendC,SelectAssignMode.SendD, SelectAssignMode.SendE
        };

        /// <summary>
        /// Every declared value, built once in the order Enum.GetValues returns them, which is
        /// sorted by numeric value.
        /// </summary>
        public static IReadOnlyList<SelectAssignMode> AllSelectAssignModes { get; } = 
            Enum.GetValues(typeof (SelectAssignMode)).Cast<SelectAssignMode>().ToList();

        /// <summary>
        /// Must stay below s_modeToLabel: static initialisers run in text order, so above it the
        /// table would still be null.
        /// </summary>
        static readonly Dictionary<string, SelectAssignMode> s_labelToMode =
            DictionaryHelperFunctions.MakeReverseLookup(s_modeToLabel, true);

        /// <summary>
        /// Input, Output and Assign still have labels and strings but are reported as unsupported.
        /// </summary>
        public static bool IsUnsupportedMode(this SelectAssignMode selectAssignMode)
        {
            return selectAssignMode == SelectAssignMode.Input
                   || selectAssignMode == SelectAssignMode.Output
                   || selectAssignMode == SelectAssignMode.Assign;
        }

        public static bool IsValid(this SelectAssignMode selectAssignMode)
        {
            return selectAssignMode != SelectAssignMode.Blank;
        }

        /// <summary>
        /// Every mode but Default is intercancelling; e.g. SendB gives true, Default gives false.
        /// </summary>
        public static bool IsIntercancellingMode(this SelectAssignMode selectAssignMode)
        {
            return selectAssignMode != SelectAssignMode.Default;
        }

        public static bool IsSendBus(this SelectAssignMode selectAssignMode)
        {
            return s_sendModes.Contains(selectAssignMode);
        }

        public static bool IsPan(this SelectAssignMode selectAssignMode)
        {
            return selectAssignMode == SelectAssignMode.Pan
                   || selectAssignMode == SelectAssignMode.PanR;
        }

        public static bool IsFlip(this SelectAssignMode selectAssignMode)
        {
            return selectAssignMode == SelectAssignMode.Flip;
        }

        public static bool TryGetModeFromScribbleText(string text, out SelectAssignMode selectAssignMode)
        {
            // e.g. "SndC" yields SendC and true; the UI form "Send C" yields Blank and false.
            if (s_labelToMode.ContainsKey(text))
            {
                selectAssignMode = s_labelToMode[text];
                return true;
            }
            selectAssignMode = SelectAssignMode.Blank;
            return false;
        }

        public static string ToUserString(this SelectAssignMode mode)
        {
            string displayText;
            if (s_modeToUiString.TryGetValue(mode, out displayText))
            {
                return displayText;
            }
            // Modes absent from the UI table give an empty string, the same text as Blank.
            return "";
        }
    }
}
