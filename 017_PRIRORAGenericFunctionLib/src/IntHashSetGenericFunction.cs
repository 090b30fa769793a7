using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Abstract base class for IntHashSet-related GenericFunction classes. 
    /// A IntHashSetValueEventArgs is the type used for its current value.
    /// </summary>
    public abstract class IntHashSetGenericFunction : GenericFunction
    {
        /// <summary>
        /// Passes false for the base's second argument, the one real functions name
        /// excludeFromLinking.
        /// </summary>
        protected IntHashSetGenericFunction(IntHashSetValueEventArgs initValue)
            : base(initValue, false) { }

        // Convenience conversion 
        public IntHashSetValueEventArgs CurrentIntHashSetValue { get { return  (IntHashSetValueEventArgs)CurrentValue; }}
    }
}
