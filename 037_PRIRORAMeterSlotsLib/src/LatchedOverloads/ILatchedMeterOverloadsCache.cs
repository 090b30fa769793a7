// System
using System;

namespace PRIRORA.MeterSlotsLib.LatchedOverloads {
    /// <summary>
    /// Source of OverloadActivated events, which LatchedMeterOverloadsManager subscribes to in its
    /// constructor.
    /// </summary>
    public interface ILatchedMeterOverloadsCache {
        event EventHandler<LatchedMeterOverloadEventArgs> OverloadActivated;
        void MeterOverloadsCleared();
    }
}
