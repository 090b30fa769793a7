/*
 * Base for builders that each serve one assigner regularity, fixed at construction, and produce
 * the control groups, function groups and swap-point string needed for one bus comp plugin type
 * from an integer regular.
 */
namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginMixerGui.GroupBuilders
{
    using PRIRORA.AssignerGroups;
    using PRIRORA.NetworkTypes;
    using UtilsLib;

    public abstract class BusCompPluginGroupBuilder
    {
        public AssignerRegularity Regularity { get; }

        protected BusCompPluginGroupBuilder(AssignerRegularity regularity) => Regularity = regularity;

        public abstract ControlGroup BuildPluginControlGroup(int busCompSlotRegular);
        public abstract ControlGroup BuildPluginThumbnailControlGroup(int busCompThumbnailSlotRegular);

        public abstract FunctionGroup BuildPluginFunctionGroup(int busCompPluginRegular);
        public abstract FunctionGroup BuildPluginThumbnailFunctionGroup(int busCompPluginRegular);

        /// <summary>
        /// Takes no slot argument, so the swap point depends only on the builder's own plugin type.
        /// </summary>
        public abstract string BuildPluginRegularitySwapPoint();
    }
}
