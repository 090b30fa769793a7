using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib;

/// <summary>
/// Built for the specific case of using JUST the real number aspect of an assigner control.
/// Intended use for this case is a 'Readonly display only' function.
/// </summary>
public class ReadonlyRealAssignerFunction : RealAssignerFunction
{
    /// <summary>
    /// Input is always disabled; only the range, display mode and inversion are passed on to the
    /// base class.
    /// </summary>
    public ReadonlyRealAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs, double initialValue, double minValue, double maxValue, string[]? legends = null, bool inverted = false)
        : base(name, regularity, regular, index, displayAs, initialValue, minValue, maxValue, inputValid: InputValidity.Disabled, inverted: inverted)
    {
        // With a null legends argument, no legends are added.
        if (legends is not null)
        {
            AddLegends(legends);
        }
    }

    /// <summary>
    /// Input is disabled, so any value coming back from the displays is dropped.
    /// </summary>
    protected internal override void Input(ValueEventArgs e)
    {
        // Nothing to do here.
    }

    /// <summary>
    /// The value is sent unchanged; nothing here clamps it to the min or max range.
    /// </summary>
    public void SendValue(double newValue)
    {
        SendToDisplays(new RealValueEventArgs(newValue));
    }
}
