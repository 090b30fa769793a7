namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using PRIRORA.AssignerGroups;
    using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;
    using PRIRORA.ControlRoomCore.Daw;
    using PRIRORA.NetworkTypes;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Provides the NucleusX Tile AssignerConfig groups.
    /// </summary>
    public partial class NucleusTileGroups : GroupBuilder
    {
        /// <summary>
        /// Builds a new control group per tile for encoder controls.
        /// </summary>
        /// <param name="ctrlGroup">The parent control group to which the per tile groups will be added.</param>
        /// <param name="tileRegular">The tile regularity.</param>
        private void BuildPerTileEncoderControlGroups(ControlGroup ctrlGroup, int tileRegular)
        {
            ControlGroup tileEncoderControlGroup = new ControlGroup("TileEncoderControls", AssignerRegularity.LogitonixTileRegularity, tileRegular);

            ctrlGroup.AddControlGroup(tileEncoderControlGroup);

            ControlGroup tileSubGroup = new ControlGroup("TileEncoderControls.SubGroup", AssignerRegularity.LogitonixTileRegularity, tileRegular);

            tileEncoderControlGroup.AddControlGroup(tileSubGroup);

            ControlGroup stripControlGroup = new ControlGroup("TileEncoderControls.Strips", AssignerRegularity.LogitonixTileRegularity, tileRegular);

            tileSubGroup.AddControlGroup(stripControlGroup);

            // The strip regulars are fetched per tile. An empty result leaves the strips group
            // present but with no controls.
            List<int> perStripRegulars = RegularityUtils.GetPerStripRegularsForNucleusXTile(tileRegular).ToList();

            foreach (int perStripRegular in perStripRegulars)
            {
                // Each strip gets the same four controls, told apart only by the per-strip
                // regular. Three come from the encoder tile and one from the display tile's low
                // bar value.
                stripControlGroup.AddControl("Logitonix.EncoderTile.Strip.Encoder.Switch", AssignerRegularity.PerTileStripRegularity, perStripRegular);
                stripControlGroup.AddControl("Logitonix.EncoderTile.Strip.Encoder.Position", AssignerRegularity.PerTileStripRegularity, perStripRegular);
                stripControlGroup.AddControl("Logitonix.EncoderTile.Strip.Encoder.Touch", AssignerRegularity.PerTileStripRegularity, perStripRegular);
                stripControlGroup.AddControl("Logitonix.DisplayTile.Strip.Display.LowBarValue", AssignerRegularity.PerTileStripRegularity, perStripRegular);
            }
        }

        /// <summary>
        /// Builds a new control group per tile for foot switch controls.
        /// </summary>
        /// <param name="ctrlGroup">The parent control group to which the per tile groups will be added.</param>
        /// <param name="tileRegular">The tile regularity.</param>
        private void BuildPerTileFootSwitchControlGroups(ControlGroup ctrlGroup, int tileRegular)
        {
            ControlGroup tileControlGroup = new ControlGroup("TileFootSwitchControls", AssignerRegularity.LogitonixTileRegularity, tileRegular);

            // Both foot switches take the tile regular itself, not a per-strip regular. There is
            // one pair per tile.
            tileControlGroup.AddControl("Logitonix.EncoderTile.FootSwitchA", AssignerRegularity.LogitonixTileRegularity, tileRegular);
            tileControlGroup.AddControl("Logitonix.EncoderTile.FootSwitchB", AssignerRegularity.LogitonixTileRegularity, tileRegular);

            ctrlGroup.AddControlGroup(tileControlGroup);
        }

        /// <summary>
        /// Builds a new control group per tile for soft key switch controls.
        /// </summary>
        /// <param name="parentCtrlGroup">The parent control group to which the per tile groups will be added.</param>
        /// <param name="tileRegular">The tile regularity.</param>
        private void BuildPerTileSoftKeySwitchControlGroups(ControlGroup parentCtrlGroup, int tileRegular)
        {
            ControlGroup tileControlGroup = new ControlGroup("TileSoftKeyControls", AssignerRegularity.LogitonixTileRegularity, tileRegular);

            ControlGroup subGroup = new ControlGroup("TileSoftKeyControls.SubGroup", AssignerRegularity.LogitonixTileRegularity, tileRegular);

            tileControlGroup.AddControlGroup(subGroup);

            ControlGroup pageGroup = new ControlGroup("TileSoftKeyControls.Page", AssignerRegularity.LogitonixTileRegularity, tileRegular);

            subGroup.AddControlGroup(pageGroup);

            // TopMode is added once per page, before the strip entries, and carries no regularity
            // argument.
            pageGroup.AddControl("Logitonix.DisplayTile.Display.TopMode");

            List<int> perStripRegulars = RegularityUtils.GetPerStripRegularsForNucleusXTile(tileRegular).ToList();

            foreach (int perStripRegular in perStripRegulars)
            {
                // Each strip adds four controls in a fixed order: straight-through, colour, top
                // string, top zone on.
                pageGroup.AddControl("Uf8SoftKeyColourAdapter.StraightThrough", AssignerRegularity.PerTileStripRegularity, perStripRegular);
                pageGroup.AddControl("Uf8SoftKeyColourAdapter.Colour", AssignerRegularity.PerTileStripRegularity, perStripRegular);
                pageGroup.AddControl("Logitonix.DisplayTile.Strip.Display.TopString", AssignerRegularity.PerTileStripRegularity, perStripRegular);
                pageGroup.AddControl("Logitonix.DisplayTile.Strip.Display.TopZoneOn", AssignerRegularity.PerTileStripRegularity, perStripRegular);
            }

            // The parent receives the tile group only after the whole page is filled.
            parentCtrlGroup.AddControlGroup(tileControlGroup);
        }

        /// <summary>
        /// Builds a new control group per tile for LCD controls.
        /// </summary>
        /// <param name="ctrlGroup">The parent control group to which the per tile groups will be added.</param>
        /// <param name="tileRegular">The tile regularity.</param>
        private void BuildPerTileLcdControlGroups(ControlGroup ctrlGroup, int tileRegular)
        {
            ControlGroup tileControlGroup = new ControlGroup("TileLcdControls", AssignerRegularity.LogitonixTileRegularity, tileRegular);

            // Only DawDisconnected is tied to the tile regular. The two layout sub-mode controls
            // are added without a regularity argument.
            tileControlGroup.AddControl("Logitonix.DisplayTile.Display.DawDisconnected", AssignerRegularity.LogitonixTileRegularity, tileRegular);
            tileControlGroup.AddControl("Logitonix.DisplayTile.Display.McuLayoutSubMode");
            tileControlGroup.AddControl("Logitonix.DisplayTile.Display.PluginLayoutSubMode");

            // The list is materialised once because it is walked twice, first for the plain strip
            // groups and then for the send/plugin strip groups.
            List<int> perStripRegulars = RegularityUtils.GetPerStripRegularsForNucleusXTile(tileRegular).ToList();

            foreach (int perStripRegular in perStripRegulars)
            {
                // Each strip gets its own group, keyed by the per-strip regular. The controls
                // inside carry no regularity of their own except FaderGainString.
                ControlGroup stripControlGroup = new ControlGroup("StripLcdControls", AssignerRegularity.PerTileStripRegularity, perStripRegular);

                tileControlGroup.AddControlGroup(stripControlGroup);

                stripControlGroup.AddControl("Logitonix.DisplayTile.Strip.Display.HuiMcuMeter");
                stripControlGroup.AddControl("Logitonix.DisplayTile.Strip.Display.PluginSignalMeter");
                stripControlGroup.AddControl("Logitonix.DisplayTile.Strip.Display.ChanStripCompMeter");
                stripControlGroup.AddControl("Logitonix.DisplayTile.Strip.Display.ChanStripGateMeter");
                stripControlGroup.AddControl("Logitonix.DisplayTile.Strip.Display.BusCompMeter");
                stripControlGroup.AddControl("Logitonix.DisplayTile.Strip.Display.TrackName");
                stripControlGroup.AddControl("Logitonix.DisplayTile.Strip.Display.FaderGainString", AssignerRegularity.PerTileStripRegularity, perStripRegular);
                stripControlGroup.AddControl("Logitonix.DisplayTile.Strip.Display.ChanSlot");
            }

            // Send and plugin layout controls sit in a separate child group that follows the strip
            // groups. Their strip groups use different names from the first loop's.
            ControlGroup layoutControlGroup = new ControlGroup("TileLcdControls.SendPlugin", AssignerRegularity.LogitonixTileRegularity, tileRegular);

            tileControlGroup.AddControlGroup(layoutControlGroup);

            layoutControlGroup.AddControl("Logitonix.DisplayTile.Display.HuiLayoutSubMode");
            layoutControlGroup.AddControl("Logitonix.DisplayTile.Display.DimWhenMidZoneHighlightOff");

            foreach (int perStripRegular in perStripRegulars)
            {
                // The same strip regulars are reused, so each strip appears once under the plain
                // group and once under the send/plugin group.
                ControlGroup stripControlGroup = new ControlGroup("StripLcdControls.SendPlugin", AssignerRegularity.PerTileStripRegularity, perStripRegular);

                layoutControlGroup.AddControlGroup(stripControlGroup);

                stripControlGroup.AddControl("Logitonix.DisplayTile.Strip.Display.LowZoneMode");
                stripControlGroup.AddControl("Logitonix.DisplayTile.Strip.Display.AutoMode");
                stripControlGroup.AddControl("Logitonix.DisplayTile.Strip.Display.AutoStatus");
                stripControlGroup.AddControl("Logitonix.DisplayTile.Strip.Display.LowString");
                stripControlGroup.AddControl("Logitonix.DisplayTile.Strip.Display.PreOrPost");
                stripControlGroup.AddControl("Logitonix.DisplayTile.Strip.Display.TopMute");
                stripControlGroup.AddControl("Logitonix.DisplayTile.Strip.Display.Rec");
                stripControlGroup.AddControl("Logitonix.DisplayTile.Strip.Display.MidZoneHighlighted");
                stripControlGroup.AddControl("Logitonix.DisplayTile.Strip.Display.MidZoneOn");
            }

            ctrlGroup.AddControlGroup(tileControlGroup);
        }

        /// <summary>
        /// Builds LCD control groups used in test mode.
        /// </summary>
        /// <remarks>
        /// We normally don't send LCD views, but do in test mode, so we need a set of control groups for
        /// the views (strip views and global views).
        /// </remarks>
        /// <param name="ctrlGroup">The control group to add the LCD control groups.</param>
        /// <param name="tileRegular">The tile regular.</param>
        private void BuildTileTestModeLcdControlGroups(ControlGroup ctrlGroup, int tileRegular)
        {
            // The test-mode group is attached to the parent before it is filled, unlike the foot
            // switch and LCD groups, which are attached last.
            ControlGroup lcdTestGroup = new ControlGroup("TileLcdTestModeControls", AssignerRegularity.LogitonixTileRegularity, tileRegular);

            ctrlGroup.AddControlGroup(lcdTestGroup);

            // TestModeActive for the whole display comes first. The seven per-strip test controls
            // follow in strip order.
            lcdTestGroup.AddControl("Logitonix.DisplayTile.Display.TestModeActive");

            List<int> perStripRegulars = RegularityUtils.GetPerStripRegularsForNucleusXTile(tileRegular).ToList();

            foreach (int perStripRegular in perStripRegulars)
            {
                lcdTestGroup.AddControl("Logitonix.DisplayTile.Strip.Display.Test.TestModeActive", AssignerRegularity.PerTileStripRegularity, perStripRegular);
                lcdTestGroup.AddControl("Logitonix.DisplayTile.Strip.Display.Test.Encoder", AssignerRegularity.PerTileStripRegularity, perStripRegular);
                lcdTestGroup.AddControl("Logitonix.DisplayTile.Strip.Display.Test.RightEncoder", AssignerRegularity.PerTileStripRegularity, perStripRegular);
                lcdTestGroup.AddControl("Logitonix.DisplayTile.Strip.Display.Test.Fader", AssignerRegularity.PerTileStripRegularity, perStripRegular);
                lcdTestGroup.AddControl("Logitonix.DisplayTile.Strip.Display.Test.FootSwitchA", AssignerRegularity.PerTileStripRegularity, perStripRegular);
                lcdTestGroup.AddControl("Logitonix.DisplayTile.Strip.Display.Test.FootSwitchB", AssignerRegularity.PerTileStripRegularity, perStripRegular);
                lcdTestGroup.AddControl("Logitonix.DisplayTile.Strip.Display.Test.Border", AssignerRegularity.PerTileStripRegularity, perStripRegular);
            }
        }

        /// <summary>
        /// Builds the permanently assigned one-to-one function groups.
        /// </summary>
        private void BuildPermanentlyAssignedOneToOneAssignmentFunctionGroups()
        {
            // One function group is built for each tile specifier. All four functions go into
            // every one of them.
            foreach (FunctionGroupSpecifier specifier in GroupBuilder.GetFunctionGroupSpecifiers(AssignerRegularity.LogitonixTileRegularity))
            {
                FunctionGroup funcGroup = new FunctionGroup(specifier.ToFunctionGroupId("LogitonixTile.PermanentlyAssignedOneToOne.Functions"));
                // This function is the only one here given layer regularity. The others carry no
                // regularity of their own.
                funcGroup.AddFunction("Uf8OpenGuiOnCorrectPageForLayer", AssignerRegularity.ControlRoomLayerRegularity, 0);
                funcGroup.AddFunction("TileIdentificationActive");
                funcGroup.AddFunction("LongPressHold.KeyboardIdDismiss");
                funcGroup.AddFunction("CurrentLayerLayerOption");
            }
        }

        /// <summary>
        /// Builds the one-to-one function groups.
        /// </summary>
        private void BuildOneToOneAssignmentFunctionGroups()
        {
            foreach (FunctionGroupSpecifier specifier in GroupBuilder.GetFunctionGroupSpecifiers(AssignerRegularity.LogitonixTileRegularity))
            {
                FunctionGroup funcGroup = new FunctionGroup(specifier.ToFunctionGroupId("LogitonixTile.OneToOne.Functions"));
                funcGroup.AddFunction("Uf8ViewKeyColourAdapter1");
                funcGroup.AddFunction("Uf8ViewKeyColourAdapter2");
                funcGroup.AddFunction("Uf8ViewKeyColourAdapter3");

                // Strip regulars are derived from the specifier's regular. Each strip gets its own
                // soft key colour adapter after the three view key adapters. An empty strip list
                // leaves only the three view key adapters.
                List<int> perStripRegulars = RegularityUtils.GetPerStripRegularsForNucleusXTile(specifier.Regular).ToList();

                foreach (int perStripRegular in perStripRegulars)
                {
                    funcGroup.AddFunction("Uf8SoftKeyColourAdapter", AssignerRegularity.PerTileStripRegularity, perStripRegular);
                }
            }
        }

        /// <summary>
        /// Builds the shared global assignment function groups.
        /// </summary>
        private void BuildSharedGlobalAssignmentFunctionGroups()
        {
            foreach (FunctionGroupSpecifier specifier in GroupBuilder.GetFunctionGroupSpecifiers(AssignerRegularity.LogitonixTileRegularity))
            {
                // The specifier's regular is used as the layer argument. The helpers below receive
                // it in their tileRegular position.
                int layer = specifier.Regular;

                FunctionGroup funcGroup = new FunctionGroup(specifier.ToFunctionGroupId("LogitonixTile.SharedGlobal.Functions"));

                // All three helpers add to the same shared group. Their order fixes the order of
                // its children.
                this.BuildGlobalTileFunctionGroups(funcGroup, layer);
                this.BuildHelperFunctionFunctionGroups(funcGroup, layer);
                this.BuildNonTestModeTileTestLcdFunctionGroups(funcGroup);
            }
        }

        /// <summary>
        /// Builds the global tile function groups.
        /// </summary>
        /// <param name="parentFuncGroup">The parent function group.</param>
        /// <param name="tileRegular">The tile regularity.</param>
        private void BuildGlobalTileFunctionGroups(FunctionGroup parentFuncGroup, int tileRegular)
        {
            FunctionGroup global = new FunctionGroup("LogitonixTile.Functions.Global", AssignerRegularity.LogitonixTileRegularity, tileRegular);

            parentFuncGroup.AddFunctionGroup(global);

            // The three layer select functions are the console-wide ones (regular 0) inside a tile-regular group.
            // Their order sets the layer 1, 2, 3 order.
            FunctionGroup layerSwitch = new FunctionGroup("ControlRoomLayerSwitchFunctions", AssignerRegularity.LogitonixTileRegularity, tileRegular);
            layerSwitch.AddFunction("SelectLayer1IfValid", AssignerRegularity.ControlRoomLayerRegularity, 0);
            layerSwitch.AddFunction("SelectLayer2IfValid", AssignerRegularity.ControlRoomLayerRegularity, 0);
            layerSwitch.AddFunction("SelectLayer3IfValid", AssignerRegularity.ControlRoomLayerRegularity, 0);
            global.AddFunctionGroup(layerSwitch);

            // The screen saver state is the console-wide one (Nucleus regularity, regular 0) even
            // though it sits inside a per-tile group.
            global.AddFunction("InputManager.TileScreenSaverState.State", AssignerRegularity.LogitonixNucleusRegularity, 0);
        }

        /// <summary>
        /// Builds the global layer option function groups.
        /// </summary>
        /// <param name="parentFuncGroup">The parent function group.</param>
        /// <param name="tileRegular">The tile regularity.</param>
        /// <param name="layer">The layer for which this is being built for.</param>
        /// <param name="layerOption">The layer option.</param>
        private void BuildGlobalLayerOptionFunctionGroups(FunctionGroup parentFuncGroup, int tileRegular, int layer, LayerOption layerOption)
        {
            // The group name carries the layer and layer option string, so each layer/option pair
            // gets its own distinct group. It holds a single NoFunctionId entry.
            FunctionGroup function = new FunctionGroup("GlobalLayerOptionFunctions" + UfUtils.LayerLayerOptionString(layer, layerOption), AssignerRegularity.LogitonixTileRegularity, tileRegular);

            parentFuncGroup.AddFunctionGroup(function);
            function.AddFunction(GroupBuilder.NoFunctionId);
        }

        /// <summary>
        /// Builds quick view switches groups i.e. the side zone switches, for a specified layer and mirroring layer option.
        /// </summary>
        /// <param name="parentFuncGroup">The parent function group.</param>
        /// <param name="tileRegular">The tile regularity.</param>
        /// <param name="layer">The Nucleus layer.</param>
        /// <param name="layerOption">The layer option.</param>
        /// <param name="portNumber">The port number.</param>
        private void BuildSideZonesFunctionGroups(FunctionGroup parentFuncGroup, int tileRegular, int layer, LayerOption layerOption, int portNumber)
        {
            SoftKeyFunctionGroup softKeyFunctionGroup = new SoftKeyFunctionGroup("QuickViewSwitchFunctions" + UfUtils.LayerLayerOptionString(layer, layerOption), AssignerRegularity.LogitonixTileRegularity, tileRegular);

            parentFuncGroup.AddFunctionGroup(softKeyFunctionGroup);

            // Add placeholder function group for each soft key. Each of these will be replaced with a sub group if a matching soft key set exists with the required soft keys.
            softKeyFunctionGroup.AddPlaceholderFunction(1);
            softKeyFunctionGroup.AddPlaceholderFunction(2);
            softKeyFunctionGroup.AddPlaceholderFunction(3);
            softKeyFunctionGroup.AddPlaceholderFunction(4);
            softKeyFunctionGroup.AddPlaceholderFunction(5);
            softKeyFunctionGroup.AddPlaceholderFunction(6);

            // The set name is derived from the layer, the layer option, the tile regular and
            // "ViewKey". A change to any of these makes the lookup miss.
            string relatedSoftKeySetName = UfGuiSoftKeyHelper.GenerateRelatedSoftKeySetName(AssignerRegularity.LayerActivatedRegularity, layer, layerOption, AssignerRegularity.LogitonixTileRegularity, tileRegular, "ViewKey");
            SoftKeySet relatedSoftKeySet = Singleton<SoftKeySetStore>.Instance.GetSoftKeySet(relatedSoftKeySetName);

            // A missing set is only traced. The six placeholders stay in place and nothing
            // replaces them, while the automation and send/plugin groups below are still built.
            if (relatedSoftKeySet == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, "Failed to find SoftKeySet '" + relatedSoftKeySetName + "'");
            }
            else
            {
                relatedSoftKeySet.RegisterFunctionReplacer(softKeyFunctionGroup);
            }

            // Add sub groups for each soft key type.
            this.BuildSideZoneAutomationModeFunctionGroups(parentFuncGroup, layerOption, portNumber);
            this.BuildSideZoneSendPluginFunctionGroups(parentFuncGroup, layer, layerOption, portNumber);
        }

        /// <summary>
        /// Builds side zone automation mode function groups.
        /// </summary>
        /// <param name="parentFuncGroup">The parent function group.</param>
        /// <param name="layerOption">The layer option.</param>
        /// <param name="portNumber">The port number.</param>
        private void BuildSideZoneAutomationModeFunctionGroups(FunctionGroup parentFuncGroup, LayerOption layerOption, int portNumber)
        {
            FunctionGroup function = new FunctionGroup("AutomationFunctions" + UfUtils.LayerOptionString(layerOption), AssignerRegularity.PortRegularity, portNumber);
            parentFuncGroup.AddFunctionGroup(function);

            // Options that are not DAW-based still get a blank group before the assert. The parent
            // therefore always gains the "AutomationFunctions" child for this option, even when
            // the assert does not stop execution.
            if (!layerOption.IsDawBased())
            {
                function.AddBlankFunctionGroup();
                PriroraAssert.Fail($"BuildSideZoneAutomationModeFunctionGroups: unsupported layerOption {layerOption}");
                return;
            }

            // Fader is handled before the shared page below and returns early. The six-slot layout
            // further down never applies to Fader.
            if (layerOption == LayerOption.Fader)
            {
                FunctionGroup autoOffGroup = new FunctionGroup("AutomationSwitchFunctions" + UfUtils.LayerOptionString(layerOption) + ".AutoOff", AssignerRegularity.PortRegularity, portNumber);
                function.AddFunctionGroup(autoOffGroup, "AutoSwitches");

                // Six blank entries give the AutoOff page one slot per soft key, matching the six
                // placeholders in the side zone group. No key does anything while automation is
                // off.
                for (int i = 0; i < 6; i++)
                {
                    autoOffGroup.AddFunction(GroupBuilder.NoFunctionId);
                }

                FunctionGroup autoOnGroup = new FunctionGroup("AutomationSwitchFunctions" + UfUtils.LayerOptionString(layerOption) + ".AutoOn", AssignerRegularity.PortRegularity, portNumber);
                autoOnGroup.AddFunction("AutoOff");
                autoOnGroup.AddFunction("AutoRead");
                autoOnGroup.AddFunction("AutoWrite");
                autoOnGroup.AddFunction("AutoTrim");
                autoOnGroup.AddFunction("AutoLatch");
                autoOnGroup.AddFunction("AutoTouch");

                return;
            }

            // IoLoopback gets a blank group and returns before the soft key page is created. It
            // has no automation slots at all.
            if (layerOption == LayerOption.IoLoopback)
            {
                // Programmer note: Automation modes are not applicable to the IO Loopback channel.
                function.AddBlankFunctionGroup();
                return;
            }

            // From here every path adds exactly six functions in fixed slot order: off, read,
            // write, trim, latch, touch. A layer option without one of these gets NoFunctionId in
            // its slot, so later keys never shift position. Any new branch must keep the count at
            // six.
            FunctionGroup softKeyPageGroup = new FunctionGroup("AutomationSwitchFunctions" + UfUtils.LayerOptionString(layerOption), AssignerRegularity.PortRegularity, portNumber);
            function.AddFunctionGroup(softKeyPageGroup);

            // SideChain, PlayBack, Loopback and Bus2 use the virtual form of auto off. Bus3 uses
            // the plain AutoOff. Every other DAW-based option leaves slot one empty.
            if (layerOption == LayerOption.SideChain ||
                layerOption == LayerOption.PlayBack ||
                layerOption == LayerOption.Loopback ||
                layerOption == LayerOption.Bus2)
            {
                softKeyPageGroup.AddFunction("VirtualAutoOff");
            }
            else if (layerOption == LayerOption.Bus3)
            {
                softKeyPageGroup.AddFunction("AutoOff");
            }
            else
            {
                softKeyPageGroup.AddFunction(GroupBuilder.NoFunctionId);
            }

            softKeyPageGroup.AddFunction("AutoRead");

            // Loopback keeps an empty second-from-read slot, so its trim still lands on key four.
            if (layerOption == LayerOption.Loopback)
            {
                // No automation write.
                softKeyPageGroup.AddFunction(GroupBuilder.NoFunctionId);
            }
            else
            {
                softKeyPageGroup.AddFunction("AutoWrite");
            }

            // Only these four options offer trim. The rest hold the slot with NoFunctionId.
            if (layerOption == LayerOption.SideChain ||
                layerOption == LayerOption.Loopback ||
                layerOption == LayerOption.Bus3 ||
                layerOption == LayerOption.Bus4)
            {
                softKeyPageGroup.AddFunction("AutoTrim");
            }
            else
            {
                softKeyPageGroup.AddFunction(GroupBuilder.NoFunctionId);
            }

            // No encoder assign for:-
            // - Send Bank Dynamic Assign.
            // - Plug-ins.
            if (layerOption == LayerOption.SideChain ||
                layerOption == LayerOption.PlayBack ||
                layerOption == LayerOption.Loopback ||
                layerOption == LayerOption.Bus2 ||
                layerOption == LayerOption.Bus3 ||
                layerOption == LayerOption.Bus4)
            {
                softKeyPageGroup.AddFunction("AutoLatch");
                softKeyPageGroup.AddFunction("AutoTouch");
            }
            else
            {
                // No encoder, so no latch nor touch functions defined.
                softKeyPageGroup.AddFunction(GroupBuilder.NoFunctionId);
                softKeyPageGroup.AddFunction(GroupBuilder.NoFunctionId);
            }
        }
    }
}
