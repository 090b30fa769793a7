/*
 * Base class for per-tile assignment logic that reacts to the tile test-mode control. Each
 * instance binds an event control for its tile id to the function named "TileTestMode". When the
 * reported mode moves between Off and any other value, it updates InTestMode and calls the
 * subclass's DoAssignment.
 */
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using Options;
using PRIRORA.Severity;

namespace PRIRORA.ControlSurfaceInfo
{
  public abstract class TileAssignment
  {
    private readonly int m_tileId;

    protected TileAssignment(int tileId)
    {
      m_tileId = tileId;

      // Setup tile test mode monitor.
      EventAssignerControl testModeSwitches = new EventAssignerControl("TileAssignment Test Mode Monitor",
                                                                       AssignerRegularity.NotSet,
                                                                       0, tileId);
      testModeSwitches.DisplayChanged += TestModeChanged;

      // Core-family systems take the function from the local server; the others take it from the
      // tile controller.
      AssignerFunctionLocation functionLocation = (Options.Options.IsControlRoomCoreFamily)
                                       ? AssignerFunctionLocation.LocalServer
                                       : AssignerFunctionLocation.TileController;

      Assigner.TheAssigner.AssignByName(testModeSwitches, "TileTestMode", AssignerRegularity.NotSet, 0, 0, functionLocation);
    }

    protected abstract void DoAssignment();

    private void TestModeChanged(object o, ValueEventArgs e)
    {
      EnumValueEventArgs<TileTestModeType> evea = e as EnumValueEventArgs<TileTestModeType>;
      if (evea != null)
      {
        bool inTestMode = evea.EnumValue != TileTestModeType.Off;

        // Only a change between Off and non-Off triggers reassignment. Going from Soak to
        // Interactive, for example, leaves InTestMode true and does nothing.
        if (inTestMode != InTestMode)
        {
          InTestMode = inTestMode;

          s_trace.TraceEvent(TraceEventType.Information,
                             $"Tile 0x{m_tileId:x4} going {(inTestMode ? "into" : "out of")} test mode.");

          DoAssignment();
        }
      }
    }

    protected bool InTestMode { get; private set; }

    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TileAssignment", SourceLevels.Information);
  }
}
