/*
 * Publishes a list of item strings and a selected index for a list control, and forwards the
 * user's selection to the assigner control as an index. Prepare events replace the list and index.
 * When output is invalid they use a one-entry empty list and remember that state, so later display
 * events are ignored. Display events move the index only when it falls inside the current list.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.LgxProperties;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.LgxViewModel
{
	public class LgxSelectableItemListAssignerControlViewModel : LgxAssignerControlViewModel
	{
		public LgxPropertyStringArray ItemString { get; }
		public LgxProperty<int> SelectedIndexValue { get; }

		/// <summary>
		/// Holds a single entry, so that index 0 stays within range while output is invalid.
		/// </summary>
		private readonly string[] m_outputInvalidArray = { string.Empty };
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("LgxSelectableItemListAssignerControlViewModel", SourceLevels.Verbose);
		private readonly string m_loggingIdentifier;
		/// <summary>
		/// Set by HandlePrepare and read by HandleDisplay to suppress index updates.
		/// </summary>
		private bool m_isOutputInvalid;

		public LgxSelectableItemListAssignerControlViewModel(string loggingIdentifier)
		{
			m_loggingIdentifier = loggingIdentifier;
			AddProperty(ItemString = new LgxPropertyStringArray(), nameof(ItemString));
			AddProperty(SelectedIndexValue = new LgxProperty<int>(), nameof(SelectedIndexValue));
			SelectedIndexValue.RequestSetDelegate += RequestSetValue;
		}

		/// <summary>
		/// Only sends the request; SelectedIndexValue itself is not changed here.
		/// </summary>
		public void RequestSetValue(int newSelectedIndex)
		{
			s_trace.TraceEvent(TraceEventType.Verbose,
				string.Format("{0} Request set value {1}", m_loggingIdentifier,newSelectedIndex));
			EventAssignerControl?.Send(new SelectableItemListValueEventArgs(newSelectedIndex));
		}

		protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
		{
			if (prepareEventArgs is SelectableItemListPrepareArgs prepareArgs)
			{
				s_trace.TraceEvent(TraceEventType.Verbose,
					string.Format("{0} Prepare OutputValidity {1} index {2}. Array {3} items: '{4}'",
						m_loggingIdentifier,
						prepareEventArgs.OutputValid,
						prepareArgs.SelectedStringIndex,
						prepareArgs.StringList.Count,
						string.Join(", ",prepareArgs.StringList)));
				if (prepareEventArgs.OutputValid == OutputValidity.Invalid)
				{
					m_isOutputInvalid = true;
					ItemString.SetValue(m_outputInvalidArray, true);
					SelectedIndexValue.SetValue(0, true);
				}
				else
				{
					m_isOutputInvalid = false;
					ItemString.SetValue(prepareArgs.StringList.ToArray(), true);
					SelectedIndexValue.SetValue(prepareArgs.SelectedStringIndex, true);
				}
			}

			// The base handler runs for every prepare argument, including those that are not list
			// arguments.
			base.HandlePrepare(prepareEventArgs);
		}

		protected override void HandleDisplay(ValueEventArgs valueEventArgs)
		{
			if (!(valueEventArgs is SelectableItemListValueEventArgs selectableItemListArgs))
			{
				s_trace.TraceEvent(TraceEventType.Warning,
					string.Format("{0} HandleDisplay received unexpected args {1}", m_loggingIdentifier,valueEventArgs));
				return;
			}
			if (m_isOutputInvalid)
			{
				s_trace.TraceEvent(TraceEventType.Verbose,
					string.Format("{0} HandleDisplay ignoring index {1} because of output is invalid.", m_loggingIdentifier,
						selectableItemListArgs.SelectedStringIndex));
				return;
			}
			s_trace.TraceEvent(TraceEventType.Verbose,
				string.Format("{0} HandleDisplay received selected index {1}", m_loggingIdentifier,selectableItemListArgs.SelectedStringIndex));
			// With 3 items, indexes 0 to 2 are applied, while -1 or 3 are dropped silently.
			if (selectableItemListArgs.SelectedStringIndex >= 0
				&& selectableItemListArgs.SelectedStringIndex < ItemString.GetValue().Length)
			{
				SelectedIndexValue.SetValue(selectableItemListArgs.SelectedStringIndex, true);
			}
		}
	}
}
