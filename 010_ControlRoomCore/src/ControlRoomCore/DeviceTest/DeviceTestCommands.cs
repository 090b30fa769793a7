/*
 * Gives a device under test a command level with Set, Get, Info and Monitor commands, which act on
 * a list of named test controls, and lets a caller attach that level under a parent level or
 * detach it. The constructor builds the command level at once, but the derived class's
 * CreateTestControls runs only on the first activation, and that is where it fills the list
 * through RegisterTestControlAndFuncId. Each call to SetActiveState that changes state assigns or
 * unassigns every registered control to its function, adds or removes the command level, and
 * raises IsActiveChanged. The commands find controls by name, so each control name is kept only
 * once.
 */
using System;
using System.Collections.Generic;
using PRIRORA.Severity;
using PRIRORA.CmdInterp;

namespace ControlRoomCore.DeviceTest
{
    public abstract class DeviceTestCommands
    {
        public string NameId { get; }
        public bool IsActive { get; private set; }

        /// <summary>
        /// Holds this device's four commands from construction on, but the interpreter reaches it
        /// only while the level is added to a parent, which happens during activation.
        /// </summary>
        protected CmdLevel DeviceCommandsRootLevel { get; }

        protected DeviceTestCommands(string deviceName)
        {
            NameId = deviceName;

            // The trace source name is the device name with "DeviceTest" appended, so a device
            // named "PRIRORA12" traces under "PRIRORA12DeviceTest".
            m_trace = new SeverityTraceSource(NameId + "DeviceTest", System.Diagnostics.SourceLevels.Information);

            DeviceCommandsRootLevel = new CmdLevel(NameId, NameId + " Test Commands");
            // Runs inside the base constructor, before any derived constructor body, and only adds
            // commands to the level, so it needs no derived state.
            AddCommands();
        }

        public void SetActiveState(bool isActive, CmdLevel parentCmdLevel)
        {
            // A repeated request, such as disabling a test that is already inactive, is logged as
            // an error and changes nothing, and no event is raised.
            if (IsActive == isActive)
            {
                m_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, string.Format("SetActiveState: state is already {0}", isActive));
                return;
            }

            IsActive = isActive;
            if (IsActive)
            {
                // Controls are created once, on the first activation, and are kept after
                // deactivation, so enabling the test again reuses the same registrations.
                if (!m_controlsCreated)
                {
                    CreateTestControls();
                    m_controlsCreated = true;
                }
                parentCmdLevel.AddCmd(DeviceCommandsRootLevel);
            }
            else
            {
                parentCmdLevel.RemoveCmd(DeviceCommandsRootLevel);
            }
            // Runs in both directions, after the level has been added or removed: true binds each
            // control to its function, and false binds it to no function.
            AssignTestControlsAssignments(IsActive);

