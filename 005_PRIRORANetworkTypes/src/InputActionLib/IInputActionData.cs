/*
 * Input action data is a comparable sequence of numbers, and ISpecifiesInputActionData exposes one
 * such item.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.NetworkTypes.InputActionLib
{
    public interface IInputActionData : IComparable
    {
        IEnumerable<int> Numbers { get; }
    }

    public interface ISpecifiesInputActionData
    {
        IInputActionData Data { get; }
    }
}
