/*
 * Test label that keeps one string and pushes it to displays as TextValueEventArgs on
 * construction, on text input and on the console SetText command. Each instance registers its own
 * command level, named from its id parts, under a shared Labels level beneath the base class's
 * TestFunctions level.
 */
using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;


namespace PRIRORA.ControlRoomCore.Functions.TestFunctions
{
    public class LabelTestAssignerFunction : TestAssignerFunction
    {
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("LabelTestAssignerFunction");

        private static CmdLevel s_labelRootCmdLevel;
        private string m_currentString;

        public LabelTestAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string initialCurrentString = "")
            : base(name, regularity, regular, index)
        {
            m_currentString = initialCurrentString;
            InitCommands();
            UpdateOutput();
        }

        private void InitCommands()
        {
            // Name, regularity, regular and index together form the sublevel name, so two labels
            // that differ only in index get separate levels.
            var LabelLevel = new CmdLevel($"{Name}_{Regularity}_{Regular}_{Index}", "Label test function commands");
            LabelLevel.AddCmd(new Cmd("SetText", "Sets the text to display for this label", SetText,
                                      new MandatoryArgument("text", "A new string to use as the text value for this function")));
            LabelLevel.AddCmd(new Cmd("DisplayText", "Display the text for this label", DisplayText));

            // The Labels level is looked up once and cached for every later label; RootCmdLevel is
            // already set, because the base constructor runs before this method.
            if (s_labelRootCmdLevel == null)
            {
                s_labelRootCmdLevel = RootCmdLevel.FindOrAddLevel("Labels", "Access to Label Test Function Commands");
            }

            s_labelRootCmdLevel.AddCmd(LabelLevel);
        }

        protected internal override void Input(ValueEventArgs e)
        {
            if (e is TextValueEventArgs textValueEventArgs)
            {
                m_currentString = textValueEventArgs.TxtValue;
                UpdateOutput();
            }
        }

        private void SetText(UserArgumentValues args)
        {
            args.GetValueForArgument("text", out string text);
            m_currentString = text;
            UpdateOutput();
        }

        private void DisplayText()
        {
            // Prints to the console only; displays are not updated.
            Console.WriteLine(m_currentString);
        }

        private void UpdateOutput()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "About to apply new Label string : {0}", m_currentString);
            var returnTextValueEventArgs = new TextValueEventArgs(m_currentString);
            SendToDisplays(returnTextValueEventArgs);
        }
    }
}
