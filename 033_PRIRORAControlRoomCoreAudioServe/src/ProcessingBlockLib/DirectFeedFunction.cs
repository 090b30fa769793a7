/*
 * A boolean switch, starting true, that sets a DirectFeedProcessingBlock to direct or summed. It
 * sets up a switch assigner with two legends, memento file storage in the Routing category and a
 * grouping. Each time the value is applied, it asks the parent block to reapply its direct feed
 * state.
 */
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    /// <summary>
    /// Allows a <see cref="DirectFeedProcessingBlock" /> (associated by regularity and regular passed into this class' constructor)
    /// to be set to "direct" (true) or "summed" (false) where appropriate.
    /// </summary>
    internal class DirectFeedFunction : BoolGenericFunction, IHasReplaceableGenericGrouping
    {
        /// <summary>
        /// Shared by every instance, so each function starts as direct.
        /// </summary>
        private static readonly BoolValueEventArgs s_initValue = BoolValueEventArgs.True;
        private static readonly string[] s_legends = new[] { "Dir", "Direct" };
        private readonly DirectFeedProcessingBlock m_parentBlock;

        public DirectFeedFunction(string name, AssignerRegularity regularity, int regular, int index, DirectFeedProcessingBlock parentBlock)
             : base(s_initValue)
        {
            SetFunctions(
                new SwitchGenericAssignerFunction(name, regularity, regular, index, s_legends, this),
                new MementoFileStorageGenericStorage(this, regularity, FileStorageCategory.Routing),
                ((IHasReplaceableGenericGrouping)this).BuildGenericGrouping(default(GenericGroupingPurpose))
            );

            // UpdateHardware dereferences this field, which is assigned after SetFunctions.
            m_parentBlock = parentBlock;
        }

        GenericGrouping IHasReplaceableGenericGrouping.BuildGenericGrouping(GenericGroupingPurpose groupingPurpose)
        {
            // A format-locked grouping is used only for FunctionRecreation; otherwise a
            // master/slave grouping with no grouping is used.
            return groupingPurpose == GenericGroupingPurpose.FunctionRecreation
                ? FormatLockableGroupingBuilder.BuildFormatLockedGrouping(this)
                : (GenericGrouping)new NoGroupingMasterSlaveGenericGrouping(this);
        }

        #region GenericFunction Overrides

        protected override void UpdateHardware()
        {
            // Only notifies the parent block; no value is passed with the call.
            m_parentBlock.ApplyDirectFeedState();
        }

        #endregion
    }
}
