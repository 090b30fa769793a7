using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.LgxProperties
{
    /// <summary>
    /// What the array properties share. Each array type declares its own protobuf field 1,
    /// m_value, and exposes it through Values; the value is never null, an empty array stands for
    /// none.
    /// </summary>
    public abstract class LgxPropertyArray<T> : BaseLgxProperty
    {
        private readonly object m_valueLock = new object();

        protected abstract T[] Values { get; set; }

        /// <summary>
        /// Called with the array a remote asks this property to take. Without it such requests are
        /// ignored.
        /// </summary>
        public Action<T[]> RequestSetDelegate { get; set; }

        public T[] GetValue()
        {
            lock (m_valueLock)
            {
                return Values;
            }
        }

        /// <param name="newValue">The entries to store, in order; null stores an empty array.</param>
        /// <param name="extendArray">True sends the array to the listeners even when its entries
        /// equal the stored ones.</param>
        public void SetValue(IEnumerable<T> newValue, bool extendArray = false)
        {
            T[] newArray = newValue?.ToArray() ?? Array.Empty<T>();
            bool changed;
            lock (m_valueLock)
            {
                changed = !Values.SequenceEqual(newArray);
                Values = newArray;
            }
            OnValueSet(changed, extendArray);
        }

        public override void SetValue(object newValue, bool transmitAlways)
        {
            SetValue((IEnumerable<T>)newValue, transmitAlways);
        }

        public override string GetDiagValueString()
        {
            return GetValue().AsString(separator: ", ");
        }

        protected override void RequestSet(BaseLgxProperty received)
        {
            T[] requestedValue = ((LgxPropertyArray<T>)received).Values;
            var requestSetDelegate = RequestSetDelegate;
            if (requestSetDelegate != null)
            {
                requestSetDelegate(requestedValue);
            }
            else
            {
                TraceNoRequestSetDelegate(requestedValue.AsString(separator: ", "));
            }
        }
    }
}
