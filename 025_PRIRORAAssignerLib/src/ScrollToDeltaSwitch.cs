/*
 * Switch that sends a fixed scroll amount, ScrollValue, to the real function each time it is
 * pressed, relying on the base class for wiring and validity. It caches nothing and checks no
 * travel limits, so the switch is valid whenever the real function's input is valid.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public class ScrollToDeltaSwitch : RealToDeltaSwitchBase
    {
        public int ScrollValue
        {
            get;
            set;
        }

        public ScrollToDeltaSwitch(FunctionId realFunctionId, string switchFunctionName, int scrollValue, string[] switchFunctionLegends = null)
            : base(realFunctionId, switchFunctionName, switchFunctionLegends)
        {
            ScrollValue = scrollValue;
        }

        protected override void ApplyControlPrepareData(PrepareEventArgs e)
        {
            if (!(e is ScrollPrepareEventArgs))
            {
                // Only prepare data that is neither scroll data nor the plain default shape is
                // logged.
                if (e?.GetType() != typeof(PrepareEventArgs) || e.OutputValid != OutputValidity.Valid || e.InputValid != InputValidity.Invalid)
                {
                    s_trace.TraceEvent(
                        TraceEventType.Error,
                        "Expected ScrollPrepareEventArgs, got " + e?.GetType());
                }
            }
        }

        protected override ValueEventArgs GetSwitchActionValue(short surfaceId)
        {
            return new ScrollValueEventArgs(ScrollValue, surfaceId);
        }
    }
}
