using System;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;


namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Abstract base class for Real-related GenericFunction classes. Functions
    /// that output values as a double. A RealValueEventArgs is the type used for 
    /// its current value.
    /// 
    /// Contains different value ranges, <code>m_groupedMin</code> &amp; <code>m_groupedMax</code>.
    /// These are used to enforce the use of GenericAssigner-safe limits
    /// <list type="bullet">
    /// <item><description>These values are     used by the <see cref="GenericFunction.GenericAssignerFunction">assignerInit</see> call (as assigner non-scaled values (off-screen)).</description></item>
    /// <item><description>These values are not used in <see cref="GenericFunction.DisplayScaleValue"/> or <see cref="GenericFunction.DisplayUnscaleValue"/>.</description></item>
    /// <item><description><see cref="GenericFunction.LimitValue"/> uses these values and <code>m_minScaledValue/m_maxScaledValue</code>.</description></item>
    /// </list>
    /// 
    /// There are also <code>m_minScaledValue/m_maxScaledValue</code>, which are used for console output, 
    /// and by the <see cref="GenericFunction.DisplayScaleValue"/> and <see cref="GenericFunction.DisplayUnscaleValue"/> methods.
    /// </summary>
    /// 
    //============================================================================
    public abstract class RealGenericFunction : GenericFunction
{
        private double m_groupedMin;
        private double m_groupedMax;

        private double m_minScaledValue;
        private double m_maxScaledValue;

        private double? m_quantisationSize;

        public double GroupedMin {get { return m_groupedMin; }}
        public double GroupedMax {get { return m_groupedMax; }}

        /// <summary>
        /// NaN means unset, so the scaled range falls back to the grouped range.
        /// </summary>
        public double MinScaledValue {get { return (double.IsNaN(m_minScaledValue)) ? m_groupedMin : m_minScaledValue; }}
        public double MaxScaledValue {get { return (double.IsNaN(m_maxScaledValue)) ? m_groupedMax : m_maxScaledValue; }}

        protected double? QuantisationSize { get { return m_quantisationSize; }}


        /// <summary>
        /// The initial value must lie within the grouped range, both ends included.
        /// </summary>
        protected RealGenericFunction(RealValueEventArgs initValue, double groupedMin, double groupedMax, double minScaledValue = double.NaN, double maxScaledValue = double.NaN, bool excludeFromLinking = false)
        : base(initValue, excludeFromLinking)
    {
        PriroraAssert.Assert(initValue.RealValue >= groupedMin, "RealGenericFunction: initValue < Min");
        PriroraAssert.Assert(initValue.RealValue <= groupedMax, "RealGenericFunction: initValue > Max");

        this.m_groupedMin = groupedMin;
        this.m_groupedMax = groupedMax;
        m_minScaledValue = minScaledValue;
        m_maxScaledValue = maxScaledValue;
    }


        // Convenience conversion 
        public RealValueEventArgs CurrentRealValue {get { return (RealValueEventArgs)CurrentValue; }}


