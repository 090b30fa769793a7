using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.MeterSlotsLib;
using PRIRORA.MeterSlotsLib.LatchedOverloads;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Metering
{
    /// <summary>
    /// <para>
    /// This class intercepts overload events from a plugin's MeterValuesCache instance, forwarding
    /// them on via its own OverloadActivated event if they're for meter entries it's been told to
    /// care about by its constructor.
    /// </para>
    /// <para>
    /// It doesn't forward any "overload cleared" events.
    /// </para>
    /// </summary>
    public class UsbAudioDeviceLatchedMeterOverloadCache : ILatchedMeterOverloadsCache
    {
        /// <summary>
        /// Raised on the thread that raised the cache's LatchedOverloadActivated event.
        /// </summary>
        public event EventHandler<LatchedMeterOverloadEventArgs> OverloadActivated;

        // Latched overload instances created to pass out in our OverloadActivated events
        private class LatchedOverload : ILatchedMeterOverload
        {
            private readonly MeterValuesCache m_metersCache;

            public LatchedOverload(MeterEntry entry, MeterValuesCache meterValuesCache)
            {
                Entry = entry;
                m_metersCache = meterValuesCache;
            }

            public MeterEntry Entry { get; }
            /// <summary>
            /// Always true, since an instance is created only when an overload is activated.
            /// </summary>
            public bool IsOverloaded => true;
            public void ClearOverload()
            {
                // Clearing goes straight to the shared cache by meter type and number, so the leg
                // of the entry plays no part.
                m_metersCache.ResetLatchedOverload(Entry.MeterType, Entry.MeterNum);
            }
        };

        private readonly MeterValuesCache m_meterValuesCache;
        private readonly HashSet<MeterEntry> m_meterEntriesSet;
        
        /// <summary>
        /// The set is kept by reference, so later changes to it by the caller change what is
        /// forwarded.
        /// </summary>
        public UsbAudioDeviceLatchedMeterOverloadCache(MeterValuesCache meterValuesCache, HashSet<MeterEntry> entriesToMonitor)
        {
            m_meterValuesCache = meterValuesCache;
            m_meterEntriesSet = entriesToMonitor;

            // The handler is never removed, so the cache keeps this object alive for as long as it
            // lives.
            m_meterValuesCache.LatchedOverloadActivated += OnLatchedOverloadActivated;
        }

        private void OnLatchedOverloadActivated(object sender, MeterEntryEventArgs e)
        {
            if (m_meterEntriesSet.Contains(e.Entry))
            {
                OverloadActivated?.Invoke( this,
                    new LatchedMeterOverloadEventArgs(new LatchedOverload(e.Entry, m_meterValuesCache)));
            }
        }

        public void MeterOverloadsCleared()
        {
            // Not forwarding this, since we've created our new own instance of ILatchedMeterOverload for each event we receive.
        }
    }
}
