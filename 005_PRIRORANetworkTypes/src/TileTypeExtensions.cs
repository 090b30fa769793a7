/*
 * Answers yes-or-no questions about a TileType as extension methods, each by checking the value
 * against a fixed set of members. Most of them return false for any member they don't list, so a
 * new TileType gets none of these traits until it is added to the right sets. HasBitmapDisplays
 * works the other way round and returns true for anything it doesn't exclude. Some sets repeat:
 * HasSmallScreen matches IsControlTileType, and HasFocusFader matches IsMasterTileType.
 */
namespace PRIRORA.NetworkTypes
{
    public static class TileTypeExtensions
    {
        /// <summary>
        /// True for the three channel members; every other member, Unknown included, gives false.
        /// </summary>
        public static bool IsChannelTileType(this TileType tileType)
        {
            switch (tileType)
            {
                case TileType.BroadcastChannel:
                case TileType.LiveChannel:
                case TileType.Ts300Channel:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// LiveControl, BroadcastControl and Lx50Control; HasSmallScreen answers for the same
        /// three.
        /// </summary>
        public static bool IsControlTileType(this TileType tileType)
        {
            switch (tileType)
            {
                case TileType.LiveControl:
                case TileType.BroadcastControl:
                case TileType.Lx50Control:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Nine master members, from L100Master through Ts300MasterWithTiny; HasFocusFader uses
        /// this same set, and HasMasterFader uses all of it but the two Ts300 members.
        /// </summary>
        public static bool IsMasterTileType(this TileType tileType)
        {
            switch (tileType)
            {
                case TileType.L100Master:
                case TileType.L200Master:
                case TileType.L300Master:
                case TileType.L450Master:
                case TileType.L500Master:
                case TileType.L650Master:
                case TileType.BroadcastMaster:
                case TileType.Ts300Master:
                case TileType.Ts300MasterWithTiny:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only BroadcastTcrPower.
        /// </summary>
        public static bool IsTcrSpecificTileType(this TileType tileType)
        {
            return tileType == TileType.BroadcastTcrPower;
        }

        /// <summary>
        /// The two Ts300 master members and Ts300Channel.
        /// </summary>
        public static bool IsSingleFpgaTileType(this TileType tileType)
        {
            return tileType == TileType.Ts300Master || tileType == TileType.Ts300MasterWithTiny || tileType == TileType.Ts300Channel;
        }

        /// <summary>
        /// The same as IsSingleFpgaTileType without Ts300Channel.
        /// </summary>
        public static bool IsTs300CentreTileType(this TileType tileType)
        {
            return tileType == TileType.Ts300Master || tileType == TileType.Ts300MasterWithTiny;
        }

        public static bool IsNucleusXTileType(this TileType tileType)
        {
            return tileType == TileType.NucleusX;
        }

        public static bool IsUf1TileType(this TileType tileType)
        {
            return tileType == TileType.UF1;
        }

        /// <summary>
        /// Inverted default: returns false only for the four listed members, so every other member,
        /// new ones included, counts as having bitmap displays.
        /// </summary>
        public static bool HasBitmapDisplays(this TileType tileType)
        {
            switch (tileType)
            {
                case TileType.LiveControl:
                case TileType.Lx50Control:
                case TileType.Unknown:
                case TileType.LiveExpander:
                    return false;
            }
            return true;
        }

        public static bool HasSmallScreen(this TileType tileType)
        {
            switch (tileType)
            {
                case TileType.LiveControl:
                case TileType.BroadcastControl:
                case TileType.Lx50Control:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only Ts300MasterWithTiny, not plain Ts300Master.
        /// </summary>
        public static bool HasTinyScreen(this TileType tileType)
        {
            switch (tileType)
            {
                case TileType.Ts300MasterWithTiny:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Covers LiveControl, Lx50Control, BroadcastControl, the misc tile, the expander and the
        /// L-series masters except L500Master; BroadcastMaster, the Ts300 members and all channel
        /// types give false.
        /// </summary>
        public static bool HasStripLights(this TileType tileType)
        {
            switch (tileType)
            {
                case TileType.LiveControl:
                case TileType.Lx50Control:
                case TileType.L100Master:
                case TileType.L200Master:
                case TileType.L300Master:
                case TileType.L450Master:
                case TileType.L650Master:
                case TileType.LiveMiscFuncTile:
                case TileType.BroadcastControl:
                case TileType.LiveExpander:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// LiveControl and Lx50Control but not BroadcastControl, the L100 to L300 masters only,
        /// Ts300MasterWithTiny, BroadcastTcrPower, the misc tile and the expander.
        /// </summary>
        public static bool HasPowerStatusSwitches(this TileType tileType)
        {
            switch (tileType)
            {
                case TileType.LiveControl:
                case TileType.Lx50Control:
                case TileType.L100Master:
                case TileType.L200Master:
                case TileType.L300Master:
                case TileType.BroadcastTcrPower:
                case TileType.LiveMiscFuncTile:
                case TileType.LiveExpander:
                case TileType.Ts300MasterWithTiny:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The L-series masters and BroadcastMaster; the two Ts300 master members are left out.
        /// </summary>
        public static bool HasMasterFader(this TileType tileType)
        {
            switch (tileType)
            {
                case TileType.L100Master:
                case TileType.L200Master:
                case TileType.L300Master:
                case TileType.L450Master:
                case TileType.L500Master:
                case TileType.L650Master:
                case TileType.BroadcastMaster:
                    return true;
            }
            return false;
        }

        public static bool HasFocusFader(this TileType tileType)
        {
            switch (tileType)
            {
                case TileType.L100Master:
                case TileType.L200Master:
                case TileType.L300Master:
                case TileType.L450Master:
                case TileType.L500Master:
                case TileType.L650Master:
                case TileType.BroadcastMaster:
                case TileType.Ts300Master:
                case TileType.Ts300MasterWithTiny:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The channel and master members of the Broadcast and Ts300 lines; the Live and L-series
        /// types give false.
        /// </summary>
        public static bool HasPflButton(this TileType tileType)
        {
            switch (tileType)
            {
                case TileType.Ts300Channel:
                case TileType.BroadcastChannel:
                case TileType.BroadcastMaster:
                case TileType.Ts300Master:
                case TileType.Ts300MasterWithTiny:
                    return true;
            }
            return false;
        }
    }
}
