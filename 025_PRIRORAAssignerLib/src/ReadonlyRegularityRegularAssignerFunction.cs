using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib;

/// <summary>
/// This assigner function shows regularities/regulars on a SSP function.
/// </summary>
public class ReadonlyRegularityRegularAssignerFunction : DisableableAssignerFunction
{
    /// <summary>
    /// Creates an ReadonlyRegularityRegularAssignerFunction.
    /// </summary>
    /// <param name="name">The associated name.</param>
    /// <param name="regularity">The regularity to use for this assigner.</param>
    /// <param name="regular">Which regular to use.</param>
    /// <param name="index">The index of this instance of the function.</param>
    /// <param name="initialValue">The initial value to set on the node.</param>
    /// <param name="baseColour">Optional. The basic objects can be coloured blue, amber, or grey. The default colour is blue</param>
    public ReadonlyRegularityRegularAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, RegularityRegularValueEventArgs? initialValue = null, LedColourType baseColour = LedColourType.Blue, string[]? legends = null)
        : base(name, regularity, regular, index, DisplayAs.RegularityRegular, initialValue ?? RegularityRegularValueEventArgs.NotSet, inputValid: InputValidity.Disabled, outputValid: OutputValidity.Valid, displayUnits: DisplayUnits.Metric1Decimal, baseColour: baseColour)
    {
        // Legends are added only after the base constructor has set up the function.
        if (legends is not null)
        {
            AddLegends(legends);
        }
    }

    /// <summary>
    /// Input is disabled, so values from the displays are ignored.
    /// </summary>
    protected internal override void Input(ValueEventArgs e)
    {
        // Nothing to do here.
    }

    /// <summary>
    /// Sends a value to all displays.
    /// </summary>
    /// <param name="newValue">The new value for the display.</param>
    public void SendValue(RegularityRegularValueEventArgs newValue)
    {
        // The args instance given here is sent as it is, without being wrapped.
        SendToDisplays(newValue);
    }

    /// <summary>
    /// Sends a value to all displays.
    /// </summary>
    /// <param name="regularity">The new regularity for the display.</param>
    /// <param name="regular">The new regular for the display.</param>
    public void SendValue(AssignerRegularity regularity, int regular)
    {
        // This is a convenience overload that wraps the regularity and regular in a new args
        // object.
        SendToDisplays(new RegularityRegularValueEventArgs(regularity, regular));
    }
}
