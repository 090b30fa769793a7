using System;
using ProtoBuf;

namespace PRIRORA.LgxProperties
{
    /// <summary>
    /// An array of integers. On the wire it is the message with the repeated field 1, m_value.
    /// </summary>
    [ProtoContract]
    public class LgxPropertyIntArray : LgxPropertyArray<int>
    {
        [ProtoMember(1)]
        private int[] m_value = Array.Empty<int>();

        protected override int[] Values
        {
            get => m_value;
            set => m_value = value;
        }
    }
}
