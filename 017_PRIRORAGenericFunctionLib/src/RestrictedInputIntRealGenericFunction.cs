using System.Collections.Generic;
using System.Linq;

using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
/// <summary>
/// A specialisation of (int) IntRealGenericFunction to represent an input (e.g. from console) 
/// that is only valid if it matches some predefined set of values. See 2.X feature.
/// </summary>
//============================================================================
public class RestrictedInputIntRealGenericFunction : IntRealGenericFunction
{
	// Needed by Gui (for info), but not used by this class.
	// Default null => no valid input restriction
	public HashSet<double> ValidInputValues { get; private set; }

	
	
	public RestrictedInputIntRealGenericFunction
	( RealValueEventArgs initValue
	, double             groupedMin
	, double             groupedMax
	, HashSet<double>     validValues = null
	, double             minScaledValue = double.NaN
	, double             maxScaledValue = double.NaN)
	:base(initValue, groupedMin, groupedMax, minScaledValue, maxScaledValue)
	{
		// A null argument leaves ValidInputValues null, meaning no input restriction.
		if (validValues != null)
			ValidInputValues = validValues;
	}


	/// <summary>
	/// Override - UpdateHardware has no meaning for this GenericFunction
	/// </summary>
	protected override void UpdateHardware() { }
	
	
	/// <summary>
	/// Sets the function to only accept user input where the int value is in the provided collection.
	/// Differences between keeping a list of double (in the base class function) and a list of int (convenience function)
	/// are masked by returning a list of ints through the convenience function.
	/// </summary>
	/// <param name="validValues">Set of values considered valid for input.</param>
	public void SetValidValues(IEnumerable<int> validValues)
	{
		// Ints become doubles and duplicates are dropped before the double overload runs.
		SetValidValues(validValues.Select(validValue => (double)validValue).Distinct().ToList());
	}
	
	/// <summary>
	/// Sets the function to only accept user input where the int value is in the provided collection.
	/// Differences between keeping a list of double (in the base class function) and a list of int (convenience function)
	/// are masked by returning a list of ints through the convenience function.
	/// </summary>
	/// <param name="validValues">Set of values considered valid for input.</param>
	public void SetValidValues(IEnumerable<double> validValues)
	{
		// A new set replaces the old one instead of changing it, so a reader of ValidInputValues
		// never sees it half-filled.
		var newValidValues = new HashSet<double>();
		foreach (var validValue in validValues)
			newValidValues.Add(validValue);
		ValidInputValues = newValidValues;

        // Refreshes assigner data so users of ValidInputValues see the new set.
        GenericAssignerFunction.PrepareAgain();
    }
}
}
