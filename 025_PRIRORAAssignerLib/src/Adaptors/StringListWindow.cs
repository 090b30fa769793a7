/*
 * Shows a fixed-length slice of a string list, centred on a visible index, through a read-only
 * string list function. Two controls receive the list and the visible index. Each change updates
 * the cached state and rebuilds the slice, which is then sent to the window function. Until both
 * the list and the index are known, the window is filled with empty strings.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
namespace PRIRORA.AssignerLib.Adaptors
{
	public class StringListWindow
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("StringListWindow", SourceLevels.Information);
		/// <summary>
		/// windowIndex is the slot in the window where the item at the visible index appears, and
		/// windowListLength is how many strings each sent window holds.
		/// </summary>
		public StringListWindow( string basename, AssignerRegularity regularity, int regular, int index, int windowListLength, int windowIndex )
		{
			var listControl = new DisplayIfValidEventAssignerControl( basename + ".List", regularity, regular, index );
			listControl.DisplayIfValidChanged += ListControlOnDisplayIfValidChanged;
			var visibleControl = new DisplayIfValidEventAssignerControl( basename + ".VisibleIndex", regularity, regular, index );
			visibleControl.DisplayIfValidChanged += VisibleIndexControlOnDisplayIfValidChanged;
			m_windowListFunction = new ReadonlyStringListAssignerFunction( basename + ".Window", regularity, regular, index );

			m_windowListLength = windowListLength;
			m_windowIndex = windowIndex;

		}

		private void VisibleIndexControlOnDisplayIfValidChanged( object sender, ValueEventArgs e )
		{
			{
				// A null value clears the index, which blanks the window. A value of the wrong
				// type is logged and the previous index is kept, but the window is still rebuilt.
				if (e != null)
				{
					if (e is IntValueEventArgs intValueEventArgs )
					{
						m_visibleIndex = intValueEventArgs.IntValue;
					}
					else
					{
						s_trace.TraceEvent( TraceEventType.Warning, 0, $"VisibleControlOnDisplayChanged: Control \"{((AssignerControl)sender)?.Name}\" : Expected IntValueEventArgs but got [{e?.GetType()}]" );
					}
				}
				else
				{
					m_visibleIndex = null;
				}

				UpdateDisplayedList();
			}
		}

		private void ListControlOnDisplayIfValidChanged( object sender, ValueEventArgs e )
		{
			// Handled like the index: null clears the list, while a wrong type is logged and the
			// old list kept.
			if (e != null)
			{
				if (e is StringListValueEventArgs stringListValueEventArgs)
				{
					m_list = stringListValueEventArgs.StringListValue;
				}
				else
				{
					s_trace.TraceEvent( TraceEventType.Warning, 0, $"ListControlOnDisplayIfValidChanged: Control \"{((AssignerControl)sender)?.Name}\" : Expected StringListValueEventArgs but got [{e?.GetType()}]");
				}
			}
			else
			{
				m_list = null;
			}

			UpdateDisplayedList();
		}

		private void UpdateDisplayedList()
		{
			if (m_visibleIndex.HasValue
				&& m_list != null)
			{
				var fullWindow = new List<string>( m_windowListLength );
				for (var i = 0; i < m_windowListLength; i++)
				{
					// For example, with windowListLength 5, windowIndex 2 and visible index 0,
					// listIndex runs from -2 to 2. That gives two empty slots followed by items 0,
					// 1 and 2.
					var listIndex = m_visibleIndex.Value - m_windowIndex + i;

					// Window might go over either end of the list
					// This needs guarding against!
					if (listIndex < 0
						|| listIndex > m_list.Count - 1)
					{
						fullWindow.Add( string.Empty );
					}
					else
					{
						fullWindow.Add( m_list[listIndex] );
					}

				}

				m_windowListFunction.SendValue( fullWindow );
			}
			else
			{
				// The blank window keeps the configured length, so the number of displayed slots
				// stays the same.
				var emptyWindow = new List<string>();
				for (var i = 0; i < m_windowListLength; i++)
				{
					emptyWindow.Add( string.Empty );
				}
				m_windowListFunction.SendValue( emptyWindow );
			}

		}

		private readonly ReadonlyStringListAssignerFunction m_windowListFunction;
		private int? m_visibleIndex;
		private readonly int m_windowIndex;
		private List<string> m_list;
		private readonly int m_windowListLength;
	}
}
