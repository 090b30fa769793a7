/*
 * Caches the four selection assigner functions for each plugin instance, keyed by its
 * regularity/regular pair. The entry is built when the plugin manager reports that the instance's
 * functions were created, and it is removed when the instance disconnects. Building an entry finds
 * or creates the IsSelected, IsSelectedByPlugin, PluginIsTrackSelected and IsTrackSelected
 * functions, stores them, and then binds two LGX switch-LED controls from the "Selects" group to
 * two of those functions. Every access to the dictionary locks on the dictionary itself.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Plugin.Comms;
using PRIRORA.ControlRoomCore.Plugin.PluginManagement;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Plugin.SelectedPlugin
{
    public class RegisteredSelectionFunctionsCache
    {
        private readonly Dictionary<RegularityRegularValueEventArgs, CachedSelectionFunctions> m_registeredSelectionFunctions = new Dictionary<RegularityRegularValueEventArgs, CachedSelectionFunctions>();
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(RegisteredSelectionFunctionsCache), SourceLevels.Information);

        public CachedSelectionFunctions GetSelectedPluginFunctions(RegularityRegularValueEventArgs args)
        {
            lock (m_registeredSelectionFunctions)
            {
                // A missed lookup is traced as an error after the lock is released, and the caller
                // receives null.
                if (m_registeredSelectionFunctions.TryGetValue(args, out CachedSelectionFunctions functions))
                {
                    return functions;
                }
            }

            s_trace.TraceEvent(TraceEventType.Error, 0, $"GetSelectedPluginFunctions: the selection functions for {args} do not exist!");
            return null;
        }

        public void OnPluginInstanceFunctionsCreated(object sender, RegularityRegularValueEventArgs e)
        {
            lock (m_registeredSelectionFunctions)
            {
                // The helper takes the same lock again, which Monitor allows on the same thread.
                // As a result, creation and binding run entirely under the lock.
                CachePluginSelectionFunctionAndAssignToVm(e);
            }
        }

        public void OnPluginInstanceDisconnecting(object sender, PluginDisconnectingEventArgs e)
        {
            // The key is rebuilt from the disconnect arguments, so removal relies on it equalling
            // the key stored at creation.
            RegularityRegularValueEventArgs args = new RegularityRegularValueEventArgs(e.Regularity, e.Regular);
            lock (m_registeredSelectionFunctions)
            {
                if (m_registeredSelectionFunctions.ContainsKey(args))
                {
                    m_registeredSelectionFunctions.Remove(args);
                }
            }
        }

        private void CachePluginSelectionFunctionAndAssignToVm(RegularityRegularValueEventArgs args)
        {
            RegularAndRegularity regularAndRegularity = args.RegularAndRegularity;
            // Each function id pairs a fixed name with the instance's regularity and regular. For
            // regular 3, this gives "IsSelected" with that regularity and 3.
            SelectedPluginFunction selectedPluginFunction = PluginAssignerResourceAllocator.Instance.FindOrCreateSelectedPluginFunction(new FunctionId("IsSelected", args.Regularity, args.Regular), regularAndRegularity);
            SelectedPluginFunction selectedByPluginFunction = PluginAssignerResourceAllocator.Instance.FindOrCreateSelectedPluginFunction(new FunctionId("IsSelectedByPlugin", args.Regularity, args.Regular), regularAndRegularity);
            SelectedDawTrackFunction pluginIsTrackSelectedFunction = PluginAssignerResourceAllocator.Instance.FindOrCreateSelectedDawTrackFunction(new FunctionId("PluginIsTrackSelected", args.Regularity, args.Regular), regularAndRegularity);
            SelectedDawTrackFunction isTrackSelectedFunction = PluginAssignerResourceAllocator.Instance.FindOrCreateSelectedDawTrackFunction(new FunctionId("IsTrackSelected", args.Regularity, args.Regular), regularAndRegularity);
            // All four functions must exist. If any is missing, nothing is cached or bound, and
            // only an error is traced.
            if (selectedPluginFunction != null && selectedByPluginFunction != null && isTrackSelectedFunction != null && pluginIsTrackSelectedFunction != null)
            {
                CachedSelectionFunctions selectionFunctions = new CachedSelectionFunctions(args, selectedPluginFunction, selectedByPluginFunction, isTrackSelectedFunction, pluginIsTrackSelectedFunction);
                lock (m_registeredSelectionFunctions)
                {
                    // On a duplicate key the first cached entry is kept, and the newly built one
                    // is dropped with a warning. The control binding below runs either way.
                    if (!m_registeredSelectionFunctions.TryGetValue(args, out CachedSelectionFunctions existingFunction))
                    {
                        m_registeredSelectionFunctions.Add(args, selectionFunctions);
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0, $"CachePluginSelectionFunctionAndAssignToVm: {args} is already registered to {existingFunction.KeyInfo}");
                    }
                }

                // For regular 3, the control named "IsSelected[3]" is bound to the
                // IsSelectedByPlugin function, not to IsSelected.
                var lgxControl = PluginAssignerResourceAllocator.Instance.FindLgxSwitchLedAssignerControlViewModel("Selects", $"IsSelected[{args.Regular}]", regularAndRegularity);
                if (lgxControl != null)
                {
                    Assigner.TheAssigner.AssignById(lgxControl.ControlId, selectedByPluginFunction.Id);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"CachePluginSelectionFunctionAndAssignToVm: Failed to find a control ID for assigning to {selectedByPluginFunction.Id}");
                }

                // For regular 3, "IsTrackSelected[3]" is bound to the PluginIsTrackSelected
                // function.
                var lgxControl2 = PluginAssignerResourceAllocator.Instance.FindLgxSwitchLedAssignerControlViewModel("Selects", $"IsTrackSelected[{args.Regular}]", regularAndRegularity);
                if (lgxControl2 != null)
                {
                    Assigner.TheAssigner.AssignById(lgxControl2.ControlId, pluginIsTrackSelectedFunction.Id);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"CachePluginSelectionFunctionAndAssignToVm: Failed to find a control ID for assigning to {pluginIsTrackSelectedFunction.Id}");
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"CachePluginSelectionFunctionAndAssignToVm: One or more functions for {regularAndRegularity} could not be created.");
            }
        }
    }
}
