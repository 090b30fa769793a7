/*
 * Presents the alt-speaker enable as an overridable switch, starting off and stored in the
 * AltOutput file category with legends supplied by the parent. Each change calls the parent
 * block's alt-output state update, which sends the enable flag and the trim gain to the DSP in a
 * gain-dependent order.
 */
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    internal class UseAsAltOutputFunction : OverridableBoolGenericFunction, IHasReplaceableGenericGrouping
    {
        private static readonly BoolValueEventArgs s_initValue = BoolValueEventArgs.False;

        private readonly AltOutputProcessingBlock m_parentBlock;

        public UseAsAltOutputFunction(string name, AssignerRegularity regularity, int regular, int index,
            string[] legends, AltOutputProcessingBlock parentBlock)
            : base(s_initValue)
        {
            SetFunctions(
                new SwitchGenericAssignerFunction(name, regularity, regular, index, legends, this),
                new MementoFileStorageGenericStorage(this, regularity, FileStorageCategory.AltOutput),
                ((IHasReplaceableGenericGrouping)this).BuildGenericGrouping(GenericGroupingPurpose.Normal));
            m_parentBlock = parentBlock;
        }

        /// <summary>
        /// FormatLocking returns a format-locked grouping; every other purpose returns no grouping.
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
        /// Unlike the trim knob's update, this resends both the enable flag and the trim, because
        /// turning alt use on or off switches the trim between the knob's gain and unity.
        /// </summary>
        protected override void UpdateHardware() => m_parentBlock.UpdateUseAsAltOutputState();
    }
}
