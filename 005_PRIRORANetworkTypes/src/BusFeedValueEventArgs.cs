/*
 * Event payload holding a single bus feed point, with a virtual step that resolves the
 * UseDestDefault placeholder. Equality and hashing both go through the resolved value, so they
 * agree with each other. The subclass under include tag 100 overrides only the resolution, and
 * that alone changes both Equals and GetHashCode for it.
 */
using System;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(BusEffectiveFeedValueEventArgs))]
    public class BusFeedValueEventArgs : EnumValueEventArgs<BusFeedPoint>
    {
        public BusFeedPoint BusFeedValue => EnumValue;

        public BusFeedValueEventArgs(BusFeedPoint busFeedValue)
            : base(busFeedValue)
        { }

        /// <summary> NOTE: required for deserialisation </summary>
        public BusFeedValueEventArgs() { }

        public virtual BusFeedPoint GetEffectiveFeedPoint()
        {
            BusFeedPoint feedPoint = BusFeedValue;

            // There is no destination default to fall back on here, so the placeholder resolves to
            // NoFeedPoint.
            if (feedPoint == BusFeedPoint.UseDestDefault)
            {
                feedPoint = BusFeedPoint.NoFeedPoint;
            }

            return feedPoint;
        }

        public override string ToDisplayString()
        {
            return BusFeedValue.ToString();
        }

        public bool Equals(BusFeedValueEventArgs other)
        {
            if (other == null)
            {
                return false;
            }

            // The types must match exactly, so a base instance never equals a subclass instance
            // even when their feed points agree.
            if (other.GetType() != GetType())
            {
                return false;
            }

            // Comparison of the value itself is left to the base class; the resolved feed point must also match.
            return base.Equals(other) && GetEffectiveFeedPoint() == other.GetEffectiveFeedPoint();
        }

        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }
            else
            {
                return Equals(obj as BusFeedValueEventArgs);
            }
        }

        public override int GetHashCode()
        {
            // Mixes the base hash with the resolved point; unchecked lets the multiply by 397 wrap
            // instead of throwing.
            return unchecked((base.GetHashCode() * 397) ^ GetEffectiveFeedPoint().GetHashCode());
        }
    }
}
