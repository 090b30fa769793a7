/*
 * Defines one strip of the PRIRORA12 page; the page builds one for every analogue, talkback,
 * digital and playback return slot. The constructor creates leaf controls and composite sections
 * and registers each under its property name. The leaf controls are a validity LED, two label
 * displays built with 12, switches and four real-valued controls. The composite sections are a
 * meter section, two aux sections and a Line_3_4 aux section. The page calls LoadInScope with a
 * scope that already carries the strip's group name and index.
 */
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;

namespace PRIRORA.ControlRoomCore.ViewModels.PRIRORA12
{
    public class Prirora12StripViewModel : LgxViewModel.LgxViewModel
    {
        /// <summary>
        /// Shared by all four real-valued controls, Fader included, so they are all constructed
        /// with the same value. The value is only passed on here and is not interpreted by this
        /// class.
        /// </summary>
        private const int PanningResolution = 5;

        public Prirora12StripViewModel()
        {
            AddChildViewModel(SourceValid = new LgxLedAssignerControlViewModel(), nameof(SourceValid));
            // PathName uses LgxLabelDisplayViewModel and ScribbleStrip uses the editable variant,
            // and both are constructed with 12. Both are still bound as leaf controls.
            AddChildViewModel(PathName = new LgxLabelDisplayViewModel(12), nameof(PathName));
            AddChildViewModel(MeterSection = new Prirora12MeterSectionViewModel(), nameof(MeterSection));
            // HPA and HPB share one section type, so their child controls carry the same names.
            // They are kept apart only by the HPA or HPB scope that LoadInScope appends.
            AddChildViewModel(HPA = new Prirora12AuxSectionViewModel(), nameof(HPA));
            AddChildViewModel(HPB = new Prirora12AuxSectionViewModel(), nameof(HPB));
            AddChildViewModel(Line_3_4 = new Prirora12Line_3_4AuxSectionViewModel(), nameof(Line_3_4));
            AddChildViewModel(ScribbleStrip = new LgxEditableLabelDisplayViewModel(12), nameof(ScribbleStrip));
            AddChildViewModel(Solo = new LgxSwitchLedAssignerControlViewModel(), nameof(Solo));
            AddChildViewModel(Cut = new LgxSwitchLedAssignerControlViewModel(), nameof(Cut));
            AddChildViewModel(Talkback = new LgxSwitchLedAssignerControlViewModel(), nameof(Talkback));
            AddChildViewModel(LeftPan = new LgxRealAssignerControlViewModel(PanningResolution), nameof(LeftPan));
            AddChildViewModel(RightPan = new LgxRealAssignerControlViewModel(PanningResolution), nameof(RightPan));
            AddChildViewModel(MonoPan = new LgxRealAssignerControlViewModel(PanningResolution), nameof(MonoPan));
            AddChildViewModel(Fader = new LgxRealAssignerControlViewModel(PanningResolution), nameof(Fader));
            AddChildViewModel(Stereo = new LgxSwitchLedAssignerControlViewModel(), nameof(Stereo));
        }

        /// <summary>
        /// All children are private, and after construction only LoadInScope reads them.
        /// </summary>
        private LgxLedAssignerControlViewModel SourceValid { get; }
        private LgxLabelDisplayViewModel PathName { get; }
        private Prirora12MeterSectionViewModel MeterSection { get; }

        private Prirora12AuxSectionViewModel HPA { get; }
        private Prirora12AuxSectionViewModel HPB { get; }
        private Prirora12Line_3_4AuxSectionViewModel Line_3_4 { get; }

        private LgxEditableLabelDisplayViewModel ScribbleStrip { get; }
        private LgxSwitchLedAssignerControlViewModel Solo { get; }
        private LgxSwitchLedAssignerControlViewModel Cut { get; }
        private LgxSwitchLedAssignerControlViewModel Talkback { get; }
        private LgxRealAssignerControlViewModel LeftPan { get; }
        private LgxRealAssignerControlViewModel RightPan { get; }
        private LgxRealAssignerControlViewModel MonoPan { get; }
        private LgxRealAssignerControlViewModel Fader { get; }
        private LgxSwitchLedAssignerControlViewModel Stereo { get; }

        /// <summary>
        /// Binding follows the constructor order. Leaf controls take the strip's scope unchanged,
        /// while the meter, aux and Line_3_4 sections take scope.AppendName, so their members are
        /// named one level deeper.
        /// </summary>
        public void LoadInScope(ControlIdBuilder scope)
        {
            SourceValid.BuildAssignerControl(scope, nameof(SourceValid));
            PathName.BuildAssignerControl(scope, nameof(PathName));
            MeterSection.LoadInScope(scope.AppendName(nameof(MeterSection)));
            HPA.LoadInScope(scope.AppendName(nameof(HPA)));
            HPB.LoadInScope(scope.AppendName(nameof(HPB)));
            Line_3_4.LoadInScope(scope.AppendName(nameof(Line_3_4)));
            ScribbleStrip.BuildAssignerControl(scope, nameof(ScribbleStrip));
            Solo.BuildAssignerControl(scope, nameof(Solo));
            Cut.BuildAssignerControl(scope, nameof(Cut));
            Talkback.BuildAssignerControl(scope, nameof(Talkback));
            LeftPan.BuildAssignerControl(scope, nameof(LeftPan));
            RightPan.BuildAssignerControl(scope, nameof(RightPan));
            MonoPan.BuildAssignerControl(scope, nameof(MonoPan));
            Fader.BuildAssignerControl(scope, nameof(Fader));
            Stereo.BuildAssignerControl(scope, nameof(Stereo));
        }
    }
}
