/*
 * Abstract generic function whose value is a FunctionId. It offers a shared value built from
 * CommonFunctionIds.NoFunctionId and a typed view of the current id.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public abstract class FunctionIdGenericFunction : GenericFunction
    {
        public static readonly FunctionIdValueEventArgs NoFunctionValue = new FunctionIdValueEventArgs(CommonFunctionIds.NoFunctionId);

        protected FunctionIdGenericFunction(FunctionIdValueEventArgs initValue)
            : base(initValue, false)
        { }

        /// <summary>
        /// Throws InvalidCastException if CurrentValue is not a FunctionIdValueEventArgs.
        /// </summary>
        public new FunctionId CurrentFunctionIdValue => ((FunctionIdValueEventArgs)CurrentValue).FunctionId;
    }
}
