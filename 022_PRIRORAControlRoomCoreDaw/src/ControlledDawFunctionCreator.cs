/*
 * Creates every DAW control function block once at startup. For each DAW regular it visits the
 * DAW's virtual MIDI ports and builds, per port, a channel block, a combined-switch block and a
 * centre-section block. It then builds one keyboard-command block. The static lists keep all
 * blocks referenced, and Init asserts that it runs only once.
 */
using System.Collections.Generic;
using PRIRORA.ControlRoomCore.Daw.Init;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw
{
  public static class ControlledDawFunctionCreator
  {
    public static void Init()
    {
      // A second call trips the assertion. The flag is set before building, so a repeat call
      // asserts even if the first creation stopped part way.
      PriroraAssert.Assert(!s_doneInit);
      s_doneInit = true;

      CreateFunctions();
    }

    private static void CreateFunctions()
    {
      foreach (int dawRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.RegDaw))
      {
        foreach (int midiInputPortNumber in LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForDaw(dawRegular))
        {
          // Only the DAW's lowest port gets true. For example, with 4 ports per DAW, DAW 2's ports
          // 5 to 8 pass true only for port 5. The centre-section block receives this flag.
          bool isFirstPortOfDaw = (midiInputPortNumber ==
                                   LayerToVirtualMidiPortMapper.GetFirstVirtualMidiPortForDaw(dawRegular));
          CreateFunctionsForPort(midiInputPortNumber, isFirstPortOfDaw);
        }
      }

      s_keyboardCommands = new KeyboardCommandDawFunctionBlock();
    }

    private static void CreateFunctionsForPort(int portIndex, bool isFirstPortOfDaw)
    {
      // Channel stuff that's done by default.
      s_channelDawFunctions.Add(new ChannelsDawFunctionBlock(portIndex));

      // Locked input-output switches
      s_combinedFunctionSwitches.Add(new CombinedFunctionSwitchesBlock(portIndex));

      s_centreSections.Add(new CentreSectionDawFunctionBlock(portIndex, isFirstPortOfDaw));
    }

    private static bool s_doneInit;

    private static readonly List<ChannelsDawFunctionBlock> s_channelDawFunctions =
      new List<ChannelsDawFunctionBlock>();

    private static readonly List<CombinedFunctionSwitchesBlock> s_combinedFunctionSwitches =
      new List<CombinedFunctionSwitchesBlock>();

    private static KeyboardCommandDawFunctionBlock s_keyboardCommands;

    private static readonly List<CentreSectionDawFunctionBlock> s_centreSections
      = new List<CentreSectionDawFunctionBlock>();
  }
}
