/*
 * A bool mono switch, starting false, whose value is kept under the MonoOutputState file category
 * and reaches hardware through its parent. Whenever UpdateHardware runs, it calls the parent's
 * UpdateMonoState, which reads this function's current value. Being overridable, its value can be
 * overridden by the owning block.
 */
using PRIRORA.DisplayUtils;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    class MonoFunction : OverridableBoolGenericFunction, IHasReplaceableGenericGrouping
    {
        private static readonly BoolValueEventArgs s_initValue = BoolValueEventArgs.False;
        private readonly IHasMonoFunction m_parentBlock;

        public MonoFunction(string name, AssignerRegularity regularity, int regular, int index, IHasMonoFunction parentBlock)
            : base(s_initValue, false)
        {
            SetFunctions(new SwitchGenericAssignerFunction(name, regularity, regular, index, StandardLegends.MonoLegends, this),
                new MementoFileStorageGenericStorage(this, regularity, FileStorageCategory.MonoOutputState, false),
                ((IHasReplaceableGenericGrouping)this).BuildGenericGrouping(GenericGroupingPurpose.Preset));
            m_parentBlock = parentBlock;
        }

        /// <summary>
        /// Format-aware grouping is format-locked; every other purpose, including Preset used in
        /// the constructor, gets NoGroupingMasterSlaveGenericGrouping.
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
            m_parentBlock.UpdateMonoState();
        }
    }
}
