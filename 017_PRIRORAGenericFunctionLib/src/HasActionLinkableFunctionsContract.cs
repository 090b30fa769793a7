/*
 * Code Contracts class bound to IHasActionLinkableFunctions through ContractClassFor; its
 * ActionLinkableFunctions getter returns an empty sequence.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using System.Diagnostics.Contracts;
using System.Linq;

namespace PRIRORA.GenericFunctionLib
{
    [ContractClassFor(typeof(IHasActionLinkableFunctions))]
    abstract class HasActionLinkableFunctionsContract : IHasActionLinkableFunctions
    {
        public IEnumerable<GenericAssignerFunction> ActionLinkableFunctions { get { return Enumerable.Empty<GenericAssignerFunction>(); } }
    }
}
