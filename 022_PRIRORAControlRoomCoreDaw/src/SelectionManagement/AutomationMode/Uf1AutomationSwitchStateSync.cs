/*
 * Lets the UF1 controller hold the automation switch of a layer's first DAW channel while the
 * layer's UF1 shift mode is on. A listener on that channel strip starts unassigned. When the shift
 * LED turns on, the listener is assigned to the channel's DawSel function, and the selection LED
 * it then shows is forwarded as a "UF1" request to HuiAutomationStateSetters. When the shift LED
 * turns off, the listener is assigned to no function, and a prepare event on it withdraws the UF1
 * request.
 */
using System.Linq;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw.SelectionManagement.AutomationMode
{
    public class Uf1AutomationSwitchStateSync
    {
        private readonly EventAssignerControl m_trackOneSelStateListener;

        public Uf1AutomationSwitchStateSync(int layerRegular)
        {
            // Takes the layer's first virtual MIDI port and then that port's first DAW channel;
            // First throws InvalidOperationException if either range is empty.
            int trackOneRegular = LayerToVirtualMidiPortMapper
                .GetVirtualMidiPortRangeForLayerAndRegularity(layerRegular, AssignerRegularity.UfLayer)
                .First()
                .GetPerDawChanRegularsForDawControlMidiPort()
                .First();
            m_trackOneSelStateListener =
                new EventAssignerControl(
                    "HuiTrackOneSelStateListener",
                    AssignerRegularity.ChannelStrip,
                    trackOneRegular);
            m_trackOneSelStateListener.DisplayChanged += DawTrackOneSelListenerCtrlDisplayChanged;
            m_trackOneSelStateListener.PrepareChanged += DawTrackOneSelListenerCtrlPrepareChanged;

            var shiftSwitchListenerControl =
                new EventAssignerControl(
                    "Uf1AutoStateSyncShiftListener",
                    AssignerRegularity.UfLayer,
                    layerRegular);
            shiftSwitchListenerControl.DisplayChanged += ShiftSwitchListenerCtrlDisplayChanged;
            Assigner.TheAssigner.AssignById(
                shiftSwitchListenerControl,
                new FunctionId("Uf1ShiftMode", AssignerRegularity.UfLayer, layerRegular));
        }

        private void DawTrackOneSelListenerCtrlDisplayChanged(object sender, ValueEventArgs e)
        {
            var eventAssignerControl = sender as EventAssignerControl;
            // Events from any other sender type, or with arguments that are not LED values, are
            // ignored.
            if(eventAssignerControl!=null)
            {
                var ledValueEventArgs = e as LedValueEventArgs;
                if(ledValueEventArgs!=null)
                {
                    Singleton<HuiAutomationStateSetters>.Instance.RequestSetSwitchState(
                        "UF1",
                        eventAssignerControl.Regular,
                        ledValueEventArgs.LedStatus == LedStatus.On);
                }
            }
        }

        private void DawTrackOneSelListenerCtrlPrepareChanged(object sender, PrepareEventArgs e)
        {
            var eventAssignerControl = sender as EventAssignerControl;
            if(eventAssignerControl != null)
            {
                // Always requests off, so UF1's hold on the channel is dropped whatever the LED
                // showed before.
                Singleton<HuiAutomationStateSetters>.Instance.RequestSetSwitchState(
                    "UF1",
                    eventAssignerControl.Regular,
                    false);
            }
        }

        private void ShiftSwitchListenerCtrlDisplayChanged(object sender, ValueEventArgs e)
        {
            var ledValueEventArgs = e as LedValueEventArgs;
            if (ledValueEventArgs != null)
            {
                // The listener's own regular is the track-one channel, so the DawSel function
                // targets that same channel strip.
                FunctionId functionId = ledValueEventArgs.LedStatus == LedStatus.On
                    ? new FunctionId("DawSel", AssignerRegularity.ChannelStrip, m_trackOneSelStateListener.Regular)
                    : CommonFunctionIds.NoFunctionId;
                Assigner.TheAssigner.AssignById(m_trackOneSelStateListener, functionId);
            }
        }
    }
}
