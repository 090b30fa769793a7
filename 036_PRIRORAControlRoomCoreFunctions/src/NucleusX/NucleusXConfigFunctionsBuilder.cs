/*
 * Builds, in one pass at startup, the assigner functions that configure UF8 surfaces and their
 * layers. It first creates the global settings and the read-only bank-name lists. It then sets up
 * the transport master layer and a revert group for the Plug-in Mixer settings. Next it loops over
 * every layer regular, adding MIDI CC sets, a layer option selector, name, DAW setup info and bank
 * selectors. Inside that loop, for each DAW-based layer option, it builds a revert group holding
 * the soft key, view key and foot switch sets for every tile, plus the HUI-only auto-fine
 * functions. TransportMasterFuncId holds a value only after BuildFunctions has run.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.ControlRoomCore.Daw.AutoFine;
using PRIRORA.ControlRoomCore.Functions.Common;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
  public static class NucleusXConfigFunctionsBuilder
  {
    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("NucleusXConfigFunctionsBuilder", SourceLevels.Information);

    /// <summary>
    /// Layers are counted with Huge regularity and tiles with Single; AllRegulars and Max on these
    /// two constants set how many layers and tiles every loop below covers.
    /// </summary>
    private const AssignerRegularity LayerRegularity = AssignerRegularity.Huge;
    private const AssignerRegularity TileRegularity = AssignerRegularity.Single;

    /// <summary>
    /// Each soft key bank constant is turned into its string form through interpolation, giving the
    /// display names for the read-only bank list.
    /// </summary>
    private static readonly List<string> s_softKeyBankNames = ControlRoomConstants.AllUf8SoftKeyBanks
        .Select(regular => $"{regular}").ToList();
    /// <summary>
    /// Gives the names "1" to "5", which match the 1 to 5 range given to MidiCcBankSelection
    /// further down.
    /// </summary>
    private static readonly List<string> s_midiCcBankNames = Enumerable.Range(1, 5).ToList()
        .Select(regular => $"{regular}").ToList();

    /// <summary>
    /// Stays at its default value until BuildFunctions assigns it from the transport master layer
    /// function.
    /// </summary>
    public static FunctionId TransportMasterFuncId { get; private set; }

    public static void BuildFunctions()
    {
      // The object is not kept, so anything it registers must happen in its constructor; its
      // default value is true and it is stored in the layouts and tiles config file.
      new BoolSettingGenericFunction("ShowNucleusXPageOptions", AssignerRegularity.Singular, 0, 0,
        new[] { "S8PO", "Show UF8 Page Options" }, true,
        FileStorageFileId.LayoutsAndTilesConfigFile, FileStorageCategory.ConfigFile);

      // The predefined HID shortcut list is wrapped once and exposed read-only under a single
      // singular function.
      var keyCommands = new KeyCommandValueEventArgs(PredefinedShortcuts.BuildHidKeyCommandList());
      var nucleusXConstShortcuts = new ReadonlyKeyCommandAssignerFunction(
          "UF8PredefinedShortcuts", AssignerRegularity.Singular, 0, 0, keyCommands);

      var nucleusXSoftKeyBankNames =
          new ReadonlyStringListAssignerFunction(
              "UF8SoftKeyBanks",
              AssignerRegularity.Singular, 0, 0,
              new StringListValueEventArgs(s_softKeyBankNames));

      var nucleusXMidiCcBankNames =
          new ReadonlyStringListAssignerFunction(
              "UF8MidiCcBanks",
              AssignerRegularity.Singular, 0, 0,
              new StringListValueEventArgs(s_midiCcBankNames));

      var transportMasterLayer = new TransportMasterLayerFunction(
          "TransportMasterLayer",
          AssignerRegularity.Singular, 0, 0, FileStorageFileId.LayoutsAndTilesConfigFile);
      TransportMasterFuncId = transportMasterLayer.GenericAssignerFunction.Id;


      // The per-layer switches use Huge, the same regularity as LayerRegularity, so there is one
      // switch per layer the loop below visits.
      transportMasterLayer.BuildPerLayerTransportMasterSwitchFunctions(AssignerRegularity.Huge);

      // Reverting this group affects only the settings registered into it below, and none of the
      // per-layer functions.
      var pluginMixerRevertAssignerFunction =
          new RevertAssignerFunction("UF8PluginMixerRevertConfig", AssignerRegularity.Singular, 0, 0);

      pluginMixerRevertAssignerFunction
          .RegisterFunction(new BoolSettingGenericFunction("NucleusSelectedParameterFollowsPlugin",
              AssignerRegularity.Singular, 0, 0,
              new[] { "PrmF", "Selected param follows Plug-in", "Selected parameter follows UC1/Plug-in Mixer" },
              true, FileStorageFileId.LayoutsAndTilesConfigFile, FileStorageCategory.ConfigFile));
      pluginMixerRevertAssignerFunction
          .RegisterFunction(new BoolSettingGenericFunction("NucleusFaderTouchSelectsTrack",
              AssignerRegularity.Singular, 0, 0,
              new[] { "FdrS", "Fader touch selects chan", "Fader touch-sense selects channel" },
              false, FileStorageFileId.LayoutsAndTilesConfigFile, FileStorageCategory.ConfigFile));
      // This one is registered by NetworkFunctionId rather than by instance, because the function
      // lives at the ScriptSystem location and is not created here.
      pluginMixerRevertAssignerFunction
          .RegisterFunctionById(new NetworkFunctionId(
              "LayerFollowsSelectedInstance.ChannelStrip",
              AssignerRegularity.Singular, 0, 0, AssignerFunctionLocation.ScriptSystem));
      pluginMixerRevertAssignerFunction
          .RegisterFunction(new BoolSettingGenericFunction("NucleusAutoScrollPluginMixer",
              AssignerRegularity.Singular, 0, 0,
              new[] { "AScr", "Auto Scroll Plug-in", "Auto Scroll Plug-in Mixer when Banking on UF8" },
              true, FileStorageFileId.LayoutsAndTilesConfigFile, FileStorageCategory.ConfigFile));
      

      // Everything inside this loop is created once per layer regular, with that regular used as
      // the function's regular.
      foreach (var layerRegular in AssignerRegularityHelper.AllRegulars(LayerRegularity))
      {
        // Each layer gets its own MIDI CC revert group, and the MIDI CC sets created on the next
        // line register into it.
        var midiCcRevertAssignerFunction = new RevertAssignerFunction("UF8MidiCcRevertConfig", LayerRegularity, layerRegular, 0);
        // Only the first virtual MIDI port in the layer's range is used; the tile count is passed
        // as Max(TileRegularity).
        MidiCcSetCreator.CreateMidiCcSetsForLayer("UF8",
            LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayerAndRegularity(layerRegular, LayerRegularity).First(),
            layerRegular, AssignerRegularityHelper.Max(TileRegularity), FileStorageFileId.LayoutsAndTilesConfigFile,
            midiCcRevertAssignerFunction);

        var layerOptionSelector = new LayerOptionSelector(
            "LayerOptionSelection", "LayeringTargetSelection",
            LayerRegularity, layerRegular, FileStorageFileId.LayoutsAndTilesConfigFile);
        // The selector is handed to the transport master layer under the same layer regular, so
        // the two stay linked layer by layer.
        transportMasterLayer.RegisterLayerOptionSelector(layerRegular, layerOptionSelector);

        new ReadonlyStringAssignerFunction("UF8LayerName",
            LayerRegularity, layerRegular, 0, $"Layer {layerRegular}");

        new DawSetupInfoAssignerFunction("UF8DawSetupInfo",
            LayerRegularity, layerRegular, TileType.LogitonixTile, AssignerRegularityHelper.Max(TileRegularity));

        // The bank range runs from the first to the last UF8 soft key bank, the same constants
        // used to build s_softKeyBankNames.
        new OptionSelectionAssignerFunction("SoftKeyBankSelection",
            LayerRegularity, layerRegular, 0,
            ControlRoomConstants.FirstUf8SoftKeyBank, ControlRoomConstants.LastUf8SoftKeyBank);
        new OptionSelectionAssignerFunction("MidiCcBankSelection",
            LayerRegularity, layerRegular, 0,
            1, 5);

        // The layer option's integer value becomes the revert group's index, giving each layer and
        // option pair its own "UF8RevertConfig" group.
        foreach (LayerOption layerOption in LayerOptionEx.AllValidDawBasedLayerOptions)
        {
          var layerOptionValue = (int)layerOption;

          var revertAssignerFunction =
              new RevertAssignerFunction("UF8RevertConfig", LayerRegularity, layerRegular, layerOptionValue);

          foreach (var tileRegular in AssignerRegularityHelper.AllRegulars(TileRegularity))
          {
            // Five banks are hard-coded here; with one tile regular, each layer option gets 5 bank
            // sets plus 1 view key set plus 1 foot switch set, so 7 sets per tile.
            for (int softKeyBankRegular = 1;
                 softKeyBankRegular <= 5;
                 softKeyBankRegular++)
            {
              CreateSoftKeyFunctions(layerRegular, layerOption, tileRegular, softKeyBankRegular, AssignerRegularity.Spare, revertAssignerFunction);
            }
            CreateViewKeySoftKeyFunctions(layerRegular, layerOption, tileRegular, AssignerRegularity.Spare, revertAssignerFunction);
            CreateFootSwitchSoftKeyFunctions(layerRegular, layerOption, tileRegular, AssignerRegularity.Spare, revertAssignerFunction);
          }

          // Auto-fine and auto-state functions are added only for HUI options. MCU options get
          // none, and any option that is neither triggers an assertion failure.
          if (LayerOptionEx.IsHuiBased(layerOption))
          {
            revertAssignerFunction
                .RegisterFunction(new AutoFineActiveFunction("PanModeAutoFine",
                    AssignerRegularity.Huge, layerRegular, 0, new[] { "PanF", "Pan Auto Fine" },
                    FileStorageFileId.LayoutsAndTilesConfigFile, BoolValueEventArgs.True));

            revertAssignerFunction
                .RegisterFunction(new AutoFineActiveFunction("SendModeAutoFine",
                    AssignerRegularity.Huge, layerRegular, 0, new[] { "SndF", "Send Auto Fine" },
                    FileStorageFileId.LayoutsAndTilesConfigFile, BoolValueEventArgs.False));

            revertAssignerFunction
                .RegisterFunction(new ShowAutoStateFunction("ShowAutoState",
                    AssignerRegularity.Huge, layerRegular, 0, new[] { "ShAu", "Show Auto State" },
                    FileStorageFileId.LayoutsAndTilesConfigFile));
          }
          else if (!LayerOptionEx.IsMcuBased(layerOption))
          {
            PriroraAssert.Fail($"Encountered DAW based LayerOption '{layerOption}' that's neither HUI or MCU.");
          }
          
        }
      }

      // TileOrder and TileIdentifier are built after every per-layer function; their instances are
      // not kept here.
      new TileOrder();

      new TileIdentifier();
    }

    /// <summary>
    /// Creates one bank's soft key set for a single layer, option and tile. The keys run from
    /// Min(softKeyRegularity) to 8, and the defaults are only the bank-specific DAW commands, with
    /// no key-command defaults.
    /// </summary>
    private static void CreateSoftKeyFunctions(
        int layerRegular, LayerOption layerOption, int tileRegular, int softKeyBankRegular,
        AssignerRegularity softKeyRegularity,
        IRegistersFunctions revertFunction)
    {
      // The mapper is built from the layer and tile regulars, so each set addresses the ports of
      // its own layer and tile.
      var virtualMidiPortMapper = new VirtualMidiPortMapper(layerRegular, tileRegular, LayerRegularity);

      // The set name encodes layer, option, tile and bank, so each of the five bank calls per tile
      // produces a distinct set.
      var softKeySetName = UfGuiSoftKeyHelper.GenerateSoftKeySetName(
          LayerRegularity, layerRegular, layerOption, TileRegularity, tileRegular, softKeyBankRegular);

      new SoftKeySetConfig(softKeySetName, layerOption, virtualMidiPortMapper, softKeyRegularity,
        AssignerRegularityHelper.Min(softKeyRegularity), 8
        , FileStorageFileId.LayoutsAndTilesConfigFile,
        null, 0,
        true, Uf8DefaultDawCommandSoftKeyAssignments.GetSoftKeyDefaultFunctions(layerOption, softKeyBankRegular),
        null,
        null, revertFunction);
      s_trace.TraceEvent(TraceEventType.Verbose, 0, "Creating SoftKey set \"" + softKeySetName + "\" related functions.");
    }

    /// <summary>
    /// Like CreateSoftKeyFunctions, but it covers the UF8 view key number range. Besides DAW
    /// command defaults, it supplies default key commands and their user labels.
    /// </summary>
    private static void CreateViewKeySoftKeyFunctions(
        int layerRegular, LayerOption layerOption, int tileRegular,
        AssignerRegularity softKeyRegularity,
        IRegistersFunctions revertFunction)
    {
      var virtualMidiPortMapper = new VirtualMidiPortMapper(layerRegular, tileRegular, LayerRegularity);

      var softKeySetName = UfGuiSoftKeyHelper.GenerateRelatedSoftKeySetName(
          LayerRegularity, layerRegular, layerOption, TileRegularity, tileRegular, "ViewKey");

      new SoftKeySetConfig(softKeySetName, layerOption, virtualMidiPortMapper, softKeyRegularity,
          ControlRoomConstants.FirstUf8ViewKeyNumber, ControlRoomConstants.LastUf8ViewKeyNumber,
          FileStorageFileId.LayoutsAndTilesConfigFile,
          null, 0, true,
          Uf8DefaultDawCommandSoftKeyAssignments.GetViewKeyDefaultFunctions(layerOption),
          Uf8DefaultKeyCommandSoftKeyAssignments.GetViewKeyDefaultKeyCommands(layerOption),
          Uf8DefaultKeyCommandSoftKeyAssignments.GetViewKeyDefaultKeyCommandUserLabels(layerOption),
          revertFunction);
      s_trace.TraceEvent(TraceEventType.Verbose, 0, "Creating ViewKey SoftKey set \"" + softKeySetName + "\" related functions.");
    }

    /// <summary>
    /// Creates the foot switch set over the foot switch number range, with DAW command defaults
    /// only. It passes false where the other two builders pass true.
    /// </summary>
    private static void CreateFootSwitchSoftKeyFunctions(
        int layerRegular, LayerOption layerOption, int tileRegular,
        AssignerRegularity softKeyRegularity,
        IRegistersFunctions revertFunction)
    {
      var virtualMidiPortMapper = new VirtualMidiPortMapper(layerRegular, tileRegular, LayerRegularity);

      var softKeySetName = UfGuiSoftKeyHelper.GenerateRelatedSoftKeySetName(
          LayerRegularity, layerRegular, layerOption, TileRegularity, tileRegular, "FootSwitch");

      new SoftKeySetConfig(softKeySetName, layerOption, virtualMidiPortMapper, softKeyRegularity,
          ControlRoomConstants.FirstFootSwitchNumber, ControlRoomConstants.LastFootSwitchNumber,
          FileStorageFileId.LayoutsAndTilesConfigFile,
          null, 0,
          false,
          Uf8DefaultDawCommandSoftKeyAssignments.GetFootSwitchDefaultFunctions(layerOption),
          null,
          null,
          revertFunction);
      s_trace.TraceEvent(TraceEventType.Verbose, 0, "Creating FootSwitch SoftKey set \"" + softKeySetName + "\" related functions.");
    }
  }

  /// <summary>
  /// An immutable holder of the five coordinates that locate one soft key: layer, layer option,
  /// tile, bank and key.
  /// </summary>
  public class SoftKeyFunctionSpecifier
  {
    public SoftKeyFunctionSpecifier(
        int layerRegular, LayerOption layerOption,
        int tileRegular,
        int softKeyBankRegular, int softKeyRegular)
    {
      LayerRegular = layerRegular;
      LayerOption = layerOption;
      TileRegular = tileRegular;
      SoftKeyBankRegular = softKeyBankRegular;
      SoftKeyRegular = softKeyRegular;
    }

    public int LayerRegular { get; }
    public LayerOption LayerOption { get; }
    public int TileRegular { get; }
    public int SoftKeyBankRegular { get; }
    public int SoftKeyRegular { get; }
  }
}
