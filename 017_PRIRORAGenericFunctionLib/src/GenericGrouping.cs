using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Strategy that maps between the display and ungrouped values of one function and decides
    /// which functions a set reaches.
    /// </summary>
    public abstract class GenericGrouping
    {
        private readonly GenericFunction m_genericFunction;

        public GenericFunction GenericFunction { get { return m_genericFunction; } }

        protected GenericGrouping(GenericFunction genericFunction) { m_genericFunction = genericFunction; }

        /// <summary>
        /// Get the ungrouped function value based on the new grouped value in desiredDisplayVal
        /// </summary>
        /// <param name="desiredDisplayVal">new, changed value for displayed value</param>
        /// <param name="respectLockout"></param>
        /// <returns>ungrouped value corresponding to the (current) grouped display value</returns>
        public abstract ValueEventArgs FindUngroupedVal(ValueEventArgs desiredDisplayVal, bool respectLockout = true);

        /// <summary>
        /// Update the master group value when a grouped control has been updated by a user
        /// </summary>
        /// <param name="ungroupedVal"></param>
        public abstract void ProcessGrouping(ValueEventArgs ungroupedVal);

        /// <summary>
        /// Apply undisplayed VCA grouping like GFLinkToMasterVca so it's applied after displayed values
        /// </summary>
        /// <param name="displayVal"></param>
        /// <returns>Display value with undisplayed grouping applied</returns>
        public abstract ValueEventArgs ApplyUndisplayedVcaGrouping(ValueEventArgs displayVal);

        /// <summary>
        /// Gives functions that are additional to this for the purposes of SetValue.
        /// </summary>
        /// <param name="setSelf">Whether the value should be set on this function as well.</param>
        /// <returns>The additional functions.</returns>
        public virtual GenericFunction[] AdditionalFunctionsForSetValue(out bool setSelf)
        {
            setSelf = true;
            return null;
        }

        /// <summary>
        /// Returns whether or if not this currently carries data that would be obliterated on GenericFunction.SwapGenericGrouping.
        /// </summary>
        /// <returns>Whether or not it's safe to destroy on GenericFunction.SwapGenericGrouping.</returns>
        internal virtual bool CheckSafeToDestroy() => true;

        /// <param name="sourceGenericGrouping">Generic grouping to configure settings to match</param>
        internal virtual void ConfigureSettingsToMatch(GenericGrouping sourceGenericGrouping) { }
    }
}
