using System;

using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
/// <summary>
/// Abstract base class for Real-related GenericFunction classes that have the same behaviours as 
/// RealGenericFunction classes except that user input and the the current value are integers
/// rather than doubles. Internally they use the RealValueEvebtArg/RealGenericFunction classes and
/// limit the QuantisationSize to 1.
/// </summary>
//============================================================================
public abstract class IntRealGenericFunction : RealGenericFunction
{
    protected IntRealGenericFunction(RealValueEventArgs initValue, double groupedMin, double groupedMax, double minScaledValue = double.NaN, double maxScaledValue = double.NaN, bool excludeFromLinking = false)
    : base(initValue, groupedMin, groupedMax, minScaledValue, maxScaledValue, excludeFromLinking)
    {
        // noUpdate is true because the function is still being built, so the current value is not
        // reapplied here.
        SetQuantisationSize(1, true);
    }

    // Convenience conversions.
    public int CurrentIntValue         { get { return Convert.ToInt32(((RealValueEventArgs)CurrentValue).RealValue);         }}
    public int CurrentIntValueForSetValue { get { return Convert.ToInt32(((RealValueEventArgs)CurrentValueForSetValue).RealValue); }}


    /// <summary>
    /// Overload to set quantisation size (step) using int rather than double. Calls the double version once converted.
    /// </summary>
    /// <param name="quantisationSize">Value to divide output into equal sized steps.</param>
    /// <param name="noUpdate">Flag controls whether the new quantisation size should take effect immediately, or just be queued.</param>
    public void SetQuantisationSize(int quantisationSize, bool noUpdate = false)
    {
        // Calls the double? overload with the int converted, e.g. 5 becomes 5.0.
        SetQuantisationSize(Convert.ToDouble(quantisationSize), noUpdate);
    }	
}
}
