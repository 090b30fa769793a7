using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.DisplayUtils {
    /// <summary>
    /// Base class for dynamics transfer curves. Point i plots the input level -PlotInputRange + i *
    /// DbPerPoint.
    /// </summary>
    public abstract class DynGraphCalc {
        /// <summary>
        /// Calculate plot values for new parameters. SetNewPlotValues should be called!
        /// </summary>
        protected abstract void CalculatePlotData();

        public event EventHandler GraphChanged;

        /// <summary>
        /// Calculate output level from input postion on graph using current dynamics parameters
        /// </summary>
        public abstract double CalculateOutputValueDb(double inputPosition);

        /// <summary>
        /// Number of points in the graph
        /// </summary>
        public int NumPoints { get; protected set; }

        /// <summary>
        /// Threshold and knee are in dB. The knee spans Threshold ± Knee/2.
        /// </summary>
        protected double Threshold { get; set; }
        protected double Knee { get; set; }
        /// <summary>
        /// Position of Threshold on graph
        /// </summary>
        public double ThresholdPosition { get; protected set; }
        protected double ThresholdKneeStartPos { get; set; }
        protected double ThresholdKneeEndPos { get; set; }

        /// <summary>
        /// Number of dB plotted at top-left of graph
        /// </summary>
        public double PlotInputRange { get; protected set; }
        /// <summary>
        /// Minimum level (dB) plotted on graph
        /// </summary>
        public double MinLevelPlotted => -PlotInputRange;

        /// <summary>
        /// dB level plotted at each point on the graph
        /// </summary>
        protected double DbPerPoint { get; private set; }
        /// <summary>
        /// Calculated output gain values
        /// </summary>
        protected IReadOnlyList<double> PlotValues { get; private set; }
        /// <summary>
        /// Calculated input levels
        /// </summary>
        protected IReadOnlyList<double> PlotInputLevels { get; private set; }

        /// <summary>
        /// Lock to prevent modification of shared data while it's being used
        /// </summary>
        protected object DataLock { get; } = new object();

        /// <summary>
        /// Nearest point to display threshold
        /// </summary>
        public int ThresholdPoint => RoundAndLimit(ThresholdPosition);
        /// <summary>
        /// Nearest point to display start of threshold knee
        /// </summary>
        public int ThresholdKneeStartPoint => RoundAndLimit(ThresholdKneeStartPos);
        /// <summary>
        /// Nearest point to display end of threshold knee
        /// </summary>
        public int ThresholdKneeEndPoint => RoundAndLimit(ThresholdKneeEndPos);

        /// <summary>
        /// Constructor
        /// </summary>
        protected DynGraphCalc(double plotInputRange) {
            // Must be set before SetNumPoints, because DbPerPoint and the input levels are derived
            // from it.
            PlotInputRange = plotInputRange;

            // Threshold and Knee
            Threshold = 0;
            Knee = 0;
            ThresholdPosition = 0;
            ThresholdKneeStartPos = 0;
            ThresholdKneeEndPos = 0;
        }

        protected int RoundAndLimit(double xPos) {
            // Floors rather than rounds, then clamps to [0, NumPoints-1]. For example, 3.9 maps to
            // 3.
            return Convert.ToInt32(Math.Floor(xPos)).RangeLimit(0, NumPoints-1);
        }

        /// <summary>
        /// Set the number of points on the graph - threadsafe
        /// </summary>
        public void SetNumPoints(int numPoints) {
            lock (DataLock) {
                // -1 because we have a point for 0 as well, obviously
                NumPoints = numPoints;
                // With numPoints 1 this divides by zero. For example, range 60 with 61 points
                // gives 1 dB per point.
                DbPerPoint = PlotInputRange / (numPoints-1);
                // Reset the plot values locally - not whole graph
                PlotValues = Array.AsReadOnly(new double[NumPoints]);
                PlotInputLevels = CalculatePlotInputLevels();

            }
            // Called outside the lock so that CalculatePlotData can take DataLock itself.
            PlotParametersChanged();
        }

        /// <summary>
        /// Take responsibility for new array - don't modify it after!
        /// </summary>
        protected void SetNewPlotValues(double[] newValues) {
            // The array is wrapped without copying, so the caller must not modify it afterwards.
            lock (DataLock) {
                PlotValues = Array.AsReadOnly(newValues);
            }
        }

        /// <summary>
        /// Gets a duplicate array of plot values
        /// </summary>
        public double[] GetPlotValueArray() {
            double[] arr;
            lock (DataLock) {
                arr = new double[PlotValues.Count];
                PlotValues.ToArray().CopyTo(arr, 0);
            }
            return arr;
        }

        /// <summary>
        /// Gives specified value to update for dynamics parameters - threadsafe
        /// </summary>
        protected void SetValues(bool forceReplot, double? threshold = null, double? knee = null) {
            // forceReplot lets a derived class request a replot for its own changed parameters.
            var forcePlotUpdate = forceReplot;

            lock (DataLock) {
                // Most of these parameters have immediate side-effects (causing graph repaints) - because we assume something has been clicked
                // which means the mouse has been moved at least a bit, resulting in the paint computation and GUI repaint will be super quick
                if (threshold != null) {
                    forcePlotUpdate |= (threshold.Value != Threshold);
                    Threshold = threshold.Value;
                }
                if (knee != null) {
                    forcePlotUpdate |= (knee.Value != Knee);
                    Knee = knee.Value;
                }
            }

            // Don't update graph if values haven't changed
            if (forcePlotUpdate) {
                // The replot runs outside DataLock, so listeners are notified without the lock
                // held.
                PlotParametersChanged();
            }
        }

        /// <summary>
        /// Called when parameters like threshold have changed, but not the graph layout
        /// </summary>
        private void PlotParametersChanged() {
            // Calculate positions relative to graph by subtracting minmum level from actual level
            ThresholdPosition = (Threshold - MinLevelPlotted) / DbPerPoint;
            // Knee width is converted from dB to points. For example, Knee 6 at 1 dB per point
            // puts the knee start 3 points before the threshold.
            ThresholdKneeStartPos = ThresholdPosition - Knee / (2*DbPerPoint);
            ThresholdKneeEndPos = ThresholdPosition + Knee / (2*DbPerPoint);

            // Calculation of gain points
            CalculatePlotData();

            GraphChanged?.Invoke(this, EventArgs.Empty);
        }

        protected double GetInputLevel(double inputPosition) {
            // Works for fractional positions as well, which lets callers convert a mouse position
            // to a dB level.
            return MinLevelPlotted + inputPosition * DbPerPoint;
        }

        private IReadOnlyList<double> CalculatePlotInputLevels() {
            var ips = new double[NumPoints];
            for (int i = 0; i < NumPoints; i++) {
                ips[i] = GetInputLevel(i);
            }
            return Array.AsReadOnly(ips);
        }
    }
}
