/*
 * Holds one MeterDataCollection per meter type for a single plugin type, each covering every slot
 * of that plugin, and acts as the data source polled by a UdpMeterDataSendTimer. Meter types are
 * registered once with AddMeterType. Slots are then added, reset or disabled across every
 * collection at once, incoming messages go to the collection named by their meter type, and reads
 * query that same collection. On each timer tick, SendMeterDataViaUdp walks the collections, sends
 * as protobuf batches those whose update frequency divides the current frame number, and then
 * advances the frame counter through a cycle of eight.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ProtoBuf;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.DrameTia;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Metering
{
    public class PluginDataStore : IUdpMeterDataSource
    {
        private readonly PluginType m_pluginType;
        /// <summary>
        /// The byte limit handed to each collection's GetDataForSerializer when it splits its data
        /// into batches. The constructor can override it.
        /// </summary>
        private const int DefaultMaxBatchSizeBytes = 6000;
        private readonly int m_maxBatchSizeBytes;
        /// <summary>
        /// The length of the frame cycle. udpUpdateFrequency is asserted not to exceed it.
        /// </summary>
        private const int NumUdpFramesPerCycle = 8;

        // Common pattern for sending data with differing send frequencies
        // Frame 0 | Frame 1 | Frame 2 | Frame 3 | ... | Frame n-1
        // Call SendMeterDataViaUdp() 8 times in a loop, sending the data once every N iterations

        private int m_curUdpUpdateFrame = 0;

        /// <summary>
        /// Keyed by the meter type as an int, taken from the plugin-specific meter enums by the
        /// caller.
        /// </summary>
        private readonly Dictionary<int, MeterDataCollection> m_meterData = new Dictionary<int, MeterDataCollection>();

        public PluginDataStore(PluginType pluginType, int maxBatchSizeBytes = DefaultMaxBatchSizeBytes)
        {
            m_pluginType = pluginType;
            m_maxBatchSizeBytes = maxBatchSizeBytes;
        }

        public void AddOrResetSlotId(int slotId, bool disableSerialization = false)
        {
            foreach (var meterData in m_meterData.Values)
            {
                // Example: with CurrentSlotCount 2, slotId 2 gives 2 < 3, so the collection grows.
                // slotId 1 gives 2 < 2, which is false, so that slot is reset instead.
                if (meterData.CurrentSlotCount < slotId + 1)
                {
                    meterData.Grow(slotId, disableSerialization);
                }
                else
                {
                    meterData.ResetDataForSlot(slotId, disableSerialization);
                }
            }
        }

        public void SetSlotDataIsDisabledForSerialization(int slotId, bool disable)
        {
            foreach (var meterData in m_meterData.Values)
            {
                meterData.SetDisableSerializationForSlot(slotId, disable);
            }
        }

        public void SetAllSlotDataIsDisabledForSerialization(bool disable)
        {
            foreach (var meterData in m_meterData.Values)
            {
                meterData.SetDisableSerializationForAllSlots(disable);
            }
        }

        /// <summary>
        /// A duplicate meter type fails the assertion and keeps the existing collection.
        /// isPlotMeter picks GraphDataCollection; otherwise SignalMeterDataCollection is used,
        /// which ignores plotMeterUsesPeaks.
        /// </summary>
        public void AddMeterType(int meterType, int maxNumDatapointsPerInstance, float defaultMeterValue, bool isPlotMeter = false, bool plotMeterUsesPeaks = true, int udpUpdateFrequency = 1)
        {
            PriroraAssert.Assert(udpUpdateFrequency <= NumUdpFramesPerCycle);

            if (!m_meterData.ContainsKey(meterType))
            {
                MeterDataCollection newDataCollection;
                if (isPlotMeter)
                {
                    newDataCollection = new GraphDataCollection(m_pluginType, meterType, maxNumDatapointsPerInstance, defaultMeterValue, plotMeterUsesPeaks, false, udpUpdateFrequency);
                }
                else
                {
                    newDataCollection = new SignalMeterDataCollection(m_pluginType, meterType, maxNumDatapointsPerInstance, defaultMeterValue, udpUpdateFrequency);
                }
                m_meterData.Add(meterType, newDataCollection);
            }
            else
            {
                PriroraAssert.Fail($"Attempt to add meterType {meterType} but it's already been registered.");
            }
        }

        /// <summary>
        /// meterType must have been registered with AddMeterType, or the dictionary lookup throws.
        /// </summary>
        public void NewDataValues(int meterType, int slotId, PluginMeterDataMessage newValues)
        {
            m_meterData[meterType].CopyValuesIn(slotId, newValues);
        }

        public List<float> ReadCurrentMeterValues(int meterType, int slotId)
        {
            return m_meterData[meterType].GetCurrentMeterValues(slotId);
        }

        public double ReadCurrentMeterValue(int meterType, int slotId, int leg)
        {
            return m_meterData[meterType].GetCurrentMeterValue(slotId, leg);
        }

        public List<float> ReadPeakMeterValues(int meterType, int slotId)
        {
            return m_meterData[meterType].GetCurrentPeakValues(slotId);
        }

        public double ReadPeakMeterValue(int meterType, int slotId, int leg)
        {
            return m_meterData[meterType].GetCurrentPeakValue(slotId, leg);
        }

        public List<bool> ReadOverloadValues(int meterType, int slotId)
        {
            return m_meterData[meterType].GetCurrentOverloadValues(slotId);
        }

        public bool ReadOverloadValue(int meterType, int slotId, int leg)
        {
            return m_meterData[meterType].GetCurrentOverloadValue(slotId, leg);
        }

        public List<bool> ReadOverloadInfHoldValues(int meterType, int slotId)
        {
            return m_meterData[meterType].GetCurrentInfOverloadValues(slotId);
        }

        public bool ReadOverloadInfHoldValue(int meterType, int slotId, int leg)
        {
            return m_meterData[meterType].GetCurrentInfOverloadValue(slotId, leg);
        }


        // IUdpMeterDataSource implementations
        public void SendMeterDataViaUdp(IUdpBatchSender udpSender)
        {
            // Every registered collection is considered on every tick. Whether it actually sends
            // is decided per collection against the same frame number.
            foreach (var dataCollection in m_meterData)
            {
                SendCollectionViaUdp(dataCollection.Key, udpSender);
            }

            // The counter advances only after every collection has been considered, and wraps from
            // 7 back to 0.
            m_curUdpUpdateFrame++;
            if (m_curUdpUpdateFrame == NumUdpFramesPerCycle)
            {
                m_curUdpUpdateFrame = 0;
            }
        }

        // Private methods

        private void SendCollectionViaUdp(int meterDataType, IUdpBatchSender sender)
        {
            var collectionData = m_meterData[meterDataType];
            // Example: frequency 1 sends on every tick, and frequency 4 sends on frames 0 and 4.
            // Frequency 3 sends on frames 0, 3 and 6 and then 0 again, so the gaps are 3, 3 and 2
            // ticks.
            if (m_curUdpUpdateFrame % collectionData.UdpUpdateFrequency == 0)
            {
                // Each batch is serialised with protobuf-net into its own byte array and passed to
                // the sender as a separate SendDataBatch call.
                foreach (var batch in collectionData.GetDataForSerializer(m_maxBatchSizeBytes))
                {
                    byte[] result;

                    using (var memStream = new MemoryStream())
                    {
                        Serializer.Serialize(memStream, batch);
                        result = memStream.ToArray();
                    }

                    sender.SendDataBatch(result);
                }
            }
        }
    }
}
