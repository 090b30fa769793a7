/*
 * Chooses which function groups drive one tile's control groups, and which of those control groups
 * stay connected to the controls. The constructor links two assigner event controls to handlers
 * that track the tile's function regular and its active layer option, then runs the first
 * assignment. Each change to either value reruns DoAssignment. DoAssignment disconnects the
 * switchable control groups, gives each group a function group for normal or test mode, and
 * reconnects only the pair that matches the layer option. The m_fullyInitted flag keeps
 * DoAssignment from doing anything until construction has finished.
 */
using System.Diagnostics;

using PRIRORA.AssignerGroups;
using PRIRORA.ControlSurfaceInfo;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;


namespace PRIRORA.ControlRoomCore.Tiles
{
    public class NucleusXTileAssignment : TileAssignment
    {
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("NucleusXTileAssignment", SourceLevels.Information);

        /// <summary>
        /// Regular of this tile's control groups; it also keys the one-to-one function groups, the
        /// test function groups and both event controls.
        /// </summary>
        readonly int m_tileControlRegular;
        /// <summary>
        /// Null means no valid function regular is known, and DoAssignment then gives the four
        /// function-regular groups the blank function group.
        /// </summary>
        int? m_tileFunctionRegular;
        /// <summary>
        /// Latest validity report for the function regular control; the display handler ignores
        /// values unless this report is Valid.
        /// </summary>
        PrepareEventArgs m_lastTileFunctionRegularPrepareEventArgs;

        /// <summary>
        /// Selects which pair of control groups DoAssignment reconnects; it starts as global, which
        /// reconnects the plain tile groups.
        /// </summary>
        LayerOption m_activeLayerOption;

        /// <summary>
        /// Being readonly, it can only be set in the constructor, so any DoAssignment call reached
        /// before the assignment below does nothing.
        /// </summary>
        readonly bool m_fullyInitted;			// Used to ensure that nothing gets re-applied until we're completely constructed.

        public NucleusXTileAssignment(int tileId, int tileControlRegular) : 
            base(tileId)
        {
            m_tileControlRegular = tileControlRegular;
            m_tileFunctionRegular = null;
            m_activeLayerOption = LayerOption.LayerOptionGlobal;

            // Tile Event Controls
            EventAssignerControl fineModeTriggerControl = new EventAssignerControl("TileFunctionRegular", AssignerRegularity.AssignerRegularity1, tileControlRegular, 0);
            // Prepare reports validity and Display carries the value; the handlers need a Valid
            // prepare report before a displayed value is taken as the new function regular.
            fineModeTriggerControl.PrepareChanged += FunctionRegularControl_PrepareChanged;
            fineModeTriggerControl.DisplayChanged += FunctionRegularControl_DisplayChanged;
            // Binds the event control to the assigner entry named TilePosition at this tile's
            // regular.
            Assigner.TheAssigner.AssignByName(fineModeTriggerControl, "TilePosition", AssignerRegularity.AssignerRegularity1, tileControlRegular, 0);

            DisplayIfValidEventAssignerControl layerOptionSelection = new DisplayIfValidEventAssignerControl("LayerOptionSelection.AssignmentControl", AssignerRegularity.AssignerRegularity1, tileControlRegular, 0);
            layerOptionSelection.DisplayIfValidChanged += LayerOptionSelection_DisplayChanged;
            // The layer option arrives the same way, from the entry named CurrentLayerLayerOption.
            Assigner.TheAssigner.AssignByName(layerOptionSelection, "CurrentLayerLayerOption", AssignerRegularity.AssignerRegularity1, tileControlRegular, 0);

            // Now that we are full constructed, we can apply assignments/functions.
            m_fullyInitted = true;
            // Applies whatever function regular and layer option the handlers have recorded so
            // far, or the defaults set above if they have recorded none.
            DoAssignment();
        }

