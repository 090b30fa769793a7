/*
 * Tracks which plugin in one group of plugin selection functions is selected, and mirrors that
 * choice on an assigner control. Each plugin's state object is registered and removed under a
 * shared lock, and every selection is sent as a plugin key through the control. The control's
 * display handler switches the other entries off, records the current value, and may raise
 * PluginFunctionSelected. Selection requests from DAW tracks are queued and applied by a one-shot
 * timer 250 ms after the latest request, so a burst of track selections resolves to a single
 * choice. All mutable fields are guarded by m_lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Plugin.Layering;
using PRIRORA.ControlRoomCore.Plugin.SelectedPlugin;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.LogitonixAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Plugin
{
	public class SelectedPluginBlock : IDisposable
	{
		/// <summary>
		/// Only the timer is released here; a call with false releases nothing.
		/// </summary>
		protected virtual void Dispose(bool canDisposeManagedResources)
		{
			if (!canDisposeManagedResources)
				return;

			m_vst3DawTrackselectionRequestsApplierTimer?.Dispose();
			m_vst3DawTrackselectionRequestsApplierTimer = null;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public SelectedPluginBlock(FunctionId selectedPluginFuncId, HostedPluginType pluginType,
			OrderedPluginInformationTracker pluginInfoTracker)
		{
			m_hostedPluginType = pluginType;
			m_pluginInfoTracker = pluginInfoTracker;
			// These are the only regularities AddPluginSelectionFunctions will accept.
			SelectionFunctionRegularities = pluginType.GetExpectedRegularities();
			m_selectedPluginControl = new EventAssignerControl($"{selectedPluginFuncId.Name}.Ctrl", selectedPluginFuncId.Regularity, selectedPluginFuncId.Regular);
			m_selectedPluginControl.DisplayChanged += SelectedPluginCtrlOnDisplayChanged;
			Assigner.TheAssigner.AssignById(m_selectedPluginControl.Id, selectedPluginFuncId);
			// The timer starts disarmed, with Infinite due time and period, and is armed only by
			// Vst3RequestSetSelectionFunctionLed.
			m_vst3DawTrackselectionRequestsApplierTimer = new Timer(SelectionRequestsTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
			// IdStr is used only in trace messages and in the timer thread's debug name.
			IdStr = $"{m_hostedPluginType} {m_selectedPluginControl.Regular}";
		}

		public event EventHandler<PluginSelectionChangeEventArgs> PluginFunctionSelected;

		public IReadOnlyCollection<AssignerRegularity> SelectionFunctionRegularities { get; }

		/// <summary>
		/// Returns a copy made under the lock, so callers can enumerate it while plugins register
		/// or unregister.
		/// </summary>
		public IReadOnlyList<RegularityRegularValueEventArgs> CurrentSelectionFunctionKeys
		{
			get
			{
				lock (m_lock)
				{
					return m_pluginIsSelectedFunctionData.Keys.ToList();
				}
			}
		}

		public RegularityRegularValueEventArgs CurrentSelectionValue
		{
			get
			{
				lock (m_lock)
				{
					return m_currentSelectionValue;
				}
			}
		}

		/// <summary>
		/// This is the key of the newest request still queued, or NotSet once the queue has been
		/// applied or cancelled.
		/// </summary>
		public RegularityRegularValueEventArgs LastVst3SelectionRequest
		{
			get
			{
				lock (m_lock)
				{
					return m_selectionRequestsFromVst3Tracks.Count > 0
						? m_selectionRequestsFromVst3Tracks.Last().PluginKey
						: RegularityRegularValueEventArgs.NotSet;
				}
			}
		}

		/// <summary>
		/// PluginKey is read from the state object each time it is accessed, so it reflects the
		/// value at timer time, not at queue time.
		/// </summary>
		private class RequestData
		{
			public IShowsSelectedDawTrackState PluginTrackSelInfo { get; set; }
			public RegularityRegularValueEventArgs PluginKey => PluginTrackSelInfo.RegularityRegularValue;

			public bool DawSelectionOn { get; set; }
		}

		/// <summary>
		/// Each accepted request restarts the 250 ms one-shot timer, so requests arriving less than
		/// 250 ms apart are applied together in one callback.
		/// </summary>
		public void Vst3RequestSetSelectionFunctionLed(IShowsSelectedDawTrackState pluginSelInfo, bool dawTrackSelectOn)
		{
			lock (m_lock)
			{
				if (pluginSelInfo != null)
				{
					s_trace.TraceEvent(TraceEventType.Verbose, $"Vst3RequestSetSelectionFunctionLed called with " +
						$"{m_pluginInfoTracker.GetPluginInformation(pluginSelInfo.RegularityRegularValue).GetNameAndPosStr()} {pluginSelInfo.RegularityRegularValue} {dawTrackSelectOn}");

					// An off request is dropped when the same plugin is already queued, while on
					// requests are always queued. Example: A on, then A off inside the window,
					// leaves only A on in the queue.
					if (m_selectionRequestsFromVst3Tracks.Any(rq => rq.PluginKey.Equals(pluginSelInfo.RegularityRegularValue)) && !dawTrackSelectOn)
					{
						return;
					}

					m_selectionRequestsFromVst3Tracks.Add(new RequestData { PluginTrackSelInfo = pluginSelInfo, DawSelectionOn = dawTrackSelectOn});
					// A due time with an Infinite period re-arms the timer as a one-shot.
					m_vst3DawTrackselectionRequestsApplierTimer.Change(TimerDelayMs, Timeout.Infinite);
				}
				else
				{
					s_trace.TraceEvent(TraceEventType.Warning, $"Vst3RequestSetSelectionFunctionLed: null plugin selection data was passed.");
				}
			}
		}

		/// <summary>
		/// A callback already waiting on the lock will then find an empty queue and take the Count
		/// == 0 branch.
		/// </summary>
		public void CancelAnyPendingVst3Selections()
		{
			lock (m_lock)
			{
				s_trace.TraceEvent(TraceEventType.Verbose, "CancelAnyPendingVst3Selections called for " + IdStr);
				m_selectionRequestsFromVst3Tracks.Clear();
				m_vst3DawTrackselectionRequestsApplierTimer.Change(Timeout.Infinite, Timeout.Infinite);
			}
		}

		public void AddPluginSelectionFunctions(CachedSelectionFunctions functions)
		{
			lock (m_lock)
			{
				// Keys with an unexpected regularity or a duplicate key are traced as errors and
				// ignored.
				if (!SelectionFunctionRegularities.Contains(functions.KeyInfo.Regularity))
				{
					s_trace.TraceEvent(TraceEventType.Error, $"AddPluginSelectionFunctions unexpected regularity {functions.KeyInfo.Regularity}");
					return;
				}

				if (m_pluginIsSelectedFunctionData.TryGetValue(functions.KeyInfo,
					out SelectedPluginStateData existingFunction))
				{
					s_trace.TraceEvent(TraceEventType.Error, $"AddPluginSelectionFunctions cannot add duplicate function {functions.KeyInfo}");
					return;
				}

				var newSelectedFunction =
					new SelectedPluginStateData(functions.PluginSideSelectedFunc, functions.CoreSideSelectedFunc);

				s_trace.TraceEvent(TraceEventType.Verbose, $"AddPluginSelectionFunctions adding \"{functions.KeyInfo}\" with initial state {newSelectedFunction.GetCombinedIsSelectedState()}");

				m_pluginIsSelectedFunctionData.Add(functions.KeyInfo, newSelectedFunction);

				newSelectedFunction.PluginIsSelectedChange += OnPluginFunctionIsNowSelected;

				// && binds tighter than ||, so this reads: the plugin side is already selected, or
				// there is no current selection and no pending one.
				if (newSelectedFunction.PluginSideSelectionState.IsSelected ||
					m_currentSelectionValue.Equals(RegularityRegularValueEventArgs.NotSet) &&
					m_pendingSelectionRequestByNewPlugin is null)
				{
					// SetState brings both sides into line with the combined state before the key
					// is sent through the control.
					newSelectedFunction.SetState(newSelectedFunction.GetCombinedIsSelectedState());
					UpdateSelectedPluginFunctionValueViaControl(functions.KeyInfo);

					// Remember the pending plugin selection. It could be overridden by a new instance current selection by a new instance, e.g. when a reversible plugin is loaded/selected first providing Pro/ReversedPro values.
					m_pendingSelectionRequestByNewPlugin = functions.KeyInfo;
				}
			}
		}

		/// <summary>
		/// The entry is unsubscribed and switched off before removal, so a removed plugin raises no
		/// further selection events.
		/// </summary>
		public void RemovePluginSelectionFunctions(AssignerRegularity regularity, int regular)
		{
			lock (m_lock)
			{
				var key = new RegularityRegularValueEventArgs(regularity, regular);
				if (m_pluginIsSelectedFunctionData.TryGetValue(key, out var function))
				{
					s_trace.TraceEvent(TraceEventType.Verbose, $"RemovePluginSelectionFunctions removing functions for {key}");
					function.PluginIsSelectedChange -= OnPluginFunctionIsNowSelected;
					// De-select removed plugins so that they don't disrupt setting group new(/first) selection via the control below
					function.SetState(false);
					m_pluginIsSelectedFunctionData.Remove(key);

					// Sending NotSet clears the current selection, and the control handler turns
					// off every entry whose key differs from NotSet.
					if (m_currentSelectionValue.Equals(key))
					{
						UpdateSelectedPluginFunctionValueViaControl(RegularityRegularValueEventArgs.NotSet);
					}
				}
				else
				{
					s_trace.TraceEvent(TraceEventType.Error, $"RemovePluginSelectionFunction cannot find the function for {key}");
				}
			}
		}

		private void UpdateSelectedPluginFunctionValueViaControl(RegularityRegularValueEventArgs args)
		{
			m_selectedPluginControl.Send(args);
		}

		/// <summary>
		/// Runs on a timer thread and takes m_lock, so it cannot interleave with queueing or
		/// cancelling.
		/// </summary>
		private void SelectionRequestsTimerCallback(object o)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("SelectionRequestsTimerCallback " + IdStr);
				lock (m_lock)
				{
					s_trace.TraceEvent(TraceEventType.Verbose, $"SelectionRequestsTimerCallback {IdStr} called with {m_selectionRequestsFromVst3Tracks.Count} pending requests.");
					if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
					{
						s_trace.TraceEvent(TraceEventType.Verbose, $"TimerCallback Current Sel: {m_pluginInfoTracker.GetPluginInformation(m_currentSelectionValue).GetNameAndPosStr()} {m_currentSelectionValue.RegularAndRegularity}");
						foreach (var req in m_selectionRequestsFromVst3Tracks)
						{
							s_trace.TraceEvent(TraceEventType.Verbose, $"TimerCallback Data: {m_pluginInfoTracker.GetPluginInformation(req.PluginKey).GetNameAndPosStr()} {req.PluginKey.RegularAndRegularity} {req.DawSelectionOn}");
						}
					}

					if (m_selectionRequestsFromVst3Tracks.Count == 0)
					{
						s_trace.TraceEvent(TraceEventType.Verbose, $"SelectionRequestsTimerCallback {IdStr} ran, but all requests were cancelled.");
					}
					else if (m_selectionRequestsFromVst3Tracks.Count == 1)
					{
						// A lone request is applied as it stands.
						SetSelectionFunctionLedState(m_selectionRequestsFromVst3Tracks[0].PluginKey);
					}
					else
					{
						SelectOptimalPluginFromMultiplePendingVst3TrackSelections();
					}

					// The queue is emptied after applying, so the next burst starts fresh.
					m_selectionRequestsFromVst3Tracks.Clear();
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, $"SelectionRequestsTimerCallback {IdStr} failed with {e}");
				// Unless configured to terminate the process, the failure is only traced, and the
				// timer stays disarmed until the next request.
				if (ProcessUtil.UnhandledExceptionsTerminateProcess)
					throw;
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		/// <summary>
		/// When every request is an on request the ordering heuristic decides. Otherwise the last
		/// queued request whose state reports selected wins. If none does, the result is NotSet,
		/// which SetSelectionFunctionLedState ignores.
		/// </summary>
		private void SelectOptimalPluginFromMultiplePendingVst3TrackSelections()
		{
			PriroraAssert.Assert(m_selectionRequestsFromVst3Tracks.Count > 1);

			RegularityRegularValueEventArgs newSel;
			if (m_selectionRequestsFromVst3Tracks.All(req => req.DawSelectionOn))
			{
				newSel = GetOptimalSelectionForMultiSelectOn();
			}
			else
			{
				// just pick the most recent selection.
				newSel = m_selectionRequestsFromVst3Tracks.LastOrDefault(sr => sr.PluginTrackSelInfo.IsSelected)?.PluginKey ?? RegularityRegularValueEventArgs.NotSet;
			}

			SetSelectionFunctionLedState(newSel);
		}

		private RegularityRegularValueEventArgs GetOptimalSelectionForMultiSelectOn()
		{
			if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
			{
				s_trace.TraceEvent(TraceEventType.Verbose,
					$"GetOptimalSelectionForMultiSelectOn Data:\n{m_selectionRequestsFromVst3Tracks.Select(r => r.PluginKey).AsString()}");
			}

			// CurrentSelectionValue re-enters m_lock, which is allowed because Monitor locks are
			// reentrant on the same thread.
			var selectedPlugins = new List<RegularityRegularValueEventArgs> { CurrentSelectionValue };
			selectedPlugins.AddRange( m_selectionRequestsFromVst3Tracks.Where(sr => sr.PluginTrackSelInfo.IsSelected).Select(sr => sr.PluginKey));

			// The code treats the first entry returned as the previous selection and the rest as
			// the new ones.
			var newList = m_pluginInfoTracker.GetPluginInformationList(selectedPlugins);
			if (newList.Count > 1)
			{
				// First check the previous selection. If it has been selected with another new selection, this will be the optimal choice.
				var previousSel = newList[0].DisplayIndex;
				newList.Remove(newList[0]);

				var maxIndex = newList.Max(i => i.DisplayIndex);
				var minIndex = newList.Min(i => i.DisplayIndex);

				var orderedSelList = m_pluginInfoTracker.GetOrderedPluginInformationList(newList.GetValueEventArgsList());
				if (orderedSelList.Count > 0)
				{
					// Example: previous index 5 with new indexes 7 and 9 gives maxIndex 9 > 5, so
					// the first entry of the tracker's ordering is chosen. New indexes 3 and 4
					// fail this test, pass the minIndex 3 < 5 test, and take the last entry. With
					// mixed indexes 3 and 9, this test wins first.
					if (maxIndex > previousSel)
					{
						// All new selections are later in the mix than the previous selection.
						return orderedSelList[0].GetValueEventArgs();
					}

					if (minIndex < previousSel)
					{
						// All new selections are earler in the mix than the previous selection.
						return orderedSelList[orderedSelList.Count - 1].GetValueEventArgs();
					}
				}
			}

			// No sorting at the moment just pick the most recent selection.
			return m_selectionRequestsFromVst3Tracks.LastOrDefault(sr => sr.PluginTrackSelInfo.IsSelected)?.PluginKey ?? RegularityRegularValueEventArgs.NotSet;
		}

		/// <summary>
		/// NotSet is ignored, and unknown keys are traced as errors. Re-entering the lock is fine
		/// when the timer callback already holds it.
		/// </summary>
		private void SetSelectionFunctionLedState(RegularityRegularValueEventArgs newSelArg)
		{
			if (newSelArg.Equals(RegularityRegularValueEventArgs.NotSet))
				return;

			lock (m_lock)
			{
				if (m_pluginIsSelectedFunctionData.TryGetValue(newSelArg, out var function))
				{
					s_trace.TraceEvent(TraceEventType.Verbose, $"SetSelectionFunctionLedState called for {newSelArg} {m_pluginInfoTracker.GetPluginInformation(newSelArg).GetNameAndPosStr()}");

					function.SetState(true);
					UpdateSelectedPluginFunctionValueViaControl(newSelArg);
				}
				else
				{
					s_trace.TraceEvent(TraceEventType.Error, $"SetSelectionFunctionLedState called with unknown regularity/regular {newSelArg}");
				}
			}
		}

		/// <summary>
		/// Fired when either side of a registered plugin reports selection. The key is forwarded
		/// through the control, and the event is raised after the lock is released, so subscribers
		/// do not run under m_lock.
		/// </summary>
		private void OnPluginFunctionIsNowSelected(object sender, PluginSelectionChangeEventArgs e)
		{
			lock (m_lock)
			{
				if (sender is SelectedPluginStateData slpf)
				{
					s_trace.TraceEvent(TraceEventType.Verbose, $"SelectedPluginFunctionOnSelectedChanged called by {slpf.DebugInfo} with state {slpf.GetCombinedIsSelectedState()} source {e.Origin}");

					UpdateSelectedPluginFunctionValueViaControl(new RegularityRegularValueEventArgs(e.Regularity,
						e.Regular));
				}
			}

			PluginFunctionSelected?.Invoke(this, e);
		}

		private void SelectedPluginCtrlOnDisplayChanged(object sender, ValueEventArgs e)
		{
			if (e is RegularityRegularValueEventArgs newValue)
			{
				bool selectionChangeFromControl = false;
				lock (m_lock)
				{
					s_trace.TraceEvent(TraceEventType.Verbose, $"SelectedPluginCtrlOnDisplayChanged called with cur='{m_currentSelectionValue.RegularAndRegularity}' new='{newValue.RegularAndRegularity}'");
					// Turn off selection for all functions.
					foreach (var kv in m_pluginIsSelectedFunctionData)
					{
						// The new key is skipped so that its own state is left as it is.
						if (!kv.Key.Equals(newValue))
						{
							kv.Value.SetState(false);
						}
					}

					// Re-sending the current value only repeats the switch-off pass above.
					if (!m_currentSelectionValue.Equals(newValue))
					{
						if (m_pluginIsSelectedFunctionData.TryGetValue(newValue, out var entry))
						{
							// Only a plugin not already selected on either side is switched on
							// here and then reported with origin Assigner.
							if (!entry.GetCombinedIsSelectedState())
							{
								entry.SetState(true);
								selectionChangeFromControl = true;
							}
						}

						m_currentSelectionValue = newValue;
						// The control has confirmed the pending registration's key, so later
						// registrations may claim an empty selection again.
						if (m_pendingSelectionRequestByNewPlugin != null && m_currentSelectionValue.Equals(m_pendingSelectionRequestByNewPlugin))
						{
							m_pendingSelectionRequestByNewPlugin = null;
						}
					}
				}

				// Raised outside the lock, like the event in OnPluginFunctionIsNowSelected.
				if (selectionChangeFromControl)
				{
					s_trace.TraceEvent(TraceEventType.Verbose, $"SelectedPluginCtrlOnDisplayChanged selectionChangeFromControl == true");
					PluginFunctionSelected?.Invoke(this, new PluginSelectionChangeEventArgs(newValue.Regularity, newValue.Regular, true, SelectionOrigin.Assigner));
				}
			}
		}

		/// <summary>
		/// Debug helper: sends a registered key through the control, and writes to the console for
		/// unknown keys.
		/// </summary>
		internal void SetDebugSelection(RegularityRegularValueEventArgs args)
		{
			lock (m_lock)
			{
				if (m_pluginIsSelectedFunctionData.TryGetValue(args, out var entry))
				{
					UpdateSelectedPluginFunctionValueViaControl(args);
				}
				else
				{
					Console.WriteLine("Not a valid function");
				}
			}
		}

		internal void ShowStates()
		{
			lock (m_lock)
			{
				Console.WriteLine($"{m_pluginIsSelectedFunctionData.Count} Selection function(s) registered:");
				foreach (var entry in m_pluginIsSelectedFunctionData.Values)
				{
					Console.WriteLine($"{entry}");
				}
			}
		}

		private string IdStr { get; }

		/// <summary>
		/// Length of the window in which DAW track requests are collected before being applied.
		/// </summary>
		private const int TimerDelayMs = 250;

		private static readonly SeverityTraceSource s_trace =
			new SeverityTraceSource("SelectedPluginBlock", SourceLevels.Information);

		private readonly object m_lock = new object();
		private readonly Dictionary<RegularityRegularValueEventArgs, SelectedPluginStateData> m_pluginIsSelectedFunctionData = new Dictionary<RegularityRegularValueEventArgs, SelectedPluginStateData>();
		private readonly EventAssignerControl m_selectedPluginControl;
		private RegularityRegularValueEventArgs m_currentSelectionValue = RegularityRegularValueEventArgs.NotSet;
		/// <summary>
		/// Non-null from a registration that claimed the selection until the control reports that
		/// key as current.
		/// </summary>
		private RegularityRegularValueEventArgs m_pendingSelectionRequestByNewPlugin = null;

		private readonly HostedPluginType m_hostedPluginType;
		private readonly List<RequestData> m_selectionRequestsFromVst3Tracks = new List<RequestData>();
		private Timer m_vst3DawTrackselectionRequestsApplierTimer;
		private readonly OrderedPluginInformationTracker m_pluginInfoTracker;
	}
}
