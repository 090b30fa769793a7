/*
 * Describes one tile's status (id, type, controls, connection and firmware-update flags, serial)
 * as a serializable event value and prints it to the console. Show writes the common lines and
 * calls the virtual ShowDerivedInfo, so subclasses insert their own lines before the control list.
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
    [KnownType(typeof(ChanTileValueEventArgs))]
    [ProtoContract]
    [ProtoInclude(100, typeof(ChanTileValueEventArgs))]
    public class TileValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public int TileId { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public TileType TileType { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public List<ControlId> ControlList { get; set; }

        [DataMember]
        [ProtoMember(4)]
        public bool IsConnected { get; set; }

        [DataMember]
        [ProtoMember(5)]
        public string TileSerial { get; set; }

        [DataMember]
        [ProtoMember(6)]
        public bool IsDoingFirmwareUpdate { get; set; }

        public TileValueEventArgs()
        {
            // Starts empty so that Show can walk the list without a null check.
            ControlList = new List<ControlId>();
        }

        /// <summary>
        /// A tile in the middle of a firmware update counts as present even when IsConnected is
        /// false.
        /// </summary>
        public bool IsPresent
        {
            get { return (IsConnected || IsDoingFirmwareUpdate); }
        }

        public void Show()
        {
            Console.WriteLine("");
            Console.WriteLine("Tile Id {0}", TileId);
            Console.WriteLine("Tile Type {0}", TileType);
            Console.WriteLine("Firmware update in progress: {0}", IsDoingFirmwareUpdate);
            // Runs after the firmware line and before the controls, so derived output lands in the
            // middle of the block.
            ShowDerivedInfo();
            foreach (ControlId controlId in ControlList)
            {  
                Console.WriteLine("  {0}", controlId);
            }
            Console.WriteLine("");
        }

        public override string ToString()
        {
            // TileId prints as four uppercase hex digits; for example, 26 prints as 0x001A.
            return String.Format("Tile ID 0x{0:X4}, type {1}, connected {2}.", TileId, TileType, IsConnected);
        }

        protected virtual void ShowDerivedInfo()
        {}
    }
}
