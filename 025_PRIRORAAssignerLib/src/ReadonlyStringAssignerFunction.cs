using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib;

/// <summary>
/// This assigner function shows strings on an 8-character display for displays which are just that (i.e. not the Colour Control Panel's screen).
/// </summary>
public class ReadonlyStringAssignerFunction : DisableableAssignerFunction
{
    /// <summary>
    /// Creates an ReadonlyStringAssignerFunction.
    /// </summary>
    /// <param name="name">The associated name.</param>
    /// <param name="regularity">The regularity to use for this assigner.</param>
    /// <param name="regular">Which regular to use.</param>
    /// <param name="index">The index of this instance of the function.</param>
    /// <param name="initialString">The initial string to set on the node.</param>
    public ReadonlyStringAssignerFunction(string name, AssignerRegularity regularity, int regular, int index = 0, string initialString = "", string[]? legends = null)
        : base(name, regularity, regular, index, DisplayAs.EightCharString, new TextValueEventArgs(initialString), inputValid: InputValidity.Disabled, outputValid: OutputValidity.Valid)
    {
        // A null legends argument means no legends are added.
        if (legends is not null)
        {
            AddLegends(legends);
        }
    }

    /// <summary>
    /// Input is disabled, so text from the displays is ignored.
    /// </summary>
    protected internal override void Input(ValueEventArgs e)
    {
        // Nothing to do here.
    }

    /// <summary>
    /// Sends a value to all displays.
    /// </summary>
    /// <param name="newString">The new value for the display.</param>
    public void SendValue(string newString)
    {
        // The string is not trimmed or padded here, even though the display is eight characters
        // wide.
        SendToDisplays(new TextValueEventArgs(newString));
    }

    /// <summary>
    /// Sends the value to all displays only when it differs from the last value sent.
    /// </summary>
    /// <returns>Whether the value changed and was sent.</returns>
    public bool SetAndGetChangedState(ValueEventArgs newValue)
    {
        if (Equals(LastDisplayedValue, newValue))
        {
            return false;
        }

        SendToDisplays(newValue);
        return true;
    }
}
