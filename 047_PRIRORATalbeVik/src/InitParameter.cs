/*
 * Wraps one typed init value so that it can be read back only as exactly its stored type.
 */
using System;
using System.Globalization;

namespace PRIRORA.TalbeVik
{
    internal class InitParameter<TActual> : IHasInitParameterValue
    {
        readonly TActual m_value;

        public InitParameter(TActual value)
        {
            m_value = value;
        }

        public TRequested GetValue<TRequested>()
        {
            // Generic classes are invariant, so this cast succeeds only when TRequested equals
            // TActual: an int read as long, or a string read as object, throws.
            var requestedParameter = this as InitParameter<TRequested>;

            if (requestedParameter != null)
            {
                return requestedParameter.m_value;
            }

            throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture, "Cannot cast from type {0} to {1}", typeof(TActual), typeof (TRequested)));
        }

        public Type GetValueType()
        {
            return m_value.GetType();
        }

        public string GetValueString()
        {
            return m_value.ToString();
        }
    }
}
