/*
 * Holds the meter values of one plugin type and pushes them to subscribed UDP connections. For
 * each registered meter type, a MeterDataCollection keeps four flat buffers (current, peak,
 * overload, held overload), where slot s and leg l sit at index (s - 1) * channel count + l.
 * Incoming values are written, and reads are copied, under m_lock; the subscriber list is guarded
 * by its own lock. A one-shot timer fires, sends every meter type to each subscriber as protobuf
 * messages of at most ten slots, then re-arms itself. Slots must be created with AddOrResetSlotId
 * before their values can be stored or read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Hashing;
using ProtoBuf;

using PRIRORA.Severity;
using PRIRORA.DrameTia;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;

namespace PRIRORA.ControlRoomCore.Plugin.Comms
{
    public class PluginMeterDataStore : IDisposable
    {
        /// <summary>
        /// Used when SetMeterSendIntervalMs is never called, and always for the first timer tick.
        /// </summary>
        private const int DefaultMeterSendIntervalMs = 100;
        /// <summary>
        /// Channels per slot; every buffer index and chunk length is a multiple of this.
        /// </summary>
        private readonly int m_maxNumberChannels;
        private readonly Timer m_refreshTimer;
        private readonly PluginType m_pluginType;
        /// <summary>
        /// Keyed by plugin meter type. Keys are added only by AddMeterType, and a lookup with an
        /// unregistered type throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<int, MeterDataCollection> m_meterData = new Dictionary<int, MeterDataCollection>();
        /// <summary>
        /// Subscribers that receive every meter type; guarded by locking the list itself,
        /// separately from m_lock.
        /// </summary>
        private readonly List<UdpSender> m_listeners = new List<UdpSender>();
        /// <summary>
        /// Destination hash passed with every UDP meter message.
        /// </summary>
        private readonly long m_metersDestinationHash = HashingJuce.GetJuceHash("meters");
        /// <summary>
        /// Guards the buffers inside m_meterData across NewMeterData writes, the read methods and
        /// the timer's snapshot.
        /// </summary>
        private readonly object m_lock = new object();   
        /// <summary>
        /// With source level Warning, the warning and error events below are traced.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PluginMeterDataStore", SourceLevels.Warning);

        private int m_meterSendIntervalMs = DefaultMeterSendIntervalMs;

        /// <summary>
        /// The timer has no period. It fires once after the current interval, which is still the
        /// default because the field initializer runs first, and the callback re-arms it.
        /// </summary>
        public PluginMeterDataStore(int maxNumberChannels, PluginType pluginType)
        {
            m_pluginType = pluginType;
            m_maxNumberChannels = maxNumberChannels;
            if (m_refreshTimer == null)
                m_refreshTimer = new Timer(MeterRefreshTimerCallback, null, m_meterSendIntervalMs, Timeout.Infinite);
        }

        /// <summary>
        /// Affects only the delay set at the next re-arm; the tick already scheduled keeps its old
        /// delay.
        /// </summary>
        public void SetMeterSendIntervalMs(int interval)
        {
            m_meterSendIntervalMs = interval;
        }

        /// <summary>
        /// Runs on a thread-pool thread. The timer is re-armed only after all meter types are sent,
        /// so ticks never overlap and the gap between sends is the interval plus the sending time.
        /// </summary>
        private void MeterRefreshTimerCallback(object state)
        {
            try
            {
                // Names the pool thread for diagnostics; the outer finally clears the name on
                // every exit path.
                ThreadManager.AddAndSetDebugName("PluginMeterDataStore");

                try
                {
                    foreach (var meterData in m_meterData)
                    {
                        SendValuesFor(meterData.Key);
                    }
                }
                finally
                {
                    // The timer is re-armed after the meter types are sent, even if a send throws.
                    m_refreshTimer.Change(m_meterSendIntervalMs, Timeout.Infinite);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are written to the console and rethrown only when
                // ProcessUtil.UnhandledExceptionsTerminateProcess is set. Otherwise sending goes
                // on, since the inner finally has already re-armed the timer.
                Console.WriteLine(string.Format("MeterRefreshTimerCallback: Something horrible happened: {0}", ex));
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// regular is the 1-based slot id. A slot is new when the current-value buffer has fewer
        /// than regular * channels entries. With 2 channels and regular 3, 6 entries are needed: a
        /// buffer of 4 is grown with a slot count of 3, while a buffer of 6 or more has slot index
        /// 2 reset. Each meter type is checked and changed under its own short lock.
        /// </summary>
        public void AddOrResetSlotId(int regular)
        {
            var slotIdx = regular - 1;
            foreach (var meterType in m_meterData)
            {
                // Slot not allocated
                if (meterType.Value.CurrentMetersValues.Count < regular * m_maxNumberChannels)
                {
                    // Grow the buffers to accommodate the new instance
                    lock (m_lock)
                        meterType.Value.Grow(slotIdx + 1);
                }
                else // reset, slot instance already allocated
                {
                    // Reset values
                    lock (m_lock)
                        meterType.Value.ResetDataForSlot(slotIdx);
                }
            }
        }

        /// <summary>
        /// Adds a collection for the meter type; Dictionary.Add throws ArgumentException if that
        /// type is already registered.
        /// </summary>
        public void AddMeterType(int meterType)
        {
            m_meterData.Add(meterType, new MeterDataCollection(m_maxNumberChannels));
        }

        /// <summary>
        /// slotId is 1-based, so with 2 channels slot 2 starts at index 2 and its values go to
        /// indices 2 and 3. Each of the four arrays is copied on its own, up to the channel count
        /// or the array length, whichever is smaller. A shorter array updates only the leading legs
        /// and leaves the rest as they were. Indices beyond a buffer are skipped with a warning;
        /// the buffer is not grown.
        /// </summary>
        public void NewMeterData(int meterType, int slotId, PluginMeterDataMessage newValues)
        {
            var slotIdx = (slotId - 1) * m_maxNumberChannels;
            lock (m_lock)
            {
                for (var j = 0; j < m_maxNumberChannels && j < newValues.CurrentMeterValues.Length; j++)
                {
                    if (slotIdx + j < m_meterData[meterType].CurrentMetersValues.Count)
                    {
                        m_meterData[meterType].CurrentMetersValues[slotIdx + j] = newValues.CurrentMeterValues[j];
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0, "NewMeterData: Slot ID plus channel offset ({0}) exceeds size of CurrentMetersValues store ({1})", slotId + j, m_meterData[meterType].CurrentMetersValues.Count);
                    }
                }
                for (var j = 0; j < m_maxNumberChannels && j < newValues.PeakValues.Length; j++)
                {
                    if (slotIdx + j < m_meterData[meterType].PeakMeters.Count)
                        m_meterData[meterType].PeakMeters[slotIdx + j] = newValues.PeakValues[j];
                    else
                        s_trace.TraceEvent(TraceEventType.Warning, 0, "NewMeterData: Slot ID plus channel offset ({0}) exceeds size of PeakValues store ({1})", slotId + j, m_meterData[meterType].CurrentMetersValues.Count);
                }
                for (var j = 0; j < m_maxNumberChannels && j < newValues.OverloadValues.Length; j++)
                {
                    if (slotIdx + j < m_meterData[meterType].Overload.Count)
                        m_meterData[meterType].Overload[slotIdx + j] = newValues.OverloadValues[j];
                    else
                        s_trace.TraceEvent(TraceEventType.Warning, 0, "NewMeterData: Slot ID plus channel offset ({0}) exceeds size of OverloadValues store ({1})", slotId + j, m_meterData[meterType].CurrentMetersValues.Count);
                }
                for (var j = 0; j < m_maxNumberChannels && j < newValues.OverloadInfHoldValues.Length; j++)
                {
                    if (slotIdx + j < m_meterData[meterType].OverloadInfHold.Count)
                        m_meterData[meterType].OverloadInfHold[slotIdx + j] = newValues.OverloadInfHoldValues[j];
                    else
                        s_trace.TraceEvent(TraceEventType.Warning, 0, "NewMeterData: Slot ID plus channel offset ({0}) exceeds size of OverloadInfHoldValues store ({1})", slotId + j, m_meterData[meterType].CurrentMetersValues.Count);
                }
            }
        }

        public List<float> ReadCurrentMeterValues(int meterType, int slotId)
        {
            // Returns a new list of channel-count values starting at the slot's first leg;
            // GetRange throws ArgumentException if the slot has not been allocated.
            var slotIdx = (slotId - 1) * m_maxNumberChannels; // Each meter has maxNumberChannels
            lock (m_lock)
            {
                return m_meterData[meterType].CurrentMetersValues.GetRange(slotIdx , m_maxNumberChannels);
            }
        }     

        public double ReadCurrentMeterValue(int meterType, int slotId, int leg)
        {
            // Example: with 2 channels, slot 3 leg 1 is index 5. An index beyond the buffer throws
            // ArgumentOutOfRangeException.
            var index = (slotId - 1) * m_maxNumberChannels + leg;
            lock(m_lock)
            {
                return m_meterData[meterType].CurrentMetersValues[index];
            }
            
        }

        /// <summary>
        /// Same layout and copying as ReadCurrentMeterValues, applied to the peak buffer.
        /// </summary>
        public List<float> ReadPeakMeterValues(int meterType, int slotId)
        {
            var slotIdx = (slotId - 1) * m_maxNumberChannels; // Each meter has maxNumberChannels
            lock (m_lock)
            {
                return m_meterData[meterType].PeakMeters.GetRange(slotIdx , m_maxNumberChannels);
            }
        }     

        public double ReadPeakMeterValue(int meterType, int slotId, int leg)
        {
            var index = (slotId - 1) * m_maxNumberChannels + leg;
            lock(m_lock)
            {
                return m_meterData[meterType].PeakMeters[index];
            }
        }

        public List<bool> ReadOverloadValues(int meterType, int slotId)
        {
            var slotIdx = (slotId - 1) * m_maxNumberChannels; // Each meter has maxNumberChannels
            lock (m_lock)
            {
                return m_meterData[meterType].Overload.GetRange(slotIdx , m_maxNumberChannels);
            }
        }

        /// <summary>
        /// Live overload flag for one leg; the manager's ReadAnyOverloadValue also checks the held
        /// flag read below.
        /// </summary>
        public bool ReadOverloadValue(int meterType, int slotId, int leg)
        {
            var index = (slotId - 1) * m_maxNumberChannels + leg;
            lock (m_lock)
            {
                return m_meterData[meterType].Overload[index];
            }
        }

        /// <summary>
        /// Held overload flags, laid out like the other buffers.
        /// </summary>
        public List<bool> ReadOverloadInfHoldValues(int meterType, int slotId)
        {
            var slotIdx = (slotId - 1) * m_maxNumberChannels; // Each meter has maxNumberChannels
            lock (m_lock)
            {
                return m_meterData[meterType].OverloadInfHold.GetRange(slotIdx , m_maxNumberChannels);
            }
        }

        public bool ReadOverloadInfHoldValue(int meterType, int slotId, int leg)
        {
            var index = (slotId - 1) * m_maxNumberChannels + leg;
            lock (m_lock)
            {
                return m_meterData[meterType].OverloadInfHold[index];
            }
        }

        /// <summary>
        /// Returns the same range as ReadPeakMeterValues.
        /// </summary>
        public List<float> ReadPeakMeterValue(int meterType, int slotId)
        {
            var slotIdx = (slotId - 1) * m_maxNumberChannels; // Each meter has maxNumberChannels
            lock (m_lock)
            {
                return m_meterData[meterType].PeakMeters.GetRange(slotIdx , m_maxNumberChannels);
            }
        }  

        /// <summary>
        /// Contains compares with Equals, so registering an equal sender again is ignored with an
        /// error trace and does not cause duplicate sends.
        /// </summary>
        public void AddRemoteSubscriber(UdpSender connection)
        {
            lock (m_listeners)
            {
                if (!m_listeners.Contains(connection))
                {
                    m_listeners.Add(connection);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("Attempt to register the same connection again for plugin type {0}. Ignored.", m_pluginType));
                }
            }
        }

        /// <summary>
        /// Removes every entry that is == to the sender; a sender not in the list leaves it
        /// unchanged.
        /// </summary>
        public void RemoveRemoteSubscriber(UdpSender connection)
        {
            lock (m_listeners)
            {
                m_listeners.RemoveAll(le => (le == connection));
            }
        }

        /// <summary>
        /// Builds and sends all chunks for one meter type; the timer calls it for each registered
        /// type.
        /// </summary>
        private void SendValuesFor(int meterDataType)
        {
            List<UdpSender> listenerCopy;

            // Listeners are copied under their lock, and the lock is released before sending, so
            // subscribing and unsubscribing are not blocked by network output. A sender removed
            // during a send still gets the current round.
            lock (m_listeners)
            {
                if (m_listeners.Count == 0)
                    return; // no subscribers, nothing to do

                // Make a copy of listener list so that we stop blocking
                // whilst sending network data out.
                listenerCopy = new List<UdpSender>(m_listeners);
            }
            // One message object is reused: its type fields are set once, and the chunk fields and
            // arrays are overwritten for each chunk before it is serialised.
            var send = new PluginMeterDataMessage();
            send.MeterDataType = meterDataType;
            send.MaxValueCount = m_maxNumberChannels;
            send.PluginType = m_pluginType;

            var tempCurrentMetersList = new List<float>();
            var tempPeakMetersList = new List<float>();
            var tempOverloadList = new List<bool>();
            var tempOverloadInfHoldList = new List<bool>();

            // build up temp lists to avoid having to constantly lock
            lock (m_lock)
            {
                // All four buffers are copied within one lock, so a chunk never mixes values from
                // before and after a NewMeterData update.
                tempCurrentMetersList.AddRange(m_meterData[meterDataType].CurrentMetersValues);
                tempPeakMetersList.AddRange(m_meterData[meterDataType].PeakMeters);
                tempOverloadList.AddRange(m_meterData[meterDataType].Overload);
                tempOverloadInfHoldList.AddRange(m_meterData[meterDataType].OverloadInfHold);
            }
            // Slot count taken from the current-value buffer; with zero slots the loop below sends
            // nothing.
            var totalPlugins = tempCurrentMetersList.Count / m_maxNumberChannels;
            const int maxPluginsPerChunk = 10;

            for (var offset = 0 ; offset < totalPlugins; offset += maxPluginsPerChunk)
            {
                // ChunkOffset and ChunkSize count slots, not buffer entries.
                send.ChunkOffset = offset;
                // Each chunk holds up to 10 slots. Example: 23 slots with 2 channels gives offsets
                // 0, 10 and 20; the last chunk has 3 slots, starts at buffer index 40 and carries
                // 6 values in each array.
                var pluginSlotsInChunk = (offset + maxPluginsPerChunk) > totalPlugins ? totalPlugins - offset : maxPluginsPerChunk;
                var totalMeterSlotsInChunk = pluginSlotsInChunk * m_maxNumberChannels;
                var meterSlotIndex = offset * m_maxNumberChannels;
                
                // Only send what we had to send
                //
                send.ChunkSize = pluginSlotsInChunk;
                send.CurrentMeterValues = tempCurrentMetersList.GetRange(meterSlotIndex, totalMeterSlotsInChunk).ToArray();
                send.PeakValues = tempPeakMetersList.GetRange(meterSlotIndex, totalMeterSlotsInChunk).ToArray();
                send.OverloadValues = tempOverloadList.GetRange(meterSlotIndex, totalMeterSlotsInChunk).ToArray();
                send.OverloadInfHoldValues = tempOverloadInfHoldList.GetRange(meterSlotIndex, totalMeterSlotsInChunk).ToArray();

                byte[] binaryData;
                using (var ms = new MemoryStream())
                {
                    // Serialised with protobuf-net once per chunk, and the same bytes go to every
                    // listener in the copy.
                    Serializer.Serialize(ms, send);
                    binaryData = ms.ToArray();
                }

                foreach (var connection in listenerCopy)
                    connection.SendUdpMessage(EMessageEventType.MeterData, m_metersDestinationHash, binaryData);

            }
        }

        // implementation of IDisposable interface
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the timer is released, which stops further ticks; with false, nothing is released.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                m_refreshTimer.Dispose();
            }
        }

        /// <summary>
        /// Prints the string form of each subscriber after the given prefix, while holding the
        /// subscriber lock.
        /// </summary>
        public void ShowSubscribers(string preamble)
        {
            lock (m_listeners)
            {
                foreach (var subscriber in m_listeners)
                {
                    Console.WriteLine(string.Format("{0}{1}", preamble, subscriber));
                }
            }
        }
    }
}
