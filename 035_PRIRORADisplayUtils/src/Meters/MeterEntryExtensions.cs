/*
 * Reports whether a meter entry's DomainId is MeterDomain.Daw.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils.Meters
{
    public static class MeterEntryExtensions
    {
        public static bool IsDawMeter(this MeterEntry meterEntry)
        {
            return MeterDomain.Daw == meterEntry.DomainId;
        }
    }
}
