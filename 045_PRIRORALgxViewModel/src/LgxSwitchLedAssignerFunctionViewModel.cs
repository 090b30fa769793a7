using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxProperties;
using PRIRORA.NetworkTypes;

namespace PRIRORA.LgxViewModel
{
	/// <summary>
	/// A switch whose assigner function is held by the view model, so the controls assigned to it
	/// (keys on a surface) press it. While it is held their LEDs and BoolLedState are lit.
	/// </summary>
	public class LgxSwitchLedAssignerFunctionViewModel : LgxViewModel
	{
		public LgxSwitchLedAssignerFunctionViewModel()
		{
			AddProperty(BoolLedState = new LgxProperty<bool>(), nameof(BoolLedState));
		}

		/// <summary>
		/// True from a press of the function until its release.
		/// </summary>
		public LgxProperty<bool> BoolLedState { get; }

		protected AssignerFunction AssignerFunction { get; private set; }

		/// <summary>
		/// The function is named as a control built in the same scope would be. Building is done
		/// once; a second call leaves the existing function and reports false.
		/// </summary>
		public bool BuildAssignerFunction(ControlIdBuilder id, string functionName, DisplayAs displayAs, string[] legends)
		{
			if (AssignerFunction != null) return false;

			ControlId controlId = id.ToControlId(functionName);
			AssignerFunction = new SwitchFunction(new FunctionId(controlId.Name, controlId.Regularity, controlId.Regular, controlId.Index),
			                                      displayAs, legends, pressed => BoolLedState.SetValue(pressed));

			Trace.TraceEvent(TraceEventType.Verbose, 0, "Created function {0}", AssignerFunction.Id);
			return true;
		}

		private sealed class SwitchFunction : DisableableAssignerFunction
		{
			private readonly Action<bool> m_pressedChanged;

			public SwitchFunction(FunctionId functionId, DisplayAs displayAs, string[] legends, Action<bool> pressedChanged)
				: base(functionId, displayAs, LedStatus.Off.ToLedValueEventArgs(), InputValidity.Valid, OutputValidity.Valid)
			{
				if (legends != null)
				{
					AddLegends(legends);
				}
				m_pressedChanged = pressedChanged;
			}

			protected internal override void Input(ValueEventArgs e)
			{
				// Other switch events (on, off, pre-press) leave the state as it is.
				if (e is SwitchValueEventArgs switchArgs)
				{
					if (switchArgs.SwitchValue == SwitchEventType.Press)
					{
						SetPressed(true);
					}
					else if (switchArgs.SwitchValue == SwitchEventType.Release)
					{
						SetPressed(false);
					}
				}
			}

			private void SetPressed(bool pressed)
			{
				SendToDisplays((pressed ? LedStatus.On : LedStatus.Off).ToLedValueEventArgs());
				m_pressedChanged(pressed);
			}
		}
	}
}
