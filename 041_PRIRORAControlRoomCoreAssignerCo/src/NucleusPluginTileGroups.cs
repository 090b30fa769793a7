/*
 * Describes a tile control surface's plugin layer as trees of named control groups and function
 * groups, plus the helper, adaptor and selector functions that fill them. For each Regular85 tile,
 * BuildControlGroups and BuildFunctionGroups build parallel trees kept equal in count and order,
 * with NoFunctionId entries or dummy controls filling positions on either side. Many function
 * groups leave named blank slots or are left unattached, and the selectors from
 * BuildSelectionFunctions and BuildAutoParamSelectionGroups reach them only by group and slot
 * name, so those strings must match across methods. BuildHelperFunctions defines the functions the
 * groups name, and defers per-plugin helpers to callbacks registered per plugin regularity.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.ControlRoomCore.Plugin.Layering;
using PRIRORA.ControlRoomCore.Plugin.PluginManagement;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    /// <summary>
    /// Defines the assigner controls and functions for DAW control surface tiles that
    /// allow WAVES or other plugins to be controlled.
    ///
    /// Plugin controls and functions are designed to be inserted into the tile layout
    /// used for the standard channel strip assigners. Pressing the tile's "Plug" button
    /// switches the functions assigned to said layout to plugin versions of the functions,
    /// that control the plugin. This design means that more advanced DAW specific modes
    /// such as send adjustment or include/exclude modes can be used at the same time.
    /// </summary>
    public class NucleusPluginTileGroups : GroupBuilder
    {
        // An array of what we currently support. For example, if I have equalisers, dynamics,
        // and gates on 8 strips, this array would have three elements (Eq, Dynamics, Gate),
        // and the Dynamics function group would be associated with all 8 strips. If I provided
        // another control group or function group (but the same groups within) containing only
        // equalisers, then the preset Layer system would select the Eq group for a control or
        // function tile associated with a strip with EQ loaded, but the Dynamics group for
        // other strips. It refuses to select a group with mismatches however, and a group for
        // dynamics cannot be selected for a strip yet to be assigned a plugin.
        private static readonly HostedPluginType[] s_supportedPluginTypes = new[]
        {
            HostedPluginType.ChannelStrip,
            HostedPluginType.BusCompressor
        };

        /// <summary>
        /// Flattens the expected regularities of every supported plugin type into one array, in the
        /// order of s_supportedPluginTypes; BuildSelectionFunctions uses it to name one Clearable
        /// group per regularity. C# runs static field initializers in textual order, so this must
        /// stay below s_supportedPluginTypes: moved above it, the SelectMany would read a null
        /// array and the type initializer would throw.
        /// </summary>
        private static readonly AssignerRegularity[] s_supportedPluginRegularities = s_supportedPluginTypes
            .SelectMany(curPluginType => curPluginType.GetExpectedRegularities()).ToArray();

        /// <summary>
        /// Plugin types whose Regular5 top-switch page groups EnsureTopSwitchFunctionGroupsBuilt
        /// has already built. Being static, it spans every instance of this builder. Only the Add
        /// call runs under a lock on the set itself, and nothing here ever removes an entry.
        /// </summary>
        private static readonly HashSet<HostedPluginType> s_pluginTypeTopSwitchGroupsBuilt = new HashSet<HostedPluginType>();

        /// <summary>
        /// Build the plugin assigner ControlGroup list.
        /// </summary>
        protected override void BuildControlGroups()
        {
            // Two standalone roots come first for each tile: one holding only the exclude control,
            // and one mirroring the one-to-one strip controls. BuildFunctionGroups builds their
            // function twins in the same order, and each twin must keep the same members in the
            // same positions as its control root.
            BuildPermanentlyAssignedOneToOneAssignmentControlGroups();
            BuildOneToOneAssignmentControlGroups();

            // One control root per Regular85 specifier. BuildFunctionGroups calls
            // GetFunctionGroupSpecifiers with the same Regular85 argument, so every tile ends up
            // with a control root and a function root built from matching specifier lists.
            foreach (var ctrlGroupId in GetControlGroupSpecifiers(AssignerRegularity.Regular85))
            {
                // Root children in order: Static, UnusedControls, PerPluginTypeControls. The
                // function root has Static, an unnamed blank group and the PluginType slot in the
                // same three positions, so the unused controls face a blank group and the per-type
                // controls face whichever per-type function group the PluginType selector puts in
                // that slot.
                var topGroup = new ControlGroup(ctrlGroupId.ToControlGroupId("LogitonixTile.Plugin.Controls"));
                var tileRegular = ctrlGroupId.Regular;

                // All controls on the base tile controller
                BuildStaticPluginControlGroups(topGroup, tileRegular);

                // Sits second so that it lines up with the unnamed blank function group that
                // BuildFunctionGroups adds second.
                BuildUnusedControlControlGroups(topGroup, tileRegular);

                // Controls per Plugin type
                BuildPerPluginTypeControlGroups(topGroup, tileRegular);
            }            
        }

        /// <summary>
        /// Build the plugin assigner FunctionGroup list.
        /// </summary>
        protected override void BuildFunctionGroups()
        {
            BuildPermanentlyAssignedOneToOneAssignmentFunctionGroups();
            BuildOneToOneAssignmentFunctionGroups();

            // Same specifier list as BuildControlGroups, so the control root and the function root
            // built for a given specifier describe the same tile.
            foreach (var ctrlGroupId in GetFunctionGroupSpecifiers(AssignerRegularity.Regular85))
            {
                var topGroup = new FunctionGroup(ctrlGroupId.ToFunctionGroupId("LogitonixTile.Plugin.Functions"));
                var tileRegular = ctrlGroupId.Regular;

                // All the functions mapped to controls on the base tile controller
                BuildStaticPluginFunctionGroups(topGroup, tileRegular);

                // Mixer functions that are grouped by plugin type
                topGroup.AddBlankFunctionGroup();
                // Adds only the blank PluginType slot under this root; the per-type groups it
                // creates stay unattached and are picked into that slot by name through the
                // SelectChanStripPluginLayer and SelectBusCompPluginLayer radio group in
                // BuildSelectionFunctions.
                BuildPerPluginTypeFunctionGroups(topGroup, tileRegular);
            }
        }

       #region Build permanently assigned function groups

        /// <summary>
        /// Build the controls with functions that are permanently enabled
        /// for each mixer channel group
        /// </summary>
        private void BuildPermanentlyAssignedOneToOneAssignmentControlGroups()
        {
            // Per tile, a root holding only the exclude control, kept outside the main plugin tree
            // that BuildControlGroups builds afterwards.
            foreach (var ctrlGroupId in
                GetControlGroupSpecifiers(AssignerRegularity.Regular85))
            {
                var topGroup = new ControlGroup(ctrlGroupId.ToControlGroupId("LogitonixTile.Plugin.PermanentlyAssignedOneToOne.Controls"));

                // Pairs with the ExcludeTileFromChanStripLayers function at the same position in
                // the function twin; that function is the InvertSwitch built over
                // SelectChanStripPluginLayer for the same Regular85 tile in
                // BuildSelectionFunctions.
                topGroup.AddControl("ExcludeTileFromLayer.ChannelStrip");
            }
        }

        /// <summary>
        /// Build the functions that are permanently enabled for each channel
        /// strip group.
        /// </summary>
        private void BuildPermanentlyAssignedOneToOneAssignmentFunctionGroups()
        {
            foreach (var ctrlGroupId in
                GetFunctionGroupSpecifiers(AssignerRegularity.Regular85))
            {
                var topGroup = new FunctionGroup(ctrlGroupId.ToFunctionGroupId("LogitonixTile.Plugin.PermanentlyAssignedOneToOne.Functions"));                

                // Single function facing the exclude control. Adding a second control or function
                // to either root would shift the pairing, so both roots change together or not at
                // all.
                topGroup.AddFunction("ExcludeTileFromChanStripLayers");
            }
        }

        #endregion // Build permanently assigned function groups

        #region Build one-to-one assignment FunctionGroups

        /// <summary>
        /// Build the controls and functions that are permanently enabled for each mixer channel
        /// behind tile groups, meaning that the surface tile functions are enabled for individual
        /// channels, when the plugin layer is selected.
        /// </summary>
        private void BuildOneToOneAssignmentControlGroups()
        {
            // For every Regular85 tile, builds a one-to-one control root whose per-strip groups
            // match the function root from BuildOneToOneAssignmentFunctionGroups entry for entry:
            // four display controls, the select switch on the root, then a SelectSwitch subgroup.
            foreach (var ctrlGroupId in
                GetControlGroupSpecifiers(AssignerRegularity.Regular85))
            {
                var topGroup = new ControlGroup(ctrlGroupId.ToControlGroupId
                (
                    "LogitonixTile.Plugin.OneToOne.Controls"
                ));

                // These controls are mirroring the channel strip controls for buttons on tiles that
                // affect the same channel (default layout has one-to-one button behaviour available),
                // so that the plugin layer can be applied without changing the lock state of the
                // front panel button.
                foreach (var stripRegular in RegularityUtils.GetPerStripRegularsForNucleusXTile(ctrlGroupId.Regular))
                {
                    // Strip groups take a Regular110 id keyed by the strip regular rather than the
                    // tile, so the same group name is reused for every strip and the strips are
                    // told apart only by that id.
                    var stripGroup = new ControlGroup
                    (
                        "LogitonixTile.Plugin.OneToOne.StripControls",
                        AssignerRegularity.Regular110,
                        stripRegular
                    );
                    topGroup.AddControlGroup(stripGroup);

                    // Four display controls, matched in order by PluginNucleusXLcdBar,
                    // PluginNucleusXLcdLowString, LimitedLengthTrackNameDisplayValue and
                    // PluginSlotLabelDisplayText in the function strip group.
                    stripGroup.AddControl("Logitonix.DisplayTile.Strip.Display.LowBarValue");
                    stripGroup.AddControl("Logitonix.DisplayTile.Strip.Display.LowString");
                    stripGroup.AddControl("Logitonix.DisplayTile.Strip.Display.TrackName");
                    stripGroup.AddControl("Logitonix.DisplayTile.Strip.Display.ChanSlot");

                    // The select switch goes on the tile root with its strip's Regular110 id, not
                    // inside the strip group; the function side adds the soft key colour adapter
                    // function to its root at the same point in the loop.
                    topGroup.AddControl("Logitonix.DisplayTile.Strip.SelectSwitch", AssignerRegularity.Regular110, stripRegular, 0);

                    // The SelectSwitch subgroup faces the blank SelectSwitch slot of the function
                    // strip group, which the SelectSwitchNormalMode and SelectSwitchResetMode
                    // radio group fills with either the NormalMode or the ResetMode group.
                    var selGroup = new ControlGroup
                    (
                        "LogitonixTile.Plugin.OneToOne.StripControls.SelectSwitch",
                        AssignerRegularity.Regular110,
                        stripRegular
                    );
                    stripGroup.AddControlGroup(selGroup);

                    // The colour adapter control is the only member here, and each of the
                    // NormalMode and ResetMode groups holds exactly one function, so the pairing
                    // holds whichever group the radio selection puts in the slot.
                    selGroup.AddControl("Uf8SoftKeyColourAdapter.StraightThrough", AssignerRegularity.Regular110, stripRegular, 0);
                }
            }
        }

        /// <summary>
        /// Function-side counterpart of BuildOneToOneAssignmentControlGroups: the same tile loop,
        /// the same strip loop and the same order of entries, so each control meets the function at
        /// its position. Adding an entry here without the matching control there, or the reverse,
        /// shifts every later pairing in that strip.
        /// </summary>
        private void BuildOneToOneAssignmentFunctionGroups()
        {
            foreach (var ctrlGroupId in
                GetFunctionGroupSpecifiers(AssignerRegularity.Regular85))
            {
                var topGroup = new FunctionGroup(ctrlGroupId.ToFunctionGroupId
                (
                    "LogitonixTile.Plugin.OneToOne.Functions"
                ));                

                // These functions are mirroring the channel strip functions for buttons on tiles that
                // affect the same channel (default layout has one-to-one button behaviour available),
                // so that the plugin layer can be applied without changing the lock state of the
                // front panel button.
                foreach (var stripRegular in RegularityUtils.GetPerStripRegularsForNucleusXTile(ctrlGroupId.Regular))
                {
                    // Strip function groups carry the strip's Regular110 id, the same id as the
                    // control strip group they face.
                    var stripGroup = new FunctionGroup
                    (
                        "LogitonixTile.Plugin.OneToOne.StripFunctions",
                        AssignerRegularity.Regular110,
                        stripRegular
                    );
                    topGroup.AddFunctionGroup( stripGroup );

                    // The four display functions, in the order of the four display controls:
                    // LowBarValue, LowString, TrackName and ChanSlot.
                    stripGroup.AddFunction("PluginNucleusXLcdBar");
                    stripGroup.AddFunction("PluginNucleusXLcdLowString");
                    stripGroup.AddFunction("LimitedLengthTrackNameDisplayValue");                    
                    stripGroup.AddFunction("PluginSlotLabelDisplayText");

                    // Added to the tile root beside the strip group, at the same point where the
                    // control side adds the strip's select switch to its root.
                    topGroup.AddFunction("Uf8SoftKeyColourAdapter", AssignerRegularity.Regular110, stripRegular, 0);

                    // Blank slot named SelectSwitch; the radio group in BuildSelectionFunctions
                    // that targets groups named LogitonixTile.Plugin.OneToOne.StripFunctions fills
                    // this slot with one of the two mode groups below.
                    stripGroup.AddBlankFunctionGroup("SelectSwitch");
                    // The NormalMode and ResetMode groups are not attached to any parent here;
                    // they are reached only by name from that radio group's two FunctionDetails,
                    // so their names must stay in step with BuildSelectionFunctions.
                    var normModeFuncGroup = new FunctionGroup
                    (
                        "LogitonixTile.Plugin.OneToOne.StripFunctions.Select.NormalMode",
                        AssignerRegularity.Regular110,
                        stripRegular
                    );
                    // SelectSwitchNormal is defined in BuildHelperFunctions as a
                    // StraightThroughFunction over the SelectSwitch.NormalMode control;
                    // SelectSwitchReset below is its FuncToResetSwitch counterpart over the
                    // SelectSwitch.ResetMode control.
                    normModeFuncGroup.AddFunction("SelectSwitchNormal");

                    var resetModeFuncGroup = new FunctionGroup
                    (
                        "LogitonixTile.Plugin.OneToOne.StripFunctions.Select.ResetMode",
                        AssignerRegularity.Regular110,
                        stripRegular
                    );
                    resetModeFuncGroup.AddFunction("SelectSwitchReset");
                }
            }
        }

        #endregion // Build one-to-one assignment FunctionGroups
        
        /// <summary>
        /// Fills the Static control group, whose sixteen tile controls and two per-strip controls
        /// pair in order with the sixteen functions and two per-strip functions of
        /// BuildStaticPluginFunctionGroups. For example the fourth control, Quick2, meets the
        /// fourth function, SelectBusCompPluginLayer, and the eighth, AutoZero, meets
        /// Momentary.SelectSwitchResetMode.
        /// </summary>
        private void BuildStaticPluginControlGroups(ControlGroup parentCtrlGroup, int tileRegular)
        {
            var topGroup = new ControlGroup
            (
                "LogitonixTile.Plugin.Controls.Static",
                AssignerRegularity.Regular85,
                tileRegular
            );
            parentCtrlGroup.AddControlGroup(topGroup);

            // Any control added, removed or moved here needs the function at the same position in
            // BuildStaticPluginFunctionGroups changed too, since nothing but order ties them.
            topGroup.AddControl("Logitonix.RightTile.Fine.Switch");
            topGroup.AddControl("Logitonix.Tile.FineAdjustTrigger");
            topGroup.AddControl("Logitonix.LeftTile.Quick1.Switch");
            topGroup.AddControl("Logitonix.LeftTile.Quick2.Switch");
            topGroup.AddControl("Logitonix.LeftTile.Plugin.Switch");
            topGroup.AddControl("Logitonix.RightTile.NormClear.Switch");
            topGroup.AddControl("Logitonix.LeftTile.Flip.Switch");
            topGroup.AddControl("Logitonix.RightTile.AutoZero.Switch");
            topGroup.AddControl("Logitonix.RightTile.Encoder.Switch");
            topGroup.AddControl("Logitonix.RightTile.Nav.Switch");
            topGroup.AddControl("Logitonix.RightTile.Up.Switch");
            topGroup.AddControl("Logitonix.RightTile.Down.Switch");
            topGroup.AddControl("Logitonix.RightTile.Left.Switch");
            topGroup.AddControl("Logitonix.RightTile.Right.Switch");
            topGroup.AddControl("Logitonix.RightTile.Ok.Switch");
            topGroup.AddControl("Logitonix.DisplayTile.Display.TopMode");

            // Per-strip part of the static group: TopZoneOn and LowZoneMode meet LedOnId and
            // LCDLowZoneModeVPotBar in the function strip group built by the same loop on the
            // function side.
            foreach (var stripRegular in RegularityUtils.GetPerStripRegularsForNucleusXTile(tileRegular))
            {
                var stripGroup = new ControlGroup
                (
                    "LogitonixTile.Plugin.Controls.Static.Strip",
                    AssignerRegularity.Regular110,
                    stripRegular
                );
                topGroup.AddControlGroup(stripGroup);

                stripGroup.AddControl("Logitonix.DisplayTile.Strip.Display.TopZoneOn");
                stripGroup.AddControl("Logitonix.DisplayTile.Strip.Display.LowZoneMode");
            }

        }

        /// <summary>
        /// Builds the per-plugin-type control subtree: nineteen tile switches and readouts, the
        /// tile encoder, the top-switch and top-label pages, and the per-strip plugin controls. The
        /// nineteen controls are matched in order by the nineteen entries that
        /// BuildPerPluginTypeFunctionGroups adds for each plugin type; for example the fifth, Pan,
        /// meets the PanPage selection function for ChannelStrip and NoFunctionId for
        /// BusCompressor.
        /// </summary>
        private void BuildPerPluginTypeControlGroups(ControlGroup parentCtrlGroup, int tileRegular)
        {
            var topGroup = new ControlGroup
            (
                "LogitonixTile.Plugin.PerPluginTypeControls",
                AssignerRegularity.Regular85,
                tileRegular
            );
            parentCtrlGroup.AddControlGroup(topGroup);

            // These nineteen entries run in a fixed order that BuildPerPluginTypeFunctionGroups
            // repeats for each plugin type, with ChannelStrip and BusCompressor each filling all
            // nineteen positions; changing this list means changing both branches there.
            topGroup.AddControl("Logitonix.LeftTile.Quick3.Switch");
            topGroup.AddControl("Logitonix.DisplayTile.Display.PluginLayoutSubMode");            
            topGroup.AddControl("Logitonix.RightTile.BankLeft.Switch");
            topGroup.AddControl("Logitonix.RightTile.BankRight.Switch");
            topGroup.AddControl("Logitonix.RightTile.Pan.Switch");
            topGroup.AddControl("Logitonix.RightTile.VPot.Switch");
            topGroup.AddControl("Logitonix.RightTile.SoftKey1.Switch");
            topGroup.AddControl("Logitonix.RightTile.SoftKey2.Switch");
            topGroup.AddControl("Logitonix.RightTile.SoftKey3.Switch");
            topGroup.AddControl("Logitonix.RightTile.SoftKey4.Switch");
            topGroup.AddControl("Logitonix.RightTile.SoftKey5.Switch");
            // Plugin1 to Plugin8 face the eight send-page positions: SelectSendsPage1 to
            // SelectSendsPage8 for ChannelStrip and NoFunctionId for BusCompressor.
            topGroup.AddControl("Logitonix.LeftTile.Plugin1.Switch");
            topGroup.AddControl("Logitonix.LeftTile.Plugin2.Switch");
            topGroup.AddControl("Logitonix.LeftTile.Plugin3.Switch");
            topGroup.AddControl("Logitonix.LeftTile.Plugin4.Switch");
            topGroup.AddControl("Logitonix.LeftTile.Plugin5.Switch");
            topGroup.AddControl("Logitonix.LeftTile.Plugin6.Switch");
            topGroup.AddControl("Logitonix.LeftTile.Plugin7.Switch");
            topGroup.AddControl("Logitonix.LeftTile.Plugin8.Switch");

            // Holds the tile encoder position and faces the blank Encoder slot of the per-type
            // function group, which the PluginMixerEncoderScroll and PluginMixerEncoderNav radio
            // group fills with the EncoderScroll or EncoderNav group of the selected plugin type;
            // both of those hold one entry, matching the one control here.
            var encoderGroup = new ControlGroup
            (
                "LogitonixTile.Plugin.PerPluginTypeControls.Encoder",
                AssignerRegularity.Regular85,
                tileRegular
            );
            topGroup.AddControlGroup(encoderGroup);
            encoderGroup.AddControl("Logitonix.RightTile.Encoder.Position");

            // Top switches for all the strips (in sends mode) and the row select buttons
            var topSwitchesGroup = new ControlGroup
            (
                "LogitonixTile.Plugin.TopSwitches",
                AssignerRegularity.Regular85,
                tileRegular
            );
            // TopSwitches faces the TopSwitchFunctionSwap entry of the per-type function group;
            // its Page child faces the SwitchPage slot of TopSwitchFunctions, or the SendsPage
            // slot of the Sends group when a send page has been swapped in.
            topGroup.AddControlGroup(topSwitchesGroup);

            // Holds one wrapper per strip followed by PageLeft and PageRight. The page groups that
            // end up opposite it, TopSwitches.VPot, the BankN pages and SendsN, each hold eight
            // strip entries and then two functions, in the same shape.
            var topSwitchesPageGroup = new ControlGroup
            (
                "LogitonixTile.Plugin.TopSwitches.Page",
                AssignerRegularity.Regular85,
                tileRegular
            );
            topSwitchesGroup.AddControlGroup(topSwitchesPageGroup);

            foreach (var stripRegular in RegularityUtils.GetPerStripRegularsForNucleusXTile(tileRegular))
            {
                // Strip wrappers use the tile's Regular85 id with the strip regular folded into
                // the name, so strip regular 3 gives the group TopSwitches.Page.Strip3, while the
                // switch inside keeps the strip's own Regular110 id.
                var stripGroup = new ControlGroup
                (
                    "LogitonixTile.Plugin.TopSwitches.Page.Strip" + stripRegular,
                    AssignerRegularity.Regular85,
                    tileRegular
                );
                topSwitchesPageGroup.AddControlGroup(stripGroup);

                stripGroup.AddControl("Logitonix.DisplayTile.Strip.TopSwitch", AssignerRegularity.Regular110, stripRegular, 0);
            }

            // PageLeft and PageRight follow the strip wrappers and meet the two trailing functions
            // of each page group; on TopSwitches.Bank1, for example, PageLeft meets SelectVPot and
            // PageRight meets SelectSoftKeyBank2.
            topSwitchesPageGroup.AddControl("Logitonix.LeftTile.PageLeft.Switch");
            topSwitchesPageGroup.AddControl("Logitonix.LeftTile.PageRight.Switch");
            
            {                
                // The top labels mirror the top-switch tree, with one TopString per strip plus two
                // dummy controls where the page buttons sit. They face the TopSwitchAdapterSwap
                // entry, which for ChannelStrip holds either the same top-switch functions or the
                // Sends TextAdapters groups.
                var topLcdGroup = new ControlGroup
                (
                    "LogitonixTile.Plugin.LCDTopLabels",
                    AssignerRegularity.Regular85,
                    tileRegular
                );
                topGroup.AddControlGroup(topLcdGroup);

                {
                    // Page level of the labels: one Regular85 wrapper per strip, named with the
                    // strip regular as on the top-switch side, each holding that strip's
                    // TopString.
                    var pageTopLcdGroup = new ControlGroup
                        (
                            "LogitonixTile.Plugin.LCDTopLabels.Page",
                            AssignerRegularity.Regular85,
                            tileRegular
                        );
                    topLcdGroup.AddControlGroup(pageTopLcdGroup);

                    foreach (var stripRegular in RegularityUtils.GetPerStripRegularsForNucleusXTile(tileRegular))
                    {
                        var stripGroup = new ControlGroup
                        (
                            "LogitonixTile.Plugin.LCDTopLabels.Page.Strip" + stripRegular,
                            AssignerRegularity.Regular85,
                            tileRegular
                        );
                        pageTopLcdGroup.AddControlGroup(stripGroup);

                        stripGroup.AddControl
                        (
                            "Logitonix.DisplayTile.Strip.Display.TopString",
                            AssignerRegularity.Regular110,
                            stripRegular,
                            0
                        );
                    }

                    // Dummy controls for the page button assignments
                    pageTopLcdGroup.AddDummyControl();
                    pageTopLcdGroup.AddDummyControl();
                }
            }

            // Common controls and variants used per mixer channel

            foreach (var stripRegular in RegularityUtils.GetPerStripRegularsForNucleusXTile(tileRegular))
            {
                // Per-strip plugin controls. Their layout is matched by the per-regularity groups
                // from BuildPerPluginRegularityStripGroup, which reach this position through
                // StripFunctions for the plugin type and its StripPluginRegularity slot.
                var stripGroup = new ControlGroup
                (
                    "LogitonixTile.Plugin.StripControls",
                    AssignerRegularity.Regular110,
                    stripRegular
                );
                topGroup.AddControlGroup(stripGroup);

                // Plugin layer specific controls
                var pluginLayerGroup = new ControlGroup
                (
                    "LogitonixTile.Plugin.StripControls.PluginRegularity",
                    AssignerRegularity.Regular110,
                    stripRegular
                );
                // PluginRegularity children in order: the clearable group, three single controls,
                // then the encoder, display, fader, fader-switch and text groups; the
                // per-regularity function group lists the Clearable slot, three single functions
                // and then its subgroups following this order.
                stripGroup.AddControlGroup(pluginLayerGroup);

                // Controls not available when using remote for clear mode
                var fullFunctionalityGroup = new ControlGroup
                (
                    "LogitonixTile.Plugin.ClearableStripControls",
                    AssignerRegularity.Regular110,
                    stripRegular
                );
                // Solo and cut sit in their own group so the Clearable slot can switch between the
                // normal pair, Solo2 and Cut2, and the clear-mode pair, SoloClear and CutClear,
                // without touching the rest of the strip.
                pluginLayerGroup.AddControlGroup(fullFunctionalityGroup);

                // Solo then cut, the order that both the normal and the clear-mode function pairs
                // follow.
                fullFunctionalityGroup.AddControl("Logitonix.DisplayTile.Strip.SoloSwitch");
                fullFunctionalityGroup.AddControl("Logitonix.DisplayTile.Strip.CutSwitch");
                // Colour, SelectSwitch.NormalMode and fader touch meet
                // HostTrackColour.LedColourType (NoFunctionId for BusCompressor), IsSelected and
                // FaderTouch.IsSelected in the per-regularity function group.
                pluginLayerGroup.AddControl("Uf8SoftKeyColourAdapter.Colour", AssignerRegularity.Regular110, stripRegular, 0);
                pluginLayerGroup.AddControl("SelectSwitch.NormalMode");
                pluginLayerGroup.AddControl("Logitonix.EncoderTile.Strip.Fader.Touch");

                // Pan pot and fader are modified via param.
                var encoderStripGroup = new ControlGroup
                (
                    "LogitonixTile.Plugin.EncoderParameter",
                    AssignerRegularity.Regular110,
                    stripRegular
                );
                // Encoder, display, fader and fader-switch subgroups follow in this order, which
                // the per-regularity function group mirrors with its encoder, encoder-adapter and
                // fader groups.
                pluginLayerGroup.AddControlGroup(encoderStripGroup);

                var lcdStripGroup = new ControlGroup
                (
                    "LogitonixTile.Plugin.Display",
                    AssignerRegularity.Regular110,
                    stripRegular
                );
                pluginLayerGroup.AddControlGroup(lcdStripGroup);

                var faderStripGroup = new ControlGroup
                (
                    "LogitonixTile.Plugin.FaderParameter",
                    AssignerRegularity.Regular110,
                    stripRegular
                );
                pluginLayerGroup.AddControlGroup(faderStripGroup);

                var faderStripSwitchGroup = new ControlGroup
                (
                    "LogitonixTile.Plugin.FaderSwitches",
                    AssignerRegularity.Regular110,
                    stripRegular
                );
                pluginLayerGroup.AddControlGroup(faderStripSwitchGroup);

                // Encoder params
                {
                    // Encoder path with three levels: EncoderParameter, EncoderStripControls and
                    // ParamEncoderStripControls. On the function side these are the encoder group,
                    // the content of its EncoderStripControls slot (or the parameter group placed
                    // directly, for BusCompressor) and the content of the Param slot.
                    var encoderStripControlsGroup = new ControlGroup
                    (
                        "LogitonixTile.Plugin.EncoderStripControls",
                        AssignerRegularity.Regular110,
                        stripRegular
                    );
                    encoderStripGroup.AddControlGroup(encoderStripControlsGroup);

                    var paramGroup = new ControlGroup
                    (
                        "LogitonixTile.Plugin.ParamEncoderStripControls",
                        AssignerRegularity.Regular110,
                        stripRegular
                    );
                    encoderStripControlsGroup.AddControlGroup(paramGroup);

                    // Encoder position and push switch form the two-entry leaf; a sends page fills
                    // it with DawSendLevelN and Reset.DawSendLevelN, and a parameter page with
                    // what SelectedParamGroupSwapCreator registers for that page.
                    paramGroup.AddControl("Logitonix.EncoderTile.Strip.Encoder.Position");
                    paramGroup.AddControl("Logitonix.EncoderTile.Strip.Encoder.Switch");
                }

                // Controls that can be mapped to a parameter
                {
                    {                        
                        // Encoder display
                        {
                            // Same three-level shape as the encoder path, but for the display. On
                            // the function side it faces EncoderAdapterFunctions, whose slot the
                            // second sends swapper fills from the same list of groups as the
                            // encoder, so display and encoder change page together.
                            var lcdGroup = new ControlGroup
                            (
                                "LogitonixTile.Plugin.LCDEncoderDisplayStripControls",
                                AssignerRegularity.Regular110,
                                stripRegular
                            );
                            lcdStripGroup.AddControlGroup(lcdGroup);

                            var paramGroup = new ControlGroup
                            (
                                "LogitonixTile.Plugin.ParamLCDEncoderDisplayStripControls",
                                AssignerRegularity.Regular110,
                                stripRegular
                            );
                            lcdGroup.AddControlGroup(paramGroup);

                            // Display position and switch form a two-entry leaf of the same shape
                            // as the encoder's, so one swapped-in pair of functions serves either.
                            paramGroup.AddControl("PluginNucleusXDisplayPosition");
                            paramGroup.AddControl("PluginNucleusXDisplaySwitch");
                        }
                    }

                    // Fader
                    {
                        // Parent so it can be mapped to selection group swapper driven
                        // by a function group.
                        var faderParentGroup = new ControlGroup
                        (
                            "LogitonixTile.Plugin.FaderStripControlsParent",
                            AssignerRegularity.Regular110,
                            stripRegular
                        );
                        // The parent level faces FaderFunctions.<regularity>.Parent, whose
                        // FaderFlip slot receives FaderFunctions.<regularity> normally or
                        // EncoderFunctions.<regularity> when FlipToFaders is chosen; the two
                        // nested levels below line up with whichever is selected.
                        faderStripGroup.AddControlGroup(faderParentGroup);

                        var faderGroup = new ControlGroup
                        (
                           "LogitonixTile.Plugin.FaderStripControls",
                            AssignerRegularity.Regular110,
                            stripRegular
                        );
                        faderParentGroup.AddControlGroup(faderGroup);                        

                        var paramGroup = new ControlGroup
                        (
                            "LogitonixTile.Plugin.ParamFaderStripControls",
                            AssignerRegularity.Regular110,
                            stripRegular
                        );
                        faderGroup.AddControlGroup(paramGroup);

                        // Fader position plus a dummy control, matching the two entries of
                        // ParamFaderFunctions: the level or MakeupGain function and a
                        // NoFunctionId.
                        paramGroup.AddControl("Logitonix.EncoderTile.Strip.Fader.Position");
                        paramGroup.AddDummyControl();
                    }

                    // Fader select switch actions
                    {
                        // Parent so it can be mapped to selection group swapper driven
                        // by a function group.
                        var faderResetSelectSwitchParentGroup = new ControlGroup
                        (
                            "LogitonixTile.Plugin.SelectSwitchResetStripControlsParent",
                            AssignerRegularity.Regular110,
                            stripRegular
                        );
                        // Select-switch reset path, nested like the fader path. Its leaf holds
                        // SelectSwitch.ResetMode and a dummy control; SelectSwitch.ResetMode is
                        // also the control that the FuncToResetSwitch in BuildHelperFunctions
                        // reads to define SelectSwitchReset.
                        faderStripSwitchGroup.AddControlGroup(faderResetSelectSwitchParentGroup);

                        var faderResetSelectSwitchGroup = new ControlGroup
                        (
                           "LogitonixTile.Plugin.SelectSwitchResetStripControls",
                            AssignerRegularity.Regular110,
                            stripRegular
                        );
                        faderResetSelectSwitchParentGroup.AddControlGroup(faderResetSelectSwitchGroup);

                        var paramGroup = new ControlGroup
                        (
                            "LogitonixTile.Plugin.ParamSelectSwitchResetStripControls",
                            AssignerRegularity.Regular110,
                            stripRegular
                        );
                        faderResetSelectSwitchGroup.AddControlGroup(paramGroup);

                        paramGroup.AddControl("SelectSwitch.ResetMode");
                        paramGroup.AddDummyControl();
                    }

                    // LCD
                    {
                        // Text
                        var textGroup = new ControlGroup
                        (
                            "LogitonixTile.Plugin.LCDStripControls",
                            AssignerRegularity.Regular110,
                            stripRegular
                        );
                        // Twelve display controls, matched in order by the twelve entries of the
                        // LCDStripFunctions group. For example the eleventh, BusCompMeter, meets
                        // GainReductionMeterInfo for BusCompressor and NoFunctionId for
                        // ChannelStrip.
                        pluginLayerGroup.AddControlGroup(textGroup);                        

                        textGroup.AddControl("Logitonix.DisplayTile.Strip.Display.MidZoneOn");
                        textGroup.AddControl("Logitonix.DisplayTile.Strip.Display.MidZoneHighlighted");
                        textGroup.AddControl("SlotDisplayLabel");
                        // TrackNameDisplayLengthLimiter is the control side of the TextLengthLimit
                        // built in BuildHelperFunctions; in this group it faces HostTrackName, the
                        // fourth LCD function.
                        textGroup.AddControl("TrackNameDisplayLengthLimiter");
                        textGroup.AddControl("Logitonix.DisplayTile.Strip.Display.ChannelTypeText");
                        textGroup.AddControl("Logitonix.DisplayTile.Strip.Display.TopBgColour");
                        textGroup.AddControl("SlotDisplayInputMeterMode");
                        textGroup.AddControl("Logitonix.DisplayTile.Strip.Display.FaderGainString");
                        textGroup.AddControl("Logitonix.DisplayTile.Strip.Display.ChanStripCompMeter");
                        textGroup.AddControl("Logitonix.DisplayTile.Strip.Display.ChanStripGateMeter");
                        textGroup.AddControl("Logitonix.DisplayTile.Strip.Display.BusCompMeter");
                        textGroup.AddControl("Logitonix.DisplayTile.Strip.Display.PluginSignalMeter");
                    }
                }                
            }
        }

        /// <summary>
        /// Collects tile and strip controls that the plugin layer leaves without functions, under
        /// one group placed second in the tile root, opposite the unnamed blank function group.
        /// </summary>
        private void BuildUnusedControlControlGroups(ControlGroup parentCtrlGroup, int tileRegular)
        {
            var unusedGroup = new ControlGroup
            (
                "LogitonixTile.Plugin.UnusedControls",
                AssignerRegularity.Regular85,
                tileRegular
            );
            parentCtrlGroup.AddControlGroup(unusedGroup);

            unusedGroup.AddControl("Logitonix.EncoderTile.FootSwitchA");
            unusedGroup.AddControl("Logitonix.EncoderTile.FootSwitchB");
            unusedGroup.AddControl("Logitonix.LeftTile.Channel.Switch");
            unusedGroup.AddControl("Logitonix.RightTile.Encoder.Switch.PH");
            unusedGroup.AddControl("Logitonix.RightTile.Encoder.Touch");
            unusedGroup.AddControl("Logitonix.RightTile.RecAll.Switch");
            unusedGroup.AddControl("Logitonix.RightTile.Nudge.Switch");
            unusedGroup.AddControl("Logitonix.RightTile.Focus.Switch");
            unusedGroup.AddControl("Logitonix.LeftTile.AutomationOff.Switch");
            unusedGroup.AddControl("Logitonix.LeftTile.AutomationRead.Switch");
            unusedGroup.AddControl("Logitonix.LeftTile.AutomationWrite.Switch");
            unusedGroup.AddControl("Logitonix.LeftTile.AutomationTrim.Switch");
            unusedGroup.AddControl("Logitonix.LeftTile.AutomationLatch.Switch");
            unusedGroup.AddControl("Logitonix.LeftTile.AutomationTouch.Switch");
            unusedGroup.AddControl("Logitonix.DisplayTile.Display.McuLayoutSubMode");
            unusedGroup.AddControl("Logitonix.DisplayTile.Display.HuiLayoutSubMode");
            unusedGroup.AddControl("Logitonix.DisplayTile.Display.DawDisconnected");
            unusedGroup.AddControl("Logitonix.DisplayTile.Display.DimWhenMidZoneHighlightOff");

            foreach (var stripRegular in RegularityUtils.GetPerStripRegularsForNucleusXTile(tileRegular))
            {
                var stripGroup = new ControlGroup
                (
                    "LogitonixTile.Plugin.UnusedStripControls",
                    AssignerRegularity.Regular110,
                    stripRegular
                );
                unusedGroup.AddControlGroup(stripGroup);

                // Per-strip unused controls, one Regular110 group for each strip of the tile.
                stripGroup.AddControl("Logitonix.DisplayTile.Strip.Display.HuiMcuMeter");

                stripGroup.AddControl("Logitonix.DisplayTile.Strip.Display.AutoMode");
                stripGroup.AddControl("Logitonix.DisplayTile.Strip.Display.AutoStatus");
                stripGroup.AddControl("Logitonix.DisplayTile.Strip.Display.PreOrPost");
                stripGroup.AddControl("Logitonix.DisplayTile.Strip.Display.TopMute");
                stripGroup.AddControl("Logitonix.DisplayTile.Strip.Display.Rec");
                stripGroup.AddControl("Logitonix.EncoderTile.Strip.Encoder.Touch");

                // The fader backstop control is listed only when Options.Options.HasBackstopPfl is
                // set, so the size of this strip group depends on that option.
                if (Options.Options.HasBackstopPfl)
                {
                    stripGroup.AddControl("Logitonix.EncoderTile.Strip.Fader.Backstop");
                }
            }
        }

        /// <summary>
        /// Function-side partner of BuildStaticPluginControlGroups, built in the same order.
        /// Entries added with an explicit Regular5 id and regular 0 name the same function id on
        /// every tile; the others are added by name alone.
        /// </summary>
        private void BuildStaticPluginFunctionGroups(FunctionGroup parentFuncGroup, int tileRegular)
        {
            var topGroup = new FunctionGroup
            (
                "LogitonixTile.Plugin.Functions.Static",
                AssignerRegularity.Regular85,
                tileRegular
            );
            parentFuncGroup.AddFunctionGroup(topGroup);

            topGroup.AddFunction("Momentary.EncoderFineAdjust");
            topGroup.AddFunction("EncoderFineAdjust");
            // Quick1 and Quick2 meet these two layer selectors, which the PluginType radio group
            // in BuildSelectionFunctions defines to put the ChannelStrip or BusCompressor per-type
            // group into this tile's PluginType slot.
            topGroup.AddFunction("SelectChanStripPluginLayer");
            topGroup.AddFunction("SelectBusCompPluginLayer");
            // Regular5 with regular 0 gives every tile the same function id, so each tile's
            // control at this position refers to one shared function.
            topGroup.AddFunction("PanAndFaderLevelSetToPlugins", AssignerRegularity.Regular5, 0, 0);
            topGroup.AddFunction("LitWhenOff.Momentary.SelectClearMode", AssignerRegularity.Regular5, 0, 0);
            topGroup.AddFunction("FlipToFaders", AssignerRegularity.Regular5, 0, 0);
            topGroup.AddFunction("Momentary.SelectSwitchResetMode", AssignerRegularity.Regular5, 0, 0);
            // The encoder switch and Nav switch meet PluginMixerEncoderScroll and
            // PluginMixerEncoderNav, which the encoder radio group defines per Regular85 tile in
            // BuildSelectionFunctions.
            topGroup.AddFunction("PluginMixerEncoderScroll");
            topGroup.AddFunction("PluginMixerEncoderNav");
            topGroup.AddFunction("PluginMixer.Play", AssignerRegularity.Regular5, 0, 0);
            topGroup.AddFunction("PluginMixer.Stop", AssignerRegularity.Regular5, 0, 0);
            topGroup.AddFunction("PluginMixer.Rw", AssignerRegularity.Regular5, 0, 0);
            topGroup.AddFunction("PluginMixer.Fw", AssignerRegularity.Regular5, 0, 0);
            topGroup.AddFunction("PluginMixer.Rec", AssignerRegularity.Regular5, 0, 0);
            topGroup.AddFunction("LCDTopModeTextMode", AssignerRegularity.Regular5, 0, 0);

            foreach (var stripRegular in RegularityUtils.GetPerStripRegularsForNucleusXTile(tileRegular))
            {
                var stripGroup = new FunctionGroup
                (
                    "LogitonixTile.Plugin.Functions.Static.Strip",
                    AssignerRegularity.Regular110,
                    stripRegular
                );
                topGroup.AddFunctionGroup(stripGroup);

                // LedOnId faces TopZoneOn for every strip, and LCDLowZoneModeVPotBar faces
                // LowZoneMode.
                stripGroup.AddFunction(LedOnId);
                stripGroup.AddFunction("LCDLowZoneModeVPotBar", AssignerRegularity.Regular5, 0, 0);
            }
        }

        /// <summary>
        /// Adds the blank PluginType slot to the tile's function root, then builds for each
        /// supported plugin type a per-type group holding nineteen tile entries, the Encoder slot,
        /// two top-switch entries and one strip group per strip. The per-type groups are not
        /// attached to the root; the PluginType radio group selects one by name, so every type must
        /// give the same entry counts for the per-type controls to line up with either choice.
        /// </summary>
        private void BuildPerPluginTypeFunctionGroups(FunctionGroup parentFuncGroup, int tileRegular)
        {
            parentFuncGroup.AddBlankFunctionGroup("PluginType");

            foreach (var pluginType in s_supportedPluginTypes)
            {
                // Group names embed pluginType by string concatenation; BuildSelectionFunctions
                // concatenates the same HostedPluginType values into its target names, so the two
                // stay in step as long as both keep this pattern.
                var topGroup = new FunctionGroup
                (
                    "LogitonixTile.Plugin.PerPluginTypeFunctions." + pluginType,
                    AssignerRegularity.Regular85,
                    tileRegular
                );

                // ChannelStrip's first five entries face Quick3, the layout sub mode display,
                // BankLeft, BankRight and Pan; the fifth is the PanPage selection function that
                // BuildAutoParamSelectionGroups registers under the page name PanPage.
                if (pluginType == HostedPluginType.ChannelStrip)
                {
                    topGroup.AddFunction("SelectChanStripInputMeter", AssignerRegularity.Regular5, 0, 0);
                    topGroup.AddFunction("PluginLayoutSubModeChannelStrip", AssignerRegularity.Regular5, 0, 0);                    
                    topGroup.AddFunction("BankLeft.ChannelStrip", AssignerRegularity.Regular5, 0, 0);
                    topGroup.AddFunction("BankRight.ChannelStrip", AssignerRegularity.Regular5, 0, 0);
                    topGroup.AddFunction(SelectedParamGroupSwapCreator.GetSelectionFunctionName("PanPage", pluginType), AssignerRegularity.Regular5, 0, 0);
                }
                else if (pluginType == HostedPluginType.BusCompressor)
                {
                    // BusCompressor fills the input meter, bank and pan positions with
                    // NoFunctionId so its first five entries still face the five controls from
                    // Quick3 to Pan.
                    topGroup.AddFunction(NoFunctionId);
                    topGroup.AddFunction("PluginLayoutSubModeBusComp", AssignerRegularity.Regular5, 0, 0);
                    topGroup.AddFunction(NoFunctionId);
                    topGroup.AddFunction(NoFunctionId);
                    topGroup.AddFunction(NoFunctionId);
                }
                else
                {
                    // Reached only for a type listed in s_supportedPluginTypes that has no branch
                    // above.
                    PriroraAssert.Fail("NucleusPluginTileGroups.BuildStripFunctionGroups needs support for new plugin type");
                }

                // Sixth entry, facing the VPot switch; SelectVPot for the type is a page selector
                // defined by the SwitchPage radio groups in BuildSelectionFunctions.
                topGroup.AddFunction("SelectVPot." + pluginType, AssignerRegularity.Regular5, 0, 0);

                // Soft key positions always total five: ChannelStrip gets SelectSoftKeyBank1 to 5,
                // while BusCompressor gets SelectSoftKeyBank1 and then NoFunctionId four times,
                // because the second loop runs from maxSoftKeyGroup + 1 = 2 up to 5.
                var maxSoftKeyGroup = (pluginType == HostedPluginType.BusCompressor ? 1 : 5);
                for (int soft = 1; soft <= maxSoftKeyGroup; ++soft)
                {
                    topGroup.AddFunction("SelectSoftKeyBank" + soft + "." + pluginType, AssignerRegularity.Regular5, 0, 0);
                }

                for (int soft = maxSoftKeyGroup + 1; soft <= 5; ++soft)
                {
                    topGroup.AddFunction(NoFunctionId);
                }

                // Eight send positions face Plugin1 to Plugin8; only ChannelStrip gets
                // SelectSendsPage1 to 8, which share one IntercancelSet in
                // BuildSelectionFunctions, and any other type gets NoFunctionId in each.
                for (int send = 1; send <= 8; ++send)
                {
                    var sendSwitch = (pluginType == HostedPluginType.ChannelStrip) ? new FunctionId("SelectSendsPage" + send, AssignerRegularity.Regular5, 0) : NoFunctionId;
                    topGroup.AddFunction(sendSwitch);
                }

                // Blank Encoder slot facing the encoder control subgroup; the radio group driven
                // by PluginMixerEncoderScroll and PluginMixerEncoderNav fills it.
                topGroup.AddBlankFunctionGroup("Encoder");

                {
                    // The EncoderNav and EncoderScroll groups are reached only by name from that
                    // radio group; for BusCompressor the scroll group holds NoFunctionId, so the
                    // tile encoder has no scroll function for that type.
                    var encoderPluginTypeNavGroup = new FunctionGroup
                    (
                        "LogitonixTile.Plugin.PerPluginTypeFunctions.EncoderNav." + pluginType,
                        AssignerRegularity.Regular85,
                        tileRegular
                    );
                    encoderPluginTypeNavGroup.AddFunction("PluginMixer.NavModeEncoder", AssignerRegularity.Regular5, 0, 0);

                    var encoderPluginTypeScrollGroup = new FunctionGroup
                    (
                        "LogitonixTile.Plugin.PerPluginTypeFunctions.EncoderScroll." + pluginType,
                        AssignerRegularity.Regular85,
                        tileRegular
                    );
                    if (pluginType == HostedPluginType.ChannelStrip)
                    {
                        encoderPluginTypeScrollGroup.AddFunction("Scroll.ChannelStrip", AssignerRegularity.Regular5, 0, 0);
                    }
                    else 
                    {
                        encoderPluginTypeScrollGroup.AddFunction(NoFunctionId);
                    }
                }

                {                    
                    // Per-type top-switch group with a blank SwitchPage slot, which the page radio
                    // groups fill with TopSwitches.VPot or one of the TopSwitches bank pages for
                    // this type.
                    var topFuncGroup = new FunctionGroup
                    (
                        "LogitonixTile.Plugin.TopSwitchFunctions." + pluginType,
                        AssignerRegularity.Regular85,
                        tileRegular
                    );

                    topFuncGroup.AddBlankFunctionGroup("SwitchPage");
                    // Called for every tile and every type, but the static set lets only the first
                    // call per type build the shared Regular5 page groups.
                    EnsureTopSwitchFunctionGroupsBuilt(pluginType);

                    // For ChannelStrip both top-switch entries are blank slots that LED-driven
                    // swappers fill: with TopSwitchFunctions.ChannelStrip by default, or with the
                    // Sends groups for entries triggered by a SelectSendsPage function. For other
                    // types the group built above is added directly.
                    if (pluginType == HostedPluginType.ChannelStrip)
                    {
                        topGroup.AddBlankFunctionGroup("TopSwitchFunctionSwap");
                        topGroup.AddBlankFunctionGroup("TopSwitchAdapterSwap");

                        // Sends page
                        {
                            // The Sends groups are built here but only reached by name: the
                            // swappers put them into the two swap slots, and their SendsPage slots
                            // receive TopSwitches.SendsN or its TextAdapters variant.
                            var pageSwapGroup = new FunctionGroup
                            (
                                "LogitonixTile.Plugin.TopSwitchFunctions.Sends." + pluginType,
                                AssignerRegularity.Regular85,
                                tileRegular
                            );

                            pageSwapGroup.AddBlankFunctionGroup("SendsPage");
                        }

                        {
                            var pageTextSwapGroup = new FunctionGroup
                            (
                                "LogitonixTile.Plugin.TopSwitchFunctions.Sends.TextAdapters." + pluginType,
                                AssignerRegularity.Regular85,
                                tileRegular
                            );

                            pageTextSwapGroup.AddBlankFunctionGroup("SendsPage");
                        }

                    }
                    else 
                    {
                        topGroup.AddFunctionGroup(topFuncGroup);
                        topGroup.AddFunctionGroup(topFuncGroup);
                    }

                    // One StripFunctions group per strip and type, each with a
                    // StripPluginRegularity slot and its own PluginFunctionGroupGroupSwapper over
                    // that slot.
                    foreach (var stripRegular in RegularityUtils.GetPerStripRegularsForNucleusXTile(tileRegular))
                    {
                        var pluginRegularityFuncGroup = new FunctionGroup
                        (
                            "LogitonixTile.Plugin.StripFunctions." + pluginType,
                            AssignerRegularity.Regular110,
                            stripRegular
                        );
                        topGroup.AddFunctionGroup(pluginRegularityFuncGroup);

                        // Plugin layer specific functions override top level behaviour
                        pluginRegularityFuncGroup.AddBlankFunctionGroup("StripPluginRegularity");

                        // A new swapper per strip group, so strips choose their regularity group
                        // independently; every regularity group built below for this strip is
                        // handed this one swapper.
                        PluginFunctionGroupGroupSwapper pluginRegStripFuncs = new PluginFunctionGroupGroupSwapper
                        (
                            pluginRegularityFuncGroup,
                            "StripPluginRegularity"
                        );                        

                        // One PluginLayerFunctionGroup per expected regularity of the type, each
                        // handed the strip's swapper, giving the swapper one candidate per
                        // regularity.
                        foreach (var pluginRegularity in pluginType.GetExpectedRegularities())                        
                        {
                            BuildPerPluginRegularityStripGroup(pluginType, pluginRegularity, stripRegular, pluginRegStripFuncs);
                        }
                        
                    }
                }
            }
        }

        /// <summary>
        /// Builds the Regular5 page groups that fill the SwitchPage slot for one plugin type and,
        /// for ChannelStrip, the per-tile TopSwitches.SendsN groups. HashSet.Add returns true only
        /// the first time a type is added, so the build runs once per type even though
        /// BuildPerPluginTypeFunctionGroups calls this for every tile. Each page group holds eight
        /// strip groups with one page-selection function or NoFunctionId each, then two functions
        /// for PageLeft and PageRight that select the neighbouring pages.
        /// </summary>
        private static void EnsureTopSwitchFunctionGroupsBuilt(HostedPluginType pluginType)
        {
            var didBuild = false;
            lock (s_pluginTypeTopSwitchGroupsBuilt)
            {
                didBuild = s_pluginTypeTopSwitchGroupsBuilt.Add(pluginType);
            }

            if (didBuild)
            {
                FunctionGroup mappingGroup = null;

                if(pluginType == HostedPluginType.ChannelStrip)
                {
                    // VPot page: strip N gets the selection function that GetSelectionFunctionName
                    // gives for array entry N-1, and BuildAutoParamSelectionGroups registers a
                    // page under the same name string.
                    mappingGroup = new FunctionGroup
                    (
                        "LogitonixTile.Plugin.TopSwitches.VPot." + pluginType,
                        AssignerRegularity.Regular5,
                        0
                    );

                    // VPot controls                    
                    string[] topSwitchFunctionNames = new string[]
                    {
                        // Page 1
                        "BypassPage",
                        "InputTrimPage",
                        "PhasePage",

                        // Saturator controls
                        "SatnInPage",
                        "SatnAmtPage",

                        null,

                        "OutputTrimPage",

                        "HqModePage"
                    };

                    // The strip loop reads indexes 0 to 7, so an array shorter than eight would
                    // throw IndexOutOfRangeException; the assert reports the mismatch before the
                    // loop with a clearer message.
                    PriroraAssert.Assert(topSwitchFunctionNames.Length == 8,
                        "Number of function names doesn't match number of strips in NucleusPluginTileGroups");

                    for (int strip = 1; strip <= 8; strip++)
                    {
                        var stripGroup = new FunctionGroup
                        (
                            mappingGroup.Id.Name + "Strip" + strip,
                            AssignerRegularity.Regular5,
                            0
                        );
                        mappingGroup.AddFunctionGroup(stripGroup);

                        // A null entry gives that strip NoFunctionId; strip 6 here reads index 5,
                        // which is null, so the sixth top switch has no page selection on the VPot
                        // page.
                        if (topSwitchFunctionNames[strip - 1] == null)
                        {
                            stripGroup.AddFunction(NoFunctionId);
                        }
                        else
                        {
                            stripGroup.AddFunction
                            (
                                SelectedParamGroupSwapCreator.GetSelectionFunctionName
                                (
                                    topSwitchFunctionNames[strip - 1],
                                    pluginType
                                )
                            );
                        }
                    }

                    // PageLeft gets NoFunctionId because VPot is the first page, and PageRight
                    // selects Bank1; the groups below continue the chain so the page buttons step
                    // VPot, Bank1, Bank2, Bank3, Bank4, Bank5 and back.
                    mappingGroup.AddFunction(NoFunctionId);
                    mappingGroup.AddFunction("SelectSoftKeyBank1." + pluginType);

                    // mappingGroup is reused for each page in turn; the page radio groups in
                    // BuildSelectionFunctions refer to each page by its name, not through this
                    // variable.
                    mappingGroup = new FunctionGroup
                    (
                        "LogitonixTile.Plugin.TopSwitches.Bank1." + pluginType,
                        AssignerRegularity.Regular5,
                        0
                    );                    

                    // TopSwitches.Bank1 page: width on strip 1, A/B on strip 4, the two filters,
                    // EQ in and EQ type on strips 5 to 8, and NoFunctionId on strips 2 and 3.
                    string[] bank1TopSwitchFunctionNames = new string[]
                    {
                        // Page 1
                        "WidthPage",
                        null,
                        null,
                        "StateASelectedPage",

                        "HighPassPage",
                        "LowPassPage",
                        "EQInPage",
                        "EQESeriesPage"
                    };                    

                    PriroraAssert.Assert(bank1TopSwitchFunctionNames.Length == 8,
                        "Number of function names doesn't match number of strips in " + 
                        "NucleusPluginTileGroups");

                    for (int strip = 1; strip <= 8; strip++)
                    {
                        var stripGroup = new FunctionGroup
                        (
                            mappingGroup.Id.Name + "Strip" + strip,
                            AssignerRegularity.Regular5,
                            0
                        );
                        mappingGroup.AddFunctionGroup(stripGroup);

                        if (bank1TopSwitchFunctionNames[strip - 1] == null)
                        {
                            stripGroup.AddFunction(NoFunctionId);
                        }
                        else
                        {
                            stripGroup.AddFunction
                            (
                                SelectedParamGroupSwapCreator.GetSelectionFunctionName
                                (
                                    bank1TopSwitchFunctionNames[strip - 1],
                                    pluginType
                                )
                            );
                        }
                    }

                    // On TopSwitches.Bank1, PageLeft returns to the VPot page and PageRight moves
                    // to Bank2.
                    mappingGroup.AddFunction("SelectVPot." + pluginType);
                    mappingGroup.AddFunction("SelectSoftKeyBank2." + pluginType);

                    mappingGroup = new FunctionGroup
                    (
                        "LogitonixTile.Plugin.TopSwitches.Bank2." + pluginType,
                        AssignerRegularity.Regular5,
                        0
                    );
                    
                    // TopSwitches.Bank2 page: low EQ selections on strips 1 to 3 and low-mid EQ on
                    // strips 5 to 7, with NoFunctionId on strips 4 and 8.
                    string[] bank3TopSwitchFunctionNames = new string[]
                    {
                        // Page 1
                        "LFFreqPage",
                        "LFGainPage",
                        "LFTypePage",
                        null,

                        "LMFFreqPage",
                        "LMFGainPage",
                        "LMFQPage",
                        null
                    };

                    PriroraAssert.Assert(bank3TopSwitchFunctionNames.Length == 8,
                        "Number of function names doesn't match number of strips in " +
                        "NucleusPluginTileGroups");

                    for (int strip = 1; strip <= 8; strip++)
                    {
                        var stripGroup = new FunctionGroup
                        (
                            mappingGroup.Id.Name + "Strip" + strip,
                            AssignerRegularity.Regular5,
                            0
                        );
                        mappingGroup.AddFunctionGroup(stripGroup);

                        if (bank3TopSwitchFunctionNames[strip - 1] == null)
                        {
                            stripGroup.AddFunction(NoFunctionId);
                        }
                        else
                        {
                            stripGroup.AddFunction
                            (
                                SelectedParamGroupSwapCreator.GetSelectionFunctionName
                                (
                                    bank3TopSwitchFunctionNames[strip - 1],
                                    pluginType
                                )
                            );
                        }
                    }

                    // On TopSwitches.Bank2, PageLeft returns to Bank1 and PageRight moves to
                    // Bank3.
                    mappingGroup.AddFunction("SelectSoftKeyBank1." + pluginType);
                    mappingGroup.AddFunction("SelectSoftKeyBank3." + pluginType);

                    mappingGroup = new FunctionGroup
                    (
                        "LogitonixTile.Plugin.TopSwitches.Bank3." + pluginType,
                        AssignerRegularity.Regular5,
                        0
                    );
                    
                    // TopSwitches.Bank3 page: high-mid EQ on strips 1 to 3, NoFunctionId on strips
                    // 4 and 5, and high EQ on strips 6 to 8.
                    string[] bank2TopSwitchFunctionNames = new string[]
                    {
                        // Page 1
                        "HMFFreqPage",
                        "HMFGainPage",
                        "HMFQPage",
                        null,
                        null,

                        "HFFreqPage",
                        "HFGainPage",
                        "HFTypePage"
                    };

                    PriroraAssert.Assert(bank2TopSwitchFunctionNames.Length == 8,
                        "Number of function names doesn't match number of strips in " +
                        "NucleusPluginTileGroups");

                    for (int strip = 1; strip <= 8; strip++)
                    {
                        var stripGroup = new FunctionGroup
                        (
                            mappingGroup.Id.Name + "Strip" + strip,
                            AssignerRegularity.Regular5,
                            0
                        );
                        mappingGroup.AddFunctionGroup(stripGroup);

                        if (bank2TopSwitchFunctionNames[strip - 1] == null)
                        {
                            stripGroup.AddFunction(NoFunctionId);
                        }
                        else
                        {
                            stripGroup.AddFunction
                            (
                                SelectedParamGroupSwapCreator.GetSelectionFunctionName
                                (
                                    bank2TopSwitchFunctionNames[strip - 1],
                                    pluginType
                                )
                            );
                        }
                    }

                    // On TopSwitches.Bank3, PageLeft returns to Bank2 and PageRight moves to
                    // Bank4.
                    mappingGroup.AddFunction("SelectSoftKeyBank2." + pluginType);
                    mappingGroup.AddFunction("SelectSoftKeyBank4." + pluginType);

                    mappingGroup = new FunctionGroup
                    (
                        "LogitonixTile.Plugin.TopSwitches.Bank4." + pluginType,
                        AssignerRegularity.Regular5,
                        0
                    );

                    // TopSwitches.Bank4 page: dynamics in and six compressor selections on strips
                    // 1 to 7, and NoFunctionId on strip 8.
                    string[] bank4TopSwitchFunctionNames = new string[]
                    {
                        // Page 1
                        "DynInPage",
                        "CompMixPage",
                        "CompRatioPage",
                        "CompThreshPage",

                        "CompReleasePage",
                        "CompAttackPage",
                        "CompPeakPage",
                        null
                    };

                    PriroraAssert.Assert(bank4TopSwitchFunctionNames.Length == 8,
                        "Number of function names doesn't match number of strips in " +
                        "NucleusPluginTileGroups");

                    for (int strip = 1; strip <= 8; strip++)
                    {
                        var stripGroup = new FunctionGroup
                        (
                            mappingGroup.Id.Name + "Strip" + strip,
                            AssignerRegularity.Regular5,
                            0
                        );
                        mappingGroup.AddFunctionGroup(stripGroup);

                        if (bank4TopSwitchFunctionNames[strip - 1] == null)
                        {
                            stripGroup.AddFunction(NoFunctionId);
                        }
                        else
                        {
                            stripGroup.AddFunction
                            (
                                SelectedParamGroupSwapCreator.GetSelectionFunctionName
                                (
                                    bank4TopSwitchFunctionNames[strip - 1],
                                    pluginType
                                )
                            );
                        }
                    }

                    // On TopSwitches.Bank4, PageLeft returns to Bank3 and PageRight moves to
                    // Bank5.
                    mappingGroup.AddFunction("SelectSoftKeyBank3." + pluginType);
                    mappingGroup.AddFunction("SelectSoftKeyBank5." + pluginType);

                    mappingGroup = new FunctionGroup
                    (
                        "LogitonixTile.Plugin.TopSwitches.Bank5." + pluginType,
                        AssignerRegularity.Regular5,
                        0
                    );

                    // TopSwitches.Bank5 page: NoFunctionId on strips 1 and 2, and six gate
                    // selections on strips 3 to 8.
                    string[] bank5TopSwitchFunctionNames = new string[]
                    {
                        // Page 1
                        null,
                        null,
                        "GateRelPage",
                        "GateThreshPage",

                        "GateRangePage",
                        "GateHoldPage",
                        "GateFastAttackPage",
                        "GateExpPage"
                    };

                    PriroraAssert.Assert(bank5TopSwitchFunctionNames.Length == 8,
                        "Number of function names doesn't match number of strips in " +
                        "NucleusPluginTileGroups");

                    for (int strip = 1; strip <= 8; strip++)
                    {
                        var stripGroup = new FunctionGroup
                        (
                            mappingGroup.Id.Name + "Strip" + strip,
                            AssignerRegularity.Regular5,
                            0
                        );
                        mappingGroup.AddFunctionGroup(stripGroup);

                        if (bank5TopSwitchFunctionNames[strip - 1] == null)
                        {
                            stripGroup.AddFunction(NoFunctionId);
                        }
                        else
                        {
                            stripGroup.AddFunction
                            (
                                SelectedParamGroupSwapCreator.GetSelectionFunctionName
                                (
                                    bank5TopSwitchFunctionNames[strip - 1],
                                    pluginType
                                )
                            );
                        }
                    }

                    mappingGroup.AddFunction("SelectSoftKeyBank4." + pluginType);
                    // Bank5 is the last ChannelStrip page, so PageRight gets NoFunctionId and the
                    // chain ends here.
                    mappingGroup.AddFunction(NoFunctionId);

                    // Sends groups are built per Regular85 tile because each holds Regular110 ids
                    // for that tile's strips. stripCount is the send number, 1 to 8, and the inner
                    // array gives a plain and a TextAdapters variant of each send's group.
                    foreach (var tileRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Regular85))
                    {
                        for (int stripCount = 1; stripCount <= 8; stripCount++)
                        {
                            foreach (var adaptorNamePart in new string[] { "", ".TextAdapters" })
                            {
                                mappingGroup = new FunctionGroup
                                (
                                    "LogitonixTile.Plugin.TopSwitches.Sends" + stripCount + adaptorNamePart,
                                    AssignerRegularity.Regular85,
                                    tileRegular
                                );
                                // Strip numbers run across tiles in blocks of eight: tileRegular 1
                                // gives firstStripNumber 0 and strips 1 to 8, and tileRegular 2
                                // gives firstStripNumber 8 and strips 9 to 16.
                                int firstStripNumber = (tileRegular - 1) * 8;

                                for (int stripOffset = 1; stripOffset <= 8; stripOffset++)
                                {
                                    // Each strip offset gets a blank StripRegularitySwapN slot and
                                    // its own swapper, so that slot can hold the DawSendOn group
                                    // of whichever regularity the swapper picks for that strip.
                                    mappingGroup.AddBlankFunctionGroup("StripRegularitySwap" + stripOffset);
                                    var stripNumber = stripOffset + firstStripNumber;

                                    PluginFunctionGroupGroupSwapper pluginRegStripFuncs = new PluginFunctionGroupGroupSwapper
                                    (
                                        mappingGroup,
                                        "StripRegularitySwap" + stripOffset
                                    );

                                    foreach (var pluginRegularity in HostedPluginType.ChannelStrip.GetExpectedRegularities())
                                    {
                                        // For example tile 2, send 3 and offset 1 give strip 9 and
                                        // a group named from the page group's id name plus Strip9
                                        // and the regularity, holding DawSendOn3 or its
                                        // TextAdapter variant.
                                        var pluginRegStrip = new PluginLayerFunctionGroup
                                        (
                                            mappingGroup.Id.Name + "Strip" + stripNumber + "." + pluginRegularity,
                                            AssignerRegularity.Regular110,                                            
                                            stripNumber,
                                            0, pluginRegularity,
                                            groupSwapper: pluginRegStripFuncs
                                        );

                                        // The TextAdapters variant ends up in the
                                        // TopSwitchAdapterSwap path, which faces the top LCD
                                        // labels, while the plain variant ends up in
                                        // TopSwitchFunctionSwap, which faces the top switches.
                                        if (adaptorNamePart == ".TextAdapters")
                                        {
                                            pluginRegStrip.AddPluginFunction("DawSendOn" + stripCount + ".TextAdapter");
                                        }
                                        else
                                        {
                                            pluginRegStrip.AddPluginFunction("DawSendOn" + stripCount);
                                        }
                                    }
                                }

                                // Dummy send offs for the control on the top page of the tile
                                mappingGroup.AddFunction(NoFunctionId);
                                mappingGroup.AddFunction(NoFunctionId);
                            }
                        }
                    }
                }
                else if(pluginType == HostedPluginType.BusCompressor)
                {
                    // Bus compressor VPot page: all eight strips carry a page selection, from
                    // ThreshPage on strip 1 to InPage on strip 8.
                    mappingGroup = new FunctionGroup
                    (
                        "LogitonixTile.Plugin.TopSwitches.VPot." + pluginType,
                        AssignerRegularity.Regular5,
                        0
                    );

                    // VPot controls                    
                    string[] topSwitchFunctionNames = new string[]
                    {
                        // Page 1
                        "ThreshPage",
                        "AttackPage",
                        "ReleasePage",
                        "RatioPage",

                        "SideChainHPFPage", 
                        "MixPage",
                        "ExtScPage",                        
                        "InPage"
                    };

                    for (int strip = 1; strip <= 8; strip++)
                    {
                        var stripGroup = new FunctionGroup
                        (
                            mappingGroup.Id.Name + "Strip" + strip,
                            AssignerRegularity.Regular5,
                            0
                        );
                        mappingGroup.AddFunctionGroup(stripGroup);

                        if (topSwitchFunctionNames[strip - 1] == null)
                        {
                            stripGroup.AddFunction(NoFunctionId);
                        }
                        else
                        {
                            stripGroup.AddFunction
                            (
                                SelectedParamGroupSwapCreator.GetSelectionFunctionName
                                (
                                    topSwitchFunctionNames[strip - 1],
                                    pluginType
                                )
                            );
                        }
                    }

                    // Bus compressor pages form a two-page chain: VPot's PageRight selects Bank1,
                    // and Bank1's PageLeft returns to VPot.
                    mappingGroup.AddFunction(NoFunctionId);
                    mappingGroup.AddFunction("SelectSoftKeyBank1." + pluginType);

                    mappingGroup = new FunctionGroup
                    (
                        "LogitonixTile.Plugin.TopSwitches.Bank1." + pluginType,
                        AssignerRegularity.Regular5,
                        0
                    );

                    // Only strip 1 on the bus compressor Bank1 page selects a page,
                    // MakeupGainPage; the other seven strips get NoFunctionId.
                    string[] bank1TopSwitchFunctionNames = new string[]
                    {
                        // Page 1
                        "MakeupGainPage",
                        null,
                        null,
                        null,

                        null,                        
                        null,
                        null,
                        null
                    };

                    for (int strip = 1; strip <= 8; strip++)
                    {
                        var stripGroup = new FunctionGroup
                        (
                            mappingGroup.Id.Name + "Strip" + strip,
                            AssignerRegularity.Regular5,
                            0
                        );
                        mappingGroup.AddFunctionGroup(stripGroup);

                        if (bank1TopSwitchFunctionNames[strip - 1] == null)
                        {
                            stripGroup.AddFunction(NoFunctionId);
                        }
                        else
                        {
                            stripGroup.AddFunction
                            (
                                SelectedParamGroupSwapCreator.GetSelectionFunctionName
                                (
                                    bank1TopSwitchFunctionNames[strip - 1],
                                    pluginType
                                )
                            );
                        }
                    }

                    // Bank1 is the last bus compressor page: PageLeft returns to VPot and
                    // PageRight gets NoFunctionId.
                    mappingGroup.AddFunction("SelectVPot." + pluginType);
                    mappingGroup.AddFunction(NoFunctionId);
                
                }
                else 
                {
                    // Reached only for a plugin type with no page layout above, which builds no
                    // page groups for that type.
                    PriroraAssert.Fail("EnsureTopSwitchFunctionGroupsBuilt can't build groups for " + pluginType);
                }
            }
        }

        /// <summary>
        /// Builds the function tree for one plugin regularity on one strip, laid out to face the
        /// PluginRegularity control group: the Clearable slot, three single functions, the encoder
        /// and encoder-adapter groups, the fader flip parent and the LCD group. The top group is
        /// handed the strip's swapper; subgroups reached later by name are created with
        /// groupSwapper null. Plugin functions go through AddPluginFunction and shared functions
        /// through AddFunction, while BusCompressor fills positions it has no function for with
        /// NoFunctionId.
        /// </summary>
        private PluginLayerFunctionGroup BuildPerPluginRegularityStripGroup(HostedPluginType pluginType, AssignerRegularity pluginRegularity, int stripRegular, PluginFunctionGroupGroupSwapper pluginRegularityGroupSwapper)
        {
            // The name carries only the regularity; the Regular110 strip id tells strips apart.
            var topGroup = new PluginLayerFunctionGroup
            (
                "LogitonixTile.Plugin.StripFunctions." + pluginRegularity,
                AssignerRegularity.Regular110,
                stripRegular,
                0, pluginRegularity,
                groupSwapper: pluginRegularityGroupSwapper
            );

            // Used as base for controls that can be mapped to parameters.
            {
                // Controls subgroup
                {
                    // Some controls need not work in clear mode. To support this the 'Clearable'
                    // subgroup has controls above that we could have in the base 'StripControls'
                    // group, we can then make a group inside Clearable that is the main one, or
                    // choose one of the others below where controls are missing for clear mode
                    // etc.
                    {
                        // Blank Clearable slot; the SelectClearModeOff and SelectClearMode radio
                        // group in BuildSelectionFunctions fills it with one of the two groups
                        // below, both named per regularity and both two entries long.
                        topGroup.AddBlankFunctionGroup("Clearable");
                        // Created with groupSwapper null and not attached here; the Clearable
                        // radio group reaches it by the name ClearableStripFunctions plus the
                        // regularity.
                        var groupFunctions = new PluginLayerFunctionGroup
                        (
                            "LogitonixTile.Plugin.ClearableStripFunctions." + pluginRegularity,
                            AssignerRegularity.Regular110,
                            stripRegular,
                            0, pluginRegularity,
                            groupSwapper: null
                        );

                        if (pluginType == HostedPluginType.ChannelStrip)
                        {
                            // Solo2 and Cut2 are the normal-mode pair; the clear-mode group below
                            // uses SoloClear and CutClear in the same two positions.
                            groupFunctions.AddPluginFunction("Solo2");
                            groupFunctions.AddPluginFunction("Cut2");
                        }
                        else
                        {
                            // No plugin controls, just use blank functions
                            groupFunctions.AddFunction(NoFunctionId);
                            groupFunctions.AddFunction(NoFunctionId);
                        }
                    }

                    {
                        // Clear-mode twin of the group above, chosen by SelectClearMode.
                        // BusCompressor again gets two NoFunctionId entries, so both choices keep
                        // two positions opposite solo and cut.
                        var groupFunctions = new PluginLayerFunctionGroup
                        (
                            "LogitonixTile.Plugin.ClearModeClearableStripFunctions." + pluginRegularity,
                            AssignerRegularity.Regular110,
                            stripRegular,
                            0, pluginRegularity,
                            groupSwapper: null
                        );

                        if (pluginType == HostedPluginType.ChannelStrip)
                        {
                            groupFunctions.AddPluginFunction("SoloClear");
                            groupFunctions.AddPluginFunction("CutClear");
                        }
                        else
                        {
                            // No plugin controls, just use blank functions
                            groupFunctions.AddFunction(NoFunctionId);
                            groupFunctions.AddFunction(NoFunctionId);
                        }
                    }
                }

                if (pluginType == HostedPluginType.ChannelStrip)
                {
                    // Faces the soft key colour control; BusCompressor leaves that position to
                    // NoFunctionId.
                    topGroup.AddPluginFunction("HostTrackColour.LedColourType");
                }
                else 
                {
                    topGroup.AddFunction(NoFunctionId);
                }
                
                // IsSelected faces the SelectSwitch.NormalMode control of the strip.
                topGroup.AddPluginFunction("IsSelected");

                // FaderTouch.IsSelected is the id that BuildAnyPluginTypeHelperFunctions passes to
                // a TwoToOneSwitch for each regularity and regular, from the plugin-instance
                // callbacks.
                topGroup.AddPluginFunction("FaderTouch.IsSelected");

                // Encoder
                {
                    // The encoder and encoder-adapter groups take the same content: for
                    // BusCompressor the same parameter group object is added to both, and for
                    // ChannelStrip each gets a blank slot that the sends swappers fill from one
                    // shared list of groups.
                    var encoderGroup = new FunctionGroup
                    (
                        "LogitonixTile.Plugin.EncoderFunctions." + pluginRegularity,
                        AssignerRegularity.Regular110,
                        stripRegular
                    );
                    topGroup.AddFunctionGroup(encoderGroup);

                    var firstAdaptorGroup = new FunctionGroup
                    (
                        "LogitonixTile.Plugin.EncoderAdapterFunctions." + pluginRegularity,
                        AssignerRegularity.Regular110,
                        stripRegular
                    );
                    topGroup.AddFunctionGroup(firstAdaptorGroup);

                    var paramEncoderStrip = new FunctionGroup
                    (
                        "LogitonixTile.Plugin.Parameters.EncoderFunctions." + pluginRegularity,
                        AssignerRegularity.Regular110,
                        stripRegular
                    );
                    // Only non-ChannelStrip types attach the parameter group directly;
                    // ChannelStrip reaches it through the sends swappers, whose trigger-less first
                    // entry names Parameters.EncoderFunctions with the regularity.
                    if (pluginType != HostedPluginType.ChannelStrip)
                    {
                        encoderGroup.AddFunctionGroup(paramEncoderStrip);
                        firstAdaptorGroup.AddFunctionGroup(paramEncoderStrip);
                    }                    

                    // Param slot, filled by the selection functions that
                    // SelectedParamGroupSwapCreator makes for this type against the
                    // Parameters.EncoderFunctions groups and their Param slot.
                    paramEncoderStrip.AddBlankFunctionGroup("Param");                    
      
                    if (pluginType == HostedPluginType.ChannelStrip)
                    {
                        // ChannelStrip gets blank EncoderStripControls and EncoderStripAdapters
                        // slots, the slot names given to the two sends swappers built per strip
                        // regular in BuildSelectionFunctions.
                        encoderGroup.AddBlankFunctionGroup("EncoderStripControls");
                        firstAdaptorGroup.AddBlankFunctionGroup("EncoderStripAdapters");

                        // Eight sends groups per regularity, each holding a two-entry
                        // PluginLayerFunctionGroup that matches the encoder's position and switch
                        // controls. They are attached to nothing here; the swappers list them by
                        // name against SelectSendsPage1 to 8.
                        for (int send = 1; send <= 8; ++send)
                        {
                            var encoderSendsGroup = new FunctionGroup
                            (
                                "LogitonixTile.Plugin.Sends" + send + ".EncoderFunctions." + pluginRegularity,
                                AssignerRegularity.Regular110,
                                stripRegular
                            );

                            // Some more blank groups to allow for mappings when no composite pages,
                            // and no send home functions.
                            var sendPageGroup = new PluginLayerFunctionGroup
                            (
                                "LogitonixTile.Plugin.Sends" + send + ".EncoderFunctions." + pluginRegularity + ".Dummy",
                                AssignerRegularity.Regular110,
                                stripRegular,
                                0, pluginRegularity,
                                groupSwapper: null
                            );
                            encoderSendsGroup.AddFunctionGroup(sendPageGroup);

                            // Send level and its reset, in the order of the encoder position and
                            // push switch.
                            sendPageGroup.AddPluginFunction("DawSendLevel" + send);
                            sendPageGroup.AddPluginFunction("Reset.DawSendLevel" + send);
                        }
                    }
                }

                // Fader
                {
                    // Parent so it be selected by a group driven by the faderFlip function, that 
                    // needs to be shared with the channel strip layer. However - there can only be
                    // one referencing a common group swapper per surface tile (mapping class)...
                    // link all the child group swappers to the top level swapper.
                    var faderFlipParent = new FunctionGroup
                    (
                        "LogitonixTile.Plugin.FaderFunctions." + pluginRegularity + ".Parent",
                        AssignerRegularity.Regular110,
                        stripRegular
                    );
                    topGroup.AddFunctionGroup(faderFlipParent);

                    // Child group taking the actual fader assignments
                    var topFaderGroup = new FunctionGroup
                    (
                        "LogitonixTile.Plugin.FaderFunctions." + pluginRegularity,
                        AssignerRegularity.Regular110,
                        stripRegular
                    );
                    topGroup.AddFunctionGroup(faderFlipParent);
                    // FaderFlip slot: the FlipToFadersOff and FlipToFaders radio group targets the
                    // group named FaderFunctions plus the regularity plus .Parent and fills this
                    // slot with FaderFunctions or EncoderFunctions for the same regularity.
                    faderFlipParent.AddBlankFunctionGroup("FaderFlip");

                    var dummyFaderGroup = new FunctionGroup
                    (
                        "LogitonixTile.Plugin.FaderFunctions." + pluginRegularity + ".Dummy",
                        AssignerRegularity.Regular110,
                        stripRegular
                    );
                    // The path from the fader parent through topFaderGroup and the Dummy group
                    // down to ParamFaderFunctions has four levels, as the fader control path has
                    // from FaderParameter down to ParamFaderStripControls.
                    topFaderGroup.AddFunctionGroup(dummyFaderGroup);

                    var paramFaderStrip = new PluginLayerFunctionGroup
                    (
                        "LogitonixTile.Plugin.ParamFaderFunctions." + pluginRegularity,
                        AssignerRegularity.Regular110,
                        stripRegular,
                        0, pluginRegularity,
                        groupSwapper: null
                    );
                    dummyFaderGroup.AddFunctionGroup(paramFaderStrip);

                    if (pluginType == HostedPluginType.ChannelStrip)
                    {
                        // The ChannelStrip fader drives DawFaderLevelOrPluginFaderLevel and the
                        // BusCompressor fader drives MakeupGain; both are followed by
                        // NoFunctionId, facing the dummy control.
                        paramFaderStrip.AddPluginFunction("DawFaderLevelOrPluginFaderLevel");
                    }
                    else if (pluginType == HostedPluginType.BusCompressor)
                    {
                        paramFaderStrip.AddPluginFunction("MakeupGain");
                    }
                    else
                    {
                        PriroraAssert.Fail("NucleusPluginTileGroups.BuildStripFunctionGroups needs support for new plugin type for FaderGroup");
                    }
                    // Second entry, facing the dummy control in the fader leaf.
                    paramFaderStrip.AddFunction(NoFunctionId);                    
                }

                // LCD
                {
                    // LCD group of twelve entries, matching the twelve text controls in order.
                    var ledStrip = new PluginLayerFunctionGroup
                    (
                        "LogitonixTile.Plugin.LCDStripFunctions." + pluginRegularity,
                        AssignerRegularity.Regular110,
                        stripRegular,
                        0, pluginRegularity,
                        groupSwapper: null
                    );
                    topGroup.AddFunctionGroup(ledStrip);

                    // First four entries, shared by both types: LED on, IsSelected, the displayed
                    // slot index and the track name, facing MidZoneOn, MidZoneHighlighted,
                    // SlotDisplayLabel and the track name limiter.
                    ledStrip.AddFunction(LedOnId);
                    ledStrip.AddPluginFunction("IsSelected");
                    ledStrip.AddPluginFunction("DisplayedSlotIndex");
                    ledStrip.AddPluginFunction("HostTrackName");

                    if (pluginType == HostedPluginType.ChannelStrip)
                    {
                        // The fifth entry depends on the regularity: Regular89, Regular104 and
                        // Regular113 each get their own name readout, and any other ChannelStrip
                        // regularity gets LcdUnknownChanStripName.
                        if (pluginRegularity == AssignerRegularity.Regular89)
                        {
                            ledStrip.AddFunction("LcdChannelStrip2Name", AssignerRegularity.Regular5, 0, 0);
                        }
                        else if (pluginRegularity == AssignerRegularity.Regular104)
                        {
                            ledStrip.AddFunction("Lcd4kBName", AssignerRegularity.Regular5, 0, 0);
                        }
                        else if (pluginRegularity == AssignerRegularity.Regular113)
                        {
                            ledStrip.AddFunction("Lcd4kEName", AssignerRegularity.Regular5, 0, 0);
                        }
                        else
                        {
                            ledStrip.AddFunction("LcdUnknownChanStripName", AssignerRegularity.Regular5, 0, 0);
                        } 
                        
                        // Entries six to ten for ChannelStrip: track colour, input meter
                        // selection, fader level, then compressor and gate gain meters; the
                        // NoFunctionId after them takes the eleventh position, facing
                        // BusCompMeter.
                        ledStrip.AddPluginFunction("HostTrackColour.LedColourType");
                        ledStrip.AddFunction("SelectChanStripInputMeter", AssignerRegularity.Regular5, 0, 0);
                                                
                        ledStrip.AddPluginFunction("DawFaderLevelOrPluginFaderLevel");
                        ledStrip.AddPluginFunction("CompGainMeterInfo");
                        ledStrip.AddPluginFunction("GateGainMeterInfo");
                        ledStrip.AddFunction(NoFunctionId);
                    }
                    else if (pluginType == HostedPluginType.BusCompressor)
                    {
                        // Uf8LcdBusComp2Name is the readonly string function defined in
                        // BuildConstantHelperFunctions.
                        ledStrip.AddFunction("Uf8LcdBusComp2Name", AssignerRegularity.Regular5, 0, 0);

                        // Two NoFunctionId entries take the colour and input meter positions, so
                        // MakeupGain lands eighth, facing FaderGainString.
                        ledStrip.AddFunction(NoFunctionId);
                        ledStrip.AddFunction(NoFunctionId);

                        ledStrip.AddPluginFunction("MakeupGain");

                        ledStrip.AddFunction(NoFunctionId);
                        ledStrip.AddFunction(NoFunctionId);

                        // GainReductionMeterInfo lands eleventh, facing the BusCompMeter control.
                        ledStrip.AddPluginFunction("GainReductionMeterInfo");
                        
                    }
                    else
                    {
                        PriroraAssert.Fail("NucleusPluginTileGroups.BuildStripFunctionGroups needs support for new plugin type");
                    }

                    // Twelfth entry, facing PluginSignalMeter: ChannelStrip shows its input or
                    // output signal meter and other types get NoFunctionId.
                    if (pluginType == HostedPluginType.ChannelStrip)
                    {
                        ledStrip.AddPluginFunction("InputOrOutputSignalMeter");
                    }
                    else 
                    {
                        ledStrip.AddFunction(NoFunctionId);
                    }
                }
            }

            return topGroup;
        }

        /// <summary>
        /// Build all non per-channel strip functions that are constant across all
        /// plugins (possibly existing as a subset of functions across all plugins).
        /// </summary>
        protected override void BuildHelperFunctions()
        {
            // Constant functions come first, then per-strip adaptors for every Regular110 regular,
            // then callbacks registered per plugin regularity.
            BuildConstantHelperFunctions();

            foreach (var tileRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Regular110))
            {                                
                // The prefix PluginNucleusX is shared by the PluginNucleusXLcdBar and
                // PluginNucleusXLcdLowString functions and the PluginNucleusXDisplay controls used
                // in the strip groups.
                new TileControlAdaptors.PluginLcdControlAdaptor
                (
                    AssignerRegularity.Regular110,
                    tileRegular,
                    "PluginNucleusX",
                    11,
                    8,
                    9
                );

                // Defines PluginSlotLabelDisplayText, the fourth display function in each
                // one-to-one strip group.
                new PluginSlotLabelDisplayText
                (
                    AssignerRegularity.Regular110,
                    tileRegular
                );
            }

            // Fader
            foreach (var stripRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Regular110))
            {
                // Implicit here that the fader behaviour is an adaptor for the selection switch,
                // that manages invert and reset mode.
                new FuncToResetSwitch
                (
                    new ControlId("SelectSwitch.ResetMode", AssignerRegularity.Regular110, stripRegular),
                    new FunctionId("SelectSwitchReset", AssignerRegularity.Regular110, stripRegular)
                );

                // Connects the SelectSwitchNormal function, the only member of the NormalMode
                // group, to the SelectSwitch.NormalMode control of the plugin strip controls.
                new StraightThroughFunction
                (
                    new FunctionId("SelectSwitchNormal", AssignerRegularity.Regular110, stripRegular),
                    new ControlId("SelectSwitch.NormalMode", AssignerRegularity.Regular110, stripRegular),
                    null
                );

                // Connects LimitedLengthTrackNameDisplayValue, used in the one-to-one strip group,
                // to the TrackNameDisplayLengthLimiter control in the plugin text group.
                new TextLengthLimit(
                    new FunctionId("LimitedLengthTrackNameDisplayValue", AssignerRegularity.Regular110, stripRegular),
                    new ControlId("TrackNameDisplayLengthLimiter", AssignerRegularity.Regular110, stripRegular), 
                    8
                );
            }

            // Per-plugin helpers are not built here; for each expected regularity a callback is
            // registered with PluginFunctionGroup.RequestPluginInstanceRequiredCallback, and it
            // receives the regularity and a regular number when invoked.
            foreach (var pluginType in s_supportedPluginTypes)
            {
                if (pluginType == HostedPluginType.ChannelStrip)
                {
                    foreach (var pluginRegularity in pluginType.GetExpectedRegularities())
                    {
                        PluginFunctionGroup.RequestPluginInstanceRequiredCallback(pluginRegularity, BuildChannelStripHelperFunctions);
                    }
                }
                else if (pluginType == HostedPluginType.BusCompressor)
                {
                    foreach (var pluginRegularity in pluginType.GetExpectedRegularities())
                    {
                        PluginFunctionGroup.RequestPluginInstanceRequiredCallback(pluginRegularity, BuildBusCompHelperFunctions);
                    }
                }
            }
        }

        /// <summary>
        /// Defines the readonly functions the per-type groups name: a fixed layout sub mode for
        /// each plugin type and the name readout for bus compressor strips, all at Regular5 with
        /// regular 0.
        /// </summary>
        private void BuildConstantHelperFunctions()
        {           
            new AssignerLib.ReadonlyEnumAssignerFunction<NcGraphicsPluginLayoutSubMode>
            (
                "PluginLayoutSubModeChannelStrip",
                AssignerRegularity.Regular5,
                0,
                0,
                NcGraphicsPluginLayoutSubMode.ChannelStrip
            );

            new AssignerLib.ReadonlyEnumAssignerFunction<NcGraphicsPluginLayoutSubMode>
            (
                "PluginLayoutSubModeBusComp",
                AssignerRegularity.Regular5,
                0,
                0,
                NcGraphicsPluginLayoutSubMode.BusComp
            );

            new AssignerLib.ReadonlyStringAssignerFunction
            (
                "Uf8LcdBusComp2Name",
                AssignerRegularity.Regular5,
                0,
                0,
                "BC2",
                new[] { "BC2" }
            );
        }

        /// <summary>
        /// Callback for ChannelStrip regularities: runs the helpers common to all plugin types and
        /// then asks the two shared singletons to build their functions for this regularity and
        /// regular.
        /// </summary>
        private void BuildChannelStripHelperFunctions(AssignerRegularity regularity, int regular)
        {
            BuildAnyPluginTypeHelperFunctions(regularity, regular);
            Singleton<SharedTileGroupPluginHelperFunctions>.Instance.EnsureSharedHelperFunctionsBuilt(regularity, regular);
            Singleton<PluginMeterAssignerFunctionBuilder>.Instance.EnsureMeterFunctionsBuilt(regularity, regular);            
        }

        /// <summary>
        /// Callback for BusCompressor regularities, with the same three steps as
        /// BuildChannelStripHelperFunctions.
        /// </summary>
        private void BuildBusCompHelperFunctions(AssignerRegularity regularity, int regular)
        {
            BuildAnyPluginTypeHelperFunctions(regularity, regular);            
            Singleton<SharedTileGroupPluginHelperFunctions>.Instance.EnsureSharedHelperFunctionsBuilt(regularity, regular);
            Singleton<PluginMeterAssignerFunctionBuilder>.Instance.EnsureMeterFunctionsBuilt(regularity, regular);            
        }

        /// <summary>
        /// Creates a TwoToOneSwitch for this regularity and regular from NoFunctionId, the strip's
        /// IsSelected network function, the FaderTouch.IsSelected id that the strip groups list,
        /// and the NucleusFaderTouchSelectsTrack network function at Regular5.
        /// </summary>
        private void BuildAnyPluginTypeHelperFunctions(AssignerRegularity regularity, int regular)
        {
            new TwoToOneSwitch
            (
                NoFunctionId,
                new NetworkFunctionId("IsSelected", regularity, regular, location: AssignerFunctionLocation.WavesPro),
                new FunctionId("FaderTouch.IsSelected", regularity, regular),
                new NetworkFunctionId("NucleusFaderTouchSelectsTrack", AssignerRegularity.Regular5, 0, location: AssignerFunctionLocation.WavesPro)
            );
        }

        /// <summary>
        /// Creates the selectors that fill the slots left by the group builders: the eight
        /// SelectSendsPage switches, LED-driven swappers for the sends pages, radio groups for the
        /// PluginType, Clearable, FaderFlip, SelectSwitch, SwitchPage and Encoder slots, the
        /// exclude invert switch, momentary adaptors, and finally the parameter page selectors.
        /// Each selector names its target group and slot by string, so those strings must match the
        /// ones the builders used.
        /// </summary>
        protected override void BuildSelectionFunctions()
        {
            // One IntercancelSet instance, created once outside the loop, so all eight
            // SelectSendsPage functions share it rather than each getting its own.
            var sharedInterCancel = new IntercancelSet(true);

            for (int send = 1; send <= 8; send++)
            {
                new SwitchBoolGenericFunction
                (
                    new FunctionId("SelectSendsPage" + send, AssignerRegularity.Regular5, 0),
                    new[] { "SSPg", "Select Sends Page" },
                    BoolValueEventArgs.False,
                    GenericFunctionStorageClass.NoStorage,
                    GenericFunctionGroupingClass.NoGrouping,
                    GenericStorageProjectItemType.Unknown,
                    FileStorageCategory.Unknown,
                    AutoSection.Unknown,
                    sharedInterCancel
                );
            }

            // For each Regular110 regular and each ChannelStrip regularity (the loop variable
            // holds regularities), builds the list of encoder groups: the parameter group with no
            // trigger, then SendsN.EncoderFunctions paired with SelectSendsPageN for N from 1 to
            // 8.
            foreach( var tileRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Regular110))
            {
                foreach( var pluginType in HostedPluginType.ChannelStrip.GetExpectedRegularities().ToArray())
                {
                    var groupsToSwap = new List<LedDrivenGroupSwapper.FunctionDetails>
                    {
                        new LedDrivenGroupSwapper.FunctionDetails
                        (
                            null,
                            "LogitonixTile.Plugin.Parameters.EncoderFunctions." + pluginType
                        )
                    };

                    for(int send = 1; send <= 8; send++)
                    {
                        groupsToSwap.Add
                        (
                            new LedDrivenGroupSwapper.FunctionDetails
                            (
                                new FunctionId("SelectSendsPage" + send, AssignerRegularity.Regular5, 0),
                                "LogitonixTile.Plugin.Sends" + send + ".EncoderFunctions." + pluginType
                            )
                        );
                    }

                    // Two swappers share one list: this one fills the EncoderStripControls slot in
                    // EncoderFunctions for the regularity, the next fills EncoderStripAdapters in
                    // EncoderAdapterFunctions, both for that strip's Regular110 specifier. ToArray
                    // gives each its own array.
                    new LedDrivenGroupSwapper
                    (
                        "PluginSendsControlsSwap" + pluginType + ".Strip" + tileRegular,
                        "LogitonixTile.Plugin.EncoderFunctions." + pluginType,
                        "EncoderStripControls",
                        new[] { new FunctionGroupSpecifier(AssignerRegularity.Regular110, tileRegular, 0) },
                        groupsToSwap.ToArray()
                    );

                    new LedDrivenGroupSwapper
                    (
                        "PluginSendsAdaptersSwap" + pluginType + ".Strip" + tileRegular,
                        "LogitonixTile.Plugin.EncoderAdapterFunctions." + pluginType,
                        "EncoderStripAdapters",
                        new[] { new FunctionGroupSpecifier(AssignerRegularity.Regular110, tileRegular, 0) },
                        groupsToSwap.ToArray()
                    );
                }
            }

            // Per Regular85 tile, swappers for the ChannelStrip top-switch entries and the send
            // number shown on them.
            foreach (var tileRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Regular85))
            {
                // The trigger-less entry names TopSwitchFunctions.ChannelStrip, and every
                // SelectSendsPageN names the one Sends group, so any send page puts the Sends
                // group in TopSwitchFunctionSwap; which send appears is left to the
                // SendsNumberSwapper below.
                var topSwitchGroups = new List<LedDrivenGroupSwapper.FunctionDetails>()
                {
                    new LedDrivenGroupSwapper.FunctionDetails
                    (
                        null,
                        "LogitonixTile.Plugin.TopSwitchFunctions." + HostedPluginType.ChannelStrip
                    )
                };

                for( int send = 1; send <= 8; send++)
                {
                    topSwitchGroups.Add
                    (
                        new LedDrivenGroupSwapper.FunctionDetails 
                        (
                            new FunctionId("SelectSendsPage" + send, AssignerRegularity.Regular5, 0),
                            "LogitonixTile.Plugin.TopSwitchFunctions.Sends." + HostedPluginType.ChannelStrip
                        )
                    );
                }

                // Fills TopSwitchFunctionSwap in PerPluginTypeFunctions.ChannelStrip for this tile
                // only, through the tile's Regular85 specifier.
                new LedDrivenGroupSwapper
                (
                    "SendsChannelStripTopSwitchFunctionsSwapper.Tile" + tileRegular,
                    "LogitonixTile.Plugin.PerPluginTypeFunctions." + HostedPluginType.ChannelStrip,
                    "TopSwitchFunctionSwap",                    
                    new[] { new FunctionGroupSpecifier(AssignerRegularity.Regular85, tileRegular, 0) },
                    topSwitchGroups.ToArray()
                );

                // A fresh list for the adapter swapper, the same as above except that the send
                // entries name the Sends TextAdapters group.
                topSwitchGroups = new List<LedDrivenGroupSwapper.FunctionDetails>()
                {
                    new LedDrivenGroupSwapper.FunctionDetails
                    (
                        null,
                        "LogitonixTile.Plugin.TopSwitchFunctions." + HostedPluginType.ChannelStrip
                    )
                };

                for (int send = 1; send <= 8; send++)
                {
                    topSwitchGroups.Add
                    (
                        new LedDrivenGroupSwapper.FunctionDetails
                        (
                            new FunctionId("SelectSendsPage" + send, AssignerRegularity.Regular5, 0),
                            "LogitonixTile.Plugin.TopSwitchFunctions.Sends.TextAdapters." + HostedPluginType.ChannelStrip
                        )
                    );
                }

                // Fills TopSwitchAdapterSwap, the entry facing the top LCD labels, for this tile.
                new LedDrivenGroupSwapper
                (
                    "SendsChannelStripTopSwitchAdapterSwapper.Tile" + tileRegular,
                    "LogitonixTile.Plugin.PerPluginTypeFunctions." + HostedPluginType.ChannelStrip,
                    "TopSwitchAdapterSwap",                    
                    new[] { new FunctionGroupSpecifier(AssignerRegularity.Regular85, tileRegular, 0) },
                    topSwitchGroups.ToArray()
                );

                // The SendsNumberSwapper fills the SendsPage slot with TopSwitches.SendsN for the
                // triggering send; SelectSendsPage3, for example, brings in TopSwitches.Sends3,
                // whose strip slots hold DawSendOn3.
                var selectSendsNumberSwapFuncGroups = new List<LedDrivenGroupSwapper.FunctionDetails>();

                for (int sendNum = 1; sendNum <= 8; sendNum++)
                {
                    selectSendsNumberSwapFuncGroups.Add
                    (
                        new LedDrivenGroupSwapper.FunctionDetails
                        (
                            new FunctionId("SelectSendsPage" + sendNum, AssignerRegularity.Regular5, 0),
                            "LogitonixTile.Plugin.TopSwitches.Sends" + sendNum
                        )
                    );
                }

                // Targets the Sends group for this tile's specifier, so each tile shows the send
                // number independently of the others only through its own specifier, while the
                // triggers are the shared Regular5 SelectSendsPage functions.
                new LedDrivenGroupSwapper
                (
                    "SendsNumberSwapper.Tile" + tileRegular,
                    "LogitonixTile.Plugin.TopSwitchFunctions.Sends." + HostedPluginType.ChannelStrip,
                    "SendsPage",
                    new[] { new FunctionGroupSpecifier(AssignerRegularity.Regular85, tileRegular, 0) },
                    selectSendsNumberSwapFuncGroups.ToArray()
                );

                // Just add a copy of the above for the text adaptors
                selectSendsNumberSwapFuncGroups = new List<LedDrivenGroupSwapper.FunctionDetails>();

                for (int sendNum = 1; sendNum <= 8; sendNum++)
                {
                    selectSendsNumberSwapFuncGroups.Add
                    (
                        new LedDrivenGroupSwapper.FunctionDetails
                        (
                            new FunctionId("SelectSendsPage" + sendNum, AssignerRegularity.Regular5, 0),
                            "LogitonixTile.Plugin.TopSwitches.Sends" + sendNum + ".TextAdapters"
                        )
                    );
                }

                // Same send-number swap for the TextAdapters side, filling the SendsPage slot of
                // the Sends TextAdapters group.
                new LedDrivenGroupSwapper
                (
                    "SendsNumberSwapper.Tile" + tileRegular + ".TextAdapters",
                    "LogitonixTile.Plugin.TopSwitchFunctions.Sends.TextAdapters." + HostedPluginType.ChannelStrip,
                    "SendsPage",
                    new[] { new FunctionGroupSpecifier(AssignerRegularity.Regular85, tileRegular, 0) },
                    selectSendsNumberSwapFuncGroups.ToArray()
                );

                // Plugin type driven selection functions.
                {
                    // PluginType radio group for this tile: SelectChanStripPluginLayer and
                    // SelectBusCompPluginLayer put the matching PerPluginTypeFunctions group into
                    // the PluginType slot of the tile's plugin function root; each comes with a
                    // list of name variants.
                    new RadioGroupSelectionFunctions
                    (
                        AssignerRegularity.Regular85,
                        tileRegular,
                        0,
                        "LogitonixTile.Plugin.Functions",
                        "PluginType",
                        GetFunctionGroupSpecifiers(AssignerRegularity.Regular85, tileRegular, 0).ToArray(),                        
                        new[]
                        {
                            new RadioGroupSelectionFunctions.FunctionDetails
                            (
                                "SelectChanStripPluginLayer",
                                new[] { "CS", "ChanStrip", "Channel Strip" },
                                "LogitonixTile.Plugin.PerPluginTypeFunctions." + HostedPluginType.ChannelStrip
                            ),
                            new RadioGroupSelectionFunctions.FunctionDetails
                            (
                                "SelectBusCompPluginLayer",
                                new[] { "BC", "BusComp", "Bus Comp"},
                                "LogitonixTile.Plugin.PerPluginTypeFunctions." + HostedPluginType.BusCompressor
                            )
                        }
                    );

                    // Regular85
                    new AssignerLib.Adaptors.InvertSwitch
                    (
                        "SelectChanStripPluginLayer",
                        AssignerRegularity.Regular85,
                        tileRegular,
                        0,
                        "ExcludeTileFromChanStripLayers",
                        new[] { "Excl", "Exclude From ChanStrip Layer" },
                        true
                    );                    
                }
            }

            // Regular5
            new RadioGroupSelectionFunctions
            (
                AssignerRegularity.Regular5,
                0,
                0,
                s_supportedPluginRegularities.Select
                (
                    curRegularity => "LogitonixTile.Plugin.StripFunctions." + curRegularity
                ).ToArray(),
                "Clearable",
                GetFunctionGroupSpecifiers(AssignerRegularity.Regular110).ToArray(),
                new[]
                {
                    new RadioGroupSelectionFunctions.FunctionDetails
                    (
                        "SelectClearModeOff",
                        new[] { "Norm", "Normal"},
                        s_supportedPluginRegularities.Select( 
                            curRegularity => "LogitonixTile.Plugin.ClearableStripFunctions." 
                                + curRegularity
                        ).ToArray(),
                        null,
                        default(LedColourType),
                        true
                    ),
                    new RadioGroupSelectionFunctions.FunctionDetails
                    (
                        "SelectClearMode",
                        new[] { "Clr", "Clear" },
                        s_supportedPluginRegularities.Select
                        (
                            curRegularity => "LogitonixTile.Plugin.ClearModeClearableStripFunctions."
                                + curRegularity
                        ).ToArray(),
                        selectedLedValue: LedValueEventArgs.FastFlash
                    )
                }
            );

            // LatchToMomentarySwitch makes Momentary.SelectClearMode from the SelectClearMode
            // radio function, and its Id feeds a MappedLedValueSwitch that defines
            // LitWhenOff.Momentary.SelectClearMode, the sixth static function, facing NormClear.
            // Only LedStatus.FullOn is mapped, to LedValueEventArgs.On.
            new AssignerLib.Adaptors.MappedLedValueSwitch
            (
                new AssignerLib.Adaptors.LatchToMomentarySwitch
                (
                    "SelectClearMode",
                    AssignerRegularity.Regular5,
                    0,
                    0,
                    "Momentary.SelectClearMode"
                ).MomentaryAssignerFunction.Id,
                "LitWhenOff.Momentary.SelectClearMode",
                new Dictionary<LedStatus, LedValueEventArgs>
                {
                    {LedStatus.FullOn, LedValueEventArgs.On }
                }
            );

            // FaderFlip radio group over the Parent group of every supported regularity:
            // FlipToFadersOff selects FaderFunctions for the regularity, and FlipToFaders selects
            // EncoderFunctions, so the fader takes the encoder's functions; FlipToFaders is also
            // the seventh static function, facing the Flip switch.
            new RadioGroupSelectionFunctions
            (
                AssignerRegularity.Regular5,
                0,
                0,
                s_supportedPluginTypes.SelectMany(curPluginType => curPluginType.GetExpectedRegularities()).ToArray().Select
                (
                    curPluginRegularity => "LogitonixTile.Plugin.FaderFunctions." + curPluginRegularity + ".Parent"
                ).ToArray(),
                "FaderFlip",
                GetFunctionGroupSpecifiers(AssignerRegularity.Regular110).ToArray(),
                new[]
                {
                    new RadioGroupSelectionFunctions.FunctionDetails
                    (
                        "FlipToFadersOff",
                        new[] { "!Flp" },
                        s_supportedPluginTypes.SelectMany( curPluginType => curPluginType.GetExpectedRegularities()).ToArray().Select
                        (
                            curPluginRegularity => "LogitonixTile.Plugin.FaderFunctions." + curPluginRegularity
                        ).ToArray(),
                        null,
                        default(LedColourType),
                        true
                    ),
                    new RadioGroupSelectionFunctions.FunctionDetails
                    (
                        "FlipToFaders",
                        new[] { "Flip" },
                        s_supportedPluginTypes.SelectMany( curPluginType => curPluginType.GetExpectedRegularities()).ToArray().Select
                        (
                            curPluginRegularity => "LogitonixTile.Plugin.EncoderFunctions." + curPluginRegularity
                        ).ToArray(),
                        selectedLedValue: LedValueEventArgs.Pulse
                    )
                }
            );

            // The target name has no regularity suffix: every one-to-one strip group shares it,
            // and the Regular110 specifiers passed tell the strips apart.
            new RadioGroupSelectionFunctions
            (
                AssignerRegularity.Regular5,
                0,
                0,
                "LogitonixTile.Plugin.OneToOne.StripFunctions",
                "SelectSwitch",
                GetFunctionGroupSpecifiers(AssignerRegularity.Regular110).ToArray(),
                new[]
                {
                    // Toggle this strip's radio group functions between a dummy function group and a
                    // function group doing something useful.
                    new RadioGroupSelectionFunctions.FunctionDetails
                    (
                        "SelectSwitchNormalMode",
                        new[] { "!Rst" },
                        "LogitonixTile.Plugin.OneToOne.StripFunctions.Select.NormalMode",
                        null,
                        default(LedColourType),
                        true
                    ),
                    new RadioGroupSelectionFunctions.FunctionDetails
                    (
                        "SelectSwitchResetMode",
                        new[] { "Rst" },
                        "LogitonixTile.Plugin.OneToOne.StripFunctions.Select.ResetMode",
                        selectedLedValue: LedValueEventArgs.FastFlash
                    )
                }
            );

            // Makes Momentary.SelectSwitchResetMode from the SelectSwitchResetMode radio function;
            // the static function group puts it eighth, facing the AutoZero switch.
            new AssignerLib.Adaptors.LatchToMomentarySwitch
            (
                "SelectSwitchResetMode",
                AssignerRegularity.Regular5,
                0,
                0,
                "Momentary.SelectSwitchResetMode"
            );                        

            // Top switch page selection per plugin type
            {
                // ChannelStrip has six pages, VPot and Bank1 to Bank5, each selecting a Regular5
                // group named TopSwitches plus the page plus the type, which
                // EnsureTopSwitchFunctionGroupsBuilt builds.
                var channelStripPageSelections = new List<RadioGroupSelectionFunctions.FunctionDetails>
                {
                    new RadioGroupSelectionFunctions.FunctionDetails
                    (
                        "SelectVPot." + HostedPluginType.ChannelStrip,
                        new[] { "VPot" },
                        "LogitonixTile.Plugin.TopSwitches.VPot." + HostedPluginType.ChannelStrip,
                        new FunctionGroupSpecifier(AssignerRegularity.Regular5, 0, 0)
                    )
                };

                for (int soft = 1; soft <= 5; ++soft)
                {
                    channelStripPageSelections.Add
                    (
                        new RadioGroupSelectionFunctions.FunctionDetails
                        (
                            "SelectSoftKeyBank" + soft + "." + HostedPluginType.ChannelStrip,
                            new[] { "Bnk" + soft, "Bank " + soft },
                            "LogitonixTile.Plugin.TopSwitches.Bank" + soft + "." + HostedPluginType.ChannelStrip,
                            new FunctionGroupSpecifier(AssignerRegularity.Regular5, 0, 0)
                        )
                    );
                }

                // Fills the SwitchPage slot of TopSwitchFunctions.ChannelStrip across every
                // Regular85 specifier, while the selector itself has a Regular5, regular 0 id.
                new RadioGroupSelectionFunctions
                (
                    AssignerRegularity.Regular5,
                    0,
                    0,
                    "LogitonixTile.Plugin.TopSwitchFunctions." + HostedPluginType.ChannelStrip,
                    "SwitchPage",
                    GetFunctionGroupSpecifiers(AssignerRegularity.Regular85).ToArray(),
                    channelStripPageSelections.ToArray()
                );

                // BusCompressor has only the VPot and Bank1 pages, matching the two page groups
                // EnsureTopSwitchFunctionGroupsBuilt builds for it.
                new RadioGroupSelectionFunctions
                (
                    AssignerRegularity.Regular5,
                    0,
                    0,
                    "LogitonixTile.Plugin.TopSwitchFunctions." + HostedPluginType.BusCompressor,
                    "SwitchPage",
                    GetFunctionGroupSpecifiers(AssignerRegularity.Regular85).ToArray(),
                    new[]
                    {
                        new RadioGroupSelectionFunctions.FunctionDetails
                        (
                            "SelectVPot." + HostedPluginType.BusCompressor,
                            new[] { "VPot" },
                            "LogitonixTile.Plugin.TopSwitches.VPot." + HostedPluginType.BusCompressor,
                            new FunctionGroupSpecifier(AssignerRegularity.Regular5, 0, 0)
                        ),
                        new RadioGroupSelectionFunctions.FunctionDetails
                        (
                            "SelectSoftKeyBank" + 1 + "." + HostedPluginType.BusCompressor,
                            new[] { "Bnk" + 1, "Bank " + 1 },
                            "LogitonixTile.Plugin.TopSwitches.Bank" + 1 + "." + HostedPluginType.BusCompressor,
                            new FunctionGroupSpecifier(AssignerRegularity.Regular5, 0, 0)
                        )
                    }
                );
            }

            // Encoder scroll / navigation per tile
            foreach (var curTileRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Regular85))
            {
                // Per tile, fills the Encoder slot of both per-type groups. The specifier list
                // repeats the tile's Regular85 specifier once per plugin type, so with two types
                // it holds two identical specifiers, one beside each group name.
                new RadioGroupSelectionFunctions
                (
                    AssignerRegularity.Regular85,
                    curTileRegular,
                    0,
                    s_supportedPluginTypes.Select
                    (
                        curPluginType => "LogitonixTile.Plugin.PerPluginTypeFunctions." + curPluginType
                    ).ToArray(),
                    "Encoder",
                    s_supportedPluginTypes.Select
                    (
                        _ => new FunctionGroupSpecifier(AssignerRegularity.Regular85, curTileRegular, 0)
                    ).ToArray(),
                    new[]
                    {
                        new RadioGroupSelectionFunctions.FunctionDetails
                        (
                            "PluginMixerEncoderScroll",
                            new[] { "Nrm" },
                            s_supportedPluginTypes.Select
                            (
                                curPluginType => "LogitonixTile.Plugin.PerPluginTypeFunctions.EncoderScroll." + curPluginType
                            ).ToArray(),
                            null,
                            default(LedColourType),
                            true
                        ),
                        new RadioGroupSelectionFunctions.FunctionDetails
                        (
                            "PluginMixerEncoderNav",
                            new[] { "Nav" },
                            s_supportedPluginTypes.Select
                            (
                                curPluginType => "LogitonixTile.Plugin.PerPluginTypeFunctions.EncoderNav." + curPluginType
                            ).ToArray()
                        )
                    }
                );
            }

            // Registers the parameter pages whose selection functions the top-switch pages and the
            // Pan entry name through GetSelectionFunctionName.
            BuildAutoParamSelectionGroups();
        }

        /// <summary>
        /// For each plugin type, fills a SelectedParamGroupSwapCreator with pages, each with
        /// legends, the functions to swap per regularity and an extra page selector, then makes the
        /// selection functions for the Param slot. Page names must match those passed to
        /// GetSelectionFunctionName elsewhere. Two argument patterns recur: a parameter name
        /// followed by SelectedParamGroupSwapCreator.ResetEncoderFunction, or null followed by a
        /// parameter name.
        /// </summary>
        private void BuildAutoParamSelectionGroups()
        {
            // Every Regular110 specifier, handed to each plugin type's creator.
            var autoGroups = GetFunctionGroupSpecifiers(AssignerRegularity.Regular110).ToArray();

            foreach (var pluginType in new[] { HostedPluginType.ChannelStrip, HostedPluginType.BusCompressor })
            {
                var paramGroupCreator = new SelectedParamGroupSwapCreator
                (
                    pluginType,
                    autoGroups
                );

                if(pluginType == HostedPluginType.ChannelStrip)
                {
                    // vPotId and the five bank ids are the page selectors. Each page below
                    // registers the selector of the top-switch page that carries it; WidthPage
                    // sits on TopSwitches.Bank1 and registers bypassId, which is
                    // SelectSoftKeyBank1.
                    var allChanRegulars = HostedPluginType.ChannelStrip.GetExpectedRegularities().ToArray();
                    var vPotId = new NetworkFunctionId("SelectVPot." + pluginType, AssignerRegularity.Regular5, 0, location: AssignerFunctionLocation.WavesPro);
                    var bypassId = new NetworkFunctionId("SelectSoftKeyBank1." + pluginType, AssignerRegularity.Regular5, 0, location: AssignerFunctionLocation.WavesPro);
                    var widthId = new NetworkFunctionId("SelectSoftKeyBank2." + pluginType, AssignerRegularity.Regular5, 0, location: AssignerFunctionLocation.WavesPro);
                    var eqId = new NetworkFunctionId("SelectSoftKeyBank3." + pluginType, AssignerRegularity.Regular5, 0, location: AssignerFunctionLocation.WavesPro);
                    var compId = new NetworkFunctionId("SelectSoftKeyBank4." + pluginType, AssignerRegularity.Regular5, 0, location: AssignerFunctionLocation.WavesPro);
                    var gateId = new NetworkFunctionId("SelectSoftKeyBank5." + pluginType, AssignerRegularity.Regular5, 0, location: AssignerFunctionLocation.WavesPro);

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "BypassPage",
                        new[] { "BYPASS" }
                    );

                    // Applies to every ChannelStrip regularity, with null then the Bypass
                    // parameter name.
                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "BypassPage",
                        allChanRegulars,
                        null,
                        "Bypass"
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "BypassPage",
                        vPotId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "SatnInPage",
                        new[] { "PRE" }
                    );

                    // Saturation pages cover only regularities for which HasSaturation is true;
                    // other regularities register no function for them.
                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "SatnInPage",
                        allChanRegulars.Where(x => x.HasSaturation()).ToArray(),
                        null,
                        "SaturationIn"
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "SatnInPage",
                        vPotId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                       "SatnAmtPage",
                       new[] { "MIC/DRIVE" }
                   );

                    // Same regularity filter as SatnInPage, but with SaturationAmount followed by
                    // the encoder reset function.
                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                       "SatnAmtPage",
                       allChanRegulars.Where(x => x.HasSaturation()).ToArray(),
                       "SaturationAmount",
                        SelectedParamGroupSwapCreator.ResetEncoderFunction
                   );

                    paramGroupCreator.RegisterExtraSelections
                    (
                       "SatnAmtPage",
                       vPotId
                   );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "InputTrimPage",
                        new[] { "IN TRIM" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "InputTrimPage",
                        allChanRegulars,
                        "InputTrim",
                        SelectedParamGroupSwapCreator.ResetEncoderFunction
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "InputTrimPage",
                        vPotId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "PhasePage",
                        new[] { "Ø" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "PhasePage",
                        allChanRegulars,
                        null,
                        "PhaseInvert"
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "PhasePage",
                        vPotId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "OutputTrimPage",
                        new[] { "OUT TRIM" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "OutputTrimPage",
                        allChanRegulars,
                        "OutputTrim",
                        SelectedParamGroupSwapCreator.ResetEncoderFunction
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "OutputTrimPage",
                        vPotId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "WidthPage",
                        new[] { "WIDTH" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "WidthPage",
                        allChanRegulars,
                        "Width",
                        SelectedParamGroupSwapCreator.ResetEncoderFunction
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "WidthPage",
                        bypassId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "StateASelectedPage",
                        new[] { "A/B" }
                    );

                    // A/B page, registered for every regularity with null then StateASelected.
                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "StateASelectedPage",
                        allChanRegulars,
                        null,
                        "StateASelected"
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "PanPage",
                        new[] { "PAN" }
                    );

                    // PanPage is the page selected from the Pan switch of the ChannelStrip
                    // per-type group; besides DawPanOrPluginPan and the encoder reset it passes
                    // the list Pan and DawPan.
                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "PanPage",
                        allChanRegulars,
                        "DawPanOrPluginPan",
                        SelectedParamGroupSwapCreator.ResetEncoderFunction,
                        new[] { "Pan", "DawPan" }
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "PanPage",
                        bypassId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "HighPassPage",
                        new[] { "HIGH PASS" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "HighPassPage",
                        allChanRegulars,
                        "HighPassFreq",
                        SelectedParamGroupSwapCreator.ResetEncoderFunction
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "HighPassPage",
                        bypassId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "LowPassPage",
                        new[] { "LOW PASS" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "LowPassPage",
                        allChanRegulars,
                        "LowPassFreq",
                        SelectedParamGroupSwapCreator.ResetEncoderFunction
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "LowPassPage",
                        bypassId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "EQInPage",
                        new[] { "EQ" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "EQInPage",
                        allChanRegulars,
                        null,
                        "EqIn"
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "EQInPage",
                        bypassId
                    );

                    {
                        // The EQE page is chosen per regularity: HasEqE is tested first and uses
                        // EqE; otherwise HasEqBrownBlackOrange uses these two names plus the
                        // EqColour list. A regularity with neither registers nothing here, and one
                        // with both gets only EqE.
                        const string customLegendKeyName = "Real.EqColour";
                        const string resetFunctionName = "EqColour.Switch";

                        // Some regularities on the EQE page don't have real labels and we just need to push the key
                        paramGroupCreator.RegisterPageSelectLegends
                        (
                            "EQESeriesPage",
                            new[] { "EQ TYPE" }
                        );

                        foreach (var stripRegular in allChanRegulars)
                        {
                            if (stripRegular.HasEqE())
                            {
                                paramGroupCreator.RegisterFunctionsToSwap
                                (
                                    "EQESeriesPage",
                                    stripRegular,
                                    null,
                                    "EqE"
                                );
                            }
                            else if (stripRegular.HasEqBrownBlackOrange())
                            {
                                paramGroupCreator.RegisterFunctionsToSwap
                                (
                                    "EQESeriesPage",
                                    stripRegular,
                                    customLegendKeyName,
                                    resetFunctionName,
                                    new[] { "EqColour" }
                                );
                            }
                        }

                        paramGroupCreator.RegisterExtraSelections
                        (
                            "EQESeriesPage",
                            bypassId
                        );
                    }

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "LFFreqPage",
                        new[] { "LF FREQ" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "LFFreqPage",
                        allChanRegulars,
                        "LowEqFreq",
                        SelectedParamGroupSwapCreator.ResetEncoderFunction
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "LFFreqPage",
                        widthId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "LFGainPage",
                        new[] { "LF GAIN" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "LFGainPage",
                        allChanRegulars,
                        "LowEqGain",
                        SelectedParamGroupSwapCreator.ResetEncoderFunction
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "LFGainPage",
                        widthId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "LFTypePage",
                        new[] { "LF TYPE" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "LFTypePage",
                        allChanRegulars,
                        null,
                        "LowEqBell"
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "LFTypePage",
                        widthId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "LMFFreqPage",
                        new[] { "LMF FREQ" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "LMFFreqPage",
                        allChanRegulars,
                        "LowMidEqFreq",
                        SelectedParamGroupSwapCreator.ResetEncoderFunction
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "LMFFreqPage",
                        widthId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "LMFGainPage",
                        new[] { "LMF GAIN" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "LMFGainPage",
                        allChanRegulars,
                        "LowMidEqGain",
                        SelectedParamGroupSwapCreator.ResetEncoderFunction
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "LMFGainPage",
                        widthId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "LMFQPage",
                        new[] { "LMF Q" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "LMFQPage",
                        allChanRegulars,
                        "LowMidEqQ",
                        SelectedParamGroupSwapCreator.ResetEncoderFunction
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "LMFQPage",
                        widthId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "HMFFreqPage",
                        new[] { "HMF FREQ" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "HMFFreqPage",
                        allChanRegulars,
                        "HighMidEqFreq",
                        SelectedParamGroupSwapCreator.ResetEncoderFunction
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "HMFFreqPage",
                        eqId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "HMFGainPage",
                        new[] { "HMF GAIN" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "HMFGainPage",
                        allChanRegulars,
                        "HighMidEqGain",
                        SelectedParamGroupSwapCreator.ResetEncoderFunction
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "HMFGainPage",
                        eqId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "HMFQPage",
                        new[] { "HMF Q" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "HMFQPage",
                        allChanRegulars,
                        "HighMidEqQ",
                        SelectedParamGroupSwapCreator.ResetEncoderFunction
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "HMFQPage",
                        eqId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "HFFreqPage",
                        new[] { "HF FREQ" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "HFFreqPage",
                         allChanRegulars,
                        "HighEqFreq",
                        SelectedParamGroupSwapCreator.ResetEncoderFunction
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "HFFreqPage",
                        eqId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "HFGainPage",
                        new[] { "HF GAIN" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "HFGainPage",
                        allChanRegulars,
                        "HighEqGain",
                        SelectedParamGroupSwapCreator.ResetEncoderFunction
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "HFGainPage",
                        eqId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "HFTypePage",
                        new[] { "HF TYPE" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "HFTypePage",
                        allChanRegulars,
                        null,
                        "HighEqBell"
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "HFTypePage",
                        eqId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "DynInPage",
                        new[] { "DYNAMICS" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "DynInPage",
                        allChanRegulars,
                        null,
                        "DynamicsIn"
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "DynInPage",
                        compId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "CompRatioPage",
                        new[] { "COMP RATIO" }
                    );

                    // Regularities with HasDiscreteCompRatio use Real.CompRatio, Reset.CompRatio
                    // and the CompRatio list; all others use CompRatio with the encoder reset
                    // function.
                    foreach (var stripRegular in allChanRegulars)
                    {
                        if (stripRegular.HasDiscreteCompRatio())
                        {
                            paramGroupCreator.RegisterFunctionsToSwap
                            (
                                "CompRatioPage",
                                stripRegular,
                                "Real.CompRatio",
                                "Reset.CompRatio",
                                new[] { "CompRatio" }
                            );
                        }
                        else
                        {
                            paramGroupCreator.RegisterFunctionsToSwap
                            (
                                "CompRatioPage",
                                stripRegular,
                                "CompRatio",
                                SelectedParamGroupSwapCreator.ResetEncoderFunction
                            );
                        }
                    }

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "CompRatioPage",
                        compId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "CompThreshPage",
                        new[] { "COMP THRESH" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "CompThreshPage",
                        allChanRegulars,
                        "CompThreshold",
                        SelectedParamGroupSwapCreator.ResetEncoderFunction
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "CompThreshPage",
                        compId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "CompReleasePage",
                        new[] { "COMP RELEASE" }
                    );

                    // Release follows the ratio page's rule, switching on HasDiscreteCompRelease.
                    foreach (var stripRegular in allChanRegulars)
                    {
                        if (stripRegular.HasDiscreteCompRelease())
                        {
                            paramGroupCreator.RegisterFunctionsToSwap
                            (
                                "CompReleasePage",
                                stripRegular,
                                "Real.CompRelease",
                                "Reset.CompRelease",
                                new[] { "CompRelease" }
                            );
                        }
                        else
                        {
                            paramGroupCreator.RegisterFunctionsToSwap
                            (
                                "CompReleasePage",
                                stripRegular,    
                                "CompRelease",
                                SelectedParamGroupSwapCreator.ResetEncoderFunction
                            );
                        }
                    }

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "CompReleasePage",
                        compId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "CompAttackPage",
                        new[] { "COMP ATTACK" }
                    );

                    // Only regularities with HasFastAttack register CompFastAttack; the others
                    // have nothing on this page.
                    foreach (var stripRegular in allChanRegulars)
                    {
                        if (stripRegular.HasFastAttack())
                        {
                            paramGroupCreator.RegisterFunctionsToSwap
                            (
                                "CompAttackPage",
                                stripRegular,
                                null,
                                "CompFastAttack"                            
                            );
                        }
                    }

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "CompAttackPage",
                        compId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "CompPeakPage",
                        new[] { "PEAK/RMS" }
                    );

                    // Only regularities with HasCompPeak register CompPeak; the others have
                    // nothing on this page.
                    foreach (var stripRegular in allChanRegulars)
                    {
                        if (stripRegular.HasCompPeak())
                        {
                            paramGroupCreator.RegisterFunctionsToSwap
                            (
                                "CompPeakPage",
                                stripRegular,
                                null,
                                "CompPeak"
                            );
                        }
                    }

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "CompPeakPage",
                        compId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "CompMixPage",
                        new[] { "COMP MIX" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "CompMixPage",
                        allChanRegulars,
                        "CompMix",
                        SelectedParamGroupSwapCreator.ResetEncoderFunction
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "CompMixPage",
                        compId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "GateRelPage",
                        new[] { "GATE RELEASE" }
                    );

                    // Gate release follows the ratio page's rule, switching on
                    // HasDiscreteGateRelease.
                    foreach (var stripRegular in allChanRegulars)
                    {
                        if (stripRegular.HasDiscreteGateRelease())
                        {
                            paramGroupCreator.RegisterFunctionsToSwap
                            (
                                "GateRelPage",
                                stripRegular,
                                "Real.GateRelease",
                                "Reset.GateRelease",
                                new[] { "GateRelease" }
                            );
                        }
                        else
                        {
                            paramGroupCreator.RegisterFunctionsToSwap
                            (
                                "GateRelPage",
                                stripRegular,
                                "GateRelease",
                                SelectedParamGroupSwapCreator.ResetEncoderFunction
                            );
                        }
                    }

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "GateRelPage",
                        gateId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "GateThreshPage",
                        new[] { "GATE THRESHOLD" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "GateThreshPage",
                        allChanRegulars,
                        "GateThreshold",
                        SelectedParamGroupSwapCreator.ResetEncoderFunction
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "GateThreshPage",
                        gateId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "GateRangePage",
                        new[] { "GATE RANGE" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "GateRangePage",
                        allChanRegulars,
                        "GateRange",
                        SelectedParamGroupSwapCreator.ResetEncoderFunction
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "GateRangePage",
                        gateId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "GateHoldPage",
                        new[] { "GATE HOLD" }
                    );

                    // Only regularities with HasGateHold register GateHold, with the encoder reset
                    // function.
                    foreach (var stripRegular in allChanRegulars)
                    {
                        if (stripRegular.HasGateHold())
                        {
                            paramGroupCreator.RegisterFunctionsToSwap
                            (
                                "GateHoldPage",
                                stripRegular,
                                "GateHold",
                                SelectedParamGroupSwapCreator.ResetEncoderFunction
                            );
                        } 
                    }

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "GateHoldPage",
                        gateId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "GateFastAttackPage",
                        new[] { "GATE ATTACK" }
                    );

                    // Uses the same HasFastAttack test as the compressor attack page, registering
                    // GateFastAttack.
                    foreach (var stripRegular in allChanRegulars)
                    {
                        if (stripRegular.HasFastAttack())
                        {
                            paramGroupCreator.RegisterFunctionsToSwap
                            (
                                "GateFastAttackPage",
                                stripRegular,
                                null,
                                "GateFastAttack"
                            );
                        }
                    }

                    paramGroupCreator.RegisterExtraSelections
                   (
                        "GateFastAttackPage",
                        gateId
                   );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "GateExpPage",
                        new[] { "GATE/EXP" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "GateExpPage",
                        allChanRegulars,
                        null,
                        "GateExpander"
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "GateExpPage",
                        gateId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "HqModePage",
                        new[] { "HQ MODE" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "HqModePage",
                        allChanRegulars,
                        null,
                        "HighQuality"
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "HqModePage",
                        vPotId
                    );

                }
                else if(pluginType == HostedPluginType.BusCompressor)
                {
                    // Bus compressor pages; gainId is SelectSoftKeyBank1, the page selector of
                    // TopSwitches.Bank1, which carries MakeupGainPage.
                    var allBusCompRegulars = HostedPluginType.BusCompressor.GetExpectedRegularities().ToArray();
                    var vPotId = new NetworkFunctionId("SelectVPot." + pluginType, AssignerRegularity.Regular5, 0, location: AssignerFunctionLocation.WavesPro);
                    var gainId = new NetworkFunctionId("SelectSoftKeyBank1." + pluginType, AssignerRegularity.Regular5, 0, location: AssignerFunctionLocation.WavesPro);

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "ThreshPage",
                        new[] { "THRESHOLD" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "ThreshPage",
                        allBusCompRegulars,
                        "Threshold",
                        SelectedParamGroupSwapCreator.ResetEncoderFunction
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "ThreshPage",
                        vPotId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "AttackPage",
                        new[] { "ATTACK" }
                    );

                    // Attack, release and ratio use Real names with matching Reset functions and
                    // one-name lists, like the discrete ChannelStrip pages.
                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "AttackPage",
                        allBusCompRegulars,
                        "Real.Attack",
                        "Reset.Attack",
                        new[] { "Attack" }
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "AttackPage",
                        vPotId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "ReleasePage",
                        new[] { "RELEASE" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "ReleasePage",
                        allBusCompRegulars,
                        "Real.Release",
                        "Reset.Release",
                        new[] { "Release" }
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "ReleasePage",
                        vPotId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "RatioPage",
                        new[] { "RATIO" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "RatioPage",
                        allBusCompRegulars,
                        "Real.Ratio",
                        "Reset.Ratio",
                        new[] { "Ratio" }
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "RatioPage",
                        vPotId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "SideChainHPFPage",
                        new[] { "S/C HPF" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "SideChainHPFPage",
                        allBusCompRegulars,
                        "SidechainHPF",
                        SelectedParamGroupSwapCreator.ResetEncoderFunction
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "SideChainHPFPage",
                        vPotId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "MixPage",
                        new[] { "MIX" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "MixPage",
                        allBusCompRegulars,
                        "DryWetMix",
                        SelectedParamGroupSwapCreator.ResetEncoderFunction
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "MixPage",
                        vPotId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "ExtScPage",
                        new[] { "EXTERNAL S/C" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "ExtScPage",
                        allBusCompRegulars,
                        null,
                        "UseExternalKey"
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "ExtScPage",
                        vPotId
                    );

                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "InPage",
                        new[] { "BUS COMP" }
                    );

                    // InPage registers null, CompIn and the CompBypass list.
                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "InPage",
                        allBusCompRegulars,
                        null,
                        "CompIn",
                        new[] { "CompBypass" }
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "InPage",
                        vPotId
                    );

                    // Gain page on band 1
                    paramGroupCreator.RegisterPageSelectLegends
                    (
                        "MakeupGainPage",
                        new[] { "OUTPUT GAIN" }
                    );

                    paramGroupCreator.RegisterFunctionsToSwap
                    (
                        "MakeupGainPage",
                        allBusCompRegulars,
                        "MakeupGain",
                        SelectedParamGroupSwapCreator.ResetEncoderFunction,

                        // Pages that get selected permanently on key press have to be reported
                        // this way (so they don't get respun when more controls appear), else
                        // you trigger a loop.
                        SelectedParamGroupSwapCreator.NoAutoSwapTriggerFunctions
                    );

                    paramGroupCreator.RegisterExtraSelections
                    (
                        "MakeupGainPage",
                        gainId
                    );
                }
                else
                {
                    // Reached only for a plugin type with no page registrations above.
                    PriroraAssert.Fail("BuildAutoParamSelectionGroups missing entry for " + pluginType);
                }

                // Runs once per plugin type after that type's pages are registered, making its
                // Regular5 selection functions over all the type's regularities against the
                // Parameters.EncoderFunctions groups and their Param slot.
                paramGroupCreator.MakeAndRegisterSelectionFunctions
                (
                    AssignerRegularity.Regular5,
                    0,
                    0,
                    pluginType.GetExpectedRegularities().ToArray(),
                    "LogitonixTile.Plugin.Parameters.EncoderFunctions",
                    "Param"
                );
            }
        }
    }    
}
