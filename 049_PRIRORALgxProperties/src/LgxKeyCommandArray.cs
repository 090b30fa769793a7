using System;
using ProtoBuf;
using PRIRORA.NetworkTypes;

namespace PRIRORA.LgxProperties
{
    /// <summary>
    /// An array of key commands (modifiers with Mac and PC scan codes). On the wire it is the
    /// message with the repeated field 1, m_value.
    /// </summary>
    [ProtoContract]
    public class LgxKeyCommandArray : LgxPropertyArray<KeyCommand>
    {
        [ProtoMember(1)]
        private KeyCommand[] m_value = Array.Empty<KeyCommand>();

        protected override KeyCommand[] Values
        {
            get => m_value;
            set => m_value = value;
        }
    }
}
