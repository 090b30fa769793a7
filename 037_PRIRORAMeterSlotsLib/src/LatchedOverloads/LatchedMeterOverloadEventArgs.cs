/*
 * Carries one latched overload to OverloadActivated handlers; the manager keys its table by the
 * overload's Entry.
 */
using System;

namespace PRIRORA.MeterSlotsLib.LatchedOverloads {

    public class LatchedMeterOverloadEventArgs : EventArgs {

        public LatchedMeterOverloadEventArgs(ILatchedMeterOverload overload) {
            Overload = overload;
        }

        public ILatchedMeterOverload Overload { get; }
    }
}
