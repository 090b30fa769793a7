// System
using System;
using System.Diagnostics;
using System.Globalization;

// PRIRORA
// ReSharper disable once IdentifierTypo
using PRIRORA.Severity;

namespace PRIRORA.MeterSlotsLib {

    /// <summary>
    /// Holds one MeterSlot for each meter type and slot number of a metering profile. Slots are
    /// written through UpdateMeter and read back by MeterEntry; a request that is out of range is
    /// traced and answered with zeros, false or null.
    /// </summary>
    public class MeterValuesCache : IStoresMeterValues {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MeterValuesCache");
        private readonly MeteringProfile m_meteringProfile;
        /// <summary>
        /// Indexed as [meter type, slot], with its size fixed from the profile's MaxTypes and
        /// MaxSlots at construction.
        /// </summary>
        private readonly MeterSlot[,] m_meterValues;
        /// <summary>
        /// Every range check and every raised MeterEntry uses this one leg number, so slots are not
        /// kept per leg.
        /// </summary>
        private const int LegNumber = 0;

        public MeterValuesCache(MeteringProfile meteringProfile) {
            m_meteringProfile = meteringProfile;
            // The profile supplies the slot factory, which is called once per cell so that every
            // cell is filled before any read.
            var meterSlotFactory = meteringProfile.GetSlotFactory();
            m_meterValues = new MeterSlot[(int)meteringProfile.MaxTypes, meteringProfile.MaxSlots];
            for (var meterTypeNum = 0; meterTypeNum < meteringProfile.MaxTypes; ++meterTypeNum) {
                for (var meterSlotNum = 0; meterSlotNum < meteringProfile.MaxSlots; ++meterSlotNum) {
                    m_meterValues[meterTypeNum, meterSlotNum] = meterSlotFactory();
                }
            }
        }

        /// <summary>
        /// Raised by SetOverload only when latching is on and a slot goes from not overloaded to
        /// overloaded.
        /// </summary>
        public event EventHandler<MeterEntryEventArgs> LatchedOverloadActivated;

        public MeteringProfile MeteringProfile => m_meteringProfile;
        public SignalFormat SignalFormat => MeteringProfile.SignalFormat;
        public PRIRORA.NetworkTypes.MeterDomain Domain => MeteringProfile.DomainId;

        public void Reset() {
            for (var meterType = 0; meterType < m_meteringProfile.MaxTypes; ++meterType) {
                for (var meterSlotNum = 0; meterSlotNum < m_meteringProfile.MaxSlots; ++meterSlotNum) {
                    m_meterValues[meterType, meterSlotNum].ResetSlot();
                }
            }
        }

        /// <summary>
        /// Resets the slots of one type from firstSlot to lastSlot inclusive, with lastSlot
        /// defaulting to the last slot. For example, with MaxSlots 8, Reset(2, 3) resets slots 3 to
        /// 7 of type 2. A bad type or range is traced and nothing is reset.
        /// </summary>
        public void Reset(short meterType, int firstSlot = 0, int? lastSlot = null) {
            if (meterType >= 0 && meterType < m_meteringProfile.MaxTypes) {
                lastSlot = lastSlot ?? m_meteringProfile.MaxSlots - 1;
                // A firstSlot above lastSlot passes this check, but the loop then runs zero times.
                if (firstSlot >= 0 && firstSlot < m_meteringProfile.MaxSlots && lastSlot >= 0 && lastSlot < m_meteringProfile.MaxSlots) {
                    for (var slot = firstSlot; slot <= lastSlot; ++slot) {
                        m_meterValues[meterType, slot].ResetSlot();
                    }
                } else {
                    s_trace.TraceEvent(TraceEventType.Error, $"Reset received invalid slot range {firstSlot}..{lastSlot}");
                }
            } else {
                s_trace.TraceEvent(TraceEventType.Error, $"Reset received invalid meterType {meterType}");
            }
        }

        /// <summary>
        /// Only the peak hold is reset; an entry out of range is ignored without a trace.
        /// </summary>
        public void ResetPeakHold(PRIRORA.NetworkTypes.MeterEntry meterEntry) {
            if (m_meteringProfile.MeterSpecificationIsInRange(meterEntry)) {
                m_meterValues[(int)meterEntry.MeterType, meterEntry.MeterNum].ResetPeakHoldValue();
            }
        }

        public double GetRawMeterValue(PRIRORA.NetworkTypes.MeterEntry meterEntry) {
            if (m_meteringProfile.MeterSpecificationIsInRange(meterEntry)) {
                return m_meterValues[(int)meterEntry.MeterType, meterEntry.MeterNum].SlotVal;
            }
            s_trace.TraceEvent(TraceEventType.Error, "GetRawMeterValue({0}): meter specification is out of range.", meterEntry);
            return 0.0;
        }

        // Get raw and peak hold values. Returns array of size 2 with raw in [0] and peak in [1] (zero if specification is out-of-range).
        public double[] GetRawAndPeakMeterValue(PRIRORA.NetworkTypes.MeterEntry meterEntry) {
            if (m_meteringProfile.MeterSpecificationIsInRange(meterEntry)) {
                var val = m_meterValues[(int)meterEntry.MeterType, meterEntry.MeterNum];
                return new [] { val.SlotVal, val.PeakHoldVal };
            } 
            s_trace.TraceEvent(TraceEventType.Error, "GetRawAndPeakMeterValue({0}): meter specification is out of range.", meterEntry);
            return new [] { 0.0, 0.0 };
        }

