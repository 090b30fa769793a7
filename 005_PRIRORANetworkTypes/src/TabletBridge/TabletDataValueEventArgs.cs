/*
 * Carries a list of tablet connections as a value event. ProtoInclude tag 100 lets protobuf
 * serialize TabletCommandValueEventArgs through this base type.
 */
#region 

using ProtoBuf;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion

namespace PRIRORA.NetworkTypes.TabletBridge
{
    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(TabletCommandValueEventArgs))]
    public class TabletDataValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public List<TabletConnectionData> Connections { get; set; }
        

        public TabletDataValueEventArgs()
        {
            Connections = new List<TabletConnectionData>();
        }

        /// <summary>
        /// A null argument is kept as a single null list entry.
        /// </summary>
        public TabletDataValueEventArgs(TabletConnectionData connectionData)
        {
            Connections = new List<TabletConnectionData>() { connectionData };
        }
        /// <summary>
        /// Copies the sequence into a new list; a null sequence throws ArgumentNullException.
        /// </summary>
        public TabletDataValueEventArgs(IEnumerable<TabletConnectionData> connectionDatas)
        {
            Connections = new List<TabletConnectionData>(connectionDatas);
        }
    }
}
