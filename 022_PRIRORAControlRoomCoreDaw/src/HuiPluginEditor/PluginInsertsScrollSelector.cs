/*
 * Lets a scroller pick one of five plugin insert slots and a switch act on the picked slot, while
 * showing that slot as text and as an LED. Scrolling moves m_currentScrolledInsert, and the
 * scrolled slot follows the active slot reported by the scribble processor. A press either asks
 * the slot access controller for the slot directly, or, when a track insert switch is given and
 * its LED is off, presses that switch first. A one-shot timer delays the fallback to the active
 * slot. The scroll, timer and active-slot handlers share state under m_lock.
 */
using System;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.DawControlAssigner.HuiPluginEditor.Scribbles;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw.HuiPluginEditor
{
    public class PluginInsertsScrollSelector : IDisposable
    {
        private const string BrowseInsertsStrPrefix = "SELECT INSERT";
        private const string CurrentInsertInfoStrPrefix = "INSERT";
        /// <summary>
        /// Delay of the one-shot slot timer in milliseconds; every Change call arms it with no
        /// repeat period.
        /// </summary>
        private const int TimerCallbackMs = 1000;
        /// <summary>
        /// Scrolling is clamped to slots 1 to 5, which are shown as the letters A to E.
        /// </summary>
        private const int InsertSlotCount = 5;
        private readonly object m_lock = new object();
        private Timer m_slotActivityTimer;
        private readonly EventScrollAssignerFunction m_scrollerFunction;
        private readonly ReadonlyStringAssignerFunction m_currentScrolledInsertInfo;
        private readonly ReadonlyLedAssignerFunction m_currentScrolledInsertIsActiveInsert;

        /// <summary>
        /// Active slot as last reported by the scribble processor; 0 means there is no active
        /// insert.
        /// </summary>
        private int m_currentActiveInsert;
        /// <summary>
        /// Slot shown on the display and used on press; 0, its start value, shows the browse prompt
        /// and makes a press do nothing.
        /// </summary>
        private int m_currentScrolledInsert;
        private readonly PluginSlotAccessController m_pluginSlotAccessController;
        private readonly ScribbleMessageProcessor m_scribbleMessageProcessor;
        private readonly EventAssignerControl m_trackInsertPresserCtrl;
        /// <summary>
        /// Last LED status seen from the track insert switch; it starts at the default LedStatus
        /// value and changes only when that control gets an LED value.
        /// </summary>
        private LedStatus m_trackSelectLedStatus;
        /// <summary>
        /// Set after the selector pressed the track insert switch with no edit window open. It
        /// tells the LED handler to select the scrolled slot once the LED turns on, and the timer
        /// callback clears it.
        /// </summary>
        private bool m_newSlotRequestedAfterInsertLedChange;

        public PluginInsertsScrollSelector(string functionPrefix,
                                           AssignerRegularity regularity,
                                           int regular,
                                           PluginSlotAccessController pluginSlotAccessController,
                                           ScribbleMessageProcessor scribbleProcessor,
                                           FunctionId trackInsertFuncId = null)
        {
            m_scrollerFunction = new EventScrollAssignerFunction($"{functionPrefix}.Scroller",
                                                                 regularity,
                                                                 regular, 0,
                                                                 DisplayAs.Text,
                                                                 new[] {"INS", "Inserts Scroll"});

            // Selector switch; each press runs SwitchFunctionOnPress.
            new EventTriggerSwitchAssignerFunction($"{functionPrefix}.Selector",
                                                   regularity, regular,
                                                   0,
                                                   new[] {"INS", "Inserts Scroll"},
                                                   SwitchFunctionOnPress);
            m_currentScrolledInsertInfo = new ReadonlyStringAssignerFunction(
                                                                             $"{functionPrefix}.CurScrolledInsert",
                                                                             regularity, regular);
            m_currentScrolledInsertIsActiveInsert = new ReadonlyLedAssignerFunction(
                                                                                    $"{functionPrefix}.CurScrolledInsertIsActive",
                                                                                    regularity,
                                                                                    regular);
            m_scrollerFunction.Scrolled += ScrollerFunctionOnScrolled;

            m_pluginSlotAccessController = pluginSlotAccessController;
            m_scribbleMessageProcessor = scribbleProcessor;
            m_scribbleMessageProcessor.CurrentActiveInsertSlotChanged +=
                OnActiveInsertSlotChanged;

            // Without a track insert function, every press goes straight to RequestSetNewSlot.
            if (trackInsertFuncId != null)
            {
                m_trackInsertPresserCtrl = new EventAssignerControl(new ControlId(
                                                                                  $"{functionPrefix}.InsertPresserCtrl",
                                                                                  regularity,
                                                                                  regular));
                m_trackInsertPresserCtrl.DisplayChanged += TrackInsertPresserCtrlDisplayChanged;
                Assigner.TheAssigner.AssignById(m_trackInsertPresserCtrl.Id, trackInsertFuncId);
            }
            // Created unarmed; it fires only after a Change call sets a due time.
            m_slotActivityTimer = new Timer(TimerCallback);

            // The scrolled slot is 0 at this point, so the text is the browse prompt and the LED
            // is off.
            UpdateDisplayFunctions();
        }

        /// <summary>
        /// Acts only when the LED status actually changes. If the LED turns on while a press is
        /// pending, the scrolled slot is handed to the controller and selected for the newly
        /// selected track.
        /// </summary>
        private void TrackInsertPresserCtrlDisplayChanged(object sender, ValueEventArgs e)
        {
            var ledArgs = e as LedValueEventArgs;
            if (ledArgs != null && m_trackSelectLedStatus != ledArgs.LedStatus)
            {
                m_trackSelectLedStatus = ledArgs.LedStatus;
                UpdateDisplayFunctions();
                if (m_trackSelectLedStatus == LedStatus.On && m_newSlotRequestedAfterInsertLedChange)
                {
                    m_pluginSlotAccessController.SetNewSlotForNextTrackInsertSelection(
                                                                                       m_currentScrolledInsert);
                    m_pluginSlotAccessController.SelectSlotUponNewTrackSelection();
                }
            }
        }

        /// <summary>
        /// Runs once, 1000 ms after being armed. A pending press uses up this run: the flag is
        /// cleared and the scrolled slot is kept. Otherwise the scrolled slot falls back to the
        /// active slot, which may be 0 and so brings back the browse prompt.
        /// </summary>
        private void TimerCallback(object state)
        {
            lock (m_lock)
            {
                if (m_newSlotRequestedAfterInsertLedChange)
                {
                    m_newSlotRequestedAfterInsertLedChange = false;
                    return;
                }

                m_currentScrolledInsert = m_currentActiveInsert;
                UpdateDisplayFunctions();
            }
        }

        /// <summary>
        /// A nonzero active slot moves the scrolled slot to it at once. A 0 is not applied
        /// immediately: it arms the timer, and the callback copies whatever the active slot is a
        /// second later. The null-conditional skips arming once Dispose has nulled the timer.
        /// </summary>
        private void OnActiveInsertSlotChanged(object sender, EventArgs e)
        {
            lock (m_lock)
            {
                if (sender is ScribbleMessageProcessor processor)
                {
                    m_currentActiveInsert = processor.CurrentActiveInsertSlot;
                    if (m_currentActiveInsert > 0)
                    {
                        m_currentScrolledInsert = m_currentActiveInsert;
                        UpdateDisplayFunctions();
                    }
                    else
                    {
                        m_slotActivityTimer?.Change(TimerCallbackMs, Timeout.Infinite);
                    }
                }
            }
        }

        /// <summary>
        /// A scroll is taken only when it points away from the end the slot is at, and the result
        /// is clamped to 1..InsertSlotCount. E.g. scrolled 4 with +3 gives min(5, 7) = 5; scrolled
        /// 1 with -1 is ignored; scrolled 0 with +1 gives 1, but scrolled 0 with -1 is ignored.
        /// </summary>
        private void ScrollerFunctionOnScrolled(object sender, ScrollValueEventArgs e)
        {
            lock (m_lock)
            {
                var valueToApply = 0;
                if (e.ScrollValue < 0 && m_currentScrolledInsert > 1)
                {
                    valueToApply = e.ScrollValue;
                }
                else if (e.ScrollValue > 0 && m_currentScrolledInsert < InsertSlotCount)
                {
                    valueToApply = e.ScrollValue;
                }

                if (valueToApply != 0)
                {
                    m_currentScrolledInsert = Math.Max(1, Math.Min(InsertSlotCount,
                                                                   m_currentScrolledInsert + valueToApply));
                    UpdateDisplayFunctions();
                }
            }
        }

        private void SwitchFunctionOnPress()
        {
            if (m_currentScrolledInsert == 0)
            {
                return;
            }

            // The track insert switch path is taken only when that switch exists and its LED is
            // off.
            if (m_trackInsertPresserCtrl != null &&
                m_trackSelectLedStatus == LedStatus.Off)
            {
                // With no edit window, the switch is pressed and released, the flag is set and the
                // timer armed. The slot is then picked in the LED handler once the LED turns on,
                // or the flag lapses after 1000 ms.
                if (m_scribbleMessageProcessor.UpperScribbleMode == UpperScribbleMode.NoEditWindow)
                {
                    m_trackInsertPresserCtrl.Send(SwitchValueEventArgs.Press);
                    m_trackInsertPresserCtrl.Send(SwitchValueEventArgs.Release);
                    m_newSlotRequestedAfterInsertLedChange = true;
                    m_slotActivityTimer.Change(TimerCallbackMs, Timeout.Infinite);
                }
                else
                {
                    // With an edit window open, the slot is stored for the next track insert
                    // selection before the switch is pressed.
                    m_pluginSlotAccessController.SetNewSlotForNextTrackInsertSelection(
                                                                                       m_currentScrolledInsert);
                    m_trackInsertPresserCtrl.Send(SwitchValueEventArgs.Press);
                    m_trackInsertPresserCtrl.Send(SwitchValueEventArgs.Release);
                }
            }
            else
            {
                // The insert LED is already on, or there is no track insert switch, so the
                // controller is asked for the scrolled slot directly.
                m_pluginSlotAccessController.RequestSetNewSlot(m_currentScrolledInsert);
            }
        }

        private void UpdateDisplayFunctions()
        {
            m_currentScrolledInsertInfo.SendValue(MakeInsertInfoStr());
            // The LED is on only when the scrolled slot is the nonzero active slot and the track
            // insert LED is on.
            m_currentScrolledInsertIsActiveInsert.SendToDisplays(
                                                                 ScrolledToActiveInsert &&
                                                                 m_trackSelectLedStatus ==
                                                                 LedStatus.On
                                                                     ? LedValueEventArgs.On
                                                                     : LedValueEventArgs.Off);
        }

        private bool ScrolledToActiveInsert => m_currentActiveInsert != 0 &&
                                               (m_currentActiveInsert == m_currentScrolledInsert);

        /// <summary>
        /// E.g. slot 0 gives "SELECT INSERT" and slot 3 gives "INSERT C".
        /// </summary>
        private string MakeInsertInfoStr()
        {
            var returnStr = BrowseInsertsStrPrefix;

            if (m_currentScrolledInsert > 0)
            {
                returnStr = $"{CurrentInsertInfoStrPrefix} {GetInsertCharacter(m_currentScrolledInsert)}";
            }

            return returnStr;
        }

        private static char GetInsertCharacter(int insertNum)
        {
            if (insertNum > 0)
            {
                const int firstInsertCharAsciiCode = (int) 'A';
                // Maps 1 to 'A' and 2 to 'B', so 5 gives 'E'; numbers below 1 give a space.
                return (char) (firstInsertCharAsciiCode + (insertNum - 1));
            }

            return ' ';
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The timer null check makes repeat calls do nothing. Events are unhooked first; the timer
        /// is then disposed and nulled under the lock, so OnActiveInsertSlotChanged, which takes
        /// the same lock, sees null afterwards.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && m_slotActivityTimer != null)
            {
                m_scribbleMessageProcessor.CurrentActiveInsertSlotChanged -= OnActiveInsertSlotChanged;
                m_scrollerFunction.Scrolled -= ScrollerFunctionOnScrolled;
                if (m_trackInsertPresserCtrl != null)
                {
                    m_trackInsertPresserCtrl.DisplayChanged -= TrackInsertPresserCtrlDisplayChanged;
                }

                lock (m_lock)
                {
                    m_slotActivityTimer.Dispose();
                    m_slotActivityTimer = null;
                }
            }
        }

        #endregion
    }
}
