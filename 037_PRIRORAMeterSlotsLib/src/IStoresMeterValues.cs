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
    }
}
