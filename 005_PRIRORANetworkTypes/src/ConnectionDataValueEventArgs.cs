/*
 * Serializable payload holding a list of connectivity client connection records, built empty, from
 * one record, or from a sequence.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract, ProtoContract]
    public class ConnectionDataValueEventArgs : ValueEventArgs
    {
        public ConnectionDataValueEventArgs()
        {
            Connections = new List<ConnectivityClientConnectionData>();
        }

        [DataMember, ProtoMember(1)]
        public List<ConnectivityClientConnectionData> Connections { get; set; }

        public ConnectionDataValueEventArgs(ConnectivityClientConnectionData connectionData)
        {
            // A null record is still wrapped, giving a one-element list that holds null.
            Connections = new List<ConnectivityClientConnectionData> { connectionData };
        }
        public ConnectionDataValueEventArgs(IEnumerable<ConnectivityClientConnectionData> connectionDatas)
        {
            // Copies the sequence into a new list, so later changes to the source are not seen. A
            // null sequence throws ArgumentNullException.
            Connections = new List<ConnectivityClientConnectionData>(connectionDatas);
        }
    }
}
