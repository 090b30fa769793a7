/*
 * Sets up tile handling: the constructor subscribes a configure handler, registers one factory per
 * supported tile type and then starts monitoring for control surface tiles. The configure handler
 * adds a settings command level and a test-mode assignment. Each factory logs the detected tile's
 * id and serial and returns the matching assignment object.
 */
using System;
using System.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.AssignerLib;
using PRIRORA.ControlSurfaceInfo;
using PRIRORA.DeviceManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DravaTra
{
    public class TileConfiguration
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(TileConfiguration));

        public TileConfiguration()
        {
            var tileInfo = new TileInfo();
            tileInfo.Configure += Configure;
            tileInfo.RegisterTileAddedCallback(TileType.NucleusX, AddNucleusXTile);
            tileInfo.RegisterTileAddedCallback(TileType.PluginController, AddPluginControllerTile);
            tileInfo.RegisterTileAddedCallback(TileType.Prirora12, AddPrirora12Tile);
            tileInfo.RegisterTileAddedCallback(TileType.Uf1, AddUf1Tile); 
            // Monitoring starts only after the Configure handler and every factory are registered,
            // so those handlers are in place when tiles are reported.
            tileInfo.MonitorControlSurfaceTiles();
        }

        private static void Configure(object sender, EventArgs eventArgs)
        {
            CmdLevel setup = new CmdLevel("SETtings", "General Tile Configuration Settings");
            // Assigns the local TileTestModeMonitor control to the local TileTestMode function,
            // both on ControlBank at 0, 0.
            Assigner.TheAssigner.AssignByName("TileTestModeMonitor", AssignerRegularity.ControlBank, 0, 0, AssignerControlLocation.Local, "TileTestMode", AssignerRegularity.ControlBank, 0, 0, AssignerFunctionLocation.Local);

            // The new settings level is attached under the level named TileConfig.
            Singleton<Interp>.Instance.FindOrAddLevel("TileConfig").AddCmd(setup);
        }

        private TileAssignment AddNucleusXTile(TileValueEventArgs tile)
        {
            // NucleusX needs TileRegular from the Evratix args, so a failed cast would leave
            // tileArgs null.
            EvratixTileValueEventArgs tileArgs = tile as EvratixTileValueEventArgs;
            PriroraAssert.Assert(tileArgs != null);

            // The id is logged as at least four lowercase hex digits; for example, 0xab prints as
            // 0x00ab.
            s_trace.TraceEvent(TraceEventType.Information, 0, $"Detected UF8 Tile 0x{tile.TileId:x4} {tile.TileSerial}");
            return new NucleusXTileAssignment(tile.TileId, tileArgs.TileRegular);
        }

        private TileAssignment AddPluginControllerTile(TileValueEventArgs tile)
        {
            // This factory and the two below use only the base fields, yet they still assert that
            // the args are the Evratix type.
            PriroraAssert.Assert(tile is EvratixTileValueEventArgs);
            s_trace.TraceEvent(TraceEventType.Information, 0, $"Detected UC1 Tile 0x{tile.TileId:x4} {tile.TileSerial}");
            return new PluginControllerTileAssignment(tile.TileId);
        }

        private TileAssignment AddPrirora12Tile(TileValueEventArgs tileArgs)
        {
            PriroraAssert.Assert(tileArgs is EvratixTileValueEventArgs);
            s_trace.TraceEvent(TraceEventType.Information, 0, $"Detected Prirora 12 Unit 0x{tileArgs.TileId:x4} {tileArgs.TileSerial}");
            return new Prirora12TileAssignment(tileArgs.TileId);
        }

        private TileAssignment AddUf1Tile(TileValueEventArgs tileArgs)
        {
            PriroraAssert.Assert(tileArgs is EvratixTileValueEventArgs);
            s_trace.TraceEvent(TraceEventType.Information, 0, $"Detected UF1 Tile 0x{tileArgs.TileId:x4} {tileArgs.TileSerial}");
            return new Uf1TileAssignment(tileArgs.TileId);
        }
    }
}
