/*
 * Constants for event code: a marker tally source id, the path event index range 1 to 3, and a
 * default path-control assignment that starts at the lowest index.
 */
using System;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.NetworkTypes.Events;

namespace PRIRORA.NetworkTypes.Constants
{
    public static class EventsConstants
    {
        public const int NoTallySourceId = Int32.MinValue;

        public const int MinPathEventIndex = 1;
        public const int MaxPathEventIndex = 3;

        /// <summary>
        /// Being a struct in a readonly field, every read gives a copy, so callers can't alter this
        /// default; it compares by value with other assignments.
        /// </summary>
        public static readonly PathControlPathAssignment PathControlUnassigned = new PathControlPathAssignment
        {
            Regularity = AssignerRegularity.NotSet,
            Regular = 0,   
            PathControlIndex = MinPathEventIndex
        };
    }
}
