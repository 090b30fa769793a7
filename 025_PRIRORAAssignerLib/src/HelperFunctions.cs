/*
 * Copies a source's prepare data onto an assigner function, with flags choosing whether legends,
 * base colour and each validity are copied.
 */
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public static class HelperFunctions
    {
        public static void PassOnPrepareData(PrepareEventArgs e, AssignerFunction func, bool passOnLegends = false, bool passOnBaseColour = true, bool passOnOutputValidity = true, bool passOnInputValidity = true)
        {
            if (passOnInputValidity)
            {
                func.SetInputValidity(e.InputValid, false);
            }
            if (passOnOutputValidity)
            {
                func.SetOutputValidity(e.OutputValid, false);
            }
            func.SetDisplayUnits(e.DisplayUnits, false);
            if (passOnBaseColour)
            {
                func.SetBaseColour(e.BaseColour, false);
            }
            if (passOnLegends)
            {
                func.ReplaceLegends(e.Legends?.ToArray(), false);
            }
            // Every setter above gets false, and this one call follows them; display units are
            // copied unconditionally, legends as a new array with null kept null.
            func.PrepareAgainNoDisplay();
        }
    }
}
