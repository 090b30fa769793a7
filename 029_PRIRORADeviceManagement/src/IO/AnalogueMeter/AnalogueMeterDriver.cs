using System.Diagnostics;

namespace PRIRORA.DeviceManagement.IO.AnalogueMeter
{
    /// <summary>
    /// Turns a level in dB into an analogue meter position and passes brightness through.
    /// </summary>
    public class AnalogueMeterDriver : TileMeterDriver, IHasMeterRangeInfo
    {
        private readonly AnalogueMeter m_analogueMeter;

        public double MinMeterdB { get; }
        public double MaxMeterdB { get; }
        public double InitialMeterdB { get; }

        public AnalogueMeterDriver(AnalogueMeter analogueMeter, double minMeterdB, double maxMeterdB, double initialMeterdB)
        {
            m_analogueMeter = analogueMeter;
            MinMeterdB = minMeterdB;
            MaxMeterdB = maxMeterdB;
            InitialMeterdB = initialMeterdB;

        }

        public override void TurnOff()
        {
            m_analogueMeter.MeterValue = 0;
        }

        public override void SendLevel(double level)
        {
            // Levels are taken as at or below 0 dB: -6 dB gives 60 and -22 dB gives the full-scale
            // 220.
            var value = -1 * level * 10;

            // Positive levels and those below -22 dB are clamped and logged at verbose level
            // rather than rejected.
            if (value > AnalogueMeter.MaxMeterValue)
            {
                value = AnalogueMeter.MaxMeterValue;
                s_trace.TraceEvent(TraceEventType.Verbose, "SendLevel given invalid level {0}", level);
            }
            else if (value < 0)
            {
                value = 0;
                s_trace.TraceEvent(TraceEventType.Verbose, "SendLevel given invalid level {0}", level);
            }

            m_analogueMeter.MeterValue = value;
        }

        /// <summary>
        /// An analogue meter shows only the level, so the peak and overload arguments are ignored.
        /// </summary>
        public override void SendLevel(double level, double peakLevel, bool overload)
        {
            SendLevel(level);
        }

        /// <summary>
        /// Example: fraction 0.5 lights the meter to 110 of 220.
        /// </summary>
        public override void DisplayTestModeFraction(double fractionLit)
        {
            m_analogueMeter.MeterValue = fractionLit * AnalogueMeter.MaxMeterValue;
        }

        public override void ConfigureForUpdateMode(TileMeterUpdateMode mode)
        {
            // Sporadic updates need the 40 ms resend; any other mode stops it.
            m_analogueMeter.SetResendMeterValueFromTimer(mode == TileMeterUpdateMode.Sporadic);
        }

        public double MeterBrightnessFraction
        {
            get => m_analogueMeter.MeterBrightnessFraction;
            set => m_analogueMeter.MeterBrightnessFraction = value;
        }
    }
}
