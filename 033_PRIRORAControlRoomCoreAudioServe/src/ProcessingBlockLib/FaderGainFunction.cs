/*
 * A real-valued fader gain. It registers a knob assigner with the "dB"/"Fader" legends, memento
 * file storage in the Fader category and a grouping. Each hardware update traces the current value
 * and then asks the owning fader block to apply it through UpdateFaderGain. For any purpose other
 * than Format, the grouping is a VCA-style master/slave grouping that shares one static level
 * lockout across all instances.
 */
#region Using
using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
#endregion

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    class FaderGainFunction : RealGenericFunction, IHasReplaceableGenericGrouping
    {
        private readonly FaderProcessingBlock m_faderBlock;

        private static readonly string[] s_legends = new[] { "dB", "Fader" };

        /// <summary>Master level below which members excluded from grouping</summary>
        public const double ServoGroupDBLockoutLevel = -50.0;

        /// <summary>
        /// Every FaderGainFunction's VCA grouping gets this single instance, so all faders share
        /// its level and its active flag.
        /// </summary>
        private static readonly MasterLevelGroupLockout s_masterLevelGroupLockout;
        
        #region Ctor
        /// <summary>
        /// The static constructor runs before the first instance is built, so the lockout is set to
        /// ServoGroupDBLockoutLevel and made active before any grouping receives it.
        /// </summary>
        static FaderGainFunction()
        {
            s_masterLevelGroupLockout = new MasterLevelGroupLockout();
            s_masterLevelGroupLockout.SetMasterLockoutLevel(ServoGroupDBLockoutLevel);
            s_masterLevelGroupLockout.SetMasterLockoutActive(true);

        }

        public FaderGainFunction(string name, AssignerRegularity regularity, int regular, int index, RealValueEventArgs initVal, FaderProcessingBlock faderBlock)
            : base(initVal, -10000.0, 12.0, -85.0, double.NaN, false)
        {
            SetFunctions(new KnobGenericAssignerFunction(name, regularity, regular, index, DisplayAs.Location, s_legends, this, false),
                         new MementoFileStorageGenericStorage(this, regularity, FileStorageCategory.Fader),
                         ((IHasReplaceableGenericGrouping)this).BuildGenericGrouping(default(GenericGroupingPurpose)));

            m_faderBlock = faderBlock;
        }
        #endregion ctor

        #region IHasReplaceableGenericGrouping  implementation
        GenericGrouping IHasReplaceableGenericGrouping.BuildGenericGrouping(GenericGroupingPurpose groupingPurpose)
        {
            if (groupingPurpose == GenericGroupingPurpose.Format)
            {
                return FormatLockableGroupingBuilder.BuildFormatLockedGrouping(this);
            }
            else
            {
                // Each grouping receives the shared lockout, so slaves are excluded while the
                // master is below the -50 dB level.
                return new RealVcaMasterSlaveGenericGrouping(this,
                                                             false,
                                                             s_masterLevelGroupLockout);
            }
        }
        #endregion IHasReplaceableGenericGrouping  implementation

        protected override void UpdateHardware()
        {
            // Traced at Verbose level with six decimals, for example -6.000000, before the block
            // reads the same value again through FaderGainDb.
            FaderProcessingBlock.Trace.TraceEvent(TraceEventType.Verbose, 0, "FaderGainFunction: Update Hardware called with value {0:F6}", CurrentRealValue.RealValue);
            m_faderBlock.UpdateFaderGain();
        }
    }
}
