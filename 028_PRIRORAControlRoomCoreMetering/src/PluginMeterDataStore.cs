using System;
using System.Collections.Generic;
using System.IO;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Metering
{
    /// <summary>
    /// A common data store for the plugins that handles the storage and retrieval of plugin meter data
    /// </summary>
    public class PluginMeterDataStore : IUdpMeterDataSource {
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource(
            "PluginMeterDataStore", System.Diagnostics.SourceLevels.Warning);

        readonly int m_maxNumberChannels;
        readonly PluginType m_pluginType;

        /// <summary>
        /// Keyed by meter type; each collection holds flat lists where a slot's channels sit at
        /// slotId * m_maxNumberChannels + channel. With 2 channels, slot 3 channel 1 is index 7.
        /// </summary>
        readonly Dictionary<int, MeterDataCollection>
            m_meterData = new Dictionary<int, MeterDataCollection>();

        /// <summary>
        /// Guards the list contents of every collection; the dictionary itself is only changed by
        /// AddMeterType, which takes no lock.
        /// </summary>
        readonly object m_lock = new object();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="maxNumberChannels"></param>
        /// <param name="pluginType"></param>
        public PluginMeterDataStore(int maxNumberChannels, PluginType pluginType) {
            m_pluginType = pluginType;
            m_maxNumberChannels = maxNumberChannels;
        }

        /// <summary>
        /// Sets the specified slot id to have 0 values, if the slot id doesn't already exist, create a new one
        /// </summary>
        /// <param name="slotId"></param>
        public void AddOrResetSlotId(int slotId) {
            // A slot whose end index, (slotId + 1) * channels, is beyond the current list grows
            // the lists; otherwise the existing entries are cleared. With 2 channels, slot 4 needs
            // 10 entries.
            foreach (var metertype in m_meterData) {
                if (metertype.Value.CurrentMetersValues.Count < (slotId + 1) * m_maxNumberChannels) {
                    lock (m_lock) {
                        metertype.Value.Grow(slotId);
                    }
                }
                else {
                    lock (m_lock) {
                        metertype.Value.ResetDataForSlot(slotId);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a new meter type to the store
        /// </summary>
        /// <param name="meterType"></param>
        public void AddMeterType(int meterType) {
            // Throws if the same meter type is added twice, since Dictionary.Add rejects duplicate
            // keys.
            m_meterData.Add(meterType, new MeterDataCollection(m_maxNumberChannels));
        }

        /// <summary>
        /// Adds the new meter data to the store
        /// </summary>
        /// <param name="meterType"></param>
        /// <param name="slotId"></param>
        /// <param name="newValues"></param>
        public void NewMeterData(int meterType, int slotId, PluginMeterDataMessage newValues) {
            // Negative slots are rejected with a warning; slots past the end are caught per value
            // below instead.
            if (slotId < 0) {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0,
                    "NewMeterData: Slot ID ({0}) is not valid", slotId);
                return;
            }
            // Slot 5 with 2 channels starts at entry 10.
            var arrayOffset = slotId * m_maxNumberChannels;

            // All four lists are updated under one lock so a reader or a UDP copy never sees
            // current values from one message and peaks from another.
            lock (m_lock) {
                //current meters
                for (var i = 0; i < m_maxNumberChannels && i < newValues.CurrentMeterValues.Length; i++) {
                    // Values for a slot not yet grown by AddOrResetSlotId are dropped with a
                    // warning rather than extending the list.
                    if (arrayOffset + i < m_meterData[meterType].CurrentMetersValues.Count) {
                        m_meterData[meterType].CurrentMetersValues[arrayOffset + i] = newValues.CurrentMeterValues[i];
                    }
                    else {
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0,
                            "NewMeterData: Slot ID plus channel offset ({0}) exceeds size of CurrentMetersValues store ({1})", 
                            slotId + i, m_meterData[meterType].CurrentMetersValues.Count);
                    }
                }
                //peak meters
                for (var i = 0; i < m_maxNumberChannels && i < newValues.PeakValues.Length; i++) {
                    if (arrayOffset + i < m_meterData[meterType].PeakMeters.Count) {
                        m_meterData[meterType].PeakMeters[arrayOffset + i] = newValues.PeakValues[i];
                    } else {
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0,
                            "NewMeterData: Slot ID plus channel offset ({0}) exceeds size of PeakValues store ({1})",
                            slotId + i, m_meterData[meterType].CurrentMetersValues.Count);
                    }
                }
                //overload
                for (var i = 0; i < m_maxNumberChannels && i < newValues.OverloadValues.Length; i++) {
                    if (arrayOffset + i < m_meterData[meterType].Overload.Count) {
                        m_meterData[meterType].Overload[arrayOffset + i] = newValues.OverloadValues[i];
                    }
                    else {
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0,
                            "NewMeterData: Slot ID plus channel offset ({0}) exceeds size of OverloadValues store ({1})",
                            slotId + i, m_meterData[meterType].CurrentMetersValues.Count);
                    }
                }
                //overload infhold
                for (var i = 0; i < m_maxNumberChannels && i < newValues.OverloadInfHoldValues.Length; i++) {
                    if (arrayOffset + i < m_meterData[meterType].OverloadInfHold.Count) {
                        m_meterData[meterType].OverloadInfHold[arrayOffset + i] =
                            newValues.OverloadInfHoldValues[i];
                    }
                    else {
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0,
                            "NewMeterData: Slot ID plus channel offset ({0}) exceeds size of OverloadInfHoldValues store ({1})",
                            slotId + i, m_meterData[meterType].CurrentMetersValues.Count);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the current meter values for the specified meter type and slot id
        /// </summary>
        /// <param name="meterType"></param>
        /// <param name="slotId"></param>
        /// <returns></returns>
        public List<float> ReadCurrentMeterValues(int meterType, int slotId) {
            // GetRange throws if the slot's full channel range is not present in the list.
            var arrayOffset = slotId * m_maxNumberChannels;
            lock (m_lock) {
                return m_meterData[meterType].CurrentMetersValues.GetRange(arrayOffset, m_maxNumberChannels);
            }
        }

        /// <summary>
        /// Gets one meter value from the current meter list for the specified meter type, slot id and leg
        /// </summary>
        /// <param name="meterType"></param>
        /// <param name="slotId"></param>
        /// <param name="leg"></param>
        /// <returns></returns>
        public double ReadCurrentMeterValue(int meterType, int slotId, int leg) {
            // Slot 2 leg 1 with 2 channels reads entry 5; a leg at or above the channel count
            // would read the next slot's entry.
            var arrayOffset = slotId * m_maxNumberChannels + leg;
            lock (m_lock) {
                return m_meterData[meterType].CurrentMetersValues[arrayOffset];
            }
        } 

        /// <summary>
        /// Reads the peak meter values for the specified meter type and slot id
        /// </summary>
        /// <param name="meterType"></param>
        /// <param name="slotId"></param>
        /// <returns></returns>
        public List<float> ReadPeakMeterValues(int meterType, int slotId) {
            var arrayOffset = slotId * m_maxNumberChannels;
            lock (m_lock) {
                return m_meterData[meterType].PeakMeters.GetRange(arrayOffset, m_maxNumberChannels);
            }
        }

        /// <summary>
        /// Gets one meter value from the peak meter list for the specified meter type, slot id and leg
        /// </summary>
        /// <param name="meterType"></param>
        /// <param name="slotId"></param>
        /// <param name="leg"></param>
        /// <returns></returns>
        public double ReadPeakMeterValue(int meterType, int slotId, int leg) {
            var arrayOffset = slotId * m_maxNumberChannels + leg;
            lock (m_lock) {
                return m_meterData[meterType].PeakMeters[arrayOffset];
            }
        }

        /// <summary>
        /// Reads the overload values for the specified meter type and slot id
        /// </summary>
        /// <param name="meterType"></param>
        /// <param name="slotId"></param>
        /// <returns></returns>
        public List<bool> ReadOverloadValues(int meterType, int slotId) {
            var arrayOffset = slotId * m_maxNumberChannels;
            lock (m_lock) {
                return m_meterData[meterType].Overload.GetRange(arrayOffset, m_maxNumberChannels);
            }
        }

        /// <summary>
        /// Reads one overload value for the specified meter type, slot id and leg
        /// </summary>
        /// <param name="meterType"></param>
        /// <param name="slotId"></param>
        /// <param name="leg"></param>
        /// <returns></returns>
        public bool ReadOverloadValue(int meterType, int slotId, int leg) {
            var arrayOffset = slotId * m_maxNumberChannels + leg;
            lock (m_lock) {
                return m_meterData[meterType].Overload[arrayOffset];
            }
        }

        /// <summary>
        /// Reads the overload info hold values for the specified meter type and slot id
        /// </summary>
        /// <param name="meterType"></param>
        /// <param name="slotId"></param>
        /// <returns></returns>
        public List<bool> ReadOverloadInfHoldValues(int meterType, int slotId) {
            var arrayOffset = slotId * m_maxNumberChannels;
            lock (m_lock) {
                return m_meterData[meterType].OverloadInfHold.GetRange(arrayOffset, m_maxNumberChannels);
            }
        }

        /// <summary>
        /// Reads one overload info hold value for the specified meter type, slot id and leg
        /// </summary>
        /// <param name="meterType"></param>
        /// <param name="slotId"></param>
        /// <param name="leg"></param>
        /// <returns></returns>
        public bool ReadOverloadInfHoldValue(int meterType, int slotId, int leg) {
            var arrayOffset = slotId * m_maxNumberChannels + leg;
            lock (m_lock) {
                return m_meterData[meterType].OverloadInfHold[arrayOffset];
            }
        }
        #region IUdpMeterDataSource implementation

        /// <summary>
        /// Every meter type in the store is sent, each as its own series of batches.
        /// </summary>
        public void SendMeterDataViaUdp(IUdpBatchSender udpSender) {
            foreach (var entry in m_meterData) {
                SendCollectionViaUdp(entry.Key, udpSender);
            }
        }

        private void SendCollectionViaUdp(int meterDataType, IUdpBatchSender sender) {
            var batchData = new MeterValuesBatchData {
                MeterDataType = meterDataType,
                MaxValueCount = m_maxNumberChannels,
                MeterGroup = m_pluginType.GuiMeterGroupFromPluginType()
            };

            //copy from collection
            var valuesCopy = new List<float>();
            var peaksCopy = new List<float>();
            var overloadCopy = new List<bool>();
            var overloadInfHoldCopy = new List<bool>();
            // The lists are copied under the lock so serialising and sending happen outside it and
            // do not block incoming meter data.
            lock (m_lock) {
                valuesCopy.AddRange(m_meterData[meterDataType].CurrentMetersValues);
                peaksCopy.AddRange(m_meterData[meterDataType].PeakMeters);
                overloadCopy.AddRange(m_meterData[meterDataType].Overload);
                overloadInfHoldCopy.AddRange(m_meterData[meterDataType].OverloadInfHold);
            }

            //build batches
            var totalSlots = valuesCopy.Count / m_maxNumberChannels;
            // With 25 slots this sends three batches: slots 0 to 9, 10 to 19, and 20 to 24.
            const int chunkSize = 10; // process 10 slots at a time
            for (var slotIndex = 0; slotIndex < totalSlots; slotIndex += chunkSize) {
                // The same batchData object is reused for each chunk; every field that varies is
                // overwritten before each serialisation.
                batchData.ChunkOffset = slotIndex;
                // The last chunk holds only the remaining slots, so 25 slots leave 5 in the final
                // batch.
                var numSlotsInBatch = slotIndex + chunkSize > totalSlots ? totalSlots - slotIndex : chunkSize;
                var numValuesInBatch = numSlotsInBatch * m_maxNumberChannels;
                var valuesOffset = slotIndex * m_maxNumberChannels;

                batchData.ChunkSize = numSlotsInBatch;
                batchData.CurrentMeterValues = valuesCopy.GetRange(valuesOffset, numValuesInBatch).ToArray();
                batchData.PeakValues = peaksCopy.GetRange(valuesOffset, numValuesInBatch).ToArray();
                batchData.OverloadValues = overloadCopy.GetRange(valuesOffset, numValuesInBatch).ToArray();
                batchData.OverloadInfHoldValues = overloadInfHoldCopy.GetRange(valuesOffset, numValuesInBatch).ToArray();

                byte[] plainData;
                using (var memoryStream = new MemoryStream()) {
                    ProtoBuf.Serializer.Serialize(memoryStream, batchData);
                    plainData = memoryStream.ToArray();
                }

                // Each chunk is serialised with protobuf-net and sent as its own datagram-sized
                // batch; nothing is sent when there are no slots.
                sender.SendDataBatch(plainData);
            }
        }

        #endregion
    }
}
