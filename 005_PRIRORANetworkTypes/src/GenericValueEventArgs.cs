/*
 * Carries an arbitrary object inside a protobuf or data-contract message by holding it as a
 * BinaryFormatter byte array, which is the only member that is serialized. The Value setter
 * serializes at once and keeps the live object next to the bytes. The getter deserializes lazily
 * from the bytes on the first read and caches the result, so an instance received from the network
 * pays the deserialization cost only once.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using ProtoBuf;

using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Wrapper message type for any user object 
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class GenericValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private byte[] m_Data; //if this is changed to something not supported by ProtoBuff, do a custom fix in the CustomNewtonDataSerializer.

        /// <summary>
        /// Cache of the deserialized object. It is not serialized, so it is null on a freshly
        /// received instance until Value is first read.
        /// </summary>
        private object m_Value;

        /// <summary>
        /// GenericValeEventArgs's object Value.
        /// On set: Serialized & stored as byte array
        /// On get: returns Value
        /// </summary>
        public object Value
        {
            get
            {
                // Missing or empty bytes mean no value. This covers the parameterless
                // constructor's empty array and a null assignment.
                if (m_Data == null || m_Data.Length == 0)
                {
                    return null;
                }
                if (m_Value != null)
                {
                    return m_Value;
                }
                try
                {
                    IFormatter formatter = new BinaryFormatter();
                    using (var ms = new MemoryStream(m_Data, false))
                    {
                        m_Value = formatter.Deserialize(ms);
                    }
                    return m_Value;
                }
                catch (Exception ex)
                {
                   throw new InvalidOperationException("GenericValueEventArgs Deserialize error.", ex);
                }
            }
            set
            {
                // Because the bytes are cleared first, a Serialize failure leaves m_Data null, and
                // the getter then returns null even though m_Value was assigned.
                m_Data = null;

                if (value == null)
                {
                    m_Value = null;
                    return;
                }

                m_Value = value;
                try
                {
                    IFormatter formatter = new BinaryFormatter();
                    using (var ms = new MemoryStream())
                    {
                        formatter.Serialize(ms, value);
                        // ToArray copies only the bytes written, not the stream's spare buffer
                        // capacity.
                        m_Data = ms.ToArray();
                    }
                }
                catch (Exception ex)
                {
                   throw new InvalidOperationException("GenericValueEventArgs Serialize error.", ex);
                }

            }
        }

        public override string ToString()
        {
            return base.ToString() + " " + ToDisplayString();
        }
        public override string ToDisplayString()
        {
            // On a received instance the first read here may deserialize; the second read reuses
            // the cached object.
            if (Value != null)
            {
                return Value.ToString();
            }
            else
            {
                return "NULL";
            }
        }

        public GenericValueEventArgs()
        {
            // The getter treats this empty array the same as null and returns null.
            m_Data = Array.Empty<byte>();
        }

        public GenericValueEventArgs(object value)
        {
            Value = value;
        }
    }
}
