using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.DisplayUtils {
    /// <summary>
    /// Summed EQ response of a set of biquads at log-spaced frequencies. Each biquad's curve is
    /// cached so that only changed biquads are recalculated.
    /// </summary>
    public class EQGraphCalc {
        internal static readonly SeverityTraceSource s_trace = new SeverityTraceSource("EQGraphCalc");

        /// <summary>
        /// Log-scale x position. For example, 20 Hz–20 kHz over 101 points places 632 Hz at
        /// log1000(31.6) * 100 = 50.
        /// </summary>
        public static double GetFrequencyPoint(double freq, double minFreq, double maxFreq, int numPoints) {
            // maxPoints-1 is the number of points along the graph
            return Math.Log(freq / minFreq, maxFreq / minFreq) * (numPoints-1);
        }

        public double MinFreq => m_minFreq;
        public double MaxFreq => m_maxFreq;
        public int NumPoints => m_numPoints;
        public double MaxPlottedPhaseDegrees => m_maxPlottedPhaseDegrees;

        private double m_minFreq;
        private double m_maxFreq;
        private int m_numPoints;
        private double m_maxPlottedPhaseDegrees;

        // Lock for changing state
        private object m_calcLock = new object();

        private int m_numBiquads;

        private EQGraphValueEventArgs m_graphValueEventArgs;
        private bool m_pointsChanged;
        private bool m_plotGain;
        private bool m_plotPhase;
        private bool m_wrapPhase;

        // Combined from...
        double[] m_dBValues;
        double[] m_degreeValues;

        // Calculated from the frequency range
        double[] m_freqValues;
        // From devices
        double[,] m_biquadGains;
        double[,] m_biquadPhases;

        /// <summary>
        /// Unrequested plot kinds leave their per-biquad arrays null, and that is what skips their
        /// calculation.
        /// </summary>
        public EQGraphCalc(double minFreq, double maxFreq, int numPoints, bool plotGain = true, bool plotPhase = false, double maxPlottedPhaseDegrees = 180, bool wrapPhase = true) {
            m_plotGain = plotGain;
            m_plotPhase = plotPhase;
            m_maxPlottedPhaseDegrees = maxPlottedPhaseDegrees;
            m_wrapPhase = wrapPhase;
            SetFreqRange(minFreq, maxFreq, numPoints);
        }

        /// <summary>
        /// Set the frequency to plot for - causes everything to be recalculated - threadsafe
        /// </summary>
        private void SetFreqRange(double minFreq, double maxFreq, int numPoints) {
            lock (m_calcLock) {
                m_minFreq = minFreq;
                m_maxFreq = maxFreq;
                m_numPoints = numPoints;

                // Local values
                m_freqValues = new double[m_numPoints];

                // Calculate the X values
                SetFreqValues();

                // Forces Update to reallocate the per-biquad arrays at the new point count.
                m_pointsChanged = true;

                m_dBValues = new double[m_numPoints];
                m_degreeValues = new double[m_numPoints];

                // New calculations
                if (m_graphValueEventArgs != null) {
                    this.Update(m_graphValueEventArgs);
                }
            }
        }

        // Public interface
        public void Update(EQGraphValueEventArgs graphValueEventArgs) {
            lock (m_calcLock) {
                var oldEventArgs = m_graphValueEventArgs;
                m_graphValueEventArgs = graphValueEventArgs;

                // Recalculate everything if the number of biquads has changed
                // or if the point positions have changed...
                // or if the graph has just initialised
                if (oldEventArgs == null || 
                    ((m_numBiquads != m_graphValueEventArgs.Biquads.Count) || m_pointsChanged)) {
                    // Set number of biquads from response
                    m_numBiquads = m_graphValueEventArgs.Biquads.Count;

                    // Results from devices
                    if (m_plotGain) {
                        m_biquadGains = new double[m_numBiquads, m_numPoints];
                    }

                    if (m_plotPhase) {
                        m_biquadPhases = new double[m_numBiquads, m_numPoints];
                    }

                    // Update has happened, we can clear this flag
                    m_pointsChanged = false;

                    // Recalculate all biquads
                    RecalculateAllBiquads();
                } else if (oldEventArgs.SampleRate != m_graphValueEventArgs.SampleRate) {
                    RecalculateAllBiquads();
                } else {
                    // Let's see if it's just different parameters that have changed, if yes we just recalculate that biquad
                    for (int i = 0; i < m_graphValueEventArgs.Biquads.Count; i++) {
                        // Equals relies on EQBiquadParams value equality. With reference equality,
                        // every biquad would be recalculated here.
                        if (!Equals(oldEventArgs.Biquads[i], m_graphValueEventArgs.Biquads[i])) {
                            RecalculateBiquad(i);
                        }
                    }
                }
                // Recalculate the final output
                CalculateGraphValues();
            }
        }

        /// <summary>
        /// Return whether the graph is in circuit or not
        /// </summary>
        public bool GraphInCircuit() {
            // Reads without the lock. Returns false before the first Update.
            var inCircuit = false;
            if (m_graphValueEventArgs != null) {
                inCircuit = m_graphValueEventArgs.InCircuit;
            }
            return inCircuit;
        }


        /// <summary>
        /// Gets a deep copy of plot values from the current calculation.
        /// </summary>
        /// <param name="plotType">Which plot values to get (gain or phase)</param>
        /// <returns>Array of plot values</returns>
        public double[] GetPlotValueArray(EQGraphPlotType plotType = EQGraphPlotType.db) {
            double[] arr;
            lock (m_calcLock) {
                switch (plotType) {
                    case EQGraphPlotType.db:
                        arr = (double[])m_dBValues.Clone();
                        if (!m_plotGain) {
                            s_trace.TraceEvent(TraceEventType.Error, 0, "Request to plot EQ gain, but gains not being calculated");
                        }
                        break;

                    case EQGraphPlotType.phase:
                        arr = (double[])m_degreeValues.Clone();
                        if (!m_plotPhase) {
                            s_trace.TraceEvent(TraceEventType.Error, 0, "Request to plot EQ phase, but phases not being calculated");
                        }
                        break;

                    default:
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Don't know how to plot EQ graph as {0}", plotType);
                        arr = new double[NumPoints];
                        break;
                }
            }

            return arr;
        }

        /// <summary>
        /// Calculate the point on the graph for the given frequency
        /// </summary>
        public double GetPoint(double frequency) {
            return GetFrequencyPoint(frequency, m_minFreq, m_maxFreq, m_numPoints);
        }

        /// <summary>
        /// Gets the width of one octave in points on the graph's x-axis
        /// </summary>
        public double GetOctaveWidth() {
            // The log is base 2, so this is the number of octaves. For example, 20–20480 Hz is
            // 10 octaves.
            var octaves = Math.Log(m_maxFreq / m_minFreq, 2);
            return (m_numPoints -1)/octaves;
        }

        private void SetFreqValues() {
            lock (m_calcLock) {
                var log = m_maxFreq / m_minFreq;
                var padding = m_numPoints - 1;
                for (int i = 0; i < m_numPoints; i++) {
                    // Geometric spacing from minFreq up to exactly maxFreq at the last index.
                    m_freqValues[i] = m_minFreq * Math.Pow(log, (double) i / padding);
                }
            }
        }

        /// <summary>
        /// Recalculate points of all biquads (e.g. EQ bands)
        /// </summary>
        private void RecalculateAllBiquads() {
            lock (m_calcLock) {
                for (int i = 0; i < m_graphValueEventArgs.Biquads.Count; i++) {
                    RecalculateBiquad(i);
                }
            }
        }
        
        private void CalculatePlotPoint(double normalisedAngularFrequency, EQGraphValueEventArgs.EQBiquadParams biquadParams, out double gain, out double phase) {
            gain = 0;
            phase = 0;

            double cos1 = Math.Cos(normalisedAngularFrequency);
            double sin1 = Math.Sin(normalisedAngularFrequency);
            double cos2 = Math.Cos(2 * normalisedAngularFrequency);
            double sin2 = Math.Sin(2 * normalisedAngularFrequency);
            // Numerator and denominator of H(e^-jw) as real and imaginary parts. The denominator
            // terms use the negated C and D coefficients.
            var xx1 = 1 + biquadParams.CoeffA * cos1 + biquadParams.CoeffB * cos2;
            var yy1 = biquadParams.CoeffA * sin1 + biquadParams.CoeffB * sin2;
            var xx2 = 1 - biquadParams.CoeffC * cos1 - biquadParams.CoeffD * cos2;
            var yy2 = -biquadParams.CoeffC * sin1 - biquadParams.CoeffD * sin2;

            if (m_plotGain) {
                // CoeffE is the overall gain. Its magnitude scales the ratio of the numerator and
                // denominator magnitudes.
                gain = Math.Abs(biquadParams.CoeffE) * Math.Sqrt((Math.Pow(xx1, 2) + Math.Pow(yy1, 2)) / (Math.Pow(xx2, 2) + Math.Pow(yy2, 2)));
            }

                if (m_plotPhase) {
                    var phase1 = Math.Atan2(-yy1, xx1);
                    var phase2 = Math.Atan2(-yy2, xx2);

                    phase = phase1 - phase2;
                    // A negative overall gain flips polarity, which adds 180 degrees of phase.
                    if (biquadParams.CoeffE < 0) {
                        phase = phase + Math.PI;
                    }
                }

        }

        /// <summary>
        /// Recalculate result of a biquad (e.g. EQ band)
        /// </summary>
        private void RecalculateBiquad(int biquad) {
            lock (m_calcLock) {
                var biquadParams = m_graphValueEventArgs.Biquads[biquad];
                // Converts Hz to radians per sample. At 48 kHz, 12 kHz becomes π/2.
                var a = 2 * Math.PI / m_graphValueEventArgs.SampleRate;
                {
                    for (int x = 0; x < m_numPoints; x++) {
                        var normalisedAngularFrequency = a * m_freqValues[x];
                        
                        CalculatePlotPoint(normalisedAngularFrequency, biquadParams, out var gain, out var phase);

                        if (m_biquadGains != null) {
                            m_biquadGains[biquad, x] = gain;
                        }

                        if (m_biquadPhases != null) {
                            m_biquadPhases[biquad, x] = phase;
                        }
                    }
                }

                // Only fix central point gains for bands with it and/or in sensible positions
                if (biquadParams.Frequency >= 0 &&
                    biquadParams.Frequency >= m_freqValues[0] &&
                    biquadParams.Frequency <= m_freqValues[m_numPoints - 1]) {
                    // BinarySearch needs m_freqValues in ascending order, which SetFreqValues
                    // guarantees. A negative result is the bitwise complement of the index of the
                    // next larger frequency.
                    var positionOfCentralFrequency = Array.BinarySearch(m_freqValues, biquadParams.Frequency);
                    var iFreqBelowCentralFreq = positionOfCentralFrequency >= 0 ? positionOfCentralFrequency : ~positionOfCentralFrequency;
                    // Despite the names, this index is the grid point just below the centre
                    // frequency. It is -1 when the centre is at or below the first point.
                    var iFreqAboveCentralFreq = iFreqBelowCentralFreq - 1;
                    
                    // Sampling just either side of the centre captures the peak or notch that the
                    // coarse grid would miss.
                    var centralFreqBelowNormalised = a * biquadParams.Frequency * 0.99999;
                    var centralFreqAboveNormalised = a * biquadParams.Frequency * 1.00001;
                    double gainAbove, gainBelow, phaseAbove, phaseBelow;
                    
                    CalculatePlotPoint(centralFreqBelowNormalised, biquadParams, out gainAbove, out phaseAbove);
                    CalculatePlotPoint(centralFreqAboveNormalised, biquadParams, out gainBelow, out phaseBelow);
                    
                    if (m_biquadGains != null) {
                        // Only grid points that already look like a local extremum or an end point
                        // are overwritten. Sloped points keep their exact values.
                        if (CheckForExtrema(m_biquadGains, biquad, iFreqAboveCentralFreq)) {
                            m_biquadGains[biquad, iFreqAboveCentralFreq] = gainAbove;
                        }

                        if (CheckForExtrema(m_biquadGains, biquad, iFreqBelowCentralFreq)) {
                            m_biquadGains[biquad, iFreqBelowCentralFreq] = gainBelow;
                        }
                    }

                    if (m_biquadPhases != null) {
                        if (CheckForExtrema(m_biquadPhases, biquad, iFreqAboveCentralFreq)) {
                            m_biquadPhases[biquad, iFreqAboveCentralFreq] = phaseAbove;
                        }

                        if (CheckForExtrema(m_biquadPhases, biquad, iFreqBelowCentralFreq)) {
                            m_biquadPhases[biquad, iFreqBelowCentralFreq] = phaseBelow;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Check to see if a plot point could be affected by the extremum of a bell-curve, and hence would need correcting
        /// </summary>
        private bool CheckForExtrema(double[,] plotPoints, int firstDimIndex, int testIndex) {
            var isExtremum = false;
            // The end points count as extrema because they have only one neighbour.
            if (testIndex == 0 || testIndex == plotPoints.GetLength(1) - 1) {
                // the first and last points on the plot axis are
                // always treated as "extrema"/"end points"
                isExtremum = true;
            } else if (testIndex >= 1 &&
                       testIndex <= plotPoints.GetLength(1) - 2) {
                // Values at end points cannot be checked for extrema due to lack of neighbouring values
                isExtremum = !(
                             ( // point to check is lower than its neighbour points
                           (plotPoints[firstDimIndex, testIndex - 1] <
                             plotPoints[firstDimIndex, testIndex])
                           ==
                           (plotPoints[firstDimIndex, testIndex] <
                             plotPoints[firstDimIndex, testIndex + 1])));
            }

            return isExtremum;
        }

        /// <summary>
        /// Calculate the final graph values from the values of the filters producing them.
        /// </summary>
        private void CalculateGraphValues() {
            lock (m_calcLock) {
                // Recalculate the final output graph
                for (int j = 0; j < m_numPoints; j++) {
                    if (m_biquadGains != null) {
                        double a = 1;
                        for (int i = 0; i < m_numBiquads; i++) {
                            a *= m_biquadGains[i, j];
                        }
                        // Gains are multiplied as linear values, then converted to dB. A zero gain
                        // gives negative infinity.
                        m_dBValues[j] = 20*Math.Log10(a);
                    }
                    if (m_biquadPhases != null) {
                        double b = 0;
                        for (int i = 0; i < m_numBiquads; i++) {
                            b += m_biquadPhases[i, j];
                        }
                        // Phases add across cascaded biquads, then are converted to degrees.
                        m_degreeValues[j] = ((180 / Math.PI) * b);
                    }
                }
                if (m_plotPhase && m_wrapPhase) {
                    WrapPhase(m_degreeValues, m_maxPlottedPhaseDegrees);
                }
            }
        }

        /// <summary>
        /// Split up an array of phase values so that they wrap at maxPhase
        /// </summary>
        internal static void WrapPhase(double[] phasePoints, double maxPhase) {
            double lastPhase = 0;
            for (int i = 0; i < phasePoints.Length; i++) {
                // Round phases so they are between +/- phaseTopAndBottom
                // Puts the phase in the range [-maxPhase, maxPhase]
                var nextPhase = phasePoints[i] % (2 * maxPhase);
                if (nextPhase > maxPhase) {
                    nextPhase -= 2 * maxPhase;
                } else if (nextPhase < -maxPhase) {
                    nextPhase += 2 * maxPhase;
                }
                // A jump of more than 1.1 × maxPhase is a wrap. Both points are pinned to opposite
                // edges so the line does not cross the plot. At i = 0 lastPhase is 0, so the jump
                // cannot exceed the limit and i - 1 is never -1.
                if (Math.Abs(nextPhase - lastPhase) > (maxPhase * 1.1)) {
                    // Seperate lines for end point wrapping
                    if (lastPhase < 0) {
                        phasePoints[i - 1] = -maxPhase;
                        phasePoints[i] = maxPhase;
                    } else {
                        phasePoints[i - 1] = maxPhase;
                        phasePoints[i] = -maxPhase;
                    }
                } else {
                    phasePoints[i] = nextPhase;
                }
                lastPhase = nextPhase;
            }
        }
    }
}
