using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AudioServer.Common.PathLib;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioServer.PathLib
{
    /// <summary>
    /// One audio path (a regular of a path regularity) and the processing blocks it is made of.
    /// The blocks come from the registered builder, in the order its path config lists them; once
    /// every block of every path being built exists, blocks that need their neighbours are told
    /// (IInitUsesOtherBlocks).
    /// </summary>
    public abstract class Path
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("Path", SourceLevels.Information);

        private static PathProcessingBlockBuilder s_processingBlockBuilder;

        private readonly Dictionary<ProcessingBlockType, ProcessingBlock> m_processingBlocks = new Dictionary<ProcessingBlockType, ProcessingBlock>();

        public AssignerRegularity Regularity { get; }

        public int Regular { get; }

        protected Path(AssignerRegularity regularity, int regular)
        {
            Regularity = regularity;
            Regular = regular;
        }

        /// <summary>
        /// Sets the builder that makes the blocks of every path built from now on; a later call
        /// replaces it.
        /// </summary>
        public static void RegisterProcessingBlockBuilder(PathProcessingBlockBuilder processingBlockBuilder)
        {
            s_processingBlockBuilder = processingBlockBuilder;
        }

        /// <summary>
        /// The block of the given type, or null when the path has none.
        /// </summary>
        public ProcessingBlock GetProcessingBlock(ProcessingBlockType blockType)
        {
            lock (m_processingBlocks)
            {
                m_processingBlocks.TryGetValue(blockType, out ProcessingBlock processingBlock);
                return processingBlock;
            }
        }

        /// <summary>
        /// Makes the blocks the path config lists for this path's regularity. For a block type the
        /// config marks as shared by a sibling pair, the second path of the pair takes the first
        /// path's block.
        /// </summary>
        internal void BuildProcessingBlocks(PathStore pathStore)
        {
            var builder = s_processingBlockBuilder;
            if (builder == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, "{0}: no processing block builder registered", this);
                return;
            }

            IReadOnlyList<ProcessingBlockType> blockTypes = builder.PathConfig.GetProcessingBlockTypesIncluded(Regularity);
            if (blockTypes == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, "{0}: no processing block types configured", this);
                return;
            }

            bool isSecondOfPair = (Regular - Regularity.Min()) % 2 == 1;
            foreach (ProcessingBlockType blockType in blockTypes)
            {
                ProcessingBlock processingBlock;
                if (isSecondOfPair && builder.PathConfig.IsEvenPathCloneOfOdd(blockType, Regularity))
                {
                    processingBlock = pathStore.FindPath(Regularity, Regular - 1)?.GetProcessingBlock(blockType);
                }
                else
                {
                    processingBlock = builder.MakeBlock(blockType, Regularity, Regular, this);
                }

                if (processingBlock == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, "{0}: no {1} block made", this, blockType);
                    continue;
                }

                lock (m_processingBlocks)
                {
                    m_processingBlocks[blockType] = processingBlock;
                }

                processingBlock.AttachToPath(this);
            }
        }

        /// <summary>
        /// Tells each block that needs other blocks of the path that they all exist; a block held
        /// under two types is told once.
        /// </summary>
        internal void NotifyOtherBlocksCreated()
        {
            List<ProcessingBlock> blocks;
            lock (m_processingBlocks)
            {
                blocks = m_processingBlocks.Values.Distinct().ToList();
            }

            foreach (IInitUsesOtherBlocks block in blocks.OfType<IInitUsesOtherBlocks>())
            {
                block.OnOtherBlocksCreated();
            }
        }

        public override string ToString() => $"Path {Regularity} {Regular}";

        /// <summary>
        /// The kinds of block a path can hold. Some kinds are known under a second name.
        /// </summary>
        public enum ProcessingBlockType
        {
            Name,
            IoName,
            Meter,
            MonitorMeter,
            Fader,
            Pan,
            Solo,
            BusRouting,
            BusSettings,
            DirectFeed,
            Talkback,
            Mono,
            BehaveAsMono,
            SoloBus,
            Output,
            FollowMainMix,
            AltOutput,
            FormatReporter,
            AnalogueInputConfig,
            WordClock,
            FilterOrTruePeakConfig,
            TalkbackInputGain,
            VuMeterSpecificConfig,

            // Other names of the kinds above.

            /// <summary> The path's main panner. </summary>
            Panning = Pan,
            /// <summary> The bus routing crosspoints. </summary>
            BusRoutingMatrix = BusRouting,
            /// <summary> The fader, which reports its gain to the routing. </summary>
            GainReporterFader = Fader,
            /// <summary> The fader with its cut. </summary>
            FaderAndMute = Fader,
            /// <summary> The path's solo. </summary>
            PathSoloAdvanced = Solo,
        }
    }
}
