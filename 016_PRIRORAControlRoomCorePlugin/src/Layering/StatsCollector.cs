/*
 * Summarises a collection of plugin proxies into a CollectionStats of yes/no flags, and checks
 * whether display positions run 1, 2, 3 with no gaps or repeats. GetCollectionStats ANDs readiness
 * flags over every plugin, then passes the plugins' display positions to
 * CheckPluginPositionSequenceIsCorrect. CollectionStats combines its flags into three verdicts.
 * Extra per-plugin detail is gathered and traced only when verbose tracing is on.
 */
using PRIRORA.Severity;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    /// <summary>
    /// Performs statistics on input collections of <see cref="DawPluginProxy"/> objects, for use by 
    /// layered classes.
    /// </summary>
    public class CollectionStats
    {
        /// <summary>
        /// True only when the data is ready (all received, no pending GUI changes, positions
        /// complete, all valid) and at least one numbering check failed; for example, ready plugins
        /// at positions 1, 2 and 4 give true.
        /// </summary>
        public bool NumberingIncorrect =>
            AllInitialDataReceived &&
            NoPendingGuiChanges &&
            GuiPositionInfoComplete &&
            AllDataValid &&
            (ConsecutiveNumbering == false || CorrectFirstPosition == false || NoDuplicates == false);

        /// <summary>
        /// All seven flags must hold; an empty collection gives false because
        /// AllInitialDataReceived is then false.
        /// </summary>
        public bool CollectionStatusOk =>
            AllInitialDataReceived &&
            NoPendingGuiChanges &&
            GuiPositionInfoComplete &&
            AllDataValid &&
            NoDuplicates && ConsecutiveNumbering && CorrectFirstPosition;

        /// <summary>
        /// Needs received data with no pending GUI changes, plus invalid data or incomplete
        /// position info; the numbering flags play no part.
        /// </summary>
        public bool PositioningNeeded =>
            AllInitialDataReceived && NoPendingGuiChanges && (AllDataValid == false || GuiPositionInfoComplete == false);

        public bool AllInitialDataReceived { get; set; }
        public bool NoPendingGuiChanges { get; set; }
        public bool GuiPositionInfoComplete { get; set; }
        public bool AllDataValid { get; set; }
        public bool NoDuplicates { get; set; }
        public bool ConsecutiveNumbering { get; set; }
        public bool CorrectFirstPosition { get; set; }

        public override string ToString()
        {
            // Compact one-line form, printing each flag as 1 or 0.
            return $"RX={(AllInitialDataReceived ? 1 : 0)} PCng={(NoPendingGuiChanges ? 1 : 0)} " +
                   $"PosRX={(GuiPositionInfoComplete ? 1 : 0)} " +
                   $"DVal={(AllDataValid ? 1 : 0)} NDup={(NoDuplicates ? 1 : 0)} " +
                   $"CnSc={(ConsecutiveNumbering ? 1 : 0)} 1st={(CorrectFirstPosition ? 1 : 0)}";
        }

        public void Show(string preamble)
        {
            System.Console.WriteLine($"{preamble}All Initial Data Received: {AllInitialDataReceived}");
            System.Console.WriteLine($"{preamble}No Pending GUI Changes: {NoPendingGuiChanges}");
            System.Console.WriteLine($"{preamble}GUI Position Info Complete: {GuiPositionInfoComplete}");
            System.Console.WriteLine($"{preamble}All Data Valid: {AllDataValid}");
            System.Console.WriteLine($"{preamble}No Duplicates: {NoDuplicates}");
            System.Console.WriteLine($"{preamble}Consecutive Numbering: {ConsecutiveNumbering}");
            System.Console.WriteLine($"{preamble}Correct First Position: {CorrectFirstPosition}");
            System.Console.WriteLine($"{preamble}Collection Status OK: {CollectionStatusOk}");
            System.Console.WriteLine($"{preamble}Numbering Incorrect: {NumberingIncorrect}");
            System.Console.WriteLine($"{preamble}Position Needed: {PositioningNeeded}");
        }
    }

    public static class StatsCollector
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("StatsCollector", SourceLevels.Information);

        /// <summary>
        /// Above this many plugins the four per-plugin verbose lists are not traced.
        /// </summary>
        private const int MaxPluginsToShow = 60;

        public static CollectionStats GetCollectionStats(IReadOnlyCollection<DawPluginProxy> plugins)
        {
            // Checked once up front so the per-plugin diagnostic lists are only built when verbose
            // tracing is enabled.
            bool verbose = (s_trace.Switch.ShouldTrace(TraceEventType.Verbose));

            // These start true and are ANDed per plugin, so one plugin failing a test clears that
            // flag for the whole collection.
            bool noPendingChanges = true;
            bool guiInfoComplete = true;
            bool allDataRx = true;
            bool withinRange = true;

            var posNums = new List<int>();
            var lastPosRequests = new List<string>();
            var pendingRx = new List<int>();
            var regulars = new List<int>();

            // These stay false unless the position check runs, which happens only for a non-empty
            // collection.
            bool noDups = false, startsCorrectly = false, consecutiveNumbering = false;

            if (plugins.Count > 0)
            {
                foreach (var p in plugins)
                {
                    noPendingChanges = noPendingChanges && p.GuiChangesUpToDate;
                    guiInfoComplete = guiInfoComplete && p.GuiPositionInfoComplete;
                    allDataRx = allDataRx && p.AllInitialParametersReceived;
                    withinRange = withinRange && !p.HasInvalidData;
                    posNums.Add(p.DisplayPosition);

                    if (verbose)
                    {
                        lastPosRequests.Add(p.LastSendDiagStatusStr(PluginParam.GuiPositionInfo));
                        pendingRx.Add(p.SendRequestsPending() ? 1 : 0);
                        regulars.Add(p.PluginRegular);
                    }
                }
                CheckPluginPositionSequenceIsCorrect(posNums, out consecutiveNumbering, out startsCorrectly,
                    out noDups);
                if (verbose)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, $"StatsCollector Got {plugins.Count} plugins [AllDataRX={(allDataRx ? "1" : "0")} " +
                                                                  $"NoPending=" + (noPendingChanges ? "1" : "0") + $" Positioned=" +
                                                                  (guiInfoComplete ? "1" : "0") + "]");
                    s_trace.TraceEvent(TraceEventType.Verbose, 0,
                        $"StatsCollector NoDups={noDups} consecutive={consecutiveNumbering} correct first={startsCorrectly}");
                }

                // Detail lines need verbose tracing, all data received and at most
                // MaxPluginsToShow plugins; each list holds one entry per plugin, in the same
                // order.
                if (verbose & allDataRx && regulars.Count <= MaxPluginsToShow)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "Regulars : " + regulars.AsString());
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "PendingRx: " + pendingRx.AsString());
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "LastPosRq: " + lastPosRequests.AsString());
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "Positions: " + posNums.AsString());
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"StatsCollector passed an empty list");
                // An empty list counts as not fully received, which makes every CollectionStats
                // verdict false while the other readiness flags stay true.
                allDataRx = false;
            }

            return new CollectionStats()
            {
                AllInitialDataReceived = allDataRx,
                GuiPositionInfoComplete = guiInfoComplete,
                NoPendingGuiChanges = noPendingChanges,
                AllDataValid = withinRange,
                NoDuplicates = noDups,
                ConsecutiveNumbering = consecutiveNumbering,
                CorrectFirstPosition = startsCorrectly
            };
        }

        public static void CheckPluginPositionSequenceIsCorrect(List<int> positions,
            out bool consecutiveNumbering, out bool correctStartPos, out bool noDuplicates)
        {
            // An empty list fails all three checks.
            if (positions.Count < 1)
            {
                correctStartPos = false;
                noDuplicates = false;
                consecutiveNumbering = false;
                return;
            }

            // Sorting first makes the checks independent of input order: 3, 1, 2 is tested as 1,
            // 2, 3.
            var posNums = positions.OrderBy(p => p).ToList();

            noDuplicates = !posNums.ContainsDuplicates();

            // Subtracts each value's index from it, so a gap-free run gives a single distinct
            // difference. Example: 1, 2, 3 gives 1, 1, 1 (consecutive); 1, 2, 4 gives 1, 1, 2
            // (not); a repeat such as 1, 1, 2 gives 1, 0, 0 (not).
            consecutiveNumbering = !posNums.Select((i, j) => i - j).Distinct().Skip(1).Any();

            // The lowest position must be 1; a run starting at 0 or 2 fails.
            correctStartPos = (posNums[0] == 1);
        }

        /// <summary>
        /// checks if the display positions of the input plugins are contiguous.
        /// </summary>
        public static bool PluginsHaveContiguousDisplayNumbering(IEnumerable<DawPluginProxy> pluginsWithDisplayPos)
        {
            CheckPluginPositionSequenceIsCorrect(pluginsWithDisplayPos.Select(p => p.DisplayPosition).ToList(),
                out bool consecutiveNum, out bool correctStartPos, out bool noDups);

            // The start position is not part of this test, so 3, 4, 5 counts as contiguous; an
            // empty input returns false.
            return (consecutiveNum && noDups);
        }
    }
}
