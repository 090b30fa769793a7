/*
 * Defines the action a user can take on a device conflict and a flag set for conflict status, plus
 * extension methods that turn each into a lowercase English phrase.
 */
using System;

namespace PRIRORA.NetworkTypes.IODevice
{
    public static class Conflict
    {
        public enum Action
        {
            None, 
            Accept, 
            Reject
        }

        [Flags]
        public enum Status
        {
            NoConflicts = 0,
            HasConflict = 1,
            Resolved = 2
        }

        /// <summary>
        /// Gets an English string representation of the chosen conflict action
        /// </summary>
        public static string DisplayString(this Action action)
        {
            switch (action)
            {
                case Action.None:
                    return "no action";
                case Action.Accept:
                    return "accept";
                case Action.Reject:
                    return "reject";
                default:
                    // Any value outside the three named members, such as a cast integer, throws
                    // instead of giving a phrase.
                    throw new ArgumentOutOfRangeException(nameof(action));
            }
        }

        /// <summary>
        /// Gets an English string representation of the conflict status
        /// </summary>
        public static string DisplayString(this Status status)
        {
            var hasConflicts = status.HasFlag(Status.HasConflict);
            // Resolved is checked first. For example, status 3 (HasConflict | Resolved) gives
            // "resolved with conflict(s)", while status 1 alone gives "conflict(s) outstanding".
            if (status.HasFlag(Status.Resolved))
            {
                return hasConflicts ? "resolved with conflict(s)" : "resolved with no conflict(s)";
            }

            return hasConflicts ? "conflict(s) outstanding" : "no conflicts";
        }
    }
}
