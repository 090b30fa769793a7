using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.DisplayUtils {
    /// <summary>
    /// Compressor input/output curve. Point 0 is the minimum plotted level and the last point is 0
    /// dB input, so the plotted input range ends at 0 dB.
    /// </summary>
    public class CompDynGraphCalc : DynGraphCalc {
        // Pos 0 = minimum dB on display
        // Pos [RatioPosition] = 0dB on display
        private double m_ratio;
        /// <summary>
        /// Array index to draw ratio point at
        /// </summary>
        public int RatioPoint => NumPoints-1;
        /// <summary>
        /// Fractional position of ratio point
        /// </summary>
        public double RatioPosition => NumPoints-1;
        // Makeup gain size in dB
        private double m_makeupGain;
        /// <summary>
        /// SetNumPoints runs last because it triggers a full replot, which reads the ratio and
        /// makeup gain set just above.
        /// </summary>
        public CompDynGraphCalc(int numPoints, double plotRange) : base(plotRange) {
            m_ratio = 1;
            m_makeupGain = 0;
            SetNumPoints(numPoints);
        }
        /// <summary>
        /// Null arguments leave a parameter unchanged. A replot happens only if some value actually
        /// changed, either here or in the base threshold and knee.
        /// </summary>
        public void SetValues(double? ratio = null, double? makeupGain = null, double? threshold = null, double? knee = null) {
            var forcePlotUpdate = false;
            lock (DataLock) {
                if (ratio != null) {
                    forcePlotUpdate |= (ratio.Value != m_ratio);
                    m_ratio = ratio.Value;
                }
                if (makeupGain != null) {
                    forcePlotUpdate |= (makeupGain.Value != m_makeupGain);
                    m_makeupGain = makeupGain.Value;
                }
            }
            // Called outside DataLock because the base method takes the same lock and then
            // replots.
            base.SetValues(forcePlotUpdate, threshold: threshold, knee: knee);
        }
        protected override void CalculatePlotData() {
            if (Options.Options.UsesLiveDsp || Options.Options.UsesBroadcastDsp) {
                // Just in case the ratio or makeup gain change while we're running through
                // this calculation, we don't want them to take effect straight away
                lock (DataLock) {
                    // infinity:1 is a special case which actually has a ratio of 0 for our LiveDsp
                    var ratioCalc = double.IsInfinity(m_ratio) ? 0 : 1/m_ratio;
                    // For the quadratic calculation for the knee region - this is to solve the issue of the knee not going all the way to the threshold
                    // We have to stretch out the knee region along the curve so that plotting always starts at the threshold (for consistency) and ends at the end of the knee
                    var kneeCalc = Knee > 0 ? (ratioCalc - 1) / (2 * Knee) : 0;
                    // This offset shifts the input so the knee quadratic is zero at the knee start
                    // (Threshold - Knee/2).
                    var offsetCalc = (Knee / 2) - Threshold;
                    var vals = new double[NumPoints];
                    for (int i = 0; i < NumPoints; i++) {
                        vals[i] = CalculateOutputValueDb(PlotInputLevels[i], ratioCalc, kneeCalc, offsetCalc);
                    }
                    SetNewPlotValues(vals);
                }
            } else {
                // Without a recognised DSP, PlotValues keep their previous contents.
                PriroraAssert.Assert(false, "Unknown DSP");
            }
        }

        // Algorithm from papers about dynamics with calculating output level followed by calculating gain
        // http://www.uaudio.com/webzine/papers/Vol1/issue1_01.pdf
        private double CalculateOutputValueDb(double inputValueDb, double slope, double a, double b) {
            // Below the knee there is no gain change. Inside the knee a quadratic runs from 0 at
            // the knee start. Above the knee the slope is (ratio - 1) per dB over threshold. For
            // example, ratio 4, threshold -20 and input -10 give (0.25 - 1) * 10 = -7.5 dB.
            var calculatedValue =   inputValueDb <= Threshold - Knee/2 ? 0 :
                                    inputValueDb < Threshold + Knee/2 ? a*(inputValueDb+b)*(inputValueDb+b) :
                                    // Forget the standard, because the PRIRORA wants us to bring it nice and smoothly down to the threshold from the top, yo
                                    (slope - 1) * (inputValueDb - Threshold) ;
            return (inputValueDb + calculatedValue + m_makeupGain).RangeLimit(double.NegativeInfinity, double.PositiveInfinity);
        }

        /// <summary>
        /// Reads m_ratio without DataLock, so it may see values in the middle of an update from
        /// another thread.
        /// </summary>
        public override double CalculateOutputValueDb(double inputPosition) {
            // infinity:1 is a special case which actually has a ratio of 0 for our LiveDsp
            var ratioCalc = double.IsInfinity(m_ratio) ? 0 : 1/m_ratio;
            var kneeCalc = Knee > 0 ? (ratioCalc - 1) / (2 * Knee) : 0;
            var offsetCalc = (Knee / 2) - Threshold;
            return CalculateOutputValueDb(GetInputLevel(inputPosition), ratioCalc, kneeCalc, offsetCalc);
        }
    }
}
