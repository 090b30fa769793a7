using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib;

/// <summary>
/// This assigner function shows nullable int values on a SSP crosspoint display.
/// (Null brings up a grey bar... it's better than '0' or '-1'.)
/// </summary>
public class ReadonlyNullableIntAssignerFunction : DisableableAssignerFunction
{
    /// <summary>
    /// Creates an ReadonlyNullableIntAssignerFunction.
    /// </summary>
    /// <param name="name">The associated name.</param>
    /// <param name="regularity">The regularity to use for this assigner.</param>
    /// <param name="regular">Which regular to use.</param>
    /// <param name="index">The index of this instance of the function.</param>
    /// <param name="initialValue">The initial value to set on the node.</param>
    /// <param name="baseColour">Optional. The basic objects can be coloured blue, amber, or grey. The default colour is blue</param>
    public ReadonlyNullableIntAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, int? initialValue, LedColourType baseColour = LedColourType.Blue)
        : base(name, regularity, regular, index, DisplayAs.NullableInteger, new NullableIntValueEventArgs(initialValue), inputValid: InputValidity.Disabled, outputValid: OutputValidity.Valid, displayUnits: DisplayUnits.Metric1Decimal, baseColour: baseColour)
    {
    }

    /// <summary>
    /// Input is disabled for this function, so values arriving from the displays are ignored.
    /// </summary>
    protected internal override void Input(ValueEventArgs e)
    {
        // Nothing to do here.
    }

    /// <summary>
    /// Sends a value to all displays.
    /// </summary>
    /// <param name="newValue">The new value for the display.</param>
    public void SendValue(int? newValue)
    {
        // A null value is passed through unchanged and reaches the displays as the null case.
        SendToDisplays(new NullableIntValueEventArgs(newValue));
    }
}
