/*
 * Presents the "behave as mono" switch for a path, starting off and stored in the normal-control
 * file category. Grouping follows the same format-locking rule as the block's other functions.
 * Each change calls the parent block, which applies the mono state to pan bypass, the path's mono
 * override and the output mode.
 */
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.DisplayUtils;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    internal class BehaveAsMonoFunction : BoolGenericFunction,
        IHasReplaceableGenericGrouping
    {
        private static readonly BoolValueEventArgs s_initValue = BoolValueEventArgs.False;

        private readonly BehaveAsMonoProcessingBlock m_parentBlock;

        public BehaveAsMonoFunction(string name, AssignerRegularity regularity, int regular, int index,
            BehaveAsMonoProcessingBlock parentBlock)
            : base(s_initValue)
        {
            SetFunctions(
                new SwitchGenericAssignerFunction(name, regularity, regular, index, StandardLegends.MonoLegends,
                    this),
                new MementoFileStorageGenericStorage(this, regularity, FileStorageCategory.NormalControl),
                ((IHasReplaceableGenericGrouping)this).BuildGenericGrouping(GenericGroupingPurpose.Normal));
            m_parentBlock = parentBlock;
        }

        /// <summary>
        /// The FormatLocking purpose yields a format-locked grouping; every other purpose yields no
        /// grouping.
        /// </summary>
        GenericGrouping IHasReplaceableGenericGrouping.BuildGenericGrouping(GenericGroupingPurpose groupingPurpose)
        {
            if (groupingPurpose == GenericGroupingPurpose.FormatLocking)
            {
                return FormatLockableGroupingBuilder.BuildFormatLockedGrouping(this);
            }

            return new NoGroupingMasterSlaveGenericGrouping(this);
        }

        /// <summary>
        /// The whole mono state is recomputed from the current switch value, not just the part that
        /// changed.
        /// </summary>
        protected override void UpdateHardware() => m_parentBlock.UpdateBehaveAsMonoState();
    }
}