        /// <summary>
        /// Snapshot of one slot; the infinite-hold flag defaults to false, and this cache never
        /// sets it.
        /// </summary>
        public struct MeterSlotContents {
            public double Level { get; }
            public double Peak { get; }
            public bool IsOverload { get; }
            public bool IsOverloadInfiniteHold { get; }

            public MeterSlotContents(double level, double peak, bool isOverload, bool isOverloadInfiniteHold = false) {
                Level = level;
                Peak = peak;
                IsOverload = isOverload;
                IsOverloadInfiniteHold = isOverloadInfiniteHold;
            }
        }

        /// <summary>
        /// Returns null rather than zeros when the entry is out of range, so callers can tell a
        /// missing slot from a silent one.
        /// </summary>
        public MeterSlotContents? GetRawPeakOverloadValue(PRIRORA.NetworkTypes.MeterEntry meterEntry) {
            if (m_meteringProfile.MeterSpecificationIsInRange(meterEntry)) {
                var val = m_meterValues[(int)meterEntry.MeterType, meterEntry.MeterNum];
                return new MeterSlotContents(val.SlotVal, val.PeakHoldVal, val.Overload);
            }
            s_trace.TraceEvent(TraceEventType.Error, "GetRawAndPeakMeterValue({0}): meter specification is out of range.", meterEntry);
            return null;
        }

        public bool GetMeterOverload(PRIRORA.NetworkTypes.MeterEntry meterEntry) {
            if (m_meteringProfile.MeterSpecificationIsInRange(meterEntry)) {
                return m_meterValues[(int)meterEntry.MeterType, meterEntry.MeterNum].Overload;
            }
            s_trace.TraceEvent(TraceEventType.Error, "GetMeterOverload({0}): meter specification is out of range.", meterEntry);
            return false;
        }

        /// <summary>
        /// Clears a slot's latched overload and returns true. It returns false, with no change,
        /// when the slot is out of range or the profile does not latch overloads.
        /// </summary>
        public bool ResetLatchedOverload(short meterType, int slot) {
            if (!m_meteringProfile.MeterSpecificationIsInRange(meterType, slot, LegNumber)) {
                s_trace.TraceEvent(TraceEventType.Error, "ResetLatchedOverload({0}, {1}): slot specification is out of range.", meterType, slot);
                return false;
            }
            // Without latching, Overload follows each update, so there is no latch to clear.
            if (!m_meteringProfile.LatchOverloads) {
                return false;
            }
            m_meterValues[meterType, slot].Overload = false;
            return true;
        }

        /// <summary>
        /// Applies one meter reading. signalValue always goes through UpdateSlotVal with the two
        /// durations, while a supplied peak or overload is written afterwards and marks its field
        /// as manually updated.
        /// </summary>
        public void UpdateMeter(short meterType, int slot, double signalValue, double? peak, bool? overload, double peakHoldDuration, double overloadDuration) {
            if (m_meteringProfile.MeterSpecificationIsInRange(meterType, slot, LegNumber)) {
                var meterSlot = m_meterValues[meterType, slot];
                // The flags are set before UpdateSlotVal runs, so that call already sees which
                // fields the caller supplies.
                if (peak.HasValue) {
                    meterSlot.ManuallyUpdatedFields |= ManuallyUpdatedFields.PeakHoldVal;
                }
                if (overload.HasValue) {
                    meterSlot.ManuallyUpdatedFields |= ManuallyUpdatedFields.Overload;
                }
                meterSlot.UpdateSlotVal(signalValue, peakHoldDuration, overloadDuration);
                // Written after UpdateSlotVal, so the supplied peak is the value left in the slot.
                if (peak.HasValue) {
                    meterSlot.PeakHoldVal = peak.Value;
                }
                if (overload.HasValue) {
                    SetOverload(meterSlot, meterType, slot, overload.Value);
                }
            } else {
                s_trace.TraceEvent(TraceEventType.Error, "UpdateFullMeter({0}, {1}, {2}, {3}): slot specification is out of range", meterType, slot, signalValue, overload);
            }
        }

        /// <summary>
        /// With latching off, the flag is stored as given. With latching on, only a change from
        /// false to true sets it and raises LatchedOverloadActivated, and a false input never
        /// clears a latched slot; clearing goes through ResetLatchedOverload.
        /// </summary>
        private void SetOverload(MeterSlot meterSlot, short meterType, int meterSlotNumber, bool overload) {
            if (!m_meteringProfile.LatchOverloads) {
                meterSlot.Overload = overload;
                return;
            }
            if (overload && !meterSlot.Overload) {
                // The meter has gone into overload !
                meterSlot.Overload = true;
                // The event carries a new MeterEntry built from this cache's domain, the meter
                // type, the slot and leg 0.
                LatchedOverloadActivated?.Invoke(this, new MeterEntryEventArgs(new PRIRORA.NetworkTypes.MeterEntry(Domain, meterType, meterSlotNumber, LegNumber)));
            }
        }

        /// <summary>
        /// Writes the LatchedOverloadActivated subscriber count and the profile to the console,
        /// with each line prefixed by preamble.
        /// </summary>
        public void Show(string preamble) {
            Console.WriteLine(preamble + "LatchedOverloadActivated: " + (LatchedOverloadActivated == null ? "zero" : LatchedOverloadActivated.GetInvocationList().Length.ToString(CultureInfo.InvariantCulture)) + " subscribers.");
            Console.WriteLine($"{preamble}Metering Profile: {m_meteringProfile}");
        }
    }
}
