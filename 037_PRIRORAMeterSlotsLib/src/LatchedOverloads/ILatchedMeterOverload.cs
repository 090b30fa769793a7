// PRIRORA
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib.LatchedOverloads {
    /// <summary>
    /// One latched overload for a meter entry; the manager calls ClearOverload when it drops it.
    /// </summary>
    public interface ILatchedMeterOverload {
        MeterEntry Entry { get; }
        bool IsOverloaded { get; }
        void ClearOverload();
    }
}
