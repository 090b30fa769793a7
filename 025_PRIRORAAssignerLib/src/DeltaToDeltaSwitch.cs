/*
 * Turns switch actions into fixed-size steps: each action yields a DeltaValueEventArgs carrying
 * the configured signed percentage, and incoming prepare data is only checked for the expected
 * delta type, never forwarded.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    public class DeltaToDeltaSwitch : RealToDeltaSwitchBase
    {
        public DeltaToDeltaSwitch(FunctionId realFunctionId, string switchFunctionName, int deltaPercentage, string[] switchFunctionLegends = null) : base(realFunctionId, switchFunctionName, switchFunctionLegends)
        {
            PriroraAssert.Assert(deltaPercentage != 0, "deltaPercentage is zero");
            DeltaPercentage = deltaPercentage;
        }

        public int DeltaPercentage { get; set; }

        protected override void ApplyControlPrepareData(PrepareEventArgs e)
        {
            if (!(e is DeltaPrepareEventArgs))
            {
                // A plain PrepareEventArgs with both validities Invalid passes silently; any other
                // non-delta argument, null included, is traced as an error.
                if (e?.GetType() != typeof(PrepareEventArgs) || e.OutputValid != OutputValidity.Invalid || e.InputValid != InputValidity.Invalid)
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error,
                                       "Expected DeltaPrepareEventArgs, got " + e?.GetType());
                }
            }
        }

        protected override ValueEventArgs GetSwitchActionValue(short surfaceId)
        {
            // For DeltaPercentage -10 this builds (-10, 100, 10, surfaceId): the signed step, 100,
            // and the step's magnitude.
            return new DeltaValueEventArgs(DeltaPercentage, 100, Math.Abs(DeltaPercentage), surfaceId);
        }
    }
}
