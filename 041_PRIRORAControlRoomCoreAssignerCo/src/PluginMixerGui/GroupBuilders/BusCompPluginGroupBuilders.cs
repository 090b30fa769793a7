/*
 * Looks up the builder for a bus comp plugin regularity in a static table, either returning the
 * builder itself or going straight to its swap-point string. Each entry is one builder instance,
 * created once and shared by every caller.
 */
namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginMixerGui.GroupBuilders
{
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.ControlRoomCore.Constants;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UtilsLib;

    public static class BusCompPluginGroupBuilders
    {
        private static readonly HashSet<AssignerRegularity> s_validRegularities = ControlRoomConstants.ValidBusCompPluginRegularities.ToHashSet();

        private static readonly Dictionary<AssignerRegularity, BusCompPluginGroupBuilder> s_busCompPluginGroupBuildersByPluginType = new Dictionary<AssignerRegularity, BusCompPluginGroupBuilder>()
        {
            { AssignerRegularity.NATIVE_BUS_COMP_PLUGIN, new NativeBusCompPluginGroupBuilder() },
        };

        /// <summary>
        /// The indexer throws KeyNotFoundException for any regularity absent from the table, and
        /// only NATIVE_BUS_COMP_PLUGIN is registered.
        /// </summary>
        public static BusCompPluginGroupBuilder GetBuilder(AssignerRegularity assignerRegularity) => s_busCompPluginGroupBuildersByPluginType[assignerRegularity];

        public static string BuildSwapPoint(AssignerRegularity assignerRegularity) => s_busCompPluginGroupBuildersByPluginType[assignerRegularity].BuildPluginRegularitySwapPoint();
    }
}
