/*
 * Translates the short automation-mode labels shown on HUI scribble strips into DawAutoStatus
 * values, and tests whether a label names an automation mode. Both lookups match the whole string
 * exactly and are case-sensitive, because the collections use the default string comparer. The
 * lookup table has one more entry than the valid set, and that entry maps to Unsupported. As a
 * result, TryGetAutoStatusFromScribLabel can succeed for a label that IsValidAutoStatusLabel
 * rejects.
 */
namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    using System.Collections.Generic;
    using System.Linq;
    using NetworkTypes;

    public static class DawAutoStatusEx
    {
        /// <summary>
        /// A null label makes Dictionary.TryGetValue throw ArgumentNullException; an unknown label
        /// returns false with dawAutoStatus set to its default.
        /// </summary>
        public static bool TryGetAutoStatusFromScribLabel(string scribLabel, out DawAutoStatus dawAutoStatus) =>
            s_scribbleLabelToStatus.TryGetValue(scribLabel, out dawAutoStatus);

        /// <summary>
        /// Extension method; a null label returns false rather than throwing.
        /// </summary>
        public static bool IsValidAutoStatusLabel(this string scribLabel) => s_validDawAutoStatuses.Contains(scribLabel);

        private static readonly Dictionary<string, DawAutoStatus> s_scribbleLabelToStatus = new Dictionary<string, DawAutoStatus>
        {
            { "Wrt", DawAutoStatus.AutoWrite },                 // scrib label "Wrt"
            { "TWrt", DawAutoStatus.AutoWriteTouch },           // scrib label "TWrt"
            { "Tch", DawAutoStatus.AutoTouch },                 // scrib label "Tch"
            { "TTch", DawAutoStatus.AutoTouchTouch },           // scrib label "TTch"
            { "Ltch", DawAutoStatus.AutoTouchLatch },           // scrib label "Ltch"
            { "TLch", DawAutoStatus.AutoTouchTouchLatch },      // scrib label "TLch"
            { "Read", DawAutoStatus.Read },                     // scrib label "Read"
            { "TRd", DawAutoStatus.Trim },                      // scrib label "TRd"
            { "Off", DawAutoStatus.AutoOff },                   // scrib label "Off"
            { "", DawAutoStatus.Unsupported },                  // scrib label ""
        };

        private static readonly HashSet<string> s_validDawAutoStatuses = new HashSet<string>
        {
            "Wrt",
            "TWrt",
            "Tch",
            "TTch",
            "Ltch",
            "TLch",
            "Read",
            "TRd",
            "Off",
        };
    }
}
