/*
 * Lets individual entries of a gain matrix be pinned to a fixed gain, while every entry left
 * unpinned passes through the gain reported by the previous layer in the chain. SetGain stores or
 * clears a pinned value and tells the next layer that the entry changed. GetGain returns the
 * pinned value when there is one and otherwise asks the previous layer. Change notices arriving
 * from the previous layer are passed on only for unpinned entries, because a pinned entry's output
 * does not depend on its input. Input and output ranges are the same here, so one array is indexed
 * for both directions.
 */
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.TalbeVik.GainMatrix
{
    public class MaskingGainLayer : GainMatrixLayer
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MaskingGainLayer", SourceLevels.Information);
        private readonly double?[,] m_gainMask;

        /// <summary>
        /// Constructor
        /// </summary>
        public MaskingGainLayer(string layerName, int minX, int maxX, int minY, int maxY) : base(layerName, minX, maxX, minY, maxY)
        {
            // Both ends of each range are inclusive, so minX 1 and maxX 8 give 8 columns, and x is
            // stored at index x - MinOutputX. A null cell means the entry is not pinned.
            m_gainMask = new double?[1 + maxX - minX, 1 + maxY - minY];
        }

        public void SetGain(int x, int y, double? gain)
        {
            if (OutputCoordinateRange.CoordinateValid(x, y))
            {
                // Passing null unpins the entry, so it goes back to the previous layer's gain. The
                // next layer is notified for both a pin and an unpin.
                m_gainMask[x - MinOutputX, y - MinOutputY] = gain;
                NotifyNextLayerThatGainChanged(x, y);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error,
                                   string.Format("SetGain for layer {0} given invalid coordinates {1}, {2}.", LayerName, x, y));
            }
        }

        protected override double GetGain(int outputX, int outputY)
        {
            double actualGain;

            if (OutputCoordinateRange.CoordinateValid(outputX, outputY))
            {
                var maskGain = m_gainMask[outputX - MinOutputX, outputY - MinOutputY];
                // When the entry is not pinned and no previous layer is connected,
                // GetPreviousLayerGain returns 0.0.
                actualGain = maskGain != null ? (double) maskGain : GetPreviousLayerGain(outputX, outputY);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error,
                                   string.Format("PreviousLayerGainChanged for layer {0} got invalid coordinates {1}, {2}.",
                                                 LayerName, outputX, outputY));

                actualGain = 0.0;
            }

            s_trace.TraceEvent(TraceEventType.Verbose, "GetGain for layer {0} entry {1}, {2} returning {3:F4}", LayerName, outputX, outputY, actualGain);
            return actualGain;
        }

        protected override void PreviousLayerGainChanged(int inputX, int inputY)
        {
            if (InputCoordinateRange.CoordinateValid(inputX, inputY))
            {
                // A pinned entry hides upstream changes, so the notice stops at this layer instead
                // of reaching the next one.
                if(m_gainMask[inputX - MinInputX, inputY - MinInputY] == null)
                {
                    NotifyNextLayerThatGainChanged(inputX, inputY);
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error,
                                   string.Format("PreviousLayerGainChanged for layer {0} got invalid coordinates {1}, {2}.",
                                                 LayerName, inputX, inputY));
            }
        }
    }
}
