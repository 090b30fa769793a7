using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace PRIRORA.TalbeVik
{
    /// <summary>
    /// Named, typed values passed to every init step.
    /// </summary>
    public class InitParameters
    {
        readonly Dictionary<string, IHasInitParameterValue> m_parameters = new Dictionary<string, IHasInitParameterValue>();

        public void AddParameter<T>(string name, T parameter)
        {
            // Adding an existing name replaces the earlier value and its type.
            m_parameters[name] = new InitParameter<T>(parameter);
        }

        /// <summary>
        /// Finds parameter with key <paramref name="name"/> and tries to cast to the type given as the method's
        /// type argument (<typeparamref name="T"/>).
        /// 
        /// If parameter is not from of given type, an InvalidCastException is thrown.
        /// </summary>
        public bool TryGetParameter<T>(string name, out T value)
        {
            IHasInitParameterValue parameter;

            if (m_parameters.TryGetValue(name, out parameter))
            {
                try
                {
                    value = parameter.GetValue<T>();
                }
                catch (InvalidCastException)
                {
                    // Rethrown with the parameter name and both types so the failing lookup can be
                    // found.
                    throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture, "Cannot get parameter {0} of type {1} as type {2}", name, parameter.GetValueType(), typeof (T)));
                }

                return true;
            }

            value = default(T);
            return false;
        }

        public void Print(StringBuilder stringBuilder)
        {
            foreach (var entry in m_parameters)
            {
                stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}: ({1}) {2}", entry.Key, entry.Value.GetValueType(), entry.Value.GetValueString()).AppendLine();
            }
        }
    }
}
