using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControlAssigner.HuiPluginEditor.Scribbles
{
    /// <summary>
    /// Opens an insert slot of the selected track in the DAW's plugin editor by pressing the
    /// editor's keys: the plugin select keys 1 to 4 choose a slot on the first inserts page, and
    /// slot 5 is the first slot of the next page.
    /// </summary>
    public class PluginSlotAccessController
    {
        private const int SlotsPerPage = 4;

        private readonly object m_lock = new object();
        private readonly EventAssignerControl[] m_pluginSelectControls = new EventAssignerControl[SlotsPerPage];
        private readonly EventAssignerControl m_nextPageControl;
        private int m_slotForNextTrackInsertSelection;

        public PluginSlotAccessController(int port)
        {
            for (int i = 1; i <= SlotsPerPage; i++)
            {
                m_pluginSelectControls[i - 1] = AssignedControl($"PluginSel{i}", port, i);
            }
            m_nextPageControl = AssignedControl("PluginScrollUp", port, 0);
        }

        private static EventAssignerControl AssignedControl(string functionName, int port, int index)
        {
            var control = new EventAssignerControl("PluginSlotAccess." + functionName, AssignerRegularity.PerDawControlMidiPort, port, index);
            Assigner.TheAssigner.AssignById(control.Id, new FunctionId(functionName, AssignerRegularity.PerDawControlMidiPort, port));
            return control;
        }

        /// <summary>
        /// Opens slot 1 to 5 now; other numbers do nothing.
        /// </summary>
        public void RequestSetNewSlot(int slot)
        {
            if (slot < 1 || slot > SlotsPerPage + 1)
            {
                return;
            }
            if (slot > SlotsPerPage)
            {
                Pulse(m_nextPageControl);
            }
            Pulse(m_pluginSelectControls[(slot - 1) % SlotsPerPage]);
        }

        /// <summary>
        /// Remembers a slot to open once the next track's insert is selected.
        /// </summary>
        public void SetNewSlotForNextTrackInsertSelection(int slot)
        {
            lock (m_lock)
            {
                m_slotForNextTrackInsertSelection = slot;
            }
        }

        /// <summary>
        /// Opens the remembered slot, if any, and forgets it.
        /// </summary>
        public void SelectSlotUponNewTrackSelection()
        {
            int slot;
            lock (m_lock)
            {
                slot = m_slotForNextTrackInsertSelection;
                m_slotForNextTrackInsertSelection = 0;
            }
            RequestSetNewSlot(slot);
        }

        private static void Pulse(EventAssignerControl control)
        {
            control.Send(SwitchValueEventArgs.Press);
            control.Send(SwitchValueEventArgs.Release);
        }
    }
}
