/*
 * Maps a DAW control message to its display legends using a dictionary built once, on first use of
 * the class, from the common legend table. LookUpLegends returns the whole array and LookUpLegend
 * its first entry; both assert and return an empty result when a message has no entry or an empty
 * one.
 */
namespace PRIRORA.ControlRoomCore.Daw.Init
{
    using System;
    using System.Collections.Generic;
    using PRIRORA.DawControl;
    using PRIRORA.UtilsLib;

    public static class DawCommandLegends
    {
        /// <summary>
        /// Index of the legend that LookUpLegend returns; for an entry {"A", "B"} it gives "A".
        /// </summary>
        private const int DawCommandLegend = 0;

        private static readonly Dictionary<DawControlMessage, string[]> s_commonDawCommandLegendsDictionary = CommonDawCommandLegends.GetLegendsByDawControlMessageDictionary();

        public static string [] LookUpLegends(DawControlMessage dawControlMessage)
        {
            string[] dawCommandLegends;
            if (!s_commonDawCommandLegendsDictionary.TryGetValue(dawControlMessage, out dawCommandLegends))
            {
                PriroraAssert.Assert(false, $"No legends found for DawControlMessage {dawControlMessage} in common legends dictionary.");
                return Array.Empty<string>();
            }

            if (dawCommandLegends == null || dawCommandLegends.Length == 0)
            {
                PriroraAssert.Assert(false, "Found DawControlMessage key in Common DawCommand Legends Dictionary but array null or empty.");
                return Array.Empty<string>();
            }

            return dawCommandLegends;
        }

        public static string LookUpLegend(DawControlMessage dawControlMessage)
        {
            string[] dawCommandLegends = LookUpLegends(dawControlMessage);
            // Array.Empty<string>() returns one shared instance, so this reference test matches
            // only the fallback from LookUpLegends, which already rejects stored arrays that are
            // null or empty.
            if (dawCommandLegends == Array.Empty<string>())
            {
                PriroraAssert.Assert(false, "Found DawControlMessage key in Common DawCommand Legends Dictionary but array null or empty.");
                return string.Empty;
            }

            PriroraAssert.Assert(dawCommandLegends != null && dawCommandLegends.Length > 0,
                "Found DawControlMessage key in Common DawCommand Legends Dictionary but array null or empty.");
            return dawCommandLegends[DawCommandLegend];
        }
    }
}
