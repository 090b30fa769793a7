using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

//
// Generic function to set and get the current DAW
//
//

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    /// <summary>
    /// Lets the user pick the active DAW instance. Its state is kept in console storage, and the
    /// entry names can be replaced at run time.
    /// </summary>
    public class DawSelectionFunction : EnumGenericFunction<ConfiguredDawInstance>
    {
        public DawSelectionFunction(string name, AssignerRegularity regularity, int regular, int index, EnumValueEventArgs<ConfiguredDawInstance> initValue,
                                    IReadOnlyList<ConfiguredDawInstance> validEntries = null)
            : base(initValue, validEntries)
        {
            SetFunctions(new CustomEntryNamesEnumGenericAssignerFunction<ConfiguredDawInstance>(new FunctionId(name, regularity, regular, index),
                                                                                                s_legends, this, DisplayAs.EncoderDotMultiCutePercent), new ConsoleStorageGenericStorage(this),
                         new NoGenericGrouping(this));
        }

        private static readonly string[] s_legends =
        {
            "DwSl",
            "Select DAW"
        };

        /// <summary>
        /// Nothing is pushed to hardware. The selected value only lives in the function, and the
        /// assigner reads it from there.
        /// </summary>
        protected override void UpdateHardware()
        {
            // Ignore it - this is from the UI - if we want it to actually do something then
            // we should pass the request on down to the end hardware - in our case the assigner itself
        }

        /// <summary>
        /// Null unless SetFunctions was given the custom-names function, which the constructor
        /// always does.
        /// </summary>
        private CustomEntryNamesEnumGenericAssignerFunction<ConfiguredDawInstance> EnumFunction => GenericAssignerFunction as CustomEntryNamesEnumGenericAssignerFunction<ConfiguredDawInstance>;

        /// <summary>
        /// Replaces the names shown for the listed instances, for example user-given DAW names.
        /// </summary>
        public void SetConfiguredDawInstanceNames(Dictionary<ConfiguredDawInstance, string> entriesAndNames)
        {
            EnumFunction.SetCustomEntryNames(entriesAndNames);
        }
    }
}
