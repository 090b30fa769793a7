/*
 * Holds the status of several tiles in one serializable list and prints them all to the console.
 * Show prints the count and then calls each tile's own Show, whose virtual hook lets derived tile
 * types add their own lines.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Indicates the Tile Status
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class TileListValueEventArgs : ValueEventArgs
    {
        private List<TileValueEventArgs> m_tileList;

        [DataMember]
        [ProtoMember(1)]
        public List<TileValueEventArgs> TileList
        {
            get { return m_tileList; }
            set { m_tileList = value; }
        }

        public TileListValueEventArgs()
        {
            // Starts empty so that Show and Count work before any tile is added.
            TileList = new List<TileValueEventArgs>();
        }

        public void Show()
        {
            Console.WriteLine("Tile List ({0} tiles):", TileList.Count);
            foreach (TileValueEventArgs tileValueArgs in TileList)
            {
                tileValueArgs.Show();
            }
        }
    }
}
