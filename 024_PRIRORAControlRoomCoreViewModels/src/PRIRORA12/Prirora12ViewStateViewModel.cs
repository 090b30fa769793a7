/*
 * Holds four switch/LED controls for the page's view selection: analogue inputs, digital inputs,
 * playback returns and aux masters. The constructor registers each one under its property name,
 * and LoadInScope binds it under the same name. The page calls LoadInScope with its scope extended
 * by ViewState.
 */
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;

namespace PRIRORA.ControlRoomCore.ViewModels.PRIRORA12
{
    public class Prirora12ViewStateViewModel : LgxViewModel.LgxViewModel
    {
        public Prirora12ViewStateViewModel()
        {
            AddChildViewModel(AnalogueInputsView = new LgxSwitchLedAssignerControlViewModel(), nameof(AnalogueInputsView));
            AddChildViewModel(DigitalInputsView = new LgxSwitchLedAssignerControlViewModel(), nameof(DigitalInputsView));
            AddChildViewModel(PlaybackReturnsView = new LgxSwitchLedAssignerControlViewModel(), nameof(PlaybackReturnsView));
            AddChildViewModel(AuxMastersView = new LgxSwitchLedAssignerControlViewModel(), nameof(AuxMastersView));
        }

        private LgxSwitchLedAssignerControlViewModel AnalogueInputsView { get; }
        private LgxSwitchLedAssignerControlViewModel DigitalInputsView { get; }
        private LgxSwitchLedAssignerControlViewModel PlaybackReturnsView { get; }
        private LgxSwitchLedAssignerControlViewModel AuxMastersView { get; }

        /// <summary>
        /// All four are leaf controls, so each one is bound against the unchanged scope rather than
        /// an appended one.
        /// </summary>
        public void LoadInScope(ControlIdBuilder scope)
        {
            AnalogueInputsView.BuildAssignerControl(scope, nameof(AnalogueInputsView));
            DigitalInputsView.BuildAssignerControl(scope, nameof(DigitalInputsView));
            PlaybackReturnsView.BuildAssignerControl(scope, nameof(PlaybackReturnsView));
            AuxMastersView.BuildAssignerControl(scope, nameof(AuxMastersView));
        }
    }
}
