using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.AudioServer.Common.AudioUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioServer.Common.ProcessingBlockLib
{
    /// <summary>
    /// A block that knows which processor meters show its path's legs.
    /// </summary>
    public interface IProvidesDspMeters
    {
        /// <summary>
        /// The meter of one leg, counted from the path's own (first) leg, or null when there is
        /// none.
        /// </summary>
        MeterEntry? GetMeterEntry(int meterIndex, int legNumber);
    }

    /// <summary>
    /// Which legs a path's meter shows.
    /// </summary>
    public struct MeterFormatBehaviour : IEquatable<MeterFormatBehaviour>
    {
        private readonly int m_kind;

        private MeterFormatBehaviour(int kind)
        {
            m_kind = kind;
        }

        /// <summary>
        /// Every leg of the path's format, including legs carried by sibling paths.
        /// </summary>
        public static MeterFormatBehaviour AnyFormat => new MeterFormatBehaviour(0);

        /// <summary>
        /// Every leg of the format, as shown on the monitor section; the meter function itself
        /// shows the same legs as AnyFormat.
        /// </summary>
        public static MeterFormatBehaviour FormatOnlyOnMonitorSection => new MeterFormatBehaviour(1);

        /// <summary>
        /// Only the legs the path itself carries.
        /// </summary>
        public static MeterFormatBehaviour Mono => new MeterFormatBehaviour(2);

        internal bool ShowsWholeFormat => m_kind != 2;

        public bool Equals(MeterFormatBehaviour other) => m_kind == other.m_kind;

        public override bool Equals(object obj) => obj is MeterFormatBehaviour other && Equals(other);

        public override int GetHashCode() => m_kind;

        public override string ToString() => m_kind == 0 ? nameof(AnyFormat) : m_kind == 1 ? nameof(FormatOnlyOnMonitorSection) : nameof(Mono);
    }

    /// <summary>
    /// A path's meter: its prepare names the processor meter of each leg it shows, so displays (and
    /// the peak and overload clears) know which meter slots belong to the path. It follows the
    /// format of its block's group (see ProcessingBlock.AddGroupAwareFunction), re-preparing when
    /// that changes. Meters take no input.
    /// </summary>
    public class GroupAwareMeterAssignerFunction : AssignerFunction
    {
        private static readonly string[] s_stereoLegLabels = { "L", "R" };

        private readonly IProvidesDspMeters m_meterProvider;
        private readonly MeterFormatBehaviour m_meterFormatBehaviour;
        private readonly int m_meterIndex;
        private readonly FormattingReporter m_formattingReporter;

        public GroupAwareMeterAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, ProcessingBlock processingBlock,
                                               MeterFormatBehaviour meterFormatBehaviour, int meterIndex, DisplayAs displayAs)
            : base(name, regularity, regular, index, displayAs)
        {
            m_meterProvider = processingBlock as IProvidesDspMeters;
            PriroraAssert.Assert(m_meterProvider != null, $"{processingBlock} provides no meters for {name}");
            m_meterFormatBehaviour = meterFormatBehaviour;
            m_meterIndex = meterIndex;
            m_formattingReporter = processingBlock.GroupFormattingReporter ?? new ProcessingBlockFormattingReporter(processingBlock);
            m_formattingReporter.FormattingChanged += (sender, e) => PrepareAgain();
            PrepareAgain();
        }

        protected override void CollatePrepareData()
        {
            PrepareData = new MeterPrepareEventArgs { SourceInfoList = BuildSourceInfoList() };
            base.CollatePrepareData();
        }

        protected internal override void Input(ValueEventArgs e)
        {
        }

        private List<MeterPrepareEventArgs.SourceInfo> BuildSourceInfoList()
        {
            var sourceInfoList = new List<MeterPrepareEventArgs.SourceInfo>();
            Format format = m_formattingReporter?.Format;
            if (m_meterProvider == null || format == null)
            {
                return sourceInfoList;
            }

            // Legs are counted from this path's leg: the second path of a stereo pair reaches its
            // partner's meter as leg -1.
            IFormatComponentAware formatComponentAware = m_formattingReporter.FormatComponentAware;
            int ownLeg = formatComponentAware?.GetLegNumber() ?? 0;
            int firstComponent = 0;
            int lastComponent = format.NumComponents - 1;
            if (formatComponentAware != null && !m_meterFormatBehaviour.ShowsWholeFormat)
            {
                firstComponent = lastComponent = ownLeg;
            }

            for (int component = firstComponent; component <= lastComponent; component++)
            {
                MeterEntry? meterEntry = m_meterProvider.GetMeterEntry(m_meterIndex, component - ownLeg);
                if (meterEntry.HasValue)
                {
                    sourceInfoList.Add(new MeterPrepareEventArgs.SourceInfo(meterEntry.Value, FormattingInfo(format, component)));
                }
            }

            return sourceInfoList;
        }

        private static MeterSourceFormattingInfo FormattingInfo(Format format, int component)
        {
            if (format.NumComponents != 2)
            {
                return MeterSourceFormattingInfo.FormatUnawareFormattingInfo;
            }

            return new MeterSourceFormattingInfo(s_stereoLegLabels[component], FormatComponentType.Xyz, component == 0 ? -1.0 : 1.0, 0.0, 0.0);
        }
    }
}