            m_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, "SetActiveState: test is " + (isActive ? "Active" : "Inactive"));
            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }
        protected abstract void CreateTestControls();

        public event EventHandler IsActiveChanged;

        #region Test Function Data
        /// <summary>
        /// Only pairs added here are reached by the commands and by assignment; a pair whose
        /// control name is already present is logged and dropped, and the first one stays.
        /// </summary>
        protected void RegisterTestControlAndFuncId(TestControlAndFuncId pair)
        {
            bool contained = m_controlFunctionIds.Exists(p => p.ControlName == pair.ControlName);
            if (!contained)
            {
                m_controlFunctionIds.Add(pair);
            }
            else
            {
                m_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, string.Format("Cannot add the pair ID \"{0}\" twice", pair));
            }
        }

        private TestControlAndFuncId GetControlAndFuncIdByControlName(string name)
        {
            // Matches the control name exactly and case-sensitively; when nothing matches it logs
            // and returns null, and every caller skips the null.
            TestControlAndFuncId pair = m_controlFunctionIds.Find(c => c.ControlName == name);
            if (pair == null)
            {
                m_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "GetControlAndFuncIdByControlName Cannot find the control with name \"" + name + "\"");
            }
            return pair;
        }
        private void AssignTestControlsAssignments(bool assign)
        {
            foreach (TestControlAndFuncId testCtrlFn in m_controlFunctionIds)
            {
                testCtrlFn.UpdateAssignment(assign);
            }
        }
        #endregion

        #region Commands
        private void AddCommands()
        {
            // Set passes the whole argument set to the control, and the control reads the "Value"
            // argument itself.
            Cmd setCmd = new Cmd("Set", "Set value of a named test control", SetCmdDelegate, new MandatoryArgument("ControlName", "Control name to set value of."), new MandatoryArgument("Value", "Value to use."));
            DeviceCommandsRootLevel.AddCmd(setCmd);

            Cmd getCmd = new Cmd("Get", "Get value of a named test control", GetCmdDelegate, new MandatoryArgument("ControlName", "Control name to get value of."));
            DeviceCommandsRootLevel.AddCmd(getCmd);

            Cmd infoCmd = new Cmd("Info", "Get info about a named test control", InfoCmdDelegate, new OptionalArgument("ControlName", "Control name to get info from, or if no name supplied, gets info on all controls."));
            DeviceCommandsRootLevel.AddCmd(infoCmd);

            // State is read as a boolean and applied to every registered control at once, not to
            // one named control.
            Cmd monitorCmd = new Cmd("Monitor", "Monitor control value changes", MonCmdDelegate, new MandatoryArgument("State", "Monitor value state."));
            DeviceCommandsRootLevel.AddCmd(monitorCmd);
        }

        private void SetCmdDelegate(UserArgumentValues args)
        {
            if (args.GetValueForArgument("ControlName", out string controlName))
            {
                TestControlAndFuncId testPair = GetControlAndFuncIdByControlName(controlName);
                if (testPair != null)
                {
                    testPair.SetValueFromCmdArgs(args);
                }
            }
            else
            {
                m_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "Set: No control name specified");
            }
        }
        private void GetCmdDelegate(UserArgumentValues args)
        {
            if (args.GetValueForArgument("ControlName", out string controlName))
            {
                TestControlAndFuncId testPair = GetControlAndFuncIdByControlName(controlName);
                if (testPair != null)
                {
                    // Prints the control name with its current display and prepare values through
                    // TestControlAndFuncId.ToString.
                    Console.WriteLine($"{testPair}");
                }
            }
            else
            {
                m_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "Get: No control name specified");
            }
        }
        private void InfoCmdDelegate(UserArgumentValues args)
        {
            if (args.GetValueForArgument("ControlName", out string controlName))
            {
                TestControlAndFuncId testPair = GetControlAndFuncIdByControlName(controlName);
                if (testPair != null)
                {
                    Console.WriteLine(testPair.GetInfoString());
                }
            }
            else
            {
                // With no name given, every registered control is printed; before the first
                // activation the list is empty and nothing is printed.
                foreach (TestControlAndFuncId testCtrlFn in m_controlFunctionIds)
                {
                    Console.WriteLine(testCtrlFn.GetInfoString());
                }
            }
        }
        private void MonCmdDelegate(UserArgumentValues args)
        {
            if (args.GetBoolValueForArgument("State", out bool monitorEnabled))
            {
                foreach (TestControlAndFuncId testCtrlFn in m_controlFunctionIds)
                {
                    testCtrlFn.MonitorValueChanges = monitorEnabled;
                }
            }
            else
            {
                // Reached when State is missing or does not parse as a boolean; every monitoring
                // flag keeps its previous value.
                m_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "Monitor: bad input value.");
            }
        }
        #endregion

        public override string ToString()
        {
            // Counts registered controls, not commands, so it reads "0 command(s)" until the first
            // activation creates them.
            return string.Format("{0}: {1} command(s)", NameId, m_controlFunctionIds.Count);
        }

        private readonly SeverityTraceSource m_trace;
        private readonly List<TestControlAndFuncId> m_controlFunctionIds = new List<TestControlAndFuncId>();
        /// <summary>
        /// Set by the first activation and never cleared afterwards.
        /// </summary>
        private bool m_controlsCreated;
    }
}
