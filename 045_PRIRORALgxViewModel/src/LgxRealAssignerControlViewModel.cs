namespace PRIRORA.LgxViewModel
{
    using System;

    using System.Diagnostics;
    using System.Threading;

    using AssignerLib;

    using DisplayUtils;
    using DisplayUtils.DisplayStrings;

    using LgxProperties;

    using NetworkTypes;

    using Severity;

    using UtilsLib;

    using TalbeVik.Laws;

    /// <summary>
    /// The real assigner control view model.
    /// </summary>
    public class LgxRealAssignerControlViewModel : LgxAssignerControlViewModel
    {
        /// <summary>
        /// Only warnings and more severe events are traced by default, so the Verbose parse-failure
        /// message is normally hidden.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("RealAssignerControlViewModel", SourceLevels.Warning);

        private struct SetInServerData
        {
            public AssignerControl Ctrl { get; set; }
            public ValueEventArgs Args { get; set; }
        }

        /// <summary>
        /// A single static queue shared by all instances sends to the server on its own thread,
        /// keeping Send off the UI and timer threads.
        /// </summary>
        private static readonly PcDataQueue<SetInServerData> s_setInServerQueue = new PcDataQueue<SetInServerData>("RealAssignerControlViewModel.SetInServerQueue", s_trace, SetInServer, ThreadPriority.Normal);

        /// <summary>
        /// Minimum gap between sends: 1000 / 80 = 12.5, rounded to 12 ms, which allows roughly 80
        /// sends per second for each instance.
        /// </summary>
        private static readonly long s_minRequestSetInServerTimePeriod = StopwatchHelperFunctions.MillisecondsToTimestampTicks((int)Math.Round(1000d / 80.0));

        private readonly object m_requestSetInServerLock = new object();

        private LgxProperty<bool> InDeltaMode;

        /// <summary>
        /// Null means nothing has been sent since construction or the last disconnect, so the next
        /// request goes out at once.
        /// </summary>
        private long? m_lastRequestSetInServerTime = null;

        /// <summary>
        /// Holds only the newest value that was throttled; later requests replace it so that only
        /// the latest one is sent.
        /// </summary>
        private ValueEventArgs m_pendingRequestSetInServerArgs;

        private readonly Timer m_pendingRequestSetInServerTimer;

        private ValueDisplayStringGenerator m_displayStringGenerator;

        private readonly int? m_desiredMaxDisplayStringLength;

        private static void SetInServer(SetInServerData data)
        {
            data.Ctrl?.Send(data.Args);
        }

        protected ILaw PreferredLaw { get; private set; }

        /// <summary>
        /// Initialize a new instance of the <see cref="LgxRealAssignerControlViewModel" /> class.
        /// </summary>
        /// <param name="desiredMaxDisplayStringLength">Length of the desired maximum display string.</param>
        public LgxRealAssignerControlViewModel(int? desiredMaxDisplayStringLength = 5)
        {
            this.m_desiredMaxDisplayStringLength = desiredMaxDisplayStringLength;

            this.AddProperty(this.InDeltaMode = new LgxProperty<bool>(), nameof(InDeltaMode));
            
            this.Value = this.BuildRealValueViewModel();
            this.AddChildViewModel(this.Value, nameof(Value));
            this.AddAction(this.ResetToDefaultValue, nameof(ResetToDefaultValue));
            this.AddAction(this.ResetToZero, nameof(ResetToZero));

            m_pendingRequestSetInServerTimer = new Timer(ApplyPendingSetInServerArgsTimerCallback);
        }

        protected override void OnHandleAssignerControlBuilt()
        {
            // Subscribed only after the control has been built, because EventAssignerControl is
            // needed to attach the handler.
            this.EventAssignerControl.ProcessDisconnectChanged += this.OnAssignerControlProcessDisconnectChanged;

            base.OnHandleAssignerControlBuilt();

            m_displayStringGenerator = new ValueDisplayStringGenerator(EventAssignerControl, false);
        }

        /// <summary>
        /// Call back that gets called when ever <see cref="AssignableControl.ProcessDisconnect"/> changes.
        /// </summary>
        /// <param name="sender">The sender, probably <see cref="EventAssignerControl"/>.</param>
        /// <param name="e">The event data. This will be <see cref="EventArgs.Empty"/>.</param>
        private void OnAssignerControlProcessDisconnectChanged(object sender, EventArgs e)
        {
            lock (m_requestSetInServerLock)
            {
                // Pending values and send timing are dropped on a disconnect change, so a value
                // held back earlier is not sent afterwards and the next request is not delayed.
                m_pendingRequestSetInServerArgs = null;
                m_lastRequestSetInServerTime = null;
            }
        }

        public LgxRealValueViewModel Value { get; }

        public RealPrepareEventArgs LastRealPrepareArgs { get; private set; }

        /// <summary>
        /// Creates a new <see cref="LgxRealValueViewModel"/> instance.
        /// </summary>
        /// <param name="serverValueUnclamped">If <c>true</c>, the value received and sent over UXDisplay will not be clamped.</param>
        protected LgxRealValueViewModel BuildRealValueViewModel(bool serverValueUnclamped = false)
        {
            return new LgxRealValueViewModel(serverValueUnclamped)
            {
                RequestSetValue = this.RequestSetInServer,
                SendTouchSense = this.SendTouchSense,
                ParseValueString = this.ParseValueString,
            };
        }


        /// <summary>
        /// Sets the preferred law.
        /// </summary>
        /// <param name="law">The law.</param>
        public void SetPreferredLaw(ILaw law)
        {
            this.PreferredLaw = law;

            this.RefreshLaws();
        }

        protected static void ApplyRealPrepareData(LgxRealValueViewModel value, RealPrepareEventArgs realPrep, ILaw preferredLaw)
        {
            RefreshValueLaw(value, realPrep, preferredLaw);
            value.SetMinimumAndMaximum(realPrep.TravelMin, realPrep.TravelMax);
            value.TravelMultiplier.SetValue(realPrep.TravelMultiplier);
            value.InfiniteRotationMode.SetValue(realPrep.InfiniteRotation);
        }

        protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
        {
            // The value is reset before new prepare data is applied, so range and law never mix
            // old and new settings.
            this.Value.Reset();

            RealPrepareEventArgs realPrep = prepareEventArgs as RealPrepareEventArgs;
            if (realPrep != null)
            {
                this.LastRealPrepareArgs = realPrep;
                ApplyRealPrepareData(this.Value, realPrep, PreferredLaw);
                // Every new prepare turns delta mode off both here and on the value view model.
                this.InDeltaMode.SetValue(this.Value.InDeltaMode = false);
            }
            else
            {
            }

            // Copy the server's Interactivity into LocalInputValidity, notifying only if the value is different from what it already is:
            this.Value.LocalInputValidity.SetValue(prepareEventArgs.InputValid);
        }

        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            if (this.OutputValid.GetValue() == OutputValidity.Valid)
            {
                RealValueEventArgs realArgs = valueEventArgs as RealValueEventArgs;

                if (realArgs != null)
                {
                    ValueDisplayStringGenerator displayGenerator = this.m_displayStringGenerator;
                    // Only real value events are shown; other event types are ignored.
                    var displayText = displayGenerator.BuildValueDisplayString(valueEventArgs, this.LastRealPrepareArgs, null, this.m_desiredMaxDisplayStringLength, true);
                    this.Value.StoreLatestValuesFromServer(realArgs.RealValue, displayText.Value, displayText.UnitsSuffix);
                }

            }
        }


        public double? ParseValueString(string newValueString)
        {
            double? result = null;
            // Parsing depends on the prepare data, so null is returned until a real prepare has
            // been seen.
            if(this.LastRealPrepareArgs != null)
            {
                ValueEventArgs args;
                var success = ValueDisplayStringParser.ParseString(newValueString, this.LastRealPrepareArgs, out args);

                // A value from args is used even when parsing reports failure.
                var realEventArgs = args as RealValueEventArgs;
                if(realEventArgs != null)
                {
                    result = realEventArgs.RealValue;
                }

                if(!success)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, "ParseValueString failed to generate a value for \"{0}\" with prepare data {1}.", newValueString, this.LastRealPrepareArgs);
                }
            }

            return result;
        }

        /// <summary>
        /// Sets the new function value on the server. It is clamped between the server's
        /// [ <see cref="FunctionMin"/>, <see cref="FunctionMax"/> ] range
        /// during the <see cref="o:Display"/> method. In this base class, we send the <see cref="RealValueEventArgs" />
        /// over the regular event-assigner channel.
        /// </summary>
        /// <param name="functionValue">The new function value.</param>
        /// <remarks>
        /// <para>
        /// If this function is called repeatedly, it will limit how often events are sent via our event-assigner channel.
        /// If this function is called at a relatively slow rate (i.e. <i>[(current time) - (time of last RequestSetValue call)]</i> &gt;
        /// <see cref="s_minRequestSetInServerTimePeriod"/>), it will be sent immediately.
        /// For relatively high rates, it will only be sent once every <see cref="s_minRequestSetInServerTimePeriod"/>,
        /// and the last <see cref="ValueEventArgs"/> that were not yet sent will be saved and sent later via the <see cref="m_pendingRequestSetInServerTimer"/>.
        /// </para>
        /// </remarks>
        public void RequestSetInServer(double functionValue)
        {
            lock (m_requestSetInServerLock)
            {
                ValueEventArgs valueEventArgs;

                if (this.InDeltaMode.GetValue())
                {
                    // In delta mode a still-pending delta is added to the new one, so throttled
                    // steps add up instead of being lost; the function value is scaled by 100 and
                    // truncated, so 0.257 becomes 25.
                    valueEventArgs = new DeltaValueEventArgs((((m_pendingRequestSetInServerArgs as DeltaValueEventArgs)?.DeltaValue) ?? 0) + (int)(functionValue * 100), 300, 1);
                }
                else
                {
                    valueEventArgs = new RealValueEventArgs(functionValue);
                }

                // Note: The debugger can fool this logic.

                long now = Stopwatch.GetTimestamp();
                // When the last time is null the subtraction gives null, which counts as "send
                // now".
                long? timeSinceLastRequestSetInServer = now - m_lastRequestSetInServerTime;
                if (!timeSinceLastRequestSetInServer.HasValue || timeSinceLastRequestSetInServer.Value >= s_minRequestSetInServerTimePeriod)
                {
                    m_lastRequestSetInServerTime = now;
                    s_setInServerQueue.Enqueue(new SetInServerData { Ctrl = EventAssignerControl, Args = valueEventArgs });
                    m_pendingRequestSetInServerArgs = null;
                }
                else
                {
                    bool wasDisabled = m_pendingRequestSetInServerArgs == null;
                    m_pendingRequestSetInServerArgs = valueEventArgs;
                    // The timer is started only when the pending slot was empty; later requests
                    // just replace the pending args, and the timer that is already running sends
                    // them.
                    if (wasDisabled)
                    {
                        // If we just set it, schedule the timer that sends and clears it:
                        float millisecondsTilNextAllowedSetInServer = StopwatchHelperFunctions.TimestampTicksToMilliseconds(s_minRequestSetInServerTimePeriod - timeSinceLastRequestSetInServer.Value);
                        m_pendingRequestSetInServerTimer.Change((int)Math.Ceiling(millisecondsTilNextAllowedSetInServer), Timeout.Infinite);
                    }
                }
            }
        }

        private void ApplyPendingSetInServerArgsTimerCallback(object dummy)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("RealAssignerControlVM.ApplyPendingSetInServerArgsTimerCallback");

                lock (m_requestSetInServerLock)
                {
                    // The slot may already have been flushed by a touch event or cleared by a
                    // disconnect before the timer fires.
                    if (m_pendingRequestSetInServerArgs != null) // Null means we've got no more worries.
                    {
                        m_lastRequestSetInServerTime = Stopwatch.GetTimestamp();
                        s_setInServerQueue.Enqueue(new SetInServerData { Ctrl = EventAssignerControl, Args = m_pendingRequestSetInServerArgs });
                        m_pendingRequestSetInServerArgs = null;
                    }
                }

            }
            catch (Exception ex)
            {
                ((TraceSource)s_trace).TraceEvent(TraceEventType.Error, 0, $"{ex}");
                // The exception is rethrown only when the process is set to end on unhandled
                // exceptions; otherwise it is just logged.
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

        private void SendTouchSense(bool touched)
        {
            if (touched)
            {
                this.SendTouchOn();
            }
            else
            {
                this.SendTouchOff();
            }
        }

        protected override void SendTouchArgs(TouchValueEventArgs touchArgs)
        {
            // The processing-input status follows the touch state, and is also turned off in
            // ElementsUnRegistered and ViewDisconnected so it is never left on.
            this.Value.SetProcessingInputStatus(touchArgs.TouchValue == TouchEventType.TouchOn);


            lock (m_requestSetInServerLock)
            {
                // Send any pending value before we send the touch value,
                // otherwise it will set the value during a clicking session.
                if (m_pendingRequestSetInServerArgs != null)
                {
                    m_lastRequestSetInServerTime = Stopwatch.GetTimestamp();
                    s_setInServerQueue.Enqueue(new SetInServerData { Ctrl = EventAssignerControl, Args = m_pendingRequestSetInServerArgs });
                    m_pendingRequestSetInServerArgs = null;
                }

                // Both items go into the queue under the same lock, so the touch event always
                // follows the flushed value.
                s_setInServerQueue.Enqueue(new SetInServerData { Ctrl = EventAssignerControl, Args = touchArgs });
            }
        }

        /// <summary>
        /// The event fires when <see cref="AssignerDisplayAssigner.UnRegistered" /> is invoked.
        /// </summary>
        protected override void ElementsUnRegistered()
        {
            this.Value.SetProcessingInputStatus(false);
            base.ElementsUnRegistered();
        }

        protected override void ViewDisconnected()
        {
            this.Value.SetProcessingInputStatus(false);
            base.ViewDisconnected();
        }

        protected virtual void RefreshLaws()
        {
            RefreshValueLaw(this.Value, this.LastRealPrepareArgs, this.PreferredLaw);
        }

        protected static void RefreshValueLaw(LgxRealValueViewModel value, RealPrepareEventArgs realPrepareArgs, ILaw preferredLaw)
        {
            // Without any prepare data the law is set to null.
            value.SetLaw(realPrepareArgs?.MakeMeALaw(10, 0.0, 0.25, preferredLaw: preferredLaw));
        }

        /// <summary>
        /// Calls <see cref="P:AssignableControl.Send" /> with an instance of <see cref="ResetValueEventArgs" />.
        /// </summary>
        public void ResetToDefaultValue()
        {
            // Sends directly without going through the throttle, so any value still pending may be
            // sent after the reset.
            EventAssignerControl?.Send(new ResetValueEventArgs());
        }

        /// <summary>
        /// Calls <see cref="P:AssignableControl.Send" /> with an instance of <see cref="RealValueEventArgs" /> with a Value of 0.
        /// </summary>
        public void ResetToZero()
        {
            EventAssignerControl?.Send(new RealValueEventArgs(0));
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            if (!Disposed)
            {
                if (canDisposeManagedResources)
                {
                    // Disposing the timer stops further callbacks from sending pending values.
                    m_pendingRequestSetInServerTimer.Dispose();
                    m_displayStringGenerator?.Dispose();
                }
            }
            base.Dispose(canDisposeManagedResources);
        }
    }
}
