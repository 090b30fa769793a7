/*
 * Holds the alt-speaker trim as a level knob from -12 to +12 dB, starting at 0 and stored in the
 * AltOutput file category. Any change asks the parent block to resend the trim gain, which only
 * takes effect while alt use is switched on.
 */
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    internal class AltOutputTrimFunction : RealGenericFunction, IHasReplaceableGenericGrouping
    {
        private static readonly RealValueEventArgs s_initVal = new RealValueEventArgs(0.0);

        private readonly AltOutputProcessingBlock m_parentBlock;

        private const double MinTrimValue = -12.0;
        private const double MaxTrimValue = 12.0;

        public AltOutputTrimFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, AltOutputProcessingBlock parentBlock)
            : base(s_initVal, MinTrimValue, MaxTrimValue, double.NaN, double.NaN)
        {
            m_parentBlock = parentBlock;

            SetFunctions(
                new KnobGenericAssignerFunction(name, regularity, regular, index, DisplayAs.Level, legends, this),
                new MementoFileStorageGenericStorage(this, regularity, FileStorageCategory.AltOutput),
                ((IHasReplaceableGenericGrouping)this).BuildGenericGrouping(GenericGroupingPurpose.Normal));
        }

        /// <summary>
        /// Format locking gets a format-locked grouping. Every other purpose gets no master/slave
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
        /// This resends only the trim. The enable flag is left unchanged.
        /// </summary>
        protected override void UpdateHardware() => m_parentBlock.UpdateAltOutputTrim();
    }
}
