using System;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils {
    /// <summary>
    /// Combined EQ response for several dynamic bands. Only the summed curve is available, and only
    /// as it was at the last UpdatePlotValues.
    /// </summary>
    public class DynamicEQGraphCalc : IMultiEQGraphCalc {
        private readonly object m_lock = new object();

        private readonly MultiEQGraphCalc m_graphCalc;
        private readonly EQGraphPlotType m_plotType;
        private readonly int m_numBands;

        private double[] m_plotValues;

        /// <summary>
        /// Interface property access - number of plot points
        /// </summary>
        public int NumPoints => m_graphCalc?.NumPoints ?? 0;
        /// <summary>
        /// Interface property access - number of EQ curves (bands) in graph
        /// </summary>
        public int NumFunctions => m_numBands;

        /// <summary>
        /// Fires when the graph data is updated
        /// </summary>
        public event EventHandler<GraphUpdateEventArgs> GraphChanged;

        public DynamicEQGraphCalc(double minFreq, double maxFreq, int numPoints, int numBands, EQGraphPlotType plotType) {
            m_numBands = numBands;
            m_plotType = plotType;
            // The plot type decides whether gain or phase is calculated. The other kind of value
            // is never computed, and phase wraps at ±180 degrees.
            m_graphCalc = new MultiEQGraphCalc(minFreq, maxFreq, numPoints, NumFunctions, m_plotType == EQGraphPlotType.db, m_plotType == EQGraphPlotType.phase, 180);
            m_plotValues = new double[numPoints];
        }

        /// <summary>
        /// Pass updatePlotValues false when updating several bands in a row, then call
        /// UpdatePlotValues once at the end so only one GraphChanged fires.
        /// </summary>
        public void Update(int band, EQGraphValueEventArgs args, bool updatePlotValues = true) {
            lock (m_lock) {
                // Out-of-range bands and null arguments are silently ignored. Negative band
                // numbers are not filtered here.
                if (band < m_numBands && args != null) {
                    m_graphCalc.Update(band, args);
                    if (updatePlotValues) {
                        UpdatePlotValues();
                    }
                }
            }
        }

        public void UpdatePlotValues() {
            lock (m_lock) {
                m_plotValues = m_graphCalc.GetPlotValueArray(true, m_plotType);
                // Raised while m_lock is held, so handlers that call back into this object on
                // another thread will block.
                GraphChanged?.Invoke(this, new GraphUpdateEventArgs());
            }
        }

        /// <summary>
        /// Both arguments are ignored. This returns a copy of the cached combined curve, so callers
        /// cannot modify the stored array.
        /// </summary>
        public double[] GetPlotValueArray(bool onlyInCircuit, EQGraphPlotType plotType) {
            lock (m_lock) {
                return (double[]) m_plotValues.Clone();
            }
        }

        /// <summary>
        /// Not supported due to being a dynamic "dynamic" control EQ graph
        /// </summary>
        public double[] GetSinglePlotValueArray(int functionNum, out bool inCircuit, EQGraphPlotType plotType) {
            throw new NotImplementedException("Per-band Dynamic EQ graphs are not supported");
        }

        /// <summary>
        /// Get display X position from frequency
        /// </summary>
        public double GetPoint(double frequency) {
            return m_graphCalc.GetPoint(frequency);
        }
    }
}
