using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Caches XmlSerializer instances per type and extra-type set, because each new XmlSerializer
    /// can generate a new assembly.
    /// </summary>
    internal static class XmlSerializerManager
    {
        public static XmlSerializer GetXmlSerializer(Type type, Type[] extraTypes = null)
        {
            var key = GetKey(type, extraTypes);
            // The lookup and insert share one lock, so concurrent callers never build two
            // serializers for the same key.
            lock (s_xmlSerializers)
            {
                if (!s_xmlSerializers.ContainsKey(key))
                {
                    s_xmlSerializers.Add(key, (extraTypes == null || extraTypes.Length == 0)
                        ? new XmlSerializer(type)
                        : new XmlSerializer(type, extraTypes));
                }
                return s_xmlSerializers[key];
            }
        }

        private static long GetKey(Type type, Type[] extraTypes = null)
        {
            // The key is derived from runtime type handles, so it is valid only within one
            // process.
            long key = type.TypeHandle.Value.ToInt64() * 397;
            // XOR the keys of extraTypes so as to get a predictable key every time. 
            // XOR is commutative, continuous and associative for integers.
            if ((extraTypes != null) && extraTypes.Length != 0)
            {
                // The handles are sorted before XOR so the key does not depend on the order of
                // extraTypes. A type listed twice cancels out of the key.
                key ^= extraTypes.Select(et => et.TypeHandle.Value.ToInt64() * 397)
                    .OrderBy(t => t)
                    .Aggregate((et, et2) => et = et ^ et2);
            }
            return key;
        }

        private static readonly Dictionary<long, XmlSerializer> s_xmlSerializers =
            new Dictionary<long, XmlSerializer>();
    }
}
