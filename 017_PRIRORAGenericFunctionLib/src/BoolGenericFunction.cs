/*
 * Abstract base for generic functions whose value is a boolean, with typed views of the current
 * value and of the ungrouped value.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
	public abstract class BoolGenericFunction : GenericFunction
	{
        protected BoolGenericFunction(BoolValueEventArgs initValue, bool excludeFromLinking = false)
            : base(initValue, excludeFromLinking)
		{}

        public new BoolValueEventArgs CurrentBoolValue => (BoolValueEventArgs)CurrentValue;

        /// <summary>
        /// Throws InvalidCastException if the ungrouped value is not a BoolValueEventArgs.
        /// </summary>
        public bool LocallyOnWithoutGrouping => ((BoolValueEventArgs)CurrentUngroupedValue).BoolValue;
	}
}
