using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// Shows a fixed string, in a fixed colour, on the displays of the controls it is assigned to.
    /// The alternate string goes after it in the same string list, so a display can pick the one
    /// that fits, as it does with legends.
    /// </summary>
    public partial class DisplayFunction
    {
        public DisplayFunction(FunctionId functionId, string displayString,
            string altDisplayString = null, LedColourType baseColour = LedColourType.Green)
            : base(functionId, DisplayAs.StringList, MakeDisplayValue(displayString, altDisplayString),
                InputValidity.Disabled, OutputValidity.Valid, DisplayUnits.None, baseColour, true)
        {
            AddLegends(s_legends);
        }

        private static StringListValueEventArgs MakeDisplayValue(string displayString, string altDisplayString)
        {
            var strings = new List<string> { displayString };
            if (altDisplayString != null)
            {
                strings.Add(altDisplayString);
            }
            return new StringListValueEventArgs(strings);
        }
    }
}
