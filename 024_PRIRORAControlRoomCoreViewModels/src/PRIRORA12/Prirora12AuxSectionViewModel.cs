using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxProperties;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.ViewModels.PRIRORA12
{
	/// <summary>
	/// Represents the client view model for an PRIRORA 12 Aux section.
	/// </summary>
	public class Prirora12AuxSectionViewModel : LgxViewModel.LgxViewModel
	{
		#region controls

		/// <summary> A switch to plan / fix the pan. </summary>
		private LgxSwitchLedAssignerControlViewModel PanOnOff { get; }

		/// <summary> The panning knob. </summary>
		private LgxRealAssignerControlViewModel Pan { get; }

		/// <summary> A switch to mute the output. </summary>
		private LgxSwitchLedAssignerControlViewModel Mute { get; }

		/// <summary> The output fader. </summary>
		private LgxRealAssignerControlViewModel Gain { get; }

		#endregion // controls

		/// <summary>
		/// Initializes a new instance of the <see cref="Prirora12AuxSectionViewModel"/> class.
		/// </summary>
		public Prirora12AuxSectionViewModel()
		{
			// Each control is a flat child of this section, and LoadInScope builds it with the
			// same nameof string.
			AddChildViewModel(PanOnOff = new LgxSwitchLedAssignerControlViewModel(), nameof(PanOnOff));
			AddChildViewModel(Pan = new LgxRealAssignerControlViewModel(5), nameof(Pan));
			AddChildViewModel(Mute = new LgxSwitchLedAssignerControlViewModel(), nameof(Mute));
			AddChildViewModel(Gain = new LgxRealAssignerControlViewModel(5), nameof(Gain));
		}

		/// <summary>
		/// Loads the child view models in scope.
		/// </summary>
		/// <param name="scope">The scope.</param>
		public void LoadInScope(ControlIdBuilder scope)
		{
			// All four controls are built in the caller's scope with no appended segment. Two aux
			// sections therefore need distinct scopes from their caller.
			PanOnOff.BuildAssignerControl(scope, nameof(PanOnOff));
			Pan.BuildAssignerControl(scope, nameof(Pan));
			Mute.BuildAssignerControl(scope, nameof(Mute));
			Gain.BuildAssignerControl(scope, nameof(Gain));
		}
	}
}
