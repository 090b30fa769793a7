/*
 * Text function that sends strings to its displays and passes text arriving from them to an
 * optional callback. Only the constructor taking an action stores one; with the other constructor,
 * or when the input is not text, incoming values are dropped.
 */
using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.AssignerLib;

/// <summary>
/// This assigner function allows setting and presenting strings, and passes text received from the displays to an optional action.
/// </summary>
public class TextAssignerFunction : AssignerFunction
{
    private readonly Action<string>? m_textAction;

    public TextAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, ValueEventArgs initialValue)
        : base(name, regularity, regular, index, DisplayAs.EightCharString, initialValue, inputValid: InputValidity.Valid, outputValid: OutputValidity.Valid)
    {
    }

    public TextAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, ValueEventArgs initialValue, Action<string> newTextAction) :
        this(name, regularity, regular, index, initialValue)
    {
        // Set after the chained constructor has run, so the base function is set up before the
        // callback exists.
        m_textAction = newTextAction;
    }

    public void SendValue(string textValue)
    {
        SendToDisplays(new TextValueEventArgs(textValue));
    }

    protected internal override void Input(ValueEventArgs e)
    {
        if (e is TextValueEventArgs txtArgs)
        {
            m_textAction?.Invoke(txtArgs.TxtValue);
        }
    }
}
