/*
 * Builds the per-channel locked input-output two-to-one switches for one virtual MIDI port. The
 * constructor walks strips 1 to Sizes.NumDawChannelsPerMidiPort and turns each strip into a
 * per-DAW-channel regular through RegularityUtils. It then calls CreateFunctions once per channel,
 * so every channel of the port gets the same set of switches at its own regular. The instance
 * keeps no state: all its work is the switch creation done as a side effect of construction, and
 * ControlledDawFunctionCreator holds the instances in a list.
 */
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Constants;

namespace PRIRORA.ControlRoomCore.Daw
{
  public class CombinedFunctionSwitchesBlock
  {
    /// <summary>
    /// A port's strips map to a consecutive run of per-DAW-channel regulars. For example, port 2
    /// with 8 channels per port, and a minimum regular of 1 for both regularities, gives regulars 9
    /// to 16.
    /// </summary>
    public CombinedFunctionSwitchesBlock(int port)
    {
      for (int stripNumberWithinPort = 1; stripNumberWithinPort <= Sizes.NumDawChannelsPerMidiPort; stripNumberWithinPort++)
      {
        int dawChanRegular =
          RegularityUtils.GetPerDawChanRegularFromPortAndStripNumber(port, stripNumberWithinPort);
        CreateFunctions(dawChanRegular);
      }
    }

    /// <summary>
    /// Each string-based call names two input functions and an output function, all at
    /// RegPerDawChan and this channel's regular. DawSel and RecReady serve as the second input of
    /// more than one switch, so one channel's select or record-ready function feeds several
    /// outputs.
    /// </summary>
    private void CreateFunctions(int dawChan)
    {
      TwoToOneSwitchCreator.CreateLockedInputOutputTwoToOneSwitch("ClearSolos", "Solo",
        "SoloClearSwitch", AssignerRegularity.RegPerDawChan, dawChan);

      // Mutes
      TwoToOneSwitchCreator.CreateLockedInputOutputTwoToOneSwitch("ClearMutes", "Mute",
        "MuteClearSwitch", AssignerRegularity.RegPerDawChan, dawChan);

      // RecReady
      TwoToOneSwitchCreator.CreateLockedInputOutputTwoToOneSwitch("RecReadyAll", "RecReady",
        "RecReadyAllSwitch", AssignerRegularity.RegPerDawChan, dawChan);
      TwoToOneSwitchCreator.CreateLockedInputOutputTwoToOneSwitch("DisarmAllTracks", "RecReady", 
        "DisarmAllTracksSwitch", AssignerRegularity.RegPerDawChan, dawChan);
      
      TwoToOneSwitchCreator.CreateLockedInputOutputTwoToOneSwitch("ClearAllMeterOverloads", "DawSel", 
        "ClearAllMeterOverloadsSwitch", AssignerRegularity.RegPerDawChan, dawChan);

      // Channel auto
      TwoToOneSwitchCreator.CreateLockedInputOutputTwoToOneSwitch("DawSel.DblPressRejectSwitch", "AutoSw",
        "SetAutoStateSwitch", AssignerRegularity.RegPerDawChan, dawChan);

      TwoToOneSwitchCreator.CreateLockedInputOutputTwoToOneSwitch("SelectAll", "DawSel", "SelectAllSwitch",
        AssignerRegularity.RegPerDawChan, dawChan);
      {
        // The fader-to-zero switches take their second input as a NetworkFunctionId at the
        // RotaryButton location rather than by name. This one id is therefore built once and
        // shared by all three switches and by the combining switch below.
        var dawSelId = new NetworkFunctionId("DawSel", AssignerRegularity.RegPerDawChan, dawChan, InterfaceConstants.DefaultIndex,
          AssignerFunctionLocation.RotaryButton);

        FunctionId faderInput = new FunctionId("FaderToZero", AssignerRegularity.RegPerDawChan, dawChan, InterfaceConstants.DefaultIndex);
        FunctionId faderInputToZeroSwitch = new FunctionId("FaderToZeroSwitch", AssignerRegularity.RegPerDawChan, dawChan, InterfaceConstants.DefaultIndex);
        TwoToOneSwitchCreator.CreateLockedInputOutputTwoToOneSwitch(faderInput, dawSelId, faderInputToZeroSwitch);

        FunctionId selFaderInput = new FunctionId("SelFadersToZero", AssignerRegularity.RegPerDawChan, dawChan, InterfaceConstants.DefaultIndex);
        FunctionId selFaderInputToZeroSwitch = new FunctionId("SelFadersToZeroSwitch", AssignerRegularity.RegPerDawChan, dawChan, InterfaceConstants.DefaultIndex);
        TwoToOneSwitchCreator.CreateLockedInputOutputTwoToOneSwitch(selFaderInput, dawSelId, selFaderInputToZeroSwitch);

        FunctionId allFadersInput = new FunctionId("AllFaderToZero", AssignerRegularity.RegPerDawChan, dawChan, InterfaceConstants.DefaultIndex);
        FunctionId allFaderInputToZeroSwitch = new FunctionId("AllFaderToZeroSwitch", AssignerRegularity.RegPerDawChan, dawChan, InterfaceConstants.DefaultIndex);
        TwoToOneSwitchCreator.CreateLockedInputOutputTwoToOneSwitch(allFadersInput, dawSelId, allFaderInputToZeroSwitch);

        // Combines the outputs of the single-fader and selected-faders switches built just above
        // into SingleOrSelFaderToZeroSwitch, again using dawSelId. Its two inputs are those two
        // output ids.
        new TwoToOneSwitch(faderInputToZeroSwitch, selFaderInputToZeroSwitch, 
          new FunctionId("SingleOrSelFaderToZeroSwitch", AssignerRegularity.RegPerDawChan, dawChan, InterfaceConstants.DefaultIndex),
          dawSelId);
      }
    }
  }
}
