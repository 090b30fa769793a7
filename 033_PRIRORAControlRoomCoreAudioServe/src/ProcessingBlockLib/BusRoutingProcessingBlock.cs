/*
 * Builds, for one source path, a grid of bus routing sections: one for each regular of each
 * destination regularity in the DestBusInfo list, keyed first by regularity and then by regular.
 * Each DestBusInfo entry decides which per-bus gain, mute, panner and feed point options its
 * sections get. After every processing block of the parent path exists, OnOtherBlocksCreated picks
 * up the path's main pan section and its pre- and post-fader gain reporters. It then tells each
 * section to subscribe to gain changes and to compute its initial panner and gain.
 * BypassUserPanControl switches one crosspoint to the shared default XY panner.
 */
using PRIRORA.AudioServer.Common.PathLib;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.AudioServer.PathLib;
using PRIRORA.ControlRoomCore.AudioServer.BusFeeds;
using PRIRORA.DisplayUtils;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    /// <summary> Holds the RoutingSections for a given path. For storing functions, uses the same function group (index) as the parent </summary>
    internal class BusRoutingProcessingBlock : ProcessingBlock, IInitUsesOtherBlocks
    {
        public static readonly SeverityTraceSource Trace = new SeverityTraceSource("BusRoutingProcessingBlock", SourceLevels.Information);

        // each assigner regularity has dictionary of regulars, and each regular has a bus routing section. Note this is two fixed level dictionaries stacked.
        private readonly Dictionary<AssignerRegularity, Dictionary<int, BusRoutingSection>> m_routingSections = new Dictionary<AssignerRegularity, Dictionary<int, BusRoutingSection>>();

        /// <summary>
        /// Describes one destination regularity: which per-bus functions its crosspoints get and
        /// the values they start with.
        /// </summary>
        public class DestBusInfo
        {
            public AssignerRegularity DestRegularity { get; }
            public bool PerBusIndependentXyPanning { get; }
            public bool PerBusIndependentIndividualLegPanning { get; }
            public bool PerBusIndependentBalancePanning { get; }
            public bool PannersUseAutoWidthDepthHeight { get; }
            public bool PerBusVariableGain { get; }
            public bool PerBusMute { get; }
            public BusFeedPoint InitialFeedPoint { get; }
            public IReadOnlyList<BusFeedPoint> ValidFeedPoints { get; }
            /// <summary>
            /// When null, the sections use the block's own AutoSection instead.
            /// </summary>
            public AutoSection? AutoSection { get; }
            /// <summary>
            /// Read only when PerBusVariableGain is true: true starts the gain at 0 dB and false
            /// starts it at the fader-closed value.
            /// </summary>
            public bool InitialGain0dB { get; }
            public bool InitialMuteState { get; }

            /// <summary>
            /// With the defaults, a section gets no gain, mute or panners. It then has only a feed
            /// point function and follows the path's main panner.
            /// </summary>
            public DestBusInfo(
                AssignerRegularity destRegularity, BusFeedPoint initialFeedPoint,
                IReadOnlyList<BusFeedPoint> validFeedPoints, AutoSection? autoSection = NetworkTypes.AutoSection.Routing,
                bool perBusIndependentXyPanning = false, bool perBusIndependentIndividualLegPanning = false, bool perBusIndependentBalancePanning = false,
                bool pannersUseAutoWidthDepthHeight = false,
                bool perBusVariableGain = false,
                bool perBusMute = false, bool initialGain0dB = false, bool initialMuteState = false
            )
            {
                DestRegularity = destRegularity;
                InitialFeedPoint = initialFeedPoint;
                ValidFeedPoints = validFeedPoints;
                AutoSection = autoSection;
                PerBusIndependentXyPanning = perBusIndependentXyPanning;
                PerBusIndependentIndividualLegPanning = perBusIndependentIndividualLegPanning;
                PerBusIndependentBalancePanning = perBusIndependentBalancePanning;
                PannersUseAutoWidthDepthHeight = pannersUseAutoWidthDepthHeight;
                PerBusVariableGain = perBusVariableGain;
                PerBusMute = perBusMute;
                InitialGain0dB = initialGain0dB;
                InitialMuteState = initialMuteState;
            }
        }

        public Path ParentPath { get; }

        /// <summary>
        /// Null until OnOtherBlocksCreated finds a PanProcessingBlock on the parent path.
        /// </summary>
        public PanSection PathMainPanSection { get; private set; }
        /// <summary>
        /// A single panner shared by all sections of this block, so every bypassed crosspoint pans
        /// the same way.
        /// </summary>
        public PanSection DefaultXyPannerPanSection { get; }

        /// <summary>
        /// Filled from the path's GainReporterFader block in OnOtherBlocksCreated. While a reporter
        /// is null, sections treat the feed gain as 1.0.
        /// </summary>
        public IGainReporter PreFaderSendFeedGainReporter { get; private set; }
        public IGainReporter PostFaderSendFeedGainReporter { get; private set; }

        /// <summary>
        /// Only sections that have a local pan section contribute; WhereNotNull drops the others.
        /// </summary>
        public IEnumerable<PanSection> CrosspointPanSections
        {
            get
            {
                return m_routingSections.Values
                    .SelectMany(curRegularityData => curRegularityData.Values)
                    .Select(curRoutingSection => curRoutingSection.LocalPanSection)
                    .WhereNotNull();
            }
        }

        public BusRoutingProcessingBlock(
            AssignerRegularity sourceRegularity, int sourceRegular, PRIRORA.AudioServer.PathLib.Path parentPath,
            AutoSection defaultAutoSection, IReadOnlyList<DestBusInfo> destinationsToRouteTo
        ) : base(sourceRegularity, sourceRegular, defaultAutoSection, LedColourType.Default, false, false)
        {
            PriroraAssert.Assert(parentPath != null);
            PriroraAssert.Assert(destinationsToRouteTo != null);

            ParentPath = parentPath;

            // Built once at construction, before any routing section exists, because sections that
            // bypass user pan control fall back to it.
            DefaultXyPannerPanSection = new PanSection(sourceRegularity, sourceRegular, this, "DefaultXYPanner", 0, null, null,
                true, false, false, false, false, false, false, false, false, true);

            foreach (DestBusInfo curDestBusInfo in destinationsToRouteTo)
            {
                AssignerRegularity destRegularity = curDestBusInfo.DestRegularity;
                bool perBusIndependentXyPanning = curDestBusInfo.PerBusIndependentXyPanning,
                    perBusIndependentIndividualLegPanning = curDestBusInfo.PerBusIndependentIndividualLegPanning,
                    perBusIndependentBalancePanning = curDestBusInfo.PerBusIndependentBalancePanning,
                    panningUsesAutoWidthDepthHeight = curDestBusInfo.PannersUseAutoWidthDepthHeight;
                bool perBusVariableGain = curDestBusInfo.PerBusVariableGain,
                    perBusMute = curDestBusInfo.PerBusMute,
                    initialMuteState = curDestBusInfo.InitialMuteState,
                    initialGain0dB = curDestBusInfo.InitialGain0dB;
                // A null AutoSection in the entry falls back to the default auto section given to
                // the base constructor.
                AutoSection autoSection = curDestBusInfo.AutoSection ?? base.AutoSection;
                var initialFeedPoint = curDestBusInfo.InitialFeedPoint;
                IReadOnlyList<BusFeedPoint> validFeedPoints = curDestBusInfo.ValidFeedPoints;
                /* this is the normal colour for the given destRegularity. */
                LedColourType sectionColour = GetDestinationRoutingColour(destRegularity);

                var curRegularityRoutingSections = new Dictionary<int, BusRoutingSection>();

                // One value object is shared by all sections of this regularity. It is null when
                // no gain function is requested, and BusRoutingSection asserts it is non-null only
                // when it creates a gain function.
                RealValueEventArgs initialGainValue = perBusVariableGain
                    ? (initialGain0dB ? s_zeroGainValueEventArgs : s_faderClosedValueEventArgs)
                    : null;

                // One section for each regular, keyed by the regular number, so a regularity with
                // N regulars adds N sections.
                foreach (int dest in destRegularity.AllRegulars())
                {
                    // Dictionary.Add throws if AllRegulars yields the same regular twice.
                    curRegularityRoutingSections.Add(dest,
                        new BusRoutingSection(
                            sourceRegularity, sourceRegular,
                            destRegularity, dest,
                            this,
                            initialFeedPoint, validFeedPoints,
                            perBusVariableGain, initialGainValue,
                            perBusMute, initialMuteState,
                            perBusIndependentXyPanning, perBusIndependentIndividualLegPanning, perBusIndependentBalancePanning,
                            panningUsesAutoWidthDepthHeight,
                            autoSection, sectionColour
                        )
                    );
                }

                // Dictionary.Add throws if two DestBusInfo entries name the same destination
                // regularity.
                m_routingSections.Add(destRegularity, curRegularityRoutingSections);
            }
        }

        /// <summary>
        /// Must run after all of the parent path's processing blocks exist. Until then
        /// PathMainPanSection and both gain reporters are null, and no section has subscribed to
        /// gain changes.
        /// </summary>
        void IInitUsesOtherBlocks.OnOtherBlocksCreated()
        {
            // "as" yields null when the block is missing or of another type; the property then
            // stays unchanged.
            var mainPanningProcessingBlock = ParentPath.GetProcessingBlock(Path.ProcessingBlockType.Panning) as PanProcessingBlock;
            if (mainPanningProcessingBlock != null)
            {
                PathMainPanSection = mainPanningProcessingBlock.PanSection;
            }

            var gainReporterProcessingBlock = ParentPath.GetProcessingBlock(Path.ProcessingBlockType.GainReporterFader) as GainReporterFaderProcessingBlock;
            if (gainReporterProcessingBlock != null)
            {
                PreFaderSendFeedGainReporter = gainReporterProcessingBlock.PreFaderGainReporter;
                PostFaderSendFeedGainReporter = gainReporterProcessingBlock.PostFaderGainReporter;
            }

            // Sections are notified only after both lookups, because they read these properties
            // when subscribing and when choosing their panner.
            foreach (var curRegularityData in m_routingSections.Values)
            {
                foreach (var curRoutingSection in curRegularityData.Values)
                {
                    curRoutingSection.PathProcessingBlocksCreated();
                }
            }
        }

        #region Static Helper Functions

        /// <summary>
        /// A destination regularity with no entry in the master default colour table gets the
        /// default LED colour.
        /// </summary>
        private static LedColourType GetDestinationRoutingColour(AssignerRegularity destRegularity)
        {
            return ColourConstants.MasterRegularityDefaultColours
                .TryGetValueOrDefault(destRegularity, LedColourType.Default);
        }

        #endregion

        private static readonly RealValueEventArgs s_zeroGainValueEventArgs = new RealValueEventArgs(0);
        /// <summary>
        /// A very large attenuation in dB for a fader that starts closed; DBToGain in
        /// UpdateCrosspointGain turns it into a linear gain of practically zero.
        /// </summary>
        private static readonly RealValueEventArgs s_faderClosedValueEventArgs = new RealValueEventArgs(-10000);

        /// <summary>
        /// Returns false and changes nothing when either the regularity or the regular has no
        /// section. For example, an unknown destRegular in a known regularity leaves
        /// busRoutingSection null, so the method returns false.
        /// </summary>
        public bool BypassUserPanControl(bool bypassPan, AssignerRegularity destRegularity, int destRegular)
        {
            BusRoutingSection busRoutingSection = null;
            bool found = false;
            Dictionary<int, BusRoutingSection> busRoutingBank;
            if (m_routingSections.TryGetValue(destRegularity, out busRoutingBank))
            {
                busRoutingBank.TryGetValue(destRegular, out busRoutingSection);
            }

            if (busRoutingSection != null)
            {
                busRoutingSection.BypassUserPanControl(bypassPan);
                found = true;
            }
            return found;
        }
    }
}
