/*
 * Moves the master strip selection to follow channels newly selected in the DAW while the
 * follow-selection state is enabled. The constructor binds a control to the enabling function, and
 * its LED status is cached in a flag. SelectedChannelsChanged compares each incoming list with the
 * previous one and picks one channel. It hands that channel to ApplyCurrentSelection, which
 * updates the selection function only when following is enabled and the channel differs from the
 * current one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    namespace Uf1
    {
        public class UfMasterStripFollowsDawSelectionState : IReceivesSelectedChannels
        {
            private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("UfMasterStripFollowsDawSelectionState", SourceLevels.Information);

            private readonly Uf1MasterStripSelectionAssignerFunction m_curMasterStripDawChanFunc;


            /// <summary>
            /// This stays false until the first LED event arrives.
            /// </summary>
            private bool m_followsDawSelectionIsEnabled;
            /// <summary>
            /// Starting empty makes every channel in the first non-empty list count as newly
            /// selected.
            /// </summary>
            private IReadOnlyList<int> m_curDawChanSelections = new List<int>();

            public UfMasterStripFollowsDawSelectionState(Uf1MasterStripSelectionAssignerFunction selectedDawChanFunc, FunctionId followsDawSelEnabledFuncId)
            {
                m_curMasterStripDawChanFunc = selectedDawChanFunc;
                var followsDawSelEnabledCtrl = new AutoEventAssignerControl(m_curMasterStripDawChanFunc.Name + "EnableCtrl",
                    AssignerRegularity.MasterStripFollowsDawSelectionState, 0);
                followsDawSelEnabledCtrl.DisplayChanged += FollowsDawSelEnabledCtrlDisplayChanged;
                Assigner.TheAssigner.AssignById(followsDawSelEnabledCtrl.Id, followsDawSelEnabledFuncId);
            }

            private void FollowsDawSelEnabledCtrlDisplayChanged(object sender, ValueEventArgs e)
            {
                if (e is LedValueEventArgs ledEvent)
                {
                    m_followsDawSelectionIsEnabled = ledEvent.LedStatus == LedStatus.On;
                }
            }

            void IReceivesSelectedChannels.SelectedChannelsChanged(IReadOnlyList<int> selChannels)
            {
                int newDawChan = 0;
                // An identical list in the same order is ignored. A reordered list counts as a
                // change.
                if (!selChannels.SequenceEqual(m_curDawChanSelections))
                {
                    if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, $"SelectedChannelsChanged called with sels='{selChannels.AsString()}' ticks={Environment.TickCount}");
                    }
                    // For example, previous [3,5] and new [3,5,7,6] give new selections [7,6], so
                    // channel 7 is chosen.
                    var newSelections = selChannels.Except(m_curDawChanSelections).ToList();
                    if (newSelections.Count > 0)
                    {
                        // When a range select happens, use the first selected indicated in the range selection.
                        newDawChan = newSelections[0];
                    }
                    else if(!selChannels.Contains(m_curMasterStripDawChanFunc.LastSelectedRegular) && selChannels.Count > 0)
                    {
                        // When a selection change happens which is on-top of the previous selection, use the first in selection order. 
                        newDawChan = selChannels[0];
                    }
                    // The list is stored even while following is disabled, so enabling later does
                    // not replay earlier selections.
                    m_curDawChanSelections = selChannels;
                
                    // Zero means no channel was chosen, so channel numbers of 0 or below are never
                    // applied.
                    if (newDawChan > 0)
                    {
                        ApplyCurrentSelection(newDawChan);
                    }
                }
            }


            private void ApplyCurrentSelection(int newDawChan)
            {
                // Changes arriving while following is disabled are dropped, not queued.
                if (newDawChan != m_curMasterStripDawChanFunc.LastSelectedRegular)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, $"ApplyCurrentSelection called with {newDawChan} follow mode={m_followsDawSelectionIsEnabled}");
                    if (m_followsDawSelectionIsEnabled)
                    {
                        // A channel outside the current window is ignored by
                        // UpdateSelectionAndStripNumber.
                        m_curMasterStripDawChanFunc.UpdateSelectionAndStripNumber(newDawChan);
                    }
                }
            }
        }
    }
}
