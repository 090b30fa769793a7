namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using PRIRORA.AssignerLib;
    using PRIRORA.NetworkTypes;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Combination Straight Through Function and LED indicator, to provide an LED that flashes when an input event is forwarded.
    /// </summary>
    public class InputNotifyStraightThroughFunction : StraightThroughFunction
    {
        private static readonly SeverityTraceSource s_trace
            = new SeverityTraceSource("InputNotifyStraightThroughFunction", System.Diagnostics.SourceLevels.Warning);

        /// <summary>
        /// Intercanceller object to allow grouping of buttons to intercancel.
        /// </summary>
        public class Intercanceller
        {
            /// <summary>
            /// Guarded by its own lock because functions may register while cancellation runs on
            /// another thread.
            /// </summary>
            private readonly List<InputNotifyStraightThroughFunction> m_intercancelledFunctions = new List<InputNotifyStraightThroughFunction>();

            /// <summary>
            /// Adds a function to be intercancelled.
            /// </summary>
            /// <param name="functionToIntercancel">Function to intercancel.</param>
            public void AddFunction(InputNotifyStraightThroughFunction functionToIntercancel)
            {
                lock (m_intercancelledFunctions)
                {
                    m_intercancelledFunctions.Add(functionToIntercancel);
                }
            }

            /// <summary>
            /// Cancels all other input flags except for the one that is the originating function.
            /// </summary>
            /// <param name="originatingFunction">Originating function.</param>
            public void CancelAllOtherInputFlags(InputNotifyStraightThroughFunction originatingFunction)
            {
                // Targets are copied under the lock and cancelled after it is released, so
                // CancelInputFlag's timer and display calls never run while the lock is held.
                var intercancelFunctions = new List<InputNotifyStraightThroughFunction>();
                lock (m_intercancelledFunctions)
                {
                    foreach (var intercancelledFunction in m_intercancelledFunctions)
                    {
                        // Reference comparison: the originating function keeps its flashing LED.
                        if (intercancelledFunction != originatingFunction)
                        {
                            intercancelFunctions.Add(intercancelledFunction);
                        }
                    }
                }

                foreach (var intercancelledFunction in intercancelFunctions)
                {
                    intercancelledFunction.CancelInputFlag();
                }
            }
        }

        private readonly ReadonlyLedAssignerFunction m_inputFlagFunction;
        /// <summary>
        /// One-shot timer that returns the LED to steady On after the timeout.
        /// </summary>
        private readonly Timer m_inputFlagCancelTimer;
        private readonly int m_inputFlagTimeoutMs;
        private Intercanceller m_intercanceller;

        /// <summary>
        /// Constructor to configure the flag function and cancel timeout.
        /// </summary>
        /// <param name="functionId">Function ID of the straight through function this flag function uses.</param>
        /// <param name="originalFunctionId">Original function id.</param>
        /// <param name="ledFunctionId">LED Function ID of the LED this function will flash.</param>
        /// <param name="inputFlagTimeoutMs">Timeout in millseconds for the input flag.</param>
        /// <param name="intercanceller">Buttons to intercancel. Optional parameter.</param>
        /// <param name="overrideColour">Status of the LED.</param>
        /// <param name="overrideLegends">Text to be displayed on front panel.</param>
        /// <param name="preserveBlankLegends">Sets behaviour for blank future lengends if P&amp;L existing legends shorter than new ones.</param>
        public InputNotifyStraightThroughFunction(
            FunctionId functionId,
            FunctionId originalFunctionId,
            FunctionId ledFunctionId,
            int inputFlagTimeoutMs,
            Intercanceller intercanceller = null,
            LedColourType? overrideColour = null,
            string[] overrideLegends = null,
            bool preserveBlankLegends = true)
            : base(functionId, originalFunctionId, overrideColour, overrideLegends, preserveBlankLegends)
        {
            m_inputFlagTimeoutMs = inputFlagTimeoutMs;
            // Created with no due time, so it does not fire until the first input. Its callback
            // runs on a thread-pool thread.
            m_inputFlagCancelTimer = new Timer(new TimerCallback(InputFlagCancelCallback));

            // The LED rests at steady On; Flashing marks recent input.
            m_inputFlagFunction = new ReadonlyLedAssignerFunction(ledFunctionId, LedStatus.On, new[] { "BeingAdjusted" }, LedColourType.Off);
            
            if (intercanceller != null)
            {
                m_intercanceller = intercanceller;
                // Registration is permanent; an intercanceller has no way to remove a function.
                intercanceller.AddFunction(this);
            }

            // Subscribed last, so every field is set before the handler can run.
            this.InputForwardedToControl += HandleInputReceived;
        }

        private void HandleInputReceived(object sender, EventArgs e)
        {
            // Flash first, then arm the cancel timer, so the timeout always ends a flash that has
            // already been shown.
            m_inputFlagFunction.SendLedStatusToDisplays(LedStatus.Flashing);

            // Note that if another input event occurs, that "cancels" this one and starts another timer.
            m_inputFlagCancelTimer.Change(m_inputFlagTimeoutMs, Timeout.Infinite);

            // The other functions in the group return to steady On, so at most one LED in the
            // group flashes.
            if (m_intercanceller != null)
            {
                m_intercanceller.CancelAllOtherInputFlags(this);
            }
        }

        private void InputFlagCancelCallback(object state)
        {
            try
            {
                // Names the timer thread for diagnostics; the name is cleared in finally.
                ThreadManager.AddAndSetDebugName(nameof(InputFlagCancelCallback));
                CancelInputFlag();
            }
            catch (System.Exception exception)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "InputFlagCancelCallback failed with {0}", exception);
                // Rethrown only when the process is set to terminate on unhandled exceptions;
                // otherwise the error is logged and the LED may stay flashing.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Cancels the flag.
        /// </summary>
        public void CancelInputFlag()
        {
            // Stopping the timer first keeps a pending expiry from firing later. Calling this
            // again has the same result, so the intercanceller can call it freely.
            m_inputFlagCancelTimer.Change(Timeout.Infinite, Timeout.Infinite);
            m_inputFlagFunction.SendLedStatusToDisplays(LedStatus.On);
        }
    }
}
