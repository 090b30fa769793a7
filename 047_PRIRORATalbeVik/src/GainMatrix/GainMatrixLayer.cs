using System;
using System.Diagnostics;
using System.Text;
using PRIRORA.Severity;

namespace PRIRORA.TalbeVik.GainMatrix
{
    /// <summary>
    /// One link in a chain where each layer's outputs feed the next layer's inputs. Gains are
    /// pulled backwards through GetGain, and change notices are pushed forwards through
    /// PreviousLayerGainChanged.
    /// </summary>
    public abstract class GainMatrixLayer
    {
        /// <summary>
        /// Used as both the minimum and maximum Y for one-dimensional layers, giving the Y range
        /// 0..0.
        /// </summary>
        public const int SingleDimensionMatrixYVal = 0;

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("GainMatrixLayer", SourceLevels.Information);
        private GainMatrixLayer m_previousLayer; //!< Link to a matrix layer whose outputs provide this instances inputs
        private GainMatrixLayer m_nextLayer; //!< Link to a matrix layer whose inputs will use the outputs of this instance

        /// <summary>
        /// Get the specified entry from the matrix
        /// </summary>
        /// <param name="outputX">output channel number</param>
        /// <param name="outputY">input/sampling rate index</param>
        /// <returns>gain at this matrix entry</returns>
        protected abstract double GetGain(int outputX, int outputY);

        /// <summary>
        /// Notifies the matrix that one or more of its gains has been updated
        /// if the gain of the updated entry is propagated from a previous layer
        /// </summary>
        /// <param name="inputX">input channel number</param>
        /// <param name="inputY">input/sampling rate index</param>
        protected abstract void PreviousLayerGainChanged(int inputX, int inputY);

        public string LayerName { get; }
        protected CoordinateRange InputCoordinateRange { get; }
        protected CoordinateRange OutputCoordinateRange { get; }

        public int MinInputX => InputCoordinateRange.MinX;
        public int MaxInputX => InputCoordinateRange.MaxX;

        public int MinInputY => InputCoordinateRange.MinY;
        
        public int MaxInputY => InputCoordinateRange.MaxY;

        public int MinOutputX => OutputCoordinateRange.MinX;
        public int MaxOutputX => OutputCoordinateRange.MaxX;
        
        public int MinOutputY => OutputCoordinateRange.MinY;
        public int MaxOutputY => OutputCoordinateRange.MaxY;

        /// <summary>
        /// One-dimensional layer: Y is fixed at 0 for both input and output.
        /// </summary>
        protected GainMatrixLayer(string layerName, int minX, int maxX)
            : this(layerName, minX, maxX, SingleDimensionMatrixYVal, SingleDimensionMatrixYVal)
        {
        }

        /// <summary>
        /// Input and output ranges are the same.
        /// </summary>
        protected GainMatrixLayer(string layerName, int minX, int maxX, int minY, int maxY)
            : this(layerName, minX, maxX, minY, maxY, minX, maxX, minY, maxY)
        {
        }

        protected GainMatrixLayer(string layerName, int minInputX, int maxInputX, int minInputY, int maxInputY, int minOutputX,
                                  int maxOutputX, int minOutputY, int maxOutputY)
        {
            LayerName = layerName;
            InputCoordinateRange = new CoordinateRange(minInputX, maxInputX, minInputY, maxInputY);
            OutputCoordinateRange = new CoordinateRange(minOutputX, maxOutputX, minOutputY, maxOutputY);
        }

        protected double GetPreviousLayerGain(int inputX, int inputY)
        {
            // Invalid coordinates and a layer with no previous layer both yield 0.0.
            double gain = 0.0; // Default to 0.0 until connection to previous layer is realized

            if (!InputCoordinateRange.CoordinateValid(inputX, inputY))
            {
                s_trace.TraceEvent(TraceEventType.Error,
                                   string.Format("GetPreviousLayerGain for {0} called with invalid coordinates {1}, {2}.",
                                                 LayerName, inputX, inputY));
            }
            else
            {
                // The link is read once, so the null check and the call use the same layer.
                var layer = m_previousLayer;
                if (layer != null)
                {
                    gain = layer.GetGain(inputX, inputY);
                }
            }

            return gain;
        }
        protected void NotifyNextLayerThatGainChanged(int outputX, int outputY)
        {
            if (!OutputCoordinateRange.CoordinateValid(outputX, outputY))
            {
                s_trace.TraceEvent(TraceEventType.Error,
                                   string.Format("NotifyNextLayerThatGainChanged for {0} called with invalid coordinates {1}, {2}.",
                                                 LayerName, outputX, outputY));
            }
            else
            {
                // At the end of the chain there is no one to notify.
                var layer = m_nextLayer;
                if (layer != null)
                {
                    layer.PreviousLayerGainChanged(outputX, outputY);
                }
            }
        }

