/*
 * Keeps the registry of device tests and the "DeviceTest" command level, through which an operator
 * enables at most one test at a time. Construction adds that level to the shared interpreter and
 * fills it with Info, Enable and Disable. Devices join the registry through AddDeviceTestCommands.
 * Enable looks a device up by name and activates it under the same level, and Disable deactivates
 * it and clears the active slot.
 */
using System;
using System.Collections.Generic;

using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;

namespace ControlRoomCore.DeviceTest
{
    public class DeviceTestCommandsManager : Singleton<DeviceTestCommandsManager>
    {
        public DeviceTestCommandsManager()
        {
            // The level is stored in the field and added to the interpreter in one expression, and
            // AddCommands then fills that same instance.
            Singleton<Interp>.Instance.AddCmd(m_testModeCmdLevel = new CmdLevel("DeviceTest", "Automated Function Test Manager"));
            AddCommands();
        }

        public void AddDeviceTestCommands(DeviceTestCommands deviceTest)
        {
            // Names are compared exactly. A second device with a name already taken is logged and
            // not added, so Enable only ever finds the first device with that name.
            bool exists = m_registeredTests.Exists(tm => tm.NameId == deviceTest.NameId);
            if (!exists)
            {
                m_registeredTests.Add(deviceTest);
            }
            else
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "AddDeviceTestCommands Device " + deviceTest.NameId + " already exists.");
            }
        }

        #region Commands
        private void AddCommands()
        {
            // Info. - show available tests and selected test state.
            m_testModeCmdLevel.AddCmd(new Cmd("Info", "Lists available devices and shows any current active device test.", InfoCmd));

            m_testModeCmdLevel.AddCmd(new Cmd("Enable", "Enable a device test.", EnableCmd, new MandatoryArgument("DeviceName", "Name of device test to enable.")));
            m_testModeCmdLevel.AddCmd(new Cmd("Disable", "Disable the current device test.", DisableCmd));
        }
        private void InfoCmd()
        {
            if (m_activeTestInstance != null)
            {
                Console.WriteLine($"Active test: {m_activeTestInstance}");
            }

            Console.WriteLine($"{m_registeredTests.Count} Device tests registered.");
            foreach (DeviceTestCommands dev in m_registeredTests)
            {
                Console.WriteLine($"Device Test: {dev}");
            }
        }
        private void EnableCmd(UserArgumentValues args)
        {
            bool validId = args.GetValueForArgument("DeviceName", out string newTestName);
            if (!validId)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "No valid device test name supplied.");
                return;
            }

            // Only one test may be active at a time. Enabling while a test is active, even the
            // same one, is refused and logged, so Disable has to come first.
            if (m_activeTestInstance == null)
            {
                DeviceTestCommands newInst = m_registeredTests.Find(t => t.NameId == newTestName);
                if (newInst != null)
                {
                    // The slot is set before activation, and the device's own level then appears
                    // under "DeviceTest" next to Info, Enable and Disable.
                    m_activeTestInstance = newInst;
                    m_activeTestInstance.SetActiveState(true, m_testModeCmdLevel);
                }
                else
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "Error: No registered test with name " + newTestName);
                }
            }
            else
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "Error: cannot activate " + newTestName + ", test " + m_activeTestInstance.NameId + " already active.");
            }
        }
        private void DisableCmd()
        {
            if (m_activeTestInstance != null)
            {
                // Removes the device's level from the same parent it was added to, then clears the
                // slot so that another test can be enabled.
                m_activeTestInstance.SetActiveState(false, m_testModeCmdLevel);
                m_activeTestInstance = null;
                return;
            }
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "There is no test active.");
        }
        #endregion

        private readonly CmdLevel m_testModeCmdLevel;
        private DeviceTestCommands m_activeTestInstance;
        private readonly List<DeviceTestCommands> m_registeredTests = new List<DeviceTestCommands>();
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DeviceTestCommandsManager", System.Diagnostics.SourceLevels.Information);
    }
}
