/*
 * Converts between DAW, layer and virtual MIDI port regulars by fixed arithmetic on
 * ControlRoomConstants.NumMidiPortsPerDaw. Each DAW owns a consecutive block of that many ports,
 * with DAW 1 starting at port 1. A layer regular maps to the same block as the DAW of that number.
 * Inputs are checked by assertion against the regularity's valid range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.MidiUtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Constants;
using PRIRORA.Utils;
using PRIRORA.UtilsLib;
using PRIRORA.ControlRoomCore.Constants;

namespace PRIRORA.ControlRoomCore.Daw
{
  public static class LayerToVirtualMidiPortMapper
  {
    private static readonly int s_numMidiPortsPerDaw = ControlRoomConstants.NumMidiPortsPerDaw;

    /// <summary>
    /// The layers whose ports this mapper gives: each layer maps to the DAW of the same number.
    /// </summary>
    public const AssignerRegularity LayersRegularity = AssignerRegularity.RegLayerMaster;

    public static int GetDawForVirtualMidiPort(int virtualMidiPort)
    {
      PriroraAssert.Assert(AssignerRegularityHelper.IsRegularValid(AssignerRegularity.RegVirtualMidiPort, virtualMidiPort));
      // Rounding up maps each block of ports to its DAW. For example, with 4 ports per DAW, ports
      // 1 to 4 give 1 and port 5 gives 2.
      return (int)Math.Ceiling((double)virtualMidiPort / (double)s_numMidiPortsPerDaw);
    }

    public static int GetLayerForVirtualMidiPort(int virtualMidiPort)
    {
      return GetDawForVirtualMidiPort(virtualMidiPort);
    }

    public static IEnumerable<int> GetVirtualMidiPortRangeForDaw(int daw)
    {
      return Enumerable.Range(GetFirstVirtualMidiPortForDaw(daw), s_numMidiPortsPerDaw);
    }

    public static int GetFirstVirtualMidiPortForDaw(int daw)
    {
      PriroraAssert.Assert(AssignerRegularityHelper.IsRegularValid(AssignerRegularity.RegDaw, daw), "GetFirstVirtualMidiPortForDaw: DAW regular it not valid.");
      // Gives the start of the block that GetDawForVirtualMidiPort maps back to this DAW. For
      // example, DAW 3 with 4 ports per DAW starts at port 9.
      return 1 + (daw - 1) * s_numMidiPortsPerDaw;
    }

    public static IEnumerable<int> GetVirtualMidiPortRangeForLayer(int layer)
    {
      return GetVirtualMidiPortRangeForLayerAndRegularity(layer, AssignerRegularity.RegLayerMaster);
    }

    public static IEnumerable<int> GetVirtualMidiPortRangeForLayerAndRegularity(int layer, AssignerRegularity regularity)
    {
      // Accepts only the two layer regularities. Either one gives the same port block as the DAW
      // of the same number.
      PriroraAssert.Assert(regularity == AssignerRegularity.RegLayerMaster || regularity == AssignerRegularity.RegLayer, "GetVirtualMidiPortRangeForLayerAndRegularity: Layer regularity is not valid.");
      PriroraAssert.Assert(AssignerRegularityHelper.IsRegularValid(regularity, layer), "GetVirtualMidiPortRangeForLayerAndRegularity: Layer regular it not valid.");
      return GetVirtualMidiPortRangeForDaw(layer);
    }

    // Returns the first DAW's 'channel' that would be supplied by this port...
    public static int GetDawsFirstChanPerPort(int portRegular)
    {
      PriroraAssert.Assert(AssignerRegularityHelper.IsRegularValid(AssignerRegularity.RegVirtualMidiPort, portRegular), "GetFirstDawChanForPort: Regular it not valid.");
      // Rounds the port down to its DAW's block and multiplies by the channels in a whole DAW, so
      // all ports of one DAW give the same first channel. For example, with 2 ports per DAW and 8
      // channels per port, ports 3 and 4 both give 1 * 16 + 1 = 17.
      return (int)Math.Floor(((double)(portRegular - 1) / (double)s_numMidiPortsPerDaw)) * (s_numMidiPortsPerDaw * Sizes.NumDawChannelsPerMidiPort) + 1;
    }
  }
}
