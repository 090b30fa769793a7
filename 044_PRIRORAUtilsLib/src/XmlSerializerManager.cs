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
            // Fold the keys of extraTypes into the key so as to get a predictable key every time.
            // The fold depends on position, so the root type and the extra types stay distinct.
            if ((extraTypes != null) && extraTypes.Length != 0)
            {
                // The handles are sorted before folding so the key does not depend on the order of
                // extraTypes. A type listed twice counts once.
                key = extraTypes.Select(et => et.TypeHandle.Value.ToInt64())
                    .Distinct()
                    .OrderBy(t => t)
                    .Aggregate(key, (acc, h) => unchecked(acc * 397 + h));
            }
            return key;
        }

        private static readonly Dictionary<long, XmlSerializer> s_xmlSerializers =
            new Dictionary<long, XmlSerializer>();
    }
}
