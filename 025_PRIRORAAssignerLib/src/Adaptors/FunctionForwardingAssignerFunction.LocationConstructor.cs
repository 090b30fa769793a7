using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Adaptors
{
    public partial class FunctionForwardingAssignerFunction<TSelectionValueEventArgs>
    {
        /// <summary>
        /// The selector and the switched functions are looked for at the locations given.
        /// </summary>
        public FunctionForwardingAssignerFunction(FunctionId functionId,
                                                  FunctionId selectorFunctionId, AssignerFunctionLocation selectorFunctionLocation,
                                                  ValueEventArgsToIndex valueEventArgsToIndex,
                                                  AssignerFunctionLocation switchedFunctionsLocation, params FunctionId[] switchedFunctionsIds) :
            this(functionId,
                 new NetworkFunctionId(selectorFunctionId, location: selectorFunctionLocation),
                 valueEventArgsToIndex,
                 switchedFunctionsIds.Select(id => (FunctionId)new NetworkFunctionId(id, location: switchedFunctionsLocation)).ToArray())
        {
        }
    }
}
