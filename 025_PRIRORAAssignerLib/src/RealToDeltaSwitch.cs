/*
 * Turns a real-valued function into a switch that, when pressed, sends the real control's current
 * value plus Delta back to it. Prepare data supplies the travel limits and display data supplies
 * the current value. Both are cached, so SwitchInputShouldBeValid can enable the switch only while
 * the stepped value stays within travel. GetSwitchActionValue uses the cached value to build the
 * value it sends.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public class RealToDeltaSwitch : RealToDeltaSwitchBase
    {
        public double Delta
        {
            get;
            set;
        }

        public RealToDeltaSwitch(FunctionId realFunctionId, string switchFunctionName, string[] switchFunctionLegends, double delta)
            : base(realFunctionId, switchFunctionName, switchFunctionLegends)
        {
            Delta = delta;
        }

        protected override void ApplyControlPrepareData(PrepareEventArgs e)
        {
            m_latestRealPrepareEventArgs = e as RealPrepareEventArgs;
            if (m_latestRealPrepareEventArgs == null)
            {
                // A plain PrepareEventArgs with valid output and invalid input is accepted
                // silently. Any other type that is not RealPrepareEventArgs is logged as an error.
                // In both cases the cached prepare data stays null, so the switch is reported
                // invalid.
                if (e?.GetType() != typeof(PrepareEventArgs) || e.OutputValid != OutputValidity.Valid || e.InputValid != InputValidity.Invalid)
                {
                    s_trace.TraceEvent(
                        TraceEventType.Error,
                        "Expected RealPrepareEventArgs, got " + e?.GetType());
                }
            }

            // Any prepare other than a Repeat drops the cached value. Until fresh display data
            // arrives, a press then sends nothing and the switch stays invalid.
            if (e.OutputValid != OutputValidity.Repeat)
            {
                m_latestRealValueEventArgs = null;
            }
        }

        protected override void ApplyControlDisplayData(ValueEventArgs e)
        {
            m_latestRealValueEventArgs = e as RealValueEventArgs;
            if (m_latestRealValueEventArgs == null)
            {
                s_trace.TraceEvent(
                    TraceEventType.Error,
                    "Expected RealValueEventArgs, got " + e?.GetType());
            }

            // Validity is recomputed here because the base class recomputes it only after prepare
            // data, not after display data.
            UpdateInputValidity();
        }

        protected override bool SwitchInputShouldBeValid()
        {
            bool result = false;

            if (base.SwitchInputShouldBeValid())
            {
                RealPrepareEventArgs realPrepareEventArgs = m_latestRealPrepareEventArgs;
                RealValueEventArgs realValueEventArgs = m_latestRealValueEventArgs;

                if (realPrepareEventArgs != null && realValueEventArgs != null)
                {
                    double currentValue = realValueEventArgs.RealValue;
                    double travelMin = realPrepareEventArgs.TravelMin;
                    double travelMax = realPrepareEventArgs.TravelMax;
                    double destinationValue = currentValue + Delta;

                    // Both limits are inclusive. For example, value 5 with Delta 2 and travel 0 to
                    // 6 gives 7, which disables the switch, while Delta -2 gives 3, which enables
                    // it.
                    result = destinationValue >= travelMin && destinationValue <= travelMax;
                }
            }

            return result;
        }

        protected override ValueEventArgs GetSwitchActionValue(short surfaceId)
        {
            // Null is returned while no real value has been displayed, and the base class then
            // sends nothing.
            ValueEventArgs result = null;
            RealValueEventArgs realValueEventArgs = m_latestRealValueEventArgs;

            if (realValueEventArgs != null)
            {
                result = new RealValueEventArgs(realValueEventArgs.RealValue + Delta, surfaceId);
            }

            return result;
        }

        private RealPrepareEventArgs m_latestRealPrepareEventArgs;
        private RealValueEventArgs m_latestRealValueEventArgs;
    }
}
