// PRIRORA
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib {
    /// <summary>
    /// Read-only view of stored meter values; out-of-range entries yield zero, false or null rather
    /// than throwing.
    /// </summary>
    public interface IStoresMeterValues {
        SignalFormat SignalFormat { get; }
        MeterDomain Domain { get; }
        double GetRawMeterValue(MeterEntry meterEntry);
        double[] GetRawAndPeakMeterValue(MeterEntry meterEntry);

        MeterValuesCache.MeterSlotContents? GetRawPeakOverloadValue(MeterEntry meterEntry);
        bool GetMeterOverload(MeterEntry meterEntry);

        /// <summary>
        /// Only stores that keep an overload infinite hold (028's plugin data) answer this; the
        /// others hold none.
        /// </summary>
        bool GetMeterOverloadInfiniteHold(MeterEntry meterEntry) => false;

        void GetMeterOverloads(MeterEntry meterEntry, out bool overload, out bool overloadInfiniteHold) {
            overload = GetMeterOverload(meterEntry);
            overloadInfiniteHold = GetMeterOverloadInfiniteHold(meterEntry);
        }
    }
}
