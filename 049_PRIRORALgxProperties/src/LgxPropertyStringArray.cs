using System;
using ProtoBuf;

namespace PRIRORA.LgxProperties
{
    /// <summary>
    /// An array of strings. On the wire it is the message with the repeated field 1, m_value.
    /// </summary>
    [ProtoContract]
    public class LgxPropertyStringArray : LgxPropertyArray<string>
    {
        [ProtoMember(1)]
        private string[] m_value = Array.Empty<string>();

        protected override string[] Values
        {
            get => m_value;
            set => m_value = value;
        }
    }
}
