/*
 * Adds one protobuf-tagged TileRegular value to the base tile status and prints it from the Show
 * hook.
 */
using System;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [ProtoContract]
    public class LogitonixTileValueEventArgs : TileValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public int TileRegular { get; set; }

        public LogitonixTileValueEventArgs()
        {}

        /// <summary>
        /// Runs inside the base Show after the firmware-update line.
        /// </summary>
        protected override void ShowDerivedInfo()
        {
            Console.WriteLine(String.Format("Tile Regular {0}", TileRegular));
        }
    }
}
