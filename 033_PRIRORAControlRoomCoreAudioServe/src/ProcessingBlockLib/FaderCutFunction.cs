/*
 * A boolean cut switch for a fader block. It registers a switch assigner with the standard cut
 * legends, a memento file storage in the Fader category and a grouping, and it passes every
 * hardware update to the owning fader block's UpdateCutState. BuildGenericGrouping returns a
 * format-locked grouping for the Format purpose and a relative bool master/slave grouping for any
 * other purpose.
 */
#region Using
using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.DisplayUtils;
#endregion

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    class FaderCutFunction : BoolGenericFunction, IHasReplaceableGenericGrouping
    {
        private readonly FaderProcessingBlock m_faderBlock;

        private const FileStorageCategory FaderCutFileStorageCategory = FileStorageCategory.Fader;

        public FaderCutFunction(string name, AssignerRegularity regularity, int regular, int index, FaderProcessingBlock faderBlock, BoolValueEventArgs initialValue, bool storeFunctionValue = true)
            : base(initialValue, false)
        {
            var gaf = new SwitchGenericAssignerFunction(name, regularity, regular, index, StandardLegends.CutLegends, this);

            GenericStorage storage;
            // Both storage kinds use the same Fader category. Passing false picks the clear-only
            // memento variant instead of the one that stores the value.
            if (!storeFunctionValue)
            {
                storage = new ClearOnlyMementoFileStorageGenericStorage(this, regularity, FaderCutFileStorageCategory);
            }
            else
            {
                storage = new MementoFileStorageGenericStorage(this, regularity, FaderCutFileStorageCategory);
            }

            // The grouping comes from the same interface builder used for replacement, called with
            // the enum's default purpose value.
            SetFunctions(gaf, storage, ((IHasReplaceableGenericGrouping)this).BuildGenericGrouping(default(GenericGroupingPurpose)));

            m_faderBlock = faderBlock;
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
                return new BoolRelativeMasterSlaveGenericGrouping(this);
            }
        }
        #endregion IHasReplaceableGenericGrouping  implementation

        /// <summary>
        /// The fader block reads the new value back through its CutState property when it handles
        /// this update.
        /// </summary>
        protected override void UpdateHardware() => m_faderBlock.UpdateCutState();
    }
}
