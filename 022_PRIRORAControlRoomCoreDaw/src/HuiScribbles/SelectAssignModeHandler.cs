/*
 * Tracks the current and previous Select-Assign mode from an event-driven assigner control and
 * raises SelectAssignModeChanged after each update. Display events that carry a SelectAssignMode
 * move current into previous before storing the new value, and a prepare resets both to Blank.
 * Subscribers compare the two, so the default-name generator can skip redundant work.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    public class SelectAssignModeHandler
    {
        private readonly EventAssignerControl m_selectAssignModeControl;

        public SelectAssignModeHandler(string ctrlName, AssignerRegularity regularity, int regular)
        {
            m_selectAssignModeControl = new EventAssignerControl(ctrlName, regularity, regular);
            m_selectAssignModeControl.DisplayChanged += SelectAssignModeControlOnDisplayChanged;
            m_selectAssignModeControl.PrepareChanged += SelectAssignModeControlOnPrepareChanged;
        }

        public SelectAssignMode CurrentSelectAssignMode { get; private set; }
        public SelectAssignMode PreviousSelectAssignMode { get; private set; }

        private void SelectAssignModeControlOnDisplayChanged(object sender, EventArgs e)
        {
            var updatedModeArgs = e as EnumValueEventArgs<SelectAssignMode>;
            if (updatedModeArgs != null)
            {
                // Order matters: previous must be copied before current is overwritten, or both
                // would hold the new mode and subscribers would see no change.
                PreviousSelectAssignMode = CurrentSelectAssignMode;
                CurrentSelectAssignMode = updatedModeArgs.EnumValue;
                OnSelectAssignModeChanged();
            }
        }

        private void SelectAssignModeControlOnPrepareChanged(object sender, PrepareEventArgs e)
        {
            // Both become Blank, so current equals previous and the default-name generator treats
            // this event as no change.
            var currentSelectAssignMode = SelectAssignMode.Blank;
            var previousSelectAssignMode = currentSelectAssignMode;
            CurrentSelectAssignMode = currentSelectAssignMode;
            PreviousSelectAssignMode = previousSelectAssignMode;
            
            OnSelectAssignModeChanged();
        }

        public event EventHandler SelectAssignModeChanged;

        protected virtual void OnSelectAssignModeChanged()
        {
            var handler = SelectAssignModeChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }
    }
}
