/*
 * Describes a tile's controls and the functions assigned to them as two trees of named groups,
 * built through the GroupBuilder overrides BuildControlGroups and BuildFunctionGroups. Each
 * override reads Uf1TileRegular once and passes it to three builders: the permanently assigned
 * group, the main surface and the large screen area. On the control side, each area has a single
 * Layer group and a single LayerOption group. On the function side, the code loops over every
 * UfLayer regular and every valid DAW-based layer option, builds a group for each combination and
 * passes that layer's MIDI port number down. Area helpers add controls in a fixed order inside
 * nested groups.
 */
#pragma warning disable 1591

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;
    using PRIRORA.AssignerGroups;
    using PRIRORA.ControlRoomCore.Constants;
    using PRIRORA.ControlRoomCore.Plugin;
    using PRIRORA.NetworkTypes;
    using PRIRORA.Severity;
    using PRIRORA.Utils;
    
    
    public partial class Uf1TileGroups : GroupBuilder
    {
        
        private PRIRORA.AssignerGroups.FunctionGroup m_priroraModeHuiNavigationCursorArrowFunctionGroup;
        
        /// <summary>
        /// Shorthand names for the three regularities this class deals with: per tile, per layer
        /// and per DAW port.
        /// </summary>
        private const PRIRORA.NetworkTypes.AssignerRegularity Uf1TileRegularity = PRIRORA.NetworkTypes.AssignerRegularity.UfTile;
        
        private const PRIRORA.NetworkTypes.AssignerRegularity Uf1LayerRegularity = PRIRORA.NetworkTypes.AssignerRegularity.UfLayer;
        
        private const PRIRORA.NetworkTypes.AssignerRegularity PerDawPortRegularity = PRIRORA.NetworkTypes.AssignerRegularity.PerDawPort;
        
        protected override void BuildControlGroups()
        {
            // Traced at Information level with event id 0, before any group is built.
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "BuildControlGroups called.");
            // The tile regular is read once, so the permanently assigned, main and large screen
            // control groups are all scoped to the same tile value.
            int virtControlUf1Regular = Uf1TileRegular;
            this.BuildPermanentlyAssignedControlGroup(virtControlUf1Regular);
            this.BuildMainControlGroup(virtControlUf1Regular);
            this.BuildLargeScreenAreaControlGroup(virtControlUf1Regular);
        }
        
        /// <summary>
        /// Builds the tree Uf1Tile.Controls &gt; Layer &gt; LayerOption and adds six area groups
        /// under the LayerOption level. Every group here is scoped by the UfTile regularity with
        /// tileRegular and 0 as the last argument, so tileRegular is the only value that differs
        /// between calls. Returns the outermost group.
        /// </summary>
        private PRIRORA.AssignerGroups.ControlGroup BuildMainControlGroup(int tileRegular)
        {
            PRIRORA.AssignerGroups.ControlGroup uf1Tile = new PRIRORA.AssignerGroups.ControlGroup(@"Uf1Tile.Controls", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            PRIRORA.AssignerGroups.ControlGroup uf1TileUf1LayerRegular = new PRIRORA.AssignerGroups.ControlGroup(@"Uf1Tile.Controls.Layer", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            // Each new group is attached to its parent right after it is created, so the nesting
            // is root, then Layer, then LayerOption.
            uf1Tile.AddControlGroup(uf1TileUf1LayerRegular);
            PRIRORA.AssignerGroups.ControlGroup uf1TileUf1LayerRegularUf1LayerOptionRegular = new PRIRORA.AssignerGroups.ControlGroup(@"Uf1Tile.Controls.Layer.LayerOption", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            uf1TileUf1LayerRegular.AddControlGroup(uf1TileUf1LayerRegularUf1LayerOptionRegular);
            // The six area groups appear in the same order as BuildMainFunctionGroups adds the
            // matching function groups for each layer option: LCD config, fader strip, central
            // area, cursor keys, primary transport keys, secondary transport keys. Keeping the two
            // lists in the same order keeps that correspondence.
            uf1TileUf1LayerRegularUf1LayerOptionRegular.AddControlGroup(this.BuildLcdConfigControlGroup(tileRegular));
            uf1TileUf1LayerRegularUf1LayerOptionRegular.AddControlGroup(this.BuildFaderStripControlGroup(tileRegular));
            uf1TileUf1LayerRegularUf1LayerOptionRegular.AddControlGroup(this.BuildCentralAreaControlGroups(tileRegular));
            uf1TileUf1LayerRegularUf1LayerOptionRegular.AddControlGroup(this.BuildCursorKeysControlGroup(tileRegular));
            uf1TileUf1LayerRegularUf1LayerOptionRegular.AddControlGroup(this.BuildPrimaryTransportKeysControlGroup(tileRegular));
            uf1TileUf1LayerRegularUf1LayerOptionRegular.AddControlGroup(this.BuildSecondaryTransportKeysControlGroup(tileRegular));
            return uf1Tile;
        }
        
        /// <summary>
        /// Builds the large screen control tree Uf1Tile.Daw.LargeScreen.Controls &gt; Layer &gt;
        /// LayerOption. Unlike the main tree, the Layer level carries four controls of its own
        /// before its LayerOption subgroup. The root carries eight string-array flags added after
        /// the nested groups. Every id uses the UfTile regularity with tileRegular.
        /// </summary>
        private void BuildLargeScreenAreaControlGroup(int tileRegular)
        {
            PRIRORA.AssignerGroups.ControlGroup uf1Tile = new PRIRORA.AssignerGroups.ControlGroup(@"Uf1Tile.Daw.LargeScreen.Controls", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            PRIRORA.AssignerGroups.ControlGroup uf1TileUf1LayerRegular = new PRIRORA.AssignerGroups.ControlGroup(@"Uf1Tile.Daw.LargeScreen.Controls.Layer", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            uf1Tile.AddControlGroup(uf1TileUf1LayerRegular);
            // These four controls come before the LayerOption subgroup.
            // BuildLargeScreenAreaFunctionGroups adds four functions to each per-layer group in
            // the same position: Timecode, then three LedOffId entries.
            uf1TileUf1LayerRegular.AddControl(@"Evratix.Uf1.LargeDisplay.Timecode", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            uf1TileUf1LayerRegular.AddControl(@"Evratix.Uf1.LargeDisplay.LayerSelect", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            uf1TileUf1LayerRegular.AddControl(@"Evratix.Uf1.LargeDisplay.MeterPluginMode", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            uf1TileUf1LayerRegular.AddControl(@"Evratix.Uf1.LargeDisplay.ConvertTopStringsUpperCase", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            PRIRORA.AssignerGroups.ControlGroup uf1TileUf1LayerRegularUf1LayerOptionRegular = new PRIRORA.AssignerGroups.ControlGroup(@"Uf1Tile.Daw.LargeScreen.Controls.Layer.LayerOption", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            uf1TileUf1LayerRegular.AddControlGroup(uf1TileUf1LayerRegularUf1LayerOptionRegular);
            // Four area groups, in the same order as the per-option function builders in
            // BuildLargeScreenAreaFunctionGroups: top keys, mid zone, encoders, page keys.
            uf1TileUf1LayerRegularUf1LayerOptionRegular.AddControlGroup(this.BuildLargeScreenTopKeysControlGroup(tileRegular));
            uf1TileUf1LayerRegularUf1LayerOptionRegular.AddControlGroup(this.BuildLargeScreenMidZoneControlGroup(tileRegular));
            uf1TileUf1LayerRegularUf1LayerOptionRegular.AddControlGroup(this.BuildLargeScreenEncodersControlGroup(tileRegular));
            uf1TileUf1LayerRegularUf1LayerOptionRegular.AddControlGroup(this.BuildPageKeysControlGroup(tileRegular));
            // Runs for i = 1 to 8, adding Evratix.Uf1.LargeDisplay.StringArrayActive1 through
            // StringArrayActive8 to the root after its Layer subtree.
            // BuildLargeScreenAreaFunctionGroups ends with a loop of the same count that adds
            // NoFunctionId to its root.
            for (int i = 1; (i <= 8); i = (i + 1))
            {
                uf1Tile.AddControl(string.Format(@"Evratix.Uf1.LargeDisplay.StringArrayActive{0}", i), PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            }
        }
        
        protected override void BuildFunctionGroups()
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "BuildFunctionGroups called.");
            // Reads the same tile regular as BuildControlGroups, so function groups and control
            // groups are built for one tile value. The three builders run in the same order as on
            // the control side.
            int virtContUf1Regular = Uf1TileRegular;
            this.BuildPermanentlyAssignedFunctionGroup(virtContUf1Regular);
            this.BuildMainFunctionGroups(virtContUf1Regular);
            this.BuildLargeScreenAreaFunctionGroups(virtContUf1Regular);
        }
        
        /// <summary>
        /// Builds Uf1Tile.Functions with one group per layer and one per layer option, each named
        /// by appending the UfUtils layer string to the root name. For each layer regular, the MIDI
        /// port number is computed once and reused for every layer option of that layer. Returns
        /// the root group.
        /// </summary>
        private PRIRORA.AssignerGroups.FunctionGroup BuildMainFunctionGroups(int tileRegular)
        {
            PRIRORA.AssignerGroups.FunctionGroup uf1Tile = new PRIRORA.AssignerGroups.FunctionGroup(@"Uf1Tile.Functions", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            // A blank LayerSwap group is added to the root before any per-layer group is created.
            // Each layer group likewise gets a blank LayerOptionSwap group before its option
            // groups.
            uf1Tile.AddBlankFunctionGroup(@"LayerSwap");
            // One pass per UfLayer regular from AllRegulars. With n layers and m valid options,
            // this creates n layer groups and n times m option groups, and the six area builders
            // fill each option group.
            foreach (int dawLayer in PRIRORA.NetworkTypes.AssignerRegularityHelper.AllRegulars(PRIRORA.NetworkTypes.AssignerRegularity.UfLayer))
            {
                // Port number for this tile and layer, computed from the layer and tile
                // regularities. Every area builder below receives it, so their functions address
                // this layer's port.
                int layerPortNum = PRIRORA.ControlRoomCore.AssignerConfig.UfGui.UfUtils.GetMidiPortNumber(tileRegular, dawLayer, PRIRORA.NetworkTypes.AssignerRegularity.UfLayer, PRIRORA.NetworkTypes.AssignerRegularity.UfTile);
                PRIRORA.AssignerGroups.FunctionGroup uf1TileUf1Layer = new PRIRORA.AssignerGroups.FunctionGroup(@"Uf1Tile.Functions" + PRIRORA.ControlRoomCore.AssignerConfig.UfGui.UfUtils.LayerString(dawLayer), PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
                uf1TileUf1Layer.AddBlankFunctionGroup(@"LayerOptionSwap");
                foreach (PRIRORA.NetworkTypes.LayerOption dawLayerOption in PRIRORA.NetworkTypes.LayerOptionEx.AllValidDawBasedLayerOptions)
                {
                    PRIRORA.AssignerGroups.FunctionGroup uf1TileUf1LayerUf1LayerOptionRegular = new PRIRORA.AssignerGroups.FunctionGroup(@"Uf1Tile.Functions" + PRIRORA.ControlRoomCore.AssignerConfig.UfGui.UfUtils.LayerLayerOptionString(dawLayer, dawLayerOption), PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
                    // Same six areas, in the same order, as BuildMainControlGroup.
                    // BuildFaderStripFunctionGroup is the only one called without tileRegular.
                    uf1TileUf1LayerUf1LayerOptionRegular.AddFunctionGroup(this.BuildLcdConfigFunctionGroup(dawLayerOption, dawLayer, tileRegular, layerPortNum));
                    uf1TileUf1LayerUf1LayerOptionRegular.AddFunctionGroup(this.BuildFaderStripFunctionGroup(dawLayerOption, dawLayer, layerPortNum));
                    uf1TileUf1LayerUf1LayerOptionRegular.AddFunctionGroup(this.BuildCentralAreaFunctionGroups(dawLayerOption, dawLayer, tileRegular, layerPortNum));
                    uf1TileUf1LayerUf1LayerOptionRegular.AddFunctionGroup(this.BuildCursorKeysFunctionGroup(dawLayerOption, dawLayer, tileRegular, layerPortNum));
                    uf1TileUf1LayerUf1LayerOptionRegular.AddFunctionGroup(this.BuildPrimaryTransportKeysFunctionGroup(dawLayerOption, dawLayer, tileRegular, layerPortNum));
                    uf1TileUf1LayerUf1LayerOptionRegular.AddFunctionGroup(this.BuildSecondaryTransportKeysFunctionGroup(dawLayerOption, dawLayer, tileRegular, layerPortNum));
                }
            }
            return uf1Tile;
        }
        
        /// <summary>
        /// Mirrors BuildMainFunctionGroups for the large screen under
        /// Uf1Tile.LargeScreen.Functions. The root gets a LayerSwap blank group. Each layer gets a
        /// named group with four leading functions and a LayerOptionSwap blank group, and each
        /// valid layer option gets its own group.
        /// </summary>
        private void BuildLargeScreenAreaFunctionGroups(int tileRegular)
        {
            PRIRORA.AssignerGroups.FunctionGroup uf1Tile = new PRIRORA.AssignerGroups.FunctionGroup(@"Uf1Tile.LargeScreen.Functions", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            uf1Tile.AddBlankFunctionGroup(@"LayerSwap");
            foreach (int dawLayer in PRIRORA.NetworkTypes.AssignerRegularityHelper.AllRegulars(PRIRORA.NetworkTypes.AssignerRegularity.UfLayer))
            {
                int layerPortNum = PRIRORA.ControlRoomCore.AssignerConfig.UfGui.UfUtils.GetMidiPortNumber(tileRegular, dawLayer, PRIRORA.NetworkTypes.AssignerRegularity.UfLayer, PRIRORA.NetworkTypes.AssignerRegularity.UfTile);
                PRIRORA.AssignerGroups.FunctionGroup uf1TileUf1Layer = new PRIRORA.AssignerGroups.FunctionGroup(@"Uf1Tile.LargeScreen.Functions" + PRIRORA.ControlRoomCore.AssignerConfig.UfGui.UfUtils.LayerString(dawLayer), PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
                // Timecode is scoped PerDawPort rather than per tile. Its regular is the first
                // port in the virtual MIDI port range that LayerToVirtualMidiPortMapper returns
                // for this layer at UfLayer regularity. Enumerable.First throws
                // InvalidOperationException if that range is empty.
                uf1TileUf1Layer.AddFunction(@"Timecode", PRIRORA.NetworkTypes.AssignerRegularity.PerDawPort, System.Linq.Enumerable.First(PRIRORA.ControlRoomCore.Daw.LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayerAndRegularity(dawLayer, PRIRORA.NetworkTypes.AssignerRegularity.UfLayer)), 0);
                // Three LedOffId entries follow Timecode, making four functions per layer, the
                // same count as the four controls added directly to the Layer group in
                // BuildLargeScreenAreaControlGroup.
                uf1TileUf1Layer.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.LedOffId);
                uf1TileUf1Layer.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.LedOffId);
                uf1TileUf1Layer.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.LedOffId);
                uf1TileUf1Layer.AddBlankFunctionGroup(@"LayerOptionSwap");
                foreach (PRIRORA.NetworkTypes.LayerOption dawLayerOption in PRIRORA.NetworkTypes.LayerOptionEx.AllValidDawBasedLayerOptions)
                {
                    PRIRORA.AssignerGroups.FunctionGroup uf1TileUf1LayerUf1LayerOptionRegular = new PRIRORA.AssignerGroups.FunctionGroup(@"Uf1Tile.LargeScreen.Functions" + PRIRORA.ControlRoomCore.AssignerConfig.UfGui.UfUtils.LayerLayerOptionString(dawLayer, dawLayerOption), PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
                    uf1TileUf1LayerUf1LayerOptionRegular.AddFunctionGroup(this.BuildLargeScreenTopKeysFunctionGroups(dawLayerOption, dawLayer, tileRegular, layerPortNum));
                    uf1TileUf1LayerUf1LayerOptionRegular.AddFunctionGroup(this.BuildLargeScreenMidZoneFunctionGroup(dawLayerOption, dawLayer, tileRegular, layerPortNum));
                    uf1TileUf1LayerUf1LayerOptionRegular.AddFunctionGroup(this.BuildLargeScreenEncoderFunctionGroups(dawLayerOption, dawLayer, tileRegular, layerPortNum));
                    // Unlike the three calls above, page keys receive the option group as an
                    // argument and add to it directly, rather than returning a group for the
                    // caller to add.
                    this.BuildPageKeysFunctionGroups(uf1TileUf1LayerUf1LayerOptionRegular, dawLayerOption, dawLayer, tileRegular, layerPortNum);
                }
            }
            // Eight NoFunctionId entries on the root, the same count as the StringArrayActive1 to
            // StringArrayActive8 controls on the large screen control root.
            for (int i = 1; (i <= 8); i = (i + 1))
            {
                uf1Tile.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
            }
        }
        
        /// <summary>
        /// Builds Uf1Tile.Controls.PermanentAssignments, which is not nested under any Layer or
        /// LayerOption group, and then lets BuildHelperFunctionControlGroups add to the same group.
        /// </summary>
        private void BuildPermanentlyAssignedControlGroup(int tileRegular)
        {
            PRIRORA.AssignerGroups.ControlGroup uf1Tile = new PRIRORA.AssignerGroups.ControlGroup(@"Uf1Tile.Controls.PermanentAssignments", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            // The first five controls pass null for regularity, regular and the last argument.
            // Only the two LayerOption controls below carry the UfTile regularity and tileRegular.
            uf1Tile.AddControl(@"Evratix.Uf1.General.ControlRoomSwitch.PH", null, null, null);
            uf1Tile.AddControl(@"Evratix.Uf1.General.ControlRoomSwitch", null, null, null);
            uf1Tile.AddControl(@"Evratix.Uf1.SmallDisplay.Test.TestModeActive", null, null, null);
            uf1Tile.AddControl(@"Evratix.Uf1.LargeDisplay.Test.TestModeActive", null, null, null);
            uf1Tile.AddControl(@"Evratix.Uf1.LargeDisplay.TimecodeMode", null, null, null);
            uf1Tile.AddControl(@"Evratix.Uf1.SmallDisplay.LayerOption", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            uf1Tile.AddControl(@"Evratix.Uf1.LargeDisplay.LayerOption", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            // Called last, so any groups it adds come after the seven controls above in the group.
            this.BuildHelperFunctionControlGroups(uf1Tile, tileRegular);
        }
        
        /// <summary>
        /// A flat group of eleven small-display controls, each added with null regularity, regular
        /// and last argument. Only the group itself is scoped to the tile.
        /// </summary>
        private PRIRORA.AssignerGroups.ControlGroup BuildLcdConfigControlGroup(int tileRegular)
        {
            PRIRORA.AssignerGroups.ControlGroup lcdConfig = new PRIRORA.AssignerGroups.ControlGroup(@"Uf1Tile.Controls.LcdConfig", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            lcdConfig.AddControl(@"Evratix.Uf1.SmallDisplay.IdentifyTile", null, null, null);
            lcdConfig.AddControl(@"Evratix.Uf1.SmallDisplay.DawDisconnected", null, null, null);
            lcdConfig.AddControl(@"Evratix.Uf1.SmallDisplay.McuLayoutSubMode", null, null, null);
            lcdConfig.AddControl(@"Evratix.Uf1.SmallDisplay.PluginLayoutSubMode", null, null, null);
            lcdConfig.AddControl(@"Evratix.Uf1.SmallDisplay.PluginSignalMeter", null, null, null);
            lcdConfig.AddControl(@"Evratix.Uf1.SmallDisplay.ChanStripCompMeter", null, null, null);
            lcdConfig.AddControl(@"Evratix.Uf1.SmallDisplay.ChanStripGateMeter", null, null, null);
            lcdConfig.AddControl(@"Evratix.Uf1.SmallDisplay.BusCompMeter", null, null, null);
            lcdConfig.AddControl(@"Evratix.Uf1.SmallDisplay.DimWhenMidZoneHighlightOff", null, null, null);
            lcdConfig.AddControl(@"Evratix.Uf1.SmallDisplay.MidZoneHighlighted", null, null, null);
            lcdConfig.AddControl(@"Evratix.Uf1.SmallDisplay.MidZoneOn", null, null, null);
            return lcdConfig;
        }
        
        /// <summary>
        /// Three-level tree whose variable names lag one level behind the group names: fader holds
        /// ...KeysAndFader, and faderKeysAndFader holds ...KeysAndFader.SubGroup. Strip display and
        /// switch controls go into the innermost SubGroup.SubGroup, the select switch into its own
        /// Select subgroup, and MasterLockSwitch into the outermost group.
        /// </summary>
        private PRIRORA.AssignerGroups.ControlGroup BuildFaderStripControlGroup(int tileRegular)
        {
            PRIRORA.AssignerGroups.ControlGroup fader = new PRIRORA.AssignerGroups.ControlGroup(@"Uf1Tile.Controls.FaderStrip.KeysAndFader", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            PRIRORA.AssignerGroups.ControlGroup faderKeysAndFader = new PRIRORA.AssignerGroups.ControlGroup(@"Uf1Tile.Controls.FaderStrip.KeysAndFader.SubGroup", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            fader.AddControlGroup(faderKeysAndFader);
            PRIRORA.AssignerGroups.ControlGroup faderKeysAndFaderSubGroup = new PRIRORA.AssignerGroups.ControlGroup(@"Uf1Tile.Controls.FaderStrip.KeysAndFader.SubGroup.SubGroup", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            faderKeysAndFader.AddControlGroup(faderKeysAndFaderSubGroup);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.SmallDisplay.TopMode", null, null, null);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.Strip.TopSwitch", null, null, null);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.SmallDisplay.TopString", null, null, null);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.SmallDisplay.ChanSlot", null, null, null);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.SmallDisplay.TopZoneOn", null, null, null);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.SmallDisplay.HuiLayoutSubMode", null, null, null);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.SmallDisplay.HuiMcuMeter", null, null, null);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.SmallDisplay.TrackName", null, null, null);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.SmallDisplay.FaderGainString", null, null, null);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.SmallDisplay.LowZoneMode", null, null, null);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.SmallDisplay.AutoMode", null, null, null);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.SmallDisplay.AutoStatus", null, null, null);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.SmallDisplay.LowString", null, null, null);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.SmallDisplay.LowZoneColour", null, null, null);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.SmallDisplay.PreOrPost", null, null, null);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.SmallDisplay.TopMute", null, null, null);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.SmallDisplay.Rec", null, null, null);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.SmallDisplay.LowBarValue", null, null, null);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.Strip.Encoder.Switch", null, null, null);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.Strip.Encoder.Position", null, null, null);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.Strip.Encoder.Touch", null, null, null);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.Strip.SoloSwitch", null, null, null);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.Strip.CutSwitch", null, null, null);
            // The Select subgroup is added between CutSwitch and Fader.Touch. In insertion order,
            // this child group therefore sits between the earlier strip controls and the fader
            // controls that follow.
            PRIRORA.AssignerGroups.ControlGroup faderKeysAndFaderSubGroupSelect = new PRIRORA.AssignerGroups.ControlGroup(@"Uf1Tile.Controls.FaderStrip.KeysAndFader.SubGroup.Select", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            faderKeysAndFaderSubGroup.AddControlGroup(faderKeysAndFaderSubGroupSelect);
            // The Select group holds only this one control.
            faderKeysAndFaderSubGroupSelect.AddControl(@"Evratix.Uf1.Strip.SelectSwitch", null, null, null);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.Strip.Fader.Touch", null, null, null);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.Strip.Fader.Position", null, null, null);
            faderKeysAndFaderSubGroup.AddControl(@"Evratix.Uf1.Strip.FlipSwitch", null, null, null);
            // Added to the outermost group after the nested groups, so it sits outside both
            // SubGroup levels.
            fader.AddControl(@"Evratix.Uf1.Strip.MasterLockSwitch", null, null, null);
            return fader;
        }
        
        /// <summary>
        /// Same three-level nesting as the fader strip, under Uf1Tile.Controls.LargeScreen.TopKeys.
        /// TopMode is added once, scoped to the tile, before the per-soft-key controls.
        /// </summary>
        private PRIRORA.AssignerGroups.ControlGroup BuildLargeScreenTopKeysControlGroup(int tileRegular)
        {
            PRIRORA.AssignerGroups.ControlGroup fromUf1Tile = new PRIRORA.AssignerGroups.ControlGroup(@"Uf1Tile.Controls.LargeScreen.TopKeys", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            PRIRORA.AssignerGroups.ControlGroup fromUf1TileSubGroup = new PRIRORA.AssignerGroups.ControlGroup(@"Uf1Tile.Controls.LargeScreen.TopKeys.SubGroup", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            fromUf1Tile.AddControlGroup(fromUf1TileSubGroup);
            PRIRORA.AssignerGroups.ControlGroup fromUf1TileSubGroupSubGroup = new PRIRORA.AssignerGroups.ControlGroup(@"Uf1Tile.Controls.LargeScreen.TopKeys.SubGroup.SubGroup", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            fromUf1TileSubGroup.AddControlGroup(fromUf1TileSubGroupSubGroup);
            fromUf1TileSubGroupSubGroup.AddControl(@"Evratix.Uf1.LargeDisplay.TopMode", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            // Five controls are added per soft key. Only the ScreenKey switch is identified by
            // name (the index is embedded, e.g. i = 3 gives
            // "Evratix.Uf1.Screen.ScreenKey3Switch"); the others share one name and are told
            // apart by the UfSoftKey regular.
            foreach (int i in PRIRORA.NetworkTypes.AssignerRegularityHelper.AllRegulars(PRIRORA.NetworkTypes.AssignerRegularity.UfSoftKey))
            {
                // The five controls of one soft key are added together before the next key's five,
                // in the order TopZoneOn, ScreenKey switch, Colour, StraightThrough, TopString.
                fromUf1TileSubGroupSubGroup.AddControl(@"Evratix.Uf1.LargeDisplay.Strip.TopZoneOn", PRIRORA.NetworkTypes.AssignerRegularity.UfSoftKey, i, 0);
                // The switch name is built by evaluating i + "Switch" as a string first and then
                // appending it. This control passes null arguments instead of the UfSoftKey
                // regular.
                fromUf1TileSubGroupSubGroup.AddControl((@"Evratix.Uf1.Screen.ScreenKey" + (i + @"Switch")), null, null, null);
                fromUf1TileSubGroupSubGroup.AddControl(@"Uf1SoftKeyColourAdapter.Colour", PRIRORA.NetworkTypes.AssignerRegularity.UfSoftKey, i, 0);
                fromUf1TileSubGroupSubGroup.AddControl(@"Uf1SoftKeyColourAdapter.StraightThrough", PRIRORA.NetworkTypes.AssignerRegularity.UfSoftKey, i, 0);
                fromUf1TileSubGroupSubGroup.AddControl(@"Evratix.Uf1.LargeDisplay.Strip.TopString", PRIRORA.NetworkTypes.AssignerRegularity.UfSoftKey, i, 0);
            }
            return fromUf1Tile;
        }
        
        /// <summary>
        /// Builds the mid zone string tree under Uf1Tile.Controls.LargeScreenArea.MidZoneStrings
        /// using the ControlGroupId overload of the constructor. Each id has the same UfTile,
        /// tileRegular and 0 parts used elsewhere in the class.
        /// </summary>
        private PRIRORA.AssignerGroups.ControlGroup BuildLargeScreenMidZoneControlGroup(int tileRegular)
        {
            PRIRORA.AssignerGroups.ControlGroup fromUf1 = new PRIRORA.AssignerGroups.ControlGroup(new PRIRORA.NetworkTypes.ControlGroupId(@"Uf1Tile.Controls.LargeScreenArea.MidZoneStrings", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0));
            PRIRORA.AssignerGroups.ControlGroup fromUf1Mode = new PRIRORA.AssignerGroups.ControlGroup(new PRIRORA.NetworkTypes.ControlGroupId(@"Uf1Tile.Controls.LargeScreenArea.MidZoneStrings.Mode", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0));
            fromUf1.AddControlGroup(fromUf1Mode);
            PRIRORA.AssignerGroups.ControlGroup fromUf1ModeSubGroup = new PRIRORA.AssignerGroups.ControlGroup(new PRIRORA.NetworkTypes.ControlGroupId(@"Uf1Tile.Controls.LargeScreenArea.MidZoneStrings.Mode.SubGroup", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0));
            fromUf1Mode.AddControlGroup(fromUf1ModeSubGroup);
            // Mode.SubGroup receives five mode and status controls first, then two subgroups, then
            // the remaining string arrays.
            fromUf1ModeSubGroup.AddControl(@"Evratix.Uf1.LargeDisplay.McuLayoutSubMode", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            fromUf1ModeSubGroup.AddControl(@"Evratix.Uf1.LargeDisplay.HuiLayoutSubMode", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            fromUf1ModeSubGroup.AddControl(@"Evratix.Uf1.LargeDisplay.MidZoneMode", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            fromUf1ModeSubGroup.AddControl(@"Evratix.Uf1.LargeDisplay.SelAssignStr", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            fromUf1ModeSubGroup.AddControl(@"Evratix.Uf1.LargeDisplay.SoloActive", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            PRIRORA.AssignerGroups.ControlGroup fromUf1ModeSubGroupChannelEncoder = new PRIRORA.AssignerGroups.ControlGroup(new PRIRORA.NetworkTypes.ControlGroupId(@"Uf1Tile.Controls.LargeScreenArea.MidZoneStrings.Mode.SubGroup.ChannelEncoderSelection", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0));
            fromUf1ModeSubGroup.AddControlGroup(fromUf1ModeSubGroupChannelEncoder);
            // String arrays 1 and 2, with their Selected counterparts, each go into a dedicated
            // subgroup: array 1 under ChannelEncoderSelection and array 2 under SoftKeyPage.
            fromUf1ModeSubGroupChannelEncoder.AddControl(@"Evratix.Uf1.LargeDisplay.StringArray1", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            fromUf1ModeSubGroupChannelEncoder.AddControl(@"Evratix.Uf1.LargeDisplay.StringArraySelected1", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            PRIRORA.AssignerGroups.ControlGroup fromUf1ModeSubGroupSoftKeyPage = new PRIRORA.AssignerGroups.ControlGroup(new PRIRORA.NetworkTypes.ControlGroupId(@"Uf1Tile.Controls.LargeScreenArea.MidZoneStrings.Mode.SubGroup.SoftKeyPage", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0));
            fromUf1ModeSubGroup.AddControlGroup(fromUf1ModeSubGroupSoftKeyPage);
            fromUf1ModeSubGroupSoftKeyPage.AddControl(@"Evratix.Uf1.LargeDisplay.StringArray2", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            fromUf1ModeSubGroupSoftKeyPage.AddControl(@"Evratix.Uf1.LargeDisplay.StringArraySelected2", PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            // Starts at 3 because arrays 1 and 2 were placed above. The six passes add twelve
            // controls directly to Mode.SubGroup; for example, i = 3 adds StringArray3 and then
            // StringArraySelected3.
            for (int i = 3; i <= 8; i++)
            {
                fromUf1ModeSubGroup.AddControl(string.Format(@"Evratix.Uf1.LargeDisplay.StringArray{0}", i), PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
                fromUf1ModeSubGroup.AddControl(string.Format(@"Evratix.Uf1.LargeDisplay.StringArraySelected{0}", i), PRIRORA.NetworkTypes.AssignerRegularity.UfTile, tileRegular, 0);
            }
            // Returns the outermost MidZoneStrings group, which BuildLargeScreenAreaControlGroup
            // adds under its LayerOption group.
            return fromUf1;
        }
    }
}

#pragma warning restore 1591