        protected sealed override void DoAssignment()
        {
            // Calls made before construction completes do nothing.
            if (m_fullyInitted)
            {
                // Looks up the nine control groups for this tile, each keyed by the control
                // regular; a missing group is skipped by the null-conditional calls and checks
                // below.
                var tileControlGroup = GroupManager.Instance.FindControlGroup(new ControlGroupId("LogitonixTile.Controls",
                    AssignerRegularity.AssignerRegularity1, m_tileControlRegular, 0));
                var tilePluginControlGroup = GroupManager.Instance.FindControlGroup(new ControlGroupId("LogitonixTile.Plugin.Controls",
                    AssignerRegularity.AssignerRegularity1, m_tileControlRegular, 0));
                var tileMidiCcControlGroup = GroupManager.Instance.FindControlGroup(new ControlGroupId("LogitonixTile.MidiCc.Controls",
                    AssignerRegularity.AssignerRegularity1, m_tileControlRegular, 0));
                var tilePermanentlyOneToOneControlGroup = GroupManager.Instance.FindControlGroup(new ControlGroupId("LogitonixTile.PermanentlyAssignedOneToOne.Controls",
                    AssignerRegularity.AssignerRegularity1, m_tileControlRegular, 0));
                var tilePluginPermanentlyOneToOneControlGroup = GroupManager.Instance.FindControlGroup(new ControlGroupId("LogitonixTile.Plugin.PermanentlyAssignedOneToOne.Controls",
                    AssignerRegularity.AssignerRegularity1, m_tileControlRegular, 0));
                var tilePluginOneToOneControlGroup = GroupManager.Instance.FindControlGroup(new ControlGroupId("LogitonixTile.Plugin.OneToOne.Controls",
                    AssignerRegularity.AssignerRegularity1, m_tileControlRegular, 0));
                var tileMidiCcOneToOneControlGroup = GroupManager.Instance.FindControlGroup(new ControlGroupId("LogitonixTile.MidiCc.OneToOne.Controls",
                    AssignerRegularity.AssignerRegularity1, m_tileControlRegular, 0));
                var tileOneToOneControlGroup = GroupManager.Instance.FindControlGroup(new ControlGroupId("LogitonixTile.OneToOne.Controls",
                    AssignerRegularity.AssignerRegularity1, m_tileControlRegular, 0));
                var tileSharedGlobalControlGroup = GroupManager.Instance.FindControlGroup(new ControlGroupId("LogitonixTile.SharedGlobal.Controls",
                    AssignerRegularity.AssignerRegularity1, m_tileControlRegular, 0));

                // A missing group is only logged; the steps below still run for the groups that
                // were found.
                if (tileControlGroup == null || tileMidiCcControlGroup == null || tilePluginControlGroup == null ||
                    tilePermanentlyOneToOneControlGroup == null || tilePluginPermanentlyOneToOneControlGroup == null ||
                    tilePluginOneToOneControlGroup == null || tileMidiCcOneToOneControlGroup == null ||
                    tileSharedGlobalControlGroup == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, "DoAssignment failed to find ControlGroup(s).");
                }

                // Disconnects the six switchable groups before reassigning; the two permanently
                // one-to-one groups and the shared global group are never disconnected here, so
                // layer changes do not affect them.
                tileControlGroup?.SetDisconnectFromControls(true, true);
                tileMidiCcControlGroup?.SetDisconnectFromControls(true, true);
                tilePluginControlGroup?.SetDisconnectFromControls(true, true);
                tilePluginOneToOneControlGroup?.SetDisconnectFromControls(true, true);
                tileMidiCcOneToOneControlGroup?.SetDisconnectFromControls(true, true);
                tileOneToOneControlGroup?.SetDisconnectFromControls(true, true);

                FunctionGroupId tileFunctionGroupId;
                FunctionGroupId tilePluginFunctionGroupId;
                FunctionGroupId tileMidiCcFunctionGroupId;
                FunctionGroupId tileSharedGlobalGroupId;
                FunctionGroupId permanentlyAssignedOneToOneFunctionGroupId;
                FunctionGroupId tilePluginPermanentlyAssignedOneToOneFunctionGroupId;
                FunctionGroupId tilePluginOneToOneFunctionGroupId;
                FunctionGroupId tileMidiCcOneToOneFunctionGroupId;
                FunctionGroupId tileOneToOneFunctionGroupId;

                // In normal mode the four function-regular groups follow m_tileFunctionRegular,
                // while the five one-to-one function groups are keyed by the control regular and
                // do not change with it.
                if (!InTestMode)
                {
                    // Set the function of the tile.
                    if (m_tileFunctionRegular != null)
                    {
                        // For example a function regular of 3 gives the tile control group the
                        // LogitonixTile.Functions group with regular 3.
                        tileFunctionGroupId = new FunctionGroupId("LogitonixTile.Functions", AssignerRegularity.AssignerRegularity1, m_tileFunctionRegular.Value, 0);
                        tilePluginFunctionGroupId = new FunctionGroupId("LogitonixTile.Plugin.Functions", AssignerRegularity.AssignerRegularity1, m_tileFunctionRegular.Value, 0);
                        tileMidiCcFunctionGroupId = new FunctionGroupId("LogitonixTile.MidiCc.Functions", AssignerRegularity.AssignerRegularity1, m_tileFunctionRegular.Value, 0);
                        tileSharedGlobalGroupId = new FunctionGroupId("LogitonixTile.SharedGlobal.Functions", AssignerRegularity.AssignerRegularity1, m_tileFunctionRegular.Value, 0);
                    }
                    else
                    {
                        // With no function regular, these four control groups get the blank
                        // function group.
                        tileFunctionGroupId = FunctionGroup.BlankFunctionGroupId;
                        tilePluginFunctionGroupId = FunctionGroup.BlankFunctionGroupId;
                        tileMidiCcFunctionGroupId = FunctionGroup.BlankFunctionGroupId;
                        tileSharedGlobalGroupId = FunctionGroup.BlankFunctionGroupId;
                    }

                    permanentlyAssignedOneToOneFunctionGroupId = new FunctionGroupId("LogitonixTile.PermanentlyAssignedOneToOne.Functions", AssignerRegularity.AssignerRegularity1, m_tileControlRegular, 0);
                    tilePluginPermanentlyAssignedOneToOneFunctionGroupId = new FunctionGroupId("LogitonixTile.Plugin.PermanentlyAssignedOneToOne.Functions", AssignerRegularity.AssignerRegularity1, m_tileControlRegular, 0);
                    tilePluginOneToOneFunctionGroupId = new FunctionGroupId("LogitonixTile.Plugin.OneToOne.Functions", AssignerRegularity.AssignerRegularity1, m_tileControlRegular, 0);
                    tileMidiCcOneToOneFunctionGroupId = new FunctionGroupId("LogitonixTile.MidiCc.OneToOne.Functions", AssignerRegularity.AssignerRegularity1, m_tileControlRegular, 0);
                    tileOneToOneFunctionGroupId = new FunctionGroupId("LogitonixTile.OneToOne.Functions", AssignerRegularity.AssignerRegularity1, m_tileControlRegular, 0);
                }
                else
                {
                    // In the test mode, we bypass all of the functions so that there is a straight path to all of the underlying device controls.
                    tileFunctionGroupId = new FunctionGroupId("LogitonixTile.TestFunctions", AssignerRegularity.AssignerRegularity1, m_tileControlRegular, 0);
                    // Test function groups are keyed by the control regular, so test mode does not
                    // depend on the function regular.
                    tileSharedGlobalGroupId = new FunctionGroupId("LogitonixTile.SharedGlobal.TestFunctions", AssignerRegularity.AssignerRegularity1, m_tileControlRegular, 0);
                    // The plain one-to-one group gets the same function group in both modes.
                    tileOneToOneFunctionGroupId = new FunctionGroupId("LogitonixTile.OneToOne.Functions", AssignerRegularity.AssignerRegularity1, m_tileControlRegular, 0);

                    // Remove tile plugin functions
                    tileMidiCcFunctionGroupId = FunctionGroup.BlankFunctionGroupId;
                    tilePluginFunctionGroupId = FunctionGroup.BlankFunctionGroupId;

                    // Only the permanently one-to-one group gets a test function group; its plugin
                    // counterpart and the plugin and MidiCc one-to-one groups are blanked.
                    permanentlyAssignedOneToOneFunctionGroupId = new FunctionGroupId("LogitonixTile.PermanentlyAssignedOneToOne.TestFunctions", AssignerRegularity.AssignerRegularity1, m_tileControlRegular, 0);
                    tilePluginPermanentlyAssignedOneToOneFunctionGroupId = FunctionGroup.BlankFunctionGroupId;
                    tilePluginOneToOneFunctionGroupId = FunctionGroup.BlankFunctionGroupId;
                    tileMidiCcOneToOneFunctionGroupId = FunctionGroup.BlankFunctionGroupId;
                }

                // Each group that was found receives its chosen function group on every call,
                // including when that is the blank group.
                if (tileControlGroup != null)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, $"Applying Function Group {tileFunctionGroupId} to Tile Regular {tileControlGroup.Id.Regular}");
                    GroupManager.Instance.Assign(tileControlGroup, tileFunctionGroupId);
                }

