/*
 * Message holding a set of ints. It stores the set passed to the constructor; the parameterless
 * constructor supplies an empty set instead.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

using ProtoBuf;

using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class IntHashSetValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private HashSet<int> m_intHashSetValue;
        public HashSet<int> IntHashSetValue => m_intHashSetValue;

        public IntHashSetValueEventArgs(HashSet<int> intHashSetValue)
        {
            m_intHashSetValue = intHashSetValue;
        }

        public IntHashSetValueEventArgs()
        {
            m_intHashSetValue = new HashSet<int>();
        }

        public override string ToString()
        {
            return base.ToString() + " " + IntHashSetValue.AsString();
        }

        public override string ToDisplayString()
        {
            StringBuilder sb = new StringBuilder();
            // Follows the set's enumeration order, which is not sorted. A set holding 3 and 5 may
            // give "3 5 " with a trailing space, and an empty set gives "".
            foreach (int value in m_intHashSetValue)
            {
                sb.Append(value).Append(" ");
            }
            return sb.ToString();
        }
    }
}
