using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    /// <summary>
    /// Picks one entry of the list of whole numbers from firstListEntry to lastListEntry (a MIDI
    /// channel, bank or program number). A chosen entry is handed to the callback; the owner shows
    /// its current entry with DisplayListEntry.
    /// </summary>
    public class CallbackListIndexIntAssignerFunction : EventIntAssignerFunction
    {
        public CallbackListIndexIntAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
                                                    string[] legends, Action<int> callback,
                                                    int firstListEntry, int lastListEntry)
            : base(name, regularity, regular, index, callback, minValue: firstListEntry, maxValue: lastListEntry)
        {
            if (legends != null)
            {
                AddLegends(legends);
            }
        }

        /// <summary>
        /// Shows the given list entry on the displays without calling back.
        /// </summary>
        public void DisplayListEntry(int listEntry)
        {
            SendIntValue(listEntry);
        }
    }
}
