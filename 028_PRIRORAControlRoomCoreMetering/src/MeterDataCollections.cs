using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Metering
{
    /// <summary>
    /// A data collection corresponding to meters with graphs.
    /// Every SlotData has entries in the meter value list.
    /// </summary>
    public class GraphDataCollection : MeterDataCollection
    {
        public GraphDataCollection(
            PluginType pluginType,
            int meterDataType,
            int numberValuesPerEntry,
            float defaultMeterValue,
            bool hasPeaks,
            bool hasOverloads,
            int udpUpdateFrequency)
            : base(pluginType,
                meterDataType,
                numberValuesPerEntry,
                defaultMeterValue,
                hasOverloads,
                hasPeaks,
                udpUpdateFrequency)
        {
            // Overloads are not copied in by this collection, so it must be built without them.
            PriroraAssert.Assert(!hasOverloads, "Does not support overloads yet.");
        }

        public override void CopyValuesIn(int slotId, PluginMeterDataMessage dataMessage)
        {
            lock (Lock)
            {
                // The offset is counted in chunks here: offset 2 with size 4 starts at data index
                // 8.
                int dataIndex = dataMessage.ChunkOffset * dataMessage.ChunkSize;
                // Messages for slots not yet grown into are dropped silently.
                if (slotId < CurrentSlotCount)
                {
                    // these are assumed to be equal
                    int meterValueIndex = 0;

                    SlotData slot = Slots[slotId];

                    // Copying stops at whichever ends first, the slot's points or the message's
                    // values, so extra values are discarded.
                    while (dataIndex < NumberOfDataPointsPerEntry && meterValueIndex < dataMessage.CurrentMeterValues.Length)
                    {
                        slot.MeterValues[dataIndex] = dataMessage.CurrentMeterValues[meterValueIndex];
                        if (HasPeaks && dataMessage.PeakValues != null)
                        {
                            slot.PeakValues[dataIndex] = dataMessage.PeakValues[meterValueIndex];
                        }

                        ++meterValueIndex;
                        ++dataIndex;
                    }
                }
            }
        }
    }

    /// <summary>
    /// An abstract class corresponding to the tree structure of meter data.
    /// </summary>
    public abstract class MeterDataCollection
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource(nameof(MeterDataCollection), SourceLevels.Warning);

        private readonly PluginType m_pluginType;
        private readonly int m_meterDataType;
        // slot ids start at 0, since we use lists internally
        private volatile int m_curSlotCount;
        /// <summary>
        /// Must always equal the number of slots not disabled for serialization; the batch sizes
        /// depend on it.
        /// </summary>
        private int m_numEnabledSlots;
        // in high-res meters, it's defined as 0.0, but the variables are called "MinMeterValue"
        private readonly float m_defaultMeterValue;

        public abstract void CopyValuesIn(int slotId, PluginMeterDataMessage dataMessage);

        protected List<SlotData> Slots { get; } = new List<SlotData>();
        protected object Lock { get; } = new object();

        protected MeterDataCollection(
            PluginType pluginType,
            int meterDataType,
            int numberValuesPerEntry,
            float defaultMeterValue,
            bool hasOverloads = true,
            bool hasPeaks = true,
            int udpUpdateFrequency = 1)
        {
            m_pluginType = pluginType;
            m_meterDataType = meterDataType;
            m_defaultMeterValue = defaultMeterValue;

            HasOverloads = hasOverloads;
            HasPeaks = hasPeaks;

            NumberOfDataPointsPerEntry = numberValuesPerEntry;

            UdpUpdateFrequency = udpUpdateFrequency;
        }

        public int NumberOfDataPointsPerEntry { get; }

        protected bool HasPeaks { get; }

        protected bool HasOverloads { get; }

        public int UdpUpdateFrequency { get; }

        /// <summary>
        /// Get copy of current meter data at slot id.
        /// Indexable by data type.
        /// </summary>
        /// <param name="slotId"></param>
        /// <returns></returns>
        public List<float> GetCurrentMeterValues(int slotId)
        {
            if (slotId < m_curSlotCount)
            {
                return Slots[slotId].MeterValues.ToList();
            }

            return new List<float>();
        }

        public float GetCurrentMeterValue(int slotId, int leg)
        {
            if (slotId < m_curSlotCount)
            {
                return Slots[slotId].MeterValues[leg];
            }

            return m_defaultMeterValue;
        }

        /// <summary>
        /// Get copy of current peak data at slot id.
        /// Indexable by data type.
        /// </summary>
        /// <param name="slotId"></param>
        /// <returns></returns>
        public List<float> GetCurrentPeakValues(int slotId)
        {
            if (slotId < m_curSlotCount)
            {
                return Slots[slotId].PeakValues.ToList();
            }

            return new List<float>();
        }

        public float GetCurrentPeakValue(int slotId, int leg)
        {
            if (slotId < m_curSlotCount)
            {
                return Slots[slotId].PeakValues[leg];
            }

            return m_defaultMeterValue;
        }

        /// <summary>
        /// Get copy of current overload data at slot id.
        /// Indexable by data type.
        /// </summary>
        /// <param name="slotId"></param>
        /// <returns></returns>
        public List<bool> GetCurrentOverloadValues(int slotId)
        {
            if (slotId < m_curSlotCount)
            {
                return Slots[slotId].OverloadValues.ToList();
            }

            return new List<bool>();
        }

        public bool GetCurrentOverloadValue(int slotId, int leg)
        {
            if (slotId < m_curSlotCount)
            {
                return Slots[slotId].OverloadValues[leg];
            }

            return false;
        }

        /// <summary>
        /// Only used for meter UDP messages at the moment.
        /// </summary>
        /// <param name="slotId"></param>
        /// <returns></returns>
        public List<bool> GetCurrentInfOverloadValues(int slotId)
        {
            if (slotId < m_curSlotCount)
            {
                return Slots[slotId].InfOverloadValues.ToList();
            }

            return new List<bool>();
        }

        public bool GetCurrentInfOverloadValue(int slotId, int leg)
        {
            if (slotId < m_curSlotCount)
            {
                return Slots[slotId].InfOverloadValues[leg];
            }

            return false;
        }

        public int CurrentSlotCount => m_curSlotCount;

        /// <summary>
        /// Reset all data to original values, while keeping the same slot count.
        /// </summary>
        public void ClearAllDataToInitialValues()
        {
            // Runs without the lock, so it can race with Grow or CopyValuesIn.
            for (int i = 0; i < CurrentSlotCount; ++i)
            {
                Slots[i].Reset();
            }
        }

        /// <summary>
        /// Grow if needed, do nothing if not.
        /// </summary>
        /// <param name="maxSlotId"></param>
        /// <param name="disableSerialization">whether new slots should be set to disable serialization</param>
        public void Grow(int maxSlotId, bool disableSerialization = false)
        {
            lock (Lock)
            {
                int maxSlotCount = maxSlotId + 1;
                // Slot ids are list indexes, so growing to id 5 adds slots until there are six; a
                // smaller id does nothing.
                while (CurrentSlotCount < maxSlotCount)
                {
                    var newSlot = new SlotData(NumberOfDataPointsPerEntry, HasPeaks, HasOverloads, m_defaultMeterValue);
                    Slots.Add(newSlot);
                    ++m_curSlotCount;

                    // slots created for hot plug purpose probably should be disabled initially
                    if (disableSerialization)
                    {
                        // disabling method will set the flag to disabled and properly handle counter
                        newSlot.SetDisabledForSerialization(true);
                    }
                    else
                    {
                        // enabling, thus are active, so we update the counter as well
                        ++m_numEnabledSlots;
                    }
                }
            }
        }

        /// <summary>
        /// When sGraph hot plugs and gets reassigned, we need to reset the data. We also re-enable the new slot (assumes this is controller requested).
        /// </summary>
        /// <param name="slotId"></param>
        /// <param name="disableSerialization">whether the reset slot needs to be disabled for serialization</param>
        public void ResetDataForSlot(int slotId, bool disableSerialization = false)
        {
            lock (Lock)
            {
                if (slotId < CurrentSlotCount)
                {
                    SlotData slotData = Slots[slotId];
                    // The counter is updated before the reset so the enabled count stays
                    // consistent with the flag.
                    SetDisableSerializationForSlot(slotData, disableSerialization);
                    slotData.Reset();
                }
            }
        }

        public void SetDisableSerializationForSlot(int slotId, bool isDisabled)
        {
            lock (Lock)
            {
                if (slotId < CurrentSlotCount)
                {
                    SlotData slotData = Slots[slotId];
                    SetDisableSerializationForSlot(slotData, isDisabled);
                }
            }
        }

        public void SetDisableSerializationForAllSlots(bool isDisabled)
        {
            lock (Lock)
            {
                for (int slotId = 0; slotId < CurrentSlotCount; ++slotId)
                {
                    SlotData slotData = Slots[slotId];
                    SetDisableSerializationForSlot(slotData, isDisabled);
                }
            }
        }

        public bool GetDisableSerializationForSlot(int slotId)
        {
            lock (Lock)
            {
                if (slotId < CurrentSlotCount)
                {
                    return Slots[slotId].IsDisabledForSerialization;
                }

                return false;
            }
        }

        /// <summary>
        /// Callers must hold Lock; the counter only changes when the flag actually flips, so
        /// repeated calls keep it right.
        /// </summary>
        private void SetDisableSerializationForSlot(SlotData slot, bool isDisabled)
        {
            if (slot.IsDisabledForSerialization != isDisabled)
            {
                slot.SetDisabledForSerialization(isDisabled);
                if (isDisabled)
                {
                    --m_numEnabledSlots; // no longer enabled
                }
                else
                {
                    ++m_numEnabledSlots; // newly enabled
                }
            }
        }

        public List<MeterValuesBatchData> GetDataForSerializer(int maxMeterBytesToCopyPerBatch = 6000)
        {
            lock (Lock)
            {
                // Assumes every slot has the size of slot 0: 10 enabled slots of 120 bytes gives
                // 1200.
                int totalBytesForSerializer = GetTotalBytesForSerializer();
                if (totalBytesForSerializer == 0)
                {
                    // Nothing to send, return empty list of data
                    return new List<MeterValuesBatchData>();
                }

                // Fits in one batch at or under the limit, e.g. 1200 bytes against the default
                // 6000.
                if (totalBytesForSerializer <= maxMeterBytesToCopyPerBatch)
                {
                    // all the data can fit in a single UDP datagram
                    return new List<MeterValuesBatchData> { MakeSingleBatchDataFromEnabledSlots() };
                }

                return MakeMultiBatchDataFromEnabledSlots(maxMeterBytesToCopyPerBatch);
            }
        }

        private MeterValuesBatchData MakeSingleBatchDataFromEnabledSlots()
        {
            // Arrays are sized from the enabled count; if the count drifts from the flags, the
            // copy below overruns or leaves gaps.
            MeterValuesBatchData data = InitBatchData(m_numEnabledSlots * NumberOfDataPointsPerEntry);
            var slotNumbers = new List<int>();
            int dataPos = 0;

            for (int slotNum = 0; slotNum < CurrentSlotCount; ++slotNum)
            {
                SlotData slot = Slots[slotNum];

                if (!slot.IsDisabledForSerialization)
                {
                    slotNumbers.Add(slotNum);
                    CopySlotDataToBatch(slot, data, 0, dataPos, NumberOfDataPointsPerEntry);
                    dataPos += NumberOfDataPointsPerEntry;
                }
            }

            data.SlotNumbers = slotNumbers.ToArray();
            
            return data;
        }

        private List<MeterValuesBatchData> MakeMultiBatchDataFromEnabledSlots(int maxMeterBytesToCopyPerBatch)
        {
            // An average slot size; with zero enabled slots the early return above prevents
            // division by zero.
            int singleSlotBytes = GetTotalBytesForSerializer() / m_numEnabledSlots;
            IEnumerable<int> slots = GetActiveSlots();

            // split a single slot into multiple datagrams if a single slot is too large
            // this will only be common on GF slots with switches in them
            if (singleSlotBytes > maxMeterBytesToCopyPerBatch)
            {
                var mvbdList = new List<MeterValuesBatchData>();
                foreach (int slotNumber in slots)
                {
                    mvbdList.AddRange(GetMultiBatchDataFromSingleSlot(slotNumber, maxMeterBytesToCopyPerBatch));
                }

                return mvbdList;
            }

            return GetMultiBatchDataFromSlots(slots.ToList(), maxMeterBytesToCopyPerBatch);
        }

        /// <summary>
        /// Return data for subset of slots, assuming they are smaller than the max size required.
        /// </summary>
        /// <param name="slots"></param>
        /// <param name="maxMeterBytesPerBatch"></param>
        /// <returns></returns>
        private List<MeterValuesBatchData> GetMultiBatchDataFromSlots(List<int> slots, int maxMeterBytesPerBatch)
        {
            // Return list of data batches
            var mvbdList = new List<MeterValuesBatchData>();

            if (slots.Count == 0)
            {
                // we shouldn't even be allowed to call this method with no slots
                s_trace.TraceEvent(TraceEventType.Error,
                    $"GetMultiBatchDataFromSlots no slots to send for {m_pluginType}");
                return mvbdList;
            }

            // Collections for accumulating meter data for new batch
            var meterValues = new List<float>();
            List<float> peakValues = null;
            List<bool> overloadValues = null;
            List<bool> infOverloadValues = null;
            var slotNumbers = new List<int>();
            if (HasPeaks)
            {
                peakValues = new List<float>();
            }

            if (HasOverloads)
            {
                overloadValues = new List<bool>();
                infOverloadValues = new List<bool>();
            }

            int currentBatchSizeBytes = 0;

            foreach (int slotId in slots)
            {
                var slotData = Slots[slotId];
                // A new batch starts before adding a slot that would reach the limit, never while
                // the batch is empty, so one slot always fits even if large.
                if (currentBatchSizeBytes + slotData.DataSizeInBytesForSerializer >= maxMeterBytesPerBatch
                    && slotNumbers.Count > 0)
                {
                    // reset size for next batch
                    currentBatchSizeBytes = 0;

                    // start new data batch
                    mvbdList.Add(MakeBatchFromAccumulatedData());
                }

                // add this to data accumulators
                currentBatchSizeBytes += slotData.DataSizeInBytesForSerializer;

                for (int i = 0; i < slotData.NumEntriesPerSlot; ++i)
                {
                    meterValues.Add(slotData.MeterValues[i]);
                    if (HasPeaks)
                    {
                        peakValues.Add(slotData.PeakValues[i]);
                    }

                    if (HasOverloads)
                    {
                        overloadValues.Add(slotData.OverloadValues[i]);
                        infOverloadValues.Add(slotData.InfOverloadValues[i]);
                    }
                }

                // add slot index
                slotNumbers.Add(slotId);
            }

            if (slotNumbers.Count > 0)
            {
                mvbdList.Add(MakeBatchFromAccumulatedData());
            }

            return mvbdList;

            // Builds a batch from the accumulators and clears them so the next batch starts empty.
            MeterValuesBatchData MakeBatchFromAccumulatedData()
            {
                MeterValuesBatchData mvbd = InitBatchData(0);
                // ChunkSize counts values, not slots: three slots of two points give six.
                mvbd.ChunkSize = meterValues.Count; // number of values
                mvbd.CurrentMeterValues = meterValues.ToArray();
                meterValues.Clear();

                if (HasPeaks)
                {
                    mvbd.PeakValues = peakValues.ToArray();
                    peakValues.Clear();
                }

                if (HasOverloads)
                {
                    mvbd.OverloadValues = overloadValues.ToArray();
                    overloadValues.Clear();

                    mvbd.OverloadInfHoldValues = infOverloadValues.ToArray();
                    infOverloadValues.Clear();
                }

                // Add in the slot numbers
                mvbd.SlotNumbers = slotNumbers.ToArray();
                slotNumbers.Clear();

                return mvbd;
            }
        }

        /// <summary>
        /// Return data for single slot, which assumes this slot is large and needs splitting into multiple datagrams.
        /// </summary>
        /// <param name="slotNumber"></param>
        /// <param name="maxMeterBytesPerBatch"></param>
        /// <returns></returns>
        private List<MeterValuesBatchData> GetMultiBatchDataFromSingleSlot(int slotNumber, int maxMeterBytesPerBatch)
        {
            var mvbdList = new List<MeterValuesBatchData>();
            SlotData slot = Slots[slotNumber];

            if (slot.IsDisabledForSerialization)
            {
                s_trace.TraceEvent(TraceEventType.Error,
                    $"Cannot use disabled slot in GetMultiBatchDataForSingleSlot for {m_pluginType}");
                return mvbdList;
            }

            // careful: GF slots contain more than one leg!
            int byteSizePerEntry = slot.DataSizeInBytesForSerializer / slot.NumEntriesPerSlot;
            // With 6000-byte batches and 12 bytes per entry, each full batch carries 500 entries.
            int maxEntriesPerBatch = maxMeterBytesPerBatch / byteSizePerEntry;

            int chunkOffset = 0;
            for (int bytesCovered = 0; bytesCovered < slot.DataSizeInBytesForSerializer;)
            {
                int entriesForThisBatch;

                // Full batches while a whole limit of bytes remains, then one remainder batch.
                if (bytesCovered + maxMeterBytesPerBatch <= slot.DataSizeInBytesForSerializer)
                {
                    // copy max amount that we can send
                    entriesForThisBatch = maxEntriesPerBatch;
                    bytesCovered += maxEntriesPerBatch * byteSizePerEntry;
                }
                else
                {
                    // copy the remaining amount that we have
                    entriesForThisBatch = (slot.DataSizeInBytesForSerializer - bytesCovered) / byteSizePerEntry;
                    // just set to max so we exit loop
                    bytesCovered += entriesForThisBatch * byteSizePerEntry;
                }

                // we don't know how many datapoints will be non-zero, so make sure the length is exact
                MeterValuesBatchData data = InitBatchData(entriesForThisBatch);
                // ChunkOffset here is the entry index within the slot, so the receiver can place
                // each piece.
                data.ChunkOffset = chunkOffset;
                data.SlotNumbers = new int[] { slotNumber };

                // Copies entries from the slot offset into the start of the new batch.
                CopySlotDataToBatch(slot, data, chunkOffset, 0, entriesForThisBatch);

                chunkOffset += entriesForThisBatch;
                mvbdList.Add(data);
            }

            return mvbdList;
        }

        private void CopySlotDataToBatch(
            SlotData slotData, MeterValuesBatchData batchData, int slotStartPos, int batchStartPos, int numEntries)
        {
            for (int i = 0; i < numEntries; ++i)
            {
                batchData.CurrentMeterValues[batchStartPos + i] = slotData.MeterValues[slotStartPos + i];
                if (HasPeaks)
                {
                    batchData.PeakValues[batchStartPos + i] = slotData.PeakValues[slotStartPos + i];
                }

                if (HasOverloads)
                {
                    batchData.OverloadValues[batchStartPos + i] = slotData.OverloadValues[slotStartPos + i];
                    batchData.OverloadInfHoldValues[batchStartPos + i] = slotData.InfOverloadValues[slotStartPos + i];
                }
            }
        }

        protected MeterValuesBatchData InitBatchData(int dataArrayLen)
        {
            var data = new MeterValuesBatchData
            {
                MeterGroup = GuiMeterGroupExtensions.GuiMeterGroupFromPluginType(m_pluginType),
                MeterDataType = m_meterDataType,
                MaxValueCount = NumberOfDataPointsPerEntry,
                ChunkOffset = 0,
                HasPeaks = HasPeaks,
                HasOverloads = HasOverloads
            };

            // Length zero leaves the arrays null so callers can assign their own, as the
            // accumulated batches do.
            if (dataArrayLen > 0)
            {
                data.CurrentMeterValues = new float[dataArrayLen];
                data.ChunkSize = dataArrayLen;

                if (HasPeaks)
                {
                    data.PeakValues = new float[dataArrayLen];
                }
                
                if (HasOverloads)
                {
                    data.OverloadValues = new bool[dataArrayLen];
                    data.OverloadInfHoldValues = new bool[dataArrayLen];
                }
            }

            return data;
        }

        protected int GetTotalBytesForSerializer()
        {
            if (CurrentSlotCount > 0)
            {
                // Uses slot 0's maximum size for all slots, so the estimate only holds when every
                // slot has the same layout.
                return Slots[0].MaxDataSizeBytesForSerializer * m_numEnabledSlots;
            }

            return 0;
        }

        /// <summary>
        /// Lazily yields enabled slots in id order; enumerate it while holding Lock.
        /// </summary>
        private IEnumerable<int> GetActiveSlots()
        {
            for (int slotId = 0; slotId < CurrentSlotCount; ++slotId)
            {
                if (!Slots[slotId].IsDisabledForSerialization)
                {
                    yield return slotId;
                }
            }
        }

        public override string ToString()
        {
            return string.Format("Plugin={0} meter={1} numLegs={2} count={3}", m_pluginType, m_meterDataType,
                NumberOfDataPointsPerEntry,
                CurrentSlotCount);
        }
    }
}
