/*
 * Converts between RedundancyStatus and a boolean active flag in both directions: true maps to
 * Active and false maps to Dormant.
 */
using System;

namespace PRIRORA.NetworkTypes.Redundancy
{
    public static class Extensions
    {
        public static bool IsActive(this RedundancyStatus redundancyStatus)
        {
            return redundancyStatus == RedundancyStatus.Active;
        }

        public static RedundancyStatus ToRedundancyStatus(this Boolean isActive)
        {
            return isActive ? RedundancyStatus.Active : RedundancyStatus.Dormant;
        }
    }
}
