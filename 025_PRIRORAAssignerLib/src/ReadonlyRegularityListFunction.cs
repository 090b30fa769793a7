/*
 * Display-only function for a list of regularities: it is created with input disabled, its Input
 * override ignores whatever arrives, and SendValue wraps a list of regularities in event args and
 * pushes it to the displays. The name-based constructor builds a FunctionId and delegates to the
 * id-based one, so legends are added in one place.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib;

/// <summary>
/// This assigner function shows regularity lists on a SSP regularity list display.
/// </summary>
public class ReadonlyRegularityListFunction : AssignerFunction
{
    public ReadonlyRegularityListFunction(FunctionId functionId, RegularityListValueEventArgs? initialValue = null, string[]? legends = null)
        : base(functionId, DisplayAs.RegularityList, initialValue, inputValid: InputValidity.Disabled, outputValid: OutputValidity.Valid)
    {
        if (legends is not null)
        {
            AddLegends(legends);
        }
    }

    public ReadonlyRegularityListFunction(string name, AssignerRegularity regularity, int regular, int index, RegularityListValueEventArgs? initialValue = null, string[]? legends = null)
        : this(new FunctionId(name, regularity, regular, index), initialValue, legends)
    {
    }

    protected internal override void Input(ValueEventArgs e)
    {
        // Nothing to do here.
    }

    public void SendValue(List<AssignerRegularity> newRegularityList)
    {
        SendToDisplays(new RegularityListValueEventArgs(newRegularityList));
    }
}
