/*
 * A placeholder assigner with no LED and the single legend "NoFn". It accepts any input and output
 * validity, and every action is marked as ignored while the current ungrouped value is returned
 * unchanged.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    ///  A dummy generic function, doesn't do anything
    /// </summary>
    public class NoGenericAssignerFunction : GenericAssignerFunction
    {
        public NoGenericAssignerFunction(
            FunctionId functionId,
            GenericFunction genFunc)
            : base(
                functionId,
                DisplayAs.DisplayAsNoLed,
                new[] { "NoFn" },
                genFunc,
                DisplayUnits.DisplayUnitsText)
        {
            // Marking any input and output as valid lets it be assigned wherever it is needed.
            SetInputValidity(InputValidity.InputValidityAny, true);
            SetOutputValidity(OutputValidity.OutputValidityAny, true);
        }
        public NoGenericAssignerFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            GenericFunction genFunc)
            : this(new FunctionId(name, regularity, regular, index), genFunc)
        {
        }

        public override ValueEventArgs AssignerAction(
            ValueEventArgs currentDisplayValue,
            ValueEventArgs currentUngroupedValue,
            ValueEventArgs linkedRawInputVal,
            out bool ignoreAction)
        {
            // Setting ignoreAction while returning the existing ungrouped value leaves the state
            // exactly as it was.
            ignoreAction = true;
            return currentUngroupedValue;
        }
    }
}
