/*
 * AssignerVariable uses this function on its Remote side. It is created valid for both input and
 * output, and it raises Action with each GenericValueEventArgs input cast to T, ignoring other
 * event types.
 */
using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.AssignerLib
{
    internal class AssignerVariableFunction<T> : AssignerFunction
    {
        public event Action<T> Action;

        public AssignerVariableFunction(string name, int regular, AssignerRegularity regularity, int index)
            : base(name, regularity, regular, index,
                DisplayAs.InputDisplaysOutput, null, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.Boolean, LedColourType.Mono, true)
        {
        }

        protected internal override void Input(ValueEventArgs e)
        {
            GenericValueEventArgs genericValue = e as GenericValueEventArgs;
            if (genericValue != null)
            {
                Action?.Invoke((T)genericValue.Value);
            }
        }
    }
}
