using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    ///     Define how the path(s) related to this data point are updated.
    /// </summary>
    public enum FilterUpdateMode
    {
        /// <summary>
        /// The other modes follow Unknown by position, EditSingle 1 to EditAll 3. Unknown must stay
        /// 0 so an unconfigured mode updates every path.
        /// </summary>
        [Description("Unknown")]
        Unknown = 0, // Unknown lets us know the user has not configured the FilterUpdateMode. The metering lib will then update all the data for this data point across all paths.
        [Description("Edit Single")]
        EditSingle,  // Single instance of this data point (applies to global level)
        [Description("Edit Group")]
        EditGroup,   // This data point is shared across a group of paths.
        [Description("Edit All")]
        EditAll,     // This data point is shared across ALL paths.,
        [Description("Edit All")] All = EditAll,
        [Description("Edit Group")] Group = EditGroup,
        [Description("Edit Single")] Rotating = EditSingle,
    }
}
