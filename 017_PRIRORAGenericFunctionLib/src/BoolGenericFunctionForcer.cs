namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// A template base class defining a mechanism to hold a GenericFunction at a fixed, forced value for a given period.
    /// Used by restrictions like FUR on a boolean function.
    /// </summary>  
    public class BoolGenericFunctionForcer : FunctionOverrider
{
	private readonly OverridableBoolGenericFunction m_boolGenericFunction;
	private readonly bool m_forcedState;

    public BoolGenericFunctionForcer(OverridableBoolGenericFunction functionToOverride, bool forcedState, string diagLabel) : base(diagLabel)
    {
        m_boolGenericFunction = functionToOverride;
        m_forcedState = forcedState;
    }


    protected override void ActivateRestriction()
    {
        // Forces the fixed state while any source holds the restriction.
        m_boolGenericFunction.SetForcedState(m_forcedState);
    }


    protected override void DeactivateRestriction()
    {
        // null clears the forced state.
        m_boolGenericFunction.SetForcedState(null);
    }
}
}
