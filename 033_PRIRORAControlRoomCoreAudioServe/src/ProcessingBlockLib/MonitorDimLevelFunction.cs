/*
 * A real-valued dim level control for a monitor block. It is built with a log-scaled knob
 * assigner, file storage under the MonitorEnBoard category and a preset grouping. Whenever its
 * UpdateHardware hook runs, it hands off to the parent MonitorProcessingBlock, which reads this
 * function's value and sends the DSP coefficient.
 */
using PRIRORA.DisplayUtils;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    internal class MonitorDimLevelFunction : RealGenericFunction, IHasReplaceableGenericGrouping
    {
        private readonly MonitorProcessingBlock m_parentBlock;

        /// <summary>
        /// The fourth base argument is -85 only when minVal is below -85, otherwise NaN;
        /// MonitorProcessingBlock passes -60, so it gets NaN.
        /// </summary>
        public MonitorDimLevelFunction(string name, AssignerRegularity regularity, int regular, int index, double initVal, double minVal, double maxVal, MonitorProcessingBlock parentBlock)
            : base(new RealValueEventArgs(initVal), minVal, maxVal, (minVal < -85.0) ? -85d : double.NaN, double.NaN, false)
        {
            SetFunctions(new KnobGenericAssignerFunction(name, regularity, regular, index, DisplayAs.Second, StandardLegends.DimLevelLegends, this, false, ScaleType.Log, double.NaN, double.NaN, 1.0d, DisplayUnits.Default, KnobGenericAssignerFunction.LinkBehaviour.AlwaysTurnFaders, false, false, 1.0d),
                new MementoFileStorageGenericStorage(this, regularity, FileStorageCategory.MonitorEnBoard, false),
                ((IHasReplaceableGenericGrouping)this).BuildGenericGrouping(GenericGroupingPurpose.Preset));

            m_parentBlock = parentBlock;
        }

        /// <summary>
        /// Format-aware grouping uses the format-locked builder; every other purpose, including the
        /// Preset purpose used in the constructor, gets NoGroupingMasterSlaveGenericGrouping.
        /// </summary>
        GenericGrouping IHasReplaceableGenericGrouping.BuildGenericGrouping(GenericGroupingPurpose groupingPurpose)
        {
            if (groupingPurpose == GenericGroupingPurpose.GroupingAwareFormatting)
            {
                return PRIRORA.AudioServer.Common.ProcessingBlockLib.FormatLockableGroupingBuilder.BuildFormatLockedGrouping(this);
            }

            return new NoGroupingMasterSlaveGenericGrouping(this);
        }

        protected override void UpdateHardware()
        {
            m_parentBlock.UpdateDimLevel();
        }
    }
}
