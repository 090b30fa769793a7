/*
 * Builds the Uf1 tile's selection and group-swapping setup for each layer regular of
 * AssignerRegularity.Plugins, and often for each valid DAW-based layer option within that layer.
 * Each pass ties a controlling function id or enum-valued function to a set of named function
 * groups, using radio-group selection functions, enum-driven swappers, LED-driven swappers or
 * regularity-based group swappers. Group names are put together by concatenating fixed prefixes,
 * UfUtils layer and option strings, bank numbers and mode suffixes, so these strings must match
 * the groups defined elsewhere exactly. Detail lists are often declared outside a loop, filled,
 * copied with ToArray into a constructor and cleared before the next pass.
 */
namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using PRIRORA.AssignerGroups;
    using PRIRORA.AssignerLib;
    using PRIRORA.ControlRoomCore.AssignerConfig.Functions;
    using PRIRORA.ControlRoomCore.AssignerConfig.Uf1;
    using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;
    using PRIRORA.ControlRoomCore.Daw;
    using PRIRORA.NetworkTypes;

    public partial class Uf1TileGroups : GroupBuilder
    {
        /// <summary>
        /// The method is a series of independent passes, each looping over
        /// AllRegulars(AssignerRegularity.Plugins) as the layer index. Several passes nest a loop
        /// over LayerOptionEx.AllValidDawBasedLayerOptions, either filtered with IsMcuBased or
        /// branching on IsHuiBased. Only the layer-switch pass carries data out of its loop: it
        /// fills layerSwitchFunDetails, which the single layerVpotsSwapper uses after that loop
        /// ends. Apart from that list, no pass reads a local that another pass sets.
        /// </summary>
        protected override void BuildSelectionFunctions()
        {
            // Collects one radio-group entry per layer regular across the whole loop below. It
            // becomes an array only after the loop, for layerVpotsSwapper, so the array follows
            // the order in which AllRegulars yields the layers.
            List<RadioGroupSelectionFunctions.FunctionDetails> layerSwitchFunDetails = new List<RadioGroupSelectionFunctions.FunctionDetails>();
            // The loop variable is the layer regular. Everything built in this body belongs to
            // that layer, from the selection entry to the master-strip objects and the
            // regular-group swappers.
            foreach (int index in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Plugins))
            {
                // Formats the index with the invariant culture, so the text used in the function
                // name, both legends and the four group names does not depend on the machine's
                // culture settings. For index 3 the text is "3", which gives the name
                // Uf1SelectLayer3 and the legends "3" and "LAYER 3".
                string layerFunText = index.ToString(CultureInfo.InvariantCulture);
                // The four contained group names are the four base names passed later to
                // layerVpotsSwapper, in the same order, each with a .Layer{n} suffix. For index 3
                // the first name is Uf1Tile.Functions.Layer3. The two lists line up by position,
                // so change them together when editing either one.
                layerSwitchFunDetails.Add(
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        name: $"Uf1SelectLayer{layerFunText}",
                        legends: new[] { layerFunText, "LAYER " + layerFunText },
                        newContainedGroupNames: new[]
                        {
                            $"Uf1Tile.Functions.Layer{layerFunText}",
                            $"Uf1Tile.LargeScreen.Functions.Layer{layerFunText}",
                            $"Uf1TileHelpers.Layer{layerFunText}",
                            $"Uf1Tile.LayerSetup.LargeScreen.Functions.ModeSetup.Layer{layerFunText}",
                        }));
                // Finds the DAW for this layer's master strip. The code takes the layer's
                // Plugins-regularity virtual MIDI port range, uses First to get its first element,
                // and maps that port to a DAW. First throws InvalidOperationException when a
                // layer's range is empty, and that would stop the whole build.
                int masterStripDaw = LayerToVirtualMidiPortMapper.GetDawForVirtualMidiPort(
                    LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayerAndRegularity(
                        index, AssignerRegularity.Plugins).First());

                // One selection function per layer, bound to masterStripDaw and the DawChannel
                // regularity. The same instance goes to the follow state and to the assignment
                // manager. Its Id is passed to the HUI regular-group swapper and to each MCU one
                // below, so all of them refer to this layer's selected-channel function.
                var uf1DawMasterStripSelectionAssignerFunctionId =
                    new Uf1DawMasterStripSelectionAssignerFunction(
                        "Uf1MasterStripSelectedChannel", masterStripDaw, AssignerRegularity.DawChannel);
                // The name string is the same for every layer, but the Plugins regularity and
                // layer index make each id distinct per layer.
                var huiMasterStripFollowsDawSelectionsId = new FunctionId(
                    "Uf1MasterStripFollowsDawSelections",
                    AssignerRegularity.Plugins,
                    index);
                // Pairs the selection function with the follow-selections id, so the state object
                // holds both the function for the selected channel and the id of the per-layer
                // follow function.
                var ufMasterStripFollowsDawSelectionState =
                    new UfMasterStripFollowsDawSelectionState(
                        uf1DawMasterStripSelectionAssignerFunctionId,
                        huiMasterStripFollowsDawSelectionsId);
                // Publisher for the channels selected in masterStripDaw, built with the follow
                // state. It is then passed to the assignment manager constructed next, so the
                // state and the publisher must both exist before that manager is built.
                var dawSelectedChannelsListPublisher =
                    new DawSelectedChannelsListPublisher(
                        masterStripDaw,
                        ufMasterStripFollowsDawSelectionState);

                //// ReSharper disable once UnusedVariable
                var assignmentManager =
                    new UfMasterStripAssignmentManager(
                        "Uf1MasterStripSelectedChannel", masterStripDaw,
                        uf1DawMasterStripSelectionAssignerFunctionId,
                        dawSelectedChannelsListPublisher);

                // Both group ids belong to this layer under the Plugins regularity. The
                // track-fader group comes first and the plugin-fader group second, and the
                // parent-id and output-name lists below keep that order.
                var defaultUf1StripGroupIds = new List<FunctionGroupId>
                {
                    new FunctionGroupId($"HuiTrackFaderFunctions", AssignerRegularity.Plugins, index),
                    new FunctionGroupId($"HuiPluginFaderFunctions", AssignerRegularity.Plugins, index),
                };

                // Parent ids in the same order as the group ids above: track fader first, then
                // plugin fader, both under the Uf1Channel sub-name.
                var defaultUf1StripGroupParentIds = new List<string>
                {
                    $"HuiTrackFaderFunctions.Uf1Channel",
                    $"HuiPluginFaderFunctions.Uf1Channel"
                };

                // Two entries, one for each group-id position; both use the same DawChanSwap
                // string.
                var defaultGroupForOutput = new List<string>
                {
                    "DawChanSwap",
                    "DawChanSwap",
                };

                //// ReSharper disable once UnusedVariable
                var defaultUf1StripRegularGroupSwapper =
                    new RegularityRegularGroupSwapper(
                        uf1DawMasterStripSelectionAssignerFunctionId.Id,
                        defaultUf1StripGroupIds,
                        defaultGroupForOutput,
                        defaultUf1StripGroupParentIds);

                // For MCU-based options only, adds one more regular-group swapper per option,
                // built on the same selection function Id as the HUI swapper above. Options that
                // IsMcuBased rejects get no extra swapper here.
                foreach (var layerOption in LayerOptionEx.AllValidDawBasedLayerOptions)
                {
                    if (LayerOptionEx.IsMcuBased(layerOption))
                    {
                        // This list has a single entry named with layerOption.ToString() after a
                        // dot. For an option whose text is X, the group id is
                        // McuTrackFaderFunctions.X for this layer.
                        List<FunctionGroupId> mcuDefaultUf1StripGroupIds = new List<FunctionGroupId>
                        {
                            new FunctionGroupId($"McuTrackFaderFunctions." + layerOption.ToString(), AssignerRegularity.Plugins, index),
                        };

                        // Parent id for that one group id, with the same option text appended
                        // after the Uf1Channel sub-name.
                        var mcuDefaultUf1StripGroupParentIds = new List<string>
                        {
                            $"McuTrackFaderFunctions.Uf1Channel." + layerOption.ToString()
                        };

                        // One output name for the one group id. It is the same DawChanSwap string
                        // the HUI swapper uses for both of its groups.
                        var mcuDefaultGroupForOutput = new List<string>
                        {
                            "DawChanSwap",
                        };

                        //// ReSharper disable once UnusedVariable
                        var mcuDefaultUf1StripRegularGroupSwapper =
                            new RegularityRegularGroupSwapper(
                                uf1DawMasterStripSelectionAssignerFunctionId.Id,
                                mcuDefaultUf1StripGroupIds,
                                mcuDefaultGroupForOutput,
                                mcuDefaultUf1StripGroupParentIds);
                    }
                }
            }

            //// ReSharper disable once UnusedVariable
            var layerVpotsSwapper = new RadioGroupSelectionFunctions(
                AssignerRegularity.Eight,
                0,
                0,
                new[]
                {
                    "Uf1Tile.Functions",
                    "Uf1Tile.LargeScreen.Functions",
                    "Uf1TileHelpers",
                    "Uf1Tile.LayerSetup.LargeScreen.Functions.ModeSetup",
                },
                new []
                {
                    "LayerSwap",
                    "LayerSwap",
                    "LayerSwap",
                    "LayerSwap",
                },
                GetFunctionGroupSpecifiers(
                    AssignerRegularity.Plugin,
                    minIndex: 0).ToArray(),
                layerSwitchFunDetails.ToArray());

            // For each layer, builds two enum-driven swappers on the LayerOption value of the same
            // LayerOptionSelection network function: one for the main function group and one for
            // the large-screen group. Each swapper gets one entry per valid DAW-based option plus
            // one null-keyed entry for the blank group, so N options give N + 1 entries per
            // swapper.
            foreach (var layer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Plugins))
            {
                // One list serves both swappers in this iteration. It is filled for the main
                // group, copied with ToArray into that constructor, cleared, then refilled for the
                // large-screen group.
                var functionDetails = new List<EnumDrivenGroupSwapper<LayerOption>.FunctionDetails>();
                foreach (var layerOption
                    in LayerOptionEx.AllValidDawBasedLayerOptions)
                {
                    // Maps each option to a main function group. The name is the result of
                    // UfUtils.LayerLayerOptionString for this layer and option, appended to
                    // Uf1Tile.Functions with no separator added here.
                    functionDetails.Add(
                        new EnumDrivenGroupSwapper<LayerOption>.FunctionDetails(
                            layerOption,
                            $"Uf1Tile.Functions{UfUtils.LayerLayerOptionString(layer, layerOption)}"));
                }

                // The last entry has a null LayerOption and points at the blank function group. It
                // passes the specifier that FunctionGroupSpecifierHelpers returns for the blank
                // group id; the option entries above pass no specifier.
                functionDetails.Add(
                    new EnumDrivenGroupSwapper<LayerOption>.FunctionDetails(
                        null,
                        FunctionGroup.BlankFunctionGroupId.Name,
                        FunctionGroupSpecifierHelpers.GetFunctionGroupSpecifier(
                            FunctionGroup.BlankFunctionGroupId)));

                //// ReSharper disable once UnusedVariable
                var layerMainGroupSwapper = new EnumDrivenGroupSwapper<LayerOption>(
                    new NetworkFunctionId(
                        "LayerOptionSelection",
                        AssignerRegularity.Plugins,
                        layer,
                        location: AssignerFunctionLocation.LayerOptionSelect),
                    ".MainGroupSwapperControl",
                    $"Uf1Tile.Functions.Layer{layer}",
                    "LayerOptionSwap",
                    GetFunctionGroupSpecifiers(
                        AssignerRegularity.Plugin,
                        minIndex: 0).ToArray(), functionDetails.ToArray());
                // ToArray has already copied the entries into a separate array for the main
                // swapper, so clearing the list does not change that array. Without the clear, the
                // large-screen swapper would also receive every main-group entry and a second
                // blank entry.
                functionDetails.Clear();

                // Refills the list with the large-screen counterparts, in the same option order as
                // the main group.
                foreach (var layerOption
                    in LayerOptionEx.AllValidDawBasedLayerOptions)
                {
                    // Uses the same layer-and-option suffix as the main group, but on the
                    // Uf1Tile.LargeScreen.Functions prefix.
                    functionDetails.Add(
                        new EnumDrivenGroupSwapper<LayerOption>.FunctionDetails(
                            layerOption,
                            $"Uf1Tile.LargeScreen.Functions{UfUtils.LayerLayerOptionString(layer, layerOption)}"));
                }

                // Closes the list with the null-keyed blank-group entry again, so the large-screen
                // swapper also ends up with N + 1 entries.
                functionDetails.Add(
                    new EnumDrivenGroupSwapper<LayerOption>.FunctionDetails(
                        null,
                        FunctionGroup.BlankFunctionGroupId.Name,
                        FunctionGroupSpecifierHelpers.GetFunctionGroupSpecifier(
                            FunctionGroup.BlankFunctionGroupId)));

                //// ReSharper disable once UnusedVariable
                var layerCentralGroupSwapper = new EnumDrivenGroupSwapper<LayerOption>(
                    new NetworkFunctionId(
                        "LayerOptionSelection",
                        AssignerRegularity.Plugins,
                        layer,
                        location: AssignerFunctionLocation.LayerOptionSelect),
                    ".LargeScreenGroupSwapperControl",
                    $"Uf1Tile.LargeScreen.Functions.Layer{layer}",
                    "LayerOptionSwap",
                    GetFunctionGroupSpecifiers(
                        AssignerRegularity.Plugin,
                        minIndex: 0).ToArray(), functionDetails.ToArray());
            }

            // For each layer, builds two LED-driven swappers on that layer's HuiPluginMode
            // function. The first chooses between the soft-keys and plugin sub-groups of the top
            // keys; the second chooses between the paging keys and the plugin paging keys.
            foreach (var layer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Plugins))
            {
                // The option is fixed to Nuendo, so these group names change with the layer only.
                // No other option gets its own top-key or paging-key swapper in this pass.
                var layerOptionText = UfUtils.LayerLayerOptionString(layer, LayerOption.Nuendo);
                // The first entry has no function id and names the soft-keys group. The second
                // carries HuiPluginMode for this layer and names the Plugin.SubGroup path. Both
                // share the layer-and-option suffix.
                LedDrivenGroupSwapper.FunctionDetails[] buildLedGroupDetails =
                {
                    new LedDrivenGroupSwapper.FunctionDetails(null, "Uf1Tile.Functions.LargeScreen.TopKeys.SoftKeys" + layerOptionText),
                    new LedDrivenGroupSwapper.FunctionDetails(
                        new FunctionId("HuiPluginMode", AssignerRegularity.Plugins, layer), 
                        "Uf1Tile.Functions.LargeScreen.TopKeys.Plugin.SubGroup" + layerOptionText),
                };

                //// ReSharper disable once UnusedVariable
                var softKeyOrPluinSwapper =
                    new LedDrivenGroupSwapper(
                        "HuiSoftKeysOrPlugin",
                        "Uf1Tile.Functions.LargeScreen.TopKeys" + layerOptionText,
                        swapPoint: "HuiSoftKeysOrPlugin",
                        parentGroupSpecifiers: new[] { new FunctionGroupSpecifier(AssignerRegularity.Plugin, Uf1TileRegular) },
                        buildLedGroupDetails);

                // A new array is assigned rather than the old one being changed, so the top-keys
                // swapper keeps its own array and the paging-keys swapper gets this one.
                buildLedGroupDetails =
                    new[]
                    {
                        new LedDrivenGroupSwapper.FunctionDetails(
                            null,
                            "Uf1Tile.LargeScreen.Functions.PagingKeys" + layerOptionText),
                        new LedDrivenGroupSwapper.FunctionDetails(
                            new FunctionId(
                                "HuiPluginMode", AssignerRegularity.Plugins, layer),
                            "Uf1Tile.LargeScreen.Functions.PluginPagingKeys" + layerOptionText),
                    };

                //// ReSharper disable once UnusedVariable
                var pagingKeyOrPluginSwapper =
                    new LedDrivenGroupSwapper(
                        "HuiPagingKeysOrPlugin",
                        "Uf1Tile.LargeScreen.Functions" + layerOptionText,
                        "HuiPagingKeysOrPlugin",
                        new[] { new FunctionGroupSpecifier(AssignerRegularity.Plugin, Uf1TileRegular) },
                        buildLedGroupDetails);
            }

            // For each layer, builds secondary-transport swappers for each DAW-based option and
            // select-button swappers for each per-DAW channel regular. Both kinds use the layer's
            // Uf1ShiftMode function id for their second entry.
            foreach (var layer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Plugins))
            {
                // Created once per layer, outside the option and port loops. Every shift-dependent
                // swapper in this iteration uses this same id.
                var shiftModeFunctionId = new FunctionId(
                    "Uf1ShiftMode",
                    AssignerRegularity.Plugins,
                    layer);

                // Within each layer, builds one secondary-transport swapper per DAW-based option.
                foreach (var layerOption in LayerOptionEx.AllValidDawBasedLayerOptions)
                {
                    // Full layer-and-option text. It is added to the swapper name as well as to
                    // the group names, so each layer and option pair gets its own swapper name.
                    var layerOptionText = UfUtils.LayerLayerOptionString(layer, layerOption);

                    // Each detail carries its own Plugins/layer specifier. The swapper's parent
                    // specifier below uses a different regularity: Plugin with Uf1TileRegular.
                    var asFunGroupSpecifier =
                        new FunctionGroupSpecifier(
                            AssignerRegularity.Plugins, layer);

                    // The soft-keys entry has no function id and the auto-keys entry carries
                    // shiftModeFunctionId. Both use the same suffix and the same Plugins/layer
                    // specifier.
                    LedDrivenGroupSwapper.FunctionDetails[] buildLedGroupDetails =
                        {
                            new LedDrivenGroupSwapper.FunctionDetails(
                                null,
                                "Uf1Tile.Functions.SecondaryTransport.SoftKeys" + layerOptionText,
                                asFunGroupSpecifier),
                            new LedDrivenGroupSwapper.FunctionDetails(
                                shiftModeFunctionId,
                                "Uf1Tile.Functions.SecondaryTransport.AutoKeys" + layerOptionText,
                                asFunGroupSpecifier),
                        };

                    //// ReSharper disable once UnusedVariable
                    var secondaryTransportSwapper =
                        new LedDrivenGroupSwapper(
                            "SecondaryTransportSwaps" + layerOptionText,
                            "Uf1Tile.Functions.SecondaryTransport" + layerOptionText,
                            "SoftKeysOrAutoKeys",
                            new[] { new FunctionGroupSpecifier(AssignerRegularity.Plugin, Uf1TileRegular) },
                            buildLedGroupDetails);
                }

                // The layer's Plugins-regularity port range. For each port, the per-DAW channel
                // regulars give one pair of select-button swappers per channel.
                var dawMidiPorts =
                    LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayerAndRegularity(
                        layer, AssignerRegularity.Plugins);

                foreach (var virtualMidiPort in dawMidiPorts)
                {
                    // Channel regulars for the DAW behind this virtual MIDI port, as returned by
                    // RegularityUtils.
                    var controlsPerDaw =
                        RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(
                            virtualMidiPort);
                    // The loop variable named _ is read below: it is added to both swapper names
                    // and used as the DawChannel index of their parent specifier. For a channel
                    // regular of 4, the names are HuiSelectButtonSwapper.Channel4 and
                    // HuiPluginSelectButtonSwapper.Channel4.
                    foreach (var _ in controlsPerDaw)
                    {
                        // Track-fader select: the entry without a function id names the normal
                        // select group, and the shiftModeFunctionId entry names the auto select
                        // group. These group names carry no layer or option suffix.
                        LedDrivenGroupSwapper.FunctionDetails[] buildLedGroupDetails =
                        {
                            new LedDrivenGroupSwapper.FunctionDetails(
                                null,
                                "HuiTrackFaderNormalSelectFunction.Uf1Channel"),
                            new LedDrivenGroupSwapper.FunctionDetails(
                                shiftModeFunctionId,
                                "HuiTrackFaderAutoSelectFunction.Uf1Channel"),
                        };

                        //// ReSharper disable once UnusedVariable
                        var huiSelectButtonSwapper =
                            new LedDrivenGroupSwapper(
                                "HuiSelectButtonSwapper.Channel" + _,
                                "HuiTrackFaderFunctions.Uf1Channel",
                                "SelectButtonSwap",
                                new[] { new FunctionGroupSpecifier(AssignerRegularity.DawChannel, _) },
                                buildLedGroupDetails);
                        // Reassigned with a new array for the plugin-fader counterpart, so the
                        // track-fader swapper's array stays as it was.
                        buildLedGroupDetails =
                        new[]
                        {
                            new LedDrivenGroupSwapper.FunctionDetails(
                                null,
                                "HuiPluginFaderNormalSelectFunction.Uf1Channel"),
                            new LedDrivenGroupSwapper.FunctionDetails(
                                shiftModeFunctionId,
                                "HuiPluginFaderAutoSelectFunction.Uf1Channel"),
                        };
                        //// ReSharper disable once UnusedVariable
                        var huiPluginSelectButtonSwapper =
                            new LedDrivenGroupSwapper(
                                "HuiPluginSelectButtonSwapper.Channel" + _,
                                "HuiPluginFaderFunctions.Uf1Channel",
                                "SelectButtonSwap",
                                new[] { new FunctionGroupSpecifier(AssignerRegularity.DawChannel, _) },
                                buildLedGroupDetails);
                    }
                }
            }

            // For each layer, builds an enum-driven swapper on that layer's HuiLayerAssignmentMode
            // function. It chooses a fader-function group for
            // Uf1Tile.Functions.FaderStripArea.Hui. That group name has no layer suffix; the layer
            // appears only through the Plugins/layer parent specifier.
            foreach (var layer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Plugins))
            {
                // Four modes map to two groups. Normal, FadersOnVPots and MeterPlugin all name
                // HuiTrackFaderFunctions; only HuiPlugin names HuiPluginFaderFunctions. For
                // example, FadersOnVPots names the same group as Normal.
                EnumDrivenGroupSwapper<HuiLayerVPotAssignMode>.FunctionDetails[] buildLedGroupDetails =
                {
                    new EnumDrivenGroupSwapper<HuiLayerVPotAssignMode>.FunctionDetails(
                        HuiLayerVPotAssignMode.Normal, "HuiTrackFaderFunctions"),
                    new EnumDrivenGroupSwapper<HuiLayerVPotAssignMode>.FunctionDetails(
                        HuiLayerVPotAssignMode.FadersOnVPots, "HuiTrackFaderFunctions"),
                    new EnumDrivenGroupSwapper<HuiLayerVPotAssignMode>.FunctionDetails(
                        HuiLayerVPotAssignMode.HuiPlugin, "HuiPluginFaderFunctions"),
                    new EnumDrivenGroupSwapper<HuiLayerVPotAssignMode>.FunctionDetails(
                        HuiLayerVPotAssignMode.MeterPlugin, "HuiTrackFaderFunctions"),
                };

                //// ReSharper disable once UnusedVariable
                var trackOrPluginSwap =
                    new EnumDrivenGroupSwapper<HuiLayerVPotAssignMode>(
                        new FunctionId(
                            "HuiLayerAssignmentMode",
                            AssignerRegularity.Plugins,
                            layer),
                        ".HuiLayerFaderStripControl",
                        "Uf1Tile.Functions.FaderStripArea.Hui",
                        swapPoint: "HuiTrackOrPlugin",
                        new[] { new FunctionGroupSpecifier(AssignerRegularity.Plugins, layer) },
                        buildLedGroupDetails);
            }

            // For each layer, builds the large-screen encoder swappers: one HUI swapper on
            // HuiLayerAssignmentMode, plus one swapper on McuLayerAssignmentMode for each
            // MCU-based option.
            foreach (var layer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Plugins))
            {
                // Plugins/layer specifier attached to the HUI and MCU encoder entries in this
                // iteration. The swappers' parent specifier is Plugin with Uf1TileRegular instead.
                var huiExtIntSetup = new FunctionGroupSpecifier(
                    AssignerRegularity.Plugins,
                    layer);
                // One entry per HUI mode. Three entries name encoder groups with a Hui mode suffix
                // and no layer suffix. MeterPlugin maps to the blank function group and uses the
                // blank group's own specifier instead of huiExtIntSetup.
                EnumDrivenGroupSwapper<HuiLayerVPotAssignMode>.FunctionDetails[] buildLedGroupDetails =
                {
                    new EnumDrivenGroupSwapper<HuiLayerVPotAssignMode>.FunctionDetails(
                        HuiLayerVPotAssignMode.Normal,
                        "Uf1Tile.Functions.LargeScreen.Encoders.HuiNormal",
                        huiExtIntSetup),
                    new EnumDrivenGroupSwapper<HuiLayerVPotAssignMode>.FunctionDetails(
                        HuiLayerVPotAssignMode.FadersOnVPots,
                        "Uf1Tile.Functions.LargeScreen.Encoders.HuiFadersOnVPots",
                        huiExtIntSetup),
                    new EnumDrivenGroupSwapper<HuiLayerVPotAssignMode>.FunctionDetails(
                        HuiLayerVPotAssignMode.HuiPlugin,
                        "Uf1Tile.Functions.LargeScreen.Encoders.HuiPlugin",
                        huiExtIntSetup),
                    new EnumDrivenGroupSwapper<HuiLayerVPotAssignMode>.FunctionDetails(
                        HuiLayerVPotAssignMode.MeterPlugin, 
                        FunctionGroup.BlankFunctionGroupId.Name,
                        FunctionGroupSpecifierHelpers.GetFunctionGroupSpecifier(
                            FunctionGroup.BlankFunctionGroupId)),
                };

                //// ReSharper disable once UnusedVariable
                var huiLayerSleepSetupSwapper =
                    new EnumDrivenGroupSwapper<HuiLayerVPotAssignMode>(
                        new FunctionId(
                            "HuiLayerAssignmentMode",
                            AssignerRegularity.Plugins,
                            layer),
                        ".HuiLayerLargeScreenEncoders",
                        "Uf1Tile.Functions.LargeScreen.Encoders" + UfUtils.LayerLayerOptionString(layer, LayerOption.Nuendo),
                        swapPoint: "ModeSwapPoint",
                        new[] { new FunctionGroupSpecifier(AssignerRegularity.Plugin, Uf1TileRegular) },
                        buildLedGroupDetails);

                // Within the same layer, adds MCU encoder swappers only for options that
                // IsMcuBased accepts.
                foreach (var layerOption
                    in LayerOptionEx.AllValidDawBasedLayerOptions)
                {
                    if (LayerOptionEx.IsMcuBased(layerOption))
                    {
                        // The MCU set has two entries, Normal and FadersOnVPots, and no
                        // MeterPlugin entry. The group names put Encoders, then the option string
                        // without the layer, then .McuNormal or .McuFadersOnVPots. The swapper's
                        // own group name uses the layer-and-option string instead.
                        EnumDrivenGroupSwapper<McuLayerVPotAssignMode>.FunctionDetails[] buildLedMcuGroupDetails =
                        {
                            new EnumDrivenGroupSwapper<McuLayerVPotAssignMode>.FunctionDetails(
                            McuLayerVPotAssignMode.Normal,
                            "Uf1Tile.Functions.LargeScreen.Encoders" + 
                            UfUtils.LayerOptionString(layerOption) + ".McuNormal",
                            huiExtIntSetup),
                            new EnumDrivenGroupSwapper<McuLayerVPotAssignMode>.FunctionDetails(
                            McuLayerVPotAssignMode.FadersOnVPots,
                            "Uf1Tile.Functions.LargeScreen.Encoders" + 
                            UfUtils.LayerOptionString(layerOption) + ".McuFadersOnVPots",
                            huiExtIntSetup),
                        };

                        //// ReSharper disable once UnusedVariable
                        var mcuLayerSleepSetupSwapper =
                            new EnumDrivenGroupSwapper<McuLayerVPotAssignMode>(
                                new FunctionId(
                                    "McuLayerAssignmentMode",
                                    AssignerRegularity.Plugins,
                                    layer),
                                ".Mcu" + UfUtils.LayerOptionString(layerOption) + ".LargeScreen.Encoders",
                                "Uf1Tile.Functions.LargeScreen.Encoders" + UfUtils.LayerLayerOptionString(layer, layerOption),
                                swapPoint: "ModeSwapPoint",
                                new[] { new FunctionGroupSpecifier(AssignerRegularity.Plugin, Uf1TileRegular) },
                                buildLedMcuGroupDetails);
                    }
                }
            }

            // For each layer, builds three LED-driven swappers on the FiveToEightSwitch function,
            // for the HUI Normal, FadersOnVPots and Plugin encoder groups. They use the overload
            // that takes arrays of group names and swap points, each with one element here.
            foreach (var layer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Plugins))
            {
                // The entry without a function id names the OneToFourVPots group, and the
                // FiveToEightSwitch entry names FiveToEightVPots. These names have no layer
                // suffix; the layer appears only through the Plugins/layer parent specifier.
                LedDrivenGroupSwapper.FunctionDetails[] buildLedGroupDetails =
                {
                    new LedDrivenGroupSwapper.FunctionDetails(
                        null, "Uf1Tile.Functions.LargeScreen.Encoders.HuiNormal.OneToFourVPots"),
                    new LedDrivenGroupSwapper.FunctionDetails(
                        new FunctionId("FiveToEightSwitch", AssignerRegularity.Plugins, layer),
                        "Uf1Tile.Functions.LargeScreen.Encoders.HuiNormal.FiveToEightVPots"),
                };

                //// ReSharper disable once UnusedVariable
                var huiNormalSetup = new LedDrivenGroupSwapper(
                    "FiveToEightHuiNormal",
                    new[] { "Uf1Tile.Functions.LargeScreen.Encoders.HuiNormal" },
                    new[] { "OneToFourFiveToEight" },
                    new[]
                    {
                        new FunctionGroupSpecifier(
                            AssignerRegularity.Plugins,
                            layer)
                    },
                    buildLedGroupDetails);

                // New array for the FadersOnVPots pair, whose sub-groups are named OneToFourFaders
                // and FiveToEightFaders rather than VPots.
                buildLedGroupDetails =
                    new[]
                    {
                        new LedDrivenGroupSwapper.FunctionDetails(
                            null,
                            "Uf1Tile.Functions.LargeScreen.Encoders.HuiFadersOnVPots.OneToFourFaders"),
                        new LedDrivenGroupSwapper.FunctionDetails(
                            new FunctionId("FiveToEightSwitch", AssignerRegularity.Plugins, layer),
                            "Uf1Tile.Functions.LargeScreen.Encoders.HuiFadersOnVPots.FiveToEightFaders"),
                    };

                //// ReSharper disable once UnusedVariable
                var huiFaderOnVPotsSetup = new LedDrivenGroupSwapper(
                    "FiveToEightHuiFaderOnVPots",
                    new[] { "Uf1Tile.Functions.LargeScreen.Encoders.HuiFadersOnVPots" },
                    new[] { "OneToFourFiveToEight" },
                    new[] { new FunctionGroupSpecifier(AssignerRegularity.Plugins, layer) },
                    buildLedGroupDetails);

                // New array for the plugin encoder pair, which also uses the Faders sub-group
                // names.
                buildLedGroupDetails =
                    new[]
                    {
                        new LedDrivenGroupSwapper.FunctionDetails(
                            null,
                            "Uf1Tile.Functions.LargeScreen.Encoders.HuiPlugin.OneToFourFaders"),
                        new LedDrivenGroupSwapper.FunctionDetails(
                            new FunctionId("FiveToEightSwitch", AssignerRegularity.Plugins, layer),
                            "Uf1Tile.Functions.LargeScreen.Encoders.HuiPlugin.FiveToEightFaders"),
                    };

                //// ReSharper disable once UnusedVariable
                var huiPluginSetup = new LedDrivenGroupSwapper(
                    "FiveToEightHuiPlugin",
                    new[] { "Uf1Tile.Functions.LargeScreen.Encoders.HuiPlugin" },
                    new[] { "OneToFourFiveToEight" },
                    new[] { new FunctionGroupSpecifier(AssignerRegularity.Plugins, layer) },
                    buildLedGroupDetails);
            }

            // MCU counterpart of the previous pass: for each layer and MCU-based option, builds
            // two FiveToEightSwitch swappers, for the McuNormal and McuFadersOnVPots encoder
            // groups.
            foreach (var layer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Plugins))
            {
                foreach (var layerOption in LayerOptionEx.AllValidDawBasedLayerOptions)
                {
                    if (LayerOptionEx.IsMcuBased(layerOption))
                    {
                        // Names use the option string without the layer, matching the MCU encoder
                        // group names from the earlier encoder pass, with the OneToFourVPots or
                        // FiveToEightVPots sub-group added.
                        LedDrivenGroupSwapper.FunctionDetails[] buildLedGroupDetails =
                        {
                            new LedDrivenGroupSwapper.FunctionDetails(
                                null,
                                "Uf1Tile.Functions.LargeScreen.Encoders" + UfUtils.LayerOptionString(layerOption) + ".McuNormal.OneToFourVPots"),
                            new LedDrivenGroupSwapper.FunctionDetails(
                                new FunctionId("FiveToEightSwitch", AssignerRegularity.Plugins, layer),
                                "Uf1Tile.Functions.LargeScreen.Encoders" + UfUtils.LayerOptionString(layerOption) + ".McuNormal.FiveToEightVPots"),
                        };

                        //// ReSharper disable once UnusedVariable
                        var huiMcuNormalSetup = new LedDrivenGroupSwapper(
                            "FiveToEight" + UfUtils.LayerOptionString(layerOption) + "Normal",
                            new[] { "Uf1Tile.Functions.LargeScreen.Encoders" + UfUtils.LayerOptionString(layerOption) + ".McuNormal" },
                            new[] { "OneToFourFiveToEight" },
                            new[] { new FunctionGroupSpecifier(AssignerRegularity.Plugins, layer) },
                            buildLedGroupDetails);

                        // Reassigned with a new array for the faders-on-v-pots pair. Its swapper
                        // name ends in FaderOnVPots instead of Normal after the option string.
                        buildLedGroupDetails =
                            new[]
                            {
                            new LedDrivenGroupSwapper.FunctionDetails(
                                null,
                                "Uf1Tile.Functions.LargeScreen.Encoders" + UfUtils.LayerOptionString(layerOption) + ".McuFadersOnVPots.OneToFourFaders"),
                            new LedDrivenGroupSwapper.FunctionDetails(
                                new FunctionId("FiveToEightSwitch", AssignerRegularity.Plugins, layer),
                                "Uf1Tile.Functions.LargeScreen.Encoders" + UfUtils.LayerOptionString(layerOption) + ".McuFadersOnVPots.FiveToEightFaders"),
                            };

                        //// ReSharper disable once UnusedVariable
                        var huiMcuFaderOnVPotsSetup = new LedDrivenGroupSwapper(
                            "FiveToEight" + UfUtils.LayerOptionString(layerOption) + "FaderOnVPots",
                            new[] { "Uf1Tile.Functions.LargeScreen.Encoders" + UfUtils.LayerOptionString(layerOption) + ".McuFadersOnVPots" },
                            new[] { "OneToFourFiveToEight" },
                            new[] { new FunctionGroupSpecifier(AssignerRegularity.Plugins, layer) },
                            buildLedGroupDetails);
                    }
                }
            }

            {
                // HUI mode is marked as the second state. PRIRORA mode carries its own group
                // specifier on regularity Eight. The Nuendo suffix fixes both group ids to one
                // option for every layer.
                List<RadioGroupSelectionFunctions.FunctionDetails> cursorArrowSwitchFunDetails
                    = new List<RadioGroupSelectionFunctions.FunctionDetails>
                      {
                          new RadioGroupSelectionFunctions.FunctionDetails(
                              "HuiNavHuiMode",
                              new []{"HUI","HUI MODE"},
                              $"Uf1NavCursorArrowFunctions.Normal{UfUtils.LayerOptionString(LayerOption.Nuendo)}.HuiMode",
                              selectOnSwitchOff: true),
                          new RadioGroupSelectionFunctions.FunctionDetails(
                              "HuiNavPriroraMode",
                              new []{"PRIRORA","PRIRORA MODE"},
                              $"Uf1NavCursorArrowFunctions.Normal{UfUtils.LayerOptionString(LayerOption.Nuendo)}.PriroraMode",
                              new FunctionGroupSpecifier(AssignerRegularity.Eight, 0, 0)),
                      };

                // For each layer, builds the cursor-arrow radio group from the same two entries in
                // cursorArrowSwitchFunDetails. ToArray gives each layer a new array that holds
                // those same entries.
                foreach (var layer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Plugins))
                {
                    // First element of the layer's port range, from the overload that takes only
                    // the layer; the master-strip pass also passes the Plugins regularity. First
                    // throws if the range is empty.
                    var firstPort = LayerToVirtualMidiPortMapper
                        .GetVirtualMidiPortRangeForLayer(layer)
                        .First();
                    //// ReSharper disable once UnusedVariable
                    var cursorArrowSwitch = new RadioGroupSelectionFunctions(
                        AssignerRegularity.Plugins,
                        layer,
                        0,
                        "Uf1Tile.Functions.Cursor" + UfUtils.LayerOptionString(LayerOption.Nuendo),
                        "NavCursorArrow",
                        GetFunctionGroupSpecifiers(
                            AssignerRegularity.DawMidiPort,
                            firstPort).ToArray(),
                        cursorArrowSwitchFunDetails.ToArray(),
                        LedColourType.ForegroundMonoBiLedLed);
                }

                // For each layer and MCU-based option, builds an LED-driven swapper on
                // McuShowMasterFader. It chooses between the MCU track-fader and master-fader
                // groups in the MCU fader-strip area for that option.
                foreach (var layer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Plugins))
                {
                    foreach (var layerOption
                        in LayerOptionEx.AllValidDawBasedLayerOptions)
                    {
                        if (LayerOptionEx.IsMcuBased(layerOption))
                        {
                            // A List is built and then copied with ToArray for the constructor.
                            // The entry without a function id names the track-fader group, and the
                            // McuShowMasterFader entry names the master-fader group. layerOption
                            // is concatenated directly, so its ToString text forms the suffix.
                            List<LedDrivenGroupSwapper.FunctionDetails>
                                buildLedMasterGroupDetails
                                    = new List<LedDrivenGroupSwapper.FunctionDetails>
                                      {
                                          new LedDrivenGroupSwapper.FunctionDetails(
                                              null,
                                              "McuTrackFaderFunctions." + layerOption),
                                          new LedDrivenGroupSwapper.FunctionDetails(
                                              new FunctionId(
                                                  "McuShowMasterFader",
                                                  AssignerRegularity.Plugins,
                                                  layer),
                                              "McuMasterFaderFunctions." + layerOption),
                                      };
                            //// ReSharper disable once UnusedVariable
                            var sectionMutesSwapper = new LedDrivenGroupSwapper(
                                "McuFaderStripSelFunctions." + layerOption,
                                "Uf1Tile.Functions.FaderStripArea.Mcu." + layerOption,
                                swapPoint: "McuTrackOrMaster",
                                new[]
                                {
                                    new FunctionGroupSpecifier(
                                        AssignerRegularity.Plugins,
                                        layer)
                                },
                                buildLedMasterGroupDetails.ToArray());
                        }
                    }
                }

                {
                    // Declared outside all the loops below. It is filled with ten bank entries for
                    // one layer and option pair, then emptied after use, so each paging radio
                    // group receives exactly that pair's ten entries.
                    var selectWithSoftKeySwitchFunDetails =
                        new List<RadioGroupSelectionFunctions.FunctionDetails>();
                    {
                        // Same lifecycle: ten soft-key group entries per pair, copied into
                        // soft1to10Group and cleared at the end of the option iteration.
                        var functionGroupDetails
                            = new List<LedDrivenGroupSwapper.FunctionDetails>();
                        {
                            // Ten normal-mode page-string entries per pair for
                            // softKeysNormalString, cleared together with the other two detail
                            // lists.
                            var functionGroupStringDetails
                                = new List<LedDrivenGroupSwapper.FunctionDetails>();
                            {
                                // Ten entries per pair that name the .SubGroup.FaderMode page
                                // groups; they go to softKeysFaderString.
                                var functionGroupStringDetailsNonFader
                                    = new List<LedDrivenGroupSwapper.FunctionDetails>();

                                // Soft-key paging: for each layer and option pair, ten banks are
                                // added to the radio list and to three LED detail lists, and four
                                // swappers are then built from them.
                                foreach (var layer in
                                    AssignerRegularityHelper
                                        .AllRegulars(AssignerRegularity.Plugins))
                                {
                                    // Each layer and option pair gets its own ten banks and its
                                    // own four swappers.
                                    foreach (var layerOption in
                                        LayerOptionEx.AllValidDawBasedLayerOptions)
                                    {
                                        // Ten banks, numbered 1 to 10 inclusive. The numbers
                                        // appear in the names as written, with no offset.
                                        for (int i = 1; i <= 10; i++)
                                        {
                                            // Radio entry for bank i, with the function name
                                            // SelectUf1SoftKey.Bank{i} plus the layer-and-option
                                            // text. For i = 3, the contained group is
                                            // Uf1Tile.Functions.CentralArea.Bank3 followed by that
                                            // text. All ten banks share the same single legend.
                                            selectWithSoftKeySwitchFunDetails.Add(
                                                new RadioGroupSelectionFunctions.FunctionDetails(
                                                    name:
                                                    "SelectUf1SoftKey.Bank" + i +
                                                    UfUtils.LayerLayerOptionString(layer, layerOption),
                                                    legends: new[] { "Uf1S" },
                                                    newContainedGroupName:
                                                    "Uf1Tile.Functions.CentralArea.Bank" + i +
                                                    UfUtils.LayerLayerOptionString(layer, layerOption)));

                                            // This FunctionId uses the same name string as the
                                            // radio entry above. Its Plugin regularity and index 1
                                            // match the regularity and index passed to the paging
                                            // radio group below.
                                            functionGroupDetails.Add(
                                                new LedDrivenGroupSwapper.FunctionDetails(
                                                    new FunctionId(
                                                        "SelectUf1SoftKey.Bank" + i +
                                                        UfUtils.LayerLayerOptionString(layer, layerOption),
                                                        AssignerRegularity.Plugin,
                                                        1),
                                                    "Uf1Tile.Functions.LargeScreen.TopKeys.SoftKeys.Bank" + i +
                                                    UfUtils.LayerLayerOptionString(layer, layerOption)));

                                            // Same bank function id, naming the normal-mode
                                            // page-number string group. For i = 3 the name ends in
                                            // .SubGroup.NormalMode.PageNum3 after the
                                            // layer-and-option text.
                                            functionGroupStringDetails.Add(
                                                new LedDrivenGroupSwapper.FunctionDetails(
                                                    new FunctionId(
                                                        "SelectUf1SoftKey.Bank" + i +
                                                        UfUtils.LayerLayerOptionString(layer, layerOption),
                                                        AssignerRegularity.Plugin,
                                                        1),
                                                    "Uf1Tile.Functions.LargeScreen.MidZoneStrings"
                                                    + UfUtils.LayerLayerOptionString(layer, layerOption)
                                                    + string.Format(".SubGroup.NormalMode.PageNum{0}", i)));

                                            // Same bank function id again, for the fader-mode page
                                            // strings. For i = 3 the suffix is
                                            // .SubGroup.FaderMode.PageNum3.
                                            functionGroupStringDetailsNonFader.Add(
                                                new LedDrivenGroupSwapper.FunctionDetails(
                                                    new FunctionId(
                                                        "SelectUf1SoftKey.Bank" + i +
                                                        UfUtils.LayerLayerOptionString(layer, layerOption),
                                                        AssignerRegularity.Plugin,
                                                        1),
                                                    "Uf1Tile.Functions.LargeScreen.MidZoneStrings"
                                                    + UfUtils.LayerLayerOptionString(layer, layerOption)
                                                    + string.Format(".SubGroup.FaderMode.PageNum{0}", i)));
                                        }

                                        // The paging radio group's name is the large-screen
                                        // paging-keys group for this layer and option. For the
                                        // Nuendo option, this same name is the first group of the
                                        // paging-keys LED swapper built in an earlier pass.
                                        string gpName =
                                            "Uf1Tile.LargeScreen.Functions.PagingKeys" + UfUtils.LayerLayerOptionString(layer, layerOption);
                                        //// ReSharper disable once UnusedVariable
                                        var soft1to10Switch = new RadioGroupSelectionFunctions(
                                            AssignerRegularity.Plugin,
                                            1,
                                            0,
                                            gpName,
                                            "SoftKeyPagingSwap",
                                            new[]
                                            {
                                                new FunctionGroupSpecifier(
                                                    AssignerRegularity.Plugin,
                                                    1)
                                            },
                                            selectWithSoftKeySwitchFunDetails.ToArray(),
                                            default(LedColourType));
                                        // Clears the list right after the radio group takes its
                                        // array copy, so the next option starts empty. Without the
                                        // clear, later radio groups would also get the banks of
                                        // earlier pairs.
                                        selectWithSoftKeySwitchFunDetails.Clear();

                                        //// ReSharper disable once UnusedVariable
                                        var soft1to10Group = new LedDrivenGroupSwapper(
                                            "Uf1SoftKeySwappingControl.",
                                            "Uf1Tile.Functions.LargeScreen.TopKeys.SoftKeys" + UfUtils.LayerLayerOptionString(layer, layerOption),
                                            "SoftKeySwap",
                                            new[]
                                            {
                                                new FunctionGroupSpecifier(
                                                    AssignerRegularity.Plugin,
                                                    1)
                                            },
                                            functionGroupDetails.ToArray());

                                        //// ReSharper disable once UnusedVariable
                                        var softKeysNormalString =
                                            new LedDrivenGroupSwapper(
                                                "Uf1SoftKeyNormalStringSwappingControl.",
                                                "Uf1Tile.Functions.LargeScreen.MidZoneStrings"
                                                + UfUtils.LayerLayerOptionString(layer, layerOption)
                                                + ".SubGroup.NormalMode",
                                                "SoftKeyPageNumSwap",
                                                new[]
                                                {
                                                    new FunctionGroupSpecifier(
                                                        AssignerRegularity.Plugin,
                                                        1)
                                                },
                                                functionGroupStringDetails.ToArray());

                                        //// ReSharper disable once UnusedVariable
                                        var softKeysFaderString =
                                            new LedDrivenGroupSwapper(
                                                "Uf1SoftKeyFaderStringSwappingControl.",
                                                "Uf1Tile.Functions.LargeScreen.MidZoneStrings"
                                                + UfUtils.LayerLayerOptionString(layer, layerOption)
                                                + ".SubGroup.FaderMode",
                                                "SoftKeyPageNumSwap",
                                                new[]
                                                {
                                                    new FunctionGroupSpecifier(
                                                        AssignerRegularity.Plugin,
                                                        1)
                                                },
                                                functionGroupStringDetailsNonFader.ToArray());

                                        // The three LED detail lists are cleared only after all
                                        // three swappers for this pair have taken their ToArray
                                        // copies.
                                        functionGroupDetails.Clear();
                                        functionGroupStringDetails.Clear();
                                        functionGroupStringDetailsNonFader.Clear();
                                    }
                                }

                                // For each layer and option, builds two LED-driven swappers on the
                                // channel-encoder-mode switch. The first chooses between the
                                // assign and setup groups in the central area; the second chooses
                                // between the sub-group and channel-expand strings in the mid
                                // zone.
                                foreach (var layer in
                                    AssignerRegularityHelper.AllRegulars(
                                        AssignerRegularity.Plugins))
                                {
                                    // The layer's first port, used as the DawMidiPort index for
                                    // the central-area entries of every option in this layer.
                                    int layerStartPort = GetFirstPortForLayer(layer);

                                    foreach (var layerOption in
                                        LayerOptionEx.AllValidDawBasedLayerOptions)
                                    {
                                        var layerOptionText =
                                            UfUtils.LayerLayerOptionString(layer, layerOption);

                                        // DawMidiPort specifier at the layer's first port,
                                        // attached to both central-area entries.
                                        var forLayerOnePortGroup =
                                            new FunctionGroupSpecifier(
                                                AssignerRegularity.DawMidiPort,
                                                layerStartPort);

                                        // HUI-based options use HuiChannelEncoderMode.Switch and
                                        // all other options use McuChannelEncoderMode.Switch, each
                                        // for this layer. The same id is the function for both
                                        // swappers in this iteration.
                                        FunctionId controlChangeFunctionId = LayerOptionEx.IsHuiBased(layerOption)
                                                                                 ? new FunctionId(
                                                                                     "HuiChannelEncoderMode.Switch",
                                                                                     AssignerRegularity.Plugins, layer)
                                                                                 : new FunctionId(
                                                                                     "McuChannelEncoderMode.Switch",
                                                                                     AssignerRegularity.Plugins, layer);

                                        // The entry without a function id names the assign group,
                                        // and the switch entry names the setup group. Both carry
                                        // the first-port specifier.
                                        LedDrivenGroupSwapper.FunctionDetails[]
                                            buildLedGroupDetails =
                                                {
                                                    new LedDrivenGroupSwapper.FunctionDetails(
                                                        null,
                                                        "Uf1Tile.Functions.CentralArea.ChannelEncoderAssign" +
                                                        layerOptionText,
                                                        forLayerOnePortGroup),
                                                    new LedDrivenGroupSwapper.FunctionDetails(
                                                        controlChangeFunctionId,
                                                        "Uf1Tile.Functions.CentralArea.ChannelEncoderSetup" +
                                                        layerOptionText,
                                                        forLayerOnePortGroup),
                                                };

                                        //// ReSharper disable once UnusedVariable
                                        var setupOrAssignTemplateSwapper =
                                            new LedDrivenGroupSwapper(
                                                "ChannelEncoderSetupOrAssign" + layerOptionText,
                                                "Uf1Tile.Functions.CentralArea" + layerOptionText,
                                                "ChannelEncoderSetupOrAssign",
                                                new[] { new FunctionGroupSpecifier(AssignerRegularity.Plugin, Uf1TileRegular) },
                                                buildLedGroupDetails);

                                        // Plugin specifier at Uf1TileRegular, attached to both
                                        // mid-zone entries. It uses the same regularity and index
                                        // as the swappers' parent specifier.
                                        var controlChangeOne2Four =
                                            new FunctionGroupSpecifier(
                                                AssignerRegularity.Plugin,
                                                Uf1TileRegular);
                                        // New array. The entry without a function id names the
                                        // .SubGroup string group, which is the group the
                                        // NormFaderPluginSwap swappers in the next pass are built
                                        // on. The switch entry names .ChannelExpand.
                                        buildLedGroupDetails =
                                            new[]
                                            {
                                                new LedDrivenGroupSwapper.FunctionDetails(
                                                    null,
                                                    "Uf1Tile.Functions.LargeScreen.MidZoneStrings" +
                                                    layerOptionText + ".SubGroup",
                                                    controlChangeOne2Four),
                                                new LedDrivenGroupSwapper.FunctionDetails(
                                                    controlChangeFunctionId,
                                                    "Uf1Tile.Functions.LargeScreen.MidZoneStrings" +
                                                    layerOptionText + ".ChannelExpand",
                                                    controlChangeOne2Four),
                                            };

                                        //// ReSharper disable once UnusedVariable
                                        var midZoneTemplateSwapper =
                                            new LedDrivenGroupSwapper(
                                                "ChannelEncoderMidZoneMode" + layerOptionText,
                                                "Uf1Tile.Functions.LargeScreen.MidZoneStrings" +
                                                layerOptionText,
                                                "ModeSwap",
                                                new[] { new FunctionGroupSpecifier(AssignerRegularity.Plugin, Uf1TileRegular) },
                                                buildLedGroupDetails);
                                    }
                                }

                                // For each layer and option, builds four swappers: one
                                // ChannelEncoderMode swapper for the central-area assign group,
                                // two for the normal-mode and fader-mode mid-zone strings, and one
                                // HUI or MCU layer-assignment swapper on the mid-zone sub-group.
                                foreach (var layer in
                                    AssignerRegularityHelper.AllRegulars(
                                        AssignerRegularity.Plugins))
                                {
                                    // First port again, used as the DawMidiPort index in the
                                    // parent specifier of the central-area mode swapper.
                                    int layerStartPort = GetFirstPortForLayer(layer);

                                    foreach (var layerOption in
                                        LayerOptionEx.AllValidDawBasedLayerOptions)
                                    {
                                        // This is the option string alone. The full layer-and-option
                                        // string is kept separately in layerAndOptionText, because some
                                        // names below use one and some the other.
                                        var layerOptionText =
                                            UfUtils.LayerOptionString(layerOption);

                                        // Layer-and-option text, used for the names of the
                                        // layer-assignment swapper at the end of this iteration.
                                        var layerAndOptionText =
                                            UfUtils.LayerLayerOptionString(layer, layerOption);

                                        // Maps five ChannelEncoderMode values to assign
                                        // sub-groups. These names use the option string alone, so
                                        // a given option gives the same names for every layer. The
                                        // swapper's own group name uses the layer-and-option
                                        // string.
                                        EnumDrivenGroupSwapper<ChannelEncoderMode>
                                               .FunctionDetails[] buildLedGroupDetails =
                                               {
                                                   new EnumDrivenGroupSwapper<ChannelEncoderMode>
                                                       .FunctionDetails(
                                                       ChannelEncoderMode.Channel,
                                                       "Uf1Tile.Functions.CentralArea.ChannelEncoderAssign.Chan"
                                                       + layerOptionText),
                                                   new EnumDrivenGroupSwapper<ChannelEncoderMode>
                                                       .FunctionDetails(
                                                       ChannelEncoderMode.FaderSelect,
                                                       "Uf1Tile.Functions.CentralArea.ChannelEncoderAssign.ChanSelect"
                                                       + layerOptionText),
                                                   new EnumDrivenGroupSwapper<ChannelEncoderMode>
                                                       .FunctionDetails(
                                                       ChannelEncoderMode.Nudge,
                                                       "Uf1Tile.Functions.CentralArea.ChannelEncoderAssign.Nudge"
                                                       + layerOptionText),
                                                   new EnumDrivenGroupSwapper<ChannelEncoderMode>
                                                       .FunctionDetails(
                                                       ChannelEncoderMode.Focus,
                                                       "Uf1Tile.Functions.CentralArea.ChannelEncoderAssign.Focus"
                                                       + layerOptionText),
                                                   new EnumDrivenGroupSwapper<ChannelEncoderMode>
                                                       .FunctionDetails(
                                                       ChannelEncoderMode.SystemVolume,
                                                       "Uf1Tile.Functions.CentralArea.ChannelEncoderAssign.Volume"
                                                       + layerOptionText),
                                        };

                                        // HUI-based options use HuiChannelEncoderMode for this
                                        // layer and all others use McuChannelEncoderMode. This
                                        // differs from the .Switch ids of the previous pass, and
                                        // this one id is the function for all three
                                        // ChannelEncoderMode swappers in this iteration.
                                        FunctionId functionIdToUse = LayerOptionEx.IsHuiBased(layerOption)
                                                                                 ?
                                                                                     new
                                                                                     FunctionId(
                                                                                         "HuiChannelEncoderMode",
                                                                                         AssignerRegularity.Plugins, layer)
                                                                                 :
                                                                                     new
                                                                                     FunctionId(
                                                                                         "McuChannelEncoderMode",
                                                                                         AssignerRegularity.Plugins, layer);
                                        //// ReSharper disable once UnusedVariable
                                        var soloMuteEncoderFunctionalityMode =
                                            new EnumDrivenGroupSwapper<ChannelEncoderMode>(
                                                functionIdToUse,
                                                layerOptionText + ".ChannelEncoderMode",
                                                "Uf1Tile.Functions.CentralArea.ChannelEncoderAssign" +
                                                UfUtils.LayerLayerOptionString(layer, layerOption),
                                                swapPoint: "ChannelEncoderAssignMode",
                                                new[]
                                                {
                                                    new FunctionGroupSpecifier(
                                                        AssignerRegularity.DawMidiPort,
                                                        layerStartPort)
                                                },
                                                buildLedGroupDetails);

                                        // Reuses the variable with a new array that maps the same
                                        // five modes to normal-mode mid-zone strings. Each name
                                        // ends in ChannelEncoderMode plus the mode name, for
                                        // example ChannelEncoderModeNudge for Nudge.
                                        buildLedGroupDetails =
                                            new EnumDrivenGroupSwapper<ChannelEncoderMode>
                                            .FunctionDetails[]
                                            {
                                                new EnumDrivenGroupSwapper<ChannelEncoderMode>.FunctionDetails(
                                                    ChannelEncoderMode.Channel,
                                                    "Uf1Tile.Functions.LargeScreen.MidZoneStrings" +
                                                    UfUtils.LayerLayerOptionString(layer, layerOption) +
                                                    ".SubGroup.NormalMode.ChannelEncoderModeChannel"),
                                                new EnumDrivenGroupSwapper<ChannelEncoderMode>.FunctionDetails(
                                                    ChannelEncoderMode.FaderSelect, "Uf1Tile.Functions.LargeScreen.MidZoneStrings"
                                                    + UfUtils.LayerLayerOptionString(layer, layerOption) +
                                                    ".SubGroup.NormalMode.ChannelEncoderModeFaderSelect"),
                                                new EnumDrivenGroupSwapper<ChannelEncoderMode>.FunctionDetails(
                                                    ChannelEncoderMode.Nudge, "Uf1Tile.Functions.LargeScreen.MidZoneStrings"
                                                    + UfUtils.LayerLayerOptionString(layer, layerOption) +
                                                    ".SubGroup.NormalMode.ChannelEncoderModeNudge"),
                                                new EnumDrivenGroupSwapper<ChannelEncoderMode>.FunctionDetails(
                                                    ChannelEncoderMode.Focus, "Uf1Tile.Functions.LargeScreen.MidZoneStrings"
                                                    + UfUtils.LayerLayerOptionString(layer, layerOption) +
                                                    ".SubGroup.NormalMode.ChannelEncoderModeFocus"),
                                                new EnumDrivenGroupSwapper<ChannelEncoderMode>.FunctionDetails(
                                                    ChannelEncoderMode.SystemVolume, "Uf1Tile.Functions.LargeScreen.MidZoneStrings"
                                                    + UfUtils.LayerLayerOptionString(layer, layerOption) +
                                                    ".SubGroup.NormalMode.ChannelEncoderModeSystemVolume"),
                                            };
                                        //// ReSharper disable once UnusedVariable
                                        var normalLcdModeMode =
                                            new EnumDrivenGroupSwapper<ChannelEncoderMode>(
                                                functionIdToUse,
                                                layerOptionText + ".ChannelEncoderMode.NormalLCDSwap",
                                                "Uf1Tile.Functions.LargeScreen.MidZoneStrings" +
                                                UfUtils.LayerLayerOptionString(layer, layerOption) +
                                                ".SubGroup.NormalMode",
                                                swapPoint: "ChannelEncoderTypeSwap",
                                                new[] { new FunctionGroupSpecifier(AssignerRegularity.Plugin, Uf1TileRegular) },
                                                buildLedGroupDetails);

                                        // The same five modes mapped to the fader-mode mid-zone
                                        // strings. Apart from FaderMode in place of NormalMode,
                                        // the suffixes match the normal-mode set.
                                        buildLedGroupDetails =
                                            new EnumDrivenGroupSwapper<ChannelEncoderMode>
                                            .FunctionDetails[]
                                            {
                                                new EnumDrivenGroupSwapper<ChannelEncoderMode>.FunctionDetails(
                                                    ChannelEncoderMode.Channel,
                                                    "Uf1Tile.Functions.LargeScreen.MidZoneStrings" +
                                                    UfUtils.LayerLayerOptionString(layer, layerOption) +
                                                    ".SubGroup.FaderMode.ChannelEncoderModeChannel"),
                                                new EnumDrivenGroupSwapper<ChannelEncoderMode>.FunctionDetails(
                                                    ChannelEncoderMode.FaderSelect,
                                                    "Uf1Tile.Functions.LargeScreen.MidZoneStrings" +
                                                    UfUtils.LayerLayerOptionString(layer, layerOption) +
                                                    ".SubGroup.FaderMode.ChannelEncoderModeFaderSelect"),
                                                new EnumDrivenGroupSwapper<ChannelEncoderMode>.FunctionDetails(
                                                    ChannelEncoderMode.Nudge,
                                                    "Uf1Tile.Functions.LargeScreen.MidZoneStrings" +
                                                    UfUtils.LayerLayerOptionString(layer, layerOption) +
                                                    ".SubGroup.FaderMode.ChannelEncoderModeNudge"),
                                                new EnumDrivenGroupSwapper<ChannelEncoderMode>.FunctionDetails(
                                                    ChannelEncoderMode.Focus, "Uf1Tile.Functions.LargeScreen.MidZoneStrings"
                                                                              +
                                                                              UfUtils.LayerLayerOptionString(
                                                                                  layer,
                                                                                  layerOption) +
                                                                                  ".SubGroup.FaderMode.ChannelEncoderModeFocus"),
                                                new EnumDrivenGroupSwapper<ChannelEncoderMode>.FunctionDetails(
                                                    ChannelEncoderMode.SystemVolume, "Uf1Tile.Functions.LargeScreen.MidZoneStrings"
                                                                              +
                                                                              UfUtils.LayerLayerOptionString(
                                                                                  layer,
                                                                                  layerOption) +
                                                                                  ".SubGroup.FaderMode.ChannelEncoderModeSystemVolume"),
                                            };

                                        //// ReSharper disable once UnusedVariable
                                        var faderLcdModeMode =
                                            new EnumDrivenGroupSwapper<ChannelEncoderMode>(
                                                functionIdToUse,
                                                layerOptionText + ".ChannelEncoderMode.FaderLCDSwap",
                                                "Uf1Tile.Functions.LargeScreen.MidZoneStrings" +
                                                UfUtils.LayerLayerOptionString(layer, layerOption) +
                                                ".SubGroup.FaderMode",
                                                swapPoint: "ChannelEncoderTypeSwap",
                                                new[] { new FunctionGroupSpecifier(AssignerRegularity.Plugin, Uf1TileRegular) },
                                                buildLedGroupDetails);

                                        // Name of the layer-assignment function, chosen with
                                        // IsHuiBased. It is used both as the function id name and
                                        // as the start of the swapper name, so an option that
                                        // IsHuiBased rejects gives a swapper name of
                                        // McuLayerAssignmentMode followed by the layer-and-option
                                        // text.
                                        string layerAssignmentModeName =
                                            LayerOptionEx.IsHuiBased(layerOption)
                                                ? "HuiLayerAssignmentMode"
                                                : "McuLayerAssignmentMode";

                                        // The enum type is chosen with IsMcuBased. MCU options get
                                        // McuLayerVPotAssignMode with three entries, and the rest
                                        // get HuiLayerVPotAssignMode with four.
                                        if (LayerOptionEx.IsMcuBased(layerOption))
                                        {
                                            // Normal and FadersOnVPots map to the normal-mode and
                                            // fader-mode sub-groups that the ChannelEncoderMode
                                            // swappers above are built on. MeterPlugin maps to the
                                            // blank group and passes the blank group's own
                                            // specifier.
                                            EnumDrivenGroupSwapper<McuLayerVPotAssignMode>.FunctionDetails[]
                                                buildMidGroupDetailsModeArray =
                                                    {
                                                        new EnumDrivenGroupSwapper<McuLayerVPotAssignMode>.
                                                            FunctionDetails
                                                            (
                                                            McuLayerVPotAssignMode.Normal,
                                                            "Uf1Tile.Functions.LargeScreen.MidZoneStrings" +
                                                            layerAndOptionText +
                                                            ".SubGroup.NormalMode"),
                                                        new EnumDrivenGroupSwapper<McuLayerVPotAssignMode>.
                                                            FunctionDetails
                                                            (
                                                            McuLayerVPotAssignMode.FadersOnVPots,
                                                            "Uf1Tile.Functions.LargeScreen.MidZoneStrings" +
                                                            layerAndOptionText +
                                                            ".SubGroup.FaderMode"),
                                                        new EnumDrivenGroupSwapper<McuLayerVPotAssignMode>.
                                                            FunctionDetails
                                                            (
                                                            McuLayerVPotAssignMode.MeterPlugin,
                                                            FunctionGroup.BlankFunctionGroupId.Name,
                                                            FunctionGroupSpecifierHelpers.GetFunctionGroupSpecifier(
                                                                FunctionGroup.BlankFunctionGroupId))
                                                    };

                                            //// ReSharper disable once UnusedVariable
                                            var mcuFunctionalitySwitch =
                                                new EnumDrivenGroupSwapper<McuLayerVPotAssignMode>(
                                                    new FunctionId(layerAssignmentModeName, AssignerRegularity.Plugins, layer),
                                                    layerAssignmentModeName + layerAndOptionText,
                                                    "Uf1Tile.Functions.LargeScreen.MidZoneStrings" +
                                                    layerAndOptionText +
                                                    ".SubGroup",
                                                    swapPoint: "NormFaderPluginSwap",
                                                    new[] { new FunctionGroupSpecifier(AssignerRegularity.Plugin, Uf1TileRegular) },
                                                    buildMidGroupDetailsModeArray);
                                        }
                                        else
                                        {
                                            // The HUI set adds a HuiPlugin entry for the
                                            // .SubGroup.PluginMode strings. As in the MCU set,
                                            // Normal and FadersOnVPots name the normal-mode and
                                            // fader-mode sub-groups, and MeterPlugin maps to the
                                            // blank group.
                                            EnumDrivenGroupSwapper<HuiLayerVPotAssignMode>.FunctionDetails[]
                                                buildMidGroupDetailsModeArray =
                                                    {
                                                        new EnumDrivenGroupSwapper<HuiLayerVPotAssignMode>.
                                                            FunctionDetails
                                                            (
                                                            HuiLayerVPotAssignMode.Normal,
                                                            "Uf1Tile.Functions.LargeScreen.MidZoneStrings" +
                                                            layerAndOptionText + ".SubGroup.NormalMode"),
                                                        new EnumDrivenGroupSwapper<HuiLayerVPotAssignMode>.
                                                            FunctionDetails
                                                            (
                                                            HuiLayerVPotAssignMode.FadersOnVPots,
                                                            "Uf1Tile.Functions.LargeScreen.MidZoneStrings" +
                                                            layerAndOptionText + ".SubGroup.FaderMode"),
                                                        new EnumDrivenGroupSwapper<HuiLayerVPotAssignMode>.
                                                            FunctionDetails
                                                            (
                                                            HuiLayerVPotAssignMode.HuiPlugin,
                                                            "Uf1Tile.Functions.LargeScreen.MidZoneStrings" +
                                                            layerAndOptionText +
                                                            ".SubGroup.PluginMode"),
                                                        new EnumDrivenGroupSwapper<HuiLayerVPotAssignMode>.
                                                            FunctionDetails
                                                            (
                                                            HuiLayerVPotAssignMode.MeterPlugin,
                                                            FunctionGroup.BlankFunctionGroupId.Name,
                                                            FunctionGroupSpecifierHelpers.GetFunctionGroupSpecifier(
                                                                FunctionGroup.BlankFunctionGroupId))
                                                    };

                                            //// ReSharper disable once UnusedVariable
                                            var huiFunctionalitySwitch =
                                                new EnumDrivenGroupSwapper<HuiLayerVPotAssignMode>(
                                                    new FunctionId(layerAssignmentModeName, AssignerRegularity.Plugins, layer),
                                                    layerAssignmentModeName + layerAndOptionText,
                                                    "Uf1Tile.Functions.LargeScreen.MidZoneStrings" + layerAndOptionText +
                                                    ".SubGroup",
                                                    swapPoint: "NormFaderPluginSwap",
                                                    new[] { new FunctionGroupSpecifier(AssignerRegularity.Plugin, Uf1TileRegular) },
                                                    buildMidGroupDetailsModeArray);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
