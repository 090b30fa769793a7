/*
 * Builds the UF1 configuration functions. First come the page-wide settings and read-only lists,
 * then the transport master with its per-layer switches. Then, for each UF layer, it builds the
 * MIDI CC sets, the layer option selector and the bank selectors. For each valid DAW-based layer
 * option it also builds the soft key, secondary transport key and foot switch sets for each tile.
 * Settings are registered with revert functions: one for the plug-in mixer settings, one per layer
 * for MIDI CC, and one per layer and option for soft keys and master strip settings.
 * TransportMasterFuncId is set only by BuildFunctions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.ControlRoomCore.Daw.AutoFine;
using PRIRORA.ControlRoomCore.Functions;
using PRIRORA.ControlRoomCore.Functions.Common;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Functions.UF1
{
    public static class Uf1ConfigFunctionsBuilder
    {
        /// <summary>
        /// Shorthands for the layer and tile regularities. Parts of BuildFunctions name
        /// AssignerRegularity.UfLayer and Uf1Tile directly, and those are the same values.
        /// </summary>
        private const AssignerRegularity LayerRegularity = AssignerRegularity.UfLayer;
        private const AssignerRegularity TileRegularity = AssignerRegularity.Uf1Tile;

        /// <summary>
        /// Set only inside BuildFunctions, to the id of the transport master layer function, so it
        /// holds no built id until that call.
        /// </summary>
        public static FunctionId TransportMasterFuncId { get; private set; }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(Uf1ConfigFunctionsBuilder), SourceLevels.Information);

        /// <summary>
        /// The order matters: the transport master is created before the layer loop because each
        /// layer's option selector is registered with it.
        /// </summary>
        public static void BuildFunctions()
        {
            s_trace.TraceEvent(TraceEventType.Information, "BuildFunctions called");

            // Page-wide setting, default true. Because both a file id and a category are given, it
            // is kept in the UF1 functions file.
            var showPageOptionsFunction = new BoolSettingGenericFunction(
                "ShowUf1PageOptions",
                AssignerRegularity.Page, 0, 0,
                new[] { "S1PO", "Show UF1 Page Options" },
                true,
                FileStorageFileId.UF1FunctionsFile,
                FileStorageCategory.OnDemand
            );


            // Exposes the predefined shortcut key commands as a read-only value.
            var predefinedShortcutsKeyCommands = new KeyCommandValueEventArgs(PredefinedShortcuts.BuildHidKeyCommandList());
            var readOnlyPredefinedFunctionsShortcutFunction = new ReadonlyKeyCommandAssignerFunction(
                "UF1PredefinedShortcuts",
                AssignerRegularity.Page,
                0,
                0,
                predefinedShortcutsKeyCommands);

            // These two lists publish the bank names "1" to "10" and "1" to "5" from the static
            // fields below.
            var softKeyBanksFunction = new ReadonlyStringListAssignerFunction(
                "UF1SoftKeyBanks",
                AssignerRegularity.Page,
                0,
                0,
                new StringListValueEventArgs(s_softKeyBankNames), null);

            var midiCcBanksFunction = new ReadonlyStringListAssignerFunction(
                "UF1MidiCcBanks",
                AssignerRegularity.Page,
                0,
                0,
                new StringListValueEventArgs(s_midiCcBankNames), null);

            var transportMasterFunction = new TransportMasterLayerFunction("Uf1TransportMasterLayer", AssignerRegularity.Page, 0, 0, FileStorageFileId.UF1FunctionsFile);

            // Published through the static property as soon as the transport master exists.
            TransportMasterFuncId = transportMasterFunction.GenericAssignerFunction.Id;

            // Builds its per-layer switch functions over the UfLayer regularity.
            transportMasterFunction.BuildPerLayerTransportMasterSwitchFunctions(LayerRegularity);


            // Both plug-in mixer settings below register with this single page-level revert
            // function.
            var pluginMixerRevertFunction = new RevertAssignerFunction("UF1PluginMixerRevertConfig", AssignerRegularity.Page, 0, 0);
            var followsSelectedPluginMixerChannel = new BoolSettingGenericFunction(
                "Uf1FollowsSelectedPluginMixerChannel",
                AssignerRegularity.Page, 0, 0,
                new[] { "FPCI", "Follow Plugin Channel Instance", "UF1 Follows Selected Plugin Mixer Channel Strip Instance" },
                true,
                FileStorageFileId.UF1FunctionsFile,
                FileStorageCategory.OnDemand);
                pluginMixerRevertFunction.RegisterFunction(followsSelectedPluginMixerChannel);
                // Adds an inverted switch over the follow setting's id. No reference to it is
                // kept, so its effect comes from construction alone.
                new InvertSwitch(followsSelectedPluginMixerChannel.GenericAssignerFunction.Id, "Uf1FollowsSelectedPluginMixerChannel.Invert", null, false);

            pluginMixerRevertFunction.RegisterFunction(new BoolSettingGenericFunction(
                "Uf1AutoPageToPluginMixerParameter",
                AssignerRegularity.Page, 0, 0,
                new[]
                {
                    "APSK",
                    "Auto Page Soft Keys",
                    "Automatically page Soft Keys to follow last moved Channel Strip plug-in parameter"
                },
                false,
                FileStorageFileId.UF1FunctionsFile,
                FileStorageCategory.OnDemand));

            // Everything in this loop is built once per UfLayer regular. Each layer gets its own
            // MIDI CC revert function at index 0.
            foreach (int layer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.UfLayer))
            {
                var midiCcRevertFunction = new RevertAssignerFunction("UF1MidiCcRevertConfig",
                    AssignerRegularity.UfLayer, layer, 0);
                // The MIDI CC sets use the first virtual MIDI port of the layer's range and are
                // given the highest Uf1Tile regular.
                MidiCcSetCreator.CreateMidiCcSetsForLayer("UF1", LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayerAndRegularity(layer, AssignerRegularity.UfLayer).First(),
                    layer, AssignerRegularityHelper.Max(TileRegularity), FileStorageFileId.UF1FunctionsFile, midiCcRevertFunction);

                var layerOptionsFunction =
                    new LayerOptionSelector(
                        "LayerOptionSelection", "LayeringTargetSelection",
                        AssignerRegularity.UfLayer, layer,
                        FileStorageFileId.UF1FunctionsFile);
                // Links this layer's option selector to the transport master built above.
                transportMasterFunction.RegisterLayerOptionSelector(layer, layerOptionsFunction);

                // global per layer function
                new ReadonlyStringAssignerFunction(
                    "UF1LayerName",
                    AssignerRegularity.UfLayer, layer, 0,
                    "Layer " + layer, null);

                // Setup info for this layer, given the UF1 tile type and the highest Uf1Tile
                // regular.
                var setupInfoFunction = new DawSetupInfoAssignerFunction(
                    "UF1DawSetupInfo",
                    AssignerRegularity.UfLayer, layer,
                    TileType.Uf1Penang1, AssignerRegularityHelper.Max(TileRegularity));

                // Both selectors sit at index 0 on the layer and differ only by name. The soft key
                // bank range comes from constants, and the MIDI CC range 1 to 5 matches the five
                // MIDI CC bank names.
                var bankSelectionFunc = new OptionSelectionAssignerFunction("SoftKeyBankSelection",
                    AssignerRegularity.UfLayer, layer, 0,
                    ControlRoomConstants.FirstUf1SoftKeyBank, ControlRoomConstants.LastUf1SoftKeyBank);

                var ccBankSelectionFunc = new OptionSelectionAssignerFunction("MidiCcBankSelection",
                    AssignerRegularity.UfLayer, layer, 0,
                    1, 5);

                // Each layer option gets its own revert function, told apart by using the option's
                // integer value as its index. Everything built for that option registers with it.
                foreach (LayerOption layerOption in LayerOptionEx.AllValidDawBasedLayerOptions)
                {
                    int index = (int)layerOption;
                    var perLayerRevertFunction = new RevertAssignerFunction("UF1RevertConfig", AssignerRegularity.UfLayer,
                        layer,
                        index);

                    foreach (var tile in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Uf1Tile))
                    {
                        // Soft key banks 1 to 10 match s_softKeyBankNames, and each bank of each
                        // tile gets its own soft key set.
                        for (int soft = 1; soft <= 10; ++soft)
                        {
                            CreateSoftKeyFunctions(layer, layerOption, tile, soft, AssignerRegularity.Uf1SoftKey, perLayerRevertFunction);
                        }
                        // Secondary transport keys and foot switches are built once per tile, not
                        // once per bank.
                        CreateSecondaryTransportSoftKeyFunctions(layer, layerOption, tile, AssignerRegularity.Uf1SoftKey, perLayerRevertFunction);
                        CreateFootSwitchSoftKeyFunctions(layer, layerOption, tile, AssignerRegularity.Uf1SoftKey, perLayerRevertFunction);
                    }

                    // Master strip settings: follow DAW selections (default on), auto select, and
                    // the fader select channel range, which starts at Normal.
                    if(LayerOptionEx.IsDawBased(layerOption))
                    {
                        perLayerRevertFunction.RegisterFunction(new BoolSettingGenericFunction(
                            $"Uf1MasterStripFollowsDawSelections.{layerOption}",
                            AssignerRegularity.UfLayer, layer, 0,
                            new[] { "UF1F", "UF1 Follow DAW Sel" },

                            true,
                            FileStorageFileId.UF1FunctionsFile, FileStorageCategory.OnDemand));
                        // Auto Select defaults to on for every option except MCUProTools.
                        var autoSelectInitialState = layerOption != LayerOption.MCUProTools;
                        perLayerRevertFunction.RegisterFunction(new BoolSettingGenericFunction(
                            $"Uf1MasterStripAutoSelect.{layerOption}",
                            AssignerRegularity.UfLayer, layer, 0,
                            new[] { "AUSL", "Auto Select" },
                            autoSelectInitialState,
                            FileStorageFileId.UF1FunctionsFile, FileStorageCategory.OnDemand));
                        perLayerRevertFunction.RegisterFunction(new FaderSelDawChanRangeGenericFunction(
                            $"Uf1MasterStripChanRange.{layerOption}",
                            AssignerRegularity.UfLayer, layer, 0,
                            FaderSelDawChanRange.Normal));
                    }

                    // Each option must be HUI or MCU based. HUI options get the auto fine and auto
                    // state settings and MCU options get none here; anything else trips the
                    // assert.
                    if (LayerOptionEx.IsHuiBased(layerOption))
                    {
                        // Pan auto fine starts on, and send auto fine starts off.
                        perLayerRevertFunction.RegisterFunction(new AutoFineActiveFunction(
                            "PanModeAutoFine",
                            AssignerRegularity.UfLayer, layer, 0,
                            new[] { "PanF", "Pan Auto Fine" },
                            FileStorageFileId.UF1FunctionsFile, BoolValueEventArgs.True));
                        perLayerRevertFunction.RegisterFunction(new AutoFineActiveFunction(
                            "SendModeAutoFine",
                            AssignerRegularity.UfLayer, layer, 0,
                            new[] { "SndF", "Send Auto Fine" },
                            FileStorageFileId.UF1FunctionsFile, BoolValueEventArgs.False));
                        perLayerRevertFunction.RegisterFunction(new ShowAutoStateFunction(
                            "ShowAutoState",
                            regularity: AssignerRegularity.UfLayer, regular: layer, index: 0,
                            legends: new[] { "ShAu", "Show Auto State" }, storageFieldId: FileStorageFileId.UF1FunctionsFile));
                    }
                    else if (!LayerOptionEx.IsMcuBased(layerOption))
                    {
                        PriroraAssert.Fail($"Encountered DAW based LayerOption '{layerOption}' that's neither HUI or MCU.");
                    }
                }
            }
        }

        /// <summary>
        /// Builds one soft key set for a layer, option, tile and bank. The set name and the default
        /// DAW commands depend on the bank, and the revert function is handed to the set's config.
        /// </summary>
        private static void CreateSoftKeyFunctions(
            int layerRegular,
            LayerOption layerOption,
            int tileRegular, 
            int softKeyBankRegular,
            AssignerRegularity softKeyRegularity,
            IRegistersFunctions revertFunction)
        {
            // Port mapper built from the layer and tile regulars.
            var softKeyMidiPortMapper = new VirtualMidiPortMapper(layerRegular, tileRegular, AssignerRegularity.UfLayer);

            var softKeySetName = UfGuiSoftKeyHelper.GenerateSoftKeySetName(
                AssignerRegularity.UfLayer, layerRegular, layerOption,
                AssignerRegularity.Uf1Tile, tileRegular, softKeyBankRegular);
            // The set spans key numbers from the lowest Uf1SoftKey regular to three above it, for
            // example 1 to 4 when the minimum is 1. Regular is null, and there are no default key
            // commands or user labels.
            var softKeyConfig = new SoftKeySetConfig(
                softKeySetName, layerOption, 
                softKeyMidiPortMapper, softKeyRegularity,
                AssignerRegularityHelper.Min(AssignerRegularity.Uf1SoftKey),
                lastSoftKeyNumber: AssignerRegularityHelper.Min(AssignerRegularity.Uf1SoftKey) + 3,
                FileStorageFileId.UF1FunctionsFile,
                regular: null,
                index: 0,
                hasCustomColour: true,
                Uf1DefaultDawCommandSoftKeyAssignments.GetSoftKeyDefaultFunctions(layerOption, softKeyBankRegular),
                defaultKeyCommandValues: null,
                defaultUserLabels: null,
                revertFunction: revertFunction);
            // Logged at Verbose level after the config is constructed.
            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                $"Creating SoftKey set \"{softKeySetName}\" related functions.");
        }

        /// <summary>
        /// Follows the pattern of CreateSoftKeyFunctions for the secondary transport keys. It uses
        /// a related set name with the SecondaryTransportKey suffix, key numbers from the UF1
        /// constants, and per-option default DAW commands, key commands and user labels.
        /// </summary>
        private static void CreateSecondaryTransportSoftKeyFunctions(
            int layerRegular,
            LayerOption layerOption,
            int tileRegular,
            AssignerRegularity softKeyRegularity,
            IRegistersFunctions revertFunction)
        {
            var softKeyMidiPortMapper = new VirtualMidiPortMapper(layerRegular, tileRegular, AssignerRegularity.UfLayer);

            var softKeySetName = UfGuiSoftKeyHelper.GenerateRelatedSoftKeySetName(
                AssignerRegularity.UfLayer, layerRegular, layerOption,
                AssignerRegularity.Uf1Tile, tileRegular, "SecondaryTransportKey");
            var softKeyConfig = new SoftKeySetConfig(
                softKeySetName, layerOption,
                softKeyMidiPortMapper, softKeyRegularity,
                ControlRoomConstants.FirstUf1SecondaryTransportKeyNumber,
                ControlRoomConstants.LastUf1SecondaryTransportKeyNumber,
                FileStorageFileId.UF1FunctionsFile,
                regular: null,
                index: 0,
                hasCustomColour: true,
                Uf1DefaultDawCommandSoftKeyAssignments.GetSecondaryTransportKeyDefaultFunctions(layerOption),
                Uf1DefaultKeyCommandSoftKeyAssignments.GetSecondaryTransportKeyDefaultKeyCommands(layerOption),
                Uf1DefaultKeyCommandSoftKeyAssignments.GetSecondaryTransportKeyDefaultKeyCommandUserLabels(layerOption),
                revertFunction);
            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                $"Creating SecondaryTransportKey SoftKey set \"{softKeySetName}\" related functions.");
        }

        /// <summary>
        /// Foot switch variant: a FootSwitch set name, the foot switch number range, no custom
        /// colour, and only default DAW commands.
        /// </summary>
        private static void CreateFootSwitchSoftKeyFunctions(
            int layerRegular,
            LayerOption layerOption,
            int tileRegular,
            AssignerRegularity softKeyRegularity,
            IRegistersFunctions revertFunction)
        {
            var softKeyMidiPortMapper = new VirtualMidiPortMapper(layerRegular, tileRegular, AssignerRegularity.UfLayer);

            var softKeySetName = UfGuiSoftKeyHelper.GenerateRelatedSoftKeySetName(
                AssignerRegularity.UfLayer, layerRegular, layerOption,
                AssignerRegularity.Uf1Tile, tileRegular, "FootSwitch");
            var softKeyConfig = new SoftKeySetConfig(
                softKeySetName, layerOption,
                softKeyMidiPortMapper, softKeyRegularity,
                ControlRoomConstants.FirstFootSwitchNumber,
                ControlRoomConstants.LastFootSwitchNumber,
                FileStorageFileId.UF1FunctionsFile,
                regular: null,
                index: 0,
                hasCustomColour: false,
                Uf1DefaultDawCommandSoftKeyAssignments.GetFootSwitchDefaultFunctions(layerOption),
                defaultKeyCommandValues: null,
                defaultUserLabels: null,
                revertFunction);
            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                $"Creating FootSwitch SoftKey set \"{softKeySetName}\" related functions.");
        }

        /// <summary>
        /// Bank name lists "1" to "10" and "1" to "5" for the read-only list functions, set by
        /// static readonly initialisers.
        /// </summary>
        private static readonly List<string> s_softKeyBankNames =
            Enumerable.Range(1, 10).ToList().Select(regular => $"{regular}").ToList();
        private static readonly List<string> s_midiCcBankNames =
            Enumerable.Range(1, 5).ToList().Select(regular => $"{regular}").ToList();
    }
}
