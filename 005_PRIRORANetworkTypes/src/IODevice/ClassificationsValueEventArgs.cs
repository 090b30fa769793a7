/*
 * Carries a list of device classifications as an event value that both DataContract and protobuf
 * can serialize. It hands out copies of its array and prints one classification per line.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice
{
    [DataContract]
    [ProtoContract]
    public class ClassificationsValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly Classification[] m_classifications;

        public ClassificationsValueEventArgs()
        {
            m_classifications = Array.Empty<Classification>();
        }

        public ClassificationsValueEventArgs(Classification[] classifications)
        {
            m_classifications = classifications;
        }

        /// <summary>
        /// Clone copies only the array, so callers can replace entries without touching this
        /// instance, but the Classification objects themselves are shared.
        /// </summary>
        public Classification[] Classifications => (Classification[])m_classifications.Clone();

        public override string ToString()
        {
            if (m_classifications.Length == 0)
            {
                return "No classifications";
            }

            var sb = new StringBuilder();
            foreach (var setting in m_classifications)
            {
                sb.AppendLine(setting.ToString());
            }

            return sb.ToString();
        }
    }
}
