/*
 * Tracks which hosted plugin instance of one type is selected and shows a scrolling window of
 * track names around it. One assigner control delivers the list of available instances, from which
 * an index map keyed by regularity and regular is rebuilt. A second control delivers the selected
 * instance and its Prepare validity. Scroll and move functions call ScrollSelection, which sends a
 * new selection out on the selected-instance control instead of changing the index itself. After
 * each list or selection change the track number, visible names and up/down validity are resent,
 * and list state is read and written under m_pluginListDataLock.
 */
using LogitonixAssignerArgs = PRIRORA.NetworkTypes.LogitonixAssignerArgs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.ControlRoomCore.Plugin.Layering;

namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginMixer
{
    /// <summary>
    /// Turns each switch press into a fixed signed scroll of the shared scroller.
    /// </summary>
    internal class SelectedPluginMoveFunction : DisableableAssignerFunction
    {
        public enum MoveDirection
        {
            Down,
            Up,
        }

        private readonly SelectedPluginScroller m_selectedPluginScroller;
        private readonly int m_moveAmount;

        public SelectedPluginMoveFunction(string name, AssignerRegularity regularity, int regular, int index, SelectedPluginScroller selectedPluginScroller, MoveDirection direction, int moveAmount)
            : base(name, regularity, regular, index, DisplayAs.Switch)
        {
            m_selectedPluginScroller = selectedPluginScroller;
            // Down is stored as a negative step, so moveAmount 2 scrolls by -2 for Down and by +2
            // for Up.
            m_moveAmount = direction == MoveDirection.Down ? -moveAmount : moveAmount;
        }

        protected internal override void Input(ValueEventArgs e)
        {
            var switchEventArgs = e as SwitchValueEventArgs;
            // Only a switch Press acts; Release and non-switch values are ignored.
            if (switchEventArgs != null && switchEventArgs.SwitchValue == SwitchEventType.Press)
            {
                m_selectedPluginScroller.ScrollSelection(m_moveAmount);
            }
        }
    }

    public class SelectedPluginScroller
    {
        /// <summary>
        /// Only warnings and worse are written; unexpected event argument types are traced as
        /// errors.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(SelectedPluginScroller), SourceLevels.Warning);

        /// <summary>
        /// Shown in place of the placeholder dashes when the instance list is empty.
        /// </summary>
        private const string NoInstancesTrackName = "No Plug-ins";
        public FunctionId SelectedPluginScrollFunctionId => m_selectedPluginScrollFunction.Id;
        public FunctionId VisibleTrackNamesFunction => m_visibleTrackNamesFunction.Id;

        private readonly SelectedPluginScrollFunction m_selectedPluginScrollFunction;
        private readonly List<SelectedPluginMoveFunction> m_selectedPluginMoveDownFunctions = new List<SelectedPluginMoveFunction>();
        private readonly List<SelectedPluginMoveFunction> m_selectedPluginMoveUpFunctions = new List<SelectedPluginMoveFunction>();
        /// <summary>
        /// Null unless a current-name function name is given; every send to it is skipped while it
        /// is null.
        /// </summary>
        private ReadonlyStringAssignerFunction m_curSelectedPluginTrackNameFunction;
        /// <summary>
        /// Stays false unless the name function is created and the flag is passed.
        /// </summary>
        private bool m_showTrackNumberWithTrackName;
        private readonly ReadonlyStringListAssignerFunction m_visibleTrackNamesFunction;
        private readonly AssignerControl m_selectedInstanceControl;
        /// <summary>
        /// Rebuilt from scratch on each available-instances update. It maps an instance's
        /// regularity and regular to its position in m_currentlyValidPluginInstances; if two
        /// entries share a key, the later index wins.
        /// </summary>
        private readonly Dictionary<RegularAndRegularity, int> m_regularityRegularToValidInstanceListIndex = new Dictionary<RegularAndRegularity, int>();
        private IReadOnlyList<LogitonixAssignerArgs.PluginInformation> m_currentlyValidPluginInstances = Array.Empty<LogitonixAssignerArgs.PluginInformation>();
        private readonly object m_pluginListDataLock = new object();
        /// <summary>
        /// True when the selected instance is absent from the valid list; the display then shows a
        /// dash placeholder at m_currentListIndex instead of an entry.
        /// </summary>
        private bool m_noListEntrySelected = true;
        private readonly int m_displayListLength;
        /// <summary>
        /// Null only while the valid list is empty; otherwise it is an index into that list, even
        /// when no entry is selected.
        /// </summary>
        private int? m_currentListIndex = null;
        /// <summary>
        /// The last selection received, kept even when it is not in the list, so a later list
        /// update can match it.
        /// </summary>
        private RegularAndRegularity m_selectedPluginRegularAndRegularity = RegularAndRegularity.Empty;
        /// <summary>
        /// Null until the first Prepare; until then the validity of the move functions is left
        /// alone.
        /// </summary>
        private PrepareEventArgs? m_lastSelectedInstancePrepareArgs;

        public SelectedPluginScroller(string scrollAndMoveFunctionName,
                                      string displayListFunctionName,
                                      int displayListLength,
                                      AssignerRegularity functionRegularity, 
                                      int functionRegular,
                                      HostedPluginType pluginType, 
                                      string selectedPluginFuncName,
                                      string curSelectedNameFuncName = null,
                                      bool? showtrackNumberInSelectedNameFunc = null)
        {
            m_displayListLength = displayListLength;

            // The scroll function gets this instance, so scroll input reaches ScrollSelection.
            m_selectedPluginScrollFunction = new SelectedPluginScrollFunction(scrollAndMoveFunctionName, functionRegularity, functionRegular, 0, this);
            m_visibleTrackNamesFunction = new ReadonlyStringListAssignerFunction(displayListFunctionName, functionRegularity, functionRegular, 0);

            if (curSelectedNameFuncName is not null)
            { 
                // Uses the same regularity and regular as the list function and starts out showing
                // NoInstancesTrackName.
                m_curSelectedPluginTrackNameFunction = new ReadonlyStringAssignerFunction(curSelectedNameFuncName, m_visibleTrackNamesFunction.Regularity, m_visibleTrackNamesFunction.Regular, 0, NoInstancesTrackName);
                if (showtrackNumberInSelectedNameFunc.HasValue)
                {
                    m_showTrackNumberWithTrackName = showtrackNumberInSelectedNameFunc.Value;
                }
            } 
            
            // These run before any Prepare has arrived, so UpdateUpDownFunctionsValidity sets
            // nothing yet.
            UpdateSelectedTrackNumberDisplay(null);
            // With an empty list and no entry selected, the centre slot shows NoInstancesTrackName
            // and the other slots are blank.
            UpdateVisibleTrackNames(null);
            UpdateUpDownFunctionsValidity();

            //This is an assigner control just so we can retrieve the assigned function in order to determine whether there are
            //any available hosted plugins of the relevant type for when updating scroll function validity.
            //We can't simply query the AssignedFunctionId directly in the DisplayableAssignableFunction.PrepareChange because at the
            //time of it being called, AssignedFunctionId hasn't been updated (which is sensible - 
            //AssignedFunctionId is for if the plugin itself decides to reassign controls when it receives a Prepare event
            //about its validity).
            var availableInstancesAssignerCtrl = new DisplayIfValidEventAssignerControl($"{scrollAndMoveFunctionName}.AvailableInstancesCtrl", functionRegularity, functionRegular);
            // Each update of available instances rebuilds the list and the map through
            // AvailableInstancesChanged.
            availableInstancesAssignerCtrl.DisplayIfValidChanged += AvailableInstancesChanged;

            // Bound to the per-console function for this plugin type, e.g.
            // "CurrentDawHostRegularAndRegularityList.ChannelStrip" for ChannelStrip.
            Assigner.TheAssigner.AssignById(availableInstancesAssignerCtrl, new FunctionId($"CurrentDawHostRegularAndRegularityList.{pluginType}", AssignerRegularity.PerConsole));

            //This is another DisplayIfValidEventAssignerControl because it doesn't matter what comes in on this control,
            //we just want to capture the Prepare when subsequently assigning the function that corresponds to the selected plugin.
            //We can't do that in SelectedPluginChanged because our prepare event isn't guaranteed to precede it, and we may send our
            //re-assign before the current layer has linked its control to the function.
            var selectedInstanceAssignerCtrl = new DisplayIfValidEventAssignerControl($"{scrollAndMoveFunctionName}.SelectedInstanceCtrl", functionRegularity, functionRegular);
            selectedInstanceAssignerCtrl.PrepareChanged += SelectedInstancePrepared;
            selectedInstanceAssignerCtrl.DisplayIfValidChanged += SelectedInstanceChanged;
            m_selectedInstanceControl = selectedInstanceAssignerCtrl;
            // Kept in a field because ScrollSelection sends new selections through this same
            // control.
            Assigner.TheAssigner.AssignById(m_selectedInstanceControl, new FunctionId(selectedPluginFuncName, AssignerRegularity.PerConsole));
        }

        /// <summary>
        /// May be called more than once; each call adds another up/down pair, and every pair gets
        /// the same validity.
        /// </summary>
        public void AddSelectedPluginMoveFunctions(string upFuncName, string downFuncName, int moveAmount = 1)
        {
            m_selectedPluginMoveUpFunctions.Add(new SelectedPluginMoveFunction(upFuncName, m_selectedPluginScrollFunction.Regularity, m_selectedPluginScrollFunction.Regular, 0, this, SelectedPluginMoveFunction.MoveDirection.Up, moveAmount));
            m_selectedPluginMoveDownFunctions.Add(new SelectedPluginMoveFunction(downFuncName, m_selectedPluginScrollFunction.Regularity, m_selectedPluginScrollFunction.Regular, 0, this, SelectedPluginMoveFunction.MoveDirection.Down, moveAmount));
            // Before the first Prepare this sets nothing; SelectedInstancePrepared
            // sets the validity once m_lastSelectedInstancePrepareArgs arrives.
            UpdateUpDownFunctionsValidity();
        }

        private void AvailableInstancesChanged(object sender, ValueEventArgs e)
        {
            IReadOnlyList<LogitonixAssignerArgs.PluginInformation> pluginInfoList;
            if (e is LogitonixAssignerArgs.PluginInformationListValueEventArgs pluginInfoListArgs)
            {
                pluginInfoList = pluginInfoListArgs.PluginInfoList;
            }
            else
            {
                pluginInfoList = Array.Empty<LogitonixAssignerArgs.PluginInformation>();
                if (e is not null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, "AvailableInstancesChanged expected PluginInformationListValueEventArgs, got {0}", e);
                }
            }

            int? selectedTrackNumber;
            lock (m_pluginListDataLock)
            {
                // Remembers the instance at the current index in the old list before the list is
                // replaced, so the position can follow that instance if the selection drops out.
                var presevedPlugin = m_currentListIndex is not null ? m_currentlyValidPluginInstances[m_currentListIndex.Value] : null;
                var presevedPluginRegAndReg = presevedPlugin is not null ? new RegularAndRegularity(presevedPlugin.PluginRegularity, presevedPlugin.PluginRegular) : RegularAndRegularity.Empty;

                m_currentlyValidPluginInstances = pluginInfoList;

                m_regularityRegularToValidInstanceListIndex.Clear();
                for (int i = 0; i < pluginInfoList.Count; i++)
                {
                    var pluginInfo = pluginInfoList[i];
                    m_regularityRegularToValidInstanceListIndex[new RegularAndRegularity(pluginInfo.PluginRegularity, pluginInfo.PluginRegular)] = i;
                }

                // Case one: the last received selection is in the new list, so it sets the index
                // and counts as selected.
                if (m_regularityRegularToValidInstanceListIndex.TryGetValue(new RegularAndRegularity(m_selectedPluginRegularAndRegularity.Regularity, m_selectedPluginRegularAndRegularity.Regular), out int validListIndex))
                {
                    //If the selected plugin (as determined by m_selectedPluginRegularAndRegularity) is in the new valid plugin list, use this as the currently selected plugin.
                    m_currentListIndex = validListIndex;
                    m_noListEntrySelected = false;
                    selectedTrackNumber = m_currentlyValidPluginInstances[validListIndex].PluginSlot;
                }
                else
                {
                    // Case two: the index falls back to the preserved instance's new position,
                    // else the old index, else 0, and is clamped to the new list. For example, old
                    // index 4 with the preserved instance gone and a new list of 3 gives min(4, 2)
                    // = 2; an empty list gives null. No entry is marked selected.
                    if (!m_regularityRegularToValidInstanceListIndex.TryGetValue(new RegularAndRegularity(presevedPluginRegAndReg.Regularity, presevedPluginRegAndReg.Regular), out validListIndex))
                    {
                        validListIndex = m_currentListIndex ?? 0;
                    }

                    m_currentListIndex = m_currentlyValidPluginInstances.Count > 0 ? Math.Min(validListIndex, m_currentlyValidPluginInstances.Count - 1) : null;
                    m_noListEntrySelected = true;
                    selectedTrackNumber = null;
                }

            }

            // The displays are refreshed after the lock is released; UpdateVisibleTrackNames takes
            // the lock again to build its window.
            UpdateSelectedTrackNumberDisplay(selectedTrackNumber);
            UpdateVisibleTrackNames(selectedTrackNumber);
            UpdateUpDownFunctionsValidity();
        }

        private void SelectedInstancePrepared(object sender, PrepareEventArgs e)
        {
            m_lastSelectedInstancePrepareArgs = e;

            // The scroll and list functions follow the validity from the Prepare on the
            // selected-instance control.
            m_selectedPluginScrollFunction.SetInputValidity(m_lastSelectedInstancePrepareArgs.InputValid, false);
            m_selectedPluginScrollFunction.SetOutputValidity(m_lastSelectedInstancePrepareArgs.OutputValid, true);
            m_visibleTrackNamesFunction.SetOutputValidity(m_lastSelectedInstancePrepareArgs.OutputValid, true);

            // The move functions receive this validity only when a neighbouring entry exists.
            UpdateUpDownFunctionsValidity();
        }

        private void SelectedInstanceChanged(object sender, ValueEventArgs e)
        {
            RegularAndRegularity selectedPlugin;
            if (e is RegularityRegularValueEventArgs regReg)
            {
                selectedPlugin = new RegularAndRegularity(regReg.Regularity, regReg.Regular);
            }
            else
            {
                // Any value other than a regularity/regular value, null included, counts as no
                // selection; only a non-null value of the wrong type is traced.
                selectedPlugin = RegularAndRegularity.Empty;
                if (e is not null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, "SelectedInstanceChanged expected RegularityRegularValueEventArgs, got {0}", e);
                }
            }

            int? trackNumber;
            lock (m_pluginListDataLock)
            {
                m_selectedPluginRegularAndRegularity = selectedPlugin;

                // When the selection is absent, m_currentListIndex keeps its value, so the dash
                // placeholder appears at the old position.
                if (m_regularityRegularToValidInstanceListIndex.TryGetValue(selectedPlugin, out int validListIndex))
                {
                    trackNumber = m_currentlyValidPluginInstances[validListIndex].PluginSlot;

                    m_currentListIndex = validListIndex;
                    m_noListEntrySelected = false;
                }
                else
                {
                    trackNumber = null;
                    m_noListEntrySelected = true;
                }
            }
            UpdateSelectedTrackNumberDisplay(trackNumber);
            UpdateVisibleTrackNames(trackNumber);
            UpdateUpDownFunctionsValidity();
        }

        public void ScrollSelection(int scrollAmount)
        {
            lock (m_pluginListDataLock)
            {
                //Subtract 1 to accommodate the "-----" entry if it's selected since it's the only non-zero length list entry.
                if (m_noListEntrySelected && scrollAmount > 0)
                {
                    // For example, with nothing selected at index 2, a scroll of +1 becomes 0 and
                    // selects entry 2, which is displayed just after the dashes; -1 selects entry
                    // 1, just before them.
                    scrollAmount -= 1;
                }

                // With no instances there is nothing to send, and the call does nothing.
                if (m_currentlyValidPluginInstances.Count > 0)
                {
                    //If there are valid instances, we have a current index (even if it's pointing at the "-----" entry)
                    int newIndex = m_currentListIndex.GetValueOrDefault() + scrollAmount;

                    // Clamped, not wrapped: from index 0 a scroll of -3 stays at 0, and scrolling
                    // past the end stops at Count - 1.
                    if (newIndex < 0)
                    {
                        newIndex = 0;
                    }
                    else if (newIndex >= m_currentlyValidPluginInstances.Count)
                    {
                        newIndex = m_currentlyValidPluginInstances.Count - 1;
                    }

                    var newPlugin = m_currentlyValidPluginInstances[newIndex];

                    // This only sends the new selection; m_currentListIndex and the displays
                    // change only in SelectedInstanceChanged or AvailableInstancesChanged.
                    m_selectedInstanceControl.Send(new RegularityRegularValueEventArgs(newPlugin.PluginRegularity, newPlugin.PluginRegular));
                }
            }
        }

        private void UpdateSelectedTrackNumberDisplay(int? trackNumber)
        {
            // Receives null whenever no list entry is selected.
            m_selectedPluginScrollFunction.SendTrackNumberValue(trackNumber);
        }

        private void UpdateVisibleTrackNames(int? trackNumber)
        {
            // Always exactly m_displayListLength entries; slots where the window runs past either
            // end of the list get empty strings.
            var trackNames = new String[m_displayListLength];

            lock (m_pluginListDataLock)
            {
                int currentIndex = m_currentListIndex.GetValueOrDefault();
                // Centres the window on the current index. With 5 slots and index 3 the window
                // starts at 3 - 2 = 1 and covers indices 1 to 5; for an even length the extra slot
                // falls after the centre.
                int indexOfMostVisibleList = currentIndex - (m_displayListLength - 1) / 2;

                for (int i = 0; i < m_displayListLength; ++i)
                {
                    int nextVisibleIndex = indexOfMostVisibleList + i;
                    bool insertDashes = false;

                    if (m_noListEntrySelected)
                    {
                        //If the array entry corresponds to the leap-of-position in the list (i.e. no actual selected entry),
                        //add the "-----" text in the element but if the element after as we leap over it to get to the actual selected track,
                        //decrement the index after
                        if (nextVisibleIndex == currentIndex)
                        {
                            // For example, with 3 slots, index 2 and nothing selected: slot 0
                            // shows entry 1, slot 1 shows the dashes and slot 2 shows entry 2, so
                            // the entry at the index moves down one place.
                            insertDashes = true;
                        }
                        else if (nextVisibleIndex > currentIndex)
                        {
                            nextVisibleIndex -= 1;
                        }
                    }

                    if (insertDashes)
                    {
                        // With an empty list, this slot reads NoInstancesTrackName instead of
                        // dashes.
                        trackNames[i] = m_currentlyValidPluginInstances.Count > 0 ? "-------" : NoInstancesTrackName;
                    }
                    else if (nextVisibleIndex < 0 || nextVisibleIndex >= m_currentlyValidPluginInstances.Count)
                    {
                        trackNames[i] = string.Empty;
                    }
                    else
                    {
                        trackNames[i] = m_currentlyValidPluginInstances[nextVisibleIndex].TrackName;
                    }
                }
			}

            m_visibleTrackNamesFunction.SendValue(trackNames.ToList());

            if (m_curSelectedPluginTrackNameFunction is not null)
            {
                // Follows the same placeholder rule as the list: dashes when instances exist but
                // none is selected, NoInstancesTrackName when there are none.
                var curSelectedTrackName = m_currentlyValidPluginInstances.Count > 0 ? "-------" : NoInstancesTrackName;
                if (!m_noListEntrySelected && m_currentListIndex.HasValue)
                {
                    // With the number flag on, trackNumber 3 and a track named "Kick", this sends
                    // "3 Kick"; otherwise it sends just the track name.
                    curSelectedTrackName = $"{(m_showTrackNumberWithTrackName && trackNumber.HasValue ? $"{trackNumber.Value} " : "")}{m_currentlyValidPluginInstances[m_currentListIndex.Value].TrackName}";
                }

                m_curSelectedPluginTrackNameFunction.SendValue(curSelectedTrackName);
            }
        }

        private void UpdateUpDownFunctionsValidity()
        {
            // Skipped until a Prepare supplies the validity to pass through;
            // SelectedInstancePrepared calls back here once it arrives.
            if (m_lastSelectedInstancePrepareArgs is null)
            {
                return;
            }

            // Down needs a selected entry with one before it. Index 0 disables down, and index 1
            // of 3 enables both directions.
            bool isPreviousInstanceAvailable = !m_noListEntrySelected && m_currentListIndex.HasValue && m_currentListIndex.Value > 0;
            // Input is disabled when there is no neighbour and otherwise mirrors the Prepare's
            // input validity; output validity always comes from the Prepare.
            InputValidity downInputValidity = isPreviousInstanceAvailable ? m_lastSelectedInstancePrepareArgs!.InputValid : InputValidity.Disable;

            m_selectedPluginMoveDownFunctions.ForEach(f => f.SetValidity(downInputValidity, m_lastSelectedInstancePrepareArgs!.OutputValid));

            bool isNextInstanceAvailable = !m_noListEntrySelected && m_currentListIndex.HasValue && m_currentListIndex.Value < (m_currentlyValidPluginInstances.Count - 1);
            InputValidity upInputValidity = isNextInstanceAvailable ? m_lastSelectedInstancePrepareArgs!.InputValid : InputValidity.Disable;

            m_selectedPluginMoveUpFunctions.ForEach(f => f.SetValidity(upInputValidity, m_lastSelectedInstancePrepareArgs!.OutputValid));
        }
    }
}
