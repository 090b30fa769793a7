/*
 * A boolean follow-main-mix switch whose value the parent block can override. It registers a
 * switch assigner with legends supplied by the caller, memento storage in the FollowMainMix
 * category and a grouping. Hardware updates go to the parent block's UpdateFollowMainMixState. For
 * any purpose other than Format, the grouping is one that does no master/slave grouping.
 */
#region Using

using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;

#endregion

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    class FollowMainMixFunction : OverridableBoolGenericFunction, IHasReplaceableGenericGrouping
    {
        private readonly FollowMainMixProcessingBlock m_parentBlock;

        public FollowMainMixFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, FollowMainMixProcessingBlock parentBlock, bool initState)
            : base(BoolValueEventArgs.GetBoolValueEventArgs(initState), false)
        {
            SetFunctions(new SwitchGenericAssignerFunction(name, regularity, regular, index, legends, this),
                         new MementoFileStorageGenericStorage(this, regularity, FileStorageCategory.FollowMainMix),
                         ((IHasReplaceableGenericGrouping)this).BuildGenericGrouping(default(GenericGroupingPurpose)));

            m_parentBlock = parentBlock;
        }

        #region IHasReplaceableGenericGrouping  implementation
        GenericGrouping IHasReplaceableGenericGrouping.BuildGenericGrouping(GenericGroupingPurpose groupingPurpose)
        {
            if (groupingPurpose == GenericGroupingPurpose.Format)
            {
                return FormatLockableGroupingBuilder.BuildFormatLockedGrouping(this);
            }
            else
            {
                return new NoGroupingMasterSlaveGenericGrouping(this);
            }
        }
        #endregion IHasReplaceableGenericGrouping  implementation

        /// <summary>
        /// The parent reads CurrentBoolValue, so it sees the value after any override.
        /// </summary>
        protected override void UpdateHardware() => m_parentBlock.UpdateFollowMainMixState();
    }
}
