/*
 * The meter bridge bay grid is 16 columns by 4 rows, giving 64 meter slots and 32 FX slots.
 */
namespace PRIRORA.NetworkTypes.MeterBridgeConfig
{
    public static class Constants
    {
        public const int BayGridColumns = 16;
        public const int BayGridRows = 4;

        public const int MeterSlotCount = BayGridRows * BayGridColumns;
        /// <summary>
        /// The expression evaluates as (4 * 16) / 2 = 32, so there is one FX slot per two meter
        /// slots.
        /// </summary>
        public const int FxSlotCount = BayGridRows * BayGridColumns / 2;
    }
}
