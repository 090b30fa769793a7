/*
 * Models one crosspoint from a source path to a single destination bus and owns the BusFeed whose
 * gain and pan section it keeps up to date. The constructor creates optional gain, mute and
 * local-pan functions plus a feed point function, and stores all of them on the parent block. The
 * crosspoint gain combines the path's pre- or post-fader send gain, chosen by the feed point, with
 * mute and per-bus gain. That result is written into a GainHolder, which acts as the feed's gain
 * reporter. The panner is chosen from the block's default XY panner, the local pan section or the
 * path's main pan section. Function validity follows whether the feed's destination is usable.
 */
using PRIRORA.AudioServer.Common.PathLib;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.AudioServer.PathLib;
using PRIRORA.ControlRoomCore.AudioServer.BusFeeds;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    /// <summary>
    /// Its functions call back into it: the mute switch calls UpdateCrosspointGain and the local
    /// pan switch calls UpdatePannerToUse.
    /// </summary>
    internal class BusRoutingSection : IHasConfigurableFeed
    {
        public static readonly SeverityTraceSource Trace = new SeverityTraceSource("BusRoutingSection", SourceLevels.Information);

        private readonly BusRoutingProcessingBlock m_busRoutingBlock;

        private readonly BusRoutingGainFunction m_gainFunction;
        private readonly BusRoutingMuteFunction m_muteFunction;
        private readonly BusRoutingLocalPanFunction m_localPanFunction;
        /// <summary>
        /// While true, UpdatePannerToUse ignores the local pan switch and uses the block's default
        /// XY panner.
        /// </summary>
        private bool m_bypassUserPanControl;
        private readonly BusRoutingFeedPointFunction m_feedPointFunction;

        private readonly BusFeed m_crosspointBusFeed;
        /// <summary>
        /// Holds the combined crosspoint gain as a linear factor, and the BusFeed reads it as its
        /// gain reporter.
        /// </summary>
        private readonly GainHolder m_combinedCumulativeGainHolder;

        private readonly AssignerRegularity m_destRegularity;
        private readonly int m_destRegular;

        public FileStorageCategory FileStorageCategory => FileStorageCategory.BusRouting;
        AutoSection IHasConfigurableFeed.AutoSection => AutoSection.Routing;
        public PanSection LocalPanSection { get; }

        public IReadOnlyList<BusFeedPoint> ValidFeedPoints { get; }

        /// <summary> Yields functions that should be replaced when interactivity is disabled, or functions have been incompatibly recreated. </summary>
        private IEnumerable<GenericFunction> GetRoutingFunctions()
        {
            // If you need to add a new function - make sure the function creation code knows how to determine validity of the function
            // (e.g. set replaceable functions in the grouping to take the currently compatible value or set the function to valid)
            if (m_muteFunction != null)
                yield return m_muteFunction;
            if (m_gainFunction != null)
                yield return m_gainFunction;
            if (m_feedPointFunction != null)
                yield return m_feedPointFunction;
            if (m_localPanFunction != null)
                yield return m_localPanFunction;
        }

        public BusRoutingSection(
            AssignerRegularity sourceRegularity, int sourceRegular,
            AssignerRegularity destRegularity, int destRegular,
            BusRoutingProcessingBlock parentBlock,
            BusFeedPoint initialFeedPoint, IReadOnlyList<BusFeedPoint> validFeedPoints,
            bool createGainFunction, RealValueEventArgs initialGainValue,
            bool createMuteFunction, bool initialMuteState,
            bool createXyPanner, bool createIndividualLegPanner, bool createBalancePanner,
            bool pannerUsesAutoWidthDepthHeight,
            AutoSection autoSection,
            LedColourType sectionColour = LedColourType.Default
        )
        {
            m_busRoutingBlock = parentBlock;
            m_destRegularity = destRegularity;
            m_destRegular = destRegular;
            ValidFeedPoints = validFeedPoints;

            // Function names start with the regularity name; for a regularity whose ToString is
            // "X", they are XGain, XMute, XUseCrosspointPan and XFeedPoint.
            string curRegularityName = destRegularity.ToString();

            if (createGainFunction)
            {
                // The parent block passes null whenever no per-bus gain is requested, so the value
                // must be present here.
                PriroraAssert.Assert(initialGainValue != null, "initial gain must be specified if a gain function is to be created");

                parentBlock.StoreFunction(
                    m_gainFunction = new BusRoutingGainFunction(curRegularityName + "Gain",
                        sourceRegularity, sourceRegular, destRegular, initialGainValue, this)
                );
            }

            if (createMuteFunction)
            {
                // Of the functions stored here, only the mute function is stored with the
                // DestRouting LED colour.
                parentBlock.StoreFunction(
                    m_muteFunction = new BusRoutingMuteFunction(curRegularityName + "Mute",
                        sourceRegularity, sourceRegular, destRegular, BoolValueEventArgs.GetBoolValueEventArgs(initialMuteState), this),
                    LedColourType.DestRouting
                );
            }

            // Any one panner type creates both the local pan section and its selector switch. The
            // switch starts false, so the main path panner is used at first.
            if (createXyPanner | createIndividualLegPanner | createBalancePanner)
            {
                LocalPanSection = new PanSection(sourceRegularity, sourceRegular, m_busRoutingBlock, curRegularityName, destRegular, autoSection,
                    sectionColour,
                    createXyPanner, createIndividualLeg: createIndividualLegPanner, createBalance: createBalancePanner,
                    pannerUsesAutoWidthDepthHeight: pannerUsesAutoWidthDepthHeight);

                parentBlock.StoreFunction(
                    m_localPanFunction = new BusRoutingLocalPanFunction(
                        curRegularityName + "UseCrosspointPan", sourceRegularity, sourceRegular, destRegular, BoolValueEventArgs.False, this)
                );
            }

            // Every section gets a feed point function, so ShouldUsePostFaderFeedGain can always
            // query it.
            parentBlock.StoreFunction(
                m_feedPointFunction =
                    new BusRoutingFeedPointFunction(curRegularityName + "FeedPoint", sourceRegularity, sourceRegular, destRegular, initialFeedPoint, this)
            );

            m_crosspointBusFeed = new BusFeed(m_busRoutingBlock, destRegularity, destRegular);

            m_combinedCumulativeGainHolder = new GainHolder();
            m_crosspointBusFeed.SetFeedGainReporter(m_combinedCumulativeGainHolder);

            // Subscribed before the direct call below, so validity keeps following later
            // destination changes. The call itself sets the initial validity of the functions
            // created above.
            m_crosspointBusFeed.DestUsableChanged += UpdateOnFeedDestUsableChanged;

            UpdateOnFeedDestUsableChanged(this, EventArgs.Empty);

            // Runs DestBusRegularityCreated once the destination regularity exists, so the feed
            // point function can be linked to that bus's default feed point.
            PathBuilder.Instance.CallWhenRegularityCreated(destRegularity, DestBusRegularityCreated);
        }

        /// <summary>
        /// Called by the parent block once the path's blocks exist. Subscriptions come first so
        /// later gain changes are tracked; then the panner and gain are set from the current
        /// values.
        /// </summary>
        public void PathProcessingBlocksCreated()
        {
            UpdateFeedGainReporterSubscriptions();
            UpdatePannerToUse();
            UpdateCrosspointGain();
        }

        private void DestBusRegularityCreated(AssignerRegularity regularityCreated)
        {
            // If any link is missing (no path, no BusSettings block, or a block with no default
            // feed point function), the feed point function is left unchanged.
            var path = PathBuilder.Instance.PathStore.FindPath(m_destRegularity, m_destRegular);
            var curDestBusSettings = path?.GetProcessingBlock(Path.ProcessingBlockType.BusSettings) as BusSettingsProcessingBlock;
            BusDefaultFeedPointFunction busDefaultFeedPointFunction = curDestBusSettings?.BusDefaultFeedPointFunction;
            if (busDefaultFeedPointFunction != null)
            {
                m_feedPointFunction.SetDefaultFeedPointFunction(busDefaultFeedPointFunction);
            }
        }

        private bool ShouldUsePostFaderFeedGain()
        {
            // Any value other than PostFader selects the pre-fader reporter.
            BusFeedRelativeToFader busFeedRelativeToFader = m_feedPointFunction.GetFeedRelativeToFader();
            return busFeedRelativeToFader == BusFeedRelativeToFader.PostFader;
        }

        private void UpdateFeedGainReporterSubscriptions()
        {
            // Removes the handler from the reporter that no longer applies and adds it to the one
            // that does; null reporters are skipped.
            if (ShouldUsePostFaderFeedGain())
            {
                if (m_busRoutingBlock.PreFaderSendFeedGainReporter != null) m_busRoutingBlock.PreFaderSendFeedGainReporter.GainChanged -= UpdateOnPathSendGainChanged;
                if (m_busRoutingBlock.PostFaderSendFeedGainReporter != null) m_busRoutingBlock.PostFaderSendFeedGainReporter.GainChanged += UpdateOnPathSendGainChanged;
            }
            else
            {
                if (m_busRoutingBlock.PostFaderSendFeedGainReporter != null) m_busRoutingBlock.PostFaderSendFeedGainReporter.GainChanged -= UpdateOnPathSendGainChanged;
                if (m_busRoutingBlock.PreFaderSendFeedGainReporter != null) m_busRoutingBlock.PreFaderSendFeedGainReporter.GainChanged += UpdateOnPathSendGainChanged;
            }
        }

        /// <summary>
        /// After a feed point change, both the reporter subscription and the gain must follow the
        /// new pre- or post-fader choice.
        /// </summary>
        void IHasConfigurableFeed.UpdateFeedSource()
        {
            UpdateFeedGainReporterSubscriptions();
            UpdateCrosspointGain();
        }

        private void UpdateOnPathSendGainChanged(object sender, EventArgs e)
        {
            UpdateCrosspointGain();
        }

        #region Gain

        private void UpdateOnFeedDestUsableChanged(object sender, EventArgs e)
        {
            // False disables every routing function that exists; true enables them again.
            bool valid = m_crosspointBusFeed.DestUsable;

            foreach (GenericFunction curFunction in GetRoutingFunctions())
            {
                GenericFunctionValidityApplier.SetValidity(curFunction, valid);
            }
        }

        public void UpdateCrosspointGain()
        {
            var curFeedGainReporter = ShouldUsePostFaderFeedGain()
                ? m_busRoutingBlock.PostFaderSendFeedGainReporter
                : m_busRoutingBlock.PreFaderSendFeedGainReporter;

            // With no reporter (the path has no gain reporter block, or it is not set yet), the
            // feed gain counts as unity.
            double feedGain = curFeedGainReporter?.Gain ?? 1.0;

            double resultGain = feedGain;
            // Mute forces 0 whatever the feed gain is, and the per-bus gain step below is then
            // skipped.
            if (m_muteFunction?.CurrentBoolValue?.BoolValue == true)
                resultGain = 0;

            // The per-bus gain is held in dB and applied linearly. For example, a feed gain of 0.5
            // with a per-bus gain of 0 dB gives 0.5 × 1 = 0.5.
            if (resultGain != 0 && m_gainFunction != null)
                resultGain *= ProcessingBlockUtils.DBToGain(m_gainFunction.CurrentRealValue.RealValue);

            Trace.TraceEvent(TraceEventType.Verbose, "UpdateCrosspointGain source {0}, dest {1} {2}"
                             + " applying gain {3} (feedGain {4})",
                m_busRoutingBlock, m_destRegularity, m_destRegular, resultGain, feedGain);

            m_combinedCumulativeGainHolder.SetGain(resultGain);
        }

        #endregion

        #region Pan

        public void UpdatePannerToUse()
        {
            PanSection newPanSectionToUse;

            if (m_bypassUserPanControl)
            {
                newPanSectionToUse = m_busRoutingBlock.DefaultXyPannerPanSection;
            }
            else
            {
                // With no selector switch, the local pan section is used whenever one exists; with
                // a switch, true selects LocalPanSection.
                bool useLocalPan = m_localPanFunction != null ? m_localPanFunction.CurrentBoolValue.BoolValue : LocalPanSection != null;
                // PathMainPanSection is still null before OnOtherBlocksCreated and stays null if
                // the path has no panning block; in that case null is handed to the feed.
                newPanSectionToUse = useLocalPan ? LocalPanSection : m_busRoutingBlock.PathMainPanSection;
            }

            m_crosspointBusFeed.SetPanSectionToUse(newPanSectionToUse);
        }

        public void BypassUserPanControl(bool bypassPan)
        {
            Trace.TraceEvent(TraceEventType.Verbose, "BypassUserPanControl source {0} now {1} user pan control",
                m_busRoutingBlock, (bypassPan ? "bypassing" : "using"));

            // The flag must be set before UpdatePannerToUse, which reads it to choose the panner.
            m_bypassUserPanControl = bypassPan;
            UpdatePannerToUse();
        }

        #endregion
    }
}
