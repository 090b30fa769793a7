/*
 * Builds parts of one tile's assigner tree. Each control builder creates a root ControlGroup named
 * by a fixed string and tagged with the tile's Header regularity, nests subgroups under it, fills
 * them with control names, and returns the root for the caller to attach. The function builders do
 * the same with FunctionGroup, padding slots with LedOffId or NoFunctionId.
 * BuildPermanentlyAssignedFunctionGroup returns nothing and instead hands its group to
 * BuildHelperFunctionFunctionGroups. Within a group, the order of the Add calls is the order of
 * its entries.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;
using PRIRORA.AssignerGroups;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    public partial class Uf1TileGroups : GroupBuilder
    {
        /// <summary>
        /// Builds a three-level tree: the root, then Mode, then FiveToEight. The root holds the
        /// fine-adjust trigger and the Mode group. All per-strip entries go into the innermost
        /// FiveToEight group, so the returned root reaches them only through Mode.
        /// </summary>
        private ControlGroup BuildLargeScreenEncodersControlGroup(int tileRegular)
        {
            // Every group here takes tileRegular as its Header regular with a zero second regular.
            // This ties each group to the tile instance that the caller passes in.
            ControlGroup largeScreenEncoderControlGroup = new ControlGroup("Uf1Tile.Controls.LargeScreenArea.Encoders", AssignerRegularity.Header, tileRegular, 0);
            largeScreenEncoderControlGroup.AddControl("Evratix.Uf1.FineAdjustTrigger");
            var largeScreenEncoderControlModeGroup = new ControlGroup("Uf1Tile.Controls.LargeScreenArea.Encoders.Mode", AssignerRegularity.Header, tileRegular, 0);
            largeScreenEncoderControlGroup.AddControlGroup(largeScreenEncoderControlModeGroup);
            // Mode holds only this one subgroup. The per-strip controls are added here, not to
            // Mode itself.
            var largeScreenEncoderControlMode1Group = new ControlGroup("Uf1Tile.Controls.LargeScreenArea.Encoders.Mode.FiveToEight", AssignerRegularity.Header, tileRegular, 0);
            largeScreenEncoderControlModeGroup.AddControlGroup(largeScreenEncoderControlMode1Group);

            // Adds nine entries per strip regular, in a fixed order. Encoder controls carry the
            // strip number in their name; for i = 3 the switch is
            // "Evratix.Uf1.Screen.ScreenEncoder3.Switch". The LargeDisplay strip entries keep one
            // shared name and take the strip number as a Strip regularity instead.
            foreach (var i in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Strip))
            {
                largeScreenEncoderControlMode1Group.AddControl("Evratix.Uf1.Screen.ScreenEncoder" + i.ToString() + ".Switch");
                largeScreenEncoderControlMode1Group.AddControl("Evratix.Uf1.Screen.ScreenEncoder" + i.ToString() + ".Position");
                largeScreenEncoderControlMode1Group.AddControl("Evratix.Uf1.LargeDisplay.Strip.TrackName", AssignerRegularity.Strip, i, 0);
                largeScreenEncoderControlMode1Group.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowString", AssignerRegularity.Strip, i, 0);
                largeScreenEncoderControlMode1Group.AddControl("Evratix.Uf1.LargeDisplay.Strip.MidZoneHighlighted", AssignerRegularity.Strip, i, 0);
                largeScreenEncoderControlMode1Group.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowBarValue", AssignerRegularity.Strip, i, 0);
                largeScreenEncoderControlMode1Group.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowZoneColour", AssignerRegularity.Strip, i, 0);
                // Each strip's nine entries run in this order: Switch, Position, five LargeDisplay
                // entries, Touch, LowZoneMode. For example, strip 3 ends with ScreenEncoder3.Touch
                // and then LowZoneMode tagged as Strip 3.
                largeScreenEncoderControlMode1Group.AddControl("Evratix.Uf1.Screen.ScreenEncoder" + i.ToString() + ".Touch");
                largeScreenEncoderControlMode1Group.AddControl("Evratix.Uf1.LargeDisplay.Strip.LowZoneMode", AssignerRegularity.Strip, i, 0);
            }
            return largeScreenEncoderControlGroup;
        }

        /// <summary>
        /// Returns a two-level group whose root holds no controls directly. The previous-page and
        /// next-page switches sit only in the SubGroup.
        /// </summary>
        private ControlGroup BuildPageKeysControlGroup(int tileRegular)
        {
            ControlGroup pageKeysControlGroup = new ControlGroup("Uf1Tile.Controls.CentralArea.SoftKeyPaging", AssignerRegularity.Header, tileRegular, 0);
            ControlGroup pageKeysControlSubGroup = new ControlGroup("Uf1Tile.Controls.CentralArea.SoftKeyPaging.SubGroup", AssignerRegularity.Header, tileRegular, 0);

            pageKeysControlGroup.AddControlGroup(pageKeysControlSubGroup);
            pageKeysControlSubGroup.AddControl("Evratix.Uf1.General.PrevPageSwitch");
            pageKeysControlSubGroup.AddControl("Evratix.Uf1.General.NextPageSwitch");

            return pageKeysControlGroup;
        }

        /// <summary>
        /// Mixes direct controls and a subgroup on one root. Channel.Encoder.Switch is added first,
        /// then the ChanEncoder group, then seven more controls. The encoder's position and touch
        /// sit two levels down, in ChanEncoder.SubGroup, while its switch stays on the root.
        /// </summary>
        private ControlGroup BuildCentralAreaControlGroups(int tileRegular)
        {
            ControlGroup centralAreaControlGroup = new ControlGroup("Uf1Tile.Controls.CentralArea", AssignerRegularity.Header, tileRegular, 0);
            centralAreaControlGroup.AddControl("Evratix.Uf1.Channel.Encoder.Switch");

            ControlGroup chanEncoderControlGroup = new ControlGroup("Uf1Tile.Controls.CentralArea.ChanEncoder", AssignerRegularity.Header, tileRegular, 0);
            centralAreaControlGroup.AddControlGroup(chanEncoderControlGroup);

            ControlGroup chanEncoderControlSubGroup = new ControlGroup("Uf1Tile.Controls.CentralArea.ChanEncoder.SubGroup", AssignerRegularity.Header, tileRegular, 0);

            chanEncoderControlGroup.AddControlGroup(chanEncoderControlSubGroup);

            chanEncoderControlSubGroup.AddControl("Evratix.Uf1.Channel.Encoder.Position");
            chanEncoderControlSubGroup.AddControl("Evratix.Uf1.Channel.Encoder.Touch");

            // VpotModeSwitch and VpotModeSwitch.PH are separate names, and each is added as its
            // own entry.
            centralAreaControlGroup.AddControl("Evratix.Uf1.General.VpotModeSwitch");
            centralAreaControlGroup.AddControl("Evratix.Uf1.General.VpotModeSwitch.PH");
            centralAreaControlGroup.AddControl("Evratix.Uf1.General.FiveToEightSwitch");
            centralAreaControlGroup.AddControl("Evratix.Uf1.General.PrevBankSwitch");
            centralAreaControlGroup.AddControl("Evratix.Uf1.General.NextBankSwitch");
            centralAreaControlGroup.AddControl("Evratix.Uf1.General.ScrubShuttleSwitch");
            centralAreaControlGroup.AddControl("Evratix.Uf1.JogWheel.Encoder.Position");

            return centralAreaControlGroup;
        }

        /// <summary>
        /// The OK switch sits on the root. The four arrow switches sit in the ArrowKeys subgroup,
        /// in the order up, down, left, right.
        /// </summary>
        private ControlGroup BuildCursorKeysControlGroup(int tileRegular)
        {
            ControlGroup cursorKeysControlGroup = new ControlGroup("Uf1Tile.Controls.Cursor", AssignerRegularity.Header, tileRegular, 0);
            cursorKeysControlGroup.AddControl("Evratix.Uf1.Cursor.OkSwitch");

            ControlGroup arrowKeysControlGroup = new ControlGroup("Uf1Tile.Controls.Cursor.ArrowKeys", AssignerRegularity.Header, tileRegular, 0);
            cursorKeysControlGroup.AddControlGroup(arrowKeysControlGroup);

            arrowKeysControlGroup.AddControl("Evratix.Uf1.Cursor.UpSwitch");
            arrowKeysControlGroup.AddControl("Evratix.Uf1.Cursor.DownSwitch");
            arrowKeysControlGroup.AddControl("Evratix.Uf1.Cursor.LeftSwitch");
            arrowKeysControlGroup.AddControl("Evratix.Uf1.Cursor.RightSwitch");

            return cursorKeysControlGroup;
        }

        /// <summary>
        /// Unlike the other control builders, this one adds its five transport switches straight to
        /// the root with no subgroup.
        /// </summary>
        private ControlGroup BuildPrimaryTransportKeysControlGroup(int tileRegular)
        {
            ControlGroup primaryTransportKeysControlGroup = new ControlGroup("Uf1Tile.Controls.PrimaryTransport", AssignerRegularity.Header, tileRegular, 0);

            primaryTransportKeysControlGroup.AddControl("Evratix.Uf1.Transport.RewindSwitch");
            primaryTransportKeysControlGroup.AddControl("Evratix.Uf1.Transport.ForwardSwitch");
            primaryTransportKeysControlGroup.AddControl("Evratix.Uf1.Transport.StopSwitch");
            primaryTransportKeysControlGroup.AddControl("Evratix.Uf1.Transport.PlaySwitch");
            primaryTransportKeysControlGroup.AddControl("Evratix.Uf1.Transport.RecordSwitch");

            return primaryTransportKeysControlGroup;
        }

        /// <summary>
        /// The root receives the Switches subgroup, then the Shift switch, then the FootSwitches
        /// subgroup, in that order.
        /// </summary>
        private ControlGroup BuildSecondaryTransportKeysControlGroup(int tileRegular)
        {
            ControlGroup secondaryTransportKeysControlGroup = new ControlGroup("Uf1Tile.Controls.SecondaryTransport", AssignerRegularity.Header, tileRegular, 0);

            ControlGroup secondaryTransportKeysSwitchesControlGroup = new ControlGroup("Uf1Tile.Controls.SecondaryTransport.Switches", AssignerRegularity.Header, tileRegular, 0);
            secondaryTransportKeysControlGroup.AddControlGroup(secondaryTransportKeysSwitchesControlGroup);

            // The Switches subgroup repeats a pattern of three entries six times. Each entry is a
            // transport switch followed by the StraightThrough and Colour entries of the adapter
            // with the matching position number. For example, the third switch, LoopSwitch, is
            // followed by Uf1SecondaryTransportColourAdapter3.StraightThrough and
            // Uf1SecondaryTransportColourAdapter3.Colour, giving 18 entries in all.
            secondaryTransportKeysSwitchesControlGroup.AddControl("Evratix.Uf1.Transport.PrevOffSwitch");
            secondaryTransportKeysSwitchesControlGroup.AddControl("Uf1SecondaryTransportColourAdapter1.StraightThrough");
            secondaryTransportKeysSwitchesControlGroup.AddControl("Uf1SecondaryTransportColourAdapter1.Colour");
            secondaryTransportKeysSwitchesControlGroup.AddControl("Evratix.Uf1.Transport.NextReadSwitch");
            secondaryTransportKeysSwitchesControlGroup.AddControl("Uf1SecondaryTransportColourAdapter2.StraightThrough");
            secondaryTransportKeysSwitchesControlGroup.AddControl("Uf1SecondaryTransportColourAdapter2.Colour");
            secondaryTransportKeysSwitchesControlGroup.AddControl("Evratix.Uf1.Transport.LoopSwitch");
            secondaryTransportKeysSwitchesControlGroup.AddControl("Uf1SecondaryTransportColourAdapter3.StraightThrough");
            secondaryTransportKeysSwitchesControlGroup.AddControl("Uf1SecondaryTransportColourAdapter3.Colour");
            secondaryTransportKeysSwitchesControlGroup.AddControl("Evratix.Uf1.Transport.MetronomeTrimSwitch");
            secondaryTransportKeysSwitchesControlGroup.AddControl("Uf1SecondaryTransportColourAdapter4.StraightThrough");
            secondaryTransportKeysSwitchesControlGroup.AddControl("Uf1SecondaryTransportColourAdapter4.Colour");
            secondaryTransportKeysSwitchesControlGroup.AddControl("Evratix.Uf1.Transport.OneLtchSwitch");
            secondaryTransportKeysSwitchesControlGroup.AddControl("Uf1SecondaryTransportColourAdapter5.StraightThrough");
            secondaryTransportKeysSwitchesControlGroup.AddControl("Uf1SecondaryTransportColourAdapter5.Colour");
            secondaryTransportKeysSwitchesControlGroup.AddControl("Evratix.Uf1.Transport.TwoTchSwitch");
            secondaryTransportKeysSwitchesControlGroup.AddControl("Uf1SecondaryTransportColourAdapter6.StraightThrough");
            secondaryTransportKeysSwitchesControlGroup.AddControl("Uf1SecondaryTransportColourAdapter6.Colour");

            // Shift is added directly to the root, after the Switches subgroup, so it is not one
            // of the 18 patterned entries.
            secondaryTransportKeysControlGroup.AddControl("Evratix.Uf1.Transport.ShiftSwitch");

            ControlGroup fsHoldSwitches = new ControlGroup("Uf1Tile.Controls.SecondaryTransport.FootSwitches", AssignerRegularity.Header, tileRegular, 0);
            secondaryTransportKeysControlGroup.AddControlGroup(fsHoldSwitches);

            // The foot switches are kept in their own subgroup, with A before B.
            fsHoldSwitches.AddControl("Evratix.Uf1.FootSwitchA");
            fsHoldSwitches.AddControl("Evratix.Uf1.FootSwitchB");

            return secondaryTransportKeysControlGroup;
        }


        /// <summary>
        /// Builds the tile's permanent function group but does not return it. The group's only way
        /// onward from this method is the call to BuildHelperFunctionFunctionGroups at the end,
        /// which also receives tileRegular.
        /// </summary>
        private void BuildPermanentlyAssignedFunctionGroup(int tileRegular)
        {
            FunctionGroup permanentlyAssignedFunctionGroup = new FunctionGroup("Uf1Tile.Functions.PermanentAssignments", AssignerRegularity.Header, tileRegular, 0);

            // These two OutputState functions take zero for both regulars, so the entries
            // themselves carry no tile or layer number.
            permanentlyAssignedFunctionGroup.AddFunction("Uf1LayerSelectModeActive", AssignerRegularity.OutputState, 0, 0);
            permanentlyAssignedFunctionGroup.AddFunction("Uf1OpenGuiOnCorrectPageForLayer", AssignerRegularity.OutputState, 0, 0);

            // LedOffId is added twice in a row. This fills two consecutive slots with the same
            // function.
            permanentlyAssignedFunctionGroup.AddFunction(LedOffId);
            permanentlyAssignedFunctionGroup.AddFunction(LedOffId);
            // TileTimecodeDisplayMode also uses the OutputState regularity with zero regulars.
            permanentlyAssignedFunctionGroup.AddFunction("TileTimecodeDisplayMode", AssignerRegularity.OutputState, 0, 0);
            permanentlyAssignedFunctionGroup.AddFunction("CurrentLayerLayerOption", AssignerRegularity.Header, Uf1TileRegular, 0);
            permanentlyAssignedFunctionGroup.AddFunction("CurrentLayerLayerOption", AssignerRegularity.Header, Uf1TileRegular, 0);

            BuildHelperFunctionFunctionGroups(permanentlyAssignedFunctionGroup, tileRegular);
        }

        /// <summary>
        /// The group name combines a fixed prefix with UfUtils.LayerLayerOptionString(layerRegular,
        /// layerOption), so a separate name is produced for each layer and layer option. The port
        /// argument is used only as the PluginState regular of the DawOffline entry.
        /// </summary>
        private FunctionGroup BuildLcdConfigFunctionGroup(LayerOption layerOption, int layerRegular, int tileRegular, int port)
        {
            FunctionGroup lcdConfigFunctionGroup = new FunctionGroup("Uf1Tile.Functions.LcdConfig" + UfUtils.LayerLayerOptionString(layerRegular, layerOption), AssignerRegularity.Header, tileRegular, 0);
            lcdConfigFunctionGroup.AddFunction(LedOffId);
            // DawOffline is the second slot. Its first regular is the port, which binds the entry
            // to that port's plugin state.
            lcdConfigFunctionGroup.AddFunction("DawOffline", AssignerRegularity.PluginState, port, 0);
            // Each branch adds exactly one entry, so the third slot exists whatever the layer
            // option is. For an MCU-based option, ProToolsHUI and ProToolsHUIDi select
            // LCDMcuLayoutSubModeMeterOnLeft, and every other MCU-based option selects
            // LCDMcuLayoutSubModeMeterOnRight. A non-MCU option puts NoFunctionId in that slot.
            if (LayerOptionEx.IsMcuBased(layerOption))
            {
                lcdConfigFunctionGroup.AddFunction(((LayerOption.ProToolsHUI == layerOption) || (LayerOption.ProToolsHUIDi == layerOption)) ? ("LCDMcuLayoutSubModeMeterOnLeft") : ("LCDMcuLayoutSubModeMeterOnRight"), AssignerRegularity.OutputState, 0, 0);
            }
            else
            {
                lcdConfigFunctionGroup.AddFunction(NoFunctionId);
            }
            // Five NoFunctionId slots are followed by three LedOffId slots. This gives 1 + 1 + 1 +
            // 5 + 3 = 11 entries for every layer option, because the branch above always adds one.
            lcdConfigFunctionGroup.AddFunction(NoFunctionId);
            lcdConfigFunctionGroup.AddFunction(NoFunctionId);
            lcdConfigFunctionGroup.AddFunction(NoFunctionId);
            lcdConfigFunctionGroup.AddFunction(NoFunctionId);
            lcdConfigFunctionGroup.AddFunction(NoFunctionId);
            lcdConfigFunctionGroup.AddFunction(LedOffId);
            lcdConfigFunctionGroup.AddFunction(LedOffId);
            lcdConfigFunctionGroup.AddFunction(LedOffId);
            return lcdConfigFunctionGroup;
        }

    }
}
