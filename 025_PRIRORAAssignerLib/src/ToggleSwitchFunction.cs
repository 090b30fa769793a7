/*
 * Button function that holds one on/off flag and shows it on the displays as an LED on or off.
 * Both constructors end in the FunctionId one, which sets the initial state and sends it at once;
 * each later switch event flips, forces or clears the flag and resends it.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib;

/// <summary>
/// A function which maintains one bit of state, which is toggled (On/Off) by a button press.
/// </summary>
public class ToggleSwitchFunction : AssignerFunction
{
    private bool m_currentState;

    public ToggleSwitchFunction(string name, AssignerRegularity regularity, int regular, int index = 0, string[]? legends = null, bool initialState = false)
        : this(new FunctionId(name, regularity, regular, index), legends, initialState)
    {
    }

    public ToggleSwitchFunction(FunctionId functionId, string[]? legends = null, bool initialState = false)
        : base(functionId, DisplayAs.Switch, null, InputValidity.Valid, OutputValidity.Valid)
    {
        if(legends is not null)
        {
            AddLegends(legends);
        }
        m_currentState = initialState;
        // The state is sent straight away because the base constructor is given no initial value.
        UpdateDisplays();
    }

    private void UpdateDisplays()
    {
        SendToDisplays(m_currentState ? LedValueEventArgs.On : LedValueEventArgs.Off);
    }

    protected internal override void Input(ValueEventArgs e)
    {
        if(e is SwitchValueEventArgs switchArgs)
        {
            bool updateDisplays = false;
            // A press flips the state, so two presses bring it back; indeterminate press and
            // release force it on and off, and any other event type, such as a plain Release,
            // leaves the state and displays alone.
            if (switchArgs.SwitchValue == SwitchEventType.Press)
            {
                m_currentState = !m_currentState;
                updateDisplays = true;
            }
            else if (switchArgs.SwitchValue == SwitchEventType.IndeterminatePress)
            {
                m_currentState = true;
                updateDisplays = true;
            }
            else if (switchArgs.SwitchValue == SwitchEventType.IndeterminateRelease)
            {
                m_currentState = false;
                updateDisplays = true;
            }

            if(updateDisplays)
            {
                UpdateDisplays();
            }
        }
    }
}
