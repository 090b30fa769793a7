using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik.Laws
{
    /// <summary>
    /// Maps an input value from one range onto an output value in another range
    /// by adding acceleration at either end (or both) of the output range.
    ///
    /// Denoting the input range as Xmin and Xmax, and the output range as Ymin and
    /// Ymax, acceleration is applied as follows:
    /// If acceleration is not required at either end of the output range (corresponding to a
    /// NaN value set for AccelerateBelow or AccelerateAbove in the PrepareEventargs),
    /// a linear mapping is applied over the full range of X to Y, mapping Xmin to Ymin and Xmax to Ymax.
    ///
    /// If acceleration is required below Y=B, a region of acceleration will be applied between
    /// Xmin and Xmin+0.25*(Xmax-Xmin) [This value is the accelerationAppliedZoneProportion parameter]
    /// This region will have endpoints Xmin, 0.25(Xmax-Xmin), and gradient at X=Xmin is set to have
    /// Y=B at the upper end of the region.
    ///
    /// Another linear region is then defined between Xmin + 0.25(Xmax-Xmin) and Xmax, with endpoint
    /// values and gradient set to join continuously to the accelerated region.
    ///
    /// If acceleration is also required above Y=C, a further region of acceleration will be applied to
    /// Xmax and Xmax-(0.25(Xmax-Xmin)), continuing continuously to the linear region and appropriately
    /// increasing the gradient towards Y=C.
    /// </summary>
    internal class LinearAccelerator
    {
        private readonly List<MappingRegion> m_mappingRegions;
        /// <summary>
        /// Each accelerated zone covers a quarter of the input range. For input 0 to 100, the
        /// bottom zone is 0 to 25 and the top zone is 75 to 100.
        /// </summary>
        private const double AcceleratedInputProportion = 0.25;

        private class MappingRegion
        {
            public double MinOutput { get; set; }
            public double MaxOutput { get; set; }
            public double MinInput { get; set; }
            public double MaxInput { get; set; }
            public double A0 { get; set; }
            public double A1 { get; set; }
            public double A2 { get; set; }
        }

        public double MinInput { get; private set; }

        public double MaxInput { get; private set; }

        public double MinOutput { get; private set; }

        public double MaxOutput { get; private set; }

        /// <summary>
        /// Construct a mapping curve to go between the specified ranges
        /// </summary>
        /// <param name="minInput">Bottom of input value range</param>
        /// <param name="maxInput">Top of input value range</param>
        /// <param name="minOutput">Bottom of output value range</param>
        /// <param name="maxOutput">Top of output value range</param>
        /// <param name="accelerateOutputBelow">Include acceleration of output values
        /// near the bottom of the output range until the specified output value is reached.
        /// NaN indicates no acceleration required.</param>
        /// <param name="accelerateOutputAbove">Include acceleration of output values
        /// near the top of the output range until the specified output value is reached.
        /// NaN indicates no acceleration required.</param>
        public LinearAccelerator(double minInput, double maxInput, double minOutput, double maxOutput,
                                 double accelerateOutputBelow = Double.NaN, double accelerateOutputAbove = Double.NaN)
        {
            MinInput = minInput;
            MaxInput = maxInput;
            MinOutput = minOutput;
            MaxOutput = maxOutput;

            // If the input range is zero, the gradient below divides by zero.
            var inputRange = MaxInput - MinInput;

            var accelerateBottom = !Double.IsNaN(accelerateOutputBelow);
            var accelerateTop = !Double.IsNaN(accelerateOutputAbove);
            double prevRangeIn;
            double prevRangeOut;
            // The straight middle segment starts where the bottom zone ends, or at the input
            // minimum when there is no bottom zone.
            if (accelerateBottom)
            {
                prevRangeIn = MinInput + inputRange * AcceleratedInputProportion;
                prevRangeOut = accelerateOutputBelow;
            }
            else
            {
                prevRangeIn = MinInput;
                prevRangeOut = MinOutput;
            }
            double minRangeIn, minRangeOut;
            if (accelerateTop)
            {
                minRangeIn = MaxInput - inputRange * AcceleratedInputProportion;
                minRangeOut = accelerateOutputAbove;
            }
            else
            {
                minRangeIn = MaxInput;
                minRangeOut = MaxOutput;
            }

            // The middle slope is shared with both curved zones so the joins have no kink.
            // Example: input 0 to 100, output 0 to 100, below 10, above 90: the slope is
            // (90-10)/(75-25), which is 1.6.
            double gradient = (minRangeOut - prevRangeOut) / (minRangeIn - prevRangeIn);

            m_mappingRegions = new List<MappingRegion>();
            if (accelerateBottom)
            {
                m_mappingRegions.Add(MakeAcceleratingDownRegion(MinInput, MinInput + inputRange * AcceleratedInputProportion,
                    MinOutput, accelerateOutputBelow, gradient));
            }
            // The middle region overlaps its neighbours only at shared end points. Lookups take
            // the first match, so a boundary input resolves to the earlier region.
            m_mappingRegions.Add(new MappingRegion
            {
                MinInput = prevRangeIn,
                MaxInput = minRangeIn,
                MinOutput = prevRangeOut,
                MaxOutput = minRangeOut,
                A0 = prevRangeOut - gradient * prevRangeIn,
                A1 = gradient,
                A2 = 0
            });

            if (accelerateTop)
            {
                m_mappingRegions.Add(MakeAcceleratingUpRegion(MaxInput - inputRange * AcceleratedInputProportion,
                    MaxInput, accelerateOutputAbove, MaxOutput, gradient));
            }
        }

        private static MappingRegion MakeAcceleratingUpRegion(double minInput, double maxInput, double minOutput,
                                                              double maxOutput, double gradAtMin)
        {
            var rangeIn = maxInput - minInput;
            // OutputValue = A2*i^2 + A1*i + A0
            var A2 = ((maxOutput - minOutput) / rangeIn - gradAtMin) / rangeIn;
            var A1 = gradAtMin - 2 * minInput * A2;
            var A0 = minOutput - minInput * (A1 + minInput * A2);
            return new MappingRegion { MinInput = minInput, MaxInput = maxInput, MinOutput = minOutput, MaxOutput = maxOutput, A0 = A0, A1 = A1, A2 = A2 };
        }

        private static MappingRegion MakeAcceleratingDownRegion(double minInput, double maxInput, double minOutput,
                                                                double maxOutput, double gradAtMax)
        {
            var rangeIn = maxInput - minInput;
            var rangeOut = maxOutput - minOutput;
            // OutputValue = A2*i^2 + A1*i + A0
            var A1 = 2 * rangeOut / rangeIn - gradAtMax;
            var A2 = (gradAtMax - (rangeOut / rangeIn)) / rangeIn;
            var A0 = minOutput - minInput * (A1 - minInput * A2);
            var A1_ = A1 - minInput * A2 - minInput * A2;
            return new MappingRegion { MinInput = minInput, MaxInput = maxInput, MinOutput = minOutput, MaxOutput = maxOutput, A0 = A0, A1 = A1_, A2 = A2 };
        }

        /// <summary>
        /// Get the output value corresponding to the given input value
        /// </summary>
        /// <param name="inputValue">Input value</param>
        /// <returns>Output value</returns>
        public double GetOutputValue(double inputValue)
        {
            // Out-of-range input is only asserted, not clamped. An input outside every region
            // falls into the null branch and returns MinOutput.
            PriroraAssert.Assert(MinInput <= inputValue);
            PriroraAssert.Assert(inputValue <= MaxInput);

            var region =
                m_mappingRegions.FirstOrDefault(
                    r => (inputValue >= r.MinInput && inputValue <= r.MaxInput));

            double outputVal;
            if (region == null)
            {
                PriroraAssert.Assert(false, "LinearAccelerator.GetOutputValue: Error setting up mapping regions");
                outputVal = MinOutput;
            }
            else
            {
                outputVal = region.A2 * inputValue * inputValue + region.A1 * inputValue + +region.A0;
            }

            // Rounding can overshoot the ends by a small amount, so any overshoot under 0.0001 is
            // snapped back onto the range.
            if (outputVal > MaxOutput && outputVal - MaxOutput < 0.0001)
            {
                outputVal = MaxOutput;
            }
            if (outputVal < MinOutput && MinOutput - outputVal < 0.0001)
            {
                outputVal = MinOutput;
            }

            return outputVal;
        }

        /// <summary>
        /// Returns the map input value corresponding to the given output one.
        /// Input value is within range MinInput-MaxInput, output must lie within MinOutput-MaxOutput.
        /// </summary>
        /// <param name="outputValue"></param>
        /// <returns></returns>
        public double GetInputValue(double outputValue)
        {
            PriroraAssert.Assert(MinOutput <= outputValue);
            PriroraAssert.Assert(outputValue <= MaxOutput);

            // Output regions are searched by value, which assumes outputs rise with input across
            // the regions.
            var region =
                m_mappingRegions.FirstOrDefault(
                    r => (outputValue >= r.MinOutput && outputValue <= r.MaxOutput));

            double inputVal;
            if (region == null)
            {
                PriroraAssert.Assert(false, "LinearAccelerator.GetInputValue: Error setting up mapping regions");
                inputVal = MinInput;
            }
            else
            {
                // Need to solve quadratic when there's acceleration:
                inputVal = region.A2.Equals(0)
                    ? (outputValue - region.A0) / region.A1
                    : (-region.A1 + Math.Sqrt(region.A1 * region.A1 - 4 * region.A2 * (region.A0 - outputValue))) /
                      (2 * region.A2);
            }

            if (inputVal > MaxInput && inputVal - MaxInput < 0.0001)
            {
                inputVal = MaxInput;
            }
            if (inputVal < MinInput && MinInput - inputVal < 0.0001)
            {
                inputVal = MinInput;
            }

            return inputVal;
        }
    }
}
