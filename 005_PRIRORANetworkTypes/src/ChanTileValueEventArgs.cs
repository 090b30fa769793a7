/*
 * Carries the extra per-tile values of one kind of tile on top of TileValueEventArgs as three
 * protobuf-tagged integers, and adds BayRegular to the console dump that the base Show prints.
 */
using System;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [ProtoContract]
    public class ChanTileValueEventArgs : TileValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public int BayRegular { get; set; }
        [ProtoMember(2)]
        [DataMember]
        public int NumStrips { get; set; }
        [DataMember]
        [ProtoMember(3)]
        public int StripOffset { get; set; }

        public ChanTileValueEventArgs()
        {}

        /// <summary>
        /// Runs inside the base Show after the firmware line; NumStrips and StripOffset are not
        /// printed.
        /// </summary>
        protected override void ShowDerivedInfo()
        {
            Console.WriteLine("Bay Regular {0}", BayRegular);
        }
    }
}
