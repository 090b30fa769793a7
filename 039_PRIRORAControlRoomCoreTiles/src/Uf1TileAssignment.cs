/*
 * Keeps the groups assigned to one Uf1 tile in step with three watched values: the current layer
 * option, the layer select mode LED and the meter plugin LED. The constructor hooks a handler to
 * each of three assigner controls. Each handler takes a shared lock, updates its cached value and
 * calls DoAssignment only when that value changed. DoAssignment applies the permanent assignment,
 * then the main tile groups, then the large screen area groups, picking ids from the cached values
 * and the base InTestMode flag through the static Uf1TileGroupIds lookups. Each step remembers
 * what it last assigned, skips GroupManager when nothing differs, and disconnects a replaced
 * control group before connecting its successor.
 */
using System.Diagnostics;

using PRIRORA.AssignerLib;
using PRIRORA.AssignerGroups;
using PRIRORA.ControlSurfaceInfo;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Tiles
{
    /// <summary>
    /// All assignment state lives in the private fields at the end of the class and is read or
    /// written only while m_lock is held, since the private helpers are reached only through
    /// DoAssignment.
    /// </summary>
    public class Uf1TileAssignment : TileAssignment
    {
        /// <summary>
        /// Shared by every instance. The level passed is Information, while most messages in this
        /// class are traced as Verbose.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("Uf1TileAssignment", SourceLevels.Information);

        /// <summary>
        /// Registers three watched controls, then makes the first assignment. The order matters:
        /// the flag that enables DoAssignment is set only after every handler is attached.
        /// </summary>
        public Uf1TileAssignment(int tileId) : base(tileId)
        {
            // Watches "CurrentLayerLayerOption" for this tile's regularity and regular. The
            // handler keeps the result in m_curLayerOption.
            var layerOptionCtrl = new DisplayIfValidEventAssignerControl(new ControlId("Uf1TileCurrentLayerOption", AssignerRegularity.Global));
            layerOptionCtrl.DisplayIfValidChanged += LayerOptionCtrlDisplayIfValidChanged;
            Assigner.TheAssigner.AssignByName(layerOptionCtrl, "CurrentLayerLayerOption", Uf1TileGroupIds.TileRegularity, Uf1TileGroupIds.TileRegular, 0);

            var layerSelectModeCtrl = new DisplayIfValidEventAssignerControl(new ControlId("Uf1LayerSelectModeActiveCtrl", AssignerRegularity.Global));
            layerSelectModeCtrl.DisplayIfValidChanged += LayerSelectModeCtrlDisplayIfValidChanged;
            // Unlike the other two controls, this one is assigned with Surface regularity and
            // regulars 0, 0 rather than the per-tile ids.
            Assigner.TheAssigner.AssignByName(layerSelectModeCtrl, "Uf1LayerSetupOrModeSetupActive", AssignerRegularity.Surface, 0, 0);

            var meterPluginActiveCtrl = new DisplayIfValidEventAssignerControl(new ControlId("Uf1MeterPluginModeActiveCtrl", AssignerRegularity.Global));
            meterPluginActiveCtrl.DisplayIfValidChanged += MeterPluginActiveCtrlDisplayIfValidChanged;
            Assigner.TheAssigner.AssignByName(meterPluginActiveCtrl, "MeterPluginActiveOnCurrentLayer", Uf1TileGroupIds.TileRegularity, Uf1TileGroupIds.TileRegular, 0);

            // Until this point DoAssignment does nothing. Any call that reaches it earlier,
            // whether from the base class or from a handler raised during AssignByName, assigns
            // nothing, though cached values set by such a handler are kept.
            m_fullyInitted = true;
            // Applies the cached values. If no handler has fired, these are the defaults NoLayer,
            // false and false.
            DoAssignment();
        }

        /// <summary>
        /// Tracks whether a meter plugin is active on the current layer, as reported by an LED
        /// value.
        /// </summary>
        private void MeterPluginActiveCtrlDisplayIfValidChanged(object sender, ValueEventArgs e)
        {
            lock (m_lock)
            {
                // Arguments that are not LedValueEventArgs, including null, are ignored and leave
                // the cached flag as it was. Only LedStatus.On counts as active, and every other
                // status counts as inactive.
                if (e is LedValueEventArgs led)
                {
                    var active = led.LedStatus == LedStatus.On;
                    // Reassigns only on a real change, so a repeated On, On does not call
                    // GroupManager again.
                    if (active != m_meterPluginModeActive)
                    {
                        m_meterPluginModeActive = active;
                        DoAssignment();
                    }
                }
            }
        }
        
        /// <summary>
        /// Tracks the current layer option. Unlike the LED handlers, it falls back to a value
        /// rather than ignoring bad input.
        /// </summary>
        private void LayerOptionCtrlDisplayIfValidChanged(object sender, ValueEventArgs e)
        {
            lock (m_lock)
            {
                // A null argument, or one of an unsupported type (which is also logged as an
                // error), leaves this at NoLayer. For example, an unsupported argument arriving
                // while the option is Plugin switches the tile to NoLayer and triggers a
                // reassignment.
                var curLayerOption = LayerOption.NoLayer;
                if (e != null)
                {
                    if (e is EnumValueEventArgs<LayerOption> layerOptionIfValid)
                    {
                        curLayerOption = layerOptionIfValid.EnumValue;
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error,"LayerOptionCtrlDisplayIfValidChanged received value of unsupported type {0}", e.GetType());
                    }
                }

                if (curLayerOption != m_curLayerOption)
                {
                    m_curLayerOption = curLayerOption;
                    DoAssignment();
                }
            }
        }

        /// <summary>
        /// Tracks the layer select mode LED with the same rules as the meter plugin handler:
        /// non-LED arguments are ignored, and only On means active.
        /// </summary>
        private void LayerSelectModeCtrlDisplayIfValidChanged(object sender, ValueEventArgs e)
        {
            lock (m_lock)
            {
                if (e is LedValueEventArgs led)
                {
                    var active = led.LedStatus == LedStatus.On;
                    if (active != m_layerSelectModeActive)
                    {
                        m_layerSelectModeActive = active;
                        DoAssignment();
                    }
                }
            }
        }

        /// <summary>
        /// Sealed so that derived types cannot change the order of steps. The nested lock is
        /// allowed because a C# lock is reentrant on the same thread, so calls from the handlers,
        /// which already hold m_lock, do not deadlock.
        /// </summary>
        protected sealed override void DoAssignment()
        {
            lock (m_lock)
            {
                if (m_fullyInitted)
                {
                    // Test mode swaps the permanent function group but keeps the same permanent
                    // control group.
                    var useTestFuncGroup = InTestMode 
                        ? Uf1TileGroupIds.PermAssignmentsTestFuncGroupId 
                        : Uf1TileGroupIds.PermAssignmentsFuncGroupId;
                    // The permanent step runs first, then the main tile groups, then the large
                    // screen area. Each step compares against its own remembered ids, so only the
                    // parts that changed are reassigned.
                    DoPermanentAssignments(useTestFuncGroup);
                    MakeAnyMainTileGroupAssignments();
                    MakeAnyLargeScreenAreaGroupAssignments();
                }
            }
        }        
        
        private void DoPermanentAssignments(FunctionGroupId permFunctionGroupId)
        {
            // The field starts null, so the first call always assigns. Later calls assign only
            // when test mode has flipped.
            if (m_curAssignedPermFuncGroupId != permFunctionGroupId)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, $"DoPermanentAssignments called with func group {permFunctionGroupId}");

                // The control side is always PermAssignmentsCtrlGroupId, so only the function
                // group ever changes here.
                Singleton<GroupManager>.Instance.Assign(Uf1TileGroupIds.PermAssignmentsCtrlGroupId, permFunctionGroupId);
                m_curAssignedPermFuncGroupId = permFunctionGroupId;
            }
        }

        private void MakeAnyMainTileGroupAssignments()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, $"MakeAnyMainTileGroupAssignments called with layer option {m_curLayerOption}");
            // Both getters branch on the same conditions in the same order, so the control and
            // function ids are either both null or both set.
            var newMainControlGroupId = Uf1TileGroupIds.GetMainControlGroupId(m_curLayerOption, InTestMode);
            var newMainFunctionGroupId = Uf1TileGroupIds.GetMainFunctionGroupId(m_curLayerOption, InTestMode);
            AssignMainTileGroups(newMainControlGroupId, newMainFunctionGroupId);
        }

        private void MakeAnyLargeScreenAreaGroupAssignments()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, $"MakeAnyLargeScreenAreaGroupAssignments: option={m_curLayerOption}, layer setup={m_layerSelectModeActive}, meter plugin={m_meterPluginModeActive}, test={InTestMode}");
            var newLargeScreenCtrlGroupId = Uf1TileGroupIds.GetLargeScreenAreaControlGroupId(m_curLayerOption, m_layerSelectModeActive, m_meterPluginModeActive, InTestMode);
            var newLargeScreenFuncGroupId = Uf1TileGroupIds.GetLargeScreenAreaFunctionGroupId(m_curLayerOption, m_layerSelectModeActive, m_meterPluginModeActive, InTestMode);
            AssignLargeScreenAreaTileGroups(newLargeScreenCtrlGroupId, newLargeScreenFuncGroupId);
        }
        
        /// <summary>
        /// Replaces the main control and function groups. When neither changed, it does nothing
        /// beyond logging.
        /// </summary>
        private void AssignMainTileGroups(ControlGroupId mainControlGroupId, FunctionGroupId mainFunctionGroupId)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, $"AssignMainTileGroups called with ctrl group \"{mainControlGroupId}\" and func group \"{mainFunctionGroupId}\" {m_curLayerOption}");

            // When no groups apply, for example when no getter branch matches the layer option,
            // the previous assignment and its connection state stay as they were.
            if ((null != mainControlGroupId) && (null != mainFunctionGroupId))
            {
                // Skipped on the first assignment, when nothing is yet assigned. It is also
                // skipped when only the function group changes, since the same controls stay in
                // use.
                if (null != m_curAssignedMainCtrlGroupId &&
                    m_curAssignedMainCtrlGroupId != mainControlGroupId)
                {
                    // Change of control group, so first set controls that are not going to be re-assigned to disconnect 
                    // mode, to clear lights and avoid potentially hot controls...
                    SetDisconnectFromControls(m_curAssignedMainCtrlGroupId, true, true);
                }

                // Both ids must match to skip. A change to either one alone still reassigns.
                if (m_curAssignedMainCtrlGroupId == mainControlGroupId &&
                    m_curAssignedMainFuncGroupId == mainFunctionGroupId)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, "AssignMainTileGroups new groups exactly match the existing assignments...");
                }
                else
                {
                    // Records the new pair only after the assignment call, so a throw here leaves
                    // the old ids remembered.
                    Singleton<GroupManager>.Instance.Assign(mainControlGroupId, mainFunctionGroupId);

                    m_curAssignedMainCtrlGroupId = mainControlGroupId;
                    m_curAssignedMainFuncGroupId = mainFunctionGroupId;

                    // Take newly assigned controls out of disconnect mode...
                    SetDisconnectFromControls(m_curAssignedMainCtrlGroupId, false);
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Verbose, "AssignMainTileGroups no valid groups for assignment");
            }
        }

        /// <summary>
        /// Same procedure as AssignMainTileGroups, applied to the large screen area ids and their
        /// own remembered pair.
        /// </summary>
        private void AssignLargeScreenAreaTileGroups(ControlGroupId largeScreenControlGroupId, FunctionGroupId largeScreenFuncGroupId)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, $"AssignLargeScreenAreaTileGroups called with ctrl group \"{largeScreenControlGroupId}\" and func group \"{largeScreenFuncGroupId}\" {m_curLayerOption}");

            if ((null != largeScreenControlGroupId) && (null != largeScreenFuncGroupId))
            {
                if (null != m_curAssignedLargeScreenCtrlGroupId &&
                    m_curAssignedLargeScreenCtrlGroupId != largeScreenControlGroupId)
                {
                    // Change of control group, so first set controls that are not going to be re-assigned to disconnect 
                    // mode, to clear lights and avoid potentially hot controls...
                    SetDisconnectFromControls(m_curAssignedLargeScreenCtrlGroupId, true, true);
                }

                if (m_curAssignedLargeScreenCtrlGroupId == largeScreenControlGroupId &&
                    m_curAssignedLargeScreenFuncGroupId == largeScreenFuncGroupId)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, "AssignLargeScreenAreaTileGroups new groups exactly match the existing assignments...");
                }
                else
                {
                    Singleton<GroupManager>.Instance.Assign(largeScreenControlGroupId, largeScreenFuncGroupId);

                    m_curAssignedLargeScreenCtrlGroupId = largeScreenControlGroupId;
                    m_curAssignedLargeScreenFuncGroupId = largeScreenFuncGroupId;

                    // Take newly assigned controls out of disconnect mode...
                    SetDisconnectFromControls(m_curAssignedLargeScreenCtrlGroupId, false);
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Verbose, "AssignLargeScreenAreaTileGroups no valid groups for assignment");
            }
        }

        /// <summary>
        /// Looks the group up by id on each call. It changes the group only when its current
        /// DisconnectedFromControls state differs, so repeated calls are harmless. The third
        /// argument is passed as true only when disconnecting a replaced group.
        /// </summary>
        private void SetDisconnectFromControls(ControlGroupId controlGroupId, bool disconnectState, bool assignNoFunctionOnDisconnect = false)
        {
            var ctrlGroup = Singleton<GroupManager>.Instance.FindControlGroup(controlGroupId);

            if (ctrlGroup != null)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, $"SetDisconnectFromControls setting group {ctrlGroup} controls disconnect to {disconnectState}");

                if (disconnectState != ctrlGroup.DisconnectedFromControls)
                {
                    ctrlGroup.SetDisconnectFromControls(disconnectState, assignNoFunctionOnDisconnect);
                }
            }
            else
            {
                // A missing group is logged as an error and otherwise ignored, and the caller
                // carries on with its assignment.
                s_trace.TraceEvent(TraceEventType.Error, $"SetDisconnectFromControls Failed to find control group {controlGroupId} for disconnect.");
            }
        }        
        
        /// <summary>
        /// Readonly and false until the end of the constructor. It is the only gate DoAssignment
        /// checks.
        /// </summary>
        private readonly bool m_fullyInitted;
        /// <summary>
        /// Starts at NoLayer, so a layer option event that also reports NoLayer causes no
        /// reassignment.
        /// </summary>
        private LayerOption m_curLayerOption = LayerOption.NoLayer;
        private bool m_layerSelectModeActive;
        private bool m_meterPluginModeActive;
        /// <summary>
        /// Field initializers run before the base constructor, so the lock object already exists
        /// even if the base class calls DoAssignment early.
        /// </summary>
        private readonly object m_lock = new object();

        /// <summary>
        /// These five fields hold the last ids passed to GroupManager. They stay null until the
        /// first successful assignment of their kind, and the change checks compare against them.
        /// </summary>
        private ControlGroupId m_curAssignedMainCtrlGroupId;
        private FunctionGroupId m_curAssignedMainFuncGroupId;
        private ControlGroupId m_curAssignedLargeScreenCtrlGroupId;
        private FunctionGroupId m_curAssignedLargeScreenFuncGroupId;
        private FunctionGroupId m_curAssignedPermFuncGroupId;
    }

    /// <summary>
    /// Maps a tile's state to the control and function group ids it should use. It returns null
    /// when no group applies, which the assignment code treats as leaving things as they are.
    /// </summary>
    public static class Uf1TileGroupIds
    {
        /// <summary>
        /// Test mode wins over any layer option. After that, Plugin and MidiCc are checked before
        /// the general IsDawBased test, so they take precedence if it also reports them as DAW
        /// based.
        /// </summary>
        public static ControlGroupId GetMainControlGroupId(LayerOption layerOption, bool testMode)
        {
            if (testMode) return s_testModeCtrlGroupId;

            if (LayerOption.Plugin == layerOption) return s_pluginMixerCtrlGroupId;

            if (LayerOption.MidiCc == layerOption) return s_midiCcLayerCtrlGroupId;

            if (LayerOptionEx.IsDawBased(layerOption)) return s_dawLayerCtrlGroupId;

            // Any other option, such as one that is not DAW based, yields no main group.
            return null;
        }

        /// <summary>
        /// Must keep the same branch order as GetMainControlGroupId so that the control and
        /// function choices stay paired.
        /// </summary>
        public static FunctionGroupId GetMainFunctionGroupId(LayerOption layerOption, bool testMode)
        {
            if (testMode) return s_testModeFuncGroupId;
            
            if (LayerOption.Plugin == layerOption) return s_pluginMixerFuncGroupId;

            if (LayerOption.MidiCc == layerOption) return s_midiCcLayerFuncGroupId;

            if (LayerOptionEx.IsDawBased(layerOption)) return s_dawLayerFuncGroupId;

            return null;
        }

        /// <summary>
        /// The four inputs are reduced to a single mode by GetUf1LcdAreaMode, and the mode is then
        /// looked up in the table.
        /// </summary>
        public static ControlGroupId GetLargeScreenAreaControlGroupId(LayerOption layerOption, bool layerSetup, bool meterPlugin, bool testMode)
        {
            var mode = Uf1LcdAreaModeEx.GetUf1LcdAreaMode(layerOption, layerSetup, meterPlugin, testMode);
            // A mode with no entry in the table gives null. Both tables have the same six keys, so
            // the control and function lookups succeed or fail together.
            if (s_largeScreenAreaCtrlGrpIdsFromMode.TryGetValue(mode, out ControlGroupId ctrlGroupId))
            {
                return ctrlGroupId;
            }

            return null;
        }

        public static FunctionGroupId GetLargeScreenAreaFunctionGroupId(LayerOption layerOption, bool layerSetup, bool meterPlugin, bool testMode)
        {
            var mode = Uf1LcdAreaModeEx.GetUf1LcdAreaMode(layerOption, layerSetup, meterPlugin, testMode);
            if (s_largeScreenAreaFuncGrpIdsFromMode.TryGetValue(mode, out FunctionGroupId funcGroupId))
            {
                return funcGroupId;
            }

            return null;
        }

        /// <summary>
        /// 041 builds the UF1's groups and tile helper functions per UF1 tile, for its first
        /// regular. These stay above the group ids, which read them.
        /// </summary>
        public const AssignerRegularity TileRegularity = AssignerRegularity.PerUf1Tile;
        /// <summary>
        /// Being static readonly rather than const, this is set in textual order during static
        /// initialization, so a group id declared above it would read the default 0.
        /// </summary>
        public static readonly int TileRegular = AssignerRegularityHelper.Min(AssignerRegularity.PerUf1Tile);

        /// <summary>
        /// Each id is shared by every tile, and these instances are what the change checks in
        /// Uf1TileAssignment compare.
        /// </summary>
        private static readonly ControlGroupId s_dawLayerCtrlGroupId = new ControlGroupId("Uf1Tile.Controls", TileRegularity, TileRegular);
        private static readonly ControlGroupId s_pluginMixerCtrlGroupId = new ControlGroupId("Uf1Tile.Plugin.Controls", TileRegularity, TileRegular);
        private static readonly ControlGroupId s_midiCcLayerCtrlGroupId = new ControlGroupId("Uf1Tile.MidiCc.Controls", TileRegularity, TileRegular);
        private static readonly ControlGroupId s_testModeCtrlGroupId = new ControlGroupId("Uf1Tile.TestMode.Controls", TileRegularity, TileRegular);

        private static readonly FunctionGroupId s_dawLayerFuncGroupId = new FunctionGroupId("Uf1Tile.Functions", TileRegularity, TileRegular);
        private static readonly FunctionGroupId s_pluginMixerFuncGroupId = new FunctionGroupId("Uf1Tile.Plugin.Functions", TileRegularity, TileRegular);
        private static readonly FunctionGroupId s_midiCcLayerFuncGroupId = new FunctionGroupId("Uf1Tile.MidiCc.Functions", TileRegularity, TileRegular);
        private static readonly FunctionGroupId s_testModeFuncGroupId = new FunctionGroupId("Uf1Tile.TestMode.Functions", TileRegularity, TileRegular);

        private static readonly ControlGroupId s_layerSetupLargeScreenCtrlGroupId = new ControlGroupId("Uf1Tile.LayerSetup.LargeScreen.Controls", TileRegularity, TileRegular);
        private static readonly ControlGroupId s_dawLargeScreenAreaCtrlGroupId = new ControlGroupId("Uf1Tile.Daw.LargeScreen.Controls", TileRegularity, TileRegular);
        private static readonly ControlGroupId s_pluginMixerLargeScreenAreaCtrlGroupId = new ControlGroupId("Uf1Tile.Plugin.LargeScreen.Controls", TileRegularity, TileRegular);
        private static readonly ControlGroupId s_midiCcLargeScreenAreaCtrlGroupId = new ControlGroupId("Uf1Tile.MidiCc.LargeScreen.Controls", TileRegularity, TileRegular);
        private static readonly ControlGroupId s_meterPluginLargeScreenAreaCtrlGroupId = new ControlGroupId("Uf1Tile.MeterPlugin.LargeScreen.Controls", TileRegularity, TileRegular);
        private static readonly ControlGroupId s_testLargeScreenAreaCtrlGroupId = new ControlGroupId("Uf1Tile.TestMode.LargeScreen.Controls", TileRegularity, TileRegular);

        private static readonly FunctionGroupId s_layerSetupLargeScreenFuncGroupId = new FunctionGroupId("Uf1Tile.LayerSetup.LargeScreen.Functions", TileRegularity, TileRegular);
        private static readonly FunctionGroupId s_dawLargeScreenAreaFuncGroupId = new FunctionGroupId("Uf1Tile.LargeScreen.Functions", TileRegularity, TileRegular);
        private static readonly FunctionGroupId s_pluginMixerLargeScreenAreaFuncGroupId = new FunctionGroupId("Uf1Tile.Plugin.LargeScreen.Functions", TileRegularity, TileRegular);
        private static readonly FunctionGroupId s_midiCcLargeScreenAreaFuncGroupId = new FunctionGroupId("Uf1Tile.MidiCc.LargeScreen.Functions", TileRegularity, TileRegular);
        private static readonly FunctionGroupId s_meterPluginLargeScreenAreaFuncGroupId = new FunctionGroupId("Uf1Tile.MeterPlugin.LargeScreen.Functions", TileRegularity, TileRegular);
        private static readonly FunctionGroupId s_testLargeScreenAreaFuncGroupId = new FunctionGroupId("Uf1Tile.TestMode.LargeScreen.Functions", TileRegularity, TileRegular);

        /// <summary>
        /// Public because Uf1TileAssignment passes them directly to GroupManager, while the other
        /// ids are reached only through the getters.
        /// </summary>
        public static readonly ControlGroupId PermAssignmentsCtrlGroupId = new ControlGroupId("Uf1Tile.Controls.PermanentAssignments", TileRegularity, TileRegular);
        public static readonly FunctionGroupId PermAssignmentsFuncGroupId = new FunctionGroupId("Uf1Tile.Functions.PermanentAssignments", TileRegularity, TileRegular);
        public static readonly FunctionGroupId PermAssignmentsTestFuncGroupId = new FunctionGroupId("Uf1Tile.TestFunctions.PermanentAssignments", TileRegularity, TileRegular);

        /// <summary>
        /// Declared after the group id fields because static initializers run in textual order, and
        /// entries built earlier would hold null values.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<Uf1LargeScreenAreaMode, ControlGroupId> s_largeScreenAreaCtrlGrpIdsFromMode = new System.Collections.Generic.Dictionary<Uf1LargeScreenAreaMode, ControlGroupId> 
            { 
                { Uf1LargeScreenAreaMode.Daw, s_dawLargeScreenAreaCtrlGroupId },
                { Uf1LargeScreenAreaMode.PluginMixer, s_pluginMixerLargeScreenAreaCtrlGroupId },
                { Uf1LargeScreenAreaMode.MidiCc, s_midiCcLargeScreenAreaCtrlGroupId },
                { Uf1LargeScreenAreaMode.LayerSetup, s_layerSetupLargeScreenCtrlGroupId },
                { Uf1LargeScreenAreaMode.MeterPlugin, s_meterPluginLargeScreenAreaCtrlGroupId },
                { Uf1LargeScreenAreaMode.Test, s_testLargeScreenAreaCtrlGroupId }
            };

        /// <summary>
        /// Must keep the same keys as the control table. A mode added to only one table would give
        /// a non-null id paired with a null one, and the assignment would then be skipped.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<Uf1LargeScreenAreaMode, FunctionGroupId> s_largeScreenAreaFuncGrpIdsFromMode = new System.Collections.Generic.Dictionary<Uf1LargeScreenAreaMode, FunctionGroupId>
            { 
                { Uf1LargeScreenAreaMode.Daw, s_dawLargeScreenAreaFuncGroupId },
                { Uf1LargeScreenAreaMode.PluginMixer, s_pluginMixerLargeScreenAreaFuncGroupId },
                { Uf1LargeScreenAreaMode.MidiCc, s_midiCcLargeScreenAreaFuncGroupId },
                { Uf1LargeScreenAreaMode.LayerSetup, s_layerSetupLargeScreenFuncGroupId },
                { Uf1LargeScreenAreaMode.MeterPlugin, s_meterPluginLargeScreenAreaFuncGroupId },
                { Uf1LargeScreenAreaMode.Test, s_testLargeScreenAreaFuncGroupId }
            };
    }
}
