/*
 * Gives typed, type-query and string access to one init parameter's value.
 */
using System;
using PRIRORA.Severity;

namespace PRIRORA.TalbeVik
{
    internal interface IHasInitParameterValue
    {
        T GetValue<T>();

        Type GetValueType();

        string GetValueString();
    }
}
