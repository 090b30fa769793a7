using System;
using ProtoBuf;

namespace PRIRORA.LgxProperties
{
    /// <summary>
    /// An array of values of the enum TEnum. On the wire it is the message with the repeated
    /// field 1, m_value.
    /// </summary>
    [ProtoContract]
    public class LgxPropertyEnumArray<TEnum> : LgxPropertyArray<TEnum> where TEnum : struct
    {
        [ProtoMember(1)]
        private TEnum[] m_value = Array.Empty<TEnum>();

        protected override TEnum[] Values
        {
            get => m_value;
            set => m_value = value;
        }
    }
}