        /// <summary>
        /// Set the next matrix layer in the Gain calculation chain for the current matrix layer, which in turn, is set to
        /// be the next matrix layer's previous layer
        /// </summary>
        /// <param name="nextLayer">The layer that wishes to use this layers outputs as its previous layer inputs,
        /// and any gain changes from this layer will impact the next layer</param>
        /// <param name="updateNextLayerGains">True - Indicates that the next layers gains should be updated and a gain change event propagated. i.e. you are connecting to a
        /// already configured matrix layer. False - When setting up the matrix layer initially this will be false to avoid propagating
        /// a lot of un-configured gain change notifications.</param>
        /// <returns>True - Layer set as Next layer, False - Unable to set as next layer value</returns>
        public bool SetNextLayer(GainMatrixLayer nextLayer, bool updateNextLayerGains = true)
        {
            // A null nextLayer throws. Ranges must match exactly, bounds included.
            bool result = false;

            if (nextLayer.InputCoordinateRange != OutputCoordinateRange)
            {
                s_trace.TraceEvent(TraceEventType.Error,
                                   string.Format("{0} failed to set Next layer to {1} as next input range {2} doesn't match output {3}",
                                                 LayerName, nextLayer.LayerName, nextLayer.InputCoordinateRange,
                                                 OutputCoordinateRange));
            }
            else
            {
                // SetPreviousLayer checks the same range equality from the other side, so once the
                // check above passes it succeeds.
                m_nextLayer = nextLayer;

                // Try to set the next layers previous layer equal to ourselves
                // and if this is successful we can continue
                if (nextLayer.SetPreviousLayer(this))
                {
                    if (updateNextLayerGains)
                    {
                        // Notifies every input entry of the next layer, which cascades the change
                        // further down the chain.
                        nextLayer.ApplyAllGainsFromPreviousLayers();
                    }

                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Set the previous matrix layer in the Gain calculation chain for the current matrix layer
        /// </summary>
        /// <param name="previousLayer">The new layer to set as the previous layer</param>
        /// <returns>True - Layer set as Previous layer, False - Unable to set as previous layer value</returns>
        private bool SetPreviousLayer(GainMatrixLayer previousLayer)
        {
            bool result = false;

            if (previousLayer.OutputCoordinateRange != InputCoordinateRange)
            {
                s_trace.TraceEvent(TraceEventType.Error,
                                   string.Format("{0} failed to set Previous layer to {1} as previous output range {2} doesn't match input {3}",
                                                 LayerName, previousLayer.LayerName, previousLayer.OutputCoordinateRange,
                                                 InputCoordinateRange));
            }
            else
            {
                m_previousLayer = previousLayer;
                result = true;
            }

            return result;
        }

        public void ApplyAllGainsFromPreviousLayers()
        {
            // Bounds are inclusive. For example, x 1..4 with y 0..1 makes 8 calls. A range with
            // min above max makes no calls.
            for (var x = InputCoordinateRange.MinX; x <= InputCoordinateRange.MaxX; ++x)
            {
                for (var y = InputCoordinateRange.MinY; y <= InputCoordinateRange.MaxY; ++y)
                {
                    PreviousLayerGainChanged(x, y);
                }
            }
        }

        /// <summary>
        /// Inclusive bounds compared by value, so == and != compare bounds, not references.
        /// </summary>
        protected class CoordinateRange : IEquatable<CoordinateRange>
        {
            public int MinX { get; }

            public int MaxX { get; }

            public int MinY { get; }

            public int MaxY { get; }

            public CoordinateRange(int minX, int maxX, int minY, int maxY)
            {
                MinX = minX;
                MaxX = maxX;
                MinY = minY;
                MaxY = maxY;
            }

            public bool CoordinateValid(int x, int y) => (x >= MinX) && (x <= MaxX) && (y >= MinY) && (y <= MaxY);

            public override string ToString()
            {
                var sb = new StringBuilder();
                return sb.Append("x: ").Append(MinX).Append("..").Append(MaxX).Append(", y: ").Append(MinY).Append("..").Append(MaxY).ToString();
            }

            public static bool operator ==(CoordinateRange left, CoordinateRange right)
            {
                // The static object.Equals handles nulls, then calls the override below.
                return Equals(left, right);
            }

            public static bool operator !=(CoordinateRange left, CoordinateRange right)
            {
                return !Equals(left, right);
            }

            public bool Equals(CoordinateRange other)
            {
                if (ReferenceEquals(null, other))
                {
                    return false;
                }
                if (ReferenceEquals(this, other))
                {
                    return true;
                }
                return other.MinX == MinX && other.MaxX == MaxX && other.MinY == MinY && other.MaxY == MaxY;
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj))
                {
                    return false;
                }

                CoordinateRange other = obj as CoordinateRange;
                return other != null && Equals(other);
            }

            public override int GetHashCode()
            {
                // Overflow wraps silently. For example, (1, 4, 0, 0) gives ((1*23+4)*23+0)*23+0 =
                // 14283.
                unchecked
                {
                    const int stride = 23;
                    int hash = MinX;
                    hash = hash * stride + MaxX;
                    hash = hash * stride + MinY;
                    hash = hash * stride + MaxY;
                    return hash;
                }
            }
        }
    }
}
