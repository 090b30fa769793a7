/*
 * This instance encapsulates  the timer which  regularly updates the  PRIRORA meters
 * Multiple meters are handled from within the same inmstance.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement
{
    /// <summary>
    ///     PRIRORA meter management
    /// </summary>
    public class PriroraDeviceMeterManager : IDisposable
    {
        /// <summary>
        /// The period is in milliseconds. A value of 20 gives about 50 refreshes per second.
        /// </summary>
        private const int MeterUpdateInterval = 20;

        /// <summary>
        ///     Singleton
        /// </summary>
        public static PriroraDeviceMeterManager Instance { get; protected set; }

        /// <summary>
        ///     SEverity filtered trace source
        /// </summary>
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("PriroraDeviceMeters", SourceLevels.Information);

        private readonly object m_metersLockObj = new object();
        /// <summary>
        ///     List of PRIRORA meter assigners
        /// </summary>
        private readonly System.Collections.Generic.List<MeterAssignerControl>
            m_meterAssignerControls = new System.Collections.Generic.List<MeterAssignerControl>();

        /// <summary>
        ///     Timer used to regularly update the meter
        /// </summary>
        private readonly Timer m_meterUpdateTimer;

        #region Meter management

        /// <summary>
        ///     Constructor
        /// </summary>
        public PriroraDeviceMeterManager()
        {
            // Only one instance may ever be constructed, because Instance is set here and never
            // cleared, not even by Dispose.
            PriroraAssert.Assert(Instance == null, ""); // Singleton
            Instance = this;

            // The timer is created stopped, with an infinite due time and period, so no callback
            // runs until StartMeters is called.
            m_meterUpdateTimer = new Timer(MeterUpdateTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        ///     Update
        /// </summary>
        /// <param name="o"></param>
        private void MeterUpdateTimerCallback(Object o)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("MeterUpdateTimerCallback");

                // This is the same lock AddMeter takes, so the list cannot change while it is
                // being enumerated. Without it, an Add during the loop would make foreach throw.
                lock (m_metersLockObj)
                {
                    foreach (var meterAssignerControl in m_meterAssignerControls)
                    {
                        meterAssignerControl.UpdateLevel();
                    }
                }

            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"MeterUpdateTimerCallback failed with {e}");
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    // Rethrowing on a thread-pool timer thread is unhandled, which ends the
                    // process. Otherwise the error is only logged and the next tick runs as usual.
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        ///     Add a new meter
        /// </summary>
        /// <param name="meter"></param>
        public void AddMeter(MeterAssignerControl meter)
        {
            lock (m_metersLockObj)
            {
                m_meterAssignerControls.Add(meter);
            }
        }

        /// <summary>
        ///     Enable meter updates
        /// </summary>
        public void StartMeters()
        {
            // A due time of 0 makes the first refresh run at once. Ticks can overlap if a pass
            // takes longer than the interval; the lock then makes them run one after another.
            m_meterUpdateTimer.Change(0, MeterUpdateInterval);
        }

        /// <summary>
        ///     Disable meter updates
        /// </summary>
        public void StopMeters()
        {
            // This stops future ticks but does not wait for a callback that is already running.
            m_meterUpdateTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        #endregion

        #region IDisposable Support

        /// <summary>
        ///     Standard Dispose pattern.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                m_meterUpdateTimer.Dispose();
            }
        }

        /// <summary>
        ///     Standard Dispose pattern.
        /// </summary>
        public void Dispose()
        {
            Dispose(canDisposeManagedResources: true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
