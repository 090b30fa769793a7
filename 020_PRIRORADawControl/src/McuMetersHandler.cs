/*
 * Turns MCU channel-pressure meter data for eight channels into meter, peak-hold and overload
 * updates sent through the protocol handler, and simulates meter fall-off between updates.
 * McuChannelPressureChange records each new level and starts a 300 ms timer. UpdateMeterDecay
 * lowers each idle meter by one segment per tick, clears peak holds after 1.5 s, and parks the
 * timer once every meter reads zero. Both run under m_lock, which guards the shared MeterInfo
 * array.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl
{
    public class McuMetersHandler : IDisposable
    {
        /// <summary>
        /// A meter counts as active, and keeps the decay timer running, while either its signal or
        /// its peak hold is above zero.
        /// </summary>
        private class MeterInfo
        {
            public int CurrentPeakHoldValue { get; set; }
            public int CurrentSignalValue { get; set; }
            public ulong LastSignalUpdateTicks { get; set; }
            public ulong LastPeakHoldUpdateTicks { get; set; }

            public bool IsActive => CurrentSignalValue > 0 || CurrentPeakHoldValue > 0;

            public override string ToString() => $"sig={CurrentSignalValue} peak={CurrentPeakHoldValue} sigticks={LastSignalUpdateTicks} phticks={LastPeakHoldUpdateTicks}";
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(McuMetersHandler), SourceLevels.Error);
        private const int TimerUpdateIntervalMs = 300;
        private const int SegmentDecayTimeMs = 300;
        private const int PeakHoldOffTimeMs = 1500;

        private readonly object m_lock = new object();
        /// <summary>
        /// Indexed by the 3-bit channel taken from the pressure value, so eight entries cover every
        /// channel that can arrive.
        /// </summary>
        private readonly McuMetersHandler.MeterInfo[] m_meters = new MeterInfo[8];
        private readonly Timer m_meterDecayTimer;
        private readonly McuProtocolHandler m_handler;
        private readonly bool m_forceSignalFullScaleForOverload;

        public McuMetersHandler(McuProtocolHandler handler, bool displayPeakHolds=true)
        {
            DisplayPeakHolds = displayPeakHolds;
            m_handler = handler;
            // Only for Studio One is an overload also shown as a full-scale signal.
            m_forceSignalFullScaleForOverload = (m_handler.DawType == NetworkTypes.DawType.StudioOne);
            m_meterDecayTimer = new Timer(UpdateMeterDecay, null, int.MaxValue, int.MaxValue);
            for (int i = 0; i < m_meters.Length; ++i)
                m_meters[i] = new MeterInfo();
        }

        public bool DisplayPeakHolds { get; }

        public void McuChannelPressureChange(int pressureValue)
        {
            lock (m_lock)
            {
                ulong nowTicks = EnvironmentEx.TickCount64;

                // Bits 4-6 give the channel and the low nibble the value: for example 0x3E is
                // channel 3 with 14 (overload on), and 0x25 is channel 2 at level 5.
                int ch = ((pressureValue & 0x70) >> 4) & 0x07;
                int val = pressureValue & 0x0F;

                if (s_trace.Switch.ShouldTrace(TraceEventType.Information))
                    s_trace.TraceEvent(TraceEventType.Information, 0, $"McuChannelPressureChange called with ch={ch:x} {val:x}");

                bool? overload = null;
                int? signalValue = null;

                // Values 0-12 are levels, 14 sets the overload and 15 clears it; 13 does neither
                // and only refreshes the update time.
                if (val == 14)
                {
                    overload = true;
                    if (m_forceSignalFullScaleForOverload) // For SO, we ALWAYS receive the -inf value first then overload.
                    {
                        signalValue = 12; // F bar needs to be max value.
                    }
                }
                else if (val == 15)
                {
                    overload = false;
                }
                else if (val <= 12)
                {
                    signalValue = val;
                }

                // The time is refreshed for every message, even one that leaves the level
                // unchanged, so decay waits 300 ms after the latest message; an unchanged level
                // sends nothing and leaves the timer alone.
                m_meters[ch].LastSignalUpdateTicks = nowTicks;

                // Update signal meter
                if (signalValue.HasValue && signalValue.Value != m_meters[ch].CurrentSignalValue)
                {
                    // Peak hold only rises here and only falls by timing out in UpdateMeterDecay.
                    if (DisplayPeakHolds && signalValue.Value > m_meters[ch].CurrentPeakHoldValue)
                    {
                        m_meters[ch].CurrentPeakHoldValue = signalValue.Value;
                        m_meters[ch].LastPeakHoldUpdateTicks = nowTicks;
                        m_handler.InvokeActionHandler(DawControlMessage.MeterPeakHoldLeft, ch, new IntDawControlValue(m_meters[ch].CurrentPeakHoldValue));
                    }

                    if (s_trace.Switch.ShouldTrace(TraceEventType.Information))
                        s_trace.TraceEvent(TraceEventType.Information, 0, $"Setting signal on meter {ch} to new value {signalValue.Value}.");

                    m_meters[ch].CurrentSignalValue = signalValue.Value;
                    m_handler.InvokeActionHandler(DawControlMessage.MetersLeft, ch, new IntDawControlValue(m_meters[ch].CurrentSignalValue));

                    // Due time 0 runs a decay pass at once, then one every 300 ms until all meters
                    // are idle.
                    m_meterDecayTimer.Change(0, TimerUpdateIntervalMs);
                }

                // Update overload status indicator
                if (overload.HasValue)
                {
                    // Overload is reported for every 14 or 15, even when the level did not change.
                    m_handler.InvokeActionHandler(DawControlMessage.MeterOverloadLeft, ch, new BoolDawControlValue(overload.Value));
                }
            }
        }

        /// <summary>
        /// Timer callback that returns early after Dispose, during shutdown, or when no MIDI
        /// handler exists.
        /// </summary>
        private void UpdateMeterDecay(object o)
        {
            try
            {
                // Decay the signal meters
                var midiHandler = m_handler.MidiHandler;
                if (Disposed || LifetimeManagement.ApplicationHasBegunShuttingDown)
                    return;

                if (midiHandler == null)
                    return;

                var index = midiHandler.MidiPort.Index;
                ThreadManager.AddAndSetDebugName($"MCU UpdateMeterDecay Port {index}");

                lock (m_lock)
                {
                    ulong nowTicks = EnvironmentEx.TickCount64;
                    bool anyMetersActive = false;

                    for (int i = 0; i < m_meters.Length; ++i)
                    {
                        bool isMeterActive = m_meters[i].IsActive;
                        if (isMeterActive)
                        {
                            // A meter decays one segment per tick once more than 300 ms have
                            // passed since its last message; decay does not refresh that time, so
                            // a level of 3 then falls to 2, 1 and 0 on consecutive ticks.
                            if (m_meters[i].CurrentSignalValue > 0 && (nowTicks - m_meters[i].LastSignalUpdateTicks) > SegmentDecayTimeMs)
                            {
                                m_meters[i].CurrentSignalValue--;
                                m_handler.InvokeActionHandler(DawControlMessage.MetersLeft, i, new IntDawControlValue(m_meters[i].CurrentSignalValue));
                            }

                            if (DisplayPeakHolds && nowTicks - m_meters[i].LastPeakHoldUpdateTicks > PeakHoldOffTimeMs)
                            {
                                // Timeout the peak hold value so it doesn't remain stuck at the peak just because
                                // no higher levels come down, or because the peak is a burst.
                                m_meters[i].CurrentPeakHoldValue = 0;
                                m_handler.InvokeActionHandler(DawControlMessage.MeterPeakHoldLeft, i, new IntDawControlValue(m_meters[i].CurrentPeakHoldValue));
                            }
                        }
                        // Activity is taken before this tick's decay, so a meter that has just
                        // reached zero keeps the timer for one more tick before it is parked.
                        anyMetersActive |= isMeterActive;
                    }

                    // Turn off the decay timer if meters are all pinned at zero and they are also displaying zeros.
                    if (!anyMetersActive)
                        m_meterDecayTimer.Change(int.MaxValue, int.MaxValue);
                }
            }
            catch (Exception ex) // the thread goes away quietly if we don't do this, make sure we didn't already get disconnected and re-connect
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Unhandled exception in UpdateMeterDecay callback: {0}", ex);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        public bool Disposed { get; set; }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing under m_lock keeps this from interleaving with
                // McuChannelPressureChange, which calls Change on the timer while holding the
                // lock.
                lock (m_lock)
                {
                    m_meterDecayTimer.Dispose();
                }

                Disposed = true;
            }
        }
    }
}
