/*
 * Describes moving a plugin from one strip position to another, serializing the two private fields
 * and exposing them through read-only properties; the parameterless constructor leaves both
 * positions at 0.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.LogitonixAssignerArgs
{
    [DataContract]
    [ProtoContract]
    public class PluginPositionChangeValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private int m_sourceStripPos;
        [DataMember]
        [ProtoMember(2)]
        private int m_destStripPos;

        public PluginPositionChangeValueEventArgs(int sourceStripPos, int destStripPos)
        {
            m_sourceStripPos = sourceStripPos;
            m_destStripPos = destStripPos;
        }

        public PluginPositionChangeValueEventArgs()
        {
        }

        public int SourceStripPosition => m_sourceStripPos;
        public int DestinationStripPosition => m_destStripPos;

        /// <summary>
        /// Formats a move from position 2 to position 5 as Source 2 Dest 5.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Source {0} Dest {1}",
            SourceStripPosition, DestinationStripPosition);
        }
    }
}
