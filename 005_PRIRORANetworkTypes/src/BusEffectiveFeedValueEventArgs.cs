/*
 * Carries a bus feed value together with the destination's default feed point and a fader-relative
 * setting, so a receiver can resolve UseDestDefault to a concrete feed point. The two extra fields
 * are serialised by the data contract serialiser and by protobuf-net under this subclass's own
 * member tags 1 and 2. The base class registers the subclass under include tag 100.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class BusEffectiveFeedValueEventArgs : BusFeedValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly BusFeedPoint m_destDefaultFeedPoint;

        [DataMember]
        [ProtoMember(2)]
        private readonly BusFeedRelativeToFader m_feedRelativeToFader;

        public BusFeedPoint DestDefaultFeedPoint => m_destDefaultFeedPoint;

        public BusFeedRelativeToFader FeedRelativeToFader => m_feedRelativeToFader;

        public BusEffectiveFeedValueEventArgs(
            BusFeedPoint busFeedValue,
            BusFeedPoint destDefaultFeedPoint,
            BusFeedRelativeToFader feedRelativeToFader)
            : base(busFeedValue)
        {
            m_destDefaultFeedPoint = destDefaultFeedPoint;
            m_feedRelativeToFader = feedRelativeToFader;
        }

        /// <summary> NOTE: required for deserialisation </summary>
        public BusEffectiveFeedValueEventArgs() { }

        public override string ToString()
        {
            return base.ToString() + " (default: " + DestDefaultFeedPoint + ") " + FeedRelativeToFader;
        }

        /// <summary>
        /// The base class maps UseDestDefault to NoFeedPoint, but this resolves it to the carried
        /// default. For example, value UseDestDefault with default X yields X, and any other value
        /// is returned as is.
        /// </summary>
        public override BusFeedPoint GetEffectiveFeedPoint()
        {
            BusFeedPoint feedPoint;

            if (BusFeedValue == BusFeedPoint.UseDestDefault)
            {
                feedPoint = DestDefaultFeedPoint;
            }
            else
            {
                feedPoint = BusFeedValue;
            }

            return feedPoint;
        }
    }
}
