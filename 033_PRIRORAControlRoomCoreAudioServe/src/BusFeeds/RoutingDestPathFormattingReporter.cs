/*
 * Keeps a count of how many legs this path controls as a routing destination, recomputed at
 * construction and whenever the format or format component changes.
 */
using PRIRORA.UtilsLib;
using AssignerRegularity = PRIRORA.NetworkTypes.AssignerRegularity;
using PRIRORA.ControlRoomCore.AudioServer.PathLib;

namespace PRIRORA.ControlRoomCore.AudioServer.BusFeeds
{
  internal class RoutingDestPathFormattingReporter : PathFormattingReporter
  {
    public int NumLegsControlledAsRoutingDest { get; private set; }

    public RoutingDestPathFormattingReporter(AssignerRegularity regularity, int regular)
        : base(regularity, regular)
    {
      UpdateNumLegsControlledAsRoutingDest();
    }

    protected override void UpdateOnFormatOrFormatComponentChanged()
    {
      UpdateNumLegsControlledAsRoutingDest();
    }

    /// <summary>
    /// Example: for a component-aware path on leg 0 of a format with 2 components the count is 2,
    /// and on leg 1 it is 0. A path without component awareness takes its format's component count,
    /// or 0 when any link in that chain is null.
    /// </summary>
    private void UpdateNumLegsControlledAsRoutingDest()
    {
      // A leg only controls the regular if it is the master OR ComponentAware returns null (a mono mixdown, because not using multiplexing).
      if (FormatComponentAware is not null)
      {
        var parentFormatComponent = FormatComponentAware.GetFormatComponent();
        NumLegsControlledAsRoutingDest =
          parentFormatComponent is not null && FormatComponentAware.GetLegNumber() == 0 ? parentFormatComponent.ParentFormat.NumComponents
          : 0;
      }
      else
      { 
        NumLegsControlledAsRoutingDest = FormatAware?.GetFormat()?.NumComponents ?? 0;
      }
    }
  }
}
