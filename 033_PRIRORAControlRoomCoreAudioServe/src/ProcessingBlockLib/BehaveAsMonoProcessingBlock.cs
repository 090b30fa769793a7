/*
 * Makes an output path behave as mono when its switch is on. It bypasses the user pan controls of
 * every bus routing block feeding the path, applies a restriction on the path's mono function, and
 * tells the output block to switch mode. The feeding bus routing blocks are gathered once in the
 * constructor from the paths already in the path store. The mono override and the output
 * configuration are only fetched in OnOtherBlocksCreated, which then applies the current state for
 * the first time. An inverted adaptor switch exposes the same setting as "BehaveAsFormatted".
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.AudioServer.Common.PathLib;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.AudioServer.PathLib;
using PRIRORA.DisplayUtils;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    internal class BehaveAsMonoProcessingBlock : ProcessingBlock,
        IInitUsesOtherBlocks
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("BehaveAsMonoBlock");

        private static readonly string[] s_behaveAsFormattedSwitchLegends =
        {
            "Fmtd", "Formatted"
        };

        private readonly BehaveAsMonoFunction m_behaveAsMonoFunction;
        private readonly IReadOnlyList<BusRoutingProcessingBlock> m_busRoutingBlocksFeedingThisPath;

        private readonly Path m_parentPath;

        /// <summary>
        /// This and the output configuration stay null until OnOtherBlocksCreated runs, and also
        /// stay null if the path lacks the matching block. The update method skips them with ?.
        /// when they are null.
        /// </summary>
        private FunctionOverrider? m_pathMonoFunctionOverrideToMono;
        private IConfiguresOutputMode? m_outputBlockOutputConfiguration;

        public BehaveAsMonoProcessingBlock(Path parentPath, IReadOnlyList<AssignerRegularity> regularitiesFeedingThisPath) : base(parentPath.Regularity, parentPath.Regular,
            AutoSection.Auto2, LedColourType.None)
        {
            m_parentPath = parentPath;
            StoreFunction(m_behaveAsMonoFunction = new BehaveAsMonoFunction("BehaveAsMono", Regularity, Regular, 0, this));
            // The adaptor reuses the mono switch's assigner id, so "Formatted" always shows the
            // opposite of mono and setting it drives the same function.
            StoreAdaptorAssignerFunction(new InvertSwitch(m_behaveAsMonoFunction.GenericAssignerFunction.Id, "BehaveAsFormatted", s_behaveAsFormattedSwitchLegends).InvertedAssignerFunction);

            var pathStore = PathBuilder.Instance.PathStore;
            var busRoutingBlocksFeedingThisPath = new List<BusRoutingProcessingBlock>();
            // Every regular of every feeding regularity is visited. A missing path, or a path
            // without a BusRoutingProcessingBlock, is traced and skipped, so the list may hold
            // fewer blocks than there are feeding paths.
            foreach (var inputRegularity in regularitiesFeedingThisPath)
            {
                foreach (var inputRegular in inputRegularity.AllRegulars())
                {
                    var inputPath = pathStore.FindPath(inputRegularity, inputRegular);
                    if (inputPath == null)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, $"Failed to find feeding Path {inputRegularity} {inputRegular}");
                        continue;
                    }

                    if (inputPath.GetProcessingBlock(Path.ProcessingBlockType.BusRoutingMatrix) is not BusRoutingProcessingBlock busRoutingBlockFeed)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, $"Failed to find BusRoutingBlock for {inputPath}");
                        continue;
                    }

                    busRoutingBlocksFeedingThisPath.Add(busRoutingBlockFeed);
                }
            }

            m_busRoutingBlocksFeedingThisPath = busRoutingBlocksFeedingThisPath;
        }

        /// <summary>
        /// This runs after all blocks are built, because the mono and output blocks of the same
        /// path may not exist yet when the constructor runs.
        /// </summary>
        void IInitUsesOtherBlocks.OnOtherBlocksCreated()
        {
            var monoBlock = m_parentPath.GetProcessingBlock(Path.ProcessingBlockType.Mono);
            if (monoBlock != null)
            {
                // A Mono block that is not a MonoProcessingBlock leaves the override null.
                m_pathMonoFunctionOverrideToMono = (monoBlock as MonoProcessingBlock)?.MonoFunctionOverrideToMono;
            }

            var outputBlock = m_parentPath.GetProcessingBlock(Path.ProcessingBlockType.Output) as OutputProcessingBlock;
            m_outputBlockOutputConfiguration = outputBlock?.ConfigurableOutputMode;

            UpdateBehaveAsMonoState();
        }

        public void UpdateBehaveAsMonoState()
        {
            var behaveAsMono = m_behaveAsMonoFunction.CurrentBoolValue.BoolValue;
            var makeBypassed = behaveAsMono;
            foreach (var busRoutingBlock in m_busRoutingBlocksFeedingThisPath)
            {
                // Each feeding bus routing block is told which destination path (Regularity,
                // Regular) is asking, so the bypass applies to the pans feeding this path.
                busRoutingBlock.BypassUserPanControl(makeBypassed, Regularity, Regular);
            }

            if (behaveAsMono)
            {
                // This block is passed as the owner of the restriction, so removing it later
                // undoes only this block's restriction.
                m_pathMonoFunctionOverrideToMono?.ApplyRestriction(this);
            }
            else
            {
                m_pathMonoFunctionOverrideToMono?.RemoveRestriction(this);
            }

            m_outputBlockOutputConfiguration?.SetOutputToBehaveAsMono(behaveAsMono);
        }
    }
}
