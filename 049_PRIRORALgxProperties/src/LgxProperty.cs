using System;
using System.Collections.Generic;
using ProtoBuf;

namespace PRIRORA.LgxProperties
{
    /// <summary>
    /// A single value of type T. On the wire it is the message with field 1, m_value.
    /// </summary>
    [ProtoContract]
    public class LgxProperty<T> : BaseLgxProperty
    {
        [ProtoMember(1)]
        private T m_value;

        private readonly object m_valueLock = new object();

        public LgxProperty()
        {
        }

        public LgxProperty(T initialValue)
        {
            m_value = initialValue;
        }

        /// <summary>
        /// Called with the value a remote asks this property to take. Without it such requests are
        /// ignored.
        /// </summary>
        public Action<T> RequestSetDelegate { get; set; }

        public T GetValue()
        {
            lock (m_valueLock)
            {
                return m_value;
            }
        }

        /// <param name="newValue">The value to store.</param>
        /// <param name="transmitAlways">True sends the value to the listeners even when it equals
        /// the stored one.</param>
        public void SetValue(T newValue, bool transmitAlways = false)
        {
            bool changed;
            lock (m_valueLock)
            {
                changed = !EqualityComparer<T>.Default.Equals(m_value, newValue);
                m_value = newValue;
            }
            OnValueSet(changed, transmitAlways);
        }

        public override void SetValue(object newValue, bool transmitAlways)
        {
            SetValue((T)newValue, transmitAlways);
        }

        public override string GetDiagValueString()
        {
            return GetValue()?.ToString() ?? "null";
        }

        protected override void RequestSet(BaseLgxProperty received)
        {
            T requestedValue = ((LgxProperty<T>)received).m_value;
            var requestSetDelegate = RequestSetDelegate;
            if (requestSetDelegate != null)
            {
                requestSetDelegate(requestedValue);
            }
            else
            {
                TraceNoRequestSetDelegate(requestedValue?.ToString() ?? "null");
            }
        }
    }
}
