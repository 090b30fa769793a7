/*
 * Converts clock settings in both directions between the application's SyncSource and PRIRORA12
 * clock source codes. Outbound, ToDspSelection picks the DSP enum member and ToDspValue casts it
 * to a 16-bit value. Inbound, ToPrirora12ClockSource checks a received value against the enum and
 * FromDspSelection maps it back. Only Internal and Adat map each way, so a round trip leaves them
 * unchanged.
 */
namespace PRIRORA.ControlRoomCore.DspComms
{
    using System;

    using PRIRORA.NetworkTypes;

    public static class Prirora12ClockSourceHelpers
    {
        public static ushort ToDspValue(this Prirora12ClockSource dspClockSource)
        {
            return (ushort)dspClockSource;
        }

        public static Prirora12ClockSource? ToPrirora12ClockSource(ushort clockSourceDspValue)
        {
            // A raw value that names no member of Prirora12ClockSource gives null instead of an
            // undefined enum value.
            if (!Enum.IsDefined(typeof(Prirora12ClockSource), clockSourceDspValue))
            {
                return null;
            }

            return (Prirora12ClockSource)clockSourceDspValue;
        }

        public static ushort? ToPrirora12DspValue(this SyncSource syncSource)
        {
            Prirora12ClockSource dspClockSource;
            if (syncSource.ToDspSelection(out dspClockSource))
            {
                return dspClockSource.ToDspValue();
            }

            return null;
        }

        public static SyncSource? ToSyncSource(ushort clockSourceDspValue)
        {
            // Null comes from two cases: a raw value outside the enum, or a defined member that
            // FromDspSelection cannot map. The short-circuit keeps Value from being read when
            // there is none.
            SyncSource? syncSource = null;
            var prirora12ClockSource = ToPrirora12ClockSource(clockSourceDspValue);

            SyncSource prirora12SyncSource;
            if (prirora12ClockSource.HasValue && prirora12ClockSource.Value.FromDspSelection(out prirora12SyncSource))
            {
                syncSource = prirora12SyncSource;
            }

            return syncSource;
        }

        public static bool ToDspSelection(this SyncSource syncSource, out Prirora12ClockSource dspClockSource)
        {
            var result = false;

            switch (syncSource)
            {
                case SyncSource.Internal:
                    dspClockSource = Prirora12ClockSource.INTERNAL;
                    break;
                case SyncSource.Adat:
                    dspClockSource = Prirora12ClockSource.ADAT;
                    break;
                // The INTERNAL fallback only fills the out parameter; the false return tells
                // callers to ignore it.
                default:
                    dspClockSource = Prirora12ClockSource.INTERNAL;
                    result = true;
                    break;
            }

            return !result;
        }

        public static bool FromDspSelection(this Prirora12ClockSource dspClockSource, out SyncSource syncSource)
        {
            var result = false;
            switch (dspClockSource)
            {
                case Prirora12ClockSource.INTERNAL:
                    syncSource = SyncSource.Internal;
                    break;
                case Prirora12ClockSource.ADAT:
                    syncSource = SyncSource.Adat;
                    break;
                // The same pattern applies inbound: any member other than INTERNAL or ADAT yields
                // Internal with a false return, which ToSyncSource turns into null.
                default:
                    syncSource = SyncSource.Internal;
                    result = true;
                    break;
            }

            return !result;
        }
    }
}
