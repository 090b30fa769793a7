/*
 * Builds the assigner function-group trees for the top keys and the mid zone of a Uf1 tile's large
 * screen. Each tree depends on the layer option, the layer regular, the tile regular and a MIDI
 * port. Every group id is a fixed dotted path plus the layer/option suffix from
 * UfUtils.LayerLayerOptionString, scoped to AssignerRegularity.Tile with the tile regular. Groups
 * are filled by appending functions in sequence, and many positions hold a function followed by an
 * LED state. The top-keys builder also looks up a SoftKeySet in the singleton SoftKeySetStore for
 * each of ten banks and registers a bank group with it, so the store must already hold those sets
 * when it runs.
 */
using System;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.ControlRoomCore.AssignerConfig.Functions;
using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.ControlRoomCore.Plugin;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig {

    /// <summary>
    /// Class containing the function group info for the Uf1Tile based configurations
    /// </summary>
    public partial class Uf1TileGroups : GroupBuilder {

        /// <summary>
        /// Assigner group for the top keys for the large screens
        /// </summary>
        /// <param name="layerOption"></param>
        /// <param name="layerRegular"></param>
        /// <param name="tileRegular"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        FunctionGroup BuildLargeScreenTopKeysFunctionGroups(
            LayerOption layerOption,
            int layerRegular,
            int tileRegular,
            int port) {

            // The suffix is computed once here and reused in every group id below, so all top-key
            // groups built in one call share the same layer/option ending.
            string layerLayerOptString = UfUtils.LayerLayerOptionString(layerRegular, layerOption);

            // Root group returned by this method, keyed to the Tile regularity at tileRegular;
            // what it contains depends on the HUImc branch below.
            FunctionGroup functionGroupTopKeys = new FunctionGroup(
                $"Uf1Tile.Functions.LargeScreen.TopKeys{layerLayerOptString}",
                AssignerRegularity.Tile,
                tileRegular, 0);
            // The soft-keys group is always created, and its blank "SoftKeySwap" entry is always
            // added further down. It only becomes a child of the top-keys group in the non-HUImc
            // branch.
            FunctionGroup functionGroupTopSoftKeys = new FunctionGroup(
                $"Uf1Tile.Functions.LargeScreen.TopKeys.SoftKeys{layerLayerOptString}",
                AssignerRegularity.Tile,
                tileRegular, 0);

            // For HUImc, the top-keys group gets a blank group named "HuiSoftKeysOrPlugin" where
            // other options get the soft-keys group. A three-level plugin group chain is also
            // built here.
            if (layerOption == LayerOption.HUImc) {

                // Only this blank entry is added to the top-keys group in the HUImc branch; the
                // plugin group built next is linked to its own sub-groups.
                functionGroupTopKeys.AddBlankFunctionGroup("HuiSoftKeysOrPlugin");
                FunctionGroup functionGroupTopPlugin = new FunctionGroup(
                    $"Uf1Tile.Functions.LargeScreen.TopKeys.Plugin{layerLayerOptString}",
                    AssignerRegularity.Tile,
                    tileRegular, 0);

                FunctionGroup functionGroupTopPluginSubGroup = new FunctionGroup(
                    $"Uf1Tile.Functions.LargeScreen.TopKeys.Plugin.SubGroup{layerLayerOptString}",
                    AssignerRegularity.Tile,
                    tileRegular, 0);
                // The plugin chain is linked top-down: the plugin group holds the sub group, which
                // holds the sub-sub group that receives all the functions.
                functionGroupTopPlugin.AddFunctionGroup(functionGroupTopPluginSubGroup);

                FunctionGroup functionGroupTopPluginSubSubGroup = new FunctionGroup(
                    $"Uf1Tile.Functions.LargeScreen.TopKeys.Plugin.SubGroup.SubGroup{layerLayerOptString}",
                    AssignerRegularity.Tile,
                    tileRegular, 0);
                functionGroupTopPluginSubGroup.AddFunctionGroup(functionGroupTopPluginSubSubGroup);

                // This single entry comes before the per-bank entries that the loop below appends.
                functionGroupTopPluginSubSubGroup.AddFunction("LCDTopModeSubModeSpecific"); // top line string

                // For every FCBank regular the loop appends five entries in a fixed order: LED on,
                // the colour adapter bound to that bank, a no-function entry, then the
                // plugin-select and editor-switch-text functions bound to the MIDI port. The bank
                // value is appended to the last two names, so bank value 3 gives
                // "HuiPluginSelOrNoFunction3".
                foreach (var fbRegVal in AssignerRegularityHelper.AllRegulars(AssignerRegularity.FCBank)) {
                    functionGroupTopPluginSubSubGroup.AddFunction(GroupBuilder.LedOnId);

                    functionGroupTopPluginSubSubGroup.AddFunction(
                        "Uf1SoftKeyColourAdapter",
                        AssignerRegularity.FCBank,
                        fbRegVal);

                    functionGroupTopPluginSubSubGroup.AddFunction(
                        GroupBuilder.NoFunctionId);
                    functionGroupTopPluginSubSubGroup.AddFunction(
                            $"HuiPluginSelOrNoFunction{fbRegVal}",
                            AssignerRegularity.MidiPort, port, null);
                    functionGroupTopPluginSubSubGroup.AddFunction(
                        $"HuiPluginEditorSwitchTextOrNoFunction{fbRegVal}",
                        AssignerRegularity.MidiPort,
                        port,
                        null);
                }
            } else {
                // Outside HUImc the soft-keys group hangs directly under the top keys.
                functionGroupTopKeys.AddFunctionGroup(functionGroupTopSoftKeys);
            }

            // This runs in both branches, so the soft-keys group always carries the "SoftKeySwap"
            // blank entry.
            functionGroupTopSoftKeys.AddBlankFunctionGroup("SoftKeySwap");

            // Ten banks, numbered 1 to 10. The bank number goes into both the group id and the
            // SoftKeySet name, so bank 4 yields an id containing "SoftKeys.Bank4" followed by the
            // layer/option suffix.
            for (var id = 1; id <= 10; id++) {
                string groupId = $"Uf1Tile.Functions.LargeScreen.TopKeys.SoftKeys.Bank{id}{layerLayerOptString}";
                // SoftKeyFunctionGroup is used here because it offers the placeholder and soft-key
                // label additions called below.
                SoftKeyFunctionGroup functionGroupSoftKeys = new SoftKeyFunctionGroup(
                    groupId,
                    AssignerRegularity.Tile,
                    tileRegular, 0);
                // The text-mode function is the first entry of each bank group, before any
                // per-output entries.
                functionGroupSoftKeys.AddFunction("LCDTopModeTextMode");
                
                // Add all possible outputs
                for (var i = 1; i <= AssignerRegularityHelper.Max(AssignerRegularity.FCBank); i++) {
                    // Each output i, from 1 up to the FCBank maximum, contributes five entries in
                    // this order: LED on, the colour adapter for bank i, a colour placeholder, a
                    // function placeholder and a label.
                    functionGroupSoftKeys.AddFunction(LedOnId);
                    functionGroupSoftKeys.AddFunction(
                        "Uf1SoftKeyColourAdapter",
                        AssignerRegularity.FCBank,
                        i);
                    
                    // The two placeholders take their indices from SoftKeySet helpers that compute
                    // them from the output number i; the function index call passes true.
                    functionGroupSoftKeys.AddPlaceholderFunction(SoftKeySet.GetColourIndex(i));
                    functionGroupSoftKeys.AddPlaceholderFunction(SoftKeySet.GetFunctionIndex(i, true));
                    functionGroupSoftKeys.AddSoftKeyLabelFunction(i);
                }
                
                // Find the appropriate SoftKeyset and add a function replacer to it
                string softKeySetName = UfGuiSoftKeyHelper.GenerateSoftKeySetName(
                    AssignerRegularity.Uf1,
                    layerRegular,
                    layerOption,
                    AssignerRegularity.Tile,
                    tileRegular,
                    id);
                // The set name combines Uf1, the layer regular, the layer option, the tile regular
                // and the bank number. The lookup therefore only succeeds if a set under exactly
                // that name has been put in the store.
                SoftKeySet softKeySet = Singleton<SoftKeySetStore>.Instance.GetSoftKeySet(softKeySetName);
                // A missing set is traced as an error and only this bank is skipped. The remaining
                // banks are still built, and the method still returns normally.
                if (softKeySet == null) {
                    s_trace.TraceEvent(
                        System.Diagnostics.TraceEventType.Error,
                        "Failed to find SoftKeySet for Uf1 '" + softKeySetName + "'");
                    continue;
                }
                // Within this method the bank group is handed only to its SoftKeySet; it is not
                // added to any group returned here.
                softKeySet.RegisterFunctionReplacer(functionGroupSoftKeys);
            }

            // The returned group holds the soft-keys group for most options, or only the
            // "HuiSoftKeysOrPlugin" blank entry for HUImc.
            return functionGroupTopKeys;
        }

        /// <summary>
        /// Assigner group for the mid zone for the large screens
        /// </summary>
        /// <param name="layerOption"></param>
        /// <param name="layerRegular"></param>
        /// <param name="tileRegular"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        FunctionGroup BuildLargeScreenMidZoneFunctionGroup(
            LayerOption layerOption,
            int layerRegular,
            int tileRegular,
            int port) {

            // Root of the mid-zone tree. Every other group id in this method extends this path
            // with further dotted segments such as ".SubGroup.NormalMode". The layer/option suffix
            // is recomputed by UfUtils for each id.
            FunctionGroup functionGroupMidZoneStrings = new FunctionGroup(
                new FunctionGroupId(
                    $"Uf1Tile.Functions.LargeScreen.MidZoneStrings{UfUtils.LayerLayerOptionString(layerRegular, layerOption)}",
                    AssignerRegularity.Tile,
                    tileRegular,
                    0));

            // This blank "ModeSwap" entry is the only content this method adds to the root.
            functionGroupMidZoneStrings.AddBlankFunctionGroup("ModeSwap");

            // This group only receives the blank "NormFaderPluginSwap" entry below.
            FunctionGroup functionGroupFaderOrPlugin = new FunctionGroup(
                new FunctionGroupId(
                    $"Uf1Tile.Functions.LargeScreen.MidZoneStrings{UfUtils.LayerLayerOptionString(layerRegular, layerOption)}.SubGroup",
                    AssignerRegularity.Tile,
                    tileRegular,
                    0));

            functionGroupFaderOrPlugin.AddBlankFunctionGroup("NormFaderPluginSwap");

            // Normal-mode entries are appended in this order: no function, the Hui sub-mode slot,
            // MidZoneNormal, a mode-name function, then RudeSolo.
            FunctionGroup functionGroupNormal = new FunctionGroup(
                new FunctionGroupId(
                    $"Uf1Tile.Functions.LargeScreen.MidZoneStrings{UfUtils.LayerLayerOptionString(layerRegular, layerOption)}.SubGroup.NormalMode",
                    AssignerRegularity.Tile,
                    tileRegular,
                    0));
            functionGroupNormal.AddFunction(NoFunctionId);
            // Non-Hui options put NoFunctionId in this slot. The normal-mode group therefore has
            // the same number of leading entries for both families.
            FunctionId subMode = layerOption.IsHuiBased()
                ? new FunctionId("LCDHuiLayoutSubModeNormal")
                : NoFunctionId; // Only used for Hui based, not mcu or mackie
            functionGroupNormal.AddFunction(subMode);
            functionGroupNormal.AddFunction("MidZoneNormal");

            // Hui options show the channel mode name bound to the Uf1 layer regular, and all other
            // options show ModeDisplay bound to the MIDI port.
            if (layerOption.IsHuiBased()) {
                functionGroupNormal.AddFunction("Uf1ChanModeName",
                    AssignerRegularity.Uf1, layerRegular);
            } else {
                functionGroupNormal.AddFunction("ModeDisplay",
                    AssignerRegularity.MidiPort, port, 0);
            }

            functionGroupNormal.AddFunction("RudeSolo",
                AssignerRegularity.MidiPort, port, 0);

            // The blank swap entry comes first, followed by one group per ChannelEncoderMode
            // value.
            functionGroupNormal.AddBlankFunctionGroup("ChannelEncoderTypeSwap");
            // Enum.GetValues yields the members in order of their underlying values. A member
            // named X produces a group whose id ends in "ChannelEncoderModeX" and which holds
            // "ChannelEncoderMode.String.X" followed by LED on.
            foreach (ChannelEncoderMode channelEncoderMode in Enum.GetValues(typeof(ChannelEncoderMode)).Cast<ChannelEncoderMode>().ToList()) {
                FunctionGroup functionGroupChannelEncoderMode = new FunctionGroup(
                    new FunctionGroupId(
                        $"Uf1Tile.Functions.LargeScreen.MidZoneStrings{UfUtils.LayerLayerOptionString(layerRegular, layerOption)}.SubGroup.NormalMode.ChannelEncoderMode{channelEncoderMode}",
                        AssignerRegularity.Tile,
                        tileRegular,
                        0));

                // Top string
                functionGroupChannelEncoderMode.AddFunction(
                    $"ChannelEncoderMode.String.{channelEncoderMode}");

                functionGroupChannelEncoderMode.AddFunction(LedOnId);
            }

            // Ten page groups, numbered 1 to 10, come after the blank entry; page 7, for example,
            // holds "SoftKeyPage7String" followed by LED on.
            functionGroupNormal.AddBlankFunctionGroup("SoftKeyPageNumSwap");

            for (var pageNum = 1; pageNum <= 10; pageNum++) {
                FunctionGroup functionGroupPageNum = new FunctionGroup(
                    new FunctionGroupId(
                        $"Uf1Tile.Functions.LargeScreen.MidZoneStrings{UfUtils.LayerLayerOptionString(layerRegular, layerOption)}.SubGroup.NormalMode.PageNum{pageNum}",
                        AssignerRegularity.Tile,
                        tileRegular,
                        0));

                // SoftKey page number string
                functionGroupPageNum.AddFunction($"SoftKeyPage{pageNum}String");
                functionGroupPageNum.AddFunction(LedOnId);
            }

            // CUBASEmc binds CubasePageNumber to the NativeDaw regular that the mapper derives
            // from the port, lit with LED on. Every other option fills the same two positions with
            // no function and LED off.
            if (layerOption == LayerOption.CUBASEmc) {

                functionGroupNormal.AddFunction("CubasePageNumber",
                    AssignerRegularity.NativeDaw,
                    LayerToVirtualMidiPortMapper.GetDawForVirtualMidiPort(port));
                functionGroupNormal.AddFunction(LedOnId);

            } else {
                functionGroupNormal.AddFunction(NoFunctionId);
                functionGroupNormal.AddFunction(LedOffId);
            }

            // Five no-function/LED-on pairs finish the normal-mode group.
            for (var index = 0; index < 5; index++) {
                functionGroupNormal.AddFunction(NoFunctionId);
                functionGroupNormal.AddFunction(LedOnId);
            }

            // Fader mode follows the normal-mode pattern, but it has two sub-mode slots, Mcu first
            // and Hui second. It also uses FaderModeSegmentString where normal mode has a
            // mode-name function.
            FunctionGroup functionGroupFader = new FunctionGroup(
                new FunctionGroupId(
                    $"Uf1Tile.Functions.LargeScreen.MidZoneStrings{UfUtils.LayerLayerOptionString(layerRegular, layerOption)}.SubGroup.FaderMode",
                    AssignerRegularity.Tile,
                    tileRegular,
                    0));
            // Only Mcu-based options get a real function in this slot; all others get
            // NoFunctionId, so the slot still takes its place.
            FunctionId mcuLcdLayoutSubMode = layerOption.IsMcuBased() ? new FunctionId("LCDMcuLayoutSubModeFader") : NoFunctionId; // Only used for Mcu based;
            functionGroupFader.AddFunction(mcuLcdLayoutSubMode);

            // For a Hui-based option the first slot is NoFunctionId and this one carries the
            // function, unless the option counts as both.
            FunctionId huiLcdLayoutSubMode = layerOption.IsHuiBased() ? new FunctionId("LCDHuiLayoutSubModeFader") : NoFunctionId; // Only used for Hui based;
            functionGroupFader.AddFunction(huiLcdLayoutSubMode);
            functionGroupFader.AddFunction("MidZoneNormal");

            functionGroupFader.AddFunction("FaderModeSegmentString");

            functionGroupFader.AddFunction("RudeSolo",
                AssignerRegularity.MidiPort, port, 0);

            // This loop repeats the normal-mode encoder groups, with ids under "FaderMode" instead
            // of "NormalMode".
            functionGroupFader.AddBlankFunctionGroup("ChannelEncoderTypeSwap");
            foreach (ChannelEncoderMode channelEncoderMode in Enum.GetValues(typeof(ChannelEncoderMode)).Cast<ChannelEncoderMode>().ToList()) {
                FunctionGroup functionGroupChannelEncoderMode = new FunctionGroup(
                    new FunctionGroupId(
                        $"Uf1Tile.Functions.LargeScreen.MidZoneStrings{UfUtils.LayerLayerOptionString(layerRegular, layerOption)}.SubGroup.FaderMode.ChannelEncoderMode{channelEncoderMode}",
                        AssignerRegularity.Tile,
                        tileRegular,
                        0));

                // Top string
                functionGroupChannelEncoderMode.AddFunction(
                    $"ChannelEncoderMode.String.{channelEncoderMode}");

                functionGroupChannelEncoderMode.AddFunction(LedOnId);
            }
            functionGroupFader.AddBlankFunctionGroup("SoftKeyPageNumSwap");

            // The ten fader-mode page groups match the normal-mode ones, apart from the id path.
            for (var pageNum = 1; pageNum <= 10; pageNum++) {
                FunctionGroup functionGroupPageNum = new FunctionGroup(
                    new FunctionGroupId(
                        $"Uf1Tile.Functions.LargeScreen.MidZoneStrings{UfUtils.LayerLayerOptionString(layerRegular, layerOption)}.SubGroup.FaderMode.PageNum{pageNum}",
                        AssignerRegularity.Tile,
                        tileRegular,
                        0));

                // SoftKey page number string
                functionGroupPageNum.AddFunction($"SoftKeyPage{pageNum}String");
                functionGroupPageNum.AddFunction(LedOnId);
            }

            // The same CUBASEmc rule as in normal mode decides these two positions.
            if (layerOption == LayerOption.CUBASEmc) {

                functionGroupFader.AddFunction("CubasePageNumber",
                    AssignerRegularity.NativeDaw,
                    LayerToVirtualMidiPortMapper.GetDawForVirtualMidiPort(port));
                functionGroupFader.AddFunction(LedOnId);

            } else {
                functionGroupFader.AddFunction(NoFunctionId);
                functionGroupFader.AddFunction(LedOffId);
            }

            // Five pairs close the fader-mode group, the same as in normal mode.
            for (var index = 0; index < 5; index++) {
                functionGroupFader.AddFunction(NoFunctionId);
                functionGroupFader.AddFunction(LedOnId);
            }

            // Plugin mode is built only for HUImc.
            if (layerOption == LayerOption.HUImc) {

                // Plugin-mode entries run in this order: no function, the Hui plugin sub mode,
                // MidZoneNormal, the plugin segment string and LED off. Two child groups follow,
                // each holding a MIDI-port text with LED on.
                FunctionGroup functionGroupPlugin = new FunctionGroup(
                    new FunctionGroupId(
                        $"Uf1Tile.Functions.LargeScreen.MidZoneStrings{UfUtils.LayerLayerOptionString(layerRegular, layerOption)}.SubGroup.PluginMode",
                        AssignerRegularity.Tile,
                        tileRegular,
                        0));
                functionGroupPlugin.AddFunction(NoFunctionId);
                functionGroupPlugin.AddFunction("LCDHuiLayoutSubModePlugin");
                functionGroupPlugin.AddFunction("MidZoneNormal");

                functionGroupPlugin.AddFunction("PluginModeSegmentString");

                functionGroupPlugin.AddFunction(LedOffId);

                FunctionGroup functionGroupPluginChanEncoderSubGroup = new FunctionGroup(
                    new FunctionGroupId(
                        $"Uf1Tile.Functions.LargeScreen.MidZoneStrings{UfUtils.LayerLayerOptionString(layerRegular, layerOption)}.SubGroup.PluginMode.ChanEncoderSubGroup",
                        AssignerRegularity.Tile,
                        tileRegular,
                        0));
                // This child group shows the short plugin name from the plugin editor, bound to
                // the port.
                functionGroupPlugin.AddFunctionGroup(functionGroupPluginChanEncoderSubGroup);

                functionGroupPluginChanEncoderSubGroup.AddFunction(
                    "HuiPluginEditorShortPluginNameText",
                    AssignerRegularity.MidiPort,
                    port);
                functionGroupPluginChanEncoderSubGroup.AddFunction(LedOnId);

                FunctionGroup functionGroupPluginPageNumSubGroup = new FunctionGroup(
                    new FunctionGroupId(
                        $"Uf1Tile.Functions.LargeScreen.MidZoneStrings{UfUtils.LayerLayerOptionString(layerRegular, layerOption)}.SubGroup.PluginMode.PageNumSubGroup",
                        AssignerRegularity.Tile,
                        tileRegular,
                        0));
                // This child group shows the insert info text, also bound to the port.
                functionGroupPlugin.AddFunctionGroup(functionGroupPluginPageNumSubGroup);

                functionGroupPluginPageNumSubGroup.AddFunction(
                    "HuiPluginEditorInsertInfoText",
                    AssignerRegularity.MidiPort,
                    port);
                functionGroupPluginPageNumSubGroup.AddFunction(LedOnId);

                // Plugin mode ends with six no-function/LED-on pairs, where normal and fader modes
                // end with five.
                for (var index = 0; index < 6; index++) {
                    functionGroupPlugin.AddFunction(NoFunctionId);
                    functionGroupPlugin.AddFunction(LedOnId);
                }
            }

            // The channel-expand group holds a single sub group, which receives all the entries
            // below.
            FunctionGroup functionGroupChannelExpand = new FunctionGroup(
                new FunctionGroupId(
                    $"Uf1Tile.Functions.LargeScreen.MidZoneStrings{UfUtils.LayerLayerOptionString(layerRegular, layerOption)}.ChannelExpand",
                    AssignerRegularity.Tile,
                    tileRegular,
                    0));

            FunctionGroup functionGroupChannelExpandSubGroup = new FunctionGroup(
                new FunctionGroupId(
                    $"Uf1Tile.Functions.LargeScreen.MidZoneStrings{UfUtils.LayerLayerOptionString(layerRegular, layerOption)}.ChannelExpand.SubGroup",
                    AssignerRegularity.Tile,
                    tileRegular,
                    0));
            functionGroupChannelExpand.AddFunctionGroup(functionGroupChannelExpandSubGroup);
            // The sub group starts with two no-function entries, then MidZoneChannelExpand,
            // ModeDisplay and RudeSolo, all but the first bound to the port as written.
            functionGroupChannelExpandSubGroup.AddFunction(NoFunctionId);
            functionGroupChannelExpandSubGroup.AddFunction(NoFunctionId);
            functionGroupChannelExpandSubGroup.AddFunction("MidZoneChannelExpand");

            functionGroupChannelExpandSubGroup.AddFunction("ModeDisplay",
                AssignerRegularity.MidiPort, port, 0);

            functionGroupChannelExpandSubGroup.AddFunction("RudeSolo",
                AssignerRegularity.MidiPort, port, 0);

            // Any option for which IsHuiBased is false gets the "Mcu" prefix, so its enum-switch
            // names start with "McuChannelEncoderMode".
            string huiOrMcu = layerOption.IsHuiBased() ? "Hui" : "Mcu";

            FunctionGroup functionGroupChanType = new FunctionGroup(
                new FunctionGroupId(
                    $"Uf1Tile.Functions.LargeScreen.MidZoneStrings{UfUtils.LayerLayerOptionString(layerRegular, layerOption)}.ChannelExpand.SubGroup.ChannelTypeSubGroup",
                    AssignerRegularity.Tile,
                    tileRegular,
                    0));
            functionGroupChannelExpandSubGroup.AddFunctionGroup(functionGroupChanType);
            // Each encoder position is a pair: a mode string, then the prefixed enum switch bound
            // to the Uf1 layer regular. Here Hui gets Channel, for example
            // "HuiChannelEncoderMode.EnumSwitch.Channel", and other options get FaderSelect.
            if (layerOption.IsHuiBased()) {
                functionGroupChanType.AddFunction(
                    $"ChannelEncoderMode.String.Channel");

                functionGroupChanType.AddFunction(
                    $"{huiOrMcu}ChannelEncoderMode.EnumSwitch.Channel",
                    AssignerRegularity.Uf1,
                    layerRegular);
            } else {
                functionGroupChanType.AddFunction(
                    $"ChannelEncoderMode.String.FaderSelect");

                functionGroupChanType.AddFunction(
                    $"{huiOrMcu}ChannelEncoderMode.EnumSwitch.FaderSelect",
                    AssignerRegularity.Uf1,
                    layerRegular);
            }

            // The modes in the next positions are shifted between the two families. Hui runs
            // Channel, Focus, Nudge, while other options run FaderSelect, Channel, Focus.
            FunctionGroup functionGroupSoftKeyPage = new FunctionGroup(
                new FunctionGroupId(
                    $"Uf1Tile.Functions.LargeScreen.MidZoneStrings{UfUtils.LayerLayerOptionString(layerRegular, layerOption)}.ChannelExpand.SubGroup.SoftKeyPageNumSubGroup",
                    AssignerRegularity.Tile,
                    tileRegular,
                    0));
            functionGroupChannelExpandSubGroup.AddFunctionGroup(functionGroupSoftKeyPage);

            // In the soft-key page group, Hui gets Focus and other options get Channel.
            if (layerOption.IsHuiBased()) {
                functionGroupSoftKeyPage.AddFunction(
                    $"ChannelEncoderMode.String.Focus");
                functionGroupSoftKeyPage.AddFunction(
                    $"{huiOrMcu}ChannelEncoderMode.EnumSwitch.Focus",
                    AssignerRegularity.Uf1,
                    layerRegular);
            } else {
                functionGroupSoftKeyPage.AddFunction(
                    $"ChannelEncoderMode.String.Channel");
                functionGroupSoftKeyPage.AddFunction(
                    $"{huiOrMcu}ChannelEncoderMode.EnumSwitch.Channel",
                    AssignerRegularity.Uf1,
                    layerRegular);
            }

            // This pair goes directly on the channel-expand sub group, after its two child groups:
            // Nudge for Hui and Focus for other options.
            if (layerOption.IsHuiBased()) {
                functionGroupChannelExpandSubGroup.AddFunction(
                    $"ChannelEncoderMode.String.Nudge");
                functionGroupChannelExpandSubGroup.AddFunction(
                    $"{huiOrMcu}ChannelEncoderMode.EnumSwitch.Nudge",
                    AssignerRegularity.Uf1,
                    layerRegular);
            } else {
                functionGroupChannelExpandSubGroup.AddFunction(
                    $"ChannelEncoderMode.String.Focus");

                functionGroupChannelExpandSubGroup.AddFunction(
                    $"{huiOrMcu}ChannelEncoderMode.EnumSwitch.Focus",
                    AssignerRegularity.Uf1,
                    layerRegular);
            }

            // SystemVolume is the same mode for both families; only the switch prefix differs.
            functionGroupChannelExpandSubGroup.AddFunction(
                $"ChannelEncoderMode.String.SystemVolume");

            functionGroupChannelExpandSubGroup.AddFunction(
                $"{huiOrMcu}ChannelEncoderMode.EnumSwitch.SystemVolume",
                AssignerRegularity.Uf1,
                layerRegular);

            // Four no-function/LED-on pairs end the channel-expand sub group.
            for (var index = 0; index < 4; index++) {
                functionGroupChannelExpandSubGroup.AddFunction(NoFunctionId);
                functionGroupChannelExpandSubGroup.AddFunction(LedOnId);
            }

            // Only the root is returned; within this method it holds just the "ModeSwap" blank
            // entry.
            return functionGroupMidZoneStrings;
        }
    }
}
