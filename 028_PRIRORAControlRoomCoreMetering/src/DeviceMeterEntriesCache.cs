using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Metering
{
    /// <summary>
    /// Cache of meter entries for a given device (AudioFaders, MicAmps etc.)
    /// Used to create fake meter entries so audio slots can be hot plugged without changing the controller's code,
    /// which listen for meter entries to both clear overloads AND peak holds. (Important for MicAmps.)
    /// </summary>
    public class DeviceMeterEntriesCache
    {
        private readonly MeterDomain m_domain;
        /// <summary>
        /// A set, so adding the same meter type and slot count again adds no duplicates.
        /// </summary>
        private readonly HashSet<MeterEntry> m_meterEntries = new HashSet<MeterEntry>();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="domain">Meter domain for this device's audio slots</param>
        public DeviceMeterEntriesCache(MeterDomain domain)
        {
            m_domain = domain;
        }

        /// <summary>
        /// Get all (possibly fake) meter entries for the device. Use to clear meter overloads.
        /// </summary>
        public IReadOnlyCollection<MeterEntry> AllEntries => m_meterEntries;

        /// <summary>
        /// Add fake entries with a new meter type with many slots. These are for clearing meter overloads.
        /// </summary>
        /// <param name="meterType"></param>
        /// <param name="numSlots"></param>
        public void AddSlotEntriesForMeterType(short meterType, int numSlots)
        {
            // Entries cover slots 0 to numSlots - 1 with leg 0; zero or a negative count adds
            // nothing.
            for (int slot = 0; slot < numSlots; ++slot)
            {
                MeterEntry newMeterEntry = new MeterEntry(m_domain, meterType, slot, 0);
                // Contains before Add is redundant for a HashSet but harmless; equality depends on
                // MeterEntry's own comparison.
                if (!m_meterEntries.Contains(newMeterEntry))
                {
                    m_meterEntries.Add(newMeterEntry);
                }
            }
        }
    }
}
