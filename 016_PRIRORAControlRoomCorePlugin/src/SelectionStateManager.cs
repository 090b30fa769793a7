/*
 * Keeps one hosted plugin type's selected plugin and its DAW track selection states in step for a
 * single DAW host. A SelectedPluginBlock holds the selected plugin function, and two
 * SelectedDawTrackFunctionsBlock instances hold the plugin-side and core-side DAW track selection
 * states. Change events from the plugin-side track block and the selected-plugin block run under
 * one lock and write into the other blocks. When the info tracker reports a new ordered plugin
 * list, the cached selection functions are added to or removed from all three blocks. Console
 * commands registered at construction print the states or force a selection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using LogitonixAssignerArgs = PRIRORA.NetworkTypes.LogitonixAssignerArgs;

namespace PRIRORA.ControlRoomCore.Plugin
{
    public class SelectionStateManager
    {
        /// <summary>
        /// Shared by all three event handlers, because each one reads several blocks and then
        /// updates them together.
        /// </summary>
        private readonly object m_lock = new object();

        private readonly SelectedPluginBlock m_selectedPluginBlock;
        private readonly SelectedDawTrackFunctionsBlock m_coreSideDawTrackSelFuncsBlock;
        private readonly SelectedDawTrackFunctionsBlock m_pluginSideDawTrackSelFuncsBlock;
        private readonly SelectedPlugin.RegisteredSelectionFunctionsCache m_functionsCache;
        private readonly SelectedPlugin.OrderedPluginInformationTracker m_pluginInfoTracker;
        private readonly Layering.HostedPluginType m_hostedPluginType;
        private readonly int m_hostRegular;
        private readonly string m_debugIdStr;

        public SelectionStateManager(int dawHostRegular, Layering.HostedPluginType hostedPluginType, SelectedPlugin.RegisteredSelectionFunctionsCache cache,
                                     SelectedPlugin.OrderedPluginInformationTracker infoTracker)
        {
            m_hostRegular = dawHostRegular;
            m_functionsCache = cache;
            m_hostedPluginType = hostedPluginType;
            // Prefixes every trace message and names the two DAW track blocks, which append
            // ".Core" or ".Plugin" to it.
            m_debugIdStr = $"{m_hostRegular}.{m_hostedPluginType}";
            m_pluginInfoTracker = infoTracker;
            // Function id for the selected-plugin block, keyed by the hosted plugin type and this
            // DAW host regular.
            var blockRegularity  = new FunctionId($"SelectedPlugin.{hostedPluginType}", AssignerRegularity.PriroraPlugin, dawHostRegular, 0);
            var selectedFunction = new SelectedPluginRegularityRegularAssignerFunction(blockRegularity, null);

            m_selectedPluginBlock = new SelectedPluginBlock(blockRegularity, m_hostedPluginType, m_pluginInfoTracker);
            // Selection changes in the plugin block flow into OnSelectedPluginChange, which writes
            // the DAW track blocks.
            m_selectedPluginBlock.PluginFunctionSelected += OnSelectedPluginChange;

            m_coreSideDawTrackSelFuncsBlock = new SelectedDawTrackFunctionsBlock($"{m_debugIdStr}.Core", false);
            // Only the plugin-side block's change event is subscribed, so the core-side block is
            // changed only by calls from this class.
            m_pluginSideDawTrackSelFuncsBlock = new SelectedDawTrackFunctionsBlock($"{m_debugIdStr}.Plugin", true);
            m_pluginSideDawTrackSelFuncsBlock.DawTrackFunctionSelectionChange += OnDawTrackFunctionSelectionChange;
            // Plugin list changes add or remove selection functions in all three blocks.
            m_pluginInfoTracker.OrderedPluginsChanged += OnPluginInformationListChanged;
            AddCmds();
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SelectionStateManager", SourceLevels.Information);

        #region Called From Sub Blocks

        /// <summary>
        /// Mirrors a plugin-side DAW track selection change onto the core-side states of every
        /// plugin on that track, then moves the selected plugin onto or off that track.
        /// </summary>
        private void OnDawTrackFunctionSelectionChange(object sender, SelectionChangeEventArgs e)
        {
            lock (m_lock)
            {
                var selectedFuncRegularityRegular = new RegularityRegularValueEventArgs(e.Regularity, e.Regular);
                // The info lookup is done only when verbose tracing is on, so normal runs skip it.
                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    var info = m_pluginInfoTracker.GetPluginInformation(selectedFuncRegularityRegular);
                    s_trace.TraceEvent(TraceEventType.Verbose, 0,
                                       $"{m_debugIdStr} OnDawTrackFunctionSelectionChange called for {e.Regularity} {e.Regular} {e.NewSelState} [{info}]");
                }

                // The plugins that share a DAW track with the changed function, as the tracker
                // reports them.
                var curSelFuncsWithSameDawTrack = m_pluginInfoTracker.GetAllPluginsSharingDawTrack(selectedFuncRegularityRegular);
                // With no plugins reported, the changed function stands alone if its plugin slot
                // is above zero; otherwise the handler returns and changes nothing.
                if (curSelFuncsWithSameDawTrack.Count == 0)
                {
                    // Something is wrong.  Selecting a Daw track should always force at least one plugin to be on it.
                    var newSelectedFuncRegularity = new RegularityRegularValueEventArgs(e.Regularity, e.Regular);

                    if (m_pluginInfoTracker.GetPluginInformation(newSelectedFuncRegularity).PluginSlot > 0)
                    {
                        curSelFuncsWithSameDawTrack.Add(newSelectedFuncRegularity);
                    }
                    else
                    {
                        // not an active selection
                        return;
                    }
                }

                // stop looping if we end up back here
                var selPluginPartOfDawTrack =
                        curSelFuncsWithSameDawTrack.Contains(m_selectedPluginBlock.LastVst3SelectionRequest) ||
                        curSelFuncsWithSameDawTrack.Contains(m_selectedPluginBlock.CurrentSelectionValue);

                // The flag computed above tests both the pending VST3 request and the current
                // selection. If either one is already on this track, the selection is left alone,
                // so a selection that triggered this event does not set itself again.
                m_coreSideDawTrackSelFuncsBlock.SetMultipleDawTrackSelectionStates(curSelFuncsWithSameDawTrack, e.NewSelState);
                // Selecting a track whose plugins do not include the selected one requests the
                // first plugin on the track. For example, with track plugins A and B and plugin C
                // selected elsewhere, A is requested.
                if (e.NewSelState)
                {
                    if (!selPluginPartOfDawTrack)
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, 0,
                                           $"{m_debugIdStr} OnDawTrackFunctionSelectionChange setting current selected plugin to {curSelFuncsWithSameDawTrack[0]} {e.NewSelState}");
                        m_selectedPluginBlock.Vst3RequestSetSelectionFunctionLed(m_pluginSideDawTrackSelFuncsBlock.GetSelectedDawTrackState(curSelFuncsWithSameDawTrack[0]),
                                                                                  true);
                    }
                }
                else
                {
                    // Deselecting the track that holds the selected plugin moves the selection to
                    // the first plugin, in tracker order, that is still selected on the plugin
                    // side. If there is none, the selection stays where it is.
                    if (selPluginPartOfDawTrack)
                    {
                        var autoSelectCandidate = GetFirstDawTrackSelectedPlugin();
                        if (autoSelectCandidate != null)
                        {
                            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                                               $"{m_debugIdStr} OnDawTrackFunctionSelectionChange curSelectedPluginPartOfDawTrack: setting first selection={autoSelectCandidate} {e.NewSelState}");
                            m_selectedPluginBlock.Vst3RequestSetSelectionFunctionLed(m_pluginSideDawTrackSelFuncsBlock.GetSelectedDawTrackState(autoSelectCandidate),
                                                                                      false);
                        }
                    }

                    // Once no plugin-side track is selected, any pending VST3 selection request is
                    // cancelled.
                    if (m_pluginSideDawTrackSelFuncsBlock.CurSelectedDawTrackFunctionKeys().Count == 0)
                    {
                        m_selectedPluginBlock.CancelAnyPendingVst3Selections();
                    }
                }
            }
        }

        /// <summary>
        /// Orders the plugin-side selected keys by the tracker and returns the first one, or null
        /// when none is selected.
        /// </summary>
        private RegularityRegularValueEventArgs GetFirstDawTrackSelectedPlugin()
        {
            var curSelFuncsWithSameDawTrack = m_pluginInfoTracker.GetOrderedPluginInformationList(m_pluginSideDawTrackSelFuncsBlock.CurSelectedDawTrackFunctionKeys());
            return curSelFuncsWithSameDawTrack.Count > 0
                           // note  that 'Selected' plugin doesn't change if all plugins in DAW Track go dark
                           ? new RegularityRegularValueEventArgs(curSelFuncsWithSameDawTrack[0].PluginRegularity, curSelFuncsWithSameDawTrack[0].PluginRegular)
                           : null;
        }

        /// <summary>
        /// Propagates a new plugin selection to the DAW track blocks. The plugin side gets only the
        /// new function, while the core side gets every plugin on its track.
        /// </summary>
        private void OnSelectedPluginChange(object sender, PluginSelectionChangeEventArgs e)
        {
            lock (m_lock)
            {
                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    var info = m_pluginInfoTracker.GetPluginInformation(new RegularityRegularValueEventArgs(e.Regularity, e.Regular));
                    s_trace.TraceEvent(TraceEventType.Verbose, 0,
                                       $"{m_debugIdStr} OnSelectedPluginChange called for {e.Regularity} {e.Regular} {e.NewSelState} Origin {e.Origin} Info [{info}]");
                }

                // Deselections are ignored, as are selections that come from the DAW plugin
                // itself.
                if (e.NewSelState && e.Origin != SelectionOrigin.DawPlugin) // this will also be true with origin undefined, for programmatic changes
                {
                    var pluginsInDawTrack = m_pluginInfoTracker.GetAllPluginsSharingDawTrack(new RegularityRegularValueEventArgs(e.Regularity, e.Regular));

                    var newlySelFunction        = new RegularityRegularValueEventArgs(e.Regularity, e.Regular);
                    var newlySelFunctionInArray = new List<RegularityRegularValueEventArgs> { newlySelFunction };
                    m_pluginSideDawTrackSelFuncsBlock.ApplyNewDawTrackSelectionStates(newlySelFunctionInArray);
                    m_coreSideDawTrackSelFuncsBlock.ApplyNewDawTrackSelectionStates(pluginsInDawTrack);
                }
            }
        }

        // Called to detect removal and additionial of Daw vst3 tracks
        private void OnPluginInformationListChanged(object sender, EventArgs e)
        {
            // this will normally lead to OnSelectedPluginChange or OnDawTrackFunctionSelectionChange firing too

            lock (m_lock)
            {
                // The old list is the set of keys the selected-plugin block already holds and the
                // new list is the tracker's list, so the set differences work in both directions.
                // For example, old {A,B} and new {B,C} adds C and removes A.
                var oldPluginInformation = m_selectedPluginBlock.CurrentSelectionFunctionKeys;
                var newPluginInformation = m_pluginInfoTracker.CurrentOrderedPlugins;
                // The host type is pushed to both track blocks before any functions are added.
                m_coreSideDawTrackSelFuncsBlock.SetPluginHostType(m_pluginInfoTracker.CurrentHostType);
                m_pluginSideDawTrackSelFuncsBlock.SetPluginHostType(m_pluginInfoTracker.CurrentHostType);

                foreach (var addedPlugin in newPluginInformation.Except(oldPluginInformation).ToList())
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, $"{m_debugIdStr} CheckForChangedPluginCounts adding selection function for {addedPlugin}");
                    var selFunction = m_functionsCache.GetSelectedPluginFunctions(addedPlugin);
                    // A plugin with no cached functions is logged and skipped. Because it never
                    // reaches the selected-plugin block, it shows up as added again on the next
                    // list change.
                    if (selFunction != null)
                    {
                        AddPluginSelectionFunctions(selFunction);
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0,
                                           $"{m_debugIdStr} CheckForChangedPluginCounts: Missing selection function or VM control ID for {addedPlugin}");
                    }
                }

                foreach (var returningPlugin in oldPluginInformation.Except(newPluginInformation).ToList())
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0,
                                       $"{m_debugIdStr} CheckForChangedPluginCounts removing selection function for {returningPlugin}");
                    RemovePluginSelectionFunctions(returningPlugin.Regularity, returningPlugin.Regular);
                }
            }
        }

        #endregion

        #region SelectedPluginBlock to handle multiple vst3 channels

        /// <summary>
        /// Registers one plugin's functions with the selected-plugin block and with both track
        /// blocks.
        /// </summary>
        private void AddPluginSelectionFunctions(SelectedPlugin.CachedSelectionFunctions functions)
        {
            m_selectedPluginBlock.AddPluginSelectionFunctions(functions);
            m_pluginSideDawTrackSelFuncsBlock.AddDawTrackSelectionFunction(functions.PluginSideDawTrackSelectedFunc, functions.KeyInfo);
            m_coreSideDawTrackSelFuncsBlock.AddDawTrackSelectionFunction(functions.CoreSideDawTrackSelectedFunc, functions.KeyInfo);

            // Can't assume ProductionMixerDawPluginAssigner will get the ordering right; we may have old information                
            functions.CoreSideDawTrackSelectedFunc.SetSelectedState(functions.PluginSideDawTrackSelectedFunc.IsSelected);
        }

        /// <summary>
        /// Removes the plugin's functions from all three blocks, keyed by regularity and regular.
        /// </summary>
        private void RemovePluginSelectionFunctions(AssignerRegularity regularity, int regular)
        {
            m_selectedPluginBlock.RemovePluginSelectionFunctions(regularity, regular);
            m_pluginSideDawTrackSelFuncsBlock.RemoveDawTrackSelectionFunction(regularity, regular);
            m_coreSideDawTrackSelFuncsBlock.RemoveDawTrackSelectionFunction(regularity, regular);
        }

        #endregion

        #region Debug Functions

        /// <summary>
        /// Commands go under "Selection", then a level named "{type}_{host}", so each manager gets
        /// its own command level.
        /// </summary>
        private void AddCmds()
        {
            var level = Interp.Instance.FindOrAddLevel("Selection", "Plugin Selection").
                                                   FindOrAddLevel($"{m_hostedPluginType}_{m_hostRegular}", $"{m_hostedPluginType} selection");

            level.AddCmd(new Cmd("ShowPlugin", "Show selected plugin states", ShowCmd));
            level.AddCmd(new Cmd("ShowDaw", "Show selected DAW track states", ShowDawCmd));

            var cmdArgs = new[]
                          {
                              new MandatoryArgument("regularity", "Regularity of function to set"),
                              new MandatoryArgument("regular", "Regular of function to set")
                          };

            level.AddCmd(new Cmd("Set", "Set the selected state of a plugin regular", SetCmd, cmdArgs));
        }

        private void ShowCmd()
        {
            m_selectedPluginBlock.ShowStates();
        }

        /// <summary>
        /// Prints the plugin-side states first, then the core-side states.
        /// </summary>
        private void ShowDawCmd()
        {
            System.Console.WriteLine("Plugins:");
            m_pluginSideDawTrackSelFuncsBlock.ShowStates();
            System.Console.WriteLine("Core:");
            m_coreSideDawTrackSelFuncsBlock.ShowStates();
        }

        /// <summary>
        /// Forces a selection through the selected-plugin block. If either argument fails to parse,
        /// nothing happens.
        /// </summary>
        private void SetCmd(UserArgumentValues args)
        {
            if (args.GetEnumValueForArgument<AssignerRegularity>("regularity", out var reg) &&
                args.GetInt32ValueForArgument("regular",       out var regular))
            {
                m_selectedPluginBlock.SetDebugSelection(new RegularityRegularValueEventArgs(reg, regular));
            }
        }

        #endregion
    }
}
