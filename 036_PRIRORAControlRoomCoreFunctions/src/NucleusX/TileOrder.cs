/*
 * Keeps the display order of NucleusX tiles in step with which tiles are connected and with orders
 * sent back by displays. Each tile list from the "TileOrderTileInfo" event control rebuilds a
 * serial-to-regular map under a lock. The stored order of all known serials is then extended with
 * any newly seen connected serials. ApplyTileOrder turns that stored order into a 1-based position
 * per regular and an ordered list of connected serials for the displays. A list sent back through
 * TileOrderAssignerFunction.Input reorders only those serials, within the slots they already hold
 * in the stored order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using func = PRIRORA.NetworkTypes.FunctionId;
using led = PRIRORA.NetworkTypes.LedColourType;
using eargs = PRIRORA.NetworkTypes.ValueEventArgs;
using dty = PRIRORA.NetworkTypes.DisplayAs;
using vld = PRIRORA.NetworkTypes.InputValidity;
using vldo = PRIRORA.NetworkTypes.OutputValidity;
using unt = PRIRORA.NetworkTypes.DisplayUnits;
using rglr = PRIRORA.NetworkTypes.AssignerRegularity;
using PRIRORA.NetworkTypes;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.AssignerLib;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
    /// <summary>
    /// Singleton driving the new Tile Order functionality.
    /// Monitors known tile participants serial numbers and maintains an ordered list of their serial numbers.
    /// Sends display order to TileOrderController functions to display.
    /// </summary>
    internal class TileOrder
    {
        /// <summary>
        /// Used both to create one TilePosition function per regular and to enumerate regulars in
        /// ApplyTileOrder, so both always cover the same set of regulars.
        /// </summary>
        const rglr TileRegularity = rglr.NucleusX;
        private readonly TileOrderAssignerFunction m_connectedTileSerialNumbersOrderFunction;
        private readonly AllTilesSerialNumberOrderFunction m_allSerialNumbersOrderFunction;
        /// <summary>
        /// Keyed by regular and filled in the constructor for every regular of TileRegularity, so
        /// ApplyTileOrder can index it by any of them without a missing key.
        /// </summary>
        private readonly Dictionary<int, AssignerLib.ReadonlyIntAssignerFunction> m_tilePositionAssignerFunctions = new Dictionary<int, AssignerLib.ReadonlyIntAssignerFunction>();
        private readonly ReadonlyIntAssignerFunction m_numConnectedNucleusXTilesFunction;

        /// <summary>
        /// Initialise Control Room Core Tile Order Functions
        /// </summary>
        public TileOrder()
        {
            // Holds the stored order of all known serials, which ApplyTileOrder reads and which
            // SetTileOrderForSpecifiedTiles and EnsureAllKnownTilesOrderIncludesAllConnectedTiles
            // replace through SetTileSerialNumberOrder.
            m_allSerialNumbersOrderFunction = new AllTilesSerialNumberOrderFunction(
                "AllSerialNumbersOrder", rglr.PerConsole, 0, 0, this);
            m_connectedTileSerialNumbersOrderFunction = new TileOrderAssignerFunction(
                "ConnectedTileSerialNumbersOrder", rglr.PerConsole, 0, 0, this);
            m_numConnectedNucleusXTilesFunction = new ReadonlyIntAssignerFunction("NumConnectedNucleusXTiles",
                rglr.PerConsole, 0, 0, 0, led.Default, new string[] { "Num Connected Tiles" });

            // One Tile Position function per Regular.
            foreach (var r in AssignerRegularityHelper.AllRegulars(TileRegularity))
            {
                m_tilePositionAssignerFunctions[r] = new ReadonlyIntAssignerFunction("TilePosition", TileRegularity, r, 0, r, led.Default, s_tilePositionFunctionLegends);
            }
            // Receives tile info from TileTracker and passes to Display functions
            var tileInfo = new AssignerLib.EventAssignerControl("TileOrderTileInfo", rglr.PerConsole, 0, 0);
            // Every tile list update from this control runs the rebuild, extend-order and apply
            // chain in HandleTileInfoDisplayChanged.
            tileInfo.DisplayChanged += HandleTileInfoDisplayChanged;
            // To be seen by tools
            AssignerLib.Assigner.TheAssigner.AssignByName(tileInfo, "Tile Information", rglr.NotSet, 0, 0);
            // Terminal Commands
            AddTerminalCommands();
        }

        /// <summary>
        /// Sends each regular its display position and sends the connected serials, in stored
        /// order, to displays; it reads both the connected map and the stored order, so it must run
        /// after the stored order has been extended.
        /// </summary>
        public void ApplyTileOrder()
        {
            Dictionary<string, int> tileSerialNumbersToRegular;
            // Copying under the lock lets the rest of the method, including all the sends, run
            // without holding it.
            lock (m_tileInfoLock)
            {
                // Take snapshot to use within function.
                tileSerialNumbersToRegular = new Dictionary<string, int>(m_connectedTileSerialNumbersToRegular);
            }

            IReadOnlyList<string> allSerialNumbersInOrder = m_allSerialNumbersOrderFunction.AllKnownTileSerialNumbersInOrder;
            // Despite its name, this maps a regular (key) to its 1-based position (value).
            var tilePositionToRegular = new Dictionary<int, int>();
            var orderWithRegulars = new List<string>();
            int tilePosition = 1;
            // Serials that are stored but not connected are skipped without using a position, so
            // connected tiles get consecutive positions. For example, stored order [A, B, C] with
            // C on regular 1 and A on regular 2 gives regular 2 position 1 and regular 1 position
            // 2, and the display list is [A, C].
            foreach (var serial in allSerialNumbersInOrder)
            {
                if (tileSerialNumbersToRegular.TryGetValue(serial, out var regular))
                {
                    tilePositionToRegular[regular] = tilePosition++;
                    orderWithRegulars.Add(serial);
                }
            }
            // Holds only when every connected serial appears in the stored order and no two
            // connected serials share a regular; HandleTileInfoDisplayChanged extends the stored
            // order first to meet the first part.
            PriroraAssert.Assert(tilePositionToRegular.Count == tileSerialNumbersToRegular.Count, "Failed to find position for every tile");

            var disconnectedTilePositionRegulars = new HashSet<int>();
            // Regulars with no connected tile take the positions after the connected ones, in
            // enumeration order. Continuing the example with regulars 1 to 3, regular 3 gets
            // position 3 and is recorded as disconnected.
            foreach (int r in AssignerRegularityHelper.AllRegulars(TileRegularity))
            {
                if (!tilePositionToRegular.ContainsKey(r))
                {
                    tilePositionToRegular[r] = tilePosition++;
                    disconnectedTilePositionRegulars.Add(r);
                }
            }

            s_trace.TraceEvent(TraceEventType.Verbose, "All known tiles stored order: {0}",
                allSerialNumbersInOrder.AsString(false, false, separator: " "));
            s_trace.TraceEvent(TraceEventType.Information, "Displaying tiles in order: {0}",
                 orderWithRegulars.AsString(false, false, separator: " "));

            foreach (int r in AssignerRegularityHelper.AllRegulars(TileRegularity))
            {
                var position = tilePositionToRegular[r];
                m_tilePositionAssignerFunctions[r].SendValue(position);
                // Positions given to disconnected regulars are still sent, but they are flagged
                // OutputValidUnknown so they are not treated as real tile positions.
                m_tilePositionAssignerFunctions[r].SetOutputValidity(disconnectedTilePositionRegulars.Contains(r) ? vldo.OutputValidUnknown : vldo.Valid, true);
            }
            // Only connected serials are sent, not the full stored order.
            m_connectedTileSerialNumbersOrderFunction.SendSerialNumberOrderToDisplays(orderWithRegulars);
        }

        /// <summary>
        /// Updates tilePositions based on requested order.
        /// </summary>
        /// <param name="requestedOrderedSerialNumbers">Intended order.</param>
        public void SetTileOrderForSpecifiedTiles(List<string> requestedOrderedSerialNumbers)
        {
            // Reorders only the requested serials, and only within the slots they already hold in
            // the stored order; every other serial keeps its index.
            var originalOrder = m_allSerialNumbersOrderFunction.AllKnownTileSerialNumbersInOrder;
            List<string> modifiedOrder = null;
            // A list with a repeated serial cannot define a single order, so it is rejected before
            // anything changes.
            if (requestedOrderedSerialNumbers.Count != new HashSet<string>(requestedOrderedSerialNumbers).Count)
            {
                PriroraAssert.Fail(
                    "TileOrder.SetTileOrderForSpecifiedTiles received requested order containing duplicates. Ignoring order.");
                return;
            }

            // Use single item already in order as most common case
            if (requestedOrderedSerialNumbers.Count > 1)
            {
                // The requested serials are placed in turn into the slots of the stored order that
                // hold requested serials. For example, stored [A, B, C] and request [C, A]: at
                // index 0, A is requested later, so C is written there. B is untouched. At index 2
                // the moved C is met, so A is written there, giving [C, B, A].
                int requestedIndex = 0;
                string nextRequestedSerial = requestedOrderedSerialNumbers[requestedIndex];
                // All the tiles we expect to arrive later. We stop processing after we've have found these
                // Serials have been found in their correct position.
                var unseenOrderedSerialsHashSet = new HashSet<string>(requestedOrderedSerialNumbers.Skip(1));
                // Tiles which we haven't yet reached but have swapped with already seen tiles to be in earlier position than requested
                // (we must skip over these when they arrive later in the loop)
                var swappedTilesHashSet = new HashSet<string>();

                // Stops early once every requested serial has been placed; serials after that
                // point are never examined.
                for (int i = 0; i < originalOrder.Count; i++)
                {
                    var serial = originalOrder[i];
                    bool foundRequestedTileInCorrectPosition = false;
                    if (serial == nextRequestedSerial)
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose,
                            "Found serial '{0}' in correct ordered position", serial);
                        foundRequestedTileInCorrectPosition = true;
                    }
                    else
                    {
                        bool foundSwappedTile;
                        // A later requested serial met too early, or a serial already written into
                        // an earlier slot, marks a slot the next requested serial must take; any
                        // other serial is left in place.
                        if ((foundSwappedTile = unseenOrderedSerialsHashSet.Contains(serial))
                            || swappedTilesHashSet.Contains(serial))
                        {
                            s_trace.TraceEvent(TraceEventType.Verbose,
                                "Found serial '{0}' " +
                                 (foundSwappedTile ? "too early in order" : "which has been moved earlier") +
                                ". Moving '{1}' to take its place.",
                                serial, nextRequestedSerial);
                            // The stored list is copied only on the first change, so an already
                            // correct order causes no copy and no store.
                            if (modifiedOrder == null)
                            {
                                modifiedOrder = new List<string>(originalOrder);
                            }
                            modifiedOrder[i] = nextRequestedSerial;
                            // Recording the moved serial makes its original slot, reached later in
                            // the loop, count as a slot to fill.
                            swappedTilesHashSet.Add(nextRequestedSerial);
                            foundRequestedTileInCorrectPosition = true;
                        }
                    }

                    // Whether the serial was already in place or has just been written, the next
                    // requested serial becomes the target.
                    if (foundRequestedTileInCorrectPosition)
                    {
                        unseenOrderedSerialsHashSet.Remove(nextRequestedSerial);
                        requestedIndex++;
                        if (requestedIndex >= requestedOrderedSerialNumbers.Count)
                        {
                            break;
                        }
                        nextRequestedSerial = requestedOrderedSerialNumbers[requestedIndex];
                    }
                }

                // Move to new stored Order
                if (modifiedOrder != null)
                {
                    // Checking the switch first avoids joining three serial lists when Verbose
                    // tracing is off.
                    if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, "Original all ordered serial numbers: {0}",
                           originalOrder.AsString(false, false, separator: " "));
                        s_trace.TraceEvent(TraceEventType.Verbose, "Requested order: {0}",
                            requestedOrderedSerialNumbers.AsString(false, false, separator: " "));
                        s_trace.TraceEvent(TraceEventType.Verbose, "Modified all ordered serial numbers: {0}",
                            modifiedOrder.AsString(false, false, separator: " "));
                    }

                    // Stored only when at least one slot changed.
                    m_allSerialNumbersOrderFunction.SetTileSerialNumberOrder(modifiedOrder);
                }
            }
        }

        /// <summary>
        /// Ensures provided list of Serial Numbers contains all connected tiles; will return a new list with missing items appended to the end.
        /// Will return existing list if all tiles present.
        /// </summary>
        /// <param name="originalOrder"></param>
        /// <param name="orderModified">true if returned order is modified</param>
        /// <returns>orderd serial number list.</returns>
        public IReadOnlyList<string> EnsureOrderIncludesAllConnectedTiles(IReadOnlyList<string> originalOrder, out bool orderModified)
        {
            // Stays null until a change is needed, so the caller's list is returned unchanged when
            // nothing is missing.
            List<string> modifiedOrder = null;
            var originalOrderHashSet = new HashSet<string>(originalOrder);
            // With duplicate serials, the result starts from an empty list instead of a copy of
            // originalOrder, and orderModified is always true.
            if (originalOrder.Count != originalOrderHashSet.Count)
            {
                s_trace.TraceEvent(TraceEventType.Error,
                    "Duplicate Serial Numbers in ordered list. Resetting tile order.");
                modifiedOrder = new List<string>();
            }

            // The lock keeps the connected map from being rebuilt while its keys are enumerated.
            lock (m_tileInfoLock)
            {
                // Append new tiles to the end of the display order.
                foreach (var tileSerial in m_connectedTileSerialNumbersToRegular.Keys)
                {
                    // Missing connected serials are appended in the dictionary's enumeration
                    // order.
                    if (!originalOrderHashSet.Contains(tileSerial))
                    {
                        if (modifiedOrder == null)
                        {
                            modifiedOrder = new List<string>(originalOrder);
                        }
                        modifiedOrder.Add(tileSerial);
                        s_trace.TraceEvent(TraceEventType.Information, "Adding new tile with serial number {0} to end of display order", tileSerial);
                    }
                }
            }

            // The flag lets callers skip storing when the same list instance is returned.
            orderModified = modifiedOrder != null;
            return orderModified ? modifiedOrder : originalOrder;
        }

        /// <summary>
        /// Updates stored tile order so that all connected tiles are in mapped in the current list of all known tiles in order
        /// (adding any missing connected tiles to the end of the list)
        /// </summary>
        private void EnsureAllKnownTilesOrderIncludesAllConnectedTiles()
        {
            var allSerialsInOrder = m_allSerialNumbersOrderFunction.AllKnownTileSerialNumbersInOrder;

            // Only a modified result is written back, so an unchanged order is never re-stored.
            var resultOrder = EnsureOrderIncludesAllConnectedTiles(allSerialsInOrder, out bool orderModified);
            if (orderModified)
            {
                m_allSerialNumbersOrderFunction.SetTileSerialNumberOrder(resultOrder);
            }
        }

        /// <summary>
        /// Events whose arguments are not a tile list are ignored entirely; no count or order is
        /// sent for them.
        /// </summary>
        private void HandleTileInfoDisplayChanged(object sender, ValueEventArgs e)
        {
            if (e is TileListValueEventArgs arg)
            {
                var tileInfo = arg.TileList;
                int numConnectedTiles;
                lock (m_tileInfoLock)
                {
                    // The map is rebuilt from scratch, so tiles absent from this list drop out of
                    // the connected set.
                    m_connectedTileSerialNumbersToRegular.Clear();

                    // Get all connected Tiles
                    for (int i = 0, size = tileInfo.Count; i < size; ++i)
                    {
                        var tile = tileInfo[i];
                        // Only present NucleusX tiles count as connected. A repeated serial
                        // overwrites its earlier regular, so the last entry in the list wins.
                        if (tile.IsPresent && tile.TileType == TileType.NucleusX)
                        {
                            if (tile is LogitonixTileValueEventArgs logitonixTileInfo)
                            {
                                m_connectedTileSerialNumbersToRegular[tile.TileSerial] = logitonixTileInfo.TileRegular;
                            }
                            else
                            {
                                s_trace.TraceEvent(TraceEventType.Error, $"HandleTileInfoDisplayChanged given NucleusX Tile {tile.TileSerial} that isn't LogitonixTileInfo so ignoring. (Info is {tile.GetType()}).");
                            }
                        }
                    }

                    // The count is read inside the lock so it matches the map used by the
                    // following calls.
                    numConnectedTiles = m_connectedTileSerialNumbersToRegular.Count;
                }

                // Must run before ApplyTileOrder so every connected serial has a place in the
                // stored order that the positions are built from.
                EnsureAllKnownTilesOrderIncludesAllConnectedTiles();

                ApplyTileOrder();

                // The count is sent after positions and display order have been sent.
                m_numConnectedNucleusXTilesFunction.SendValue(numConnectedTiles);
            }
        }

        /// <summary>
        /// Registers a "TileOrder" command level with the shared interpreter, holding the commands
        /// ShowOrder and ClearOrder.
        /// </summary>
        private void AddTerminalCommands()
        {
            var tileOrderCmds = new CmdLevel("TileOrder", "Tile Order commands");
            tileOrderCmds.AddCmd(new Cmd("ShowOrder", "Shows the stored (and persisted) user-preferred order of all tiles that have ever been connected.", ShowTileOrder));
            tileOrderCmds.AddCmd(new Cmd("ClearOrder", "Resets the stored user-preferred order of all tiles that have ever been connected, leaving only currently connected tiles.", ClearTileOrder));
            Singleton<Interp>.Instance.AddCmd(tileOrderCmds);
        }

        private void ShowTileOrder()
        {
            // Prints the stored order of all known serials, including ones that are not currently
            // connected.
            IReadOnlyList<string> allSerialNumbersInOrder = m_allSerialNumbersOrderFunction.AllKnownTileSerialNumbersInOrder;

            Console.WriteLine("Preferred order of all known tile serial numbers:");
            Console.WriteLine(allSerialNumbersInOrder.AsString(false, true, separator: " "));
        }

        private void ClearTileOrder()
        {
            Console.WriteLine("Clearing preferred order of all known tile serial numbers");
            // Delegates the reset to the order function; nothing else here changes.
            m_allSerialNumbersOrderFunction.Reset();
        }

        /// <summary>
        /// Maps each connected NucleusX serial to its tile regular. It is written by
        /// HandleTileInfoDisplayChanged and read by ApplyTileOrder and
        /// EnsureOrderIncludesAllConnectedTiles, always under m_tileInfoLock.
        /// </summary>
        private readonly Dictionary<string, int> m_connectedTileSerialNumbersToRegular = new Dictionary<string, int>();
        /// <summary>
        /// Guards m_connectedTileSerialNumbersToRegular only; sends and order-function calls happen
        /// outside it.
        /// </summary>
        private readonly object m_tileInfoLock = new object();

        /// <summary>
        /// Created at Information level, so the Verbose messages in this class are filtered out
        /// unless the switch level is changed.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TileOrder", SourceLevels.Information);
        /// <summary>
        /// Legends shared by every TilePosition function.
        /// </summary>
        private static readonly string[] s_tilePositionFunctionLegends = { "Pos", "Tile Pos" };
    }

    /// <summary>
    /// Special <see cref="Functions.GenericFunction"/> to receive an ordered list of ALL known tile serial numbers<br/>
    /// (If have been previously connected and potentially temporarily disconnected).
    /// </summary>
    class TileOrderAssignerFunction : AssignerLib.AssignerFunction
    {
        /// <summary>
        /// Legends added to this function in the constructor.
        /// </summary>
        private static readonly string[] s_legends = { "TOrd", "Tile Order" };
        /// <summary>
        /// One shared empty list serves as the initial value of every instance.
        /// </summary>
        private static readonly StringListValueEventArgs s_emptySerialNumberListValue = new StringListValueEventArgs(new List<string>());

        readonly TileOrder m_tileOrder;

        /// <summary>
        /// Construct a <see cref="TileOrderAssignerFunction"/>
        /// </summary>
        /// <param name="name">Name of the <see cref="Functions.GenericFunction"/>.</param>
        /// <param name="regularity">Assigning regularity of function.</param>
        /// <param name="regular">Assigned Regular of function.</param>
        /// <param name="index">Assigned Index of function.</param>
        /// <param name="tileOrder">function driving tile Ordering system</param>
        public TileOrderAssignerFunction(string name, rglr regularity, int regular, int index, TileOrder tileOrder)
            : base(new func(name, regularity, regular, index), dty.TileSerialOrderList,
                  s_emptySerialNumberListValue, vld.Valid, vldo.Valid, unt.Time, led.Default, true)
        {
            AddLegends(s_legends);
            // Input from displays is forwarded to this TileOrder instance.
            m_tileOrder = tileOrder;
        }

        /// <summary>
        /// Input callback for Function - used to Display function input.
        /// </summary>
        /// <param name="e"></param>
        protected internal override void Input(eargs e)
        {
            // A list from a display is treated as a requested order for just those serials, not as
            // a full replacement order.
            if (e is StringListValueEventArgs stringListEvent)
            {
                m_tileOrder.SetTileOrderForSpecifiedTiles(stringListEvent.StringListValue);
            }
            else
            {
                // Any other value type is reported and otherwise ignored.
                PriroraAssert.Fail("Invalid TileOrder value received of type " + e.GetType());
            }
        }

        public void SendSerialNumberOrderToDisplays(List<string> serialNumbers)
        {
            // Each call wraps the given list in a new event argument, so repeated sends do not
            // share one argument object.
            SendToDisplays(new StringListValueEventArgs(serialNumbers));
        }
    }
}
