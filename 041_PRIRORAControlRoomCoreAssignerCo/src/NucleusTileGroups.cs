/*
 * Builds the tree of named control groups and function groups for each encoder tile, keyed by
 * regularity values. BuildControlGroups and BuildFunctionGroups are the GroupBuilder overrides
 * that drive everything else. Each first runs passes that create shared or fixed-assignment
 * groups, then loops over the tile specifiers and nests groups under a layer level. On the control
 * side, each tile gets a LayerOption branch and a Port branch. On the function side, each layer
 * regular gets a port group keyed by a MIDI port number, plus one group for each DAW-based layer
 * option.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.DawControlAssigner;
using PRIRORA.NetworkTypes;
using Options;
using PRIRORA.Severity;
using System.Diagnostics;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    /// <summary>
    /// Control groups and function groups for the Logitonix tile
    /// </summary>
    public partial class NucleusTileGroups : GroupBuilder
    {
        /// <summary>
        /// Layer regularity; its AllRegulars() drives the per-layer loop, and it is an input to the
        /// MIDI port number calculation.
        /// </summary>
        private const AssignerRegularity LayerRegularity = AssignerRegularity.PerUf8Layer;
        /// <summary>
        /// Outer regularity: every per-tile loop enumerates specifiers of this kind, and every
        /// group made by the helpers is tagged with it and the tile's regular.
        /// </summary>
        private const AssignerRegularity TileRegularity = AssignerRegularity.PerEncoderTile;
        /// <summary>
        /// Port function groups use this regularity, with the MIDI port number as their regular
        /// rather than the tile regular.
        /// </summary>
        private const AssignerRegularity PerDawPortRegularity = AssignerRegularity.PerEncoderTileDawPortPair;
        private const AssignerRegularity DefaultFunctionGroupRegularity = AssignerRegularity.PerEncoderTileDawPortPair;

        #region Fields

        /// <summary>
        /// These four are static, so a single value is shared by every NucleusTileGroups instance
        /// rather than held per builder.
        /// </summary>
        private static FunctionGroup s_nonTestModeTileTestLcdFunctionGroup;
        private static FunctionGroup s_priroraModeHuiNavigationCursorArrowFunctionGroup;
        private static FunctionGroup s_blankEncodersStripsFunctionGroup;
        private static FunctionGroup s_mouseScrollEncoderFunctionGroup;

        #endregion

        #region GroupBuilder

        /// <inheritdoc />
        protected override void BuildControlGroups()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "BuildControlGroups called.");

            // These three passes each loop over the tile specifiers on their own, so every tile's
            // fixed and shared control groups are created before the per-tile layer tree below.
            BuildPermanentlyAssignedOneToOneAssignmentControlGroups();
            BuildOneToOneAssignmentControlGroups();
            BuildSharedGlobalAssignmentControlGroups();

            // One iteration per tile specifier; sp.Regular identifies the tile and is handed to
            // every helper, so all groups built in one pass carry the same tile regular.
            foreach(var sp in GetControlGroupSpecifiers(TileRegularity))
            {
                // =========================================== Control.LogitonixTile
                var tileCtrlGroup = new ControlGroup(sp.ToControlGroupId(@"LogitonixTile.Controls"));
                var tileRegular = sp.Regular;

                // ------------------- Specific to Layer -------------------
                var layerCtrlGroup = new ControlGroup(sp.ToControlGroupId(@"LogitonixTile.Controls.Layer"));
                // The layer group is the common parent of both the layer-option branch and the
                // port branch added further down.
                tileCtrlGroup.AddControlGroup(layerCtrlGroup);

                // ============== Variations according to LayerOptions ==============
                var layerOptionCtrlGroup = new ControlGroup(sp.ToControlGroupId(@"LogitonixTile.Controls.Layer.LayerOption"));
                layerCtrlGroup.AddControlGroup(layerOptionCtrlGroup);

                // Each helper creates its own subgroups under layerOptionCtrlGroup, tagged with
                // TileRegularity and tileRegular.
                BuildGlobalLayerOptionControlGroups(layerOptionCtrlGroup, tileRegular);
                BuildSideZonesControlGroups(layerOptionCtrlGroup, tileRegular);
                BuildCentralZoneLayerOptionControlGroups(layerOptionCtrlGroup, tileRegular);
                BuildVpotModeControlGroups(layerOptionCtrlGroup, tileRegular);
                BuildSelectionModeControlGroups(layerOptionCtrlGroup, tileRegular);
                BuildNavigationZoneControlGroups(layerOptionCtrlGroup, tileRegular);
                BuildPerTileLcdControlGroups(layerOptionCtrlGroup, tileRegular);

                // ============== Daw Port ==============
                var portCtrlGroup = new ControlGroup(sp.ToControlGroupId(@"LogitonixTile.Controls.Port"));
                // The port branch is a sibling of the layer-option branch, not a child of it; it
                // holds only the per-strip switch groups.
                layerCtrlGroup.AddControlGroup(portCtrlGroup);

                BuildCentralZonePortControlGroups(portCtrlGroup, tileRegular);
            }
        }

        /// <inheritdoc />
        protected override void BuildFunctionGroups()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "BuildFunctionGroups called.");

            // The shared function-group passes and the test groups are built once, before the
            // per-tile loop, mirroring the order used in BuildControlGroups.
            BuildPermanentlyAssignedOneToOneAssignmentFunctionGroups();
            BuildOneToOneAssignmentFunctionGroups();
            BuildSharedGlobalAssignmentFunctionGroups();
            BuildTestFunctionGroups();

            foreach(var sp in GetFunctionGroupSpecifiers(TileRegularity))
            {
                // ===================================== Function.LogitonixTile
                var tileFunctionGroup = new FunctionGroup(sp.ToFunctionGroupId(@"LogitonixTile.Functions"));
                var tileRegular = sp.Regular;

                // ------------------- Specific to Layer -------------------
                tileFunctionGroup.AddBlankFunctionGroup(@"LayerSwap");

                // The loop runs once per layer regular, so each tile gets one layer function
                // group, one port group and a full set of layer-option groups for each layer.
                foreach(var layerRegular in LayerRegularity.AllRegulars())
                {
                    // The port number is derived from the tile and layer regulars together. Each
                    // tile/layer pair therefore addresses its own DAW port, and the same number is
                    // passed to every port-dependent builder below.
                    var midiPortNum = UfUtils.GetMidiPortNumber(tileRegular, layerRegular, LayerRegularity,
                            TileRegularity);

                    // =================== Layer group
                    var layerFunctionGroup
                        = new FunctionGroup(sp.ToFunctionGroupId(@"LogitonixTile.Functions"
                                                                 + UfUtils.LayerString(layerRegular)));

                    // Each layer group gets its own blank LayerOptionSwap group, one level below
                    // the tile's LayerSwap group.
                    layerFunctionGroup.AddBlankFunctionGroup(@"LayerOptionSwap");

                    // =================== Port group
                    var portFunctionGroup = new FunctionGroup(@"LogitonixTile.Functions.Port",
                            PerDawPortRegularity, midiPortNum);
                    layerFunctionGroup.AddFunctionGroup(portFunctionGroup);

                    // Port-level functions are built once per layer, outside the layer-option
                    // loop, so they do not vary with the layer option.
                    BuildCentralZonePortFunctionGroups(portFunctionGroup, midiPortNum);

                    // =================== Layer Option group
                    foreach(var layerOption in LayerOptionEx.AllValidDawBasedLayerOptions)
                    {
                        // The id combines the layer and the layer option, so each (layer, option)
                        // pair gets a distinct group under the same tile specifier.
                        var layerOptionFunctionGroup
                            = new FunctionGroup(sp.ToFunctionGroupId(@"LogitonixTile.Functions"
                                                                     + UfUtils.LayerLayerOptionString(layerRegular,
                                                                         layerOption)));

                        // Only the global builder gets no port number; it is keyed by tile, layer
                        // and option alone.
                        BuildGlobalLayerOptionFunctionGroups(layerOptionFunctionGroup, tileRegular, layerRegular,
                            layerOption);
                        BuildSideZonesFunctionGroups(layerOptionFunctionGroup, tileRegular, layerRegular, layerOption,
                            midiPortNum);
                        BuildCentralZoneLayerOptionFunctionGroups(layerOptionFunctionGroup, tileRegular, layerRegular,
                            layerOption,
                            midiPortNum);
                        // These three builders take no tile or layer regular of their own; they
                        // are distinguished only by the layer option and the port number.
                        BuildVpotModeFunctionGroups(layerOptionFunctionGroup, layerOption, midiPortNum);
                        BuildSelectionModeFunctionGroups(layerOptionFunctionGroup, layerOption, midiPortNum);
                        BuildNavigationZoneFunctionGroups(layerOptionFunctionGroup, layerRegular, layerOption,
                            midiPortNum);
                        BuildLcdFunctionGroups(layerOptionFunctionGroup, layerRegular, layerOption,
                            midiPortNum);
                    }
                }
            }
        }

        #endregion

        #region Permanently Assigned

        /// <summary>
        /// Per tile, these four controls form a fixed group: two left-tile ControlRoom switches and
        /// two display-tile controls.
        /// </summary>
        private void BuildPermanentlyAssignedOneToOneAssignmentControlGroups()
        {
            foreach(var sp in GetControlGroupSpecifiers(TileRegularity))
            {
                // ===== Control.PermanentlyAssignedOneToOne.LogitonixTile
                var ctrlGroup
                    = new ControlGroup(sp.ToControlGroupId(@"LogitonixTile.PermanentlyAssignedOneToOne.Controls"));

                ctrlGroup.AddControl(@"Logitonix.LeftTile.ControlRoom.Switch");
                ctrlGroup.AddControl(@"Logitonix.DisplayTile.Display.IdentifyTile");
                ctrlGroup.AddControl(@"Logitonix.LeftTile.ControlRoom.Switch.PH");
                ctrlGroup.AddControl(@"Logitonix.DisplayTile.Display.LayerOption");
            }
        }

        #endregion

        #region One to One Assignment

        /// <summary>
        /// Per tile, the group holds three Quick switches plus one TopSwitch control for each strip
        /// on that tile.
        /// </summary>
        private void BuildOneToOneAssignmentControlGroups()
        {
            foreach(var sp in GetControlGroupSpecifiers(TileRegularity))
            {
                // ===== Control.OneToOneAssignment.LogitonixTile
                var ctrlGroup = new ControlGroup(sp.ToControlGroupId(@"LogitonixTile.OneToOne.Controls"));

                ctrlGroup.AddControl(@"Logitonix.LeftTile.Quick1.Switch");
                ctrlGroup.AddControl(@"Logitonix.LeftTile.Quick2.Switch");
                ctrlGroup.AddControl(@"Logitonix.LeftTile.Quick3.Switch");

                // Strip regulars come from the tile regular. Each control is registered with
                // PerStripUf and that strip number, with 0 as the last argument, so a tile with N
                // strips adds N TopSwitch entries.
                foreach(var stripNum in RegularityUtils.GetPerStripRegularsForNucleusXTile(sp.Regular))
                {
                    ctrlGroup.AddControl(@"Logitonix.DisplayTile.Strip.TopSwitch",
                        AssignerRegularity.PerStripUf, stripNum, 0);
                }
            }
        }

        #endregion

        #region Shared Global Control Groups

        /// <summary>
        /// One SharedGlobal control group is created per tile, and the three builders below hang
        /// their subgroups off it.
        /// </summary>
        private void BuildSharedGlobalAssignmentControlGroups()
        {
            foreach(var sp in GetControlGroupSpecifiers(TileRegularity))
            {
                var tileRegular = sp.Regular;

                // ================== LogitonixTile.SharedGlobal.Controls ==================
                var hsGroup = new ControlGroup(sp.ToControlGroupId(@"LogitonixTile.SharedGlobal.Controls"));

                BuildGlobalTileControlGroups(hsGroup, tileRegular);
                BuildHelperFunctionControlGroups(hsGroup, tileRegular);
                BuildTileTestModeLcdControlGroups(hsGroup, tileRegular);
            }
        }

        /// <summary>
        /// The global tile group nests the three Layer switches in their own subgroup, and it holds
        /// the screen-saver state control directly.
        /// </summary>
        private void BuildGlobalTileControlGroups(ControlGroup parentCtrlGroup, int tileRegular)
        {
            var tileGroup = new ControlGroup(@"LogitonixTile.Controls.Global", TileRegularity, tileRegular);
            parentCtrlGroup.AddControlGroup(tileGroup);

            var layerGroup = new ControlGroup(@"ControlRoomLayerSwitchControls", TileRegularity, tileRegular);
            layerGroup.AddControl(@"Logitonix.LeftTile.Layer1.Switch");
            layerGroup.AddControl(@"Logitonix.LeftTile.Layer2.Switch");
            layerGroup.AddControl(@"Logitonix.LeftTile.Layer3.Switch");
            tileGroup.AddControlGroup(layerGroup);

            tileGroup.AddControl(@"Logitonix.DisplayTile.Display.ScreenSaverActive");
        }

        /// <summary>
        /// The central zone is split into faders, encoders, foot switches and soft-key switches,
        /// each built as a separate subgroup of the same layer-option group.
        /// </summary>
        private void BuildCentralZoneLayerOptionControlGroups(ControlGroup ctrlGroup, int tileRegular)
        {
            BuildPerTileFaderControlGroups(ctrlGroup, tileRegular);
            BuildPerTileEncoderControlGroups(ctrlGroup, tileRegular);
            BuildPerTileFootSwitchControlGroups(ctrlGroup, tileRegular);
            BuildPerTileSoftKeySwitchControlGroups(ctrlGroup, tileRegular);
        }

        /// <summary>
        /// Only the strip switches live under the port branch; the other central-zone controls
        /// belong to the layer-option branch.
        /// </summary>
        private void BuildCentralZonePortControlGroups(ControlGroup ctrlGroup, int tileRegular)
        {
            BuildPerTileSwitchControlGroups(ctrlGroup, tileRegular);
        }

        /// <summary>
        /// Holds the fine-adjust trigger in its own subgroup under the layer-option group.
        /// </summary>
        private void BuildGlobalLayerOptionControlGroups(ControlGroup ctrlGroup, int tileRegular)
        {
            var globalCtrlGroup = new ControlGroup(@"GlobalLayerOptionControls", TileRegularity, tileRegular);
            ctrlGroup.AddControlGroup(globalCtrlGroup);

            globalCtrlGroup.AddControl(@"Logitonix.Tile.FineAdjustTrigger");
        }

        /// <summary>
        /// Builds three sibling subgroups: quick-view key colour adapters, automation-mode switches
        /// and send/plugin controls. Each is fully populated before it is attached to ctrlGroup.
        /// </summary>
        private void BuildSideZonesControlGroups(ControlGroup ctrlGroup, int tileRegular)
        {
            var quickViewGroup = new ControlGroup(@"QuickViewSwitchControls", TileRegularity, tileRegular);
            // Each of the three view-key adapters contributes a StraightThrough and a Colour
            // control, so this group holds six controls.
            quickViewGroup.AddControl(@"Uf8ViewKeyColourAdapter1.StraightThrough");
            quickViewGroup.AddControl(@"Uf8ViewKeyColourAdapter1.Colour");
            quickViewGroup.AddControl(@"Uf8ViewKeyColourAdapter2.StraightThrough");
            quickViewGroup.AddControl(@"Uf8ViewKeyColourAdapter2.Colour");
            quickViewGroup.AddControl(@"Uf8ViewKeyColourAdapter3.StraightThrough");
            quickViewGroup.AddControl(@"Uf8ViewKeyColourAdapter3.Colour");
            ctrlGroup.AddControlGroup(quickViewGroup);

            // The six automation-mode switches sit in an inner subgroup, and only the outer
            // AutomationModeControls group is attached to the parent.
            var automationGroup = new ControlGroup(@"AutomationModeControls", TileRegularity, tileRegular);
            var automationSwitchGroup = new ControlGroup(@"AutomationModeSwitchControls", TileRegularity, tileRegular);
            automationSwitchGroup.AddControl(@"Logitonix.LeftTile.AutomationOff.Switch");
            automationSwitchGroup.AddControl(@"Logitonix.LeftTile.AutomationRead.Switch");
            automationSwitchGroup.AddControl(@"Logitonix.LeftTile.AutomationWrite.Switch");
            automationSwitchGroup.AddControl(@"Logitonix.LeftTile.AutomationTrim.Switch");
            automationSwitchGroup.AddControl(@"Logitonix.LeftTile.AutomationLatch.Switch");
            automationSwitchGroup.AddControl(@"Logitonix.LeftTile.AutomationTouch.Switch");
            automationGroup.AddControlGroup(automationSwitchGroup);
            ctrlGroup.AddControlGroup(automationGroup);

            // The plugin group nests the eight numbered Plugin switches and the paging switches as
            // subgroups. The Plugin and Channel switches sit directly in it.
            var pluginGroup = new ControlGroup(@"SendPluginControls", TileRegularity, tileRegular);
            var pluginNumGroup = new ControlGroup(@"SendPluginNumberControls", TileRegularity, tileRegular);
            pluginNumGroup.AddControl(@"Logitonix.LeftTile.Plugin1.Switch");
            pluginNumGroup.AddControl(@"Logitonix.LeftTile.Plugin2.Switch");
            pluginNumGroup.AddControl(@"Logitonix.LeftTile.Plugin3.Switch");
            pluginNumGroup.AddControl(@"Logitonix.LeftTile.Plugin4.Switch");
            pluginNumGroup.AddControl(@"Logitonix.LeftTile.Plugin5.Switch");
            pluginNumGroup.AddControl(@"Logitonix.LeftTile.Plugin6.Switch");
            pluginNumGroup.AddControl(@"Logitonix.LeftTile.Plugin7.Switch");
            pluginNumGroup.AddControl(@"Logitonix.LeftTile.Plugin8.Switch");
            pluginGroup.AddControlGroup(pluginNumGroup);
            pluginGroup.AddControl(@"Logitonix.LeftTile.Plugin.Switch");
            pluginGroup.AddControl(@"Logitonix.LeftTile.Channel.Switch");

            var pluginPageGroup = new ControlGroup(@"SendPluginPagingControls", TileRegularity, tileRegular);
            pluginPageGroup.AddControl(@"Logitonix.LeftTile.PageLeft.Switch");
            pluginPageGroup.AddControl(@"Logitonix.LeftTile.PageRight.Switch");
            pluginPageGroup.AddControl(@"Logitonix.LeftTile.Flip.Switch");
            pluginGroup.AddControlGroup(pluginPageGroup);
            ctrlGroup.AddControlGroup(pluginGroup);
        }

        /// <summary>
        /// The VPot switch, five soft keys, Pan and Fine switches make up eight controls in a
        /// single flat group.
        /// </summary>
        private void BuildVpotModeControlGroups(ControlGroup ctrlGroup, int tileRegular)
        {
            var vpotModeGroup = new ControlGroup(@"VPotModeControls", TileRegularity, tileRegular);
            vpotModeGroup.AddControl(@"Logitonix.RightTile.VPot.Switch");
            vpotModeGroup.AddControl(@"Logitonix.RightTile.SoftKey1.Switch");
            vpotModeGroup.AddControl(@"Logitonix.RightTile.SoftKey2.Switch");
            vpotModeGroup.AddControl(@"Logitonix.RightTile.SoftKey3.Switch");
            vpotModeGroup.AddControl(@"Logitonix.RightTile.SoftKey4.Switch");
            vpotModeGroup.AddControl(@"Logitonix.RightTile.SoftKey5.Switch");
            vpotModeGroup.AddControl(@"Logitonix.RightTile.Pan.Switch");
            vpotModeGroup.AddControl(@"Logitonix.RightTile.Fine.Switch");
            ctrlGroup.AddControlGroup(vpotModeGroup);
        }

        /// <summary>
        /// The three selection-mode switches form one flat group per tile.
        /// </summary>
        private void BuildSelectionModeControlGroups(ControlGroup ctrlGroup, int tileRegular)
        {
            var selectModeGroup = new ControlGroup(@"SelectionModeControls", TileRegularity, tileRegular);
            selectModeGroup.AddControl(@"Logitonix.RightTile.NormClear.Switch");
            selectModeGroup.AddControl(@"Logitonix.RightTile.RecAll.Switch");
            selectModeGroup.AddControl(@"Logitonix.RightTile.AutoZero.Switch");
            ctrlGroup.AddControlGroup(selectModeGroup);
        }

        /// <summary>
        /// Builds nested groups: navigation holds an encoder subgroup (position and touch) and the
        /// encoder and navigation switches. Its cursor subgroup holds Ok and an arrow subgroup with
        /// four directions.
        /// </summary>
        private void BuildNavigationZoneControlGroups(ControlGroup ctrlGroup, int tileRegular)
        {
            var navGroup = new ControlGroup(@"NavigationControls", TileRegularity, tileRegular);
            var encoderGroup = new ControlGroup(@"NavigationEncoderControls", TileRegularity, tileRegular);
            navGroup.AddControlGroup(encoderGroup);
            encoderGroup.AddControl(@"Logitonix.RightTile.Encoder.Position");
            encoderGroup.AddControl(@"Logitonix.RightTile.Encoder.Touch");
            navGroup.AddControl(@"Logitonix.RightTile.Encoder.Switch");
            navGroup.AddControl(@"Logitonix.RightTile.Encoder.Switch.PH");
            navGroup.AddControl(@"Logitonix.RightTile.Nav.Switch");
            navGroup.AddControl(@"Logitonix.RightTile.Nudge.Switch");
            navGroup.AddControl(@"Logitonix.RightTile.Focus.Switch");
            navGroup.AddControl(@"Logitonix.RightTile.BankLeft.Switch");
            navGroup.AddControl(@"Logitonix.RightTile.BankRight.Switch");

            var cursorGroup = new ControlGroup(@"NavigationCursorControls", TileRegularity, tileRegular);
            navGroup.AddControlGroup(cursorGroup);

            cursorGroup.AddControl(@"Logitonix.RightTile.Ok.Switch");
            var cursorArrowGroup = new ControlGroup(@"NavigationCursorArrowControls", TileRegularity, tileRegular);
            cursorGroup.AddControlGroup(cursorArrowGroup);
            cursorArrowGroup.AddControl(@"Logitonix.RightTile.Up.Switch");
            cursorArrowGroup.AddControl(@"Logitonix.RightTile.Down.Switch");
            cursorArrowGroup.AddControl(@"Logitonix.RightTile.Left.Switch");
            cursorArrowGroup.AddControl(@"Logitonix.RightTile.Right.Switch");
            // navGroup is attached to the parent only after all its subgroups and controls have
            // been added.
            ctrlGroup.AddControlGroup(navGroup);
        }

        /// <summary>
        /// Builds one SelectionMode subgroup containing three per-strip switch lists: select, cut
        /// and solo. Each list is registered with PerStripUf and the strip number from the tile's
        /// strip regulars.
        /// </summary>
        private void BuildPerTileSwitchControlGroups(ControlGroup ctrlGroup, int tileRegular)
        {
            var switchGroup = new ControlGroup(@"TileStripSwitchControls", TileRegularity, tileRegular);

            var selectionModeGroup
                = new ControlGroup(@"TileStripSwitchControls.SelectionMode", TileRegularity, tileRegular);
            switchGroup.AddControlGroup(selectionModeGroup);
            var stripSelectGroup = new ControlGroup(@"StripSelectionSwitches", TileRegularity, tileRegular);

            // The strip regulars are fetched again for each list; with N strips on the tile, each
            // of the three lists gets N controls, 3N in all.
            foreach(var stripNum in RegularityUtils.GetPerStripRegularsForNucleusXTile(tileRegular))
            {
                stripSelectGroup.AddControl(@"Logitonix.DisplayTile.Strip.SelectSwitch",
                    AssignerRegularity.PerStripUf, stripNum, 0);
            }

            selectionModeGroup.AddControlGroup(stripSelectGroup);

            // The mute group is filled with the CutSwitch control of each strip.
            var stripMuteGroup = new ControlGroup(@"StripMuteSwitches", TileRegularity, tileRegular);

            foreach(var stripNum in RegularityUtils.GetPerStripRegularsForNucleusXTile(tileRegular))
            {
                stripMuteGroup.AddControl(@"Logitonix.DisplayTile.Strip.CutSwitch",
                    AssignerRegularity.PerStripUf, stripNum, 0);
            }

            selectionModeGroup.AddControlGroup(stripMuteGroup);

            var stripSoloGroup = new ControlGroup(@"StripSoloSwitches", TileRegularity, tileRegular);

            foreach(var stripNum in RegularityUtils.GetPerStripRegularsForNucleusXTile(tileRegular))
            {
                stripSoloGroup.AddControl(@"Logitonix.DisplayTile.Strip.SoloSwitch",
                    AssignerRegularity.PerStripUf, stripNum, 0);
            }

            selectionModeGroup.AddControlGroup(stripSoloGroup);
            // The parent receives only the outer TileStripSwitchControls group; the strip lists
            // reach it through the SelectionMode subgroup.
            ctrlGroup.AddControlGroup(switchGroup);
        }

        /// <summary>
        /// For every strip on the tile, this adds the fader touch and position controls, and the
        /// backstop control when the option is set.
        /// </summary>
        private void BuildPerTileFaderControlGroups(ControlGroup ctrlGroup, int tileRegular)
        {
            // ------------------- Faders -------------------
            var fadersCtrlGroup = new ControlGroup(@"TileFaderControls", TileRegularity, tileRegular);

            foreach(var stripNum in RegularityUtils.GetPerStripRegularsForNucleusXTile(tileRegular))
            {
                fadersCtrlGroup.AddControl(@"Logitonix.EncoderTile.Strip.Fader.Touch",
                    AssignerRegularity.PerStripUf, stripNum, 0);

                fadersCtrlGroup.AddControl(@"Logitonix.EncoderTile.Strip.Fader.Position",
                    AssignerRegularity.PerStripUf, stripNum, 0);

                // The option is read while the groups are built, so a tile with N strips gets 3N
                // fader controls when HasBackstopPfl is true and 2N when it is false.
                if(Options.Options.HasBackstopPfl)
                    fadersCtrlGroup.AddControl(@"Logitonix.EncoderTile.Strip.Fader.Backstop",
                        AssignerRegularity.PerStripUf, stripNum, 0);
            }

            // The fader group is attached after the strip loop, so it already holds every strip's
            // controls when added.
            ctrlGroup.AddControlGroup(fadersCtrlGroup);
        }

        #endregion
    }
}
