/*
 * Base for event args that expose the input data which input actions are matched against.
 */
using System;
using PRIRORA.NetworkTypes.InputActionLib;

namespace PRIRORA.TalbeVik.InputActionLib
{
    public abstract class InputDataEventArgs : EventArgs, ISpecifiesInputActionData
    {
        public abstract IInputActionData Data { get; }
    }
}
