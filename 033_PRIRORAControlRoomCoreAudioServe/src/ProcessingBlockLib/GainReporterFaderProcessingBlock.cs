/*
 * A fader with no hardware of its own. It exposes pre-fader and post-fader gains as IGainReporter
 * values for other code to read. The pre-fader gain is fixed at 1.0. The post-fader gain is
 * recomputed whenever the fader gain or the cut changes.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    class GainReporterFaderProcessingBlock : FaderProcessingBlock
    {
        private readonly GainHolder m_preFaderGainHolder;
        private readonly GainHolder m_postFaderGainHolder;

        public IGainReporter PreFaderGainReporter => m_preFaderGainHolder;

        public IGainReporter PostFaderGainReporter => m_postFaderGainHolder;

        public GainReporterFaderProcessingBlock(AssignerRegularity regularity, int regular, bool createCutFunction = true, bool defaultToZeroDb = false)
            : base(regularity, regular, createCutFunction, defaultToZeroDb)
        {
            m_preFaderGainHolder = new GainHolder();
            m_preFaderGainHolder.SetGain(1.0);  // Signal flows at unity before fader processing.
            m_postFaderGainHolder = new GainHolder();
            // Sets the post-fader gain once from the fader's initial gain and cut value, before
            // any update arrives.
            UpdateGain();
        }

        #region UpdateHardware
        public override void UpdateFaderGain()
        {
            UpdateGain();
        }

        public override void UpdateCutState()
        {
            UpdateGain();
        }
        #endregion

        private void UpdateGain()
        {
            var newPostFaderGain = 0.0;
            var cut = CutState;
            // A null cut means this fader has no cut function, so the fader factor passes through.
            // A true cut leaves the gain at 0.0.
            if (!cut.HasValue || cut.Value == false)
            {
                newPostFaderGain = FaderGainFactor;
            }
            m_postFaderGainHolder.SetGain(newPostFaderGain);
        }
    }
}
