using PRIRORA.AssignerLib.Helpers;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.ControlRoomCore.ViewModels.Common;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.ViewModels.PRIRORA12
{
	/// <summary>
	/// Represents a single PRIRORA 12 master strip (i.e. a strip of Line or Phone output).
	/// </summary>
	public class Prirora12MasterSectionStrip : LgxViewModel.LgxViewModel
	{
		#region controls
		
		/// <summary> A small LED to tell the name of the bus connected. </summary>
		private LgxLedAssignerControlViewModel SourceValid { get; }

		/// <summary> The name of the bus connected. </summary>
		private LgxLabelDisplayViewModel PathName { get; }

		/// <summary> The meter. </summary>
		private MeterViewModel Meter { get; }

		/// <summary> A switch to tell the bus sends to tap PFL or AFL. </summary>
		private LgxSwitchLedAssignerControlViewModel SendsPost { get; }

		/// <summary> A switch to follow controls DAW selection. </summary>
		private LgxSwitchLedAssignerControlViewModel Follow { get; }

		/// <summary> A switch to activate AFL. </summary>
		private LgxSwitchLedAssignerControlViewModel AFL { get; }

		/// <summary> A switch to mute the output. </summary>
		private LgxSwitchLedAssignerControlViewModel Cut { get; }

		/// <summary> A switch to activate mono output. </summary>
		private LgxSwitchLedAssignerControlViewModel Mono { get; }

		/// <summary> The output fader. </summary>
		private LgxRealAssignerControlViewModel Fader { get; }

		/// <summary> The scribble strip. </summary>
		private LgxEditableLabelDisplayViewModel ScribbleStrip { get; }

		/// <summary> A switch to activate the internal stereo linker. </summary>
		private LgxSwitchLedAssignerControlViewModel Stereo { get; }

		#endregion // controls

		/// <summary>
		/// Initializes a new instance of the <see cref="Prirora12MasterSectionStrip"/> class.
		/// </summary>
		public Prirora12MasterSectionStrip()
		{
			// The 12 passed to the label view models matches on PathName and ScribbleStrip.
			AddChildViewModel(SourceValid = new LgxLedAssignerControlViewModel(), nameof(SourceValid));
			AddChildViewModel(PathName    = new LgxLabelDisplayViewModel(12), nameof(PathName));
			AddChildViewModel(Meter       = new MeterViewModel(), nameof(Meter));
			AddChildViewModel(SendsPost   = new LgxSwitchLedAssignerControlViewModel(), nameof(SendsPost));
			AddChildViewModel(Follow      = new LgxSwitchLedAssignerControlViewModel(), nameof(Follow));
			AddChildViewModel(AFL         = new LgxSwitchLedAssignerControlViewModel(), nameof(AFL));
			AddChildViewModel(Cut         = new LgxSwitchLedAssignerControlViewModel(), nameof(Cut));
			AddChildViewModel(Mono        = new LgxSwitchLedAssignerControlViewModel(), nameof(Mono));
			AddChildViewModel(Fader       = new LgxRealAssignerControlViewModel(5), nameof(Fader));
			AddChildViewModel(ScribbleStrip = new LgxEditableLabelDisplayViewModel(12), nameof(ScribbleStrip));
			AddChildViewModel(Stereo      = new LgxSwitchLedAssignerControlViewModel(), nameof(Stereo));
		}

		/// <summary>
		/// Loads the child view models in scope.
		/// </summary>
		/// <param name="scope">The scope.</param>
		public void LoadInScope(ControlIdBuilder scope)
		{
			// Registration in the constructor and building here follow the same order and names.
			SourceValid.BuildAssignerControl(scope, nameof(SourceValid));
			PathName.BuildAssignerControl(scope, nameof(PathName));
			// The meter is built in the strip's own scope with no name appended. Its control ids
			// therefore sit directly beside the strip's other controls.
			Meter.LoadInScope(scope);
			SendsPost.BuildAssignerControl(scope, nameof(SendsPost));
			Follow.BuildAssignerControl(scope, nameof(Follow));
			AFL.BuildAssignerControl(scope, nameof(AFL));
			Cut.BuildAssignerControl(scope, nameof(Cut));
			Mono.BuildAssignerControl(scope, nameof(Mono));
			Fader.BuildAssignerControl(scope, nameof(Fader));
			ScribbleStrip.BuildAssignerControl(scope, nameof(ScribbleStrip));
			Stereo.BuildAssignerControl(scope, nameof(Stereo));
		}
	}
	
	/// <summary>
	/// Represents the client view model for an PRIRORA 12 master section.
	/// </summary>
	public class Prirora12MasterSectionViewModel : LgxViewModel.LgxViewModel
	{

		/// <summary>
		/// Outer index is the position of a bus regularity in AllPrirora12BusRegularities. Inner
		/// index is ToIndex of an output regular within that bus.
		/// </summary>
		private readonly Prirora12MasterSectionStrip[][] m_outputs;

		/// <summary>
		/// Initializes a new instance of the <see cref="Prirora12MasterSectionViewModel"/> class.
		/// </summary>
		public Prirora12MasterSectionViewModel()
		{
			// The bus list is read once here. LoadInScope reads the same constant again, so its
			// order and length must not change between the two.
			var busses = ControlRoomConstants.AllPrirora12BusRegularities;

			m_outputs = new Prirora12MasterSectionStrip[busses.Length][];
			int i = 0;
			foreach (AssignerRegularity busRegularity in busses)
			{
				// Each bus gets its own inner array, sized by that bus's NumRegulars. Inner
				// lengths can differ per bus.
				m_outputs[i] = new Prirora12MasterSectionStrip[busRegularity.NumRegulars()];
				foreach (int outR in busRegularity.AllRegulars())
				{
					int o = busRegularity.ToIndex(outR);
					// The child name uses the regularity's string form plus the zero-based index.
					// LoadInScope must build the identical string.
					AddChildViewModel(m_outputs[i][o] = new Prirora12MasterSectionStrip(), $"{busRegularity}[{o}]");
				}

				// i counts buses in enumeration order, matching the outer index used by
				// LoadInScope.
				++i;
			}
		}

		/// <summary>
		/// Loads the child view models in scope.
		/// </summary>
		/// <param name="scope">The scope.</param>
		public void LoadInScope(ControlIdBuilder scope)
		{
			// The manual counter has to advance exactly as in the constructor. Skipping a bus here
			// would pair later buses with the wrong strips.
			int i = 0;
			foreach (AssignerRegularity busRegularity in ControlRoomConstants.AllPrirora12BusRegularities)
			{
				foreach (int outR in busRegularity.AllRegulars())
				{
					int o = busRegularity.ToIndex(outR);
					// The appended name must equal the one registered in the constructor, or the
					// strip loads under a different control id.
					m_outputs[i][o].LoadInScope(scope.AppendName($"{busRegularity}[{o}]"));
				}

				++i;
			}
		}
	}
}
