/*
 * Extension that maps a sequence of generic functions to their assigner functions.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public static class GenericFunctionHelpers
    {
        public static IEnumerable<GenericAssignerFunction> GenericAssignerFunctions(this IEnumerable<GenericFunction> genericFunctions)
        {
            // Deferred Select: it yields null for any function whose SetFunctions has not yet run.
            return genericFunctions.Select(genericFunction => genericFunction.GenericAssignerFunction);
        }
    }
}
