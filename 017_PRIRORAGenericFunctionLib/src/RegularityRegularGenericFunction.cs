using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
/// <summary>
/// A abstract base class for GenericFunction to represent an input or output of the type 
/// RegularityRegularValueEventArgs - a valu used by the GPIs. Each instance of an instantiable 
/// sub-class of this type represet a magic number.
/// </summary>
//============================================================================
public abstract class RegularityRegularGenericFunction : GenericFunction
{
    /// <summary>
    /// Null means any regularity is accepted; set once in the constructor.
    /// </summary>
    private readonly HashSet<AssignerRegularity> m_validRegularities = null;


    internal HashSet<AssignerRegularity> ValidRegularities { get { return m_validRegularities; }}


    protected RegularityRegularGenericFunction(RegularityRegularValueEventArgs initValue, IEnumerable<AssignerRegularity> validRegularities = null)
    : base(initValue, false)
    {
            if (validRegularities != null)
            {
                // Copied into a new set, so later changes to the caller's collection have no
                // effect here.
                m_validRegularities = new HashSet<AssignerRegularity>(validRegularities);
            }
        }


        // Convenience conversion 
        public RegularityRegularValueEventArgs CurrentRegularityRegularValue { get { return  (RegularityRegularValueEventArgs)CurrentValue; }}

	
	
	/// <summary>
	/// Override base and compare value to roll back if it's invalid.
	/// Check for certain invalid number/regularity combinations eg 
	///     -0 which is only valid in the slave regularity
	/// </summary>
	protected override ValueEventArgs RestrictValue(ValueEventArgs requestedVal)
	{
		var returnValue = true;
        // A wrong argument type throws, while a bad value is replaced below.
        if (!(requestedVal is RegularityRegularValueEventArgs regularityRegularValueEventArgs))
        {
            throw new ArgumentException("requestedVal isn't an appropriate RegularityRegularValueEventArgs. Can't check if it needs to be restricted."); 
        }

		AssignerRegularity regularity = regularityRegularValueEventArgs.Regularity;
		int regular = regularityRegularValueEventArgs.Regular;

        //Regularity: Master Regular Group Slave 
        //Value:  -32..-1 0..0 1..31 -32..-1 1..32 -32..-1 1..32 -32..0 1..32 -32..-1 1..32
        // Validate range, don't trust equipment
        // NB: Master starts at 0
        if (   (regular < AssignerRegularityHelper.Min(regularity))
            || (regular > AssignerRegularityHelper.Max(regularity)))
        {
            returnValue = false;
        }

        //now we check regularity is one we expect for this particular function
        if (m_validRegularities != null && !m_validRegularities.Contains(regularity))
		{
			returnValue = false;
		}
		
		//and if regular is out of range or regularity is not one we can accept, we leave the value unchanged
		if (returnValue == false)
		{
			// A rejected value leaves the current ungrouped value in place.
			return CurrentUngroupedValue;
		}

        return requestedVal;
	}
}
}
