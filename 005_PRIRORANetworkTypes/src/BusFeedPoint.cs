using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    ///     Represents the various feed points along a bus's signal chain.  Note that the ordering of these value does matter.
    /// </summary>
    public enum BusFeedPoint
    {
        /// <summary>
        /// Order matters, so never renumber these. NoFeedPoint is 0, the default for an unset feed,
        /// and its label is a dash placeholder.
        /// </summary>
        [Description("----")] NoFeedPoint = 0,
        /// <summary>
        /// Defers to the destination's own default feed point.
        /// </summary>
        [Description("Default")] UseDestDefault = 1,
        [Description("Post Trim")] PostTrim = 2,
        [Description("Post Ins A")] PostInsertA = 3,
        [Description("Post Ins B")] PostInsertB = 4,
        [Description("Pre Fader")] PreFader = 5,
        [Description("Post Fader")] PostFader = 6,
        [Description("Post All")] PostAll = 7,
        [Description("Pre EQ")] PreEQ = 8,
        [Description("Pre Delay")] PreDelay = 9,

        // Names the later parts (033, 041) use for the written feed points.

        [Description("Post All")] Main = PostAll,
        [Description("Pre Fader")] Pfl = PreFader,
        [Description("Pre Fader")] Matrix = PreFader,
        [Description("Post Fader")] Fold = PostFader,
        [Description("Post Fader")] Sends = PostFader,
        [Description("Pre EQ")] FormatFeed = PreEQ,
        [Description("Pre Delay")] FadedFormatFeed = PreDelay,
        [Description("Post Ins A")] MixAOrDiscreteFafDiv = PostInsertA,
        [Description("Post Ins B")] MixBOrDiscreteFafInt = PostInsertB,
        [Description("----")] MixAOrDiscreteFaf = NoFeedPoint,
    }
}
