/*
 * Pairs assigner functions from two sequences so that each becomes the other's action-link
 * partner, and clears those pairings again. LinkWith and Unlink both filter through
 * AllActionLinkable, so functions that do not implement IActionLinkable are skipped.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
    public static class ActionLink
    {
        public static void LinkWith(this IEnumerable<GenericAssignerFunction> leftFunctions, IEnumerable<GenericAssignerFunction> rightFunctions)
        {
            // Zip pairs the filtered lists by position and stops at the shorter one: with three
            // linkable functions on the left and two on the right, the third left function keeps
            // whatever partner it had.
            foreach (var a in leftFunctions.AllActionLinkable().Zip(rightFunctions.AllActionLinkable(), (left, right) => new { left, right }))
            {
                (a.left as IActionLinkable).LinkedPartner = a.right;
                (a.right as IActionLinkable).LinkedPartner = a.left;
            }
        }

        public static void Unlink(this IEnumerable<GenericAssignerFunction> assignerFunctions)
        {
            // Only the listed functions are cleared; a partner outside this sequence still points
            // back at them.
            foreach (var func in assignerFunctions.AllActionLinkable())
            {
                (func as IActionLinkable).LinkedPartner = null;
            }
        }

        public static IEnumerable<GenericAssignerFunction> AllActionLinkable(this IEnumerable<GenericAssignerFunction> assignerFunctions)
        {
            return assignerFunctions.Where(func => func is IActionLinkable);
        }

    }
}
