/*
 * Display-only function for lists of strings: it is created with input disabled, its Input
 * override discards whatever arrives, and SendValue wraps a list of strings and sends it to the
 * displays. The name-based constructor takes legends as params and delegates to the FunctionId
 * constructor, which adds them only when the array is not null.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib;

/// <summary>
/// This assigner function shows string lists on a SSP string list display.
/// </summary>
public class ReadonlyStringListAssignerFunction : AssignerFunction
{
    public ReadonlyStringListAssignerFunction(FunctionId functionId, StringListValueEventArgs? initialValue = null, string[]? legends = null)
        : base(functionId, DisplayAs.StringList, initialValue, inputValid: InputValidity.Disabled, outputValid: OutputValidity.Valid)
    {
        if (legends is not null)
        {
            AddLegends(legends);
        }
    }

    public ReadonlyStringListAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, StringListValueEventArgs? initialValue = null, params string[]? legends)
        : this(new FunctionId(name, regularity, regular, index), initialValue, legends)
    {
    }

    protected internal override void Input(ValueEventArgs e)
    {
        // Nothing to do here.
    }

    public void SendValue(List<string> newStringList)
    {
        SendToDisplays(new StringListValueEventArgs(newStringList));
    }
}
