/*
 * Keeps one PluginDataStore per plugin type and exposes their meter readings both directly and
 * through IStoresMeterValues, so the shared meter-slot system can read plugin meters by
 * MeterEntry. InitialiseMeterDataStores builds each store, registers its meter types, pairs it
 * with a UdpMeterDataSendTimer held by UdpMeterDataSendTimerStore, and finally registers this
 * object for the plugin meter domain. Incoming plugin messages go through NewData into the store
 * for their plugin type. Interface reads decode the MeterEntry with PluginMeterUtils and return
 * zero, false or null when its type byte is not a defined plugin type. Slot setup and
 * serialization flags pass straight through to the store.
 */
using System.Collections.Generic;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.NetworkTypes;
using PRIRORA.MeterSlotsLib;
using PRIRORA.DrameTia;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Metering
{
    public class PluginDataManager : Singleton<PluginDataManager>, IStoresMeterValues
    {
        /// <summary>
        /// Filled only by InitialiseMeterDataStores. Every other member indexes it directly, so
        /// calling one before initialisation, or for a plugin type not registered there, throws
        /// KeyNotFoundException; the null-conditional fallbacks below apply only to a stored null.
        /// </summary>
        private readonly Dictionary<PluginType, PluginDataStore> m_pluginData = new Dictionary<PluginType, PluginDataStore>();

        /// <summary>
        /// Send intervals in milliseconds: 50 ms gives 20 sends per second and 20 ms gives 50,
        /// which matches the Hz notes beside the timer constructions.
        /// </summary>
        private const int ChannelStripTimerUpdateMs = 50;
        private const int BusCompTimerUpdateMs = 20;
        private const int MeterPluginTimerMeterUpdateMs = 20;

        /// <summary>
        /// Values held per slot for each meter type, passed to AddMeterType as
        /// maxNumDatapointsPerInstance and used as the length of each slot's arrays.
        /// </summary>
        private const int MaxNumBusCompChannels = 2;
        private const int MaxNumChannelStripDataEntries = 2;
        private const int MaxNumMeterPluginMeterEntries = 2;
        private const int MaxNumCorrelationAndBalanceEntries = 1;
        private const int MaxNumMeterPluginRta31BandPlotEntries = 31;
        private const int MaxNumMeterPluginLissajousPlotEntries = 17113;

        private const MeterDomain PluginMeterDomain = MeterDomain.MeterDomainPlugin;

        /// <summary>
        /// Must run exactly once, because a second call throws from m_pluginData.Add on the first
        /// duplicate key. MeterSlots registration comes last, after every store is in the
        /// dictionary.
        /// </summary>
        public void InitialiseMeterDataStores()
        {
            // Bus comp
            {
                var busCompData = new PluginDataStore(PluginType.EPT_NativeBusComp);
                var busCompSendTimer = new UdpMeterDataSendTimer(GuiMeterGroupExtensions.GuiMeterGroupFromPluginType(PluginType.EPT_NativeBusComp), busCompData, BusCompTimerUpdateMs); // 50Hz
                UdpMeterDataSendTimerStore.Instance.AddSendTimer(busCompSendTimer);
                // Gain reduction defaults to 0.0 rather than negative infinity, so a slot with no
                // data yet reads as no reduction. Two values are held per slot.
                busCompData.AddMeterType((int)BusCompMeterType.BusCompMeterType_GainReduction, MaxNumBusCompChannels, 0.0f, false, true, 1 /* Every UDP frame (50Hz) */);
                m_pluginData.Add(PluginType.EPT_NativeBusComp, busCompData);
            }

            // Channel strip plugins
            foreach (PluginType pluginType in new[]{ PluginType.EPT_NativeChannelStrip, PluginType.EPT_4k_B, PluginType.EPT_4k_E })
            {
                // Each of the three channel-strip plugin types gets its own store and its own
                // timer, keyed by that type's GuiMeterGroup.
                var pluginData = new PluginDataStore(pluginType);
                var sendTimer = new UdpMeterDataSendTimer(GuiMeterGroupExtensions.GuiMeterGroupFromPluginType(pluginType), pluginData, ChannelStripTimerUpdateMs); // 20Hz
                UdpMeterDataSendTimerStore.Instance.AddSendTimer(sendTimer);

                // The upper bound is exclusive, so every channel strip meter type is registered and
                // the count itself is not.
                for (int mType = 0; mType < (int)ChannelStripMeterType.NumChannelStripMeterTypes; ++mType)
                {
                    // Level meters start at negative infinity, the dBFS reading for no signal,
                    // until the plugin sends data.
                    pluginData.AddMeterType(mType, MaxNumChannelStripDataEntries, float.NegativeInfinity, false, true, 1 /* Every UDP frame (20Hz) */);
                }

                m_pluginData.Add(pluginType, pluginData);
            }

            // Meter Plugin
            {
                var meterPluginData = new PluginDataStore(PluginType.EPT_Meter);

                // These six are signal meters (isPlotMeter false), each holding two values per
                // slot.
                meterPluginData.AddMeterType((int)MeterPluginMeterType.MeterPluginMeterTypeMeterALevel, MaxNumMeterPluginMeterEntries, float.NegativeInfinity, false, true, 1 /* Every UDP frame (50Hz) */);
                meterPluginData.AddMeterType((int)MeterPluginMeterType.MeterPluginMeterTypeMeterBLevel, MaxNumMeterPluginMeterEntries, float.NegativeInfinity, false, true, 1 /* Every UDP frame (50Hz) */);
                meterPluginData.AddMeterType((int)MeterPluginMeterType.MeterPluginMeterTypeMeterSLevel, MaxNumMeterPluginMeterEntries, float.NegativeInfinity, false, true, 1 /* Every UDP frame (50Hz) */);
                meterPluginData.AddMeterType((int)MeterPluginMeterType.MeterPluginMeterTypeMeterMLevel, MaxNumMeterPluginMeterEntries, float.NegativeInfinity, false, true, 1 /* Every UDP frame (50Hz) */);
                meterPluginData.AddMeterType((int)MeterPluginMeterType.MeterPluginMeterTypeMeterCorr, MaxNumMeterPluginMeterEntries, float.NegativeInfinity, false, true, 1 /* Every UDP frame (50Hz) */);
                meterPluginData.AddMeterType((int)MeterPluginMeterType.MeterPluginMeterTypeMeterBal, MaxNumMeterPluginMeterEntries, float.NegativeInfinity, false, true, 1 /* Every UDP frame (50Hz) */);

                // Correlation and balance readings hold a single value per slot and rest at 0.0.
                meterPluginData.AddMeterType((int)MeterPluginMeterType.MeterPluginMeterTypeCorrelationValue, MaxNumCorrelationAndBalanceEntries, 0.0f, false, true, 1 /* Every UDP frame (50Hz) */);
                meterPluginData.AddMeterType((int)MeterPluginMeterType.MeterPluginMeterTypeBalanceValue, MaxNumCorrelationAndBalanceEntries, 0.0f, false, true, 1 /* Every UDP frame (50Hz) */);

                // The RTA plots are plot meters, so AddMeterType builds a GraphDataCollection for
                // them, with 31 values per slot and peaks kept.
                meterPluginData.AddMeterType((int)MeterPluginMeterType.MeterPluginMeterTypeRtaPlot, MaxNumMeterPluginRta31BandPlotEntries, float.NegativeInfinity, true, true, 1 /* Every UDP frame (50Hz) */);
                meterPluginData.AddMeterType((int)MeterPluginMeterType.MeterPluginMeterTypeRtaPeakPlot, MaxNumMeterPluginRta31BandPlotEntries, float.NegativeInfinity, true, true, 1 /* Every UDP frame (50Hz) */);

                // The Lissajous plot is the only plot meter here that passes false for
                // plotMeterUsesPeaks.
                meterPluginData.AddMeterType((int)MeterPluginMeterType.MeterPluginMeterTypeLissajousPlot, MaxNumMeterPluginLissajousPlotEntries, 0.0f, true, false, 1 /* Every UDP frame (50Hz) */);

                var sendTimer = new UdpMeterDataSendTimer(GuiMeterGroupExtensions.GuiMeterGroupFromPluginType(PluginType.EPT_Meter), meterPluginData, MeterPluginTimerMeterUpdateMs); // 50Hz
                UdpMeterDataSendTimerStore.Instance.AddSendTimer(sendTimer);

                m_pluginData.Add(PluginType.EPT_Meter, meterPluginData);
            }
            
            MeterSlots.RegisterExternalMeterValueStore(PluginMeterDomain, this);
        }

        /// <summary>
        /// The message's own DataType selects the meter type. It must have been added for this
        /// plugin type, or the store's dictionary lookup throws.
        /// </summary>
        public void NewData(PluginType pluginType, int slotId, PluginMeterDataMessage newValues)
        {
            m_pluginData[pluginType]?.NewDataValues(newValues.DataType, slotId, newValues);
        }

        /// <summary>
        /// leg indexes the value array within the slot. For example, leg 1 of a two-value
        /// channel-strip meter is the second entry.
        /// </summary>
        public double ReadProcessedMeterValue(PluginType plugintype, int metertype, int slotId, int leg)
        {
            return m_pluginData[plugintype]?.ReadCurrentMeterValue(metertype, slotId, leg) ?? 0.0;
        }

        public double ReadPeakMeterValue(PluginType plugintype, int metertype, int slotId, int leg)
        {
            return m_pluginData[plugintype]?.ReadPeakMeterValue(metertype, slotId, leg) ?? 0.0;
        }

        public bool ReadOverloadValue(PluginType plugintype, int metertype, int slotId, int leg)
        {
            return m_pluginData[plugintype]?.ReadOverloadValue(metertype, slotId, leg) ?? false;
        }

        public bool ReadOverloadInfHoldValue(PluginType plugintype, int metertype, int slotId, int leg)
        {
            return m_pluginData[plugintype]?.ReadOverloadInfHoldValue(metertype, slotId, leg) ?? false;
        }

        /// <summary>
        /// Needed before a slot's data can be stored, because SignalMeterDataCollection drops
        /// messages for slots past CurrentSlotCount. It grows every meter type of the plugin to
        /// cover slotId, or resets that slot to its defaults if it already exists.
        /// </summary>
        public void AddOrResetSlotId(PluginType plugintype, int slotId, bool disableSerialization = false)
        {
            m_pluginData[plugintype].AddOrResetSlotId(slotId, disableSerialization);
        }

        /// <summary>
        /// Sets the flag for one slot in every meter type of the plugin. The overload below sets it
        /// for all slots at once.
        /// </summary>
        public void DisableSlotSerializationAndUdpSending(PluginType pluginType, int slotId, bool disableSerialization)
        {
            m_pluginData[pluginType].SetSlotDataIsDisabledForSerialization(slotId, disableSerialization);
        }

        public void DisableSlotSerializationAndUdpSending(PluginType pluginType, bool disableSerialization)
        {
            m_pluginData[pluginType].SetAllSlotDataIsDisabledForSerialization(disableSerialization);
        }

        /// <summary>
        /// Values handed to the meter-slot system are in dBFS.
        /// </summary>
        SignalFormat IStoresMeterValues.SignalFormat => SignalFormat.DecibelsFullScale;

        public MeterDomain Domain => PluginMeterDomain;

        /// <summary>
        /// An entry whose high type byte is not a defined plugin type reads as 0.0 instead of
        /// reaching the dictionary.
        /// </summary>
        double IStoresMeterValues.GetRawMeterValue(MeterEntry meterEntry)
        {
            if (PluginMeterUtils.GetPluginSlotInfoFromMeterEntry(meterEntry, out PluginType pluginType, 
                out int pluginMeterType, out int slotId, out int leg))
            {
                return ReadProcessedMeterValue(pluginType, pluginMeterType, slotId, leg);
            }
            return 0.0;
        }

        /// <summary>
        /// Returns a two-element array holding the current value, then the peak. It is zero-filled
        /// when the entry does not decode.
        /// </summary>
        double[] IStoresMeterValues.GetRawAndPeakMeterValue(MeterEntry meterEntry)
        {
            if (PluginMeterUtils.GetPluginSlotInfoFromMeterEntry(meterEntry, out PluginType pluginType,
                out int pluginMeterType, out int slotId, out int leg))
            {
                var val = ReadProcessedMeterValue(pluginType, pluginMeterType, slotId, leg);
                var peak = ReadPeakMeterValue(pluginType, pluginMeterType, slotId, leg);
                return new[] { val, peak };
            }
            return new[] { 0.0, 0.0 };
        }

        /// <summary>
        /// Unlike the other interface methods, this returns null rather than a zero-filled value
        /// when the entry does not decode, so a caller can tell that case apart from a real zero
        /// reading.
        /// </summary>
        MeterValuesCache.MeterSlotContents? IStoresMeterValues.GetRawPeakOverloadValue(MeterEntry meterEntry)
        {
            if (PluginMeterUtils.GetPluginSlotInfoFromMeterEntry(meterEntry, out PluginType pluginType,
                out int pluginMeterType, out int slotId, out int leg))
            {
                var val = ReadProcessedMeterValue(pluginType, pluginMeterType, slotId, leg);
                var peak = ReadPeakMeterValue(pluginType, pluginMeterType, slotId, leg);
                var ovld = ReadOverloadValue(pluginType, pluginMeterType, slotId, leg);
                var infHoldOvld = ReadOverloadInfHoldValue(pluginType, pluginMeterType, slotId, leg);

                return new MeterValuesCache.MeterSlotContents(val, peak, ovld, infHoldOvld);
            }
            return null;
        }

        bool IStoresMeterValues.GetMeterOverload(MeterEntry meterEntry)
        {
            if (PluginMeterUtils.GetPluginSlotInfoFromMeterEntry( meterEntry, out PluginType pluginType,
                out int pluginMeterType, out int slotId, out int leg))
            {
                return ReadOverloadValue(pluginType, pluginMeterType, slotId, leg);
            }
            return false;
        }

        bool IStoresMeterValues.GetMeterOverloadInfiniteHold(MeterEntry meterEntry)
        {
            if (PluginMeterUtils.GetPluginSlotInfoFromMeterEntry( meterEntry, out PluginType pluginType,
                out int pluginMeterType, out int slotId, out int leg))
            {
                return ReadOverloadInfHoldValue(pluginType, pluginMeterType, slotId, leg);
            }
            return false;
        }

        /// <summary>
        /// Both out parameters must be assigned on every path, hence the explicit false values in
        /// the else branch.
        /// </summary>
        void IStoresMeterValues.GetMeterOverloads(MeterEntry meterEntry, out bool overload, out bool overloadInfiniteHold)
        {
            if (PluginMeterUtils.GetPluginSlotInfoFromMeterEntry( meterEntry, out PluginType pluginType,
                out int pluginMeterType, out int slotId, out int leg))
            {
                overload = ReadOverloadValue(pluginType, pluginMeterType, slotId, leg);
                overloadInfiniteHold = ReadOverloadInfHoldValue(pluginType, pluginMeterType, slotId, leg);
            }
            else
            {
                overload = false;
                overloadInfiniteHold = false;
            }
        }
    }
}
