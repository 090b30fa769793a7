/*
 * Holds fixed display strings. FreqOffString and InfiniteRatioString are chosen once, at type
 * initialisation, from Options.Options.PluginMatchingTextValueDisplay, so a later change to that
 * option is not reflected.
 */
using Options;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
    public static class DisplayStringConstants
    {
        public const string GainOffString = "Off";
        public const string InfinityString = "Infinity";
        public static string FreqOffString { get; } = Options.Options.PluginMatchingTextValueDisplay ? "OUT" : "Off";
        public static string InfiniteRatioString { get; } = Options.Options.PluginMatchingTextValueDisplay ? "INF" : "Infinity";
    }
}
