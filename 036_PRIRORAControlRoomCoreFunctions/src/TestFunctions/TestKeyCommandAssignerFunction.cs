/*
 * Test function that holds a list of HID key commands and sends it to displays as
 * KeyCommandValueEventArgs after construction, on key-command input, and on the console
 * AddKeyCommand and ClearKeyCommands commands.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;


namespace PRIRORA.ControlRoomCore.Functions.TestFunctions
{
    public class TestKeyCommandAssignerFunction : TestAssignerFunction
    {
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TestKeyCommandAssignerFunction");

        private static CmdLevel s_keyCommandRootCmdLevel;
        private List<HidKeyCommand> m_keyCommands = new List<HidKeyCommand>();

        public TestKeyCommandAssignerFunction(string name, AssignerRegularity regularity, int regular, int index)
            : base(name, regularity, regular, index)
        {
            InitCommands();
            UpdateOutput();
        }

        private void InitCommands()
        {
            var keyCommandLevel = new CmdLevel($"{Name}_{Regularity}_{Regular}_{Index}", "Key Command test function commands");
            keyCommandLevel.AddCmd(new Cmd("AddKeyCommand", "Sets the key command", AddKeyCommand,
                                      new MandatoryArgument("keyCommand", "An integer representing a HID USB KeyboardKeyCode for a key command"),
                                      new MandatoryArgument("modifiers", "An integer representing a bitfield of modifiers for a key command")));
            keyCommandLevel.AddCmd(new Cmd("ClearKeyCommands", "Clears all key commands for listeners of this function", ClearKeyCommands));

            if (s_keyCommandRootCmdLevel == null)
            {
                // Uses the same Labels name and description as LabelTestAssignerFunction, so
                // key-command sublevels are filed under that level name as well.
                s_keyCommandRootCmdLevel = RootCmdLevel.FindOrAddLevel("Labels", "Access to Label Test Function Commands");
            }

            s_keyCommandRootCmdLevel.AddCmd(keyCommandLevel);
        }

        protected internal override void Input(ValueEventArgs e)
        {
            if (e is KeyCommandValueEventArgs keyCommandValueEventArgs)
            {
                // The list carried by the input replaces the stored one, so later AddKeyCommand
                // and ClearKeyCommands calls act on that list object.
                m_keyCommands = keyCommandValueEventArgs.HidKeyCommandArrayValue;
                UpdateOutput();
            }
        }

        private void AddKeyCommand(UserArgumentValues args)
        {
            // Both integers are cast to the HID enums with no range check, so any int is accepted;
            // the third HidKeyCommand argument is fixed at 0.
            args.GetInt32ValueForArgument("keyCommand", out int keyCommand);
            args.GetInt32ValueForArgument("modifiers", out int modifiers);
            var newKeyCommand = new HidKeyCommand((HidKeyboardModifierKeys)modifiers, (HidKeyboardKeyCode)keyCommand, 0);
            m_keyCommands.Add(newKeyCommand);
            UpdateOutput();
        }

        /// <summary>
        /// Empties the list and sends the empty set, so listeners receive no key commands.
        /// </summary>
        private void ClearKeyCommands(UserArgumentValues args)
        {
            m_keyCommands.Clear();
            UpdateOutput();
        }

        private void UpdateOutput()
        {
            var returnTextValueEventArgs = new KeyCommandValueEventArgs(m_keyCommands);
            SendToDisplays(returnTextValueEventArgs);
        }
    }
}
