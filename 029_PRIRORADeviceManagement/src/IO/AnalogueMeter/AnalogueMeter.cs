using System;
using System.Diagnostics;
using System.Threading;
using System.Timers;
using PRIRORA.Severity;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;
using Timer = System.Timers.Timer;

namespace PRIRORA.DeviceManagement.IO.AnalogueMeter
{
    /// <summary>
    /// Drives one analogue meter on a tile: queues a value message (91) and a backlight brightness
    /// message (92), each keyed per meter through GetMessageKey.
    /// </summary>
    public class AnalogueMeter : TileOutput
    {
        /// <summary>
        /// Meter values are clamped to 0..220 before conversion to a byte, so the value always
        /// fits.
        /// </summary>
        public const double MaxMeterValue = 220d;
        public const int MaxBrightness = 255;
        /// <summary>
        /// Outside test mode a brightness fraction of 1 maps to 50; test mode scales by 255
        /// instead.
        /// </summary>
        public const int MaxNormalBrightness = 50;
        private double m_meterValue;
        private double m_meterBrightnessFraction;
        private const int ResendValueIntervalMs = 40;
        private bool m_inTestMode;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AnalogueMeter", SourceLevels.Information);
        /// <summary>
        /// One timer is shared by every meter, and each constructor adds its own handler to it, so
        /// every instance is called every 40 ms.
        /// </summary>
        private static readonly Timer s_resendValueTimer = new Timer(ResendValueIntervalMs);
        private bool m_resendValueFromTimer = false;

        public AnalogueMeter(PriroraDevice tile, int num) : base(tile, num)
        {
            m_meterValue = 0;
            m_meterBrightnessFraction = 0;

            // The handler is never removed, so the static timer keeps each meter reachable.
            s_resendValueTimer.Elapsed += ResendValueTimerElapsed;
            s_resendValueTimer.Enabled = true;
        }

        /// <summary>
        /// Runs on a timer thread; exceptions are traced rather than rethrown so the timer keeps
        /// firing.
        /// </summary>
        private void ResendValueTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("ResendValueTimerElapsed_Elapsed");
                // Only meters switched to timer resending (sporadic update mode) resend; the rest
                // ignore the tick.
                if (m_resendValueFromTimer)
                {
                    ResendMeterValue();
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"ResendValueTimerElapsed threw exception {ex}");
            }
        }


        /// <summary>
        /// Sends value then brightness under the lock so both messages reflect one consistent
        /// state.
        /// </summary>
        public override void Resend()
        {
            lock (m_lockObject)
            {
                SendMeterValue();
                SendMeterBrightness();
            }
        }

        /// <summary>
        /// Brightness is recomputed at once because the scale changes between 50 and 255.
        /// </summary>
        public void SetTestMode(bool inTestMode)
        {
            m_inTestMode = inTestMode;
            SendMeterBrightness();
        }

        public void SetResendMeterValueFromTimer(bool resendFromTimer)
        {
            m_resendValueFromTimer = resendFromTimer;
        }

        public double MeterBrightnessFraction
        {
            get => m_meterBrightnessFraction;
            set
            {
                lock (m_lockObject)
                {
                    // Unchanged fractions send nothing; the value setter, by contrast, always
                    // sends.
                    if (value != m_meterBrightnessFraction)
                    {
                        m_meterBrightnessFraction = value;
                        SendMeterBrightness();
                    }
                }
            }
        }

        public double MeterValue
        {
            get => m_meterValue;
            set
            {
                lock (m_lockObject)
                {
                    m_meterValue = value;
                    SendMeterValue();
                }
            }
        }

        public void ResendMeterValue()
        {
            SendMeterValue();
        }

        private void SendMeterBrightness()
        {
            // Example: fraction 0.5 gives 25 normally and 127.5 in test mode; Convert.ToByte
            // rounds half to even, giving 128.
            byte value = Convert.ToByte(RangeLimitHelper.RangeLimit(m_meterBrightnessFraction * (m_inTestMode ? MaxBrightness : MaxNormalBrightness), 0d, MaxBrightness));

            TxMessage message = TxMessage.Allocate(92);
            message.AddByte((byte) m_num);
            message.AddByte(value);
            message.End();
            m_tile.QueueForSend(GetMessageKey(92), message, false);
        }

        private void SendMeterValue()
        {
            // Convert.ToByte rounds to the nearest integer, so 100.4 is sent as 100.
            byte valueAsByte = Convert.ToByte(RangeLimitHelper.RangeLimit(m_meterValue, 0d, MaxMeterValue));

            TxMessage message = TxMessage.Allocate(91);
            message.AddByte((byte) m_num);
            message.AddByte(valueAsByte);
            message.End();
            m_tile.QueueForSend(GetMessageKey(91), message, false);
        }
    }
}
