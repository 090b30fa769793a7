/*
 * Drives the crosspoint gains from one processing block's source path into one destination path,
 * which is identified by a regularity and a regular. Two formatting reporters track how many legs
 * each side controls. When either changes, or the feed gain reporter or the chosen pan section
 * signals a change, UpdateGains recomputes each source-leg by dest-leg gain as feed gain times pan
 * gain and sends it through the singleton MixerGainApplier. When a side shrinks, crosspoints that
 * fall out of range are zeroed first, and no gains are sent while the destination controls no
 * legs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AudioServer.Common.AudioUtils;
using PRIRORA.AudioServer.Common.MixerGainApplyingLib;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.ControlRoomCore.AudioServer.PathLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AudioServer.BusFeeds;

/// <summary>
/// A feed from a particular source Path that can drive a particular dest Bus.
/// </summary>
internal class BusFeed : IPanningDest
{
    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(BusFeed));
    /// <summary>
    /// One default pan section per parent processing block, reused by every feed from that block
    /// that calls UseDefaultRoutingPanSection; lookups and stores take a lock on the dictionary
    /// itself.
    /// </summary>
    private static readonly Dictionary<ProcessingBlock, PanSection> s_defaultRoutingPanSections = new Dictionary<ProcessingBlock, PanSection>();

    private IGainReporter m_feedGainReporter;
    private PanSection m_panSection;
    private readonly AssignerRegularity m_destRegularity;
    private readonly int m_destRegular;
    private readonly ProcessingBlock m_parentProcessingBlock;
    private readonly SignalFlowPathFormattingReporter m_sourcePathFormatReporter;
    private readonly RoutingDestPathFormattingReporter m_destPathFormatReporter;
    /// <summary>
    /// Leg counts last used to compute gains, kept so a change handler can tell how far a side
    /// shrank and zero the crosspoints past the new count.
    /// </summary>
    private int m_numSourceLegsForGains;
    private int m_numDestLegsForGains;

    /// <summary>
    /// Gets a value indicating whether the dest path of this feed exists.
    /// </summary>
    public bool DestUsable { get; private set; }

    /// <summary>
    /// Event that is raised when the value of <see cref="DestUsable" /> changes.
    /// </summary>
    public event EventHandler DestUsableChanged;

    public BusFeed(ProcessingBlock parentProcessingBlock, AssignerRegularity destRegularity, int destRegular)
    {
        m_parentProcessingBlock = parentProcessingBlock;
        m_destRegularity = destRegularity;
        m_destRegular = destRegular;

        m_sourcePathFormatReporter = new SignalFlowPathFormattingReporter(parentProcessingBlock.Regularity, parentProcessingBlock.Regular);
        m_sourcePathFormatReporter.FormattingChanged += SourceFormatOrFormatComponentChanged;

        m_destPathFormatReporter = new RoutingDestPathFormattingReporter(destRegularity, destRegular);
        m_destPathFormatReporter.FormattingChanged += DestFormatOrFormatComponentChanged;

        // The source side is read first, while m_numDestLegsForGains is still 0 and DestUsable is
        // still false, so this call only records the source leg count and UpdateGains returns
        // early; the dest call below then sets DestUsable and sends the first full set of gains.
        SourceFormatOrFormatComponentChanged(this, EventArgs.Empty);
        DestFormatOrFormatComponentChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// Sets the function to use to get the gain of this feed.
    /// </summary>
    public void SetFeedGainReporter(IGainReporter feedGainReporter)
    {
        // The old reporter is unsubscribed so it no longer triggers UpdateGains; passing null
        // leaves the feed at unity feed gain.
        IGainReporter previousGainReporter = m_feedGainReporter;
        if (previousGainReporter != null)
        {
            previousGainReporter.GainChanged -= FeedGainReporterOnGainChanged;
        }

        if (feedGainReporter != null)
        {
            feedGainReporter.GainChanged += FeedGainReporterOnGainChanged;
        }

        m_feedGainReporter = feedGainReporter; // may be null
        UpdateGains();
    }

    private void FeedGainReporterOnGainChanged(object sender, EventArgs e)
    {
        UpdateGains();
    }

    /// <summary>
    /// Sets the PanSection to use to control the gain of this feed.
    /// </summary>
    public void SetPanSectionToUse(PanSection panSection)
    {
        // Deregistering from the old pan section first stops it calling PanGainsChanged on this
        // feed.
        m_panSection?.RemovePanningDest(this);
        panSection?.AddPanningDest(this);
        m_panSection = panSection; // may be null
        UpdateGains();
    }

    /// <summary>
    /// Sets the feed to use a default panner that provides simple level and panning controls
    /// </summary>
    public void UseDefaultRoutingPanSection()
    {
        PanSection panSection;
        lock (s_defaultRoutingPanSections)
        {
            s_defaultRoutingPanSections.TryGetValue(m_parentProcessingBlock, out panSection);
        }

        // Nothing cached for this block yet, so create its default pan section and cache it for
        // later feeds from the same block.
        if (panSection == null)
        {
            panSection = new PanSection(m_parentProcessingBlock.Regularity, m_parentProcessingBlock.Regular, m_parentProcessingBlock, "BusFeedDefaultPanner",
                0, null, null, true, false, false, false, false, false, false, false, false, true);

            lock (s_defaultRoutingPanSections)
            {
                s_defaultRoutingPanSections[m_parentProcessingBlock] = panSection;
            }
        }

        SetPanSectionToUse(panSection);
    }

    private void SourceFormatOrFormatComponentChanged(object sender, EventArgs e)
    {
        int previousNumLegs = m_numSourceLegsForGains;
        m_numSourceLegsForGains = m_sourcePathFormatReporter.NumLegsControlled;
        // Example: the source drops from 4 legs to 2 with 2 dest legs, so the crosspoints for
        // source legs 2 and 3 into dest legs 0 and 1 are set to 0 before the remaining gains are
        // recomputed.
        if (m_numSourceLegsForGains < previousNumLegs)
        {
            for (int destLegOffset = 0, numDestLegsForGains = m_numDestLegsForGains; destLegOffset < numDestLegsForGains; destLegOffset++)
            {
                for (int sourceLegOffset = m_numSourceLegsForGains; sourceLegOffset < previousNumLegs; sourceLegOffset++)
                {
                    ApplyGainToHardware(sourceLegOffset, destLegOffset, 0.0);
                }
            }
        }

        UpdateGains();
    }

    private void DestFormatOrFormatComponentChanged(object sender, EventArgs e)
    {
        int previousNumLegs = m_numDestLegsForGains;
        m_numDestLegsForGains = m_destPathFormatReporter.NumLegsControlledAsRoutingDest;
        // Crosspoints past the new dest count are zeroed only when the dest reporter is format
        // aware; otherwise this handler leaves them untouched.
        if (m_destPathFormatReporter.IsFormatAware && m_numDestLegsForGains < previousNumLegs)
        {
            for (int sourceLegOffset = 0, numSourceLegsForGains = m_numSourceLegsForGains; sourceLegOffset < numSourceLegsForGains; sourceLegOffset++)
            {
                for (int destLegOffset = m_numDestLegsForGains; destLegOffset < previousNumLegs; destLegOffset++)
                {
                    ApplyGainToHardware(sourceLegOffset, destLegOffset, 0.0);
                }
            }
        }

        // DestUsable is refreshed before UpdateGains, which returns early while the dest controls
        // no legs.
        UpdateDestUsable();

        // Notify our panner that destination formatting has changed
        m_panSection?.DestFormatChanged(this);

        UpdateGains();
    }

    private void UpdateDestUsable()
    {
        DestUsable = m_destPathFormatReporter.NumLegsControlledAsRoutingDest > 0;
        DestUsableChanged?.Invoke(this, EventArgs.Empty);
    }

    private void UpdateGains()
    {
        // Fields are read into locals once, so the whole pass uses one format, one pan section and
        // one pair of leg counts.
        Format destFormat = CurrentDestFormat;

        PanSection panSection = m_panSection;

        int numSourceLegsForGains = m_numSourceLegsForGains;
        int numDestLegsForGains = m_numDestLegsForGains;
        if (!DestUsable)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "No gains to set for {0} to {1} {2} as dest Path is not currently available to this source.", m_parentProcessingBlock, m_destRegularity, m_destRegular);
            return;
        }

        double feedGain = m_feedGainReporter?.Gain ?? 1; // fall back to unity gain if we don't have a feed gain reporter
        for (int sourceLegOffset = 0; sourceLegOffset < numSourceLegsForGains; sourceLegOffset++)
        {
            for (int destLegOffset = 0; destLegOffset < numDestLegsForGains; destLegOffset++)
            {
                // Pan gain stays 1 when there is no pan section or no dest format, and also for a
                // dest leg beyond the format's component count, which is logged as an error.
                double panGain = 1;
                if (panSection != null && destFormat != null)
                {
                    if (destLegOffset < destFormat.FormatComponents.Count)
                    {
                        panGain = panSection.GetPanGain(destFormat.FormatComponents[destLegOffset], sourceLegOffset);
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, $"Invalid dest leg number {destLegOffset} for {m_destRegularity} {m_destRegular} with format {destFormat}");
                    }
                }

                // Example: a feed gain of 0.5 and a pan gain of 0.7 give 0.35 for this crosspoint.
                double finalGain = feedGain * panGain;
                ApplyGainToHardware(sourceLegOffset, destLegOffset, finalGain);
            }
        }
    }

    private void ApplyGainToHardware(int sourceLegOffset, int destLegOffset, double gain)
    {
        s_trace.TraceEvent(TraceEventType.Verbose, "ApplyGainToHardware source {0}, offset {1}, dest {2} {3}, offset {4}, applying gain {5}.", m_parentProcessingBlock, sourceLegOffset, m_destRegularity, m_destRegular, destLegOffset, gain);
        Singleton<MixerGainApplier>.Instance.ApplyCrosspointGain(m_parentProcessingBlock.Regularity, m_parentProcessingBlock.Regular, sourceLegOffset, m_destRegularity, m_destRegular, destLegOffset, gain);
    }

    void IPanningDest.PanGainsChanged()
    {
        UpdateGains();
    }

    /// <summary>
    /// The panner sees a single format, the current dest path format, and the array form is left
    /// null.
    /// </summary>
    void IPanningDest.GetDestFormats(out Format format, out Format[] formats)
    {
        formats = null;
        format = CurrentDestFormat;
    }

    private Format CurrentDestFormat => m_destPathFormatReporter.Format;
}
