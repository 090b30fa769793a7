/*
 * Pairs a plugin-side and a core-side selection function for one plugin and keeps their LEDs in
 * step. SetState drives both to on or off, sending only to a side whose last displayed value
 * differs. When either side reports a selection, the handler copies its displayed value to the
 * other side and raises PluginIsSelectedChange with an origin naming the side that started it. The
 * combined state counts as selected when either side is.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Plugin.SelectedPlugin;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin
{
	public class SelectedPluginStateData
	{
		public SelectedPluginStateData(SelectedPluginFunction pluginSideSelectedFunction, SelectedPluginFunction coreSideSelectedFunction)
		{
			PluginSideSelectionState = pluginSideSelectedFunction;
			CoreSideSelectionState = coreSideSelectedFunction;

			// Both sides share one handler, which tells them apart by reference.
			PluginSideSelectionState.IsNowSelected += OnIsNowSelected;
			CoreSideSelectionState.IsNowSelected += OnIsNowSelected;
		}

		public string DebugInfo => $"{PluginSideSelectionState.Regularity} {PluginSideSelectionState.Regular}";
		public event EventHandler<PluginSelectionChangeEventArgs> PluginIsSelectedChange;

		public void SetState(bool state)
		{
			var ledArg = state ? LedValueEventArgs.On : LedValueEventArgs.Off;
			// A side already showing the target LED value is not sent it again.
			if (!PluginSideSelectionState.LastDisplayedValue.Equals(ledArg))
			{
				PluginSideSelectionState.SendToDisplays(ledArg);
			}

			if (!CoreSideSelectionState.LastDisplayedValue.Equals(ledArg))
			{
				CoreSideSelectionState.SendToDisplays(ledArg);
			}
		}

		public bool GetCombinedIsSelectedState()
		{
			return PluginSideSelectionState.IsSelected || CoreSideSelectionState.IsSelected;
		}

		public SelectedPluginFunction PluginSideSelectionState { get; }
		public SelectedPluginFunction CoreSideSelectionState { get; }

		private void OnIsNowSelected(object sender, EventArgs e)
		{
			if (sender is SelectedPluginFunction senderFunction)
			{
				var isPluginSideFunction = ReferenceEquals(senderFunction, PluginSideSelectionState);
				if (isPluginSideFunction)
				{
					CoreSideSelectionState.SendToDisplays(senderFunction.LastDisplayedValue);
				}
				else
				{
					PluginSideSelectionState.SendToDisplays(senderFunction.LastDisplayedValue);
				}

				// Plugin side maps to DawPlugin and core side to StripControls. The new state is
				// always reported as true.
				var selectionOrigin = isPluginSideFunction ? SelectionOrigin.DawPlugin : SelectionOrigin.StripControls;
				PluginIsSelectedChange?.Invoke(this,
					new PluginSelectionChangeEventArgs(senderFunction.Regularity, senderFunction.Regular, true, selectionOrigin));
			}
		}

		public override string ToString()
		{
			return $"{DebugInfo} Plugin:{PluginSideSelectionState.IsSelected} Core:{CoreSideSelectionState.IsSelected}";
		}
	}
}
