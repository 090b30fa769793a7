/*
 * Carries a list of integer-and-string pairs for tiles as one serializable event value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;
// ReSharper disable InconsistentNaming

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class TileNamesValueEventArgs : ValueEventArgs
    {
        private List<Tuple<int, string>> m_tiles;

        [DataMember]
        [ProtoMember(1)]
        public List<Tuple<int, string>> Tiles
        {
            get { return m_tiles; }
            set { m_tiles = value; } 
        }

        /// <summary>
        /// Stores the caller's list itself; the parameterless constructor gives an empty list
        /// instead of null.
        /// </summary>
        public TileNamesValueEventArgs(List<Tuple<int,string>> tiles)
        {
            Tiles = tiles;
        }

        public TileNamesValueEventArgs()
        {
            Tiles = new List<Tuple<int, string>>();
        }
    }
}
