/*
 * Connects tile detection to one-time dynamic init. Each TileType maps to a DynamicInitAction.
 * When a TileValueEventArgs for a mapped tile arrives, the mapping is removed and the matching
 * dynamic section is queued. The raising thread then blocks until the loop thread has run it.
 */
using System.Collections.Generic;

using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GarvaNia;

public class LogitonixDeviceControllerApp : LogitonixConsoleApp
{
    public LogitonixDeviceControllerApp()
    { }

    protected void OnTileDetected(object sender, System.EventArgs e)
    {
        if (e is TileValueEventArgs tileValueEventArgs && 
            m_tileToOneTimeInitActions.TryGetValue(tileValueEventArgs.TileType, out var dynamicInitAction))
        {
            // Removing the mapping first makes any later detection of the same tile type a no-op.
            m_tileToOneTimeInitActions.Remove(tileValueEventArgs.TileType);
            var autoResetEvent = InvokeDynamicInitSection(dynamicInitAction);
            if (autoResetEvent != null)
            {
                autoResetEvent.WaitOne();
                autoResetEvent.Dispose();
            }
        }
    }

    protected void AddOneTimeDynamicInitForTile(TileType tileType, DynamicInitAction dynamicInitAction)
    {
        // The first action mapped to a tile type wins; later ones are ignored without a log entry.
        if (!m_tileToOneTimeInitActions.TryGetValue(tileType, out _))
        {
            m_tileToOneTimeInitActions.Add(tileType, dynamicInitAction);
        }
    }

    public void AddTestCommands()
    {
        // The test command is registered only when PRIRORA12 tile support is enabled.
        if (Options.Options.SupportsPrirora12Tile)
        {
            Singleton<Interp>.Instance.AddCmd(
                new CmdLevel("DynInit", "Dynamic Init")
                    .AddCmd(new Cmd("PRIRORA12", "Fake a PRIRORA12 init.", PriroRa12Cmd)));
        }
    }

    /// <summary>
    /// Skips the tile map, so the tile mapping stays in place. If the section has already run,
    /// InvokeDynamicInitSection logs an error and returns null, and nothing is waited on.
    /// </summary>
    private void PriroRa12Cmd()
    {
        var autoResetEvent = InvokeDynamicInitSection(DynamicInitAction.Prirora12DeviceDetected);
        if (autoResetEvent != null)
        {
            autoResetEvent.WaitOne();
            autoResetEvent.Dispose();
        }
    }

    private readonly Dictionary<TileType, DynamicInitAction> m_tileToOneTimeInitActions = new();
}
