/*
 * Extends a switch event with the id of the tile it came from, wrapped in a nested TileInfo so
 * that the id travels as its own serialized member. ToString appends that id in invariant digits
 * after the base text.
 */
using System.Globalization;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class TileSwitchValueEventArgs : SwitchValueEventArgs
    {
        /// <summary>
        /// The private field itself is the serialized member; the parameterless constructor leaves
        /// it null.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private readonly TileInfo m_originatingTileInfo;

        public TileInfo OriginatingTileInfo
        {
            get { return m_originatingTileInfo; }
        }

        public TileSwitchValueEventArgs(SwitchEventType switchValue, int originatingTileId)
            : base(switchValue)
        {
            m_originatingTileInfo = new TileInfo(originatingTileId);
        }

        public TileSwitchValueEventArgs()
        {}

        public override string ToString()
        {
            // When the tile info is null, the concatenation adds nothing after the space.
            return base.ToString() + " " + OriginatingTileInfo;
 
        }

        [DataContract, ProtoContract]
        public class TileInfo
        {
            /// <summary>
            /// The private field is the serialized member, and the private setter keeps the id
            /// fixed after construction.
            /// </summary>
            [DataMember, ProtoMember(1)]
            private int m_tileId;

            public int TileId
            {
                get { return m_tileId; }
                private set { m_tileId = value; }
            }

            public TileInfo(int tileId)
            {
                TileId = tileId;
            }

            public TileInfo()
            { }

            public override string ToString()
            {
                return TileId.ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
