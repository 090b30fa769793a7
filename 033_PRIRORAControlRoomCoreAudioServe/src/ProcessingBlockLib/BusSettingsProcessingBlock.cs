/*
 * A settings block for a bus path in the Settings auto section. It creates the default feed point
 * function only when both an initial value and a list of valid feed points are given. Otherwise
 * BusDefaultFeedPointFunction stays null, and routing sections that feed this bus do not link to a
 * bus default.
 */
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.NetworkTypes;
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    /// <summary> This is designed to go on bus paths. Will have possible functions to set how a bus operates. </summary>
    internal class BusSettingsProcessingBlock : ProcessingBlock
    {
        public BusDefaultFeedPointFunction BusDefaultFeedPointFunction { get; }

        public BusSettingsProcessingBlock(
            AssignerRegularity regularity, int regular,
            EnumValueEventArgs<BusFeedPoint> initialDefaultFeedPoint = null,
            IReadOnlyList<BusFeedPoint> validDefaultFeedPoints = null
        ) : base(regularity, regular, AutoSection.Settings, LedColourType.Default, false, false)
        {
            // If only one of the two arguments is supplied, no function is created.
            if (initialDefaultFeedPoint != null && validDefaultFeedPoints != null)
            {
                StoreFunction(
                    BusDefaultFeedPointFunction = new BusDefaultFeedPointFunction("DefaultRouteFeed",
                        regularity, regular, 0, s_defaultFeedPointLegends, initialDefaultFeedPoint, validDefaultFeedPoints, AutoSection)
                );
            }
        }

        #region Function Creation

        /// <summary>
        /// One legend shared by every instance.
        /// </summary>
        private static readonly IReadOnlyList<string> s_defaultFeedPointLegends = new[] { "Feed" };

        #endregion
    }
}
