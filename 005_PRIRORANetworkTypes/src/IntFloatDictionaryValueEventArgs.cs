/*
 * Message carrying an int-to-float map. The setter and the constructor store the given dictionary
 * as passed, so the caller and the message share one map.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;

using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class IntFloatDictionaryValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private Dictionary<int, float> m_intFloatDictionaryValue;
        public Dictionary<int,float> IntFloatDictionaryValue
        {
            get
            {
                return m_intFloatDictionaryValue;
            }
            set
            {
                m_intFloatDictionaryValue = value;
            }
        }

        public IntFloatDictionaryValueEventArgs(Dictionary<int, float> intFloatDictionaryValue)
        {
            IntFloatDictionaryValue = intFloatDictionaryValue;
        }

        public IntFloatDictionaryValueEventArgs()
        {
            // Starts with an empty map so that ToString works on a default instance.
            m_intFloatDictionaryValue = new Dictionary<int, float>();
        }

        public override string ToString()
        {
            // Renders the pairs in the dictionary's enumeration order with invariant formatting;
            // for example {1: 0.5, 2: 3} gives "{1=0.5,2=3}". The base text is not included, and a
            // null map makes Select throw ArgumentNullException.
            return '{' + string.Join(",", m_intFloatDictionaryValue.Select(kv => kv.Key.ToString(CultureInfo.InvariantCulture) + '=' + kv.Value.ToString(CultureInfo.InvariantCulture)).ToArray()) + '}';
        }
    }
}
