/*
 * Combines automation switch requests from several named devices into one send-only control per
 * channel strip. Devices first register their names. CreateAndAssignControls then builds one
 * SwitchStateData for each DAW channel of every virtual MIDI port and assigns it to that channel's
 * "AutoSw" function. RequestSetSwitchState passes each device's on or off request to the matching
 * SwitchStateData, and a channel's switch stays pressed while at least one device holds it on.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw.SelectionManagement.AutomationMode
{
    public class HuiAutomationStateSetters : Singleton<HuiAutomationStateSetters>
    {
        private readonly object m_lock = new object();
        private readonly List<string> m_registereDeviceNames = new List<string>();
        private readonly Dictionary<int,SwitchStateData> m_switchData = new Dictionary<int, SwitchStateData>();

        public void RegisterDeviceNameForRequests(string devName)
        {
            lock(m_lock)
            {
                if (m_registereDeviceNames.Contains(devName))
                {
                    throw new InvalidOperationException("Cannot register device name "+devName+" twice");
                }
                m_registereDeviceNames.Add(devName);
            }
        }

        public void CreateAndAssignControls()
        {
            foreach (int regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.VirtualMidiPort))
            {
                foreach (int chan in regular.GetPerDawChanRegularsForDawControlMidiPort())
                {
                    // Dictionary.Add throws on a repeated key, so calling this method twice, or
                    // getting the same channel from two ports, raises an ArgumentException.
                    m_switchData.Add(chan, new SwitchStateData(chan));
                }
            }
        }

        public void RequestSetSwitchState(string devName, int chan, bool switchIsOn)
        {
            lock (m_lock)
            {
                SwitchStateData stateData;
                // An unregistered name or a channel not built by CreateAndAssignControls both lead
                // to the exception below, so requests made before that setup fail.
                if (m_registereDeviceNames.Contains(devName) && m_switchData.TryGetValue(chan, out stateData))
                {
                    stateData.RequestSetState(devName,switchIsOn);
                }
                else
                {
                    throw new InvalidOperationException(string.Format("Bad channel {0} or device name {1}", chan, devName));
                }
            }
        }

        private class SwitchStateData
        {
            private readonly SendOnlyAssignerControl m_control;
            private readonly HashSet<string> m_deviceSwitchRequests = new HashSet<string>();

            public SwitchStateData(int chan)
            {
                m_control = new SendOnlyAssignerControl(
                    "HuiAutoStateSetter",
                    AssignerRegularity.ChannelStrip,
                    chan);
                
                Assigner.TheAssigner.AssignById(
                    m_control.Id, 
                    new FunctionId(
                        "AutoSw",
                        AssignerRegularity.ChannelStrip,
                        chan));
            }

            /// <summary>
            /// HashSet Add and Remove ignore repeats, so each device counts at most once. For
            /// example, UF8 on and UF1 on give Press; UF8 off still gives Press because UF1 holds
            /// it; UF1 off then gives Release.
            /// </summary>
            public void RequestSetState(string devName, bool switchIsOn)
            {
                if (switchIsOn)
                {
                    m_deviceSwitchRequests.Add(devName);
                }
                else
                {
                    m_deviceSwitchRequests.Remove(devName);
                }

                UpdateSwitchState();
            }

            private void UpdateSwitchState()
            {
                // The value is sent on every request, even when it equals the value sent last
                // time.
                m_control.Send(m_deviceSwitchRequests.Count > 0 ? SwitchValueEventArgs.Press : SwitchValueEventArgs.Release);
            }
        }
    }
}
