/*
 * A singleton starts one background thread that raises Event with two blink states taken from the
 * system tick count. Eight 150 ms slots make up a 1200 ms cycle. FastFlashOn follows bit 0 of the
 * slot, toggling every 150 ms. FlashOn follows bit 2, on for 600 ms and off for 600 ms. The loop
 * stops once application shutdown has begun.
 */
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Diagnostics;
using System.Threading;

namespace PRIRORA.DisplayUtils
{
    public class FlashDataEventArgs : EventArgs
    {
        public bool FastFlashOn { get; set; }
        public bool FlashOn { get; set; }
    }
    
    public class FlashThread : Singleton<FlashThread>
    {
        public event EventHandler<FlashDataEventArgs> Event;

        public FlashThread()
        {
            var thread = new Thread(IntervalThread)
            {
                IsBackground = true,
                Name = "LEDFlashThread"
            };
            thread.Start();
            ThreadManager.Add(thread);
        }

        /// <summary>
        /// One instance is reused on every tick, so a handler must copy the flags rather than keep
        /// the object.
        /// </summary>
        private readonly FlashDataEventArgs m_flashData = new FlashDataEventArgs();

        private void IntervalThread()
        {
            ThreadManager.Add((string)null);
            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                // Masking the sign bit keeps the count non-negative after TickCount wraps. For
                // example, tick 1000 gives slot 6: fast off, slow on.
                int i = (Environment.TickCount & int.MaxValue) / 150;
                i %= 8;
                EventHandler<FlashDataEventArgs> ev = Event;
                if (ev != null)
                {
                    m_flashData.FastFlashOn = ((i & 1) != 0);
                    m_flashData.FlashOn = ((i & 4) != 0);
                    ev(this, m_flashData);
                }

                s_trace.TraceEvent(TraceEventType.Information, 0, "Flashing {0}", i);

                int ms = (Environment.TickCount & int.MaxValue) % 150;
                // Wakes 75 ms into the next slot, keeping each sample clear of slot edges. Tick
                // 1000 leaves 100 ms into its slot, sleeps 125 ms and lands at 1125, which is 75
                // ms into slot 7.
                Thread.Sleep(150 - ms + 75);
            }
        }

        static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(FlashThread));
    }
}
