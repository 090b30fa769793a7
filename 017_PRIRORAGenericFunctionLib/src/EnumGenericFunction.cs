/*
 * Abstract generic function over an enum value that can be limited to a set of valid entries.
 * RestrictValue lets every value through while no set is given, and otherwise replaces an entry
 * outside the set with the initial value. UpdateValidEnumEntries swaps the set, re-prepares the
 * assigner without a display refresh, then sets the value again under the new set.
 */
using System;
using System.Collections.Generic;

using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;
using PRIRORA.Severity;
using System.Linq;

namespace PRIRORA.GenericFunctionLib
{
    public abstract class EnumGenericFunction<TEnum> : GenericFunction where TEnum : struct
    {
        /// <summary>
        /// Null means no restriction; the constructor copies the given sequence into its own array.
        /// </summary>
        private TEnum[] m_validEntries;

        protected EnumGenericFunction(EnumValueEventArgs<TEnum> initValue, IEnumerable<TEnum> validEntries = null, bool excludeFromLinking = false)
            : base(initValue, excludeFromLinking)
        {
            if (validEntries != null)
            {
                m_validEntries = validEntries.ToArray();
            }
        }

        protected internal TEnum[] ValidEntries => m_validEntries;

        public new EnumValueEventArgs<TEnum> CurrentEnumValue => (EnumValueEventArgs<TEnum>)CurrentValue;

        protected override ValueEventArgs RestrictValue(ValueEventArgs requestedVal)
        {
            ValueEventArgs ret;
            if (m_validEntries == null)
            {
                ret = requestedVal;
            }
            else
            {
                if (!(requestedVal is EnumValueEventArgs<TEnum> enumValue))
                {
                    // With a set present, a value of another type cannot be checked and is
                    // rejected with an exception rather than passed through.
                    throw new ArgumentException("requestedVal isn't an appropriate EnumValueEventArgs. Can't check if it needs to be restricted.");
                }
                else if (m_validEntries.Contains(enumValue.EnumValue))
                {
                    ret = requestedVal;
                }
                else
                {
                    // Example: with valid entries {A, B}, a request for C returns InitValue
                    // instead.
                    ret = InitValue;
                }
            }
            return ret;
        }

        public void UpdateValidEnumEntries(TEnum[] newValidEntries, TEnum? newDisplayValue = null)
        {
            // Stored as given without a copy; passing null lifts the restriction.
            m_validEntries = newValidEntries;
            GenericAssignerFunction.PrepareAgainNoDisplay();

            // With no new display value, the current value is set again, so it goes through value
            // setting once more under the new entries.
            SetValue(
                newDisplayValue == null
                    ? CurrentValueForSetValue
                    : new EnumValueEventArgs<TEnum>(newDisplayValue.Value), false, FunctionNewValueOrigin.Unknown);
        }
    }

    internal static class EnumGenericAssignerFunctionTrace
    {
        public static SeverityTraceSource s_trace = new SeverityTraceSource("EnumGenericAssignerFunction");
    }
}
