/*
 * Holds the selected-DAW-track functions for one side, plugin side or not, keyed by regularity and
 * regular, and applies selection changes to them. Callers can select one track exclusively, apply
 * a whole selection set, or switch a list of tracks on or off. All of these call SetSelectedState
 * on the stored functions while holding a lock on the dictionary. Each stored function's
 * IsSelectedChanged is passed on as a DawTrackFunctionSelectionChange event with its regularity,
 * regular and new state. On the plugin side, a selection set applied under an AAX or VST3 host can
 * only turn tracks on, and multiple-state setting is refused.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Plugin.SelectedPlugin;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums.DawControl;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Plugin
{
    /// <summary>
    /// Selection change args that also record where the change came from.
    /// </summary>
    public class PluginSelectionChangeEventArgs : SelectionChangeEventArgs
    {
        public PluginSelectionChangeEventArgs(AssignerRegularity regularity, int regular, bool newSelState, SelectionOrigin origin)
            : base(regularity, regular, newSelState)
        {
            Origin = origin;
        }

        public SelectionOrigin Origin { get; }
    }

    public class SelectedDawTrackFunctionsBlock
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(SelectedDawTrackFunctionsBlock), SourceLevels.Information);
        private readonly string m_debugStr;
        /// <summary>
        /// Turns on the plugin-side rules: no deselection through ApplyNewDawTrackSelectionStates
        /// under AAX or VST3, and SetMultipleDawTrackSelectionStates is refused.
        /// </summary>
        private readonly bool m_isPluginSide;
        /// <summary>
        /// Holds its default until SetPluginHostType is called, so the AAX/VST3 rule applies only
        /// once a host of that kind is set.
        /// </summary>
        private PluginHost m_pluginHost;
        /// <summary>
        /// Also serves as the lock object for every member that touches the stored functions.
        /// </summary>
        private readonly Dictionary<RegularityRegularValueEventArgs, SelectedDawTrackFunction> m_allDawTrackSelFuncs =
            new Dictionary<RegularityRegularValueEventArgs, SelectedDawTrackFunction>();

        public SelectedDawTrackFunctionsBlock(string debugStr, bool isPluginSide)
        {
            m_debugStr = debugStr;
            m_isPluginSide = isPluginSide;
        }

        public event EventHandler<SelectionChangeEventArgs> DawTrackFunctionSelectionChange;

        public void SetPluginHostType(PluginHost pluginHost)
        {
            m_pluginHost = pluginHost;
        }

        /// <summary>
        /// Return a list of RegularityRegularValueEventArgs for all functions that are currently Selected
        /// </summary>
        public IReadOnlyList<RegularityRegularValueEventArgs> CurSelectedDawTrackFunctionKeys()
        {
            // The keys are copied under the lock, so the returned list does not change with later
            // selection changes.
            var result = new List<RegularityRegularValueEventArgs>();
            lock (m_allDawTrackSelFuncs)
            {
                foreach (var item in m_allDawTrackSelFuncs)
                {
                    if (item.Value.IsSelected)
                    {
                        result.Add(item.Key);
                    }
                }
            }

            return result;
        }

        public void SetNewSingleDawTrackSelectionState(RegularityRegularValueEventArgs funcKey)
        {
            lock (m_allDawTrackSelFuncs)
            {
                s_trace.TraceEvent(TraceEventType.Verbose,
                    $"SetNewSingleDawTrackSelectionState {m_debugStr}: setting [{funcKey.Regularity} {funcKey.Regular}] to ON");
                // Every stored function is visited. If no key matches funcKey, all of them are
                // turned off.
                foreach (var item in m_allDawTrackSelFuncs)
                {
                    // Keys are matched with the == operator here, while the dictionary and the
                    // other methods use Equals.
                    bool turnOn = item.Key == funcKey;
                    item.Value.SetSelectedState(turnOn);
                }
            }
        }

        public void ApplyNewDawTrackSelectionStates(List<RegularityRegularValueEventArgs> funcKeys)
        {
            lock (m_allDawTrackSelFuncs)
            {
                foreach (var item in m_allDawTrackSelFuncs)
                {
                    // Contains uses Equals on the keys.
                    bool turnOn = funcKeys.Contains(item.Key);

                    // Don't synchronise turning off the DAW track plugin functions from AAX side - equivalent of replacing the entire
                    //  selection with an empty set (by clicking on an empty track header) is allowed on the AAX side but we ust ignore
                    //  it - if in fact we do de-select all DAW track plugins just because we clicked on an empty track header that
                    //  likely deleted a track is going to crash Pro Tools - so we just disallow it.
                    if (m_isPluginSide && (m_pluginHost == PluginHost.AAX || m_pluginHost == PluginHost.VST3))
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose,
                            $"ApplyNewDawTrackSelectionStates {m_debugStr} {m_pluginHost}: setting [{item.Key.Regularity} {item.Key.Regular}] from {item.Value.IsSelected} to {turnOn}");
                        if (turnOn)
                        {
                            item.Value.SetSelectedState(true);
                        }

                        // Skips the unconditional SetSelectedState below, so nothing is turned
                        // off.
                        continue;
                    }

                    s_trace.TraceEvent(TraceEventType.Verbose,
                        $"ApplyNewDawTrackSelectionStates {m_debugStr} {m_pluginHost}: setting [{item.Key.Regularity} {item.Key.Regular}] from {item.Value.IsSelected} to {turnOn}");
                    item.Value.SetSelectedState(turnOn);
                }
            }
        }


        public void SetMultipleDawTrackSelectionStates(List<RegularityRegularValueEventArgs> funcKeys, bool stateToApply)
        {
            lock (m_allDawTrackSelFuncs)
            {
                // Refused on the plugin side whatever the host.
                if (m_isPluginSide)
                {
                    s_trace.TraceEvent(TraceEventType.Error, "SetMultipleDawTrackSelectionStates not possible for plugin side.");
                    return;
                }

                foreach (var pluginKey in funcKeys)
                {
                    // Keys with no stored function are skipped silently.
                    if (m_allDawTrackSelFuncs.TryGetValue(pluginKey, out SelectedDawTrackFunction dawTrack))
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose,
                            $"SetMultipleDawTrackSelectionStates {m_debugStr}: setting [{pluginKey.Regularity} {pluginKey.Regular}] from {dawTrack.IsSelected} to {stateToApply}");
                        dawTrack.SetSelectedState(stateToApply);
                    }
                }
            }
        }

         public void AddDawTrackSelectionFunction(SelectedDawTrackFunction function, RegularityRegularValueEventArgs args)
        {
            lock (m_allDawTrackSelFuncs)
            {
                s_trace.TraceEvent(TraceEventType.Verbose,
                    $"AddDawTrackSelectionFunction {m_debugStr} {m_isPluginSide}: {function.Id} {function.IsSelected}");
                // A duplicate key is warned about and returns early. The handler is then not
                // attached twice, and the initial-selection event below is not raised.
                if (!m_allDawTrackSelFuncs.ContainsKey(args))
                {
                    function.IsSelectedChanged += DawTrackSelectedFuncIsSelectedChanged;
                    m_allDawTrackSelFuncs.Add(args, function);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, $"AddDawTrackSelectionFunction {m_debugStr} {m_isPluginSide} Cannot add {args} twice");
                    return;
                }
            }

            // Runs outside the lock. On the plugin side, a function added while already selected
            // announces that state at once.
            if (m_isPluginSide && function.IsSelected)
            {
                DawTrackSelectedFuncIsSelectedChanged(function, EventArgs.Empty);
            }
        }

        public void RemoveDawTrackSelectionFunction(AssignerRegularity regularity, int regular)
        {
            var key = new RegularityRegularValueEventArgs(regularity, regular);
            lock (m_allDawTrackSelFuncs)
            {
                if (m_allDawTrackSelFuncs.TryGetValue(key, out var selectdFunction))
                {
                    // Unsubscribed before removal, so the removed function no longer raises events
                    // through this block.
                    selectdFunction.IsSelectedChanged -= DawTrackSelectedFuncIsSelectedChanged;
                    m_allDawTrackSelFuncs.Remove(key);
                }
            }
        }

        public IShowsSelectedDawTrackState GetSelectedDawTrackState(RegularityRegularValueEventArgs pluginKey)
        {
            lock (m_allDawTrackSelFuncs)
            {
                if (m_allDawTrackSelFuncs.TryGetValue(pluginKey, out SelectedDawTrackFunction dawTrack))
                {
                    return dawTrack;
                }
            }

            // Null when no function is stored under that key.
            return null;
        }

        internal void ShowStates()
        {
            lock (m_allDawTrackSelFuncs)
            {
                Console.WriteLine($"{m_debugStr} {m_pluginHost} PluginSide={m_isPluginSide}");
                foreach (var item in m_allDawTrackSelFuncs.Values)
                {
                    Console.WriteLine($"{item.Regularity} {item.Regular} {item.IsSelected}");
                }
            }
        }

        private void DawTrackSelectedFuncIsSelectedChanged(object sender, EventArgs e)
        {
            // Senders that are not SelectedDawTrackFunction are ignored.
            if (sender is SelectedDawTrackFunction func)
            {
                // Raises plain SelectionChangeEventArgs, so no origin is passed on.
                DawTrackFunctionSelectionChange?.Invoke(sender, new SelectionChangeEventArgs(func.Regularity, func.Regular, func.IsSelected));
            }
        }
    }
}