                if (tilePluginControlGroup != null)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, $"Applying Function Group {tilePluginFunctionGroupId} to Tile Regular {tilePluginControlGroup.Id.Regular}");
                    GroupManager.Instance.Assign(tilePluginControlGroup, tilePluginFunctionGroupId);
                }

                if (tileMidiCcControlGroup != null)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, $"Applying Function Group {tileMidiCcFunctionGroupId} to Tile Regular {tileMidiCcControlGroup.Id.Regular}");
                    GroupManager.Instance.Assign(tileMidiCcControlGroup, tileMidiCcFunctionGroupId);
                }

                if (tileSharedGlobalControlGroup != null)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, $"Applying Function Group {tileSharedGlobalGroupId} to Tile Regular {tileSharedGlobalControlGroup.Id.Regular}");
                    GroupManager.Instance.Assign(tileSharedGlobalControlGroup, tileSharedGlobalGroupId);
                }

                // Apply the permanently assigned one to one controls.
                if (tilePermanentlyOneToOneControlGroup != null)
                {
                    GroupManager.Instance.Assign(tilePermanentlyOneToOneControlGroup, permanentlyAssignedOneToOneFunctionGroupId);
                }

                if (tilePluginPermanentlyOneToOneControlGroup != null)
                {
                    GroupManager.Instance.Assign(tilePluginPermanentlyOneToOneControlGroup, tilePluginPermanentlyAssignedOneToOneFunctionGroupId);
                }

                if (tilePluginOneToOneControlGroup != null)
                {
                    GroupManager.Instance.Assign(tilePluginOneToOneControlGroup, tilePluginOneToOneFunctionGroupId);
                }

                if (tileMidiCcOneToOneControlGroup != null)
                {
                    GroupManager.Instance.Assign(tileMidiCcOneToOneControlGroup, tileMidiCcOneToOneFunctionGroupId);
                }

                if (tileOneToOneControlGroup != null)
                {
                    GroupManager.Instance.Assign(tileOneToOneControlGroup, tileOneToOneFunctionGroupId);
                }


                // Connect the plugin or tile to the controls based on layer option
                if (m_activeLayerOption == LayerOption.LayerOption1 && !InTestMode)
                {
                    // Layer option 1 reconnects the plugin pair and layer option 2 the MidiCc
                    // pair; global, any other option and test mode reconnect the plain tile pair,
                    // so only one of the three pairs is reconnected.
                    tilePluginControlGroup?.SetDisconnectFromControls(false, false);
                    tilePluginOneToOneControlGroup?.SetDisconnectFromControls(false, false);
                }
                else if (m_activeLayerOption == LayerOption.LayerOption2 && !InTestMode)
                {
                    tileMidiCcControlGroup?.SetDisconnectFromControls(false, false);
                    tileMidiCcOneToOneControlGroup?.SetDisconnectFromControls(false, false);
                }
                else
                {
                    tileControlGroup?.SetDisconnectFromControls(false, false);
                    tileOneToOneControlGroup?.SetDisconnectFromControls(false, false);
                }
            }
        }

        /// <summary>
        /// Records each validity report; an invalid one clears the function regular at once and
        /// reassigns, which blanks the four function-regular groups.
        /// </summary>
        private void FunctionRegularControl_PrepareChanged(object sender, PrepareEventArgs e)
        {
            m_lastTileFunctionRegularPrepareEventArgs = e;

            if (e.OutputValid != OutputValidity.Valid)
            {
                m_tileFunctionRegular = null;
                DoAssignment();
            }
        }

        private void FunctionRegularControl_DisplayChanged(object sender, ValueEventArgs e)
        {
            // Values are taken only after a Valid prepare report; a value that arrives while the
            // last report is invalid is ignored.
            if (m_lastTileFunctionRegularPrepareEventArgs.OutputValid == OutputValidity.Valid)
            {
                // Only integer values are accepted; any other type is logged and leaves the
                // current assignment unchanged.
                var intValueEventArgs = e as IntValueEventArgs;
                if (intValueEventArgs != null)
                {
                    // When this value changes, let the assigner know so that it can watch for new controls.
                    m_tileFunctionRegular = intValueEventArgs.IntValue;
                    s_trace.TraceEvent(TraceEventType.Information, "About to apply tile function regular {0} to tile control regular {1}.", m_tileFunctionRegular, m_tileControlRegular);
                    DoAssignment();
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, "FunctionRegularControl_DisplayChanged received value of unsupported type {0}", e.GetType());
                }
            }
        }

        /// <summary>
        /// Reassigns on every non-null display change; a value of another type leaves the previous
        /// layer option in place but still reruns DoAssignment.
        /// </summary>
        private void LayerOptionSelection_DisplayChanged(object sender, ValueEventArgs e)
        {
            if (e != null)
            {
                var enumValueEventArgs = e as EnumValueEventArgs<LayerOption>;
                if (enumValueEventArgs != null)
                {
                    m_activeLayerOption = enumValueEventArgs.EnumValue;
                }

                DoAssignment();
            }
        }
    }
}
