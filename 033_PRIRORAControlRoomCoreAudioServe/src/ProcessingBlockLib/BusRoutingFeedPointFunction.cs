/*
 * Tracks a bus routing feed point and caches how that point relates to the fader. Each hardware
 * update recomputes the relation, raises a change notification only when it differs, and then
 * always asks the parent to update its feed source.
 */
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{   internal class BusRoutingFeedPointFunction : BusFeedPointFunction
    {
        /// <summary>
        /// This is set in the constructor so that the first update can compare against a real
        /// previous value.
        /// </summary>
        private BusFeedRelativeToFader m_busFeedRelativeToFader;

        public BusRoutingFeedPointFunction(string name, AssignerRegularity regularity, int regular,
            int index, BusFeedPoint initFeedPoint, IHasConfigurableFeed parentHasConfigurableFeed)
            : base(name, regularity, regular, index, initFeedPoint, parentHasConfigurableFeed)
        {
            m_busFeedRelativeToFader = CalculateFeedRelativeToFader();
        }

        protected override void UpdateHardware()
        {
            var previousFeedRelativeToFader = m_busFeedRelativeToFader;
            m_busFeedRelativeToFader = CalculateFeedRelativeToFader();

            if (m_busFeedRelativeToFader != previousFeedRelativeToFader)
            {
                // The notification fires only on an actual change. For example, moving from
                // FormatFeed to FadedFormatFeed keeps FedByFmt and does not fire.
                OnFeedRelativeToFaderChanged();
            }

            m_parentHasConfigurableFeed.UpdateFeedSource();
        }

        private BusFeedRelativeToFader CalculateFeedRelativeToFader()
        {
            var feedPoint = CurrentFeedPoint();

            // The two format feeds map to FedByFmt and the two MixB/FafDiv-style points map to
            // FedByPostFader. MixAOrDiscreteFaf and any other value map to NotFed.
            return feedPoint switch
            {
                BusFeedPoint.FormatFeed or BusFeedPoint.FadedFormatFeed => BusFeedRelativeToFader.FedByFmt,
                BusFeedPoint.MixAOrDiscreteFafDiv or BusFeedPoint.MixBOrDiscreteFafInt => BusFeedRelativeToFader.FedByPostFader,
                BusFeedPoint.MixAOrDiscreteFaf => BusFeedRelativeToFader.NotFed,
                _ => BusFeedRelativeToFader.NotFed
            };
        }

        public override BusFeedRelativeToFader GetFeedRelativeToFader() => m_busFeedRelativeToFader;
    }
}
