using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.AudioServer.Common.AudioUtils;
using PRIRORA.AudioServer.Common.PathLib;
using PRIRORA.AudioServer.PathLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AudioServer.Common.ProcessingBlockLib
{
    /// <summary>
    /// One stage of an audio path (fader, pan, routing, ...) or of a centre section: it owns the
    /// functions that control the stage, all on the block's regularity and regular. A block built
    /// into a path learns the path's format once attached to it.
    /// </summary>
    public abstract class ProcessingBlock
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ProcessingBlock", SourceLevels.Information);

        private readonly LedColourType m_defaultColour;
        private readonly bool m_formatLocked;
        private readonly List<GenericFunction> m_functions = new List<GenericFunction>();
        private readonly List<AssignerFunction> m_assignerFunctions = new List<AssignerFunction>();
        private readonly List<Action> m_waitingForPath = new List<Action>();

        public AssignerRegularity Regularity { get; }

        public int Regular { get; }

        /// <summary>
        /// The automation section the block's functions belong to.
        /// </summary>
        public AutoSection AutoSection { get; }

        /// <summary>
        /// The path the block was built into; null for a block outside any path.
        /// </summary>
        public Path ParentPath { get; private set; }

        /// <summary>
        /// The whole format of the parent path, when the path carries one.
        /// </summary>
        public IFormatAware FormatInfo => (ParentPath as IHasFormatAware)?.FormatAware;

        /// <summary>
        /// The parent path's leg of a shared format, when the path is one leg of a sibling pair.
        /// </summary>
        public IFormatComponentAware FormatComponentInfo => (ParentPath as IHasFormatComponentAware)?.FormatComponentAware;

        /// <summary>
        /// True once AddGroupAwareFunction has run: the block's group-aware functions follow the
        /// format of the block's whole group (e.g. both legs of a sibling pair).
        /// </summary>
        public bool IsGroupAware => GroupFormattingReporter != null;

        /// <summary>
        /// The format reporter shared by the block's group-aware functions; null until
        /// AddGroupAwareFunction.
        /// </summary>
        public ProcessingBlockFormattingReporter GroupFormattingReporter { get; private set; }

        /// <param name="defaultColour">LED colour given to stored functions unless StoreFunction names another.</param>
        /// <param name="groupAware">Makes the block group-aware at once (see AddGroupAwareFunction).</param>
        /// <param name="formatLocked">Stored functions that can replace their grouping take the format-locked one.</param>
        protected ProcessingBlock(AssignerRegularity regularity, int regular, AutoSection autoSection, LedColourType defaultColour = LedColourType.Default,
                                  bool groupAware = false, bool formatLocked = false)
        {
            Regularity = regularity;
            Regular = regular;
            AutoSection = autoSection;
            m_defaultColour = defaultColour;
            m_formatLocked = formatLocked;
            if (groupAware)
            {
                AddGroupAwareFunction();
            }
        }

        protected ProcessingBlock(AssignerRegularity regularity, int regular, bool groupAware)
            : this(regularity, regular, AutoSection.None, LedColourType.Default, groupAware)
        {
        }

        /// <summary>
        /// Keeps the function with the block and gives its control the colour (the block's default
        /// colour when null; the None colour leaves the function's own).
        /// </summary>
        public void StoreFunction(GenericFunction function, LedColourType? colour = null)
        {
            if (function == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, "{0}: StoreFunction given no function", this);
                return;
            }

            lock (m_functions)
            {
                m_functions.Add(function);
            }

            LedColourType ledColour = colour ?? m_defaultColour;
            if (ledColour != LedColourType.None)
            {
                function.GenericAssignerFunction.SetBaseColour(ledColour);
            }

            if (m_formatLocked && function is IHasReplaceableGenericGrouping replaceableGrouping)
            {
                function.SwapGenericGrouping(replaceableGrouping.BuildGenericGrouping(GenericGroupingPurpose.FormatLocked));
            }
        }

        /// <summary>
        /// Keeps an assigner function (one with no generic function behind it) with the block.
        /// </summary>
        public void StoreAssignerFunction(AssignerFunction assignerFunction)
        {
            lock (m_assignerFunctions)
            {
                m_assignerFunctions.Add(assignerFunction);
            }
        }

        /// <summary>
        /// Keeps an adaptor's function (one that drives another function of the block) with the
        /// block.
        /// </summary>
        public void StoreAdaptorAssignerFunction(AssignerFunction adaptorAssignerFunction) => StoreAssignerFunction(adaptorAssignerFunction);

        /// <summary>
        /// Makes the block group-aware: its group-aware functions share one reporter of the block's
        /// format. Call before making those functions.
        /// </summary>
        public void AddGroupAwareFunction()
        {
            if (GroupFormattingReporter == null)
            {
                GroupFormattingReporter = new ProcessingBlockFormattingReporter(this);
            }
        }

        /// <summary>
        /// Calls the action once the block is in its path and the path carries a whole format.
        /// </summary>
        protected void CallWhenFormatInfoReady(Action action) => CallWhenAttachedToPath(() =>
        {
            if (FormatInfo != null)
            {
                action();
            }
        });

        /// <summary>
        /// Calls the action once the block is in its path and the path is one leg of a shared format.
        /// </summary>
        protected void CallWhenFormatComponentInfoReady(Action action) => CallWhenAttachedToPath(() =>
        {
            if (FormatComponentInfo != null)
            {
                action();
            }
        });

        /// <summary>
        /// Calls the action once the block is in its path (at once if it already is).
        /// </summary>
        public void CallWhenAttachedToPath(Action action)
        {
            lock (m_waitingForPath)
            {
                if (ParentPath == null)
                {
                    m_waitingForPath.Add(action);
                    return;
                }
            }

            action();
        }

        internal void AttachToPath(Path path)
        {
            Action[] waiting;
            lock (m_waitingForPath)
            {
                // A block shared by a sibling pair stays with the first path it joined.
                if (ParentPath != null)
                {
                    return;
                }

                ParentPath = path;
                waiting = m_waitingForPath.ToArray();
                m_waitingForPath.Clear();
            }

            foreach (var action in waiting)
            {
                action();
            }
        }

        public override string ToString() => $"{GetType().Name} {Regularity} {Regular}";
    }

    /// <summary>
    /// A block that needs other blocks of its path, which may be made after it.
    /// </summary>
    public interface IInitUsesOtherBlocks
    {
        /// <summary>
        /// Called once every block of the path exists.
        /// </summary>
        void OnOtherBlocksCreated();
    }

    /// <summary>
    /// Names of functions every product's blocks make the same way (ToString gives the function
    /// name).
    /// </summary>
    public enum StandardFunctionName
    {
        DimLevel,
        PhaseLeft,
        MonoSum,
        Dim,
        Cut,
        FeedAltOutput,
        MonoOutput
    }
}
