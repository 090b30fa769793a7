/*
 * Keeps a cache of path labels for each regularity and regular, filled by assigner controls that
 * report display changes. Each update is announced through PathLabelChanged. Callers register
 * regularities with MonitorRegularities, and GetPathLabel then reads the cache, returning null
 * until a label has arrived. The cache is read and written only under one lock.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PRIRORA.DisplayUtils
{
    public static class PathLabelsMonitor
    {
        public static void MonitorRegularities(IEnumerable<AssignerRegularity> pathRegularities)
        {
            lock (s_lock)
            {
                foreach (var regularity in pathRegularities)
                {
                    bool addedMonitor = false;

                    int regularityInt = (int)regularity;
                    if (s_labelsByRegulars[regularityInt] == null)
                    {
                        // Sized Max(regularity) + 1 so regulars 0 through Max fit. A regularity
                        // already allocated is skipped, so repeat calls add no second set of
                        // controls.
                        s_labelsByRegulars[regularityInt] = new string[AssignerRegularityHelper.Max(regularity) + 1];
                        addedMonitor = true;
                    }

                    if (addedMonitor)
                    {
                        // Creates one control per regular, each wired to the shared handler before
                        // it is assigned.
                        foreach (var regular in regularity.AllRegulars())
                        {
                            var monitorControl = new EventAssignerControl("PathLabelMonitorControl", regularity, regular, 0);
                            monitorControl.DisplayChanged += PathLabelMonitorControl_DisplayChanged;
                            var monitorRequest = new NetworkFunctionId("PathLabel", regularity, regular, 0, AssignerFunctionLocation.Path);
                            Assigner.TheAssigner.AssignById(monitorControl, monitorRequest);
                        }
                    }
                }
            }
        }

        public static string GetPathLabel(AssignerRegularity regularity, int regular)
        {
            lock (s_lock)
            {
                int regularityInt = (int)regularity;
                if (s_labelsByRegulars[regularityInt] == null)
                    return null;

                // A regular outside the allocated range is logged as an error and reads as null.
                if (regular < 0 || regular >= s_labelsByRegulars[regularityInt].Length)
                {
                    s_trace.TraceEvent(TraceEventType.Error, "GetPathLabel given invalid regular {0} for regularity {1}.", regular, regularity);
                    return null;
                }

                return s_labelsByRegulars[regularityInt][regular];
            }
        }

        /// <summary>
        /// Stores the long name from a name display value, or the text from a text value; any other
        /// value type stores null.
        /// </summary>
        private static void PathLabelMonitorControl_DisplayChanged(object sender, ValueEventArgs e)
        {
            string longName;
            var displayArgs = e as NameDisplayValueEventArgs;
            if (displayArgs != null)
            {
                longName = displayArgs.LongName;
            }
            else
            {
                var txtArgs = e as TextValueEventArgs;
                if (txtArgs != null)
                {
                    longName = txtArgs.TxtValue;
                }
                else
                {
                    longName = null;
                }
            }

            // The sender's Regularity and Regular give the cache slot that the label belongs to.
            var assignableControl = (AssignableControl)sender;
            StorePathLabel(assignableControl.Regularity, assignableControl.Regular, longName);
        }

        private static void StorePathLabel(AssignerRegularity regularity, int regular, string pathLabel)
        {
            lock (s_lock)
            {
                int regularityInt = (int)regularity;
                s_labelsByRegulars[regularityInt][regular] = pathLabel;
            }
            // Raised after the lock is released, so handlers run without holding it; the sender
            // they receive is null.
            OnPathLabelChanged(new PathSpecifierEventArgs(regularity, regular));

        }

        public static event EventHandler<PathSpecifierEventArgs> PathLabelChanged;
        private static void OnPathLabelChanged(PathSpecifierEventArgs args)
        {
            PathLabelChanged?.Invoke(null, args);
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PathLabelsMonitor", SourceLevels.Warning);

        /// <summary>
        /// One slot per enum value, indexed by the value's integer. Each slot stays null until that
        /// regularity is monitored.
        /// </summary>
        private static readonly string[][] s_labelsByRegulars =
            new string[Enum.GetValues(typeof(AssignerRegularity)).Length][];

        private static readonly object s_lock = new object();
    }
}
