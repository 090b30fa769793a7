/*
 * Patches each audio leg of this block's path straight into a leg of another path, using the mixer
 * gain applier's crosspoint direct-input bypass, switched by one boolean direct-feed function. The
 * constructor waits for format info and format component info to become available. Each ready
 * handler subscribes to its change event and then runs the shared handler once, so the current
 * format takes effect at once. The shared handler recomputes how many legs are controlled, clears
 * bypasses on legs that have gone away, and reapplies the on or off state to the legs that remain.
 * m_numLegsControlled is the state that links that handler to ApplyDirectFeedState.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AudioServer.Common.AudioUtils;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.ControlRoomCore.AudioServer.BusFeeds;
using static PRIRORA.ControlRoomCore.AudioServer.PathLib.ControlRoomCorePathConfig;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;

#endregion

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    /// <summary>
    /// Processing block that allows direct feeding of its channels to the legs of some other Path.
    /// </summary>
    class DirectFeedProcessingBlock : ProcessingBlock
    {
        #region Vars
        private readonly DirectFeedFunction m_directFeedFunction;

        /// <summary>
        /// Count of legs whose bypass this block manages. It starts at 0 and only
        /// FormatOrFormatComponentChanged sets it, so ApplyDirectFeedState touches no leg until a
        /// format is known.
        /// </summary>
        private int m_numLegsControlled;

        /// <summary>The IDs of the Paths to which the legs are currently being patched.
        /// Stored so that patches are cleared if the format changes.
        /// </summary>
        private readonly IReadOnlyList<PathLegId> m_destPathIds;

        private readonly static SeverityTraceSource s_trace = new SeverityTraceSource(nameof(DirectFeedProcessingBlock), SourceLevels.Information);
        #endregion

        public DirectFeedProcessingBlock(AssignerRegularity regularity, int regular, IReadOnlyList<PathLegId> destPathIds)
            :base(regularity, regular, AutoSection.DirectFeed, LedColourType.Default, false, false)
        {
            // The list is indexed by leg: entry i is the destination for component i of this
            // block.
            PriroraAssert.Assert(destPathIds != null, $"{nameof(DirectFeedProcessingBlock)} given null destination Path IDs");
            m_destPathIds = destPathIds;

            // The boolean value of this function decides, in ApplyDirectFeedState, whether
            // bypasses are activated or cleared.
            StoreFunction(m_directFeedFunction = new DirectFeedFunction("DirectFeed", regularity, regular, 0, this));

            CallWhenFormatInfoReady(BlockFormatInfoReady);
            CallWhenFormatComponentInfoReady(BlockFormatComponentInfoReady);
        }

        #region Event Handlers
        private void BlockFormatInfoReady()
        {
            FormatInfo.FormatChangedEvent += FormatChanged;
            // Subscribing alone would not apply the format that already exists, so the handler
            // runs once here; FormatChanged ignores the change type passed in.
            FormatChanged(FormatChangeType.NumComponents);
        }

        private void BlockFormatComponentInfoReady()
        {
            FormatComponentInfo.FormatComponentChangedEvent += FormatComponentChanged;
            FormatComponentChanged();
        }

        private void FormatChanged(FormatChangeType obj) => FormatOrFormatComponentChanged();

        private void FormatComponentChanged() => FormatOrFormatComponentChanged();
        #endregion

        #region Methods
        private void FormatOrFormatComponentChanged()
        {
            var oldNumLegsControlled = m_numLegsControlled;

            // When format component info exists, the block handles one component, so exactly one
            // leg. Otherwise the count is the format's component count, or 0 when no format is
            // available; a two-component format with no component info gives 2.
            m_numLegsControlled = FormatComponentInfo != null ? 1 : FormatInfo?.GetFormat()?.NumComponents ?? 0;

            // Only a shrink needs this: going from 2 legs to 1 clears component 1.
            // ApplyDirectFeedState loops only up to the new count and would never reach that leg
            // again.
            if (m_numLegsControlled < oldNumLegsControlled)
            {
                for (var componentIndex = m_numLegsControlled; componentIndex < oldNumLegsControlled; ++componentIndex)
                {
                    Singleton<MixerGainApplier>.Instance.ClearCrosspointDirectInputBypass(Regularity, Regular, componentIndex);
                }
            }

            ApplyDirectFeedState();
        }
        #endregion

        #region Methods
        /// <summary>
        /// For each controlled leg, when the function is on, the bypass is activated to the
        /// destination's regularity, regular and leg offset; when it is off, the bypass is cleared.
        /// </summary>
        public void ApplyDirectFeedState()
        {
            var directFeedOn = m_directFeedFunction.CurrentBoolValue.BoolValue;
            for (var componentIndex = 0; componentIndex < m_numLegsControlled; ++componentIndex)
            {
                if (directFeedOn)
                {
                    // With fewer destinations than legs, for example one destination and a two-leg
                    // format, leg 1 is left unpatched and an error is traced instead of indexing
                    // past the list.
                    if (componentIndex < m_destPathIds.Count)                    
                    {
                        var destPathId = m_destPathIds[componentIndex];
                        Singleton<MixerGainApplier>.Instance.ActivateCrosspointDirectInputBypass(Regularity, Regular, componentIndex, destPathId.Regularity, destPathId.Regular, destPathId.LegOffset);                        
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, $"{nameof(ApplyDirectFeedState)}: source {Regularity} {Regular}, no destination specified for leg offset {componentIndex}");
                    }
                }
                else
                {
                    Singleton<MixerGainApplier>.Instance.ClearCrosspointDirectInputBypass(Regularity, Regular, componentIndex);
                }
            }
        }
        #endregion        
    }
}
