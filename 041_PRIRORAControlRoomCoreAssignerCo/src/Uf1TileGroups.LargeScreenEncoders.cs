/*
 * Builds the function tree for a UF1 tile's large-screen encoder area. The tree's shape depends on
 * whether the layer option is HUI-based or MCU-based. One method creates a tile-level group named
 * for the layer and layer option, and always puts an LED-off entry first. It then adds a blank
 * mode-swap point and fills per-mode groups with per-channel entries. The entries are built for
 * the eight consecutive DAW-channel regulars that start at the first regular belonging to the
 * given DAW control MIDI port.
 */
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
  public partial class Uf1TileGroups : GroupBuilder
  {
    /// <summary>
    /// Only the first per-channel regular of the port is used. Channels are derived from it by
    /// adding offsets 0–3 and 4–7. Layer options that are neither HUI- nor MCU-based still get a
    /// valid group holding just the LED-off entry.
    /// </summary>
    private FunctionGroup BuildLargeScreenEncoderFunctionGroups(LayerOption layerOption, int layerRegular, int tileRegular, int port)
    {
      // The name carries the combined layer and option string, so each layer/option pair gets its
      // own tile group. It is keyed by Tile regularity, unlike the mode groups below, which are
      // keyed by UfLayer.
      var functionGroup = new FunctionGroup("Uf1Tile.Functions.LargeScreen.Encoders" + UfUtils.LayerLayerOptionString(layerRegular, layerOption), AssignerRegularity.Tile, tileRegular);
      // Added before either branch, so every layer option's group starts with LED off.
      functionGroup.AddFunction(LedOffId);

      // HUI is tested before MCU, so an option for which both tests held would take this branch.
      if (layerOption.IsHuiBased()) // hui based
      {
        // The blank mode-swap group follows the LED-off entry directly.
        functionGroup.AddBlankFunctionGroup("ModeSwapPoint");

        // The three HUI mode groups (normal, faders on V-Pots, plugin) each get a blank
        // "OneToFourFiveToEight" child. Unlike the MCU names, their names have no layer-option
        // suffix.
        var huiNormal = new FunctionGroup("Uf1Tile.Functions.LargeScreen.Encoders.HuiNormal", AssignerRegularity.UfLayer, layerRegular);
        huiNormal.AddBlankFunctionGroup("OneToFourFiveToEight");

        var huiFadersOnVPots = new FunctionGroup("Uf1Tile.Functions.LargeScreen.Encoders.HuiFadersOnVPots", AssignerRegularity.UfLayer, layerRegular);
        huiFadersOnVPots.AddBlankFunctionGroup("OneToFourFiveToEight");

        var huiPlugin = new FunctionGroup("Uf1Tile.Functions.LargeScreen.Encoders.HuiPlugin", AssignerRegularity.UfLayer, layerRegular);
        huiPlugin.AddBlankFunctionGroup("OneToFourFiveToEight");

        // Each mode has two channel-bank groups: one for the first four encoders and one for the
        // last four.
        var huiNormalOneToFourVPots = new FunctionGroup("Uf1Tile.Functions.LargeScreen.Encoders.HuiNormal.OneToFourVPots", AssignerRegularity.UfLayer, layerRegular);
        var huiNormalFiveToEightVPots = new FunctionGroup("Uf1Tile.Functions.LargeScreen.Encoders.HuiNormal.FiveToEightVPots", AssignerRegularity.UfLayer, layerRegular);
        
        var huiFadersOnVPotsOneToFourFaders = new FunctionGroup("Uf1Tile.Functions.LargeScreen.Encoders.HuiFadersOnVPots.OneToFourFaders", AssignerRegularity.UfLayer, layerRegular);
        var huiFadersOnVPotsFiveToEightFaders = new FunctionGroup("Uf1Tile.Functions.LargeScreen.Encoders.HuiFadersOnVPots.FiveToEightFaders", AssignerRegularity.UfLayer, layerRegular);

        var huiPluginOneToFourFaders = new FunctionGroup("Uf1Tile.Functions.LargeScreen.Encoders.HuiPlugin.OneToFourFaders", AssignerRegularity.UfLayer, layerRegular);
        var huiPluginFiveToEightFaders = new FunctionGroup("Uf1Tile.Functions.LargeScreen.Encoders.HuiPlugin.FiveToEightFaders", AssignerRegularity.UfLayer, layerRegular);
        
        // The port's first per-DAW-channel regular is the base. For example, if it were 9, the
        // one-to-four groups cover channels 9–12 and the five-to-eight groups cover 13–16.
        var midiRegular = RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(port).First();
        // Counts 1 to 4 within the loop. It names port-level plugin functions rather than channel
        // ones, so encoders 1 and 5 share index 1, encoders 2 and 6 share index 2, and so on.
        int pluginVPotNumber = 1;
        // Runs exactly four times, from midiRegular to midiRegular+3 inclusive. Each pass adds one
        // channel's entries to all six bank groups.
        for (int i = midiRegular; i <= midiRegular+3; i++)
        {
          // Each channel adds nine entries in a fixed slot order. Here that order is select,
          // V-Pot, track name, name/value, LED off, V-Pot again, select colour, fine-mode request,
          // low-zone mode. Every bank group in both branches uses nine slots per channel, with LED
          // off or a second Insert in slot five.
          huiNormalOneToFourVPots.AddFunction("VSelOrVSelSetDefault", AssignerRegularity.DawChannel, i);
          huiNormalOneToFourVPots.AddFunction("VPot", AssignerRegularity.DawChannel, i);
          huiNormalOneToFourVPots.AddFunction("HuiTrackName", AssignerRegularity.DawChannel, i);
          huiNormalOneToFourVPots.AddFunction("NameValue", AssignerRegularity.DawChannel, i);
          huiNormalOneToFourVPots.AddFunction(LedOffId);
          huiNormalOneToFourVPots.AddFunction("VPot", AssignerRegularity.DawChannel, i);
          huiNormalOneToFourVPots.AddFunction("VSelColour", AssignerRegularity.DawChannel, i);
          huiNormalOneToFourVPots.AddFunction("UF1 EncoderFineModeRequest", AssignerRegularity.DawChannel, i);
          huiNormalOneToFourVPots.AddFunction("Uf1HuiLcdLowZoneSendVPotModeOrOff", AssignerRegularity.DawChannel, i);
          
          // In faders-on-V-Pots mode, the V-Pot slots carry HUI fader gain and the readout slot
          // shows fader gain. Slot eight carries touch sense instead of the fine-mode request.
          huiFadersOnVPotsOneToFourFaders.AddFunction("DawSel", AssignerRegularity.DawChannel, i);
          huiFadersOnVPotsOneToFourFaders.AddFunction("HuiFaderGainOrNoFunction", AssignerRegularity.DawChannel, i);
          huiFadersOnVPotsOneToFourFaders.AddFunction("HuiTrackName", AssignerRegularity.DawChannel, i);
          huiFadersOnVPotsOneToFourFaders.AddFunction("HuiFaderGainReadoutOrNoFunction", AssignerRegularity.DawChannel, i);
          huiFadersOnVPotsOneToFourFaders.AddFunction(LedOffId);
          huiFadersOnVPotsOneToFourFaders.AddFunction("HuiFaderGainOrNoFunction", AssignerRegularity.DawChannel, i);
          huiFadersOnVPotsOneToFourFaders.AddFunction("VSelColour", AssignerRegularity.DawChannel, i);
          huiFadersOnVPotsOneToFourFaders.AddFunction("LabelRedirect.TouchSense", AssignerRegularity.DawChannel, i);
          // This low-zone bar entry is Global, so each channel's ninth slot refers to the same
          // single function rather than a per-channel one.
          huiFadersOnVPotsOneToFourFaders.AddFunction("LCDLowZoneModeVPotBar", AssignerRegularity.Global);

          // Plugin mode mixes channel-scoped entries (Insert, track name) with port-scoped entries
          // numbered by pluginVPotNumber. On the first pass these are "PluginVPot1",
          // "Uf1HuiPluginLowZoneText1" and "Uf1HuiPluginModeLcdLowZoneMode1".
          huiPluginOneToFourFaders.AddFunction("Insert", AssignerRegularity.DawChannel, i);
          // The plugin V-Pot is keyed by the MIDI port, not by channel i. All channels on this
          // port therefore address the same four plugin V-Pot functions.
          huiPluginOneToFourFaders.AddFunction(string.Format("PluginVPot{0}", pluginVPotNumber), AssignerRegularity.DawControlMidiPort, port, null);
          huiPluginOneToFourFaders.AddFunction("HuiTrackName", AssignerRegularity.DawChannel, i);
          huiPluginOneToFourFaders.AddFunction(string.Format("Uf1HuiPluginLowZoneText{0}", pluginVPotNumber), AssignerRegularity.DawControlMidiPort, port);
          huiPluginOneToFourFaders.AddFunction("Insert", AssignerRegularity.DawChannel, i);
          huiPluginOneToFourFaders.AddFunction(string.Format("PluginVPot{0}", pluginVPotNumber), AssignerRegularity.DawControlMidiPort, port, null);
          huiPluginOneToFourFaders.AddFunction("LowBarPrePost", AssignerRegularity.Global);
          huiPluginOneToFourFaders.AddFunction(NoFunctionId);
          huiPluginOneToFourFaders.AddFunction(string.Format("Uf1HuiPluginModeLcdLowZoneMode{0}", pluginVPotNumber), AssignerRegularity.DawControlMidiPort, port, null);

          // Same nine-slot layout as the one-to-four group, but offset by four channels. On the
          // pass where i is midiRegular, this adds the fifth channel.
          huiNormalFiveToEightVPots.AddFunction("VSelOrVSelSetDefault", AssignerRegularity.DawChannel, i+4);
          huiNormalFiveToEightVPots.AddFunction("VPot", AssignerRegularity.DawChannel, i+4);
          huiNormalFiveToEightVPots.AddFunction("HuiTrackName", AssignerRegularity.DawChannel, i+4);
          huiNormalFiveToEightVPots.AddFunction("NameValue", AssignerRegularity.DawChannel, i+4);
          huiNormalFiveToEightVPots.AddFunction(LedOffId);
          huiNormalFiveToEightVPots.AddFunction("VPot", AssignerRegularity.DawChannel, i+4);
          huiNormalFiveToEightVPots.AddFunction("VSelColour", AssignerRegularity.DawChannel, i+4);
          huiNormalFiveToEightVPots.AddFunction("UF1 EncoderFineModeRequest", AssignerRegularity.DawChannel, i+4);
          huiNormalFiveToEightVPots.AddFunction("Uf1HuiLcdLowZoneSendVPotModeOrOff", AssignerRegularity.DawChannel, i+4);
          
          huiFadersOnVPotsFiveToEightFaders.AddFunction("DawSel", AssignerRegularity.DawChannel, i+4);
          huiFadersOnVPotsFiveToEightFaders.AddFunction("HuiFaderGainOrNoFunction", AssignerRegularity.DawChannel, i+4);
          huiFadersOnVPotsFiveToEightFaders.AddFunction("HuiTrackName", AssignerRegularity.DawChannel, i+4);
          huiFadersOnVPotsFiveToEightFaders.AddFunction("HuiFaderGainReadoutOrNoFunction", AssignerRegularity.DawChannel, i+4);
          huiFadersOnVPotsFiveToEightFaders.AddFunction(LedOffId);
          huiFadersOnVPotsFiveToEightFaders.AddFunction("HuiFaderGainOrNoFunction", AssignerRegularity.DawChannel, i+4);
          huiFadersOnVPotsFiveToEightFaders.AddFunction("VSelColour", AssignerRegularity.DawChannel, i+4);
          huiFadersOnVPotsFiveToEightFaders.AddFunction("LabelRedirect.TouchSense", AssignerRegularity.DawChannel, i+4);
          huiFadersOnVPotsFiveToEightFaders.AddFunction("LCDLowZoneModeVPotBar", AssignerRegularity.Global);

          huiPluginFiveToEightFaders.AddFunction("Insert", AssignerRegularity.DawChannel, i+4);
          huiPluginFiveToEightFaders.AddFunction(string.Format("PluginVPot{0}", pluginVPotNumber), AssignerRegularity.DawControlMidiPort, port, null);
          huiPluginFiveToEightFaders.AddFunction("HuiTrackName", AssignerRegularity.DawChannel, i+4);
          huiPluginFiveToEightFaders.AddFunction(string.Format("Uf1HuiPluginLowZoneText{0}", pluginVPotNumber), AssignerRegularity.DawControlMidiPort, port);
          huiPluginFiveToEightFaders.AddFunction("Insert", AssignerRegularity.DawChannel, i+4);
          huiPluginFiveToEightFaders.AddFunction(string.Format("PluginVPot{0}", pluginVPotNumber), AssignerRegularity.DawControlMidiPort, port, null);
          huiPluginFiveToEightFaders.AddFunction("LowBarPrePost", AssignerRegularity.Global);
          huiPluginFiveToEightFaders.AddFunction(NoFunctionId);
          huiPluginFiveToEightFaders.AddFunction(string.Format("Uf1HuiPluginModeLcdLowZoneMode{0}", pluginVPotNumber), AssignerRegularity.DawControlMidiPort, port, null);
          // Incremented once per pass, after both banks have used the current value, so it ends at
          // 5 after four passes.
          pluginVPotNumber++;
        }
      }
      else if (layerOption.IsMcuBased()) // mcu based
      {
        // As in the HUI branch, a blank mode-swap point follows LED off. The MCU branch then has
        // only two modes, normal and faders on V-Pots, with no plugin mode.
        functionGroup.AddBlankFunctionGroup("ModeSwapPoint");
        
        // This suffix comes from the layer option alone, not the layer-plus-option string used for
        // the tile group name. MCU mode group names therefore differ per option but not per layer;
        // the layer is distinguished only by the UfLayer regular.
        var layerSuffix = UfUtils.LayerOptionString(layerOption);
        var mcuCubaseNormal = new FunctionGroup("Uf1Tile.Functions.LargeScreen.Encoders" + layerSuffix +".McuNormal", AssignerRegularity.UfLayer, layerRegular);
        mcuCubaseNormal.AddBlankFunctionGroup("OneToFourFiveToEight");
        
        var mcuCubaseFadersOnVPots = new FunctionGroup("Uf1Tile.Functions.LargeScreen.Encoders" + layerSuffix + ".McuFadersOnVPots", AssignerRegularity.UfLayer, layerRegular);
        mcuCubaseFadersOnVPots.AddBlankFunctionGroup("OneToFourFiveToEight");

        var mcuCubaseNormalOneToFourVPots = new FunctionGroup("Uf1Tile.Functions.LargeScreen.Encoders" + layerSuffix + ".McuNormal.OneToFourVPots", AssignerRegularity.UfLayer, layerRegular);
        var mcuCubaseNormalFiveToEightVPots = new FunctionGroup("Uf1Tile.Functions.LargeScreen.Encoders" + layerSuffix + ".McuNormal.FiveToEightVPots", AssignerRegularity.UfLayer, layerRegular);

        var mcuCubaseFadersOnVPotsOneToFourFaders = new FunctionGroup("Uf1Tile.Functions.LargeScreen.Encoders" + layerSuffix + ".McuFadersOnVPots.OneToFourFaders", AssignerRegularity.UfLayer, layerRegular);
        var mcuCubaseFadersOnVPotsFiveToEightFaders = new FunctionGroup("Uf1Tile.Functions.LargeScreen.Encoders" + layerSuffix + ".McuFadersOnVPots.FiveToEightFaders", AssignerRegularity.UfLayer, layerRegular);

        // Same base channel derivation as the HUI branch. Four passes cover eight channels through
        // i and i+4.
        var midiRegular = RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(port).First();
        // Each pass adds nine entries per channel to each of the four bank groups. Slots seven and
        // eight are always NoFunctionId in the MCU groups.
        for (int i = midiRegular; i <= midiRegular+3; i++)
        {
          mcuCubaseNormalOneToFourVPots.AddFunction("VSel", AssignerRegularity.DawChannel, i);
          // CubaseModMcu picks the variant that allows slow V-Pot movement. Every other MCU option
          // uses plain "VPot". The second V-Pot slot below is always plain "VPot", whatever the
          // option.
          var vPot = layerOption==LayerOption.CubaseModMcu ? "VPotOrVPotSlow" : "VPot";
          mcuCubaseNormalOneToFourVPots.AddFunction(vPot, AssignerRegularity.DawChannel, i);
          // CubaseSwap uses the Cubase page-removed LCD texts for the upper and lower lines. Other
          // options use the standard MCU upper and lower texts.
          mcuCubaseNormalOneToFourVPots.AddFunction(layerOption == LayerOption.CubaseSwap ? "CubaseMcuUpperPageRemovedLcdText" : "McuUpperLcdText", AssignerRegularity.DawChannel, i);
          mcuCubaseNormalOneToFourVPots.AddFunction(layerOption == LayerOption.CubaseSwap ? "CubaseMcuLowerPageRemovedLcdText" : "McuLowerLcdText", AssignerRegularity.DawChannel, i);
          mcuCubaseNormalOneToFourVPots.AddFunction(LedOffId);
          mcuCubaseNormalOneToFourVPots.AddFunction("VPot", AssignerRegularity.DawChannel, i);
          mcuCubaseNormalOneToFourVPots.AddFunction(NoFunctionId);
          mcuCubaseNormalOneToFourVPots.AddFunction(NoFunctionId);
          mcuCubaseNormalOneToFourVPots.AddFunction("LCDLowZoneModeVPotBar", AssignerRegularity.Global);

          mcuCubaseFadersOnVPotsOneToFourFaders.AddFunction("DawSel", AssignerRegularity.DawChannel, i);
          // The fader choice follows the same rule as the V-Pot choice: slow gain for
          // CubaseModMcu, normal gain otherwise. It fills both the second and sixth slots of the
          // faders bank.
          var fader = layerOption==LayerOption.CubaseModMcu ? "SlowFaderGainRegardlessOfFlip" : "FaderGainRegardlessOfFlip";
          mcuCubaseFadersOnVPotsOneToFourFaders.AddFunction(fader, AssignerRegularity.DawChannel, i);
          mcuCubaseFadersOnVPotsOneToFourFaders.AddFunction(layerOption == LayerOption.CubaseSwap ? "CubaseMcuUpperPageRemovedLcdText" : "McuUpperLcdText", AssignerRegularity.DawChannel, i);
          // CubaseSwap shows fader gain only when not flipped. Other options use the MCU readout
          // that ignores flip state.
          var faderGainReadout = layerOption == LayerOption.CubaseSwap ? "FaderGainIfNotFlipped" : "McuFaderGainReadoutRegardlessOfFlip";
          mcuCubaseFadersOnVPotsOneToFourFaders.AddFunction(faderGainReadout, AssignerRegularity.DawChannel, i);
          mcuCubaseFadersOnVPotsOneToFourFaders.AddFunction(LedOffId);
          mcuCubaseFadersOnVPotsOneToFourFaders.AddFunction(fader, AssignerRegularity.DawChannel, i);
          mcuCubaseFadersOnVPotsOneToFourFaders.AddFunction(NoFunctionId);
          mcuCubaseFadersOnVPotsOneToFourFaders.AddFunction(NoFunctionId);
          mcuCubaseFadersOnVPotsOneToFourFaders.AddFunction("LCDLowZoneModeVPotBar", AssignerRegularity.Global);

          // The five-to-eight bank repeats the one-to-four layout for channel i+4.
          mcuCubaseNormalFiveToEightVPots.AddFunction("VSel", AssignerRegularity.DawChannel, i+4);
          // Recomputed from the same unchanged layerOption, so it yields the same choice as for
          // the first bank.
          vPot = layerOption==LayerOption.CubaseModMcu ? "VPotOrVPotSlow" : "VPot";
          mcuCubaseNormalFiveToEightVPots.AddFunction(vPot, AssignerRegularity.DawChannel, i+4);
          mcuCubaseNormalFiveToEightVPots.AddFunction(layerOption == LayerOption.CubaseSwap ? "CubaseMcuUpperPageRemovedLcdText" : "McuUpperLcdText", AssignerRegularity.DawChannel, i+4);
          mcuCubaseNormalFiveToEightVPots.AddFunction(layerOption == LayerOption.CubaseSwap ? "CubaseMcuLowerPageRemovedLcdText" : "McuLowerLcdText", AssignerRegularity.DawChannel, i+4);
          mcuCubaseNormalFiveToEightVPots.AddFunction(LedOffId);
          mcuCubaseNormalFiveToEightVPots.AddFunction("VPot", AssignerRegularity.DawChannel, i+4);
          mcuCubaseNormalFiveToEightVPots.AddFunction(NoFunctionId);
          mcuCubaseNormalFiveToEightVPots.AddFunction(NoFunctionId);
          mcuCubaseNormalFiveToEightVPots.AddFunction("LCDLowZoneModeVPotBar", AssignerRegularity.Global);

          // The five-to-eight faders bank reuses the fader and readout selection rules, applied to
          // channel i+4.
          mcuCubaseFadersOnVPotsFiveToEightFaders.AddFunction("DawSel", AssignerRegularity.DawChannel, i+4);
          fader = layerOption==LayerOption.CubaseModMcu ? "SlowFaderGainRegardlessOfFlip" : "FaderGainRegardlessOfFlip";
          mcuCubaseFadersOnVPotsFiveToEightFaders.AddFunction(fader, AssignerRegularity.DawChannel, i+4);
          mcuCubaseFadersOnVPotsFiveToEightFaders.AddFunction(layerOption == LayerOption.CubaseSwap ? "CubaseMcuUpperPageRemovedLcdText" : "McuUpperLcdText", AssignerRegularity.DawChannel, i+4);
          faderGainReadout = layerOption == LayerOption.CubaseSwap ? "FaderGainIfNotFlipped" : "McuFaderGainReadoutRegardlessOfFlip";
          mcuCubaseFadersOnVPotsFiveToEightFaders.AddFunction(faderGainReadout, AssignerRegularity.DawChannel, i+4);
          mcuCubaseFadersOnVPotsFiveToEightFaders.AddFunction(LedOffId);
          mcuCubaseFadersOnVPotsFiveToEightFaders.AddFunction(fader, AssignerRegularity.DawChannel, i+4);
          mcuCubaseFadersOnVPotsFiveToEightFaders.AddFunction(NoFunctionId);
          mcuCubaseFadersOnVPotsFiveToEightFaders.AddFunction(NoFunctionId);
          mcuCubaseFadersOnVPotsFiveToEightFaders.AddFunction("LCDLowZoneModeVPotBar", AssignerRegularity.Global);
        }
      }

      // Returned whichever branch ran; the bank groups built above are not part of what this line
      // returns.
      return functionGroup;
    }
  }
}
