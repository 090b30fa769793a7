namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// A template base class defining a mechanism to hold a GenericFunction at a fixed, forced value for a given period.
    /// Used by restrictions like FUR on a boolean function.
    ///
    /// This class is meant for a 'local' restriction (e.g. on a GenericBool in a Selector). If you need to
    /// override a boolean function in all scenes, for all selectors then instead use the
    /// <see cref="PRIRORA.MakoGpiLib.ForcedUserRestrictionFactory.MakeBoolGenericFunctionForcer"/>
    /// </summary>
    public class BoolGenericFunctionOverrider : FunctionOverrider
{
	private readonly OverridableBoolGenericFunction m_boolGenericFunction;
	private readonly bool m_overrideState;

    public BoolGenericFunctionOverrider(OverridableBoolGenericFunction functionToOverride, bool overrideState, string diagLabel) : base(diagLabel)
    {
        m_boolGenericFunction = functionToOverride;
        m_overrideState = overrideState;
    }


    protected override void ActivateRestriction()
    {
        // Overrides with the fixed state while any source holds the restriction.
        m_boolGenericFunction.SetOverrideState(m_overrideState);
    }


    protected override void DeactivateRestriction()
    {
        // null clears the override state.
        m_boolGenericFunction.SetOverrideState(null);
    }
}
}
