using System;
using System.Collections.Generic;
using PRIRORA.AudioServer.Common.AudioUtils;
using PRIRORA.AudioServer.Common.PathLib;
using PRIRORA.AudioServer.PathLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioServer.Common.SiblingFormattedPath
{
    /// <summary>
    /// One leg of a sibling pair: the first and second regulars of a regularity (counting from its
    /// minimum) form a pair. While the pair is Stereo the first path is leg 0 and the second leg 1
    /// of one stereo format; while it is Mono (as it starts) each path is the only leg of its own.
    /// </summary>
    public class SiblingFormattedPath : Path, IHasFormatComponentAware
    {
        private static readonly Dictionary<RegularAndRegularity, SiblingPair> s_pairs = new Dictionary<RegularAndRegularity, SiblingPair>();

        private readonly SiblingPair m_pair;
        private readonly PairLeg m_leg;

        public IFormatComponentAware FormatComponentAware => m_leg;

        public SiblingFormattedPath(AssignerRegularity regularity, int regular)
            : base(regularity, regular)
        {
            int offset = regular - regularity.Min();
            var pairKey = new RegularAndRegularity(regularity, regular - (offset % 2));
            lock (s_pairs)
            {
                if (!s_pairs.TryGetValue(pairKey, out m_pair))
                {
                    s_pairs.Add(pairKey, m_pair = new SiblingPair());
                }
            }

            m_leg = new PairLeg(m_pair, offset % 2);
            m_pair.Legs.Add(m_leg);
        }

        /// <summary>
        /// Sets the format of the whole pair (Mono or Stereo).
        /// </summary>
        public void SetPairFormat(Format format) => m_pair.SetFormat(format);

        private class SiblingPair
        {
            public readonly List<PairLeg> Legs = new List<PairLeg>();

            public Format Format { get; private set; } = Format.Mono;

            public void SetFormat(Format format)
            {
                if (ReferenceEquals(format, Format))
                {
                    return;
                }

                Format = format;
                foreach (var leg in Legs.ToArray())
                {
                    leg.RaiseChanged();
                }
            }
        }

        private class PairLeg : IFormatComponentAware
        {
            private readonly SiblingPair m_pair;
            private readonly int m_legInPair;

            public event Action FormatComponentChangedEvent;

            public PairLeg(SiblingPair pair, int legInPair)
            {
                m_pair = pair;
                m_legInPair = legInPair;
            }

            public FormatComponent GetFormatComponent()
            {
                var format = m_pair.Format;
                return format.FormatComponents[Math.Min(GetLegNumber(), format.NumComponents - 1)];
            }

            /// <summary>
            /// The leg within the pair's format: 0 or 1 in Stereo, always 0 in Mono.
            /// </summary>
            public int GetLegNumber() => m_pair.Format.NumComponents > 1 ? m_legInPair : 0;

            public void RaiseChanged() => FormatComponentChangedEvent?.Invoke();
        }
    }
}