        /// <summary>
        /// Change min and max output values that this function can provide. Call LimitOutputValue after changing these
        /// settings to update the output and apply quantisation settings.
        /// </summary>
        /// <param name="min">Minimum value which this function will ever output. These are real and scaled values.</param>
        /// <param name="max">Maximum value which this function will ever output - Changes m_groupedMax.These are real and scaled values.</param>
        /// <param name="minScaledValue">Minimum value at which this function can be scaled. Changes m_minScaledValue</param>
        /// <param name="maxScaledValue">Maximum value at which this function can be scaled. Changes m_maxScaledValue</param>
        public void SetGroupedMinMax(double min, double max, double? minScaledValue = null, double? maxScaledValue = null)
    {
        // Scaled limits are changed only when a value is given; null keeps the old ones.
        this.m_groupedMin = min;
        this.m_groupedMax = max;
        if (minScaledValue.HasValue)
        {
            m_minScaledValue = minScaledValue.Value;
        }
        if (maxScaledValue.HasValue)
        {
            m_maxScaledValue = maxScaledValue.Value;
        }
            // May require new scaled and/or LHCP values.
            var unlimitedDisplay = CurrentDisplayValue as RealValueEventArgs;       // Calculate as an absence of limiting.
            var limitedDisplay = LimitOutputValue(unlimitedDisplay) as RealValueEventArgs;

            if (unlimitedDisplay == null || limitedDisplay == null)
            {
                throw new InvalidOperationException($"CurrentDisplayValue isn't a RealValueEventArgs. Can't check if it needs limiting.");
            }
            // Exact equality: the value fits the new range, so only assigner data is refreshed.
            if (limitedDisplay.RealValue == unlimitedDisplay.RealValue)
            {
                GenericAssignerFunction.PrepareAgain();                             // Just change assigner/scaled/LHCP. No display.
            }
            else
            {
                // The value is outside the new range, so the clamped value is set.
                GenericAssignerFunction.PrepareAgainNoDisplay();
                SetValue(LimitOutputValue(CurrentDisplayValue),
                    dontIgnoreOnRecallThread: false,
                    FunctionNewValueOrigin.Unknown);                    // Need limited output.
            }
        }
        
        


        /// <summary>
        /// Set a quantisation step size for this function. E.g. set quantisationSize to 5 to round output to the nearest 5 state.
        /// By default this isn't applied immediately. It will be applied next time the function changes value. However,
        /// setting noUpdate to true will overrule this and put the new quantisation size into effect immediately.
        /// </summary>
        /// <param name="quantisationSize">Value to divide output into equal sized steps. </param>
        /// <param name="noUpdate">Controls whether the new quantisation size should take effect now, or at the next function update time.</param>
        public void SetQuantisationSize(double? quantisationSize, bool noUpdate = false)
        {
            // null turns quantisation off; when off, or when noUpdate is true, the value is not
            // reapplied now.
            m_quantisationSize = quantisationSize;

            if (noUpdate == false && m_quantisationSize.HasValue)
            {
                ReapplyCurrentValue(FunctionNewValueOrigin.Unknown);
            }
        }




        protected override ValueEventArgs RestrictValue(ValueEventArgs requestedVal)
        {
            var returnValue = (requestedVal as RealValueEventArgs);
            if (returnValue == null)
            {
                throw new ArgumentException("requestedVal isn't a RealValueEventArgs. Can't check if it needs to be restricted.");
            }

            // NaN is replaced by the grouped minimum before quantising.
            if (double.IsNaN(returnValue.RealValue))
            {
                returnValue = new RealValueEventArgs(m_groupedMin);
                PriroraAssert.Assert(false, "RealGenericFunction.RestrictValue received NaN for " + GenericAssignerFunction.Id);
            }

            // Quantisation
            return m_quantisationSize.HasValue
                    ? new RealValueEventArgs(Math.Round(returnValue.RealValue / m_quantisationSize.Value, 0)
                    * m_quantisationSize.Value)
                    : returnValue;
    }


        /// <summary>
        /// Clamps to the grouped range only, not the scaled one, e.g. range 0..10 turns -3 into 0
        /// and 14 into 10.
        /// </summary>
        public override ValueEventArgs LimitOutputValue(ValueEventArgs requestedVal)
    {
            var requestedRealVal = (requestedVal as RealValueEventArgs);
            if (requestedRealVal == null)
            {
                throw new ArgumentException("requestedVal isn't a RealValueEventArgs. Can't check it's within range.");
            }


            // Limit to grouped range (LimitedRealValue)
            var returnVal = requestedRealVal.RealValue;

        if (returnVal < m_groupedMin)
            returnVal = m_groupedMin;
        else if (returnVal > m_groupedMax)
            returnVal = m_groupedMax;

        return new RealValueEventArgs(returnVal);
    }
}
}
