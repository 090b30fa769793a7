using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxProperties;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.ControlRoomCore.ViewModels.PRIRORA12
{
	/// <summary>
	/// Represents the client view model for an PRIRORA 12 Line 3/4 Aux section.
	/// </summary>
	public class Prirora12Line_3_4AuxSectionViewModel : Prirora12AuxSectionViewModel
	{
		#region controls

		/// <summary> A switch to mute the Line 4 output. </summary>
		private LgxSwitchLedAssignerControlViewModel Line4Mute { get; }

		/// <summary> The Line 4 output fader. </summary>
		private LgxRealAssignerControlViewModel Line4Gain { get; }

		#endregion // controls

		#region properties
		
		/// <summary> A property to indicate if the pan on/off switch should be shown. </summary>
		public LgxProperty<bool> ShowPanOnOff { get; }
		
		#endregion // properties

		/// <summary>
		/// Initializes a new instance of the <see cref="Prirora12Line_3_4AuxSectionViewModel"/> class.
		/// </summary>
		public Prirora12Line_3_4AuxSectionViewModel()
		{
			// Line4Mute must exist before ShowPanOnOff is created, because the initial value reads
			// Line4Mute.OutputValid.
			AddChildViewModel(Line4Mute = new LgxSwitchLedAssignerControlViewModel(), nameof(Line4Mute));
			AddChildViewModel(Line4Gain = new LgxRealAssignerControlViewModel(5), nameof(Line4Gain));

			// The initial value is computed once here. Later changes arrive only through the
			// PropertyChanged handler below.
			AddProperty(ShowPanOnOff = new LgxProperty<bool>(DetermineShowPanOnOff()), nameof(ShowPanOnOff));

			// The subscription keeps ShowPanOnOff in step with Line4Mute's output validity for
			// this object's lifetime. It is never removed.
			Line4Mute.OutputValid.PropertyChanged += MuteOutputValidChangedEventHandler;
		}

		private bool DetermineShowPanOnOff()
		{
			// The pan switch is shown for every validity except OutputInvalid (the line has no output).
			return (Line4Mute.OutputValid.GetValue() != OutputValidity.OutputInvalid);
		}

		private void MuteOutputValidChangedEventHandler(object sender, EventArgs e)
		{
			// The value is recomputed from the current state instead of being read from the event
			// arguments, which are ignored.
			ShowPanOnOff.SetValue(DetermineShowPanOnOff());
		}

		/// <summary>
		/// Loads the child view models in scope.
		/// </summary>
		/// <param name="scope">The scope.</param>
		public new void LoadInScope(ControlIdBuilder scope)
		{
			// "new" hides the base method instead of overriding it. A call through a
			// Prirora12AuxSectionViewModel reference builds only the base four controls and skips
			// Line4Mute and Line4Gain.
			base.LoadInScope(scope);

			// Line 4 controls share the caller's scope with the base controls, so their names must
			// not collide with them.
			Line4Mute.BuildAssignerControl(scope, nameof(Line4Mute));
			Line4Gain.BuildAssignerControl(scope, nameof(Line4Gain));
		}
	}
}
