/*
 * Keeps four parallel lists (current level, peak level, overload flag and held overload flag), in
 * which each slot owns a fixed run of entries starting at slotId times the per-entry count. Grow
 * appends to all four lists together, so they always share one length, and it never shrinks them.
 * ResetDataForSlot returns one slot's run to NaN and false.
 */
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.Plugin.Comms
{
    public class MeterDataCollection
    {
        private const float InitialMeterValue = float.NaN;

        private readonly int m_numberValuesPerEntry;

        public List<float> CurrentMetersValues { get; }
        public List<float> PeakMeters { get; }
        public List<bool> Overload { get; }
        public List<bool> OverloadInfHold { get; }

        public MeterDataCollection(int numberValuesPerEntry)
        {
            m_numberValuesPerEntry = numberValuesPerEntry;
            CurrentMetersValues = new List<float>();
            PeakMeters = new List<float>();
            Overload = new List<bool>();
            OverloadInfHold = new List<bool>();
        }

        /// <summary>
        /// Extends the lists to maxSlotId times the per-entry count, so slots 0 to maxSlotId-1 fit.
        /// With 2 values per entry and maxSlotId 3, an empty collection grows to 6 entries; a
        /// maxSlotId whose product is not above the current count adds nothing.
        /// </summary>
        public void Grow(int maxSlotId)
        {
            for (int i = CurrentMetersValues.Count; i < maxSlotId * m_numberValuesPerEntry; i++)
            {
                CurrentMetersValues.Add(InitialMeterValue);
                PeakMeters.Add(InitialMeterValue);
                Overload.Add(false);
                OverloadInfHold.Add(false);
            }
        }

        public void ResetDataForSlot(int slotId)
        {
            // The greater-or-equal also covers the last slot when the lists are exactly full;
            // with n=2 and a count of 6, slot 2 is reset too.
            if (CurrentMetersValues.Count >= ((slotId + 1) * m_numberValuesPerEntry))
            {
                for (int i = 0; i < m_numberValuesPerEntry; i++)
                {
                    CurrentMetersValues[(slotId * m_numberValuesPerEntry) + i] = InitialMeterValue;
                    PeakMeters[(slotId * m_numberValuesPerEntry) + i] = InitialMeterValue;
                    Overload[(slotId * m_numberValuesPerEntry) + i] = false;
                    OverloadInfHold[(slotId * m_numberValuesPerEntry) + i] = false;
                }
            }
        }
    }
}
