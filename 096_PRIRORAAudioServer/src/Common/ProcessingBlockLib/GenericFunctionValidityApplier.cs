using PRIRORA.GenericFunctionLib;

namespace PRIRORA.AudioServer.Common.ProcessingBlockLib
{
    public static class GenericFunctionValidityApplier
    {
        /// <summary>
        /// Marks the function valid or not: a function that applies external validity itself does
        /// so (keeping its own overrides); any other sets its control's validity.
        /// </summary>
        public static void SetValidity(GenericFunction genericFunction, bool valid)
        {
            if (genericFunction is IAppliesValidity appliesValidity)
            {
                appliesValidity.ApplyExternalValidity(valid);
            }
            else
            {
                genericFunction.GenericAssignerFunction.SetValidity(valid);
            }
        }
    }
}
