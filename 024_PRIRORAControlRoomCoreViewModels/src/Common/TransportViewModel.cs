/*
 * Holds eleven assigner control view models for a transport panel: one string control
 * (TimePosition), two LED controls (SmpteMode, BarBeatsMode) and eight switch-LED controls
 * (ToggleSmpteBeats plus rewind, forward, stop, play, record, loop and stop/play toggle). The
 * constructor creates each control and registers it as a child under its property name.
 * LoadInScope then builds each control's assigner control within a caller-supplied
 * ControlIdBuilder scope, using the same name and order. Unlike the save/load panel, LoadInScope
 * here checks nothing about PathToHere before building.
 */
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;

namespace PRIRORA.ControlRoomCore.ViewModels.Common
{
    public class TransportViewModel : PRIRORA.LgxViewModel.LgxViewModel
    {

        /// <summary>
        /// Only ToggleSmpteBeats is public; the other ten controls are private, so code outside
        /// this class cannot reference them by property.
        /// </summary>
        private LgxStringAssignerControlViewModel TimePosition { get; }
        private LgxLedAssignerControlViewModel SmpteMode { get; }
        private LgxLedAssignerControlViewModel BarBeatsMode { get; }
        public LgxSwitchLedAssignerControlViewModel ToggleSmpteBeats { get; }

        private LgxSwitchLedAssignerControlViewModel Rewind { get; }
        private LgxSwitchLedAssignerControlViewModel Forward { get; }
        private LgxSwitchLedAssignerControlViewModel Stop { get; }
        private LgxSwitchLedAssignerControlViewModel Play { get; }
        private LgxSwitchLedAssignerControlViewModel Record { get; }
        private LgxSwitchLedAssignerControlViewModel Loop { get; }
        private LgxSwitchLedAssignerControlViewModel ToggleStopPlay { get; }

        /// <summary>
        /// Every control must be created here, because LoadInScope dereferences each property
        /// without a null check. The get-only properties can be assigned only in the constructor.
        /// </summary>
        public TransportViewModel()
        {
            AddChildViewModel(TimePosition = new LgxStringAssignerControlViewModel(), nameof(TimePosition));
            AddChildViewModel(SmpteMode = new LgxLedAssignerControlViewModel(), nameof(SmpteMode));
            AddChildViewModel(BarBeatsMode = new LgxLedAssignerControlViewModel(), nameof(BarBeatsMode));
            AddChildViewModel(ToggleSmpteBeats = new LgxSwitchLedAssignerControlViewModel(), nameof(ToggleSmpteBeats));
            AddChildViewModel(Rewind = new LgxSwitchLedAssignerControlViewModel(), nameof(Rewind));
            AddChildViewModel(Forward = new LgxSwitchLedAssignerControlViewModel(), nameof(Forward));
            AddChildViewModel(Stop = new LgxSwitchLedAssignerControlViewModel(), nameof(Stop));
            AddChildViewModel(Play = new LgxSwitchLedAssignerControlViewModel(), nameof(Play));
            AddChildViewModel(Record = new LgxSwitchLedAssignerControlViewModel(), nameof(Record));
            AddChildViewModel(Loop = new LgxSwitchLedAssignerControlViewModel(), nameof(Loop));
            AddChildViewModel(ToggleStopPlay = new LgxSwitchLedAssignerControlViewModel(), nameof(ToggleStopPlay));
        }

        /// <summary>
        /// The same scope is passed unchanged to all eleven controls, and each name comes from
        /// nameof of its property. Renaming a property therefore changes the name here and in the
        /// constructor alike. Controls are built in the order they were registered.
        /// </summary>
        public void LoadInScope(ControlIdBuilder scope)
        {
            TimePosition.BuildAssignerControl(scope, nameof(TimePosition));
            SmpteMode.BuildAssignerControl(scope, nameof(SmpteMode));
            BarBeatsMode.BuildAssignerControl(scope, nameof(BarBeatsMode));
            ToggleSmpteBeats.BuildAssignerControl(scope, nameof(ToggleSmpteBeats));
            Rewind.BuildAssignerControl(scope, nameof(Rewind));
            Forward.BuildAssignerControl(scope, nameof(Forward));
            Stop.BuildAssignerControl(scope, nameof(Stop));
            Play.BuildAssignerControl(scope, nameof(Play));
            Record.BuildAssignerControl(scope, nameof(Record));
            Loop.BuildAssignerControl(scope, nameof(Loop));
            ToggleStopPlay.BuildAssignerControl(scope, nameof(ToggleStopPlay));
        }
    }
}
