/*
 * Mirrors the channel selection reported for one virtual MIDI port onto the shared HUI automation
 * switches, using the device name "UF8". A SelectedChannelListControl raises an event on each
 * selection change. The handler then sends a switch request for every channel of the port to the
 * HuiAutomationStateSetters singleton. That singleton must already have "UF8" registered and its
 * controls created, or the request throws.
 */
using System.Diagnostics;
using System.Linq;

using PRIRORA.ControlRoomCore.Daw.SelectionManagement.SelectionState;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw.SelectionManagement.AutomationMode
{
    public class AutomationSwitchStateSync
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AutomationSwitchStateSync", SourceLevels.Information);

        private readonly int m_portRegular;
        private readonly SelectedChannelListControl m_selectedChannelList;

        public AutomationSwitchStateSync(
            int portRegular)
        {
            m_portRegular = portRegular;
            m_selectedChannelList =
                new SelectedChannelListControl(
                    "AutomationMode.SelectedChannels",
                    AssignerRegularity.VirtualMidiPort,
                    portRegular);
            m_selectedChannelList.SelectedChannelsChanged += OnSelectedChannelListChanged;
        }

        private void OnSelectedChannelListChanged(object sender, IntListValueEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                "OnSelectedChannelListChanged to \"{0}\" for port {1}",
                m_selectedChannelList.CurrentlySelectedChannels.AsString(),
                m_portRegular);
            SyncAutomationSwitchesToSelection();
        }

        private void SyncAutomationSwitchesToSelection()
        {
            var switchSetter = Singleton<HuiAutomationStateSetters>.Instance;
            // Every channel of the port gets a request, so deselected channels send off and
            // withdraw this device's hold on their switch.
            foreach (int chan in m_portRegular.GetPerDawChanRegularsForDawControlMidiPort())
            {
                switchSetter.RequestSetSwitchState("UF8", chan, m_selectedChannelList.CurrentlySelectedChannels.Contains(chan));
            }
        }
    }
}
