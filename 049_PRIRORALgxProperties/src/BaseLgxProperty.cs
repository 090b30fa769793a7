using System;
using System.Diagnostics;
using System.IO;
using ProtoBuf;
using ProtoBuf.Meta;
using PRIRORA.Severity;

namespace PRIRORA.LgxProperties
{
    /// <summary>
    /// A value that a connected GUI reads, watches and asks to set. Id is the hash of the
    /// property's view model path; it travels as the message destination, so the protobuf payload
    /// holds the value alone.
    /// </summary>
    public abstract class BaseLgxProperty
    {
        /// <summary>
        /// Raised for every property whose value is to go to its listeners: on each change, and on
        /// each set that asks to transmit always. The sender is the property.
        /// </summary>
        public static event EventHandler ChangeNotified;

        /// <summary>
        /// Raised when the stored value changes; setting an equal value raises nothing.
        /// </summary>
        public event EventHandler PropertyChanged;

        public long Id { get; set; }

        public byte[] SerializeThis()
        {
            using (var ms = new MemoryStream())
            {
                Serializer.NonGeneric.Serialize(ms, this);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Reads a value a remote has sent for this property and passes it to the property's
        /// RequestSetDelegate, which decides whether and how it is applied. The stored value is
        /// left as it is.
        /// </summary>
        public void DeserializeThis(Stream stream)
        {
            var received = (BaseLgxProperty)RuntimeTypeModel.Default.Deserialize(stream, null, GetType());
            RequestSet(received);
        }

        /// <summary>
        /// Sets the value without knowing its type; see TransmitOverNetwork for the second argument.
        /// </summary>
        public abstract void SetValue(object newValue, bool transmitAlways);

        public abstract string GetDiagValueString();

        /// <summary>
        /// Hands the value held by <paramref name="received"/>, a fresh instance of this type, to
        /// the RequestSetDelegate.
        /// </summary>
        protected abstract void RequestSet(BaseLgxProperty received);

        protected void OnValueSet(bool changed, bool transmitAlways)
        {
            if (changed)
            {
                PropertyChanged?.Invoke(this, EventArgs.Empty);
            }
            if (changed || transmitAlways)
            {
                ChangeNotified?.Invoke(this, EventArgs.Empty);
            }
        }

        protected void TraceNoRequestSetDelegate(string requestedValue)
        {
            s_trace.TraceEvent(TraceEventType.Warning, 0, $"Property {Id} has no RequestSetDelegate; ignoring requested value [{requestedValue}]");
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("LgxProperty", SourceLevels.Information);
    }
}
