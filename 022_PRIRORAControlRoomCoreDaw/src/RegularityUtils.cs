/*
 * Converts between virtual MIDI port, DAW channel, layer and strip regulars. It uses arithmetic on
 * the sizes in Sizes and ControlRoomConstants and on the minimum regulars reported by
 * AssignerRegularityHelper. Each port covers Sizes.NumDawChannelsPerMidiPort consecutive
 * per-DAW-channel regulars.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Constants;

namespace PRIRORA.ControlRoomCore.Daw
{
  public static class RegularityUtils
  {
    public static int GetPerDawChanRegularFromPortAndStripNumber(int dawPortRegular,
      int stripNumberWithinPort)
    {
      var numDawChannelsPerDawVirtualMidiPort = Sizes.NumDawChannelsPerMidiPort;
      var start = AssignerRegularityHelper.Min(AssignerRegularity.RegVirtualMidiPort);
      var perDawChanRegularMin = AssignerRegularityHelper.Min(AssignerRegularity.RegPerDawChan);
      // Offsets from both regularities' minimums, so strip 1 of the lowest port lands on the
      // lowest per-DAW-channel regular. stripNumberWithinPort is 1-based and is not range-checked.
      var perDawChanRegular = (dawPortRegular-start) * numDawChannelsPerDawVirtualMidiPort + perDawChanRegularMin + (stripNumberWithinPort - 1);
      return perDawChanRegular;
    }

    public static IEnumerable<int> GetPerDawChanRegularsForDawControlMidiPort(this int dawPortRegular)
    {
      return Enumerable.Range(
        GetPerDawChanRegularFromPortAndStripNumber(dawPortRegular, 1), Sizes.NumDawChannelsPerMidiPort);
    }

    /// <summary>
    /// Does two ceiling divisions with integer arithmetic: channel to port, then port to layer, and
    /// the result is 1-based. For example, with 8 channels per port and 2 ports per DAW, channel 17
    /// gives (8 + 16) / 8 = 3, then (2 + 2) / 2 = 2.
    /// </summary>
    public static int GetLayerRegularForDawChannel(int channelRegular)
    {
      var regularZeroBased = channelRegular - 1;
      var dawRegularZeroBased = (Sizes.NumDawChannelsPerMidiPort + regularZeroBased) /
                                Sizes.NumDawChannelsPerMidiPort;
      var layerRegularZeroBased = (ControlRoomConstants.NumMidiPortsPerDaw + (dawRegularZeroBased - 1)) /
                                  ControlRoomConstants.NumMidiPortsPerDaw;
      return layerRegularZeroBased;
    }

    public static IEnumerable<int> GetPerStripRegularsForNucleusXTile(int tileRegular)
    {
      var min = AssignerRegularityHelper.Min(AssignerRegularity.RegNucleusXSourceTile);
      var perChanRegularMin = AssignerRegularityHelper.Min(AssignerRegularity.RegPerNucleusStrip);
      // Each tile covers 8 consecutive strip regulars. For example, the second tile starts 8 above
      // the lowest per-strip regular.
      var perStripRegularsStart = perChanRegularMin + (tileRegular - min) * 8;
      return Enumerable.Range(perStripRegularsStart, 8);
    }
  }
}
