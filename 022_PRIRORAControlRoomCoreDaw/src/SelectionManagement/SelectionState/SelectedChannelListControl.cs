/*
 * Control that holds the most recently displayed list of selected channels and raises
 * SelectedChannelsChanged with a copy of that list whenever it changes. A prepare event resets it
 * to an empty list.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw.SelectionManagement.SelectionState
{
    public class SelectedChannelListControl : EventAssignerControl
    {
        public event EventHandler<IntListValueEventArgs> SelectedChannelsChanged;

        /// <summary>
        /// Starts empty, so CurrentlySelectedChannels returns an empty list before any display
        /// arrives.
        /// </summary>
        private IntListValueEventArgs m_currentSelectedChanList = new IntListValueEventArgs(); // initalise to empty list

        public SelectedChannelListControl(string name, AssignerRegularity regularity, int regular, int index = 0) : base(name, regularity, regular, index)
        {
            DisplayChanged += OnDisplayChanged;
            PrepareChanged += OnPrepareChanged;
        }

        private void OnPrepareChanged(object sender, PrepareEventArgs e)
        {
            // Every prepare event resets the selection to empty and notifies subscribers, even if
            // the selection was already empty.
            m_currentSelectedChanList = new IntListValueEventArgs(); // this just gets empty list
            OnSelectedChannelsChanged();
        }



        void OnDisplayChanged(object sender, ValueEventArgs e)
        {
            if (e is IntListValueEventArgs selectedChanListArgs)
            {
                // Compares by reference, so the same args object displayed again raises no event.
                // A new object holding equal contents still raises one.
                if (!ReferenceEquals(m_currentSelectedChanList, selectedChanListArgs))
                {
                    m_currentSelectedChanList = selectedChanListArgs;
                    OnSelectedChannelsChanged();
                }
            }
            else
            {
                // Only integer-list displays are accepted; any other type throws.
                throw new ArgumentException($"Bad type {e.GetType()} for method, ", nameof(e));
            }
        }

        void OnSelectedChannelsChanged()
        {
            SelectedChannelsChanged?.Invoke(this, new IntListValueEventArgs(CurrentlySelectedChannels));
        }

        /// <summary>
        /// Returns a new copy on each read, so callers can change the list without affecting the
        /// stored selection.
        /// </summary>
        public List<int> CurrentlySelectedChannels => new List<int>(m_currentSelectedChanList.IntListValue);

    }
}
