using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib;

/// <summary>
/// This assigner function allows setting and presenting a string on 8-character strings on 8-character displays. Inbound sets not supported.
/// </summary>
public class StringDisplayAssignerFunction : AssignerFunction
{
    /// <summary>
    /// Input is disabled, so this function only shows text and never receives it.
    /// </summary>
    public StringDisplayAssignerFunction(FunctionId functionId, TextValueEventArgs? initialValue = null, string[]? legends = null)
        : base(functionId, DisplayAs.EightCharString, initialValue, inputValid: InputValidity.Disabled, outputValid: OutputValidity.Valid)
    {
        if (legends is not null)
        {
            AddLegends(legends);
        }
    }

    /// <summary>
    /// This builds a FunctionId from the parts and delegates to the FunctionId constructor.
    /// </summary>
    public StringDisplayAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, TextValueEventArgs? initialValue = null, string[]? legends = null)
        : this(new FunctionId(name, regularity, regular, index), initialValue, legends)
    {
    }

    /// <summary>
    /// Input is disabled, so this does nothing.
    /// </summary>
    protected internal override void Input(ValueEventArgs e)
    {
        // Nothing to do here.
    }
}
