/*
 * Builds swappable per-page parameter groups and radio-group selection functions, and links plugin
 * gestures to them. SelectedParamGroupSwapCreator first collects registrations under a lock:
 * trigger function names per page and plugin regularity, legends and extra selection ids. The
 * function groups themselves are built immediately. MakeAndRegisterSelectionFunctions then takes
 * the collected dictionaries and nulls them, so it works once and rejects any later registration.
 * It creates the selection functions and hands each trigger name to the SelectedParamGroupSwapper
 * singleton. The swapper listens for parameter gestures, and while auto-swap is on it switches on
 * the page's selection function unless that page already shows as selected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.ControlRoomCore.Plugin.Functions;
using PRIRORA.ControlRoomCore.Plugin.Layering;
using PRIRORA.UtilsLib;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
/// <summary>
/// Creates the ability to swap between several different pages of function assignments to per function parameter groups, based
/// on the user's interactions with the Studio One or other daw Selected Channel The user can touch an encoder to cause a swap to
/// a page holding parameters for that encoder.
/// </summary>
class SelectedParamGroupSwapCreator
{
    /// <summary>
    /// A fresh one-element array holding an empty string. Passed as the trigger list, it wins the
    /// explicit-trigger branch, and MakeAndRegisterSelectionFunctions then skips the empty entry,
    /// so no gesture swaps to that page.
    /// </summary>
    public static string[] NoAutoSwapTriggerFunctions { get { return new[] { "" }; } }
    const string ResetFunctionNamePrefix = "Reset.";
    /// <summary>
    /// Sentinel compared by value in RegisterFunctionsToSwap. When it is passed as the switch
    /// function, it is replaced by ResetFunctionNamePrefix plus the encoder name, e.g. encoder
    /// "Gain" gives "Reset.Gain".
    /// </summary>
    public static string ResetEncoderFunction { get { return "ResetEncoderFunction_Placeholder_FunctionName"; } }

    static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(SelectedParamGroupSwapCreator), System.Diagnostics.SourceLevels.Warning);

    readonly HostedPluginType m_pluginType;
    readonly FunctionGroupSpecifier[] m_groupSpecifiers;
    /// <summary>
    /// Maps page name to plugin regularity to trigger function names. It becomes null once
    /// MakeAndRegisterSelectionFunctions has run, which marks the creator as built.
    /// </summary>
    Dictionary<string, Dictionary<AssignerRegularity, IReadOnlyList<string>>> m_functionsWithGroupsToBeSwapped = new Dictionary<string, Dictionary<AssignerRegularity, IReadOnlyList<string>>>();
    /// <summary>
    /// Extra function ids that should be switched together with a page's selection function, keyed
    /// by page name. Nulled at build time like the other dictionaries.
    /// </summary>
    Dictionary<string, List<NetworkFunctionId>> m_extraSelectionFunctions = new Dictionary<string, List<NetworkFunctionId>>();
    /// <summary>
    /// Legend strings per page name, nulled at build time.
    /// </summary>
    Dictionary<string, string[]> m_pageSelectLegends = new Dictionary<string, string[]>();
    /// <summary>
    /// Guards the three dictionaries and their switch to null, so registrations and the one-time
    /// build do not interleave.
    /// </summary>
    readonly object m_dataLock = new object();

    public SelectedParamGroupSwapCreator(HostedPluginType pluginType, IReadOnlyList<FunctionGroupSpecifier> groupSpecifiers)
    {
        m_pluginType = pluginType;
        // Copied into an array, so later changes to the caller's list do not alter the groups
        // built from it.
        m_groupSpecifiers = groupSpecifiers.ToArray();
    }

    /// <summary>
    /// Page "Eq" gives "SelectedFunction.Eq." followed by the regularity's ToString text.
    /// MakeAndRegisterSelectionFunctions recomputes the same name to swap to the groups built here.
    /// </summary>
    string GetGroupName(string pageName, AssignerRegularity pluginRegularity)
    {
        return "SelectedFunction." + pageName + "." + pluginRegularity.ToString();
    }

    /// <summary>
    /// Static so code without a creator instance can form the same name: "Select." + page + "." +
    /// plugin type text.
    /// </summary>
    public static string GetSelectionFunctionName(string pageName, HostedPluginType pluginType)
    {
        return "Select." + pageName + "." + pluginType.ToString();
    }

    string GetSelectionFunctionName(string pageName)
    {
        return GetSelectionFunctionName(pageName, m_pluginType);
    }

    /// <summary>
    /// Creates one group per stored specifier, all sharing the page/regularity name. Each group
    /// gets two slots in fixed order, encoder function then switch function. A missing name fills
    /// its slot with NoFunctionId, so the switch always stays in the second position.
    /// </summary>
    void BuildFunctionGroups(string pageName, AssignerRegularity pluginRegularity,
                             string encoderFunctionName, string encoderSwitchFunctionName)
    {
        foreach(FunctionGroupSpecifier curSpecifier in m_groupSpecifiers)
        {
            var curGroup = new PluginLayerFunctionGroup(GetGroupName(pageName, pluginRegularity), curSpecifier.Regularity,
                curSpecifier.Regular, curSpecifier.Index, pluginRegularity);

            if(!string.IsNullOrEmpty(encoderFunctionName))
            {
                curGroup.AddPluginFunction(encoderFunctionName);
            }
            else
            {
                curGroup.AddFunction(GroupBuilder.NoFunctionId);
            }

            if(!string.IsNullOrEmpty(encoderSwitchFunctionName))
            {
                curGroup.AddPluginFunction(encoderSwitchFunctionName);
            }
            else
            {
                curGroup.AddFunction(GroupBuilder.NoFunctionId);
            }
        }
    }
    
    /// <summary>
    /// Associates the page being created with the given legend strings.  Usually one per encoder on the page.
    /// </summary>
    public void RegisterPageSelectLegends(string pageName, params string[] selectLabels)
    {
        lock(m_dataLock)
        {
            // A null dictionary means the selection functions were already built; a late legend
            // registration is traced and dropped.
            if(m_pageSelectLegends == null)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error,
                    "RegisterPageSelectLegends called for pageName '{0}' after selection functions have been created.", pageName);
                return;
            }

            // Duplicates are rejected and the first legends registered for the page are kept.
            if(m_pageSelectLegends.ContainsKey(pageName))
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "RegisterPageSelectLegends called more than once for pageName '{0}'", pageName);
                return;
            }

            m_pageSelectLegends.Add(pageName, selectLabels.ToArray());
        }
    }

    /// <summary>
    /// Register that Studio One selected strip
    /// should cause a swap to this pageName for the given plugin regularities.
    /// </summary>
    public void RegisterFunctionsToSwap(string pageName, IReadOnlyCollection<AssignerRegularity> pluginRegularities, string pluginEncoderFunctionName,
                                        string pluginSwitchFunctionName, params string[] swapTriggerPluginAssignerFunctionNames)
    {
        // At least one regularity is required; each one is registered separately below.
        PriroraAssert.Assert(pluginRegularities != null && pluginRegularities.Count > 0);

        foreach(var curRegularity in pluginRegularities)
        {
            RegisterFunctionsToSwap(pageName, curRegularity, pluginEncoderFunctionName, pluginSwitchFunctionName, swapTriggerPluginAssignerFunctionNames);
        }
    }

    /// <summary>
    /// Register that Studio One selected strip
    /// should cause a swap to this pageName for a single plugin regularity.
    /// </summary>
    public void RegisterFunctionsToSwap(string pageName, AssignerRegularity pluginRegularity, string pluginEncoderFunctionName,
                                        string pluginSwitchFunctionName, params string[] swapTriggerPluginAssignerFunctionNames)
    {
        // The regularity must map to the plugin type this creator was constructed for.
        PriroraAssert.Assert(HostedPluginTypeEx.GetHostedPluginTypeFromPluginRegularity(pluginRegularity) == m_pluginType);

        if(pluginSwitchFunctionName == ResetEncoderFunction)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(pluginEncoderFunctionName),
                "RegisterFunctionsToSwapForRegularity: ResetEncoderFunction only makes sense if an encoder function is specified");
            // The switch slot becomes the encoder's reset function, e.g. "Reset.Gain" for encoder
            // "Gain".
            pluginSwitchFunctionName = ResetFunctionNamePrefix + pluginEncoderFunctionName;
        }
        // Groups are built on every call, before the lock and before the built-state check below.
        BuildFunctionGroups(pageName, pluginRegularity, pluginEncoderFunctionName, pluginSwitchFunctionName);

        lock(m_dataLock)
        {
            if(m_functionsWithGroupsToBeSwapped == null)
            {
                s_trace.TraceEvent(TraceEventType.Error,
                                   $"RegisterFunctionsToSwapForRegularity called after selection functions built. '{pageName}', {pluginRegularity}, '{pluginEncoderFunctionName}'");
                return;
            }

            // The page entry is created on its first registration and shared by all its
            // regularities.
            if(!m_functionsWithGroupsToBeSwapped.TryGetValue(pageName, out var pageForPluginRegularities))
            {
                pageForPluginRegularities = new Dictionary<AssignerRegularity, IReadOnlyList<string>>();
                m_functionsWithGroupsToBeSwapped.Add(pageName, pageForPluginRegularities);
            }

            // Dictionary.Add throws ArgumentException for a regularity already present on this
            // page. That is caught and reported, and the first trigger list stays.
            try
            {
                IReadOnlyList<string> triggers;

                // Trigger choice: explicit names win; otherwise the encoder name; with no encoder,
                // the switch name; with neither, an empty list. Example: encoder "Gain", switch
                // "Reset.Gain", no explicit names gives triggers ["Gain"].
                if(swapTriggerPluginAssignerFunctionNames.Length > 0)
                {
                    triggers = swapTriggerPluginAssignerFunctionNames;
                }
                else if(string.IsNullOrEmpty(pluginEncoderFunctionName))
                {
                    if(!string.IsNullOrEmpty(pluginSwitchFunctionName))
                    {
                        triggers = new[] { pluginSwitchFunctionName };
                    }
                    else
                    {
                        triggers = new string[0];
                    }
                }
                else
                {
                    triggers = new[] { pluginEncoderFunctionName };
                }

                pageForPluginRegularities.Add(pluginRegularity, triggers);
            }
            catch(ArgumentException)
            {
                s_trace.TraceEvent(TraceEventType.Error,
                                   $"RegisterFunctionsToSwapForRegularity called more than once for regularity {pluginRegularity} in '{pageName}'");
                return;
            }
        }
    }

    public void RegisterExtraSelections(string pageName, params FunctionId[] extraSelectionFunctionIds)
    {
        // Wraps each FunctionId in a NetworkFunctionId and forwards to the overload below.
        RegisterExtraSelections(pageName, extraSelectionFunctionIds.Select(curFuncId => new NetworkFunctionId(curFuncId)).ToArray());
    }

    public void RegisterExtraSelections(string pageName, params NetworkFunctionId[] extraSelectionFunctionIds)
    {
        lock(m_dataLock)
        {
            // Either dictionary being null means the build already ran, so the extras are dropped.
            if(m_functionsWithGroupsToBeSwapped == null || m_extraSelectionFunctions == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, $"RegisterExtraSelections called after selection functions built. '{pageName}'.");
                return;
            }

            // Only traced, and the extras are still stored. MakeAndRegisterSelectionFunctions
            // reads extras only for pages that have swap registrations.
            if(!m_functionsWithGroupsToBeSwapped.ContainsKey(pageName))
            {
                s_trace.TraceEvent(TraceEventType.Error, $"RegisterExtraSelections called for page with no registered functions: '{pageName}'.");
            }

            if(!m_extraSelectionFunctions.TryGetValue(pageName, out var pageExtraSelectionFuncIds))
            {
                pageExtraSelectionFuncIds = new List<NetworkFunctionId>();
                m_extraSelectionFunctions.Add(pageName, pageExtraSelectionFuncIds);
            }

            // Repeated calls for the same page append to its list.
            pageExtraSelectionFuncIds.AddRange(extraSelectionFunctionIds);
        }
    }

    public void MakeAndRegisterSelectionFunctions(AssignerRegularity selFunctionRegularity, int selFunctionRegular, int selFunctionIndex, 
                                IReadOnlyList<AssignerRegularity> pluginRegularities, string parentGroupNameBase, string swapPoint,
                                LedColourType baseColour = default(LedColourType))
    {
        Dictionary<string, Dictionary<AssignerRegularity, IReadOnlyList<string>>> pagesToSwap;
        Dictionary<string, List<NetworkFunctionId>> extraFunctionsForPage;
        Dictionary<string, string[]> pageSelectLegends;

        lock(m_dataLock)
        {
            // Taking each dictionary and nulling the field inside one lock makes this method run
            // once. Later registrations and a second build all see null.
            pagesToSwap = m_functionsWithGroupsToBeSwapped;
            m_functionsWithGroupsToBeSwapped = null;
            extraFunctionsForPage = m_extraSelectionFunctions;
            m_extraSelectionFunctions = null;
            pageSelectLegends = m_pageSelectLegends;
            m_pageSelectLegends = null;
        }

        if(pagesToSwap == null || extraFunctionsForPage == null || pageSelectLegends == null)
        {
            s_trace.TraceEvent(TraceEventType.Error, "MakeAndRegisterSelectionFunctions called more than once; selection functions have already been made.");
            return;
        }

        // The blank function group stands in for any plugin regularity a page was not registered
        // for.
        var defaultGroupId = FunctionGroup.BlankFunctionGroupId;
        string blankFuncGroupName = defaultGroupId.Name;
        var blankFuncGroupSpecifier = new FunctionGroupSpecifier(defaultGroupId.Regularity, defaultGroupId.Regular, defaultGroupId.Index);
        var selectionFunctionDetailsList = new List<RadioGroupSelectionFunctions.FunctionDetails>();

        foreach(var curPageAndRegularitiesToSwapEntry in pagesToSwap)
        {
            var curSwappedPageName = curPageAndRegularitiesToSwapEntry.Key;
            var curPagesPluginRegularities = curPageAndRegularitiesToSwapEntry.Value;
            var groupsToSwapToForThisPage = new List<string>();
            var swapRegularParametersForPageToSwapTo = new List<FunctionGroupSpecifier>();

            // Builds arrays parallel to pluginRegularities. Example: regularities [A, B] with page
            // "P" registered only for A gives groups ["SelectedFunction.P.A", blank name] and
            // specifiers [null, blank specifier].
            foreach(var curPluginRegularity in pluginRegularities)
            {
                if(curPagesPluginRegularities.ContainsKey(curPluginRegularity))
                {
                    groupsToSwapToForThisPage.Add(GetGroupName(curSwappedPageName, curPluginRegularity));
                    swapRegularParametersForPageToSwapTo.Add(null);
                }
                else
                {
                    groupsToSwapToForThisPage.Add(blankFuncGroupName);
                    swapRegularParametersForPageToSwapTo.Add(blankFuncGroupSpecifier);
                }
            }

            if(!pageSelectLegends.TryGetValue(curSwappedPageName, out var legendStrings))
            {
                s_trace.TraceEvent(TraceEventType.Error, "MakeAndRegisterSelectionFunctions: No legend strings registered for page '{0}'.", curSwappedPageName);
                // Fallback legend when none was registered: "Sel" followed by the page name.
                legendStrings = new [] { "Sel" + curSwappedPageName };
            }

            // One selection function per page, named by GetSelectionFunctionName, with its groups
            // to swap to per regularity.
            selectionFunctionDetailsList.Add(new RadioGroupSelectionFunctions.FunctionDetails(GetSelectionFunctionName(curSwappedPageName), 
                legendStrings, groupsToSwapToForThisPage.ToArray(), swapRegularParametersForPageToSwapTo.ToArray()));
        }

        var parentNames = new List<string>();

        foreach(var curPluginRegularity in pluginRegularities)
        {
            // Parent group names follow the same order as pluginRegularities, e.g. base "Parent"
            // gives "Parent." plus each regularity's text.
            parentNames.Add(parentGroupNameBase + "." + curPluginRegularity);
        }
        new RadioGroupSelectionFunctions(selFunctionRegularity, selFunctionRegular, selFunctionIndex, parentNames.ToArray(), swapPoint, m_groupSpecifiers,
                                         selectionFunctionDetailsList.ToArray(), baseColour);

        foreach(var curPageAndRegularitiesToSwapEntry in pagesToSwap)
        {
            var curSwappedPageName = curPageAndRegularitiesToSwapEntry.Key;
            // Rebuilds the id of the page's selection function, using the same name, regularity,
            // regular and index given to RadioGroupSelectionFunctions.
            var selectionFunctionId = new FunctionId(GetSelectionFunctionName(curSwappedPageName), selFunctionRegularity, selFunctionRegular, selFunctionIndex);
            FunctionId makeSelectionFunctionId;

            // With extras, an OrSwitchFunction named "Fully" plus the selection name is created
            // over the extras followed by the selection function. Its id then becomes the one used
            // to make the selection; the plain selection id is still used to read the selected
            // state.
            if(extraFunctionsForPage.TryGetValue(curSwappedPageName, out var extraSelectionFunctionForPage))
            {
                string implyingFunctionName = "Fully" + selectionFunctionId.Name;
                // The capacity is the extras plus one for the selection function appended after
                // them.
                var substituteSelectionFunctions = new List<NetworkFunctionId >(extraSelectionFunctionForPage.Count + 1);
                substituteSelectionFunctions.AddRange(extraSelectionFunctionForPage);
                substituteSelectionFunctions.Add(new NetworkFunctionId(selectionFunctionId));

                var implyingFunction = new OrSwitchFunction(implyingFunctionName, selFunctionRegularity, selFunctionRegular, selFunctionIndex,
                                                new[] { curSwappedPageName }, substituteSelectionFunctions, OrSwitchFunction.SwitchInputBehaviour.InputToAllFunctions);
                makeSelectionFunctionId = implyingFunction.Id;
            }
            else
            {
                makeSelectionFunctionId = selectionFunctionId;
            }

            // Every non-empty trigger name is registered for each regularity of the page. An empty
            // string, as from NoAutoSwapTriggerFunctions, is skipped.
            foreach(var curPageRegularityEntry in curPageAndRegularitiesToSwapEntry.Value)
            {
                foreach(var curFuncToSelect in curPageRegularityEntry.Value)
                {
                    if(!string.IsNullOrEmpty(curFuncToSelect))
                    {
                        Singleton<SelectedParamGroupSwapper>.Instance.RegisterSelection(
                            curPageRegularityEntry.Key, curFuncToSelect, selectionFunctionId, makeSelectionFunctionId);
                    }
                }
            }
        }
    }
}

/// <summary>
/// Singleton that turns a parameter gesture into a page selection. It looks up the gesture's
/// function name and regularity, and switches on the matching selection function only when
/// auto-swap is enabled and that page is not already selected.
/// </summary>
class SelectedParamGroupSwapper : Singleton<SelectedParamGroupSwapper>
{
    static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(SelectedParamGroupSwapper), System.Diagnostics.SourceLevels.Warning);
    /// <summary>
    /// False until the auto-swap control reports an LED status other than Off, so gestures are
    /// ignored before then.
    /// </summary>
    bool m_autoSwapActive;
    /// <summary>
    /// Plugin function name to plugin regularity to the controls that watch and make that page's
    /// selection.
    /// </summary>
    readonly Dictionary<string, Dictionary<AssignerRegularity, SelectionFunctions>> m_selectionFunctionsForPluginFunctions =
        new Dictionary<string, Dictionary<AssignerRegularity, SelectionFunctions>>();

    /// <summary>
    /// Pairs a display control that tracks whether the selection function is lit with a send-only
    /// control bound to the make-selection id. The name suffix keeps control names distinct per
    /// plugin function and regularity.
    /// </summary>
    class SelectionFunctions
    {
        readonly SendOnlyAssignerControl m_makeSelectionControl;
        public bool CurrentlySelected { get; private set; }

        public SelectionFunctions(FunctionId selectedFunctionId, FunctionId makeSelectionFunctionId, string controlNameSuffix)
        {
            var selectedControl = new DisplayIfValidEventAssignerControl(selectedFunctionId.Name + ".Selected." + controlNameSuffix,
                selectedFunctionId.Regularity, selectedFunctionId.Regular, selectedFunctionId.Index);
            // CurrentlySelected stays false until the first LED value arrives through this
            // handler.
            selectedControl.DisplayIfValidChanged += SelectedControlDisplayChanged;
            Assigner.TheAssigner.AssignById(selectedControl, selectedFunctionId);

            m_makeSelectionControl = new SendOnlyAssignerControl(makeSelectionFunctionId.Name + ".MakeSelection." + controlNameSuffix, 
                                                                 makeSelectionFunctionId.Regularity,
                                                                 makeSelectionFunctionId.Regular, makeSelectionFunctionId.Index);
            Assigner.TheAssigner.AssignById(m_makeSelectionControl, makeSelectionFunctionId);
        }

        void SelectedControlDisplayChanged(object sender, ValueEventArgs e)
        {
            if(e is LedValueEventArgs ledArgs)
            {
                // Any LED status other than Off counts as selected.
                CurrentlySelected = ledArgs.LedStatus != LedStatus.Off;
            }
            else if(e != null)
            {
                s_trace.TraceEvent(TraceEventType.Error, "SelectedControlDisplayChanged received unsupported value: ", e);
            }
        }

        public void MakeSelection()
        {
            s_trace.TraceEvent(TraceEventType.Information, "MakeSelection about to send SwitchOn through control: {0}", m_makeSelectionControl.Id.Name);
            // Sends SwitchOn, which may go to the plain selection function or to the "Fully"
            // OrSwitchFunction wrapping it.
            m_makeSelectionControl.Send(SwitchValueEventArgs.On);
        }
    }
    
    void AutoSwapSettingChanged(object sender, EventArgs e)
    {
        if(e is LedValueEventArgs ledArgs)
        {
            // Uses the same rule as selection: any LED status other than Off enables auto-swap.
            m_autoSwapActive = ledArgs.LedStatus != LedStatus.Off;
        }
        else if(e != null)
        { 
            s_trace.TraceEvent(TraceEventType.Error, "AutoSwapSettingChanged received unsupported value {0}", e);
        }
    }

    public SelectedParamGroupSwapper()
    {
        // Subscribes to a static event, so gestures from every AudioParameterAssignerFunction
        // reach the handler below.
        AudioParameterAssignerFunction.GestureStarted += PluginFunctionAdjustmentStarted;

        var autoSwapControl = new DisplayIfValidEventAssignerControl("SelectedParamGroupSwapper.AutoSwapControl", AssignerRegularity.Nucleus, 0, 0);
        autoSwapControl.DisplayIfValidChanged += AutoSwapSettingChanged;
        // Binds the auto-swap setting to the function "NucleusSelectedParameterFollowsPlugin" at
        // Nucleus regularity, regular 0, index 0.
        Assigner.TheAssigner.AssignById(autoSwapControl, new FunctionId("NucleusSelectedParameterFollowsPlugin", AssignerRegularity.Nucleus, 0, 0));
    }

    /// <summary>
    /// Register how to handle the selection of a given plugin function.  
    /// </summary>
    /// <param name="pluginRegularity">Regularity of the plugin for which user gesture precedes.</param>
    /// <param name="pluginFunctionName">Name of the function id that the user touched affecting the plugin.</param>
    /// <param name="selectedFunctionId">FunctionId of the value to display for whether this function is currently selected.</param>
    /// <param name="makeSelectionFunctionId">If selection is not currently made, use this function id to make a selection.
    /// This will be the selectedFunctionId, possibly wrapped in an implying function.</param>
    public void RegisterSelection(AssignerRegularity pluginRegularity, string pluginFunctionName, FunctionId selectedFunctionId, FunctionId makeSelectionFunctionId)
    {
        // Locks the dictionary itself, the same object PluginFunctionAdjustmentStarted locks for
        // its lookup.
        lock(m_selectionFunctionsForPluginFunctions)
        {
            if(!m_selectionFunctionsForPluginFunctions.TryGetValue(pluginFunctionName, out var selectionFuncsForPluginFunc))
            {
                selectionFuncsForPluginFunc = new Dictionary<AssignerRegularity, SelectionFunctions>();
                m_selectionFunctionsForPluginFunctions.Add(pluginFunctionName, selectionFuncsForPluginFunc);
            }

            // Registering the same function name and regularity twice makes Dictionary.Add throw
            // ArgumentException here.
            selectionFuncsForPluginFunc.Add(pluginRegularity, new SelectionFunctions(selectedFunctionId, makeSelectionFunctionId,
                                                                                     pluginFunctionName + "." + pluginRegularity));
        }
    }

    /// <summary>
    /// The lookup key is the gesture's function name plus its regularity. The lock is held only for
    /// the lookup, and MakeSelection runs outside it.
    /// </summary>
    void PluginFunctionAdjustmentStarted(object sender, FunctionIdValueEventArgs functionIdArgs)
    {
        if(!m_autoSwapActive)
        {
            return;
        }

        var sentFunctionId = functionIdArgs.FunctionId;
        var functionName = sentFunctionId.Name;
        var regularity = sentFunctionId.Regularity;
        SelectionFunctions selectionFunctions = null;

        lock(m_selectionFunctionsForPluginFunctions)
        {
            if(m_selectionFunctionsForPluginFunctions.TryGetValue(functionName, out var selectionFuncsForPluginFunc))
            {
                selectionFuncsForPluginFunc.TryGetValue(regularity, out selectionFunctions);
            }
        }

        s_trace.TraceEvent(TraceEventType.Information, "Received adjustment for {0} {1}, {2} selection function.", regularity, functionName,
            selectionFunctions != null ? "found" : "did not find");

        if(selectionFunctions != null)
        {
            // Skips the send when the page already shows as selected, so repeated touches do not
            // switch it on again.
            if(!selectionFunctions.CurrentlySelected)
            {
                selectionFunctions.MakeSelection();
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Information, "{0}: Page already selected so not selecting again.", functionName);
            }
        }
    }
}
}
