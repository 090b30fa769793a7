using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik.GainMatrix
{
    /// <summary>
    /// This layer will convert a two dimension mapping to a one dimension mapping by concatenating the rows or columns of the two
    /// dimension map.
    /// </summary>
    /// <remarks>Currently this layer is only concerned with one direction: starting with a two dimension matrix (the previous layer) generate
    /// a one dimension map for the next layer.</remarks>
    public class MatrixFlatteningLayer
        : GainMatrixLayer
    {
        /// <summary>
        /// The output is one row holding width times height entries. Example: X 0..3 and Y 0..1
        /// give 8 entries at output X minOutputX..minOutputX+7 with Y 0..0.
        /// </summary>
        public MatrixFlatteningLayer(string layerName, FlatteningOrientation flatteningOrientation, int minInputX, int maxInputX, int minInputY, int maxInputY, int minOutputX = 0)
            : base(layerName, minInputX, maxInputX, minInputY, maxInputY, minOutputX, minOutputX + ((1 + maxInputX - minInputX) * (1 + maxInputY - minInputY)) - 1, 0, 0)
        {
            m_flatteningOrientation = flatteningOrientation;
        }

        protected override double GetGain(int outputX, int outputY)
        {
            double returnValue;
            // Invalid coordinates are logged as an error and give a gain of 0 instead of throwing.
            if (!OutputCoordinateRange.CoordinateValid(outputX, outputY))
            {
                // There is a bug that can cause a dial on the surface to generate an invalid event. It's not clear what is causing this, but by
                // giving us an error we can scan the log files to see if they exist and if they are a common occurrence.
                s_trace.TraceEvent(TraceEventType.Error, $"GetGain for layer {{0}} given invalid coordinates {outputX}, {outputY}");
                returnValue = 0;
            }
            else
            {
                // The output range is a single row, so Y is always 0 here.
                PriroraAssert.Assert(outputY == 0);
                // This is a zero-based position in the flattened row; the Min values are added
                // back when reading the previous layer.
                var layerScrollingOffset = outputX - MinOutputX;

                int? outputPreviousLayerX;
                int? outputPreviousLayerY;
                switch (m_flatteningOrientation)
                {
                    case FlatteningOrientation.LeftRightThenTopDown:
                    {
                        var divisor = 1 + MaxInputX - MinInputX;
                        // Rows are laid out one after another. With a width of 4, offset 5 is row
                        // 1, column 1.
                        outputPreviousLayerY = layerScrollingOffset / divisor;
                        outputPreviousLayerX = layerScrollingOffset % divisor;
                        break;
                    }
                    case FlatteningOrientation.TopDownThenLeftRight:
                    {
                        var divisor = 1 + MaxInputY - MinInputY;
                        // Columns are laid out one after another. With a height of 2, offset 5 is
                        // column 2, row 1.
                        outputPreviousLayerX = layerScrollingOffset / divisor;
                        outputPreviousLayerY = layerScrollingOffset % divisor;
                        break;
                    }
                    default:
                    {
                        PriroraAssert.Fail($"GetGain: unsupported m_flatteningOrientation {m_flatteningOrientation}");
                        outputPreviousLayerY = null;
                        outputPreviousLayerX = null;
                        break;
                    }
                }

                // An unknown orientation gives a gain of 0 after the assert.
                returnValue = outputPreviousLayerX == null || outputPreviousLayerY == null ?
                    0 :
                    GetPreviousLayerGain(outputPreviousLayerX.Value + MinInputX, outputPreviousLayerY.Value + MinInputY);
            }

            s_trace.TraceEvent(TraceEventType.Verbose, "GetGain for layer {0} entry {1}, {2} returning {3:F4}", LayerName, outputX, outputY, returnValue);
            return returnValue;
        }

        protected override void PreviousLayerGainChanged(int inputX, int inputY)
        {
            if (!InputCoordinateRange.CoordinateValid(inputX, inputY))
            {
                // There is a bug that can cause a dial in the surface GUI to generate an invalid event. It's not clear what is causing this, but by
                // giving us an error we can scan the log files to see if they exist and if they are a common occurrence.
                s_trace.TraceEvent(TraceEventType.Error, $"PreviousLayerGainChanged for layer {{0}} given invalid coordinates {inputX}, {inputY}");
            }
            else
            {
                int? scrollingOffset;
                switch (m_flatteningOrientation)
                {
                    case FlatteningOrientation.LeftRightThenTopDown:
                    {
                        var divisor = 1 + MaxInputX - MinInputX;
                        // This is the inverse of the mapping in GetGain and must stay in step with
                        // it. With a width of 4, input (1,1) relative to Min gives offset 5.
                        scrollingOffset = (((inputY - MinInputY) * divisor) + inputX - MinInputX);
                        break;
                    }
                    case FlatteningOrientation.TopDownThenLeftRight:
                    {
                        var divisor = 1 + MaxInputY - MinInputY;
                        scrollingOffset = (((inputX - MinInputX) * divisor) + inputY - MinInputY);
                        break;
                    }
                    default:
                    {
                        PriroraAssert.Fail($"PreviousLayerGainChanged: unsupported m_flatteningOrientation {m_flatteningOrientation}");
                        scrollingOffset = null;
                        break;
                    }
                }

                // An unknown orientation notifies nothing.
                if (scrollingOffset != null)
                {
                    NotifyNextLayerThatGainChanged(scrollingOffset.Value + MinOutputX, 0);
                }
            }
        }

        private readonly FlatteningOrientation m_flatteningOrientation;

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(MatrixFlatteningLayer), SourceLevels.Information);

        public enum FlatteningOrientation
        {
            TopDownThenLeftRight,
            LeftRightThenTopDown
        }
    }
}
