/*
 * Collects a source and a destination slot through two networked properties. Running the
 * DragAndDropSlot action sends a PluginPositionChangeValueEventArgs with those slots through
 * EventAssignerControl. The value -1 marks a slot as unset, so both properties must be set before
 * the action does anything. After each send, both are reset to -1, so every drag needs fresh
 * values. A terminal command can also send the event directly with given slots, without going
 * through the properties.
 */
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.LgxProperties;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.LogitonixAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.ViewModels.PluginMixer
{
    public class DragAndDropSlotAssignerControlViewModel : LgxAssignerControlViewModel
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(DragAndDropSlotAssignerControlViewModel), SourceLevels.Information);

        private readonly string m_commandNamePostfix;

        /// <summary>
        /// Marks a slot that has not been set. It is used as the start value and as the reset value
        /// after a drag.
        /// </summary>
        private const int InvalidSlot = -1;

        private LgxProperty<int> SourceSlot { get; }
        private LgxProperty<int> DestinationSlot { get; }

        public DragAndDropSlotAssignerControlViewModel(string commandNamePostfix)
        {
            m_commandNamePostfix = commandNamePostfix;

            AddProperty(SourceSlot = new LgxProperty<int>(), PropertyName.SourceSlot);
            AddProperty(DestinationSlot = new LgxProperty<int>(), PropertyName.DestinationSlot);

            // Starting both at InvalidSlot means the action is refused until both slots have been
            // requested.
            SourceSlot.SetValue(InvalidSlot);
            DestinationSlot.SetValue(InvalidSlot);

            // The set requests store any int unchanged, with no range check. A request of -1 puts
            // the slot back into the unset state.
            SourceSlot.RequestSetDelegate = SourceSlotRequestSetDelegate;
            DestinationSlot.RequestSetDelegate = DestinationSlotRequestSetDelegate;

            AddAction(DragAndDropSlot, ActionName.DragAndDropSlot);

            AddTerminalCommands();
        }

        private void SourceSlotRequestSetDelegate(int newValue)
        {
            SourceSlot.SetValue(newValue);
        }

        private void DestinationSlotRequestSetDelegate(int newValue)
        {
            DestinationSlot.SetValue(newValue);
        }

        public void DragAndDropSlot()
        {
            // If either slot is still unset, nothing is sent and the stored values are left as
            // they are.
            if (SourceSlot.GetValue() == InvalidSlot || DestinationSlot.GetValue() == InvalidSlot)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "Drag and drop operation called with invalid source or destination slot. Set valid source and destination slot first!");
                return;
            }

            // When EventAssignerControl is null, no event is sent, but the trace is still logged
            // and both slots are still reset.
            EventAssignerControl?.Send(new PluginPositionChangeValueEventArgs(SourceSlot.GetValue(), DestinationSlot.GetValue()));

            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Drag and Drop operation called with source slot {SourceSlot.GetValue()} and destination slot {DestinationSlot.GetValue()}.");

            // Reset values to invalid once drag and drop called.
            SourceSlot.SetValue(InvalidSlot);
            DestinationSlot.SetValue(InvalidSlot);
        }

#region lgx:resource 
        /// <summary>
        /// Sends the event with the given slots directly. This bypasses the properties and the
        /// InvalidSlot check and leaves the stored slots unchanged. The terminal command checks the
        /// slot ranges before calling it.
        /// </summary>
        private void TestDragAndDropSlot(int sourceSlot, int destSlot)
        {
            EventAssignerControl?.Send(new PluginPositionChangeValueEventArgs(sourceSlot, destSlot));
        }
        #endregion

        private void AddTerminalCommands()
        {
            CmdLevel rootLevel = Singleton<Interp>.Instance.FindOrAddLevel("PluginMixerViewModels", "Plugin Mixer View Model Diagnostics");

            // The postfix given to this view model becomes part of the terminal command name.
            var dragAndDropChannelStripCommand = new DragAndDropChannelStripCommand(m_commandNamePostfix, TestDragAndDropSlot);

            rootLevel.AddCmd(dragAndDropChannelStripCommand.Cmd);
        }
    }
}
