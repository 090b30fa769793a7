/*
 * Tracks control-surface tiles as they are reported and creates a TileAssignment for each new
 * tile. Callers register one factory per tile type, then call MonitorControlSurfaceTiles, which
 * binds an event control to the "Tile Information" function. Each tile-list update is processed on
 * a pool task under m_addTileLock, the same lock that guards registration. The first processed
 * list raises Configure, and tiles already recorded count as returning and trigger the optional
 * returning-tile action. Construction also adds the TileInfo terminal commands and sets up the
 * TileTestMode singleton.
 */
using System;
using PRIRORA.CmdInterp;
using Options;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlSurfaceInfo
{
  public class TileInfo
  {
    /// <summary>
    /// A null result is logged as a failed configuration and the tile is not recorded, so the
    /// factory is called again for that tile on the next list.
    /// </summary>
    public delegate TileAssignment TileAddedCallback(TileValueEventArgs tile);
    /// <summary>
    /// Raised on the first tile list, before that list's tiles are configured, on the worker task
    /// while m_addTileLock is held. If a handler throws, m_configured stays false and it is raised
    /// again on the next list.
    /// </summary>
    public event EventHandler Configure;

    public TileInfo(Action<ServerLocation> foundReturningTileAction = null)
    {
      AddTerminalCommands();
      // Init has an empty body, so this line's effect lies in obtaining the instance, whose
      // constructor sets up the test-mode function, switches and TEST commands.
      Singleton<TileTestMode>.Instance.Init();
      m_foundReturningTileAction = foundReturningTileAction;
    }

    /// <summary>
    /// The first registration for a type wins; later ones for the same type are ignored without
    /// notice.
    /// </summary>
    public void RegisterTileAddedCallback(TileType tileType, TileAddedCallback callback)
    {
      lock (m_addTileLock)
      {
        if (!m_tileAddedCallbacks.ContainsKey(tileType))
        {
          m_tileAddedCallbacks.Add(tileType, callback);
        }
      }
    }

    private void AddTerminalCommands()
    {
      CmdLevel infoLevel = new CmdLevel("TileInfo", "Tile info diagnostics");
      infoLevel.AddCmd(new Cmd("MONitor", "Assign the tile monitor",
                               MonitorCmd));
      infoLevel.AddCmd(new Cmd("SHOW", "Show the tile list",
                               ShowCmd));
      Singleton<Interp>.Instance.AddCmd(infoLevel);
    }

    private void MonitorCmd()
    {
      MonitorControlSurfaceTiles();
    }

    /// <summary>
    /// Prints each recorded tile id in decimal, left-aligned in eight characters.
    /// </summary>
    private void ShowCmd()
    {
      foreach (KeyValuePair<int, TileAssignment> value in m_tilesAdded)
      {
        Console.WriteLine("TileId");
        Console.WriteLine("{0,-8}", value.Key);
      }
    }

    public void MonitorControlSurfaceTiles()
    {
      EventAssignerControl tileInfo = new EventAssignerControl("Tile Information Monitor",
                                                               AssignerRegularity.NotSet,
                                                               0, 0);
      // Add the tile added catcher.
      tileInfo.DisplayChanged += TileAdded;

      // Core-family systems take the tile list from the local server; the others take it from the
      // tile manager.
      AssignerFunctionLocation functionLocation = Options.Options.IsControlRoomCoreFamily
                                       ? AssignerFunctionLocation.LocalServer
                                       : AssignerFunctionLocation.TileManager;

      Assigner.TheAssigner.AssignByName(tileInfo, "Tile Information", AssignerRegularity.NotSet, 0, 0, functionLocation);
    }

    private void TileAdded(object o, ValueEventArgs e)
    {
      // The handler returns without waiting for processing. Overlapping updates are serialised by
      // the lock inside the task, but not necessarily in arrival order.
      Task.Run(() => CheckAndAddTilesTask(e));
    }

    private void CheckAndAddTilesTask(ValueEventArgs e)
    {
      try
      {
        ThreadManager.AddAndSetDebugName("CheckAndAddTilesTask");
        lock (m_addTileLock)
        {
          // Updates of any other type are ignored, with no Configure and no tracing.
          TileListValueEventArgs tilesListArgs = e as TileListValueEventArgs;
          if (tilesListArgs != null)
          {
            s_trace.TraceEvent(TraceEventType.Information, 0, "CHECKING FOR TILES....");
            if (!m_configured)
            {
              Configure?.Invoke(this, EventArgs.Empty);
              m_configured = true;
            }

            // Set when any tile in this list is already recorded. The action then runs once per
            // list, after the loop. Example: list {1,2,3} with 1 and 3 already added invokes it
            // once.
            bool checkForReturning = false;
            foreach (TileValueEventArgs tileEventArgs in tilesListArgs.TileList)
            {
              // Tiles with no registered factory are not recorded either, so they are logged again
              // on every later list and get configured once a factory is registered.
              if (!m_tilesAdded.ContainsKey(tileEventArgs.TileId))
              {
                if (m_tileAddedCallbacks.ContainsKey(tileEventArgs.TileType))
                {
                  s_trace.TraceEvent(TraceEventType.Information, 0,
                                     "Configuring tile ID:{0} Type:{1}...",
                                     tileEventArgs.TileId,
                                     tileEventArgs.TileType);

                  TileAssignment tileAssignment = 
                    m_tileAddedCallbacks[tileEventArgs.TileType].Invoke(tileEventArgs);

                  if (tileAssignment != null)
                  {
                    m_tilesAdded.Add(tileEventArgs.TileId, tileAssignment);
                  }
                  else
                  {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                                       "Configuring tile ID:{0} Type:{1} failed.",
                                       tileEventArgs.TileId,
                                       tileEventArgs.TileType);
                  }
                }
                else
                {
                  s_trace.TraceEvent(TraceEventType.Information, 0,
                                     "No method registered to configure tile Type:{0}",
                                     tileEventArgs.TileType);
                }
              }
              else
              {
                s_trace.TraceEvent(TraceEventType.Information, 0,
                                   "Tile ID:{0} Type{1} returns.",
                                   tileEventArgs.TileId,
                                   tileEventArgs.TileType);

                checkForReturning = true;
              }
            }

            if (checkForReturning)
            {
              m_foundReturningTileAction?.Invoke(ServerLocation.LocalServer);
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, "TILE CHECKING DONE.");
          }
        }
      }
      catch (Exception ex)
      {
        s_trace.TraceEvent(TraceEventType.Error, 0, "CheckAndAddTilesTask {0}", ex);
        // The lock is already released here. Rethrowing faults the Task started in TileAdded,
        // which does not keep it.
        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
          throw;
      }
      finally
      {
        ThreadManager.ClearDebugName();
      }
    }

    /// <summary>
    /// Maps tile id to its assignment. Entries are only added, so any tile reported again counts as
    /// returning.
    /// </summary>
    private readonly Dictionary<int, TileAssignment> m_tilesAdded = new Dictionary<int, TileAssignment>();
    private readonly object m_addTileLock = new object();
    private readonly Dictionary<TileType, TileAddedCallback> m_tileAddedCallbacks = new Dictionary<TileType, TileAddedCallback>();
    private bool m_configured = false;
    private readonly Action<ServerLocation> m_foundReturningTileAction;
    private static SeverityTraceSource s_trace = new SeverityTraceSource("TileInfo");
  }
}
