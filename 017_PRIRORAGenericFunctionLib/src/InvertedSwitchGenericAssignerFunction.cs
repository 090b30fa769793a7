/*
 * Makes a switch assigner react the opposite way to its input. AssignerAction swaps On and Off
 * before the SwitchGenericAssignerFunction base acts on them, and GetLinkedInputValue swaps the
 * On/Off value the base derives from a linked function. The constructor also sets the LED states
 * after the base constructor has run. Switch values other than On and Off, and inputs that are not
 * SwitchValueEventArgs, go through both overrides unchanged.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Allow a SwitchGenericAssignerFunction to be inverted 
    /// </summary>
    public class InvertedSwitchGenericAssignerFunction : SwitchGenericAssignerFunction
    {
        public InvertedSwitchGenericAssignerFunction(
            FunctionId functionId,
            string[] legends,
            GenericFunction genFunc)
                : base(functionId, legends, genFunc)
        {
            // This body runs after the base constructor, so these LED states replace any that the
            // base set up.
            SetLedStates(SwitchGenericAssignerFunction.s_defaultOffLedValue, SwitchGenericAssignerFunction.s_defaultOnLedValue, null);
        }

        public InvertedSwitchGenericAssignerFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            string[] legends,
            GenericFunction genFunc)
                : this(new FunctionId(name, regularity, regular, index), legends, genFunc) { }

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            // Starts as the untouched input, so anything not matched below is forwarded to the
            // base as it is.
            ValueEventArgs valEventArgs = linkedRawInputVal;

            if(linkedRawInputVal is SwitchValueEventArgs switchValEventArgs)
            {
                if(switchValEventArgs.SwitchValue == SwitchEventType.Off)
                {
                    valEventArgs = SwitchValueEventArgs.On;
                }
                else if(switchValEventArgs.SwitchValue == SwitchEventType.On)
                {
                    valEventArgs = SwitchValueEventArgs.Off;
                }
            }

            // The base does the switching with the swapped value and assigns ignoreAction.
            return base.AssignerAction(currentDisplayValue, currentUngroupedValue, valEventArgs, out ignoreAction);
        }

        protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue, ValueEventArgs inputFunctionNewDisplayValue, ValueEventArgs inputFunctionNewUngroupedValue, ValueEventArgs rawInputValue)
        {
            ValueEventArgs resultVal;
            
            // A raw input that is exactly the On or Off value is returned as is, without calling
            // the base and without inversion. Every other input goes to the base, and only an On
            // or Off result is flipped; for example, a base result of On comes back as Off.
            if(rawInputValue is SwitchValueEventArgs switchValEventArgs && (switchValEventArgs == SwitchValueEventArgs.On || switchValEventArgs == SwitchValueEventArgs.Off))
            {
                resultVal = switchValEventArgs == SwitchValueEventArgs.On ? SwitchValueEventArgs.On : SwitchValueEventArgs.Off;
            }
            else if((resultVal = base.GetLinkedInputValue(inputFunctionPreviousDisplayValue, inputFunctionNewDisplayValue, inputFunctionNewUngroupedValue, rawInputValue)) is SwitchValueEventArgs resultSwitchValEventArgs)
            {
                if(resultSwitchValEventArgs.SwitchValue == SwitchEventType.On)
                {
                    resultVal = SwitchValueEventArgs.Off;
                }
                else if(resultSwitchValEventArgs.SwitchValue == SwitchEventType.Off)
                {
                    resultVal = SwitchValueEventArgs.On;
                }
            }
            
            return resultVal;
        }
    }
}
