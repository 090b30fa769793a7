/*
 * Gathers a PRIRORA12 settings panel into one child view model. It holds selectable item lists for
 * sample rate and clock source, a bool for clock source validity, and enum controls for loopback
 * source and for the Hpa and Hpb gain modes. Switch/LED controls cover the peak hold options and
 * the Hpa/Hpb mono and stereo options. The constructor registers each control under its property
 * name, and LoadInScope binds each one against the same scope, under the same name and in the same
 * order. The page calls LoadInScope with its own scope already extended by Settings, so these
 * controls are named beneath it.
 */
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.ViewModels.PRIRORA12
{
    public class Prirora12SettingsViewModel : LgxViewModel.LgxViewModel
    {
        public Prirora12SettingsViewModel()
        {
            // Unlike the other controls in this class, which take no arguments, the two selectable
            // item lists also receive their own name in their constructor.
            AddChildViewModel(SampleRate = new LgxSelectableItemListAssignerControlViewModel(nameof(SampleRate)), nameof(SampleRate));
            AddChildViewModel(IsClockSourceValid = new LgxBoolAssignerControlViewModel(), nameof(IsClockSourceValid));
            AddChildViewModel(ClockSource = new LgxSelectableItemListAssignerControlViewModel(nameof(ClockSource)), nameof(ClockSource));
            // The enum controls are typed by their enum, LoopbackSource or HeadphoneGainMode. The
            // property LoopbackSource shares its name with its enum type, and C# resolves which
            // one is meant from context.
            AddChildViewModel(LoopbackSource = new LgxEnumAssignerControlViewModel<LoopbackSource>(), nameof(LoopbackSource));

            // NoPeakHold, HoldThreeSeconds and HoldInfinite are three separate switches, and this
            // class does nothing to make them exclusive of each other.
            AddChildViewModel(NoPeakHold = new LgxSwitchLedAssignerControlViewModel(), nameof(NoPeakHold));
            AddChildViewModel(HoldThreeSeconds = new LgxSwitchLedAssignerControlViewModel(), nameof(HoldThreeSeconds));
            AddChildViewModel(HoldInfinite = new LgxSwitchLedAssignerControlViewModel(), nameof(HoldInfinite));
            // The Hpa and Hpb controls come in matched pairs with identical control types, and
            // they are told apart only by their names.
            AddChildViewModel(HpaUnbalancedWhenMono = new LgxSwitchLedAssignerControlViewModel(), nameof(HpaUnbalancedWhenMono));
            AddChildViewModel(HpbUnbalancedWhenMono = new LgxSwitchLedAssignerControlViewModel(), nameof(HpbUnbalancedWhenMono));
            AddChildViewModel(HpaStereo = new LgxSwitchLedAssignerControlViewModel(), nameof(HpaStereo));
            AddChildViewModel(HpbStereo = new LgxSwitchLedAssignerControlViewModel(), nameof(HpbStereo));

            AddChildViewModel(HpaGainMode = new LgxEnumAssignerControlViewModel<HeadphoneGainMode>(), nameof(HpaGainMode));
            AddChildViewModel(HpbGainMode = new LgxEnumAssignerControlViewModel<HeadphoneGainMode>(), nameof(HpbGainMode));
        }

        public LgxSelectableItemListAssignerControlViewModel SampleRate { get; }

        public LgxBoolAssignerControlViewModel IsClockSourceValid { get; }

        public LgxSelectableItemListAssignerControlViewModel ClockSource { get; }

        public LgxEnumAssignerControlViewModel<LoopbackSource> LoopbackSource { get; }

        public LgxSwitchLedAssignerControlViewModel NoPeakHold { get; }

        public LgxSwitchLedAssignerControlViewModel HoldThreeSeconds { get; }

        public LgxSwitchLedAssignerControlViewModel HoldInfinite { get; }

        public LgxSwitchLedAssignerControlViewModel HpaUnbalancedWhenMono { get; }

        public LgxSwitchLedAssignerControlViewModel HpbUnbalancedWhenMono { get; }

        public LgxSwitchLedAssignerControlViewModel HpaStereo { get; }

        public LgxSwitchLedAssignerControlViewModel HpbStereo { get; }

        public LgxEnumAssignerControlViewModel<HeadphoneGainMode> HpaGainMode { get; }

        public LgxEnumAssignerControlViewModel<HeadphoneGainMode> HpbGainMode { get; }

        /// <summary>
        /// Every child here is a leaf control, so each one is bound against the unchanged scope and
        /// none gets an appended scope.
        /// </summary>
        public void LoadInScope(ControlIdBuilder scope)
        {
            SampleRate.BuildAssignerControl(scope, nameof(SampleRate));
            IsClockSourceValid.BuildAssignerControl(scope, nameof(IsClockSourceValid));
            ClockSource.BuildAssignerControl(scope, nameof(ClockSource));
            LoopbackSource.BuildAssignerControl(scope, nameof(LoopbackSource));

            NoPeakHold.BuildAssignerControl(scope, nameof(NoPeakHold));
            HoldThreeSeconds.BuildAssignerControl(scope, nameof(HoldThreeSeconds));
            HoldInfinite.BuildAssignerControl(scope, nameof(HoldInfinite));
            HpaUnbalancedWhenMono.BuildAssignerControl(scope, nameof(HpaUnbalancedWhenMono));
            HpbUnbalancedWhenMono.BuildAssignerControl(scope, nameof(HpbUnbalancedWhenMono));
            HpaStereo.BuildAssignerControl(scope, nameof(HpaStereo));
            HpbStereo.BuildAssignerControl(scope, nameof(HpbStereo));

            HpaGainMode.BuildAssignerControl(scope, nameof(HpaGainMode));
            HpbGainMode.BuildAssignerControl(scope, nameof(HpbGainMode));
        }
    }
}
