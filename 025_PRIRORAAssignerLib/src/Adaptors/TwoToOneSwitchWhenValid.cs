/*
 * Makes the On function's output validity choose the active function: a prepare from the On
 * function reporting Valid activates it, and any other validity activates the off function. No
 * input lock, output lock or on/off mapping is passed to the base.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Adaptors
{
    public class TwoToOneSwitchWhenValid : TwoToOneSwitchBase
    {
        public TwoToOneSwitchWhenValid(FunctionId offOriginalFunctionId, FunctionId onOriginalFunctionId,
                                       FunctionId combinedFunctionId, string[] combinedFunctionLegends = null, FunctionType? pullLegendsFrom = null, FunctionType? pullColourFrom = null)
            : base(offOriginalFunctionId, onOriginalFunctionId, combinedFunctionId, 
            combinedFunctionLegends, pullLegendsFrom, pullColourFrom)
        {
        }

        protected override void UpdateActiveFunctionOnControlPrepareDataChanged(FunctionType functionType, PrepareEventArgs prepareData)
        {
            if (functionType == FunctionType.OnFunction)   // Only look at on signal prepares, and base on those
            {
                var onValid = (prepareData.OutputValid == OutputValidity.Valid);
                SetActiveFunction(onValid);
            }
        }
    }
}
