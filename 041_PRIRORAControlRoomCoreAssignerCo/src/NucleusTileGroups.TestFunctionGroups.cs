/*
 * Builds the tile test-function layout once for each specifier returned for
 * AssignerRegularity.PerTileStripRegularity. Each pass creates FunctionGroup objects, fills them
 * with named functions and empty NoFunctionId slots, and links them to parent groups with
 * AddFunctionGroup. Tile-wide controls are bound to the specifier's own regular. Per-strip
 * controls are added inside loops over the strip regulars derived from that regular, so those
 * groups grow with the strip count. The group hierarchy depends only on which parent each
 * AddFunctionGroup call targets; the bare brace blocks only limit the scope of locals.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.NetworkTypes;
using static PRIRORA.AssignerGroups.FunctionGroup;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    public partial class NucleusTileGroups : GroupBuilder
    {
        /// <summary>
        /// Runs once per specifier from GetFunctionGroupSpecifiers(AssignerRegularity.PerTileStripRegularity,
        /// ...). Every group name below is turned into an id through that same specifier, so each
        /// control room gets its own copy of the whole tree under the same names.
        /// </summary>
        private void BuildTestFunctionGroups()
        {
            // The three trailing arguments (null, null, 0) are the same for every call. All groups
            // and ids are locals declared inside the loop body, so each pass builds its own set,
            // and no value from one pass is read in another.
            foreach (FunctionGroupSpecifier fgs in GetFunctionGroupSpecifiers(AssignerRegularity.PerTileStripRegularity, null, null, 0))
            {
                // cr1Regular is the regular of the current specifier and has three uses below. It
                // is the regular of every tile-wide function added with PerTileStripRegularity. It
                // is the input to RegularityUtils.GetPerStripRegularsForNucleusXTile, which yields
                // the per-strip regulars. It is also the key passed to GetHelperFunctionGroupId.
                var cr1Regular = fgs.Regular;

                // None of the interpolated strings in this method has a placeholder, so every
                // group name is fixed text that is the same in each pass. Only ToFunctionGroupId
                // on the current specifier makes the resulting id depend on the pass.
                var groupName1 = $"LogitonixTile.PermanentlyAssignedOneToOne.TestFunctions";
                var groupId1 = fgs.ToFunctionGroupId(groupName1);

                var fgPermanent = new FunctionGroup(groupId1);

                // This group gets four entries in call order. The control-room push switch, bound
                // to this tile's regular, comes first, and the next three calls add entries with
                // no function.
                fgPermanent.AddFunction("Logitonix.LeftTile.TestPushSwitchFunction.ControlRoom",
                    AssignerRegularity.PerTileStripRegularity, cr1Regular);
                // Each NoFunctionId call adds one entry carrying no function. These three calls
                // bring the group from one entry to four without adding any further behaviour.
                fgPermanent.AddFunction(NoFunctionId);
                fgPermanent.AddFunction(NoFunctionId);
                fgPermanent.AddFunction(NoFunctionId);

                // fgSharedGlobal is the parent of three children, attached in this order: the
                // shared tile group, the helper group referenced by id, and the LCD test-mode
                // group.
                var groupName2 = $"LogitonixTile.SharedGlobal.TestFunctions";
                var groupId2 = fgs.ToFunctionGroupId(groupName2);
                var fgSharedGlobal = new FunctionGroup(groupId2);

                // The tile group is attached to fgSharedGlobal before it receives any content. The
                // layer-switch group and the screen-saver function are added to it a few
                // statements later.
                var groupName3 = $"LogitonixTile.SharedGlobal.TileTestFunctions";
                var groupId3 = fgs.ToFunctionGroupId(groupName3);
                var fgSharedGlobalTile = new FunctionGroup(groupId3);
                fgSharedGlobal.AddFunctionGroup(fgSharedGlobalTile);

                var groupName1d = $"ControlRoomLayerSwitchTestFunctions";
                var groupId1d = fgs.ToFunctionGroupId(groupName1d);
                // This group holds three layer push switches, Layer1 to Layer3, each bound to
                // cr1Regular. It is attached to fgSharedGlobalTile only after all three are added.
                var fgLayerSwitchTest = new FunctionGroup(groupId1d);

                fgLayerSwitchTest.AddFunction("Logitonix.LeftTile.TestPushSwitchFunction.Layer1",
                    AssignerRegularity.PerTileStripRegularity, cr1Regular);
                fgLayerSwitchTest.AddFunction("Logitonix.LeftTile.TestPushSwitchFunction.Layer2",
                    AssignerRegularity.PerTileStripRegularity, cr1Regular);
                fgLayerSwitchTest.AddFunction("Logitonix.LeftTile.TestPushSwitchFunction.Layer3",
                    AssignerRegularity.PerTileStripRegularity, cr1Regular);

                // After this call, fgSharedGlobalTile holds the layer-switch group as a child,
                // followed in call order by the screen-saver function added next.
                fgSharedGlobalTile.AddFunctionGroup(fgLayerSwitchTest);


                // Unlike the entries around it, this one uses AssignerRegularity.Logitonix with a
                // regular of 0 instead of cr1Regular. Every pass of the outer loop therefore
                // passes the same name and regular, and only the group it is added to differs per
                // specifier.
                fgSharedGlobalTile.AddFunction("TileScreenSaverStateOff", AssignerRegularity.Logitonix, 0);

                // This AddFunctionGroup overload takes a group id rather than a FunctionGroup
                // instance. The helper group for this regular is referenced through the id that
                // GetHelperFunctionGroupId returns and is not built in this method.
                fgSharedGlobal.AddFunctionGroup(GetHelperFunctionGroupId(cr1Regular));

                var groupName6 = $"TileLcdTestModeFunctions.TestMode";
                var groupId6 = fgs.ToFunctionGroupId(groupName6);
                // The LCD test-mode group is attached before it is filled. It opens with one
                // LedOnId entry and then adds seven entries per strip. For example, if four strip
                // regulars are returned, it ends up with 1 + 4 × 7 = 29 entries.
                var fgOledTestModeFunctions = new FunctionGroup(groupId6);
                fgSharedGlobal.AddFunctionGroup(fgOledTestModeFunctions);
                fgOledTestModeFunctions.AddFunction(LedOnId);
                // The loop runs once per regular returned for this tile. If none is returned, the
                // group keeps only the leading LedOnId entry.
                foreach (var subRegular in RegularityUtils.GetPerStripRegularsForNucleusXTile(cr1Regular))
                {
                    // Each strip block starts with its own LedOnId entry, so LED entries appear
                    // once at the head of the group and again at the start of every strip block.
                    fgOledTestModeFunctions.AddFunction(LedOnId);

                    // Within each strip block, three entries are bound to the strip's subRegular:
                    // the encoder here, the fader percentage and the display top switch. The other
                    // three are tile-wide and use cr1Regular: the right-tile encoder switch and
                    // the two foot switches. With four strips, each tile-wide switch therefore
                    // appears four times, always with the same regular.
                    fgOledTestModeFunctions.AddFunction("Logitonix.EncoderTile.Strip.TestEncoderFunction",
                        AssignerRegularity.SubRegular, subRegular);
                    fgOledTestModeFunctions.AddFunction("Logitonix.RightTile.TestPushSwitchFunction.Encoder",
                        AssignerRegularity.PerTileStripRegularity, cr1Regular);
                    fgOledTestModeFunctions.AddFunction("Logitonix.EncoderTile.Strip.TestFaderFunction.Percentage",
                        AssignerRegularity.SubRegular, subRegular);
                    fgOledTestModeFunctions.AddFunction("Logitonix.EncoderTile.TestPushSwitchFunction.FootSwitchA",
                        AssignerRegularity.PerTileStripRegularity, cr1Regular);
                    fgOledTestModeFunctions.AddFunction("Logitonix.EncoderTile.TestPushSwitchFunction.FootSwitchB",
                        AssignerRegularity.PerTileStripRegularity, cr1Regular);
                    fgOledTestModeFunctions.AddFunction("Logitonix.DisplayTile.TestPushSwitchFunction.TopSwitch",
                        AssignerRegularity.SubRegular, subRegular);
                }

                var groupName1n = $"LogitonixTile.TestFunctions";
                var groupId1n = fgs.ToFunctionGroupId(groupName1n);
                // fgLogitonixTile is the root of the second hierarchy built in this pass. Its only
                // direct child is the layer tile group created next, and every group further down
                // is reached through that group.
                var fgLogitonixTile = new FunctionGroup(groupId1n);

                {
                    // layer tile
                    var groupNameTile = $"ControlRoomLayerTileTestFunctions";
                    var groupIdTile = fgs.ToFunctionGroupId(groupNameTile);
                    // fgLayerTile gets two children, in this order: the layer option tile group
                    // created right below, and the control-room port tile group attached inside
                    // the innermost block near the end of the method.
                    var fgLayerTile = new FunctionGroup(groupIdTile);
                    fgLogitonixTile.AddFunctionGroup(fgLayerTile);

                    {
                        // layer option tile
                        var groupName4 = $"ControlRoomLayerOptionTileTestFunctions";
                        var groupId4 = fgs.ToFunctionGroupId(groupName4);
                        var fgLayerOptionTile = new FunctionGroup(groupId4);
                        // Most groups built below are attached to fgLayerOptionTile, however
                        // deeply their code is nested. The calls add, in order: global layer
                        // option, quick view, automation mode, send/plugin, fader, encoder, foot
                        // switch, soft key, HuiVpotMode, selection mode, navigation, and finally
                        // one blank group.
                        fgLayerTile.AddFunctionGroup(fgLayerOptionTile);

                        {
                            var groupName0 = $"GlobalLayerOptionTestFunctions";
                            var groupId0 = fgs.ToFunctionGroupId(groupName0);
                            // This group holds a single NoFunctionId entry, so it exists as a
                            // child with one position and no function.
                            var fgGlobalLayerOption = new FunctionGroup(groupId0);
                            fgGlobalLayerOption.AddFunction(NoFunctionId); // no function
                            fgLayerOptionTile.AddFunctionGroup(fgGlobalLayerOption);

                            {
                                var groupName4c = $"QuickViewSwitchTestFunctions";
                                var groupId4c = fgs.ToFunctionGroupId(groupName4c);
                                // Six entries alternate between a switch and an empty slot:
                                // Quick1, empty, Quick2, empty, Quick3, empty. The named switches
                                // take the first, third and fifth positions, and each is bound to
                                // cr1Regular.
                                var fgQuickViewSwitch = new FunctionGroup(groupId4c);
                                fgQuickViewSwitch.AddFunction(
                                    "Logitonix.LeftTile.TestPushSwitchFunction.Quick1", AssignerRegularity.PerTileStripRegularity,
                                    cr1Regular);
                                fgQuickViewSwitch.AddFunction(NoFunctionId); // no function
                                fgQuickViewSwitch.AddFunction(
                                    "Logitonix.LeftTile.TestPushSwitchFunction.Quick2", AssignerRegularity.PerTileStripRegularity,
                                    cr1Regular);
                                fgQuickViewSwitch.AddFunction(NoFunctionId); // no function
                                fgQuickViewSwitch.AddFunction(
                                    "Logitonix.LeftTile.TestPushSwitchFunction.Quick3", AssignerRegularity.PerTileStripRegularity,
                                    cr1Regular);
                                fgQuickViewSwitch.AddFunction(NoFunctionId); // no function
                                // The group is attached only after all six entries are added. It
                                // is the second call on fgLayerOptionTile, after the global layer
                                // option group.
                                fgLayerOptionTile.AddFunctionGroup(fgQuickViewSwitch);
                            }

                            {
                                var groupName4a = $"AutomationModeTestFunctions";
                                var groupId4a = fgs.ToFunctionGroupId(groupName4a);
                                // The automation mode group has no functions of its own. Its
                                // content is the single child group below, which is attached
                                // before that child is filled.
                                var fgAutomationMode = new FunctionGroup(groupId4a);
                                fgLayerOptionTile.AddFunctionGroup(fgAutomationMode);

                                {
                                    var groupName4aSub1 = $"AutomationModeSwitchTestFunctions";
                                    var groupId4aSub1 = fgs.ToFunctionGroupId(groupName4aSub1);
                                    var fgAutomationModeSub1 = new FunctionGroup(groupId4aSub1);
                                    fgAutomationMode.AddFunctionGroup(fgAutomationModeSub1);

                                    // The six automation switches are added in this order: Off,
                                    // Read, Write, Trim, Latch, Touch. All are tile-wide left-tile
                                    // push switches bound to cr1Regular.
                                    fgAutomationModeSub1.AddFunction(
                                        "Logitonix.LeftTile.TestPushSwitchFunction.AutomationOff",
                                        AssignerRegularity.PerTileStripRegularity, cr1Regular);
                                    fgAutomationModeSub1.AddFunction(
                                        "Logitonix.LeftTile.TestPushSwitchFunction.AutomationRead",
                                        AssignerRegularity.PerTileStripRegularity, cr1Regular);
                                    fgAutomationModeSub1.AddFunction(
                                        "Logitonix.LeftTile.TestPushSwitchFunction.AutomationWrite",
                                        AssignerRegularity.PerTileStripRegularity, cr1Regular);
                                    fgAutomationModeSub1.AddFunction(
                                        "Logitonix.LeftTile.TestPushSwitchFunction.AutomationTrim",
                                        AssignerRegularity.PerTileStripRegularity, cr1Regular);
                                    fgAutomationModeSub1.AddFunction(
                                        "Logitonix.LeftTile.TestPushSwitchFunction.AutomationLatch",
                                        AssignerRegularity.PerTileStripRegularity, cr1Regular);
                                    fgAutomationModeSub1.AddFunction(
                                        "Logitonix.LeftTile.TestPushSwitchFunction.AutomationTouch",
                                        AssignerRegularity.PerTileStripRegularity, cr1Regular);
                                }
                            }

                            {
                                var groupName5 = $"SendPluginTestFunctions";
                                var groupId5 = fgs.ToFunctionGroupId(groupName5);
                                // fgSendPlugin mixes child groups and functions. In call order it
                                // receives the plugin-number group, then the Plugin and Channel
                                // switches, then the misc group.
                                var fgSendPlugin = new FunctionGroup(groupId5);
                                fgLayerOptionTile.AddFunctionGroup(fgSendPlugin);

                                {
                                    var groupName3b = $"SendPluginNumbersTestFunctions";
                                    var groupId3b = fgs.ToFunctionGroupId(groupName3b);
                                    var fgSendPluginNumberOptions = new FunctionGroup(groupId3b);
                                    fgSendPlugin.AddFunctionGroup(fgSendPluginNumberOptions);

                                    // Eight left-tile switches, Plugin1 to Plugin8, are added in
                                    // ascending order. Each is bound to the tile regular and not
                                    // to any strip.
                                    fgSendPluginNumberOptions.AddFunction(
                                        "Logitonix.LeftTile.TestPushSwitchFunction.Plugin1",
                                        AssignerRegularity.PerTileStripRegularity,
                                        cr1Regular);
                                    fgSendPluginNumberOptions.AddFunction(
                                        "Logitonix.LeftTile.TestPushSwitchFunction.Plugin2",
                                        AssignerRegularity.PerTileStripRegularity,
                                        cr1Regular);
                                    fgSendPluginNumberOptions.AddFunction(
                                        "Logitonix.LeftTile.TestPushSwitchFunction.Plugin3",
                                        AssignerRegularity.PerTileStripRegularity,
                                        cr1Regular);
                                    fgSendPluginNumberOptions.AddFunction(
                                        "Logitonix.LeftTile.TestPushSwitchFunction.Plugin4",
                                        AssignerRegularity.PerTileStripRegularity,
                                        cr1Regular);
                                    fgSendPluginNumberOptions.AddFunction(
                                        "Logitonix.LeftTile.TestPushSwitchFunction.Plugin5",
                                        AssignerRegularity.PerTileStripRegularity,
                                        cr1Regular);
                                    fgSendPluginNumberOptions.AddFunction(
                                        "Logitonix.LeftTile.TestPushSwitchFunction.Plugin6",
                                        AssignerRegularity.PerTileStripRegularity,
                                        cr1Regular);
                                    fgSendPluginNumberOptions.AddFunction(
                                        "Logitonix.LeftTile.TestPushSwitchFunction.Plugin7",
                                        AssignerRegularity.PerTileStripRegularity,
                                        cr1Regular);
                                    fgSendPluginNumberOptions.AddFunction(
                                        "Logitonix.LeftTile.TestPushSwitchFunction.Plugin8",
                                        AssignerRegularity.PerTileStripRegularity,
                                        cr1Regular);
                                }

                                // These two functions are added directly to fgSendPlugin. In call
                                // order they sit between its two child groups.
                                fgSendPlugin.AddFunction("Logitonix.LeftTile.TestPushSwitchFunction.Plugin",
                                    AssignerRegularity.PerTileStripRegularity, cr1Regular);
                                fgSendPlugin.AddFunction("Logitonix.LeftTile.TestPushSwitchFunction.Channel",
                                    AssignerRegularity.PerTileStripRegularity, cr1Regular);

                                {
                                    var groupName3c = $"SendPluginMiscTestFunctions";
                                    var groupId3c = fgs.ToFunctionGroupId(groupName3c);
                                    // The misc group holds PageLeft, PageRight and Flip, in that
                                    // order, each bound to cr1Regular.
                                    var fgSendPluginMiscOptions = new FunctionGroup(groupId3c);
                                    fgSendPlugin.AddFunctionGroup(fgSendPluginMiscOptions);

                                    fgSendPluginMiscOptions.AddFunction(
                                        "Logitonix.LeftTile.TestPushSwitchFunction.PageLeft",
                                        AssignerRegularity.PerTileStripRegularity,
                                        cr1Regular);
                                    fgSendPluginMiscOptions.AddFunction(
                                        "Logitonix.LeftTile.TestPushSwitchFunction.PageRight",
                                        AssignerRegularity.PerTileStripRegularity,
                                        cr1Regular);
                                    fgSendPluginMiscOptions.AddFunction("Logitonix.LeftTile.TestPushSwitchFunction.Flip",
                                        AssignerRegularity.PerTileStripRegularity,
                                        cr1Regular);
                                }
                            }

                            {
                                var groupName7 = $"TileFaderTestFunctions";
                                var groupId7 = fgs.ToFunctionGroupId(groupName7);
                                // For each strip, the fader group gets the same function name and
                                // strip regular two or three times in a row. With four strips it
                                // holds 8 entries, or 12 when HasBackstopPfl is true, and each
                                // strip's entries follow the previous strip's.
                                var fgFaderTouchUse = new FunctionGroup(groupId7);
                                foreach (var subRegular in RegularityUtils.GetPerStripRegularsForNucleusXTile(cr1Regular))
                                {
                                    fgFaderTouchUse.AddFunction(
                                        "Logitonix.EncoderTile.Strip.TestFaderFunction", AssignerRegularity.SubRegular,
                                        subRegular);
                                    fgFaderTouchUse.AddFunction(
                                        "Logitonix.EncoderTile.Strip.TestFaderFunction", AssignerRegularity.SubRegular,
                                        subRegular);
                                    // Options.Options.HasBackstopPfl is read on every iteration of
                                    // every pass. Its value sets the width of each strip block:
                                    // strip k (zero-based) starts at entry 2k when it is false and
                                    // at 3k when it is true, so strip 2 starts at entry 4 or 6.
                                    if (Options.Options.HasBackstopPfl)
                                        fgFaderTouchUse.AddFunction(
                                            "Logitonix.EncoderTile.Strip.TestFaderFunction",
                                            AssignerRegularity.SubRegular,
                                            subRegular);
                                }

                                // The fader group is attached only after its loop finishes. It is
                                // the fifth call on fgLayerOptionTile.
                                fgLayerOptionTile.AddFunctionGroup(fgFaderTouchUse);
                            }

                            {
                                var groupName8 = $"TileEncoderTestFunctions";
                                var groupId8 = fgs.ToFunctionGroupId(groupName8);
                                // The encoder group is attached before it is filled. Its only
                                // content is a chain of single children, SubGroup and then Strips,
                                // and the per-strip encoder entries live at the bottom of that
                                // chain.
                                var fgEncoderUse = new FunctionGroup(groupId8);
                                fgLayerOptionTile.AddFunctionGroup(fgEncoderUse);

                                {
                                    var groupName8a = $"TileEncoderTestFunctions.SubGroup";
                                    var groupId8a = fgs.ToFunctionGroupId(groupName8a);
                                    var fgEncoderSub = new FunctionGroup(groupId8a);
                                    fgEncoderUse.AddFunctionGroup(fgEncoderSub);

                                    {
                                        var groupName8c = $"TileEncoderTestFunctions.Strips";
                                        var groupId8c = fgs.ToFunctionGroupId(groupName8c);
                                        // The Strips group is attached to the SubGroup, not
                                        // directly to fgEncoderUse. The loop below is its only
                                        // source of entries.
                                        var fgEncoderStrips = new FunctionGroup(groupId8c);
                                        fgEncoderSub.AddFunctionGroup(fgEncoderStrips);

                                        // Each strip adds a block of four entries in this order:
                                        // switch, encoder, touch and one empty slot. With four
                                        // strips the group has 16 entries, and strip k's switch
                                        // (zero-based) sits at entry 4k.
                                        foreach (var subRegular in RegularityUtils.GetPerStripRegularsForNucleusXTile(
                                            cr1Regular))
                                        {
                                            fgEncoderStrips.AddFunction(
                                                "Logitonix.EncoderTile.Strip.TestEncoderFunction.Switch",
                                                AssignerRegularity.SubRegular,
                                                subRegular);
                                            fgEncoderStrips.AddFunction(
                                                "Logitonix.EncoderTile.Strip.TestEncoderFunction",
                                                AssignerRegularity.SubRegular,
                                                subRegular);
                                            fgEncoderStrips.AddFunction(
                                                "Logitonix.EncoderTile.Strip.TestEncoderFunction.Touch",
                                                AssignerRegularity.SubRegular,
                                                subRegular);
                                            // This trailing empty slot gives every strip block the
                                            // same width of four entries, so the offsets 4k, 4k+1
                                            // and 4k+2 hold for every strip.
                                            fgEncoderStrips.AddFunction(NoFunctionId); // no function
                                        }

                                        var groupName9a = $"TileFootSwitchTestFunctions";
                                        var groupId9a = fgs.ToFunctionGroupId(groupName9a);
                                        // Although its code sits inside the encoder blocks, the
                                        // foot switch group is attached to fgLayerOptionTile, not
                                        // to any encoder group. It holds foot switches A and B,
                                        // both tile-wide with cr1Regular.
                                        var fgFootSw = new FunctionGroup(groupId9a);
                                        fgFootSw.AddFunction(
                                            "Logitonix.EncoderTile.TestPushSwitchFunction.FootSwitchA",
                                            AssignerRegularity.PerTileStripRegularity,
                                            cr1Regular);
                                        fgFootSw.AddFunction(
                                            "Logitonix.EncoderTile.TestPushSwitchFunction.FootSwitchB",
                                            AssignerRegularity.PerTileStripRegularity,
                                            cr1Regular);
                                        fgLayerOptionTile.AddFunctionGroup(fgFootSw);
                                    }
                                }

                                {
                                    var groupName9 = $"TileSoftKeyTestFunctions";
                                    var groupId9 = fgs.ToFunctionGroupId(groupName9);
                                    // The soft key group is created here but attached to
                                    // fgLayerOptionTile only later, inside the page block, after
                                    // its SubGroup and Page children are in place.
                                    var fgSoftKeyUse = new FunctionGroup(groupId9);
                                    {
                                        var groupName9b = $"TileSoftKeyTestFunctions.SubGroup";
                                        var groupId9b = fgs.ToFunctionGroupId(groupName9b);
                                        var fgSoftKeySubs = new FunctionGroup(groupId9b);
                                        fgSoftKeyUse.AddFunctionGroup(fgSoftKeySubs);

                                        {
                                            var groupName9c = $"TileSoftKeyTestFunctions.Page";
                                            var groupId9c = fgs.ToFunctionGroupId(groupName9c);
                                            // The Page group starts with one empty entry, then
                                            // adds four entries per strip: a display top switch
                                            // bound to the strip regular, followed by three empty
                                            // slots. With four strips it has 1 + 4 × 4 = 17
                                            // entries, and strip k's top switch (zero-based) sits
                                            // at entry 1 + 4k.
                                            var fgSoftKeySub1 = new FunctionGroup(groupId9c);
                                            fgSoftKeySubs.AddFunctionGroup(fgSoftKeySub1);
                                            fgSoftKeySub1.AddFunction(NoFunctionId); // no function
                                            foreach (var subRegular in RegularityUtils.GetPerStripRegularsForNucleusXTile(
                                                cr1Regular))
                                            {
                                                fgSoftKeySub1.AddFunction(
                                                    "Logitonix.DisplayTile.TestPushSwitchFunction.TopSwitch",
                                                    AssignerRegularity.SubRegular,
                                                    subRegular);
                                                fgSoftKeySub1.AddFunction(NoFunctionId); // no function
                                                fgSoftKeySub1.AddFunction(NoFunctionId); // no function
                                                fgSoftKeySub1.AddFunction(NoFunctionId); // no function
                                            }

                                            // This is the eighth call on fgLayerOptionTile. The
                                            // HuiVpotMode, selection mode and navigation groups
                                            // follow in the blocks below.
                                            fgLayerOptionTile.AddFunctionGroup(fgSoftKeyUse);

                                            {
                                                var groupName3a = $"HuiVpotModeTestFunctions";
                                                var groupId3a = fgs.ToFunctionGroupId(groupName3a);
                                                // The HuiVpotMode group holds eight right-tile
                                                // switches in this order: VPot, SoftKey1 to
                                                // SoftKey5, Pan, Fine. All are tile-wide with
                                                // cr1Regular, so its size does not depend on the
                                                // strip count.
                                                var fgHuiVpotMode = new FunctionGroup(groupId3a);
                                                fgHuiVpotMode.AddFunction(
                                                    "Logitonix.RightTile.TestPushSwitchFunction.VPot",
                                                    AssignerRegularity.PerTileStripRegularity,
                                                    cr1Regular);
                                                fgHuiVpotMode.AddFunction(
                                                    "Logitonix.RightTile.TestPushSwitchFunction.SoftKey1",
                                                    AssignerRegularity.PerTileStripRegularity,
                                                    cr1Regular);
                                                fgHuiVpotMode.AddFunction(
                                                    "Logitonix.RightTile.TestPushSwitchFunction.SoftKey2",
                                                    AssignerRegularity.PerTileStripRegularity,
                                                    cr1Regular);
                                                fgHuiVpotMode.AddFunction(
                                                    "Logitonix.RightTile.TestPushSwitchFunction.SoftKey3",
                                                    AssignerRegularity.PerTileStripRegularity,
                                                    cr1Regular);
                                                fgHuiVpotMode.AddFunction(
                                                    "Logitonix.RightTile.TestPushSwitchFunction.SoftKey4",
                                                    AssignerRegularity.PerTileStripRegularity,
                                                    cr1Regular);
                                                fgHuiVpotMode.AddFunction(
                                                    "Logitonix.RightTile.TestPushSwitchFunction.SoftKey5",
                                                    AssignerRegularity.PerTileStripRegularity,
                                                    cr1Regular);
                                                fgHuiVpotMode.AddFunction("Logitonix.RightTile.TestPushSwitchFunction.Pan",
                                                    AssignerRegularity.PerTileStripRegularity, cr1Regular);
                                                fgHuiVpotMode.AddFunction(
                                                    "Logitonix.RightTile.TestPushSwitchFunction.Fine",
                                                    AssignerRegularity.PerTileStripRegularity,
                                                    cr1Regular);
                                                fgLayerOptionTile.AddFunctionGroup(fgHuiVpotMode);
                                            }

                                            {
                                                var groupName3d = $"SelectionModeTestFunctions";
                                                var groupId3d = fgs.ToFunctionGroupId(groupName3d);
                                                // The selection mode group holds NormClear, RecAll
                                                // and AutoZero, in that order, each bound to the
                                                // tile regular. It is attached after all three are
                                                // added.
                                                var fgSelectionMode = new FunctionGroup(groupId3d);
                                                fgSelectionMode.AddFunction(
                                                    "Logitonix.RightTile.TestPushSwitchFunction.NormClear",
                                                    AssignerRegularity.PerTileStripRegularity, cr1Regular);
                                                fgSelectionMode.AddFunction(
                                                    "Logitonix.RightTile.TestPushSwitchFunction.RecAll",
                                                    AssignerRegularity.PerTileStripRegularity, cr1Regular);
                                                fgSelectionMode.AddFunction(
                                                    "Logitonix.RightTile.TestPushSwitchFunction.AutoZero",
                                                    AssignerRegularity.PerTileStripRegularity, cr1Regular);
                                                fgLayerOptionTile.AddFunctionGroup(fgSelectionMode);
                                            }

                                            {
                                                var groupName10 = $"NavigationTestFunctions";
                                                var groupId10 = fgs.ToFunctionGroupId(groupName10);
                                                // The navigation group is attached before it is
                                                // filled. In call order it receives the encoder
                                                // child group, then seven functions of its own, then
                                                // the cursor child group.
                                                var fgNav = new FunctionGroup(groupId10);
                                                fgLayerOptionTile.AddFunctionGroup(fgNav);

                                                {
                                                    var groupName11 = $"NavigationEncoderTestFunctions";
                                                    var groupId11 = fgs.ToFunctionGroupId(groupName11);
                                                    // The encoder child holds two tile-wide functions,
                                                    // Encoder and Encoder.Touch. The same Encoder name
                                                    // and regular are also added to the LCD test-mode
                                                    // group, once per strip.
                                                    var fgNavEnc = new FunctionGroup(groupId11);
                                                    fgNav.AddFunctionGroup(fgNavEnc);

                                                    fgNavEnc.AddFunction("Logitonix.RightTile.TestPushSwitchFunction.Encoder",
                                                        AssignerRegularity.PerTileStripRegularity, cr1Regular);
                                                    fgNavEnc.AddFunction(
                                                        "Logitonix.RightTile.TestPushSwitchFunction.Encoder.Touch",
                                                        AssignerRegularity.PerTileStripRegularity, cr1Regular);
                                                    // fgNav's own functions, in call order, are
                                                    // Encoder.Switch twice, then Nav, Nudge, Focus,
                                                    // BankLeft and BankRight. All are bound to
                                                    // cr1Regular.
                                                    fgNav.AddFunction(
                                                        "Logitonix.RightTile.TestPushSwitchFunction.Encoder.Switch",
                                                        AssignerRegularity.PerTileStripRegularity, cr1Regular);
                                                    fgNav.AddFunction(
                                                        "Logitonix.RightTile.TestPushSwitchFunction.Encoder.Switch",
                                                        AssignerRegularity.PerTileStripRegularity, cr1Regular);
                                                    fgNav.AddFunction("Logitonix.RightTile.TestPushSwitchFunction.Nav",
                                                        AssignerRegularity.PerTileStripRegularity, cr1Regular);
                                                    fgNav.AddFunction("Logitonix.RightTile.TestPushSwitchFunction.Nudge",
                                                        AssignerRegularity.PerTileStripRegularity, cr1Regular);
                                                    fgNav.AddFunction("Logitonix.RightTile.TestPushSwitchFunction.Focus",
                                                        AssignerRegularity.PerTileStripRegularity, cr1Regular);
                                                    fgNav.AddFunction(
                                                        "Logitonix.RightTile.TestPushSwitchFunction.BankLeft",
                                                        AssignerRegularity.PerTileStripRegularity, cr1Regular);
                                                    fgNav.AddFunction(
                                                        "Logitonix.RightTile.TestPushSwitchFunction.BankRight",
                                                        AssignerRegularity.PerTileStripRegularity, cr1Regular);

                                                    {
                                                        var groupName12c = $"NavigationCursorTestFunctions";
                                                        var groupId12c = fgs.ToFunctionGroupId(groupName12c);
                                                        // The cursor group gets the Ok switch first, then
                                                        // the arrows group as a child.
                                                        var fgNavCursor = new FunctionGroup(groupId12c);
                                                        fgNav.AddFunctionGroup(fgNavCursor);
                                                        fgNavCursor.AddFunction("Logitonix.RightTile.TestPushSwitchFunction.Ok",
                                                            AssignerRegularity.PerTileStripRegularity, cr1Regular);

                                                        {
                                                            var groupName12 = $"NavigationCursorArrowTestFunctions";
                                                            var groupId12 = fgs.ToFunctionGroupId(groupName12);
                                                            // The arrows group holds Up, Down, Left and Right,
                                                            // in that order, each a right-tile switch bound to
                                                            // cr1Regular.
                                                            var fgNavCursorArrows = new FunctionGroup(groupId12);
                                                            fgNavCursor.AddFunctionGroup(fgNavCursorArrows);

                                                            fgNavCursorArrows.AddFunction(
                                                                "Logitonix.RightTile.TestPushSwitchFunction.Up",
                                                                AssignerRegularity.PerTileStripRegularity,
                                                                cr1Regular);
                                                            fgNavCursorArrows.AddFunction(
                                                                "Logitonix.RightTile.TestPushSwitchFunction.Down",
                                                                AssignerRegularity.PerTileStripRegularity,
                                                                cr1Regular);
                                                            fgNavCursorArrows.AddFunction(
                                                                "Logitonix.RightTile.TestPushSwitchFunction.Left",
                                                                AssignerRegularity.PerTileStripRegularity,
                                                                cr1Regular);
                                                            fgNavCursorArrows.AddFunction(
                                                                "Logitonix.RightTile.TestPushSwitchFunction.Right",
                                                                AssignerRegularity.PerTileStripRegularity,
                                                                cr1Regular);

                                                            // AddBlankFunctionGroup is the last call made on
                                                            // fgLayerOptionTile in this method. It comes after
                                                            // the navigation group in call order.
                                                            fgLayerOptionTile.AddBlankFunctionGroup();

                                                            {
                                                                var groupName1a = $"ControlRoomPortTileTestFunctions";
                                                                var groupId1a = fgs.ToFunctionGroupId(groupName1a);
                                                                // The port tile group is attached to fgLayerTile,
                                                                // not to fgLayerOptionTile. Despite how deeply it is
                                                                // nested, it is a sibling of the option tile group,
                                                                // and its only child is the strip switch group
                                                                // attached at the end of the innermost block.
                                                                var fgControlRoomPortTile = new FunctionGroup(
                                                                    groupId1a);
                                                                fgLayerTile.AddFunctionGroup(fgControlRoomPortTile);

                                                                {
                                                                    var groupName4b = $"TileStripSwitchTestFunctions";
                                                                    var groupId4b = fgs.ToFunctionGroupId(groupName4b);
                                                                    // fgStripSwitch has one child, the selection-mode
                                                                    // group below. That child in turn holds three
                                                                    // per-strip groups in call order: select, mute and
                                                                    // solo.
                                                                    var fgStripSwitch = new FunctionGroup(
                                                                        groupId4b);
                                                                    {
                                                                        var groupName4bSub1 =
                                                                            $"TileStripSelectionModeSwitchTestFunctions";
                                                                        var groupId4bSub1 =
                                                                            fgs.ToFunctionGroupId(groupName4bSub1);
                                                                        var fgStripSelectionModeSub1 =
                                                                            new FunctionGroup(groupId4bSub1);
                                                                        fgStripSwitch.AddFunctionGroup(
                                                                            fgStripSelectionModeSub1);

                                                                        {
                                                                            // groupName7 and groupId7 were already declared in
                                                                            // the fader block. Declaring them again is legal
                                                                            // only because that block's scope closed before this
                                                                            // one opens.
                                                                            var groupName7 =
                                                                                $"StripSelectionSwitchesTestFunctions";
                                                                            var groupId7 =
                                                                                fgs.ToFunctionGroupId(groupName7);
                                                                            var fgStripSelectSw =
                                                                                new FunctionGroup(groupId7);
                                                                            // The foreach has no braces, so only the single
                                                                            // AddFunction call repeats. The group ends with
                                                                            // exactly one select switch per strip regular, in
                                                                            // the order GetPerStripRegularsForNucleusXTile
                                                                            // returns them.
                                                                            foreach (var subRegular in RegularityUtils
                                                                                .GetPerStripRegularsForNucleusXTile(
                                                                                    cr1Regular))
                                                                                fgStripSelectSw.AddFunction(
                                                                                    "Logitonix.DisplayTile.TestPushSwitchFunction.SelectSwitch",
                                                                                    AssignerRegularity.SubRegular,
                                                                                    subRegular);
                                                                            // The select group is the first child of the
                                                                            // selection-mode group and is attached after its
                                                                            // loop completes.
                                                                            fgStripSelectionModeSub1.AddFunctionGroup(
                                                                                fgStripSelectSw);

                                                                            {
                                                                                var groupName8d =
                                                                                    $"StripMuteSwitchesTestFunctions";
                                                                                var groupId8d =
                                                                                    fgs.ToFunctionGroupId(groupName8d);
                                                                                var fgStripMuteSw = new FunctionGroup(
                                                                                    groupId8d);
                                                                                // The mute group follows the same pattern, one
                                                                                // CutSwitch entry per strip bound to that strip's
                                                                                // regular. It is attached as the second child of the
                                                                                // selection-mode group.
                                                                                foreach (var subRegular in
                                                                                    RegularityUtils
                                                                                        .GetPerStripRegularsForNucleusXTile(
                                                                                            cr1Regular))
                                                                                    fgStripMuteSw.AddFunction(
                                                                                        "Logitonix.DisplayTile.TestPushSwitchFunction.CutSwitch",
                                                                                        AssignerRegularity.SubRegular,
                                                                                        subRegular);
                                                                                fgStripSelectionModeSub1
                                                                                    .AddFunctionGroup(fgStripMuteSw);

                                                                                {
                                                                                    var groupName9d =
                                                                                        $"StripSoloSwitchesTestFunctions";
                                                                                    var groupId9d = fgs
                                                                                        .ToFunctionGroupId(
                                                                                            groupName9d);
                                                                                    var fgStripSoloSw =
                                                                                        new FunctionGroup(
                                                                                            groupId9d);
                                                                                    // The solo group adds one SoloSwitch per strip and
                                                                                    // becomes the third child. All three strip groups
                                                                                    // therefore have the same length, equal to the strip
                                                                                    // count.
                                                                                    foreach (var subRegular in
                                                                                        RegularityUtils
                                                                                            .GetPerStripRegularsForNucleusXTile(
                                                                                                cr1Regular))
                                                                                        fgStripSoloSw.AddFunction(
                                                                                            "Logitonix.DisplayTile.TestPushSwitchFunction.SoloSwitch",
                                                                                            AssignerRegularity.SubRegular,
                                                                                            subRegular);
                                                                                    fgStripSelectionModeSub1
                                                                                        .AddFunctionGroup(
                                                                                            fgStripSoloSw);

                                                                                    // fgStripSwitch is attached to the port tile group
                                                                                    // only here, after its whole subtree of
                                                                                    // selection-mode, select, mute and solo groups has
                                                                                    // been built.
                                                                                    fgControlRoomPortTile.AddFunctionGroup(
                                                                                        fgStripSwitch);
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
