/*
 * Holds the code version expected from each known plugin regularity and classifies a plugin's
 * reported version against it.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums.PluginController;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public static class PluginVersionInfo
    {
        private const int ExpectedNativeChannelStripCodeVersion = 5;
        private const int ExpectedNativeBusCompressorCodeVersion = 3;
        private const int ExpectedPrirora4kBCodeVersion             = 3;
        private const int ExpectedPrirora4kECodeVersion             = 1;
        private const int ExpectedPriroraMeterCodeVersion           = 1;

        /// <summary>
        /// Keys are the five plugin main regularities, and any other regularity has no expected
        /// version.
        /// </summary>
        private static readonly Dictionary<AssignerRegularity, int> s_codeVersionInfo = new Dictionary<AssignerRegularity, int>
        {
            { AssignerRegularity.PluginMain1, ExpectedNativeChannelStripCodeVersion },
            { AssignerRegularity.PluginMain2, ExpectedNativeBusCompressorCodeVersion },
            { AssignerRegularity.PluginMain3, ExpectedPrirora4kBCodeVersion },
            { AssignerRegularity.PluginMain4, ExpectedPrirora4kECodeVersion },
            { AssignerRegularity.PluginMain5, ExpectedPriroraMeterCodeVersion }
        };

        /// <summary>
        /// PluginMain2 expects 3, so a plugin reporting 2 is PLUGIN_VERSION_OUT_OF_DATE, one
        /// reporting 4 is HOST_VERSION_OUT_OF_DATE, and one reporting 3 is VERSIONS_MATCH. A
        /// regularity missing from the table always gives NONE.
        /// </summary>
        public static PluginVersionStatus GetVersionStatus(AssignerRegularity pluginRegularity, int pluginVersion)
        {
            if (s_codeVersionInfo.TryGetValue(pluginRegularity, out int expectedVersion))
            {
                if (expectedVersion > pluginVersion)
                {
                    return PluginVersionStatus.PLUGIN_VERSION_OUT_OF_DATE;
                }

                if (pluginVersion > expectedVersion)
                {
                    return PluginVersionStatus.HOST_VERSION_OUT_OF_DATE;
                }
                return PluginVersionStatus.VERSIONS_MATCH;
            }
            return PluginVersionStatus.NONE;
        }
    }
}
