using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AudioServer.PathLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioServer.Common.PathLib
{
    /// <summary>
    /// Builds the program's paths and keeps them in its PathStore. There is one builder in the
    /// program (the product's path initialisation); it becomes SingleInstance when made. Code that
    /// needs a path which may not be built yet asks to be called when its regularity is created.
    /// </summary>
    public abstract class PathBuilder
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PathBuilder", SourceLevels.Information);

        private static PathBuilder s_singleInstance;

        private readonly object m_lock = new object();
        private readonly HashSet<AssignerRegularity> m_createdRegularities = new HashSet<AssignerRegularity>();
        private readonly Dictionary<AssignerRegularity, List<Action<AssignerRegularity>>> m_waitingForRegularity = new Dictionary<AssignerRegularity, List<Action<AssignerRegularity>>>();

        /// <summary>
        /// The program's path builder, or null before one is made.
        /// </summary>
        public static PathBuilder SingleInstance => s_singleInstance;

        /// <summary>
        /// The program's path builder; asserts when none has been made yet.
        /// </summary>
        public static PathBuilder Instance
        {
            get
            {
                PriroraAssert.Assert(s_singleInstance != null, "PathBuilder.Instance used before the path builder was made");
                return s_singleInstance;
            }
        }

        public PathStore PathStore { get; } = new PathStore();

        protected PathBuilder()
        {
            PriroraAssert.Assert(s_singleInstance == null, "A second PathBuilder was made; it replaces the first");
            s_singleInstance = this;
        }

        /// <summary>
        /// Calls the action once the paths of the regularity have been built (at once if they
        /// already are).
        /// </summary>
        public void CallWhenRegularityCreated(AssignerRegularity regularity, Action<AssignerRegularity> action)
        {
            lock (m_lock)
            {
                if (!m_createdRegularities.Contains(regularity))
                {
                    if (!m_waitingForRegularity.TryGetValue(regularity, out var waiting))
                    {
                        m_waitingForRegularity.Add(regularity, waiting = new List<Action<AssignerRegularity>>());
                    }

                    waiting.Add(action);
                    return;
                }
            }

            action(regularity);
        }

        /// <summary>
        /// Makes a path per regular of each regularity, then the blocks of every path, then tells
        /// blocks that use other blocks, then reports each regularity as created, in the order
        /// given. Blocks may thus find any path of the batch in the store, though its blocks exist
        /// only once the regularity is reported created.
        /// </summary>
        protected void BuildPaths(IReadOnlyList<AssignerRegularity> pathRegularities, Stopwatch initTimer)
        {
            var builtPaths = new List<Path>();
            foreach (AssignerRegularity regularity in pathRegularities)
            {
                foreach (int regular in regularity.AllRegulars())
                {
                    Path path = BuildPath(regularity, regular);
                    PathStore.Add(path);
                    builtPaths.Add(path);
                }
            }

            foreach (Path path in builtPaths)
            {
                path.BuildProcessingBlocks(PathStore);
            }

            foreach (Path path in builtPaths)
            {
                path.NotifyOtherBlocksCreated();
            }

            foreach (AssignerRegularity regularity in pathRegularities)
            {
                List<Action<AssignerRegularity>> waiting;
                lock (m_lock)
                {
                    m_createdRegularities.Add(regularity);
                    m_waitingForRegularity.Remove(regularity, out waiting);
                }

                foreach (var action in waiting ?? new List<Action<AssignerRegularity>>())
                {
                    action(regularity);
                }
            }

            s_trace.TraceEvent(TraceEventType.Information, "Built {0} paths for {1} regularities{2}", builtPaths.Count, pathRegularities.Count,
                initTimer != null ? $" at {initTimer.ElapsedMilliseconds}ms" : string.Empty);
        }

        /// <summary>
        /// Makes the (block-less) path for one regular.
        /// </summary>
        protected abstract Path BuildPath(AssignerRegularity regularity, int regular);
    }

    /// <summary>
    /// The paths built so far, by regularity and regular.
    /// </summary>
    public class PathStore
    {
        private readonly Dictionary<RegularAndRegularity, Path> m_paths = new Dictionary<RegularAndRegularity, Path>();

        /// <summary>
        /// The path, or null when it has not been built.
        /// </summary>
        public Path FindPath(AssignerRegularity regularity, int regular)
        {
            lock (m_paths)
            {
                m_paths.TryGetValue(new RegularAndRegularity(regularity, regular), out Path path);
                return path;
            }
        }

        internal void Add(Path path)
        {
            lock (m_paths)
            {
                var key = new RegularAndRegularity(path.Regularity, path.Regular);
                PriroraAssert.Assert(!m_paths.ContainsKey(key), $"{path} built twice");
                m_paths[key] = path;
            }
        }
    }
}
