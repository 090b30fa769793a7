/*
 * Provides an assigner function that carries a plugin key (a regularity plus a regular number) and
 * passes any such input straight to its displays. Also provides an event-args type that holds a
 * regularity, a regular number and a new selection state.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.LogitonixAssignerArgs;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Plugin
{
	public class SelectedPluginRegularityRegularAssignerFunction : AssignerFunction
	{
		/// <summary>
		/// Selection changes reach the displays at once: this assigner sends to displays without
		/// delay, so there is no delay to turn off.
		/// </summary>
		public SelectedPluginRegularityRegularAssignerFunction(FunctionId functionId, string[] legends = null) :
			base(functionId, DisplayAs.SelectedPluginIndex, RegularityRegularValueEventArgs.NotSet, InputValidity.SelectedPluginIndex, OutputValidity.SelectedPluginIndex, DisplayUnits.SelectArg, LedColourType.Normal)
		{
			// When legends is null, no legends are added.
			if (legends != null) 
				AddLegends(legends);
		}

		/// <summary>
		/// Returns NotSet when nothing has been displayed yet or the last value is of another type.
		/// </summary>
		public RegularityRegularValueEventArgs PluginRegularityRegularArgs => LastDisplayedValue as RegularityRegularValueEventArgs ?? RegularityRegularValueEventArgs.NotSet;

		protected internal override void Input(ValueEventArgs e)
		{
			if (e is RegularityRegularValueEventArgs res)
			{
				SendToDisplays(res);
			}
			else
			{
				// Any other argument type fails the assertion and is not displayed.
				PriroraAssert.Fail("Bad argument for Input()");
			}
		}
	}

	public class SelectionChangeEventArgs : EventArgs
	{
		public SelectionChangeEventArgs(AssignerRegularity regularity, int regular, bool newSelState)
		{
			Regularity = regularity;
			Regular = regular;
			NewSelState = newSelState;
		}

		public AssignerRegularity Regularity { get; }
		public int Regular { get; }
		public bool NewSelState { get; }
	}
}
