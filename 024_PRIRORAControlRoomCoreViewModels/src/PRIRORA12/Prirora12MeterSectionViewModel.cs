using PRIRORA.AssignerLib.Helpers;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.ControlRoomCore.ViewModels.Common;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.ViewModels.PRIRORA12
{
	/// <summary>
	/// Represents the client view model for an PRIRORA 12 meter section.
	/// </summary>
	public class Prirora12MeterSectionViewModel : LgxViewModel.LgxViewModel
	{
		#region controls

		/// <summary> The meter. </summary>
		private MeterViewModel Meter { get; }
		
		/// <summary> A switch to request phantom power at the input (XLR). </summary>
		private LgxSwitchLedAssignerControlViewModel PhantomPowerSwitch { get; }
		
		/// <summary> A switch to change between mic/line modes at the port. </summary>
		private LgxSwitchLedAssignerControlViewModel MicLineInputToggleSwitch { get; }
		
		/// <summary> A switch to acitvate instrument mode. </summary>
		private LgxLedAssignerControlViewModel InstrumentInputMode { get; }
		
		/// <summary> A switch to high pass filter the input. </summary>
		private LgxSwitchLedAssignerControlViewModel HighPassFilterSwitch { get; }
		
		/// <summary> A switch to route the input out back to the DAW. </summary>
		private LgxSwitchLedAssignerControlViewModel DirectSwitch { get; }

		#endregion // controls

		/// <summary>
		/// Initializes a new instance of the <see cref="Prirora12MeterSectionViewModel"/> class.
		/// </summary>
		public Prirora12MeterSectionViewModel()
		{
			// Children are registered with nameof, and LoadInScope builds them under the same
			// strings.
			AddChildViewModel(Meter = new MeterViewModel(), nameof(Meter));
			AddChildViewModel(PhantomPowerSwitch = new LgxSwitchLedAssignerControlViewModel(), nameof(PhantomPowerSwitch));
			AddChildViewModel(MicLineInputToggleSwitch = new LgxSwitchLedAssignerControlViewModel(), nameof(MicLineInputToggleSwitch));
			AddChildViewModel(InstrumentInputMode = new LgxSwitchLedAssignerControlViewModel(), nameof(InstrumentInputMode));
			AddChildViewModel(HighPassFilterSwitch = new LgxSwitchLedAssignerControlViewModel(), nameof(HighPassFilterSwitch));
			AddChildViewModel(DirectSwitch = new LgxSwitchLedAssignerControlViewModel(), nameof(DirectSwitch));
		}

		/// <summary>
		/// Loads the child view models in scope.
		/// </summary>
		/// <param name="scope">The scope.</param>
		public void LoadInScope(ControlIdBuilder scope)
		{
			// The meter loads in this section's scope with no appended name, like the meter in the
			// master strip.
			Meter.LoadInScope(scope);
			// The remaining controls are built in the same scope as the meter, so their names must
			// stay distinct from the meter's control ids.
			PhantomPowerSwitch.BuildAssignerControl(scope, nameof(PhantomPowerSwitch));
			MicLineInputToggleSwitch.BuildAssignerControl(scope, nameof(MicLineInputToggleSwitch));
			InstrumentInputMode.BuildAssignerControl(scope, nameof(InstrumentInputMode));
			HighPassFilterSwitch.BuildAssignerControl(scope, nameof(HighPassFilterSwitch));
			DirectSwitch.BuildAssignerControl(scope, nameof(DirectSwitch));
		}
	}
}
