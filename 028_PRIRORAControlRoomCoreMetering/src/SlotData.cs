/*
 * One slot's four value arrays (current, peak, overload and infinite-hold overload), all of length
 * NumEntriesPerSlot and all allocated whatever the flags say. The peak and overload flags affect
 * only the byte estimate used for serialization, and that estimate drops to zero while the slot is
 * disabled.
 */
namespace PRIRORA.ControlRoomCore.Metering
{
    public class SlotData
    {
        /// <summary>
        /// Equals MaxDataSizeBytesForSerializer while enabled and 0 while disabled. It is
        /// recomputed whenever the disabled flag changes.
        /// </summary>
        public int DataSizeInBytesForSerializer { get; private set; }
        public int MaxDataSizeBytesForSerializer { get; }

        public bool IsDisabledForSerialization { get; private set; }

        public int NumEntriesPerSlot { get; }

        public float[] MeterValues { get; }
        public float[] PeakValues { get; }

        public bool[] OverloadValues { get; }
        public bool[] InfOverloadValues { get; }

        private readonly bool m_hasPeaks;
        private readonly bool m_hasOverloads;
        private readonly float m_defaultMeterValue;

        public SlotData(int numEntriesPerSlot, bool hasPeaks, bool hasOverloads, float defaultMeterValue)
        {
            m_hasPeaks = hasPeaks;
            m_hasOverloads = hasOverloads;
            m_defaultMeterValue = defaultMeterValue;
            NumEntriesPerSlot = numEntriesPerSlot;
            MeterValues = new float[NumEntriesPerSlot];
            PeakValues = new float[NumEntriesPerSlot];
            OverloadValues = new bool[NumEntriesPerSlot];
            InfOverloadValues = new bool[NumEntriesPerSlot];

            MaxDataSizeBytesForSerializer = GetMaxSlotBytes();
            DataSizeInBytesForSerializer = GetSlotBytesCount();
            // Reset runs after every array exists and fills them with the default value, because
            // new arrays would otherwise hold 0 and false.
            Reset();
        }

        public void SetDisabledForSerialization(bool disabled)
        {
            IsDisabledForSerialization = disabled;
            DataSizeInBytesForSerializer = GetSlotBytesCount();
        }

        /// <summary>
        /// Leaves the serialization flag and the byte counts unchanged.
        /// </summary>
        public void Reset()
        {
            for (var i = 0; i < NumEntriesPerSlot; ++i)
            {
                MeterValues[i] = m_defaultMeterValue;
                PeakValues[i] = m_defaultMeterValue;
                OverloadValues[i] = InfOverloadValues[i] = false;
            }
        }

        /// <summary>
        /// Example: 2 entries with peaks and overloads gives 2*4 + 2*4 + 2*1*2 = 20 bytes, since
        /// sizeof(bool) is 1.
        /// </summary>
        private int GetMaxSlotBytes()
        {
            // Meters are floating point (4 bytes, fixed width)
            int maxSize = NumEntriesPerSlot * sizeof(float);
            if (m_hasPeaks)
            {
                maxSize += NumEntriesPerSlot * sizeof(float);
            }

            if (m_hasOverloads)
            {
                // I.e 2 x bools
                maxSize += NumEntriesPerSlot * sizeof(bool) * 2;
            }

            return maxSize;
        }

        private int GetSlotBytesCount()
        {
            return IsDisabledForSerialization ? 0 : MaxDataSizeBytesForSerializer;
        }
    }
}
