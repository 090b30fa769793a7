/*
 * Keeps one PluginMeterDataStore for the bus compressor and one for the channel strip, and passes
 * incoming meter messages, slot setup, subscription changes and reads to the store for the given
 * plugin type. It is also the external meter value store for the plugin meter domain. A
 * MeterEntry's MeterType carries the plugin type in its high byte and the plugin meter type in its
 * low byte, with MeterNum as the slot id and MeterLeg as the leg; the IStoresMeterValues members
 * unpack these and read the matching store. A slot must be set up through AddOrResetSlotId before
 * its meter data is kept or can be read.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using PRIRORA.ControlRoomCore.Comms;
using PRIRORA.UtilsLib;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.DrameTia;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.CmdInterp;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;

namespace PRIRORA.ControlRoomCore.Plugin.Comms
{
    public class PluginMeterDataManager : Singleton<PluginMeterDataManager>, IStoresMeterValues
    {
        /// <summary>
        /// Number of channel values kept per slot in the bus compressor store; each slot takes this
        /// many consecutive entries in every meter buffer.
        /// </summary>
        private const int MaxNumBusCompChannels = 2; // Can become array for future plugins
        /// <summary>
        /// Same per-slot channel count, for the channel strip store.
        /// </summary>
        private const int MaxNumChannelStripDataEntries = 2; // Can become array for future plugins
        /// <summary>
        /// Domain under which this object registers with MeterSlots, and which every MeterEntry it
        /// builds carries.
        /// </summary>
        const MeterDomain PluginMeterDomain = MeterDomain.MtrDmnPlugin;
        /// <summary>
        /// Only the two plugin types added by the constructor are keys. For any other type the
        /// indexers below throw KeyNotFoundException, and the null-conditional reads fall back to 0
        /// or false only if a stored entry is null.
        /// </summary>
        private readonly Dictionary<PluginType, PluginMeterDataStore> m_pluginMeterData = new Dictionary<PluginType, PluginMeterDataStore>();
      
        public PluginMeterDataManager()
        {
            // Bus compressor store: one meter type (0), sent to subscribers every 20 ms. The
            // store's timer is armed with the 100 ms default when it is constructed, so the 20 ms
            // interval takes effect from its first re-arm onward.
            var pluginMeterDataStoreBusComp = new PluginMeterDataStore(MaxNumBusCompChannels, PluginType.BusComp);
            pluginMeterDataStoreBusComp.SetMeterSendIntervalMs(20);
            pluginMeterDataStoreBusComp.AddMeterType(0);
            m_pluginMeterData.Add(PluginType.BusComp, pluginMeterDataStoreBusComp);

            var pluginMeterDataStoreChannelStrip = new PluginMeterDataStore(MaxNumChannelStripDataEntries, PluginType.ChannelStrip);
            // The channel strip uses meter types 0 to 5 and keeps the store's default send
            // interval.
            for (var i = 0; i < 6; i++)
            {
                pluginMeterDataStoreChannelStrip.AddMeterType(i);
            }

            m_pluginMeterData.Add(PluginType.ChannelStrip, pluginMeterDataStoreChannelStrip);
            // After this call MeterSlots sends lookups in the plugin domain to the
            // IStoresMeterValues members below, and both stores are already in the dictionary by
            // then.
            MeterSlots.RegisterExternalMeterValueStore(PluginMeterDomain, this);
            AddTerminalCommands();
        }

        /// <summary>
        /// The plugin type comes from the argument, but the meter type comes from inside the
        /// message; the store writes the values at the slot's 1-based offset.
        /// </summary>
        public void NewMeterData(PluginType pluginType, int slotId, PluginMeterDataMessage newValues)
        {
            m_pluginMeterData[pluginType]?.NewMeterData(newValues.MeterDataType, slotId, newValues);
        }

        /// <summary>
        /// Returns a copy of the slot's channel values, one per leg, taken by the store under its
        /// lock.
        /// </summary>
        public List<float> ReadProcessedMeterValues(PluginType plugintype, int metertype, int slotId)
        {
            return m_pluginMeterData[plugintype]?.ReadCurrentMeterValues(metertype, slotId);
        }

        /// <summary>
        /// The single-leg reads return 0, or false for the overload reads, only when the store
        /// entry is null; an unregistered meter type, or a slot or leg outside the buffers, throws
        /// from the store.
        /// </summary>
        public double ReadProcessedMeterValue(PluginType plugintype, int metertype, int slotId, int leg)
        {
            return m_pluginMeterData[plugintype]?.ReadCurrentMeterValue(metertype, slotId, leg) ?? 0;
        }

        public List<float> ReadPeakMeterValues(PluginType plugintype, int metertype, int slotId)
        {
            return m_pluginMeterData[plugintype]?.ReadPeakMeterValues(metertype, slotId);
        }

        public double ReadPeakMeterValue(PluginType plugintype, int metertype, int slotId, int leg)
        {
            return m_pluginMeterData[plugintype]?.ReadPeakMeterValue(metertype, slotId, leg) ?? 0;
        }

        public List<bool> ReadOverloadValues(PluginType plugintype, int metertype, int slotId)
        {
            return m_pluginMeterData[plugintype]?.ReadOverloadValues(metertype, slotId);
        }

        public bool ReadOverloadValue(PluginType plugintype, int metertype, int slotId, int leg)
        {
            return m_pluginMeterData[plugintype]?.ReadOverloadValue(metertype, slotId, leg) ?? false;
        }

        public List<bool> ReadOverloadInfHoldValues(PluginType plugintype, int metertype, int slotId)
        {
            return m_pluginMeterData[plugintype]?.ReadOverloadInfHoldValues(metertype, slotId);
        }

        public bool ReadOverloadInfHoldValue(PluginType plugintype, int metertype, int slotId, int leg)
        {
            return m_pluginMeterData[plugintype]?.ReadOverloadInfHoldValue(metertype, slotId, leg) ?? false;
        }

      /// <summary>
      ///   Reads the true overload value or the value known for historical overload (i.e., inf hold)
      /// </summary>
      /// <param name="plugintype">PluginType to index.</param>
      /// <param name="metertype">MeterType to index.</param>
      /// <param name="slotId">SlotId to index.</param>
      /// <param name="leg">Leg to index.</param>
      /// <returns></returns>
      public bool ReadAnyOverloadValue(PluginType plugintype, int metertype, int slotId, int leg)
        {
            var metersForPluginType = m_pluginMeterData[plugintype];
            if (metersForPluginType == null)
                return false;

            // True if either the live overload flag or the held overload flag for the leg is set;
            // the held flag is read only when the live one is false.
            return metersForPluginType.ReadOverloadValue(metertype, slotId, leg) || metersForPluginType.ReadOverloadInfHoldValue(metertype, slotId, leg);
        }

        /// <summary>
        /// Must be called for a slot before its data can be stored. Calling it again for an
        /// existing slot clears that slot's values in every meter type of the plugin.
        /// </summary>
        public void AddOrResetSlotId(PluginType plugintype, int regular)
        {
            m_pluginMeterData[plugintype].AddOrResetSlotId(regular);
        }

        /// <summary>
        /// Adds the sender to the store's subscriber list, and from then on the store's timer sends
        /// every meter type of that plugin to it. A second request from the same sender is ignored
        /// with an error trace.
        /// </summary>
        public void RequestMeterUpdatesAtInterval(UdpSender connection, PluginType pluginType)
        {
            m_pluginMeterData[pluginType].AddRemoteSubscriber(connection);
        }

        public void StopMetersFor(UdpSender connection, PluginType pluginType)
        {
            m_pluginMeterData[pluginType].RemoveRemoteSubscriber(connection);
        }

        /// <summary>
        /// Removes the sender from every store; a store it was never subscribed to is left
        /// unchanged.
        /// </summary>
        public void StopAllMetersFor(UdpSender connection)
        {
            foreach (var pluginMetersList in m_pluginMeterData)
                pluginMetersList.Value.RemoveRemoteSubscriber(connection);
        }

        // Internal methods that get details on meter slots, meter types and how to map
        //   the plugin-specific meter types, plugin types and plugin slot ids to
        //   overall PRIRORA meter numbers.
        // See MeterDataManager for examples of the implementation of the same concepts.
        //

        // The base meter zero addresses and offsets used to allocate meter slots
        //   for a particular "Plugin Slot Id" (i.e., an instance of the plugin de-multiplexed
        //   by slot id)
        internal Int16 GetMeterEntryTypeFromPluginMeterType(PluginType pluginType, int pluginMeterType)
        {
            // We don't enforce the definition of pluginMeterType in the interface
            // so that updates can allow for new meter types not known at compile
            // time.
            if (pluginMeterType >= 0)
            {
                // PluginMeterType is automatically defined correctly
            }

            // Packs the plugin type into the high byte and the meter type into the low byte: a
            // plugin type with value 2 and meter type 5 gives 0x0205 (517). Meter types above 255
            // would spill into the plugin type byte, so the decode below round-trips only values 0
            // to 255.
            return (Int16) ((byte) pluginType << 8 | pluginMeterType);
        }

        internal bool GetPluginTypeAndPluginMeterTypeFromMeterEntryType(Int16 meterEntryType, out PluginType pluginType, out int pluginMeterType)
        {
            bool allValid;

            // Shifting right by 8 recovers the plugin type byte: 517 >> 8 gives 2.
            int tempPluginType = meterEntryType >> 8;

            // A high byte that is not a PluginType member marks the entry as belonging to no
            // store; the out value is then set to 0 only to fill the out parameter.
            if (Enum.IsDefined(typeof(PluginType), tempPluginType))
            {
                pluginType = (PluginType)tempPluginType;
                allValid = true;
            }
            else
            {
                pluginType = (PluginType) 0;
                allValid = false;
            }

            // The low byte is the plugin meter type (517 & 255 gives 5), and it is returned even
            // when the plugin type was invalid.
            pluginMeterType = meterEntryType & (int) byte.MaxValue;
            return allValid;
        }

        /// <summary>
        /// Builds the MeterEntry that the IStoresMeterValues members below decode back into the
        /// same plugin type, meter type, slot and leg.
        /// </summary>
        public MeterEntry GetMeterEntryFromPluginSlotInfo(PluginType pluginType, int pluginMeterType, int slotId, int leg)
        {
            return new MeterEntry(PluginMeterDomain, GetMeterEntryTypeFromPluginMeterType(pluginType, pluginMeterType), slotId, leg);
        }

        private bool GetPluginSlotInfoFromMeterEntry(MeterEntry meterEntry, out PluginType pluginType, out int pluginMeterType, out int slotId, out int leg)
        {
            var allUnpackedSuccessfully = false;

            // The slot id and leg are taken from MeterNum and MeterLeg unchanged; they are checked
            // only later, when the store indexes its buffers.
            if (GetPluginTypeAndPluginMeterTypeFromMeterEntryType(meterEntry.MeterType, out pluginType, out pluginMeterType))
            {
                slotId = meterEntry.MeterNum;
                leg = meterEntry.MeterLeg;
                allUnpackedSuccessfully = true;
            }
            else
            {
                slotId = 0;
                leg = 0;
            }

            return allUnpackedSuccessfully;
        }

        /// <summary>
        /// Stored values are reported in the linear signal format.
        /// </summary>
        SignalFormat IStoresMeterValues.SignalFormat { get { return SignalFormat.SignalFormatLin; } }

        double IStoresMeterValues.GetRawMeterValue(MeterEntry meterEntry)
        {
            PluginType pluginType;
            int pluginMeterType;
            int slotId;
            int leg;

            // An entry whose type byte does not name a plugin type reads as 0.0.
            if (GetPluginSlotInfoFromMeterEntry(meterEntry, out pluginType, out pluginMeterType, out slotId, out leg))
            {
                return ReadProcessedMeterValue(pluginType, pluginMeterType, slotId, leg);
            }
            else
            {
                return 0.0;
            }
        }

        /// <summary>
        /// Returns a two-element array with the current value first and the peak second; both are
        /// 0.0 for an entry that does not decode.
        /// </summary>
        double[] IStoresMeterValues.GetRawAndPeakMeterValue(MeterEntry meterEntry)
        {
            PluginType pluginType;
            int pluginMeterType;
            int slotId;
            int leg;

            if (GetPluginSlotInfoFromMeterEntry(meterEntry, out pluginType, out pluginMeterType, out slotId, out leg))
            {
                double value = ReadProcessedMeterValue(pluginType, pluginMeterType, slotId, leg);
                double peak = ReadPeakMeterValue(pluginType, pluginMeterType, slotId, leg);
                return new double[] { value, peak };
            }
            else
            {
                return new double[] { 0.0, 0.0 };
            }
        }

        /// <summary>
        /// The overload here includes the held flag, through ReadAnyOverloadValue. An entry that
        /// does not decode gives null, not zeroed contents.
        /// </summary>
        MeterValuesCache.MeterSlotContents? IStoresMeterValues.GetRawPeakOverloadValue(MeterEntry meterEntry)
        {
            PluginType pluginType;
            int pluginMeterType;
            int slotId;
            int leg;

            if (GetPluginSlotInfoFromMeterEntry(meterEntry, out pluginType, out pluginMeterType, out slotId, out leg))
            {
                var rawValue = ReadProcessedMeterValue(pluginType, pluginMeterType, slotId, leg);
                var peakValue = ReadPeakMeterValue(pluginType, pluginMeterType, slotId, leg);
                var overload = ReadAnyOverloadValue(pluginType, pluginMeterType, slotId, leg);
                return new MeterValuesCache.MeterSlotContents(rawValue, peakValue, overload);
            }
            return null;
        }

        /// <summary>
        /// Unlike GetRawPeakOverloadValue, this checks only the live overload flag and not the held
        /// one; the &amp;&amp; skips the read when the entry does not decode.
        /// </summary>
        bool IStoresMeterValues.GetMeterOverload(MeterEntry meterEntry)
        {
            PluginType pluginType;
            int pluginMeterType;
            int slotId;
            int leg;

            return GetPluginSlotInfoFromMeterEntry(meterEntry, out pluginType, out pluginMeterType, out slotId, out leg)
                && ReadOverloadValue(pluginType, pluginMeterType, slotId, leg);
        }

        /// <summary>
        /// Adds a MeterDataManager level with a ShowSubscribers command to the command interpreter;
        /// it is called once, from the constructor.
        /// </summary>
        private void AddTerminalCommands()
        {
            var cmdLevel = new CmdLevel("MeterDataManager", "Meter Data Manager Commands.");
            cmdLevel.AddCmd(new Cmd("ShowSubscribers", "Show all meter data subscriptions", ShowSubscriptions));
            Interp.Instance.AddCmd(cmdLevel);
        }

        /// <summary>
        /// Prints each plugin type followed by its store's subscribers, indented by four spaces,
        /// with a blank line after each type.
        /// </summary>
        private void ShowSubscriptions()
        {
            foreach (var pluginMeterDataStore in m_pluginMeterData)
            {
                Console.WriteLine(string.Format("Subscribers for {0}:", pluginMeterDataStore.Key));
                pluginMeterDataStore.Value.ShowSubscribers("    ");
                Console.WriteLine();
            }
        }
    }
}
