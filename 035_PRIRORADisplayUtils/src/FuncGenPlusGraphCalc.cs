/*
 * Produces a normalised preview curve of a signal generator's output for a frequency-versus-level
 * display. The tone, white-noise and pink-noise functions each fill the same fixed-size array by
 * their own rule, and GetPlotValues returns a copy along with a flag saying whether the shape
 * should be filled. Property setters store a value and recalculate only when it changed and the
 * current function uses it; every recalculation fires GraphChanged. Gain is mapped onto 0..1
 * across the display gain range, and point indices map to frequencies on a logarithmic axis
 * running from the minimum to the maximum display frequency.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils {
    public class FuncGenPlusGraphCalc {
        public double GainDb {
            get => m_gainDb;
            set {
                // Equals is used rather than != so that assigning NaN over NaN counts as
                // unchanged.
                if (!m_gainDb.Equals(value)) {
                    m_gainDb = value;
                    CalculatePlotValues();
                }
            }
        }

        public GeneratorFunction FunctionType {
            get => m_functionType;
            set {
                if (m_functionType != value) {
                    m_functionType = value;
                    CalculatePlotValues();
                }
            }
        }

        /// <summary>
        /// This parameter will only take effect for the SINE and WOBBLE functions
        /// </summary>
        public double ToneFreqHz {
            get => m_toneFreqHz;
            set {
                if (!m_toneFreqHz.Equals(value)) {
                    m_toneFreqHz = value;
                    // Only the two tone functions recalculate here; under other functions the
                    // value is stored without a redraw.
                    if (m_functionType == GeneratorFunction.Generate1KTone || m_functionType == GeneratorFunction.GenerateVariableTone) {
                        CalculatePlotValues();
                    }
                }
            }
        }

        public bool BandPassInState {
            get => m_bandPassInState;
            set {
                if (m_bandPassInState != value) {
                    m_bandPassInState = value;
                    // This setting only has an effect on PINK_NOISE
                    if (m_functionType == GeneratorFunction.GeneratePinkNoise) {
                        CalculatePlotValues();
                    }
                }
            }
        }

        public double BandPassCentreFreqHz {
            get => m_bandPassCentreFreqHz;
            set {
                if (!m_bandPassCentreFreqHz.Equals(value)) {
                    m_bandPassCentreFreqHz = value;
                    // Both band-pass setters go through UpdateBandPassFreqRange, so the stored
                    // edge frequencies follow the latest centre and width.
                    UpdateBandPassFreqRange();
                }
            }
        }

        public double BandPassBandwidthOct {
            get => m_bandPassBandwidthOct;
            set {
                if (!m_bandPassBandwidthOct.Equals(value)) {
                    m_bandPassBandwidthOct = value;
                    UpdateBandPassFreqRange();
                }
            }
        }

        public event EventHandler GraphChanged;

        private readonly double[] m_plotValues;
        private readonly double m_minDisplayFreqHz;
        private readonly double m_maxDisplayFreqHz;
        private readonly double m_minDisplayGainDb;
        private readonly double m_maxDisplayGainDb;
        /// <summary>
        /// Decibels that white noise rises across the full display width relative to pink noise, at
        /// 3 dB per octave; set once from the frequency range.
        /// </summary>
        private readonly double m_whiteNoiseDbChange;

        private double m_gainDb;
        private GeneratorFunction m_functionType;
        private double m_toneFreqHz;
        private bool m_bandPassInState;
        private double m_bandPassCentreFreqHz;
        private double m_bandPassBandwidthOct;
        /// <summary>
        /// Band edges read by the pink-noise plot; they stay 0 until UpdateBandPassFreqRange first
        /// runs.
        /// </summary>
        private double m_bandPassLowerFreqHz;
        private double m_bandPassUpperFreqHz;

        /// <summary>
        /// The array length is fixed here for the object's lifetime, and the gain and frequency
        /// limits define the display's axes.
        /// </summary>
        public FuncGenPlusGraphCalc(int numPlotValues, double minDisplayFreqHz, double maxDisplayFreqHz, double minGraphGainDb, double maxGraphGainDb) {
            m_plotValues = new double[numPlotValues];

            m_minDisplayFreqHz = minDisplayFreqHz;
            m_maxDisplayFreqHz = maxDisplayFreqHz;
            m_minDisplayGainDb = minGraphGainDb;
            m_maxDisplayGainDb = maxGraphGainDb;

            // Calculate correction to pink noise to make it flat by subtracting 3d*log_2(max_f/min_f) from the noise signal at max_f
            // Derived from assumption that pink noise has dB relationship dB(f) = Amp_dBu - 3 * log_2(f)
            m_whiteNoiseDbChange = 3 * Math.Log(m_maxDisplayFreqHz / m_minDisplayFreqHz) / Math.Log(2);

            // Runs once with the default function type and zero settings, so GetPlotValues
            // reflects those settings before any property changes.
            CalculatePlotValues();
        }

        // To be called whenever a change to BP parameters (centre freq or bandwidth) is made
        public void UpdateBandPassFreqRange() {
            // The edges sit half the bandwidth below and above the centre on an octave scale, e.g.
            // 1000 Hz with 2 octaves gives 500 Hz to 2000 Hz.
            m_bandPassLowerFreqHz = m_bandPassCentreFreqHz * Math.Pow(2, -0.5 * m_bandPassBandwidthOct);
            m_bandPassUpperFreqHz = m_bandPassCentreFreqHz * Math.Pow(2, +0.5 * m_bandPassBandwidthOct);
            if (m_functionType == GeneratorFunction.GeneratePinkNoise) {
                CalculatePlotValues();
            }
        }

        private void CalculatePlotValues() {
            // A function type outside these cases leaves the previous values in the array, but
            // GraphChanged still fires.
            switch (m_functionType) {
                case GeneratorFunction.Generate1KTone:
                case GeneratorFunction.GenerateVariableTone:
                    CalculateTonePlotValues();
                    break;
                case GeneratorFunction.GenerateWhiteNoise:
                    CalculateWhiteNoisePlotValues();
                    break;
                case GeneratorFunction.GeneratePinkNoise:
                    CalculatePinkNoisePlotValues();
                    break;
            }
            FireGraphChanged();
        }

        private void FireGraphChanged() {
            GraphChanged?.Invoke(this, EventArgs.Empty);
        }

        private void CalculateTonePlotValues() {
            // Gain maps linearly onto the display range, e.g. -10 dB on a -40..0 dB range gives
            // 0.75; an empty range gives 0, and values below the range clamp to 0 while values
            // above it are not limited.
            var normalisedGain = m_maxDisplayGainDb.Equals(m_minDisplayGainDb) ? 0 : (m_gainDb - m_minDisplayGainDb) / (m_maxDisplayGainDb - m_minDisplayGainDb);
            if (normalisedGain < 0) {
                normalisedGain = 0;
            }

            for (int i = 0; i < m_plotValues.Length; i++) {
                // Draws two full sine cycles across the width, centred on 0.5 with a half-height
                // of 0.5 * normalisedGain, so a gain of 0.75 swings between 0.125 and 0.875.
                m_plotValues[i] = 0.5 + 0.5 * normalisedGain * Math.Sin(4 * Math.PI * i / (m_plotValues.Length - 1));
            }
        }

        /// <summary>
        /// Frequency plotted at the given point index
        /// </summary>
        private double CalculateFreqHzAtPointIndex(int index) {
            // Index 0 maps to the minimum frequency and the last index to the maximum, spaced
            // evenly in log frequency: for 20..20480 Hz the middle index is 640 Hz.
            var frac = (double) index / (m_plotValues.Length - 1);
            return m_minDisplayFreqHz * Math.Pow((m_maxDisplayFreqHz / m_minDisplayFreqHz), frac);
        }

        private void CalculateWhiteNoisePlotValues() {
            double start;
            double stepDownToEnd;
            if (m_maxDisplayGainDb.Equals(m_minDisplayGainDb)) {
                // avoid dividing by an empty gain range
                start = 0;
                stepDownToEnd = 0;
            } else {
                start = (m_gainDb - m_minDisplayGainDb) / (m_maxDisplayGainDb - m_minDisplayGainDb);
                // The right end sits at the gain level and the left end is m_whiteNoiseDbChange
                // lower, in display units: with 20..20480 Hz (30 dB) on a 40 dB range and -10 dB
                // gain, the line rises from 0 to 0.75.
                stepDownToEnd = start - m_whiteNoiseDbChange / (m_maxDisplayGainDb - m_minDisplayGainDb);
            }
            for (int i = 0; i < m_plotValues.Length; i++) {
                // A straight line in index, which on the log-frequency axis is a constant
                // dB-per-octave slope.
                m_plotValues[i] = stepDownToEnd + (start-stepDownToEnd) * i/(m_plotValues.Length-1);
            }
        }

        private void CalculatePinkNoisePlotValues() {
            var normalisedGain = m_maxDisplayGainDb.Equals(m_minDisplayGainDb) ? 0 : (m_gainDb - m_minDisplayGainDb) / (m_maxDisplayGainDb - m_minDisplayGainDb);

            for (int i = 0; i < m_plotValues.Length; i++) {
                // Pink noise is flat at the gain level; with the band-pass in, points whose
                // frequency falls outside the edges get -1 instead, e.g. a 500..2000 Hz band keeps
                // only the points inside that span.
                var freqHz = CalculateFreqHzAtPointIndex(i);
                // With the bandpass in, only draw where the frequency at the point is inside the bandpass region
                m_plotValues[i] = !m_bandPassInState || (freqHz >= m_bandPassLowerFreqHz && freqHz <= m_bandPassUpperFreqHz) ? normalisedGain : -1;
            }
        }

        /// <summary>
        /// Tone curves and pink noise with the band-pass in are reported as fillable shapes; white
        /// noise, pink noise without the band-pass and unknown functions are not.
        /// </summary>
        public double[] GetPlotValues(out bool plotShapeIsFillable) {
            switch (m_functionType) {
                case GeneratorFunction.Generate1KTone:
                case GeneratorFunction.GenerateVariableTone:
                    plotShapeIsFillable = true;
                    break;
                case GeneratorFunction.GenerateWhiteNoise:
                    plotShapeIsFillable = false;
                    break;
                case GeneratorFunction.GeneratePinkNoise:
                    plotShapeIsFillable = m_bandPassInState;
                    break;
                default:
                    plotShapeIsFillable = false;
                    break;
            }
            // Returns a copy, so later recalculations don't change the array the caller holds.
            return m_plotValues.Clone() as double[];
        }
    }
}
