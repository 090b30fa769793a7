/*
 * Base for buttons that fire an action on a press while showing one LED status when held and
 * another when released. Input tracks the pressed flag, refreshes the LED and calls the derived
 * TriggerInput; the two statuses can be changed at run time, and disabling input brings back the
 * released look.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib;

/// <summary>
/// A base class for implementing buttons as triggers.
/// </summary>
public abstract class TriggerSwitchAssignerFunction : DisableableAssignerFunction
{
    private LedStatus? m_pressedLedStatus;
    private LedStatus? m_releasedLedStatus;
    private bool m_pressed;

    protected TriggerSwitchAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
        LedStatus? pressedLedStatus = LedStatus.Solid, LedStatus? releasedLedStatus = LedStatus.Off,
        LedStatus? initialLedStatus = null, LedColourType baseColour = LedColourType.Blue, string[]? legends = null)
        : this(new FunctionId(name, regularity, regular, index), pressedLedStatus, releasedLedStatus, initialLedStatus,
              baseColour, legends)
    {
    }

    /// <summary>
    /// The initial display value is the explicit initial status if one is given, otherwise the
    /// released status, otherwise null; with the default arguments that is LedStatus.Off.
    /// </summary>
    protected TriggerSwitchAssignerFunction(FunctionId functionId, LedStatus? pressedLedStatus = LedStatus.Solid, LedStatus? releasedLedStatus = LedStatus.Off,
        LedStatus? initialLedStatus = null, LedColourType baseColour = LedColourType.Blue, string[]? legends = null)
        : base(functionId, DisplayAs.Switch, initialLedStatus.HasValue ? initialLedStatus.Value.ToLedValueEventArgs() : (releasedLedStatus.HasValue ? releasedLedStatus.Value.ToLedValueEventArgs():null) , InputValidity.Valid, OutputValidity.Valid, baseColour: baseColour)
    {
        m_pressedLedStatus = pressedLedStatus;
        m_releasedLedStatus = releasedLedStatus;

        if (legends is not null)
        {
            AddLegends(legends);
        }
    }

    private void UpdateDisplays()
    {
        // When the status for the current state is null nothing is sent, so the LED keeps whatever
        // it last showed.
        LedStatus? statusToUse = m_pressed ? m_pressedLedStatus : m_releasedLedStatus;
        if (statusToUse.HasValue)
        {
            SendToDisplays(statusToUse.Value.ToLedValueEventArgs());
        }
    }

    protected internal override void Input(ValueEventArgs e)
    {
        if (e is SwitchValueEventArgs switchArgs)
        {
            if (switchArgs.SwitchValue == SwitchEventType.Press)
            {
                m_pressed = true;
                UpdateDisplays();
                TriggerInput();
            }
            else if (switchArgs.SwitchValue == SwitchEventType.IndeterminatePress)
            {
                // An indeterminate press fires the trigger without touching the pressed flag or
                // the LED.
                TriggerInput();
            }
            else if (switchArgs.SwitchValue == SwitchEventType.Release)
            {
                // A release only clears the flag and refreshes the LED; it fires no trigger, and
                // IndeterminateRelease is ignored entirely.
                m_pressed = false;
                UpdateDisplays();
            }
        }
    }

    protected abstract void TriggerInput();

    public void SetPressedLedStatus(LedStatus pressedLedStatus)
    {
        // The refresh sends the status that matches the current pressed flag, so this change shows
        // at once only while the switch is held.
        m_pressedLedStatus = pressedLedStatus;
        UpdateDisplays();
    }

    public void SetReleasedLedStatus(LedStatus releasedLedStatus)
    {
        m_releasedLedStatus = releasedLedStatus;
        UpdateDisplays();
    }

    /// <summary>
    /// Called when the input validity changes; releases the switch when input is disabled.
    /// </summary>
    /// <param name="newInputValidity">The new input validity.</param>
    protected override void OnInputValidityChanged(InputValidity newInputValidity)
    {
        if (newInputValidity == InputValidity.Disabled)
        {
            // Clearing the flag here means a release that never arrives while input is disabled
            // cannot leave the LED in its pressed status.
            m_pressed = false;
            UpdateDisplays();
        }
    }
}
