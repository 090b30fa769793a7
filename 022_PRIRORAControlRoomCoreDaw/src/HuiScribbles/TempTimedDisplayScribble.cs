/*
 * Shows temporary text on one scribble function and reverts to a default after a timeout, unless
 * the temporary text is held. SetTemporaryText displays the text at once and arms a one-shot
 * timer, whose callback redisplays the default on a thread-pool thread. SetDefaultText stores the
 * new default and fires that timer immediately, so the default replaces the shown text even while
 * it is held. State is guarded by m_lock, and sending to displays and raising
 * DisplayingTempTextChanged happen after the lock is released.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    public class TempTimedDisplayScribble
        : IDisposable
    {
        /// <summary>
        /// Milliseconds before temporary text reverts when no hold is active.
        /// </summary>
        public const int DefaultRevertTimeMs = 3000;

        public event EventHandler<BoolValueEventArgs> DisplayingTempTextChanged;

        private readonly object m_lock = new object();
        private readonly ReadonlyStringAssignerFunction m_scribbleFunction;
        private readonly Timer m_revertTextTimer;
        
        private string m_currentlyDisplayedText;
        private string m_defaultDisplayText;
        private bool m_tempTextIsHeld;
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("TimedDisplayScribbleFunction", SourceLevels.Information); 

        public TempTimedDisplayScribble(string functionName, AssignerRegularity regularity, int regular)
        {
            m_scribbleFunction = new ReadonlyStringAssignerFunction(functionName, regularity, regular);
            // Created disarmed; RevertTextCallback runs only after Change sets a due time.
            m_revertTextTimer = new Timer(RevertTextCallback) {};
        }

        /// <summary>
        /// Both texts start null, so this starts false; it reads under the lock to match writes
        /// made from the timer callback thread.
        /// </summary>
        private bool DisplayingTempText
        {
            get { lock(m_lock){
                return m_currentlyDisplayedText != m_defaultDisplayText;
            } }
        }

        public void SetDefaultText(string defaultText)
        {
            lock (m_lock) {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "SetDefaultText called with \"{0}\" on {1}", defaultText, m_scribbleFunction.Id);
                m_defaultDisplayText = defaultText;
                // A due time of 0 with period Infinite runs the revert once, promptly, and ignores
                // any hold.
                m_revertTextTimer.Change(0, Timeout.Infinite);
            }
        }

        public void SetTemporaryText(string tempText, int temporaryDisplayTime = DefaultRevertTimeMs)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "SetTemporaryText called with \"{0}\" on {1}", tempText, m_scribbleFunction.Id);
            UpdateDisplayedText(tempText);
            // While held, temporaryDisplayTime is ignored and the timer is disarmed instead.
            SetRevertTextTimerForTempText(temporaryDisplayTime);
        }

        private void RevertTextCallback(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("TempTimedDisplayScribble.RevertTextCallback");
                UpdateDisplayedText(m_defaultDisplayText);
            }
            catch(Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "RevertTextCallback threw {0}", ex);
                // Logged, and rethrown only when unhandled exceptions are set to terminate the
                // process.
                if(ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        public void SetTempTextIsHeld(bool tempTextIsHeld)
        {
            lock (m_lock) {
                if(m_tempTextIsHeld != tempTextIsHeld)
                {
                    m_tempTextIsHeld = tempTextIsHeld;
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "SetTempTextIsHeld called with {0} on {1}", tempTextIsHeld, m_scribbleFunction.Id);
                    // Re-arms with the default 3000 ms, so released temporary text reverts 3 s
                    // later whatever time it was first shown with.
                    SetRevertTextTimerForTempText();
                }
            }
        }

        private void SetRevertTextTimerForTempText(int tempTextRevertTimeMs = DefaultRevertTimeMs)
        {
            lock (m_lock) {
                // Infinite disarms any pending revert, so held text stays until it is released or
                // until SetDefaultText runs.
                var timerDuration = m_tempTextIsHeld ? Timeout.Infinite : tempTextRevertTimeMs;
                s_trace.TraceEvent(TraceEventType.Verbose, 0, 
                    string.Format("SetRevertTextTimerForTempText called with {0} for {1}", timerDuration, m_scribbleFunction.Id));
                m_revertTextTimer.Change(timerDuration, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Updates the DisplayedText and sends the value to the screen if the text has changed
        /// </summary>
        private void UpdateDisplayedText(string displayText)
        {
            bool sendText = false;
            bool displayingTempText;
            
            lock (m_lock) {
                // e.g. default "Pan" while showing "-12": reverting to "Pan" changes both the text
                // and the temp state, so the text is sent and listeners get False.
                var existingDisplayTemp = DisplayingTempText;
                var textIsDifferent = m_currentlyDisplayedText != displayText;
                m_currentlyDisplayedText = displayText;
                displayingTempText = DisplayingTempText;
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "UpdateDisplayedText called.... displaytext='{0}' defaulttext='{1}' ID={2}",
                    m_currentlyDisplayedText,
                    m_defaultDisplayText,
                    m_scribbleFunction.Id
                );
                if((existingDisplayTemp != displayingTempText) || textIsDifferent)
                {
                    sendText = true;
                }
            }

            if (sendText)
            {
                m_scribbleFunction.SendToDisplays(new TextValueEventArgs(m_currentlyDisplayedText));
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "UpdateDisplayedText updating ShowingTempText to {0}", displayingTempText);
                // Raised on every sent update, not only when the temp state flips; the flag was
                // captured under the lock.
                DisplayingTempTextChanged?.Invoke(this, displayingTempText ? BoolValueEventArgs.True : BoolValueEventArgs.False);
            }
        }

        #region Non relevant code.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_revertTextTimer.Dispose();
            }
        }
        
        #endregion
    }
}
