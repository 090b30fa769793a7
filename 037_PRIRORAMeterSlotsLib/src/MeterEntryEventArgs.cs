/*
 * Event payload carrying one meter entry, set at construction and exposed read-only to handlers.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib
{
    public class MeterEntryEventArgs : EventArgs
    {
        public MeterEntryEventArgs(MeterEntry entry)
        {
            Entry = entry;
        }

        public MeterEntry Entry { get; }
    }
}
