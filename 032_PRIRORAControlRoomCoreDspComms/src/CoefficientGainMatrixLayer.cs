/*
 * Feeds gains from a gain matrix into PRIRORA12 linear-gain DSP coefficients. When the previous
 * layer reports a change at a crosspoint, the X position selects the coefficient index. The gain
 * is then sent through the shared DspManagerStore for the layer's unit, and the change is passed
 * on to the next layer. The two subclasses set the coefficient and the X range, so the caller only
 * chooses the unit number.
 */
namespace PRIRORA.ControlRoomCore.DspComms
{
    using System.Diagnostics;

    using PRIRORA.Severity;
    using PRIRORA.SimpleControlProtocol.DspManagement;
    using PRIRORA.TalbeVik.GainMatrix;
    using PRIRORA.UtilsLib;

    public class CoefficientGainMatrixLayer : GainMatrixLayer
    {
        private readonly int m_unitNumber;

        private readonly DspItemNumber m_dspCoefficientNumber;

        public CoefficientGainMatrixLayer(string layerName, int unitNumber, DspItemNumber dspCoefficientNumber, int minX, int maxX)
            : base(layerName, minX, maxX)
        {
            m_dspCoefficientNumber = dspCoefficientNumber;
            m_unitNumber = unitNumber;
        }

        /// <summary>
        /// Gains pass through untouched: this layer reports whatever the previous layer holds.
        /// </summary>
        protected override double GetGain(int outputX, int outputY)
        {
            return GetPreviousLayerGain(outputX, outputY);
        }

        /// <summary>
        /// The next layer is notified after any send, and whether or not a send took place; Y is
        /// used only for the gain lookup and the notification.
        /// </summary>
        protected override void PreviousLayerGainChanged(int inputX, int inputY)
        {
            var gain = GetGain(inputX, inputY);
            if (m_dspCoefficientNumber.IsIndexValid((ushort)inputX))
            {
                s_trace.TraceEvent(TraceEventType.Verbose, "{0} about to send gain {1:F4} for coefficient {2}", LayerName, gain, inputX);
                Singleton<DspManagerStore>.Instance.GetLinearGainDspCoefficient(m_unitNumber, m_dspCoefficientNumber, (ushort)inputX).SendCoefficient(gain);
            }
            else if (gain != 0)
            {
                // A zero gain at an invalid index is dropped quietly. For example, the talkback
                // layer spans X 2 to 7 but its coefficient accepts only 2, 4 and 6, so a gain of
                // 0.5 at X 3 is traced and not sent.
                s_trace.TraceEvent(TraceEventType.Error, 0, $"{LayerName}: Attempt to write gain of {gain} to invalid crosspoint {inputX}");
            }

            NotifyNextLayerThatGainChanged(inputX, inputY);
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("CoefficientGainMatrixLayer", SourceLevels.Information);
    }

    public class Prirora12MixerCrosspointCoefficientGainMatrixLayer : CoefficientGainMatrixLayer
    {
        /// <summary>
        /// X range 0 to 239 matches MixerMultiplierMinIndex and MixerMultiplierMaxIndex in
        /// Prirora12DspCoefficientNumber.
        /// </summary>
        public Prirora12MixerCrosspointCoefficientGainMatrixLayer(int unitNumber)
            : base("PRIRORA12 Mixer Crosspoint Coefficient", unitNumber, new Prirora12DspCoefficientNumber(Prirora12DspCoefficients.MIXER_CROSSPOINT_TABLE), 0, 240 - 1)
        {
        }
    }

    public class Prirora12TalkbackSendCoefficientGainMatrixLayer : CoefficientGainMatrixLayer
    {
        public Prirora12TalkbackSendCoefficientGainMatrixLayer(int unitNumber)
            : base("PRIRORA12 Talkback Level Coefficient", unitNumber, new Prirora12DspCoefficientNumber(Prirora12DspCoefficients.TALKBACK_LEVEL), 2, 7)
        {
        }
    }
}
