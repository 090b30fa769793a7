using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik.GainMatrix
{
    /// <summary>
    /// This layer takes a square gain matrix and 'applies' N virtual bus signals by adding (numVirtualSignals * numVirtualSignals)
    /// extra entries to the matrix.
    /// </summary>
    public class VirtualBusApplyingLayer
        : GainMatrixLayer
    {
        /// <summary>
        /// The output drops the last numVirtualSignals rows and columns of the input. Example:
        /// input X 0..9 with 2 virtual signals gives output X 0..7, and 8 and 9 are the virtual
        /// buses.
        /// </summary>
        public VirtualBusApplyingLayer(string layerName, int minInputX, int maxInputX, int minInputY, int maxInputY, int numVirtualSignals)
            : base(layerName, minInputX, maxInputX, minInputY, maxInputY, minInputX, maxInputX - numVirtualSignals, minInputY, maxInputY - numVirtualSignals)
        {
            m_numVirtualSignals = numVirtualSignals;
        }

        protected override double GetGain(int outputX, int outputY)
        {
            double returnValue;
            if (!OutputCoordinateRange.CoordinateValid(outputX, outputY))
            {
                s_trace.TraceEvent(TraceEventType.Error, $"GetGain for layer {{0}} given invalid coordinates {outputX}, {outputY}");
                returnValue = 0;
            }
            else
            {
                // OK, here we have to calculate what the output will be.
                // Start out with the 'actual' from the previous layer.
                var gain = GetPreviousLayerGain(outputX, outputY);

                // Now we have to calculate what the various gains would be if we just looked at (eg) a TotLft -> TotLft mapping
                // Remember that the signals have been uniformly shifted to account for the mixbuses preceding the virutal busses.
                for (var idx = 0; idx < m_numVirtualSignals; ++idx)
                {
                    // Virtual bus idx sits just past the real range, at MaxOutput + idx + 1.
                    var offsetFromMaxX = MaxOutputX + idx + 1;
                    var gainForOffsetFromMaxX = GetPreviousLayerGain(offsetFromMaxX, outputY);
                    var offsetFromMaxY = MaxOutputY + idx + 1;
                    var gainForOffsetFromMaxY = GetPreviousLayerGain(outputX, offsetFromMaxY);
                    // Each bus adds the product of its two entries to the direct gain. Example:
                    // direct 0.5 and one bus with 0.5 and 0.4 give 0.7.
                    gain += (gainForOffsetFromMaxX * gainForOffsetFromMaxY);
                }

                returnValue = gain;
            }

            s_trace.TraceEvent(TraceEventType.Verbose, "GetGain for layer {0} entry {1}, {2} returning {3:F4}", LayerName, outputX, outputY, returnValue);
            return returnValue;
        }

        /// <summary>
        /// A change where both coordinates are virtual matches none of the branches and notifies
        /// nothing.
        /// </summary>
        protected override void PreviousLayerGainChanged(int inputX, int inputY)
        {
            // Simple case: it's a real signal -> real signal.
            if(inputX <= MaxOutputX && inputY <= MaxOutputY)
            {
                NotifyNextLayerThatGainChanged(inputX, inputY);
                return;
            }

            // All virtual signal entries in this layer contribute to all real outputs. But real outputs only ever
            // contribute to virtual signals via the (forced to unity) virutal bus diagonal.
            if (inputX > MaxOutputX && inputY <= MaxOutputY)
            {
                for (var idx = MinOutputX; idx <= MaxOutputX; ++idx)
                {
                    NotifyNextLayerThatGainChanged(idx, inputY);
                }

                return;
            }

            // A change in a virtual row alters every real output in that column.
            if (inputX <= MaxOutputX && inputY > MaxOutputY)
            {
                for (var idx = MinOutputY; idx <= MaxOutputY; ++idx)
                {
                    NotifyNextLayerThatGainChanged(inputX, idx);
                }
            }
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(VirtualBusApplyingLayer), SourceLevels.Information);

        private readonly int m_numVirtualSignals;
    }
}
