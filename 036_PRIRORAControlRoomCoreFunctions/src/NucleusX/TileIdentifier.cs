/*
 * Drives tile identification, where a numeric tile ID chosen by the user lights one LED function
 * per tile regular. The constructor creates the IdentifyTile function wired back to this object
 * and one read-only LED function per tile regular. It also hooks an event control, assigned to
 * "Tile Information", whose display updates rebuild a map from connected Logitonix tile IDs to
 * tile regulars. IdentifyTile stores the ID, echoes it to displays and lights only the LED whose
 * regular matches; an ID of 0 means no tile. If a tile-info update shows the identified tile gone,
 * identification is cancelled by calling IdentifyTile(0).
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
  class TileIdentifier
  {
    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TileIdentifier", SourceLevels.Warning);
    private const AssignerRegularity TileRegularity = AssignerRegularity.Single;

    private static readonly string[] s_tileIdentificationActiveLegends = { "Id", "Tile Ident", "Tile Ident Active" };

    /// <summary>
    /// Kept so that IdentifyTile can echo the chosen ID back to the function's displays.
    /// </summary>
    private readonly TileIdentifyFunction m_tileIdentifyFunction;

    /// <summary>
    /// Keyed by tile regular; filled once in the constructor with every regular of TileRegularity.
    /// </summary>
    private readonly Dictionary<int, ReadonlyLedAssignerFunction> m_tileIdentificationActiveAssignerFunctions =
      new Dictionary<int, ReadonlyLedAssignerFunction>();

    /// <summary>
    /// 0 means no tile is being identified; every check below treats it that way.
    /// </summary>
    private int m_tileIdBeingIdentified;
    /// <summary>
    /// Replaced as a whole on each tile-info update instead of being edited in place.
    /// </summary>
    private Dictionary<int, int> m_connectedTileIdsToRegular = new Dictionary<int, int>();

    public TileIdentifier()
    {
      m_tileIdentifyFunction = new TileIdentifyFunction("IdentifyTile",
          AssignerRegularity.Singular, 0, 0, this);

      foreach (int tileRegular in AssignerRegularityHelper.AllRegulars(TileRegularity))
      {
        m_tileIdentificationActiveAssignerFunctions[tileRegular] =
          new ReadonlyLedAssignerFunction("TileIdentificationActive", 
            TileRegularity, tileRegular, 0, 
            LedValueEventArgs.Off, s_tileIdentificationActiveLegends,
            LedColourType.TopBottom);
      }

      var tileInfoAssignerControl = new EventAssignerControl("TileIdentifierTileInfo", AssignerRegularity.Singular, 0, 0);
      tileInfoAssignerControl.DisplayChanged += HandleTileInfoDisplayChanged;

      // Once assigned by name, updates from the tile information source arrive through
      // DisplayChanged to HandleTileInfoDisplayChanged.
      Assigner.TheAssigner.AssignByName(tileInfoAssignerControl, "Tile Information", AssignerRegularity.NotSet, 0, 0);
    }

    private void HandleTileInfoDisplayChanged(object sender, ValueEventArgs e)
    {
      // Other event types leave the map unchanged but still run the cancellation check below.
      var tileInfo = e as TileListValueEventArgs;
      if (tileInfo != null)
      {
        Dictionary<int, int> idToRegularMap = new Dictionary<int, int>();

        List<TileValueEventArgs> tileValueList = tileInfo.TileList;

        int tileCount = tileValueList.Count;
        for (int i = 0; i < tileCount; i++)
        {
          TileValueEventArgs tileValueInfo = tileValueList[i];
          // Only connected Logitonix tiles enter the map; a repeated tile ID keeps the regular
          // seen last.
          if (tileValueInfo.IsConnected)
          {
            if (tileValueInfo.TileType == TileType.LogitonixTile)
            {
              var logitonixTileValue = tileValueInfo as LogitonixTileValueEventArgs;
              if (logitonixTileValue != null)
              {
                idToRegularMap[tileValueInfo.TileId] = logitonixTileValue.TileRegular;
              }
              else
              {
                s_trace.TraceEvent(TraceEventType.Error, $"HandleTileInfoDisplayChanged given NucleusX Tile {tileValueInfo.TileSerial} that isn't LogitonixTileInfo so ignoring. (Info is {tileValueInfo.GetType()}).");
              }
            }
          }
        }

        m_connectedTileIdsToRegular = idToRegularMap;
      }

      // Example: if 0x2A is being identified and the new map lacks key 0x2A, IdentifyTile(0) turns
      // every LED off; otherwise the LEDs are refreshed in case that tile's regular changed.
      if (m_tileIdBeingIdentified != 0)
      {
        if (!m_connectedTileIdsToRegular.ContainsKey(m_tileIdBeingIdentified))
        {
          s_trace.TraceEvent(TraceEventType.Information, $"Cancelling identification of tileId 0x{m_tileIdBeingIdentified:X} as tile is no longer connected.");
          IdentifyTile(0);
        }
        else
        {
          UpdateIdentificationActiveFunctions();
        }
      }
    }

    public void IdentifyTile(int tileId)
    {
      s_trace.TraceEvent(TraceEventType.Verbose, "Identifying tile with ID 0x{0:X}", tileId);


      m_tileIdBeingIdentified = tileId;
      // The stored ID is sent back to displays so they show what is being identified, including 0
      // on cancel.
      m_tileIdentifyFunction.SendToDisplays(new IntValueEventArgs(m_tileIdBeingIdentified));

      UpdateIdentificationActiveFunctions();
    }

    private void UpdateIdentificationActiveFunctions()
    {
      // Stays null when the ID is 0 or not in the connected map, which turns every LED off below.
      int? tileRegular = null;
      if (m_tileIdBeingIdentified != 0)
      {
        foreach (KeyValuePair<int, int> kvp in m_connectedTileIdsToRegular)
        {
          if (kvp.Key == m_tileIdBeingIdentified)
          {
            tileRegular = kvp.Value;
          }
        }
      }

      s_trace.TraceEvent(TraceEventType.Verbose, "Identifying tile with Control regular {0}",
          tileRegular?.ToString(CultureInfo.InvariantCulture) ?? "-");

      foreach (KeyValuePair<int, ReadonlyLedAssignerFunction> kvp in m_tileIdentificationActiveAssignerFunctions)
      {
        // The dictionary keys are unique, so at most one LED, the one whose regular matches, is
        // switched on.
        kvp.Value.SendLedStatusToDisplays(kvp.Key == tileRegular ? LedStatus.On : LedStatus.Off);
      }
    }
  }

  class TileIdentifyFunction : IntAssignerFunction
  {
    /// <summary>
    /// The initial value 0 matches the "no tile" meaning used by TileIdentifier.
    /// </summary>
    private static readonly IntValueEventArgs s_noTileArgs = new IntValueEventArgs(0);

    private static readonly string[] s_legends =
    {
      "Tile Id",
      "Tile Identify"
    };

    private readonly TileIdentifier m_tileIdentifier;

    public TileIdentifyFunction(string name, AssignerRegularity regularity, int regular, int index, TileIdentifier tileIdentifier)
      : base(name, regularity, regular, index, DisplayAs.Numeric, s_noTileArgs,
          int.MinValue, int.MaxValue, InputValidity.GainNotAdjustable, OutputValidity.GainNotAdjustable)
    {
      AddLegends(s_legends);
      m_tileIdentifier = tileIdentifier;
    }
    /// <summary>
    /// Input is forwarded to IdentifyTile, which echoes the value to displays and updates the LEDs.
    /// </summary>
    protected override void IntInput(IntValueEventArgs intArgs)
    {
      m_tileIdentifier.IdentifyTile(intArgs.IntValue);
    }

  }
}
