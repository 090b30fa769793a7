/*
 * Sets up the view model for one plugin instance as a fixed set of fourteen child controls:
 * switch/LED, real, integer and string assigner controls, plus a gain-reduction meter
 * configuration. The constructor creates each child, stores it in a get-only property and
 * registers it with the base view model under that property's name. LoadInScope then builds the
 * same children against a caller-supplied ControlIdBuilder, using the same names. It relies on the
 * constructor having run first, because every property it reads is assigned there.
 */
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.LgxViewModel;
using PRIRORA.TalbeVik;

namespace PRIRORA.ControlRoomCore.ViewModels.PluginMixer
{
    /// <summary>
    /// Exposes every child only through get-only properties, so the instances registered in the
    /// constructor are the only ones LoadInScope ever builds.
    /// </summary>
    public class NativeBusCompPluginViewModel : PluginViewModel
    {
        /// <summary>
        /// Switch/LED-style controls here, MixLock and CompBypass; the real-valued controls use a
        /// separate assigner type.
        /// </summary>
        public LgxSwitchLedAssignerControlViewModel UseExternalKey { get; }    
        public LgxRealAssignerControlViewModel Threshold { get; }
        public LgxRealAssignerControlViewModel MakeupGain { get; }
        public LgxRealAssignerControlViewModel Attack { get; }
        public LgxRealAssignerControlViewModel Release { get; }
        public LgxRealAssignerControlViewModel Ratio { get; }
        public LgxRealAssignerControlViewModel SidechainHPF { get; }
        public LgxRealAssignerControlViewModel DryWetMix { get; }
        public LgxSwitchLedAssignerControlViewModel MixLock { get; }
        public LgxSwitchLedAssignerControlViewModel CompBypass { get; }

        /// <summary>
        /// HostTrackIndex and MeterDataSlot both use the integer assigner type; HostTrackName uses
        /// the string one.
        /// </summary>
        public LgxIntAssignerControlViewModel HostTrackIndex { get; }

        public LgxStringAssignerControlViewModel HostTrackName { get; }

        public LgxIntAssignerControlViewModel MeterDataSlot { get; }


        /// <summary>
        /// Parameterized by BusCompMeterType, which sets the kind of meter this configuration
        /// covers.
        /// </summary>
        public MeterConfigurationViewModel<BusCompMeterType> GainReductionMeterConfiguration { get; }


        /// <summary>
        /// The base class is given AssignerRegularity.PerNativeBusCompPlugin; the child registrations that follow
        /// run after the base constructor has finished.
        /// </summary>
        public NativeBusCompPluginViewModel() : base(AssignerRegularity.PerNativeBusCompPlugin)
        {
            // Assigning inside the call sets the property and registers that same instance in one
            // step, and nameof keeps the registered name in step with the property name if it is
            // renamed.
            this.AddChildViewModel(UseExternalKey = new LgxSwitchLedAssignerControlViewModel(), nameof(UseExternalKey));
            this.AddChildViewModel(Threshold = new LgxRealAssignerControlViewModel(), nameof(Threshold));
            this.AddChildViewModel(MakeupGain = new LgxRealAssignerControlViewModel(), nameof(MakeupGain));
            this.AddChildViewModel(Attack = new LgxRealAssignerControlViewModel(), nameof(Attack));
            this.AddChildViewModel(Release = new LgxRealAssignerControlViewModel(), nameof(Release));
            this.AddChildViewModel(Ratio = new LgxRealAssignerControlViewModel(), nameof(Ratio));
            this.AddChildViewModel(SidechainHPF = new LgxRealAssignerControlViewModel(), nameof(SidechainHPF));
            this.AddChildViewModel(DryWetMix = new LgxRealAssignerControlViewModel(), nameof(DryWetMix));
            this.AddChildViewModel(MixLock = new LgxSwitchLedAssignerControlViewModel(), nameof(MixLock));
            this.AddChildViewModel(CompBypass = new LgxSwitchLedAssignerControlViewModel(), nameof(CompBypass));
            this.AddChildViewModel(HostTrackIndex = new LgxIntAssignerControlViewModel(), nameof(HostTrackIndex));
            this.AddChildViewModel(HostTrackName = new LgxStringAssignerControlViewModel(), nameof(HostTrackName));
            this.AddChildViewModel(MeterDataSlot = new LgxIntAssignerControlViewModel(), nameof(MeterDataSlot));
            // This child carries two names: the "GainReductionMeter" string passed to its own
            // constructor, and the property name used to register it here.
            this.AddChildViewModel(GainReductionMeterConfiguration = new MeterConfigurationViewModel<BusCompMeterType>("GainReductionMeter"), nameof(GainReductionMeterConfiguration));
        }

        /// <summary>
        /// Each child is built in the same order and under the same name it was registered with.
        /// </summary>
        public override void LoadInScope(ControlIdBuilder scope)
        {
            UseExternalKey.BuildAssignerControl(scope, nameof(UseExternalKey));
            Threshold.BuildAssignerControl(scope, nameof(Threshold));
            MakeupGain.BuildAssignerControl(scope, nameof(MakeupGain));
            Attack.BuildAssignerControl(scope, nameof(Attack));
            Release.BuildAssignerControl(scope, nameof(Release));
            Ratio.BuildAssignerControl(scope, nameof(Ratio));
            SidechainHPF.BuildAssignerControl(scope, nameof(SidechainHPF));
            DryWetMix.BuildAssignerControl(scope, nameof(DryWetMix));
            MixLock.BuildAssignerControl(scope, nameof(MixLock));
            CompBypass.BuildAssignerControl(scope, nameof(CompBypass));
            HostTrackIndex.BuildAssignerControl(scope, nameof(HostTrackIndex));
            HostTrackName.BuildAssignerControl(scope, nameof(HostTrackName));
            MeterDataSlot.BuildAssignerControl(scope, nameof(MeterDataSlot));
            // The meter configuration is built under its property name, not under the
            // "GainReductionMeter" string it was constructed with.
            GainReductionMeterConfiguration.BuildAssignerControl(scope, nameof(GainReductionMeterConfiguration));
        }

    }
}
