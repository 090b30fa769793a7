using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Metering {
    /// <summary>
    /// Manages plugin meter data for the different types of plugin
    /// </summary>
    public class PluginMeterDataManager : Singleton<PluginMeterDataManager>, IStoresMeterValues {
        /// <summary>
        /// Channel strip and FX chain meters are sent every 50 ms, so each store is batched and
        /// serialised 20 times a second.
        /// </summary>
        const int ChannelStripTimerUpdateMs = 50; //20 Hz
        /// <summary>
        /// Bus compressor meters are sent every 20 ms, more often than the channel strip, so its
        /// batch work runs 50 times a second.
        /// </summary>
        const int BusCompTimerUpdateMs = 20; //50Hz
        private const int MaxNumBusCompChannels = 2;

        /// <summary>
        /// Used as the per-slot channel count for both the channel strip and FX chain stores, so
        /// every slot occupies two list entries in each meter type.
        /// </summary>
        const int MaxNumChannelStripDataEntries = 2;

        private const MeterDomain PluginMeterDomain = MeterDomain.ControlRoomPlugin;

        /// <summary>
        /// Filled only by InitialiseMeterDataStores; every read indexes this dictionary directly,
        /// so a plugin type not added there throws KeyNotFoundException rather than reaching the
        /// null checks.
        /// </summary>
        private readonly Dictionary<PluginType, PluginMeterDataStore> m_pluginMeterData =
            new Dictionary<PluginType, PluginMeterDataStore>();

        //Note: this will need to be updated if the plugin gui protocol version is updated therefore is fixed for one protocol version. 
        /// <summary>
        /// Initialises the different metering data stores and creates a send timer for each
        /// </summary>
        public void InitialiseMeterDataStores() {
            // Each store is handed to its send timer before its meter types are added;
            // SendMeterDataViaUdp iterates the same dictionary, so a send that starts before setup
            // ends sees only the types added so far.
            var busCompMeterStore = new PluginMeterDataStore(MaxNumBusCompChannels, PluginType.BusComp);
            Singleton<UdpMeterDataSendTimerStore>.Instance.AddSendTimer(new UdpMeterDataSendTimer(
                PluginType.BusComp.GuiMeterGroupFromPluginType(),
                busCompMeterStore,
                BusCompTimerUpdateMs));
            // Bus compressor has a single meter type, number 0; reads with any other meter type
            // throw from the store's dictionary.
            busCompMeterStore.AddMeterType(0);
            m_pluginMeterData.Add(PluginType.BusComp, busCompMeterStore);

            var channelStripMeterStore = new PluginMeterDataStore(MaxNumChannelStripDataEntries, PluginType.ChannelStrip);
            Singleton<UdpMeterDataSendTimerStore>.Instance.AddSendTimer(new UdpMeterDataSendTimer(
                PluginType.ChannelStrip.GuiMeterGroupFromPluginType(),
                channelStripMeterStore,
                ChannelStripTimerUpdateMs));
            // Meter types 0 to 6 are registered; incoming messages with a MeterDataType outside
            // this range throw in the store.
            for (var i = 0; i < 7; i++) {
                channelStripMeterStore.AddMeterType(i);
            }

            m_pluginMeterData.Add(PluginType.ChannelStrip, channelStripMeterStore);

            var fxChainMeterStore = new PluginMeterDataStore(MaxNumChannelStripDataEntries, PluginType.FxChain);
            Singleton<UdpMeterDataSendTimerStore>.Instance.AddSendTimer(new UdpMeterDataSendTimer(
                PluginType.FxChain.GuiMeterGroupFromPluginType(),
                fxChainMeterStore,
                ChannelStripTimerUpdateMs));
            // Same seven meter types as the channel strip, kept in a separate store and sent under
            // its own GUI meter group.
            for (var i = 0; i < 7; i++) {
                fxChainMeterStore.AddMeterType(i);
            }
            m_pluginMeterData.Add(PluginType.FxChain, fxChainMeterStore);

            // also register us with the MeterSlots, so plugin meters can be
            // written to the meter panels
            MeterSlots.RegisterExternalMeterValueStore(Domain, this);
        }

        /// <summary>
        /// The ?. only guards a null store value; a missing plugin type or meter type throws
        /// instead.
        /// </summary>
        public void NewMeterData(PluginType pluginType, int slotId, PluginMeterDataMessage newValues) {
            m_pluginMeterData[pluginType]?.NewMeterData(newValues.MeterDataType, slotId,
                newValues);
        }

        /// <summary>
        /// Reads the channel strip current meter values
        /// </summary>
        /// <returns></returns>
        public List<float> ReadProcessedMeterValues(PluginType plugintype, int metertype, int slotId) {
            return m_pluginMeterData[plugintype]?.ReadCurrentMeterValues(metertype, slotId);
        }

        /// <summary>
        /// Reads one channel strip current meter value
        /// </summary>
        public double ReadProcessedMeterValue(PluginType plugintype, int metertype, int slotId, int leg) {
            // A null store gives 0.0, but an out-of-range slot or leg throws
            // ArgumentOutOfRangeException from the list index.
            return m_pluginMeterData[plugintype]?.ReadCurrentMeterValue(metertype, slotId, leg) ?? 0.0;
        }

        /// <summary>
        /// Reads the channel strip peak meter values
        /// </summary>
        /// <param name="metertype"></param>
        /// <param name="slotId"></param>
        /// <returns></returns>
        public List<float> ReadPeakMeterValues(PluginType plugintype, int metertype, int slotId) {
            return m_pluginMeterData[plugintype]?.ReadPeakMeterValues(metertype, slotId);
        }

        /// <summary>
        /// Reads one channel strip peak meter value
        /// </summary>
        /// <param name="metertype"></param>
        /// <param name="slotId"></param>
        /// <param name="leg"></param>
        /// <returns></returns>
        public double ReadPeakMeterValue(PluginType plugintype, int metertype, int slotId, int leg) {
            return m_pluginMeterData[plugintype]?.ReadPeakMeterValue(metertype, slotId, leg) ?? 0.0;
        }

        /// <summary>
        /// Reads the channel strip overload values
        /// </summary>
        /// <param name="metertype"></param>
        /// <param name="slotId"></param>
        /// <returns></returns>
        public List<bool> ReadOverloadValues(PluginType plugintype, int metertype, int slotId) {
            return m_pluginMeterData[plugintype]?.ReadOverloadValues(metertype, slotId);
        }

        /// <summary>
        /// Reads one channel strip overload value
        /// </summary>
        /// <param name="metertype"></param>
        /// <param name="slotId"></param>
        /// <param name="leg"></param>
        /// <returns></returns>
        public bool ReadOverloadValue(PluginType plugintype, int metertype, int slotId, int leg) {
            return m_pluginMeterData[plugintype]?.ReadOverloadValue(metertype, slotId, leg) ?? false;
        }

        /// <summary>
        /// Reads the channel strip overload infinite hold values
        /// </summary>
        /// <param name="metertype"></param>
        /// <param name="slotId"></param>
        /// <returns></returns>
        public List<bool> ReadOverloadInfHoldValues(PluginType plugintype, int metertype, int slotId) {
            return m_pluginMeterData[plugintype]?.ReadOverloadInfHoldValues(metertype, slotId);
        }

        /// <summary>
        /// Reads one channel strip overload infinite hold value
        /// </summary>
        /// <param name="metertype"></param>
        /// <param name="slotId"></param>
        /// <param name="leg"></param>
        /// <returns></returns>
        public bool ReadOverloadInfHoldValue(PluginType plugintype, int metertype, int slotId, int leg) {
            return m_pluginMeterData[plugintype]?.ReadOverloadInfHoldValue(metertype, slotId, leg) ?? false;
        }

        /// <summary>
        /// True when either the live overload flag or the infinite hold flag is set for that
        /// channel.
        /// </summary>
        public bool ReadAnyOverloadValue(PluginType plugintype, int metertype, int slotId, int leg) {
            var pmds = m_pluginMeterData[plugintype];
            if (pmds == null) {
                return false;
            }
            return pmds.ReadOverloadValue(metertype, slotId, leg) || pmds.ReadOverloadInfHoldValue(metertype, slotId, leg);
        }

        /// <summary>
        /// Adds a new slot if the meter data store does not have the provided slot id, otherwise it resets the data store for that slot
        /// </summary>
        /// <param name="regular"></param>
        public void AddOrResetSlotId(PluginType plugintype, int regular) {
            // No null check here, unlike the reads: the plugin type must already be registered.
            m_pluginMeterData[plugintype].AddOrResetSlotId(regular);
        }

        /// <summary>
        /// Values are stored as fractions rather than decibels, matching the 0..1 scaling used by
        /// the meter sources.
        /// </summary>
        SignalFormat IStoresMeterValues.SignalFormat => SignalFormat.Fraction;

        public MeterDomain Domain => PluginMeterDomain;

        /// <summary>
        /// Returns 0 when the MeterEntry does not decode to a plugin slot, so unknown entries read
        /// as silence.
        /// </summary>
        double IStoresMeterValues.GetRawMeterValue(MeterEntry meterEntry) {
            // split the MeterEntry back into plugintype, slott, and channel
            // these are combined into the table index, so we can use
            // MeterEntry.GetIndexForCountedType()
            if (PluginMeterUtils.GetPluginSlotInfoFromMeterEntry(meterEntry, out var pluginType, 
                out int meterNumberOffset, out var slotId, out var channel)) {
                // read raw value
                return ReadProcessedMeterValue(pluginType, meterNumberOffset, slotId, channel);
            } 

            return 0;
        }

        /// <summary>
        /// Array order is raw first, then peak; on a failed decode both entries are 0.
        /// </summary>
        double[] IStoresMeterValues.GetRawAndPeakMeterValue(MeterEntry meterEntry) {
            // split the MeterEntry back into plugintype, slott, and channel
            // these are combined into the table index, so we can use
            // MeterEntry.GetIndexForCountedType()
            if (PluginMeterUtils.GetPluginSlotInfoFromMeterEntry(meterEntry, out PluginType pluginType,
                out int meterNumberOffset, out var slotId, out var channel)) {
                // read raw value
                double raw = ReadProcessedMeterValue(pluginType, meterNumberOffset, slotId, channel);
                double peak = ReadPeakMeterValue(pluginType, meterNumberOffset, slotId, channel);
                return new[] { raw, peak };
            }

            // A fresh double[2] is all zeros, the same shape as the success case.
            return new double[2];
        }

        MeterValuesCache.MeterSlotContents? IStoresMeterValues.GetRawPeakOverloadValue(MeterEntry meterEntry) {
            // split the MeterEntry back into plugintype, slott, and channel
            // these are combined into the table index, so we can use
            // MeterEntry.GetIndexForCountedType()
            if (PluginMeterUtils.GetPluginSlotInfoFromMeterEntry(meterEntry, out PluginType pluginType,
                out int meterNumberOffset, out var slotId, out var channel)) {
                // read raw value
                double raw = ReadProcessedMeterValue(pluginType, meterNumberOffset, slotId, channel);
                double peak = ReadPeakMeterValue(pluginType, meterNumberOffset, slotId, channel);
                bool overload = ReadAnyOverloadValue(pluginType, meterNumberOffset, slotId, channel);

                return new MeterValuesCache.MeterSlotContents(raw, peak, overload);
            }

            // Null means the entry did not decode to a plugin slot, as opposed to an empty result
            // for a decoded one.
            return null;
        }

        /// <summary>
        /// Short-circuits so the overload read only runs when the decode succeeded; only the live
        /// overload flag is checked, not the infinite hold.
        /// </summary>
        bool IStoresMeterValues.GetMeterOverload(MeterEntry meterEntry) {
            // split the MeterEntry back into plugintype, slott, and channel
            // these are combined into the table index, so we can use
            // MeterEntry.GetIndexForCountedType()
            return PluginMeterUtils.GetPluginSlotInfoFromMeterEntry(meterEntry, out PluginType pluginType,
                       out int meterNumberOffset, out var slotId, out var channel)
                   && ReadOverloadValue(pluginType, meterNumberOffset, slotId, channel);
        }
    }
}
