/*
 * Prepare-event payload listing the bus feed points available for selection, serialisable by both
 * the data contract serialiser and protobuf-net.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class BusFeedPrepareEventArgs : PrepareEventArgs
    {
        /// <summary>
        /// Shared empty array, so a freshly built instance exposes an empty list rather than null.
        /// </summary>
        private static readonly BusFeedPoint[] s_noFeedPoints = Array.Empty<BusFeedPoint>();

        [DataMember]
        [ProtoMember(1)]
        private BusFeedPoint[] m_availableFeedPoints;

        public IReadOnlyList<BusFeedPoint> AvailableFeedPoints
        {
            get => m_availableFeedPoints;
            // An array passed in is stored by reference, not copied. Any other sequence is copied
            // into a new array, and null throws from ToArray.
            set => m_availableFeedPoints = value as BusFeedPoint[] ?? value.ToArray();
        }

        /// <summary> NOTE: this constructor is only present for DCS serialisation requirements </summary>
        public BusFeedPrepareEventArgs()
        {
            m_availableFeedPoints = s_noFeedPoints;
        }

        public override string ToString()
        {
            return base.ToString() + " " + m_availableFeedPoints;
        }
    }
}
