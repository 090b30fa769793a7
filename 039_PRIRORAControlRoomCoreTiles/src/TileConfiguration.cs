/*
 * Sets up tile handling. On construction it watches the control surface for tiles and, for each of
 * four tile types, registers a callback that logs the detection and returns the matching
 * TileAssignment. The callbacks are registered before monitoring starts, so they are in place for
 * the first detection. The Configure handler links the global test-mode monitor control to its
 * function and attaches a settings command level under TileConfig.
 */
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.ControlRoomCore.Tiles;
using PRIRORA.ControlSurfaceInfo;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Diagnostics;

namespace PRIRORA.ControlRoomCore.Tiles
{
    public class TileConfiguration
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TileConfiguration");

        public TileConfiguration()
        {
            TileInfo tileInfo = new TileInfo();
            tileInfo.Configure += new EventHandler(Configure);

            tileInfo.RegisterTileAddedCallback(TileType.NucleusX, AddNucleusXTile);
            tileInfo.RegisterTileAddedCallback(TileType.PluginController, AddPluginControllerTile);
            tileInfo.RegisterTileAddedCallback(TileType.Prirora12, AddPrirora12Tile);
            tileInfo.RegisterTileAddedCallback(TileType.Uf1, AddUf1Tile);

            tileInfo.MonitorControlSurfaceTiles();
        }

        private static void Configure(object sender, EventArgs eventArgs)
        {
            // The level is created here and attached under TileConfig below; this method adds no
            // commands to it.
            CmdLevel tileTestmodeAssignConfigLevel = new CmdLevel("SETtings", "General Tile Configuration Settings");

            // Links the TileTestModeMonitor control to the TileTestMode function, both global
            // (no regularity) at regular 0, index 0.
            Assigner.TheAssigner.AssignByName(
                "TileTestModeMonitor", AssignerRegularity.NotSet, 0,
                "TileTestMode", AssignerRegularity.NotSet, 0);

            Singleton<Interp>.Instance.FindOrAddLevel("TileConfig").AddCmd(tileTestmodeAssignConfigLevel);
        }

        private TileAssignment AddNucleusXTile(TileValueEventArgs tile)
        {
            // The as-cast is needed because only the Logitonix arguments carry TileRegular, which
            // this assignment takes in addition to the id. The other callbacks only check the
            // argument type.
            LogitonixTileValueEventArgs logitonixTile = tile as LogitonixTileValueEventArgs;
            PriroraAssert.Assert(logitonixTile != null);

            // Tile ids print as four lowercase hex digits; for example, 161 becomes 0x00a1.
            s_trace.TraceEvent(TraceEventType.Information, 0, $"Detected UF8 Tile 0x{tile.TileId:x4} {tile.TileSerial}");

            return new NucleusXTileAssignment(tile.TileId, logitonixTile.TileRegular);
        }

        private TileAssignment AddPluginControllerTile(TileValueEventArgs tile)
        {
            PriroraAssert.Assert(tile is LogitonixTileValueEventArgs);

            s_trace.TraceEvent(TraceEventType.Information, 0, $"Detected UC1 Tile 0x{tile.TileId:x4} {tile.TileSerial}");

            return new PluginControllerTileAssignment(tile.TileId);
        }

        private TileAssignment AddPrirora12Tile(TileValueEventArgs tileArgs)
        {
            PriroraAssert.Assert(tileArgs is LogitonixTileValueEventArgs);

            s_trace.TraceEvent(TraceEventType.Information, 0, $"Detected Prirora 12 Unit 0x{tileArgs.TileId:x4} {tileArgs.TileSerial}");

            // Constructing the assignment applies the group binding at once, since its constructor
            // calls DoAssignment.
            return new Prirora12TileAssignment(tileArgs.TileId);
        }

        private TileAssignment AddUf1Tile(TileValueEventArgs tileArgs)
        {
            PriroraAssert.Assert(tileArgs is LogitonixTileValueEventArgs);

            s_trace.TraceEvent(TraceEventType.Information, 0, $"Detected UF1 Tile 0x{tileArgs.TileId:x4} {tileArgs.TileSerial}");

            return new Uf1TileAssignment(tileArgs.TileId);
        }
    }
}
