/*
 * Chooses which function groups drive one Nucleus X tile's control groups, based on two inputs
 * from the assigner: a function regular and whether a plugin layer is active. The constructor
 * hooks handlers onto two event controls, assigns those controls by name, marks the object
 * initialised and runs DoAssignment. Each handler updates the shared fields and calls DoAssignment
 * again, which rebuilds every group assignment from those fields. DoAssignment disconnects control
 * groups before the Assign calls and reconnects the active layer's groups afterwards.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.ControlSurfaceInfo;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System.Diagnostics;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DravaTra
{
    /// <summary>
    /// The Nucleus X tile assignment class.
    /// </summary>
    public class NucleusXTileAssignment : TileAssignment
    {
        /// <summary>
        /// Fully constructs this instance using the specified tile identifier.
        /// </summary>
        /// <param name="tileId">The tile identifier.</param>
        /// <param name="tileControlRegular">The tile control regular.</param>
        public NucleusXTileAssignment(int tileId, int tileControlRegular)
            : base(tileId)
        {
            // Starting state: there is no function regular until a valid display value arrives, so
            // DoAssignment gives the regular-dependent groups the blank function group, and the
            // plugin layer counts as inactive.
            m_tileControlRegular = tileControlRegular;
            m_tileFunctionRegular = null;
            m_lastTileFunctionRegularPrepareEventArgs = null;
            m_pluginLayerActive = false;
            
            //This is the key control that defines the function representing the current layer identity for this tile.
            //The point then being that we can provide alternative Function group to represent unique behaviour layers.
            var functionRegularControl = new EventAssignerControl("TileFunctionRegular", AssignerRegularity.NucleusXTile, tileControlRegular);

            // PrepareChanged records whether the value is valid and clears the regular when it is
            // not. DisplayChanged supplies the integer regular, but only while the last prepare
            // was valid.
            functionRegularControl.PrepareChanged += FunctionRegularControl_PrepareChanged;
            functionRegularControl.DisplayChanged += FunctionRegularControl_DisplayChanged;

            // The control is bound to the "TilePosition" function for this tile's control regular,
            // so that function's value becomes the regular DoAssignment uses to pick function
            // groups.
            Assigner.TheAssigner.AssignByName(
                functionRegularControl,
                "TilePosition", AssignerRegularity.NucleusXTile, tileControlRegular);


            var pluginLayerActiveControl = new DisplayIfValidEventAssignerControl("PluginLayerActive", AssignerRegularity.NucleusXTile, tileControlRegular);

            // The handler treats any LED status other than Off as an active plugin layer. Null or
            // non-LED arguments count as inactive.
            pluginLayerActiveControl.DisplayIfValidChanged += PluginLayerActiveControl_DisplayIfValidChanged;

            Assigner.TheAssigner.AssignByName(
                pluginLayerActiveControl,
                "CurrentLayerIsPlugin", AssignerRegularity.NucleusXTile, tileControlRegular);
            
            
            // DoAssignment returns at its guard until this flag is set, so any call that reaches
            // it earlier does nothing.
            m_fullyInitted = true;

            // Applies the assignment for whatever state the handlers have set so far, which is the
            // blank groups and a non-plugin layout if no events have arrived.
            DoAssignment();
        }

        protected sealed override void DoAssignment()
        {
            if (!m_fullyInitted)
            {
                return;
            }

            // One-to-one plugin layout is used only while a plugin layer is active outside test
            // mode. In test mode the normal tile layout is kept even when a plugin layer is
            // active.
            bool useOneToOne = m_pluginLayerActive && !InTestMode;
            
            // Control groups are looked up by name, the NucleusXTile regularity and this tile's
            // fixed control regular. The tile, plugin and shared-global function groups chosen
            // below use the changing function regular instead.
            ControlGroup tileControlGroup = Singleton<GroupManager>.Instance.FindControlGroup(new ControlGroupId("EvratixTile.Controls", AssignerRegularity.NucleusXTile, m_tileControlRegular));
            ControlGroup pluginControlGroup = Singleton<GroupManager>.Instance.FindControlGroup(new ControlGroupId("EvratixTile.Plugin.Controls", AssignerRegularity.NucleusXTile, m_tileControlRegular));
            ControlGroup permanentlyAssignedOneToOneControlGroup = Singleton<GroupManager>.Instance.FindControlGroup(new ControlGroupId("EvratixTile.PermanentlyAssignedOneToOne.Controls", AssignerRegularity.NucleusXTile, m_tileControlRegular));
            ControlGroup pluginPermanentlyAssignedOneToOneControlGroup = Singleton<GroupManager>.Instance.FindControlGroup(new ControlGroupId("EvratixTile.Plugin.PermanentlyAssignedOneToOne.Controls", AssignerRegularity.NucleusXTile, m_tileControlRegular));
            ControlGroup pluginOneToOneControlGroup = Singleton<GroupManager>.Instance.FindControlGroup(new ControlGroupId("EvratixTile.Plugin.OneToOne.Controls", AssignerRegularity.NucleusXTile, m_tileControlRegular));
            ControlGroup sharedGlobalControlGroup = Singleton<GroupManager>.Instance.FindControlGroup(new ControlGroupId("EvratixTile.SharedGlobal.Controls", AssignerRegularity.NucleusXTile, m_tileControlRegular));
            
            if (tileControlGroup == null || pluginControlGroup == null ||
                permanentlyAssignedOneToOneControlGroup == null || pluginPermanentlyAssignedOneToOneControlGroup == null || pluginOneToOneControlGroup == null || sharedGlobalControlGroup == null)
            {
                // A missing group is only logged. Each later use is null-checked, so the groups
                // that were found are still assigned.
                s_trace.TraceEvent(TraceEventType.Error, "DoAssignment failed to find ControlGroup(s).");
            }
            
            // Groups are disconnected before any Assign call. The groups reconnected at the end
            // get their controls back only after their new function groups are in place. After
            // this method runs, one-to-one mode leaves the tile group disconnected and the two
            // plugin groups connected; otherwise the reverse holds.
            if (useOneToOne)
            {
                tileControlGroup?.SetDisconnectFromControls(true);
            }
            else
            {
                pluginControlGroup?.SetDisconnectFromControls(true);
                pluginOneToOneControlGroup?.SetDisconnectFromControls(true);
            }

            FunctionGroupId tileFunctionGroup;
            FunctionGroupId pluginFunctionGroup;
            FunctionGroupId sharedGlobalFunctionGroup;
            FunctionGroupId permanentlyAssignedOneToOneFunctionGroup;
            FunctionGroupId pluginPermanentlyAssignedOneToOneFunctionGroup;
            FunctionGroupId pluginOneToOneFunctionGroup;
            
            if (!InTestMode)
            {
                // Example: with control regular 2 and function regular 5, "EvratixTile.Controls"
                // regular 2 later receives "EvratixTile.Functions" regular 5. A null regular (none
                // received yet, or the last prepare was invalid) gives these three the blank
                // function group.
                if (m_tileFunctionRegular != null)
                {
                    tileFunctionGroup = new FunctionGroupId("EvratixTile.Functions", AssignerRegularity.NucleusXTile, (int) m_tileFunctionRegular);
                    pluginFunctionGroup = new FunctionGroupId("EvratixTile.Plugin.Functions", AssignerRegularity.NucleusXTile, (int) m_tileFunctionRegular);
                    sharedGlobalFunctionGroup = new FunctionGroupId("EvratixTile.SharedGlobal.Functions", AssignerRegularity.NucleusXTile, (int) m_tileFunctionRegular);
                }
                else
                {
                    tileFunctionGroup = FunctionGroup.BlankFunctionGroupId;
                    pluginFunctionGroup = FunctionGroup.BlankFunctionGroupId;
                    sharedGlobalFunctionGroup = FunctionGroup.BlankFunctionGroupId;
                }

                // The permanently assigned and plugin one-to-one function groups use the control
                // regular, so they do not change when the function regular changes.
                permanentlyAssignedOneToOneFunctionGroup = new FunctionGroupId("EvratixTile.PermanentlyAssignedOneToOne.Functions", AssignerRegularity.NucleusXTile, m_tileControlRegular);
                pluginPermanentlyAssignedOneToOneFunctionGroup = new FunctionGroupId("EvratixTile.Plugin.PermanentlyAssignedOneToOne.Functions", AssignerRegularity.NucleusXTile, m_tileControlRegular);
                pluginOneToOneFunctionGroup = new FunctionGroupId("EvratixTile.Plugin.OneToOne.Functions", AssignerRegularity.NucleusXTile, m_tileControlRegular);
            }
            else
            {
                // Test mode uses test function groups keyed by the control regular for the tile,
                // shared-global and permanently assigned groups. All plugin groups are given the
                // blank function group.
                tileFunctionGroup = new FunctionGroupId("EvratixTile.TestFunctions", AssignerRegularity.NucleusXTile, m_tileControlRegular);
                sharedGlobalFunctionGroup = new FunctionGroupId("EvratixTile.SharedGlobal.TestFunctions", AssignerRegularity.NucleusXTile, m_tileControlRegular);
                
                pluginFunctionGroup = FunctionGroup.BlankFunctionGroupId;
                permanentlyAssignedOneToOneFunctionGroup = new FunctionGroupId("EvratixTile.PermanentlyAssignedOneToOne.TestFunctions", AssignerRegularity.NucleusXTile, m_tileControlRegular);
                pluginPermanentlyAssignedOneToOneFunctionGroup = FunctionGroup.BlankFunctionGroupId;
                pluginOneToOneFunctionGroup = FunctionGroup.BlankFunctionGroupId;
            }


            // Every control group that was found is assigned on every call, whichever layout is
            // active, so the function groups always match the current state.
            if (tileControlGroup != null)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, $"Applying Function Group {tileFunctionGroup} to Tile Regular {tileControlGroup.Id.Regular}");
                Singleton<GroupManager>.Instance.Assign(tileControlGroup, tileFunctionGroup);
            }
            if (pluginControlGroup != null)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, $"Applying Function Group {pluginFunctionGroup} to Tile Regular {pluginControlGroup.Id.Regular}");
                Singleton<GroupManager>.Instance.Assign(pluginControlGroup, pluginFunctionGroup);
            }
            if (sharedGlobalControlGroup != null)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, $"Applying Function Group {sharedGlobalFunctionGroup} to Tile Regular {sharedGlobalControlGroup.Id.Regular}");
                Singleton<GroupManager>.Instance.Assign(sharedGlobalControlGroup, sharedGlobalFunctionGroup);
            }
            if (permanentlyAssignedOneToOneControlGroup != null)
            {
                Singleton<GroupManager>.Instance.Assign(permanentlyAssignedOneToOneControlGroup, permanentlyAssignedOneToOneFunctionGroup);
            }
            if (pluginPermanentlyAssignedOneToOneControlGroup != null)
            {
                Singleton<GroupManager>.Instance.Assign(pluginPermanentlyAssignedOneToOneControlGroup, pluginPermanentlyAssignedOneToOneFunctionGroup);
            }
            if (pluginOneToOneControlGroup != null)
            {
                Singleton<GroupManager>.Instance.Assign(pluginOneToOneControlGroup, pluginOneToOneFunctionGroup);
            }
            
            // Reconnects only the groups for the active layout. The other layout's groups stay
            // disconnected from the start of this method.
            if (useOneToOne)
            {
                pluginControlGroup?.SetDisconnectFromControls(false);
                if (pluginOneToOneControlGroup != null)
                {
                    pluginOneToOneControlGroup.SetDisconnectFromControls(false);
                }
            }
            else
            {
                tileControlGroup?.SetDisconnectFromControls(false);
            }
        }

        /// <summary>
        /// The arguments are kept so that DisplayChanged can check validity. An invalid output
        /// clears the regular and reassigns at once. A valid prepare changes nothing until
        /// DisplayChanged delivers the value.
        /// </summary>
        void FunctionRegularControl_PrepareChanged(object sender, PrepareEventArgs e)
        {
            m_lastTileFunctionRegularPrepareEventArgs = e;
            if (e.OutputValid != OutputValidity.ValidValue)
            {
                m_tileFunctionRegular = null;
                DoAssignment();
            }
        }

        /// <summary>
        /// Values that arrive while the last prepare was invalid are ignored. A non-integer value
        /// is logged and leaves the current regular and assignment unchanged.
        /// </summary>
        void FunctionRegularControl_DisplayChanged(object sender, ValueEventArgs e)
        {
            if (m_lastTileFunctionRegularPrepareEventArgs.OutputValid != OutputValidity.ValidValue)
            {
                return;
            }
            
            var intValueEventArgs = e as IntValueEventArgs;
            if (intValueEventArgs != null)
            {
                m_tileFunctionRegular = intValueEventArgs.IntValue;
                s_trace.TraceEvent(TraceEventType.Information, "About to apply tile function regular {0} to tile control regular {1}.", m_tileFunctionRegular, m_tileControlRegular);
                DoAssignment();
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, "FunctionRegularControl_DisplayChanged received value of unsupported type {0}", e.GetType());
            }
        }

        /// <summary>
        /// Recomputes the plugin-layer flag on every change and reassigns, even if the flag is the
        /// same as before.
        /// </summary>
        void PluginLayerActiveControl_DisplayIfValidChanged(object sender, ValueEventArgs e)
        {
            bool active = false;
            if (e != null)
            {
                LedValueEventArgs ledValueEventArgs = e as LedValueEventArgs;
                if (ledValueEventArgs != null)
                {
                    active = ledValueEventArgs.LedStatus != LedStatus.Off;
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, "PluginLayerActiveControl_DisplayIfValidChanged received value of unsupported type {0}", e.GetType());
                }
            }

            m_pluginLayerActive = active;

            DoAssignment();
        }
        
        /// <summary>
        /// This regular identifies the tile's control groups and the controls created in the
        /// constructor. It never changes after construction.
        /// </summary>
        readonly int m_tileControlRegular;

        /// <summary>
        /// Null means no valid function regular is known, and DoAssignment then uses blank function
        /// groups.
        /// </summary>
        int? m_tileFunctionRegular;
        PrepareEventArgs m_lastTileFunctionRegularPrepareEventArgs;

        bool m_pluginLayerActive;
        /// <summary>
        /// Readonly, so it can be set only in the constructor. That happens after the event wiring
        /// and just before the first DoAssignment.
        /// </summary>
        readonly bool m_fullyInitted;

        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("NucleusXTileAssignment", SourceLevels.Information);
    }
}
