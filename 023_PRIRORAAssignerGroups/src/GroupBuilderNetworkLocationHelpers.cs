/*
 * Adds extension methods that build network function and control ids for a group. Any regularity,
 * regular or index left null is taken from the group's own id, and the location defaults to
 * Unknown.
 */
using System;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    public static class GroupBuilderNetworkLocationHelpers
    {

        public static FunctionGroup AddFunction(this FunctionGroup functionGroup, string functionName,
            AssignerRegularity? regularity = null, int? regular = null,
            int? index = null,
             AssignerFunctionLocation location = AssignerFunctionLocation.Unknown)
        {
            // For example, on a group whose id has regular 3 and index 1, AddFunction("Gain") adds
            // "Gain" with regular 3, index 1 and the group's regularity.
            functionGroup.AddFunction(
                new NetworkFunctionId(functionName, regularity ?? functionGroup.Id.Regularity,
                    regular ?? functionGroup.Id.Regular,index ?? functionGroup.Id.Index, location));
               
            // Returns the same group so calls can be chained.
            return functionGroup;
        }

        /// <summary>
        /// Adds the same resolved id twice, so the function occupies two consecutive entries. Here
        /// the location is required, unlike the overload without it.
        /// </summary>
        public static FunctionGroup AddFunctionTwice(this FunctionGroup functionGroup, string functionName,
            AssignerFunctionLocation location, 
            AssignerRegularity? regularity = null, int? regular = null,
            int? index = null)
        {
            functionGroup.AddFunction(functionName, regularity, regular, index, location);
            return functionGroup.AddFunction(functionName, regularity, regular, index, location);
        }
        public static ControlGroup AddControl(this ControlGroup controlGroup, string controlName,
            AssignerRegularity? regularity = null, int? regular = null,
            int? index = null,
            AssignerControlLocation location = AssignerControlLocation.Unknown)
        {
            // Null parts are filled from the control group's id in the same way as AddFunction.
            controlGroup.AddControl(
                new NetworkControlId(controlName, regularity ?? controlGroup.Id.Regularity,
                    regular ?? controlGroup.Id.Regular, index ?? controlGroup.Id.Index,location));

            return controlGroup;
        }
    }
}
