/*
 * Fixed meter timing and ballistics values: update periods in milliseconds for each meter kind,
 * attack and release rate ranges with their starting values, and precomputed deltas for the
 * overview meter bridge.
 */
namespace PRIRORA.MeterSlotsLib {
    public static class TempestMeterConstants {

		public const bool TimerMeters = true;

        public const double FpMeterUpdateMs = 40;
        public const double NeedleMeterUpdateMs = 8;
        public const double MdMeterUpdateMs = 10;
        public const double OverviewMeterUpdateMs = 40;
        public const double SsMeterUpdateMs = 40; 
        public const double CsMeterUpdateMs = 10; 
        public const double FftUpdateMs = 40;
        public const double PhaseScopeUpdateMs = 40;
        public const double TextMeterUpdateMs = 100;
        public const double LiveTabletMeterUpdateMs = 40;

		/// <summary>
		/// The attack rate floor is one of these two values, chosen by an option in
		/// TempestMeterSettingsFunctions.
		/// </summary>
		public const double AttackRateMinInstant = 0.0;
		public const double AttackRateMinDefault = 1.0;
		public const double AttackRateMax = 100.0;
        public const double AttackRateInit = 10.0;

        public const double ReleaseRateMin = 100;
        public const double ReleaseRateMax = 1000;
        public const double ReleaseRateInit = 500;

        // normal attack, fast release for overview meter bridge because it's visible so much.
        public static readonly double OverviewAttackDelta = MeterSettings.RateToDelta(10.0, true);
        /// <summary>
        /// Both deltas are computed once, at type initialisation, from the attack and release
        /// starting values 10 and 500.
        /// </summary>
        public static readonly double OverviewReleaseDelta = MeterSettings.RateToDelta(500, false);
    }
}
