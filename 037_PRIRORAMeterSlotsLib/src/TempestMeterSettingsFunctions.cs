/*
 * Creates the four per-console meter settings as assigner functions, each with a short and a long
 * label, a starting value and a range. Their names are the ones the viewer controls bind to.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib {
    public static class TempestMeterSettingsFunctions {
        const double PeakHoldDurationMin = 0.0;
        const double PeakHoldDurationMax = 10.0;
        const double PeakHoldDurationInit = 1.0;

        const double OverloadHoldDurationMin = 0.0;
        const double OverloadHoldDurationMax = 60.0;
        const double OverloadHoldDurationInit = 5.0;

        /// <summary>
        /// Both are false, so each duration keeps its finite maximum and passes NaN as the last
        /// argument; if true, the maximum would become 1e12 and the finite maximum would move to
        /// the last argument.
        /// </summary>
        static bool PeakHoldDurationSupportsInfinite => false;
        static bool OverloadHoldDurationSupportsInfinite => false;

        public static void CreateAssignerFunctions()
        {
			// An option picks 0 (instant) or 1 as the attack rate floor; the ceiling is 100 and
			// the start is 10.
			var attackRateMin = Options.Options.IsMeterBallisticAttackRateInstant ? TempestMeterConstants.AttackRateMinInstant : TempestMeterConstants.AttackRateMinDefault;
            new MeterSettingRealGenericFunction("MeterAttackRate", 0, AssignerRegularity.PerConsole, 0, new [] { "Att", "Attack Ratio" }, TempestMeterConstants.AttackRateInit, attackRateMin, TempestMeterConstants.AttackRateMax);
            new MeterSettingRealGenericFunction("MeterReleaseRate", 0, AssignerRegularity.PerConsole, 0, new [] { "Rel", "Release Ratio" }, TempestMeterConstants.ReleaseRateInit, TempestMeterConstants.ReleaseRateMin, TempestMeterConstants.ReleaseRateMax);

            // With infinite hold off, peak hold runs from 0 to 10 and starts at 1, and overload
            // hold runs from 0 to 60 and starts at 5.
            new MeterSettingRealGenericFunction("MeterPeakHoldDuration", 0, AssignerRegularity.PerConsole, 0, new [] { "PkH", "Peak Hold Duration" }, PeakHoldDurationInit, PeakHoldDurationMin, PeakHoldDurationSupportsInfinite ? 1e12 : PeakHoldDurationMax, double.NaN, PeakHoldDurationSupportsInfinite ? PeakHoldDurationMax : double.NaN);
            new MeterSettingRealGenericFunction("MeterOverloadHoldDuration", 0, AssignerRegularity.PerConsole, 0, new [] { "OvH", "Overload Hold Duration" }, OverloadHoldDurationInit, OverloadHoldDurationMin, OverloadHoldDurationSupportsInfinite ? 1e12 : OverloadHoldDurationMax, double.NaN, OverloadHoldDurationSupportsInfinite ? OverloadHoldDurationMax : double.NaN);
        }
    }
}
