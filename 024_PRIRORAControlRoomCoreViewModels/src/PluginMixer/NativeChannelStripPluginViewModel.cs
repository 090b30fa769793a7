/*
 * Builds a view model that exposes a native channel strip plugin as a flat set of named controls:
 * switches, real-valued knobs, an enum routing selector, integer and string fields, and six meter
 * configurations. The constructor creates each control and passes it to AddChildViewModel with a
 * name. LoadInScope later calls BuildAssignerControl on the same instances with the same names
 * against a ControlIdBuilder scope. The two methods therefore repeat one list, and any member
 * added, removed or renamed must be changed in both, with the same name in each. The properties
 * are assigned only in the constructor, so they are already set whenever LoadInScope runs on a
 * constructed instance.
 */
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using static PRIRORA.LgxViewModel.LgxAssignerControlBuilderViewModel;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.ViewModels.PluginMixer
{
    /// <summary>
    /// Adds no behaviour of its own beyond the constructor and the LoadInScope override, and holds
    /// no state other than the control properties listed below.
    /// </summary>
    public class NativeChannelStripPluginViewModel : PluginViewModel
    {
        /// <summary>
        /// Switch-type controls use LgxSwitchLedAssignerControlViewModel; the groups that follow
        /// are separated by blank lines in the same order that both the constructor and LoadInScope
        /// use.
        /// </summary>
        public LgxSwitchLedAssignerControlViewModel IsSelected { get; }
        public LgxSwitchLedAssignerControlViewModel Bypass { get; }
        public LgxSwitchLedAssignerControlViewModel UseExternalKey { get; }

        /// <summary>
        /// The only enum-typed control, constrained to ChannelStripRoutingType values through its
        /// generic argument.
        /// </summary>
        public LgxEnumAssignerControlViewModel<ChannelStripRoutingType> Routing { get; }
        /// <summary>
        /// The only control whose registered name differs from its property name: both the
        /// constructor and LoadInScope use the literal "Next.ScrollRouting" instead of
        /// nameof(NextScrollRouting).
        /// </summary>
        public LgxSwitchLedAssignerControlViewModel NextScrollRouting { get; }
        public LgxRealAssignerControlViewModel InputTrim { get; }
        public LgxSwitchLedAssignerControlViewModel PhaseInvert { get; }

        /// <summary>
        /// Filter and EQ settings: continuous values use LgxRealAssignerControlViewModel, on/off
        /// states use the switch type.
        /// </summary>
        public LgxRealAssignerControlViewModel LowPassFreq { get; }
        public LgxRealAssignerControlViewModel HighPassFreq { get; }
        public LgxSwitchLedAssignerControlViewModel EqIn { get; }
        public LgxSwitchLedAssignerControlViewModel EqE { get; }

        /// <summary>
        /// The low and high bands each have a bell switch, a frequency and a gain, while the two
        /// mid bands have a frequency, a gain and a Q but no bell switch.
        /// </summary>
        public LgxSwitchLedAssignerControlViewModel LowEqBell { get; }
        public LgxRealAssignerControlViewModel LowEqFreq { get; }
        public LgxRealAssignerControlViewModel LowEqGain { get; }
        public LgxRealAssignerControlViewModel LowMidEqFreq { get; }
        public LgxRealAssignerControlViewModel LowMidEqGain { get; }
        public LgxRealAssignerControlViewModel LowMidEqQ { get; }
        public LgxRealAssignerControlViewModel HighMidEqFreq { get; }
        public LgxRealAssignerControlViewModel HighMidEqGain { get; }
        public LgxRealAssignerControlViewModel HighMidEqQ { get; }
        public LgxSwitchLedAssignerControlViewModel HighEqBell { get; }
        public LgxRealAssignerControlViewModel HighEqFreq { get; }
        public LgxRealAssignerControlViewModel HighEqGain { get; }

        /// <summary>
        /// A single switch placed ahead of the compressor and gate groups, kept apart from both of
        /// them.
        /// </summary>
        public LgxSwitchLedAssignerControlViewModel DynamicsIn { get; }

        /// <summary>
        /// Compressor settings: two switches followed by three real-valued parameters.
        /// </summary>
        public LgxSwitchLedAssignerControlViewModel CompPeak { get; }
        public LgxSwitchLedAssignerControlViewModel CompFastAttack { get; }
        public LgxRealAssignerControlViewModel CompRatio { get; }
        public LgxRealAssignerControlViewModel CompThreshold { get; }
        public LgxRealAssignerControlViewModel CompRelease { get; }

        /// <summary>
        /// Gate settings: two switches followed by four real-valued parameters, one more than the
        /// compressor group because of GateRange.
        /// </summary>
        public LgxSwitchLedAssignerControlViewModel GateExpander { get; }
        public LgxSwitchLedAssignerControlViewModel GateFastAttack { get; }
        public LgxRealAssignerControlViewModel GateHold { get; }
        public LgxRealAssignerControlViewModel GateThreshold { get; }
        public LgxRealAssignerControlViewModel GateRange { get; }
        public LgxRealAssignerControlViewModel GateRelease { get; }

        /// <summary>
        /// Switches for signal-path ordering and sidechain options, all the same switch type.
        /// </summary>
        public LgxSwitchLedAssignerControlViewModel FiltersToInput { get; }
        public LgxSwitchLedAssignerControlViewModel DynamicsPreEq { get; }
        public LgxSwitchLedAssignerControlViewModel FiltersToSidechain { get; }
        public LgxSwitchLedAssignerControlViewModel EqToSidechain { get; }
        public LgxSwitchLedAssignerControlViewModel SidechainListen { get; }

        /// <summary>
        /// Output stage: one real-valued trim followed by five switches.
        /// </summary>
        public LgxRealAssignerControlViewModel OutputTrim { get; }
        public LgxSwitchLedAssignerControlViewModel Cut { get; }
        public LgxSwitchLedAssignerControlViewModel ExternalCut { get; }
        public LgxSwitchLedAssignerControlViewModel Solo { get; }
        public LgxSwitchLedAssignerControlViewModel SoloSafe { get; }
        public LgxSwitchLedAssignerControlViewModel SoloClear { get; }

        /// <summary>
        /// The only integer and string controls in the class; HostTrackIndex and MeterDataSlot use
        /// the int type and HostTrackName uses the string type.
        /// </summary>
        public LgxIntAssignerControlViewModel HostTrackIndex { get; }
        public LgxStringAssignerControlViewModel HostTrackName { get; }
        public LgxIntAssignerControlViewModel MeterDataSlot { get; }

        /// <summary>
        /// Six meter configurations, all typed by ChannelStripMeterType; each one gets a
        /// constructor string as well as a registration name.
        /// </summary>
        public MeterConfigurationViewModel<ChannelStripMeterType> InputMeterConfiguration { get; }
        public MeterConfigurationViewModel<ChannelStripMeterType> InputRmsMeterConfiguration { get; }
        public MeterConfigurationViewModel<ChannelStripMeterType> OutputMeterConfiguration { get; }
        public MeterConfigurationViewModel<ChannelStripMeterType> OutputRmsMeterConfiguration { get; }
        public MeterConfigurationViewModel<ChannelStripMeterType> CompGainMeterConfiguration { get; }
        public MeterConfigurationViewModel<ChannelStripMeterType> GateGainMeterConfiguration { get; }

        /// <summary>
        /// Every control and meter configuration is created exactly once here and stored in a
        /// get-only property. The instances therefore never change for the life of the view model,
        /// and bindings can hold onto them. AssignerRegularity.PerNativeChannelStripPlugin is passed to the
        /// base class; the members below are the set exposed for that value.
        /// </summary>
        public NativeChannelStripPluginViewModel() : base(AssignerRegularity.PerNativeChannelStripPlugin)
        {
            // The property is assigned inside the argument, so AddChildViewModel receives exactly
            // the instance the property returns afterwards, and LoadInScope later operates on that
            // same instance.
            AddChildViewModel(IsSelected = new LgxSwitchLedAssignerControlViewModel(), nameof(IsSelected));
            AddChildViewModel(Bypass = new LgxSwitchLedAssignerControlViewModel(), nameof(Bypass));
            AddChildViewModel(UseExternalKey = new LgxSwitchLedAssignerControlViewModel(), nameof(UseExternalKey));
            // Routing is registered under its property name like the other controls; only its type
            // argument sets it apart.
            AddChildViewModel(Routing = new LgxEnumAssignerControlViewModel<ChannelStripRoutingType>(), nameof(Routing));
            // This literal must stay identical to the one in LoadInScope; if only one of them
            // changes, registration and building use different names for the same control.
            AddChildViewModel(NextScrollRouting = new LgxSwitchLedAssignerControlViewModel(), "Next.ScrollRouting");
            AddChildViewModel(InputTrim = new LgxRealAssignerControlViewModel(), nameof(InputTrim));
            AddChildViewModel(PhaseInvert = new LgxSwitchLedAssignerControlViewModel(), nameof(PhaseInvert));

            // The filter and EQ group follows the same pattern as the input group: create, assign,
            // register under nameof.
            AddChildViewModel(LowPassFreq = new LgxRealAssignerControlViewModel(), nameof(LowPassFreq));
            AddChildViewModel(HighPassFreq = new LgxRealAssignerControlViewModel(), nameof(HighPassFreq));
            AddChildViewModel(EqIn = new LgxSwitchLedAssignerControlViewModel(), nameof(EqIn));
            AddChildViewModel(EqE = new LgxSwitchLedAssignerControlViewModel(), nameof(EqE));

            // Registration order within the EQ block matches the property declarations and the
            // build order in LoadInScope, which makes it easy to check the three lists against
            // each other.
            AddChildViewModel(LowEqBell = new LgxSwitchLedAssignerControlViewModel(), nameof(LowEqBell));
            AddChildViewModel(LowEqFreq = new LgxRealAssignerControlViewModel(), nameof(LowEqFreq));
            AddChildViewModel(LowEqGain = new LgxRealAssignerControlViewModel(), nameof(LowEqGain));
            AddChildViewModel(LowMidEqFreq = new LgxRealAssignerControlViewModel(), nameof(LowMidEqFreq));
            AddChildViewModel(LowMidEqGain = new LgxRealAssignerControlViewModel(), nameof(LowMidEqGain));
            AddChildViewModel(LowMidEqQ = new LgxRealAssignerControlViewModel(), nameof(LowMidEqQ));
            AddChildViewModel(HighMidEqFreq = new LgxRealAssignerControlViewModel(), nameof(HighMidEqFreq));
            AddChildViewModel(HighMidEqGain = new LgxRealAssignerControlViewModel(), nameof(HighMidEqGain));
            AddChildViewModel(HighMidEqQ = new LgxRealAssignerControlViewModel(), nameof(HighMidEqQ));
            AddChildViewModel(HighEqBell = new LgxSwitchLedAssignerControlViewModel(), nameof(HighEqBell));
            AddChildViewModel(HighEqFreq = new LgxRealAssignerControlViewModel(), nameof(HighEqFreq));
            AddChildViewModel(HighEqGain = new LgxRealAssignerControlViewModel(), nameof(HighEqGain));

            // DynamicsIn is registered on its own, between the EQ block and the compressor block,
            // matching its position in the property list.
            AddChildViewModel(DynamicsIn = new LgxSwitchLedAssignerControlViewModel(), nameof(DynamicsIn));

            // Compressor controls are registered next, then gate controls, keeping the same
            // grouping as the declarations.
            AddChildViewModel(CompPeak = new LgxSwitchLedAssignerControlViewModel(), nameof(CompPeak));
            AddChildViewModel(CompFastAttack = new LgxSwitchLedAssignerControlViewModel(), nameof(CompFastAttack));
            AddChildViewModel(CompRatio = new LgxRealAssignerControlViewModel(), nameof(CompRatio));
            AddChildViewModel(CompThreshold = new LgxRealAssignerControlViewModel(), nameof(CompThreshold));
            AddChildViewModel(CompRelease = new LgxRealAssignerControlViewModel(), nameof(CompRelease));

            AddChildViewModel(GateExpander = new LgxSwitchLedAssignerControlViewModel(), nameof(GateExpander));
            AddChildViewModel(GateFastAttack = new LgxSwitchLedAssignerControlViewModel(), nameof(GateFastAttack));
            AddChildViewModel(GateHold = new LgxRealAssignerControlViewModel(), nameof(GateHold));
            AddChildViewModel(GateThreshold = new LgxRealAssignerControlViewModel(), nameof(GateThreshold));
            AddChildViewModel(GateRange = new LgxRealAssignerControlViewModel(), nameof(GateRange));
            AddChildViewModel(GateRelease = new LgxRealAssignerControlViewModel(), nameof(GateRelease));
            
            // Routing and sidechain switches are registered after the gate group and before the
            // output stage.
            AddChildViewModel(FiltersToInput = new LgxSwitchLedAssignerControlViewModel(), nameof(FiltersToInput));
            AddChildViewModel(DynamicsPreEq = new LgxSwitchLedAssignerControlViewModel(), nameof(DynamicsPreEq));
            AddChildViewModel(FiltersToSidechain = new LgxSwitchLedAssignerControlViewModel(), nameof(FiltersToSidechain));
            AddChildViewModel(EqToSidechain = new LgxSwitchLedAssignerControlViewModel(), nameof(EqToSidechain));
            AddChildViewModel(SidechainListen = new LgxSwitchLedAssignerControlViewModel(), nameof(SidechainListen));

            // Output stage controls: the output trim followed by the cut and solo switches.
            AddChildViewModel(OutputTrim = new LgxRealAssignerControlViewModel(), nameof(OutputTrim));
            AddChildViewModel(Cut = new LgxSwitchLedAssignerControlViewModel(), nameof(Cut));
            AddChildViewModel(ExternalCut = new LgxSwitchLedAssignerControlViewModel(), nameof(ExternalCut));
            AddChildViewModel(Solo = new LgxSwitchLedAssignerControlViewModel(), nameof(Solo));
            AddChildViewModel(SoloSafe = new LgxSwitchLedAssignerControlViewModel(), nameof(SoloSafe));
            AddChildViewModel(SoloClear = new LgxSwitchLedAssignerControlViewModel(), nameof(SoloClear));

            // The int and string controls are constructed with no arguments, the same as every
            // other control except the meter configurations.
            AddChildViewModel(HostTrackIndex = new LgxIntAssignerControlViewModel(), nameof(HostTrackIndex));
            AddChildViewModel(HostTrackName = new LgxStringAssignerControlViewModel(), nameof(HostTrackName));
            AddChildViewModel(MeterDataSlot = new LgxIntAssignerControlViewModel(), nameof(MeterDataSlot));

            // Each meter configuration receives a constructor string equal to its property name
            // without the trailing "Configuration" (for example "InputMeter" for
            // InputMeterConfiguration), yet it is registered under the full property name through
            // nameof.
            AddChildViewModel(InputMeterConfiguration = new MeterConfigurationViewModel<ChannelStripMeterType>("InputMeter"), nameof(InputMeterConfiguration));
            AddChildViewModel(InputRmsMeterConfiguration = new MeterConfigurationViewModel<ChannelStripMeterType>("InputRmsMeter"), nameof(InputRmsMeterConfiguration));
            AddChildViewModel(OutputMeterConfiguration = new MeterConfigurationViewModel<ChannelStripMeterType>("OutputMeter"), nameof(OutputMeterConfiguration));
            AddChildViewModel(OutputRmsMeterConfiguration = new MeterConfigurationViewModel<ChannelStripMeterType>("OutputRmsMeter"), nameof(OutputRmsMeterConfiguration));
            AddChildViewModel(CompGainMeterConfiguration = new MeterConfigurationViewModel<ChannelStripMeterType>("CompGainMeter"), nameof(CompGainMeterConfiguration));
            AddChildViewModel(GateGainMeterConfiguration = new MeterConfigurationViewModel<ChannelStripMeterType>("GateGainMeter"), nameof(GateGainMeterConfiguration));
        }

        /// <summary>
        /// Builds every child control inside the supplied scope by calling BuildAssignerControl on
        /// each property, using the same name that was given to AddChildViewModel in the
        /// constructor. It relies on the constructor having assigned every property. A control that
        /// is registered in the constructor but left out here never has BuildAssignerControl called
        /// for it by this method.
        /// </summary>
        public override void LoadInScope(ControlIdBuilder scope)
        {
            // Build calls follow the same order and grouping as the constructor registrations, so
            // each line here pairs with one registration line.
            IsSelected.BuildAssignerControl(scope, nameof(IsSelected));
            Bypass.BuildAssignerControl(scope, nameof(Bypass));
            UseExternalKey.BuildAssignerControl(scope, nameof(UseExternalKey));
            Routing.BuildAssignerControl(scope, nameof(Routing));
            // Uses the same "Next.ScrollRouting" literal as the constructor so that the build name
            // and the registration name stay equal.
            NextScrollRouting.BuildAssignerControl(scope, "Next.ScrollRouting");
            InputTrim.BuildAssignerControl(scope, nameof(InputTrim));
            PhaseInvert.BuildAssignerControl(scope, nameof(PhaseInvert));

            // The filter, EQ, dynamics and routing groups below repeat the create-order one to
            // one, each using nameof of its property.
            LowPassFreq.BuildAssignerControl(scope, nameof(LowPassFreq));
            HighPassFreq.BuildAssignerControl(scope, nameof(HighPassFreq));
            EqIn.BuildAssignerControl(scope, nameof(EqIn));
            EqE.BuildAssignerControl(scope, nameof(EqE));

            LowEqBell.BuildAssignerControl(scope, nameof(LowEqBell));
            LowEqFreq.BuildAssignerControl(scope, nameof(LowEqFreq));
            LowEqGain.BuildAssignerControl(scope, nameof(LowEqGain));
            LowMidEqFreq.BuildAssignerControl(scope, nameof(LowMidEqFreq));
            LowMidEqGain.BuildAssignerControl(scope, nameof(LowMidEqGain));
            LowMidEqQ.BuildAssignerControl(scope, nameof(LowMidEqQ));
            HighMidEqFreq.BuildAssignerControl(scope, nameof(HighMidEqFreq));
            HighMidEqGain.BuildAssignerControl(scope, nameof(HighMidEqGain));
            HighMidEqQ.BuildAssignerControl(scope, nameof(HighMidEqQ));
            HighEqBell.BuildAssignerControl(scope, nameof(HighEqBell));
            HighEqFreq.BuildAssignerControl(scope, nameof(HighEqFreq));
            HighEqGain.BuildAssignerControl(scope, nameof(HighEqGain));

            // DynamicsIn is built on its own between the EQ and compressor groups, as it was
            // registered.
            DynamicsIn.BuildAssignerControl(scope, nameof(DynamicsIn));

            CompPeak.BuildAssignerControl(scope, nameof(CompPeak));
            CompFastAttack.BuildAssignerControl(scope, nameof(CompFastAttack));
            CompRatio.BuildAssignerControl(scope, nameof(CompRatio));
            CompThreshold.BuildAssignerControl(scope, nameof(CompThreshold));
            CompRelease.BuildAssignerControl(scope, nameof(CompRelease));

            GateExpander.BuildAssignerControl(scope, nameof(GateExpander));
            GateFastAttack.BuildAssignerControl(scope, nameof(GateFastAttack));
            GateHold.BuildAssignerControl(scope, nameof(GateHold));
            GateThreshold.BuildAssignerControl(scope, nameof(GateThreshold));
            GateRange.BuildAssignerControl(scope, nameof(GateRange));
            GateRelease.BuildAssignerControl(scope, nameof(GateRelease));
            
            FiltersToInput.BuildAssignerControl(scope, nameof(FiltersToInput));
            DynamicsPreEq.BuildAssignerControl(scope, nameof(DynamicsPreEq));
            FiltersToSidechain.BuildAssignerControl(scope, nameof(FiltersToSidechain));
            EqToSidechain.BuildAssignerControl(scope, nameof(EqToSidechain));
            SidechainListen.BuildAssignerControl(scope, nameof(SidechainListen));

            // The output stage is built after the sidechain switches, matching the constructor
            // order.
            OutputTrim.BuildAssignerControl(scope, nameof(OutputTrim));
            Cut.BuildAssignerControl(scope, nameof(Cut));
            ExternalCut.BuildAssignerControl(scope, nameof(ExternalCut));
            Solo.BuildAssignerControl(scope, nameof(Solo));
            SoloSafe.BuildAssignerControl(scope, nameof(SoloSafe));
            SoloClear.BuildAssignerControl(scope, nameof(SoloClear));

            // The int and string controls are built with their property names, like the switch and
            // real controls.
            HostTrackIndex.BuildAssignerControl(scope, nameof(HostTrackIndex));
            HostTrackName.BuildAssignerControl(scope, nameof(HostTrackName));
            MeterDataSlot.BuildAssignerControl(scope, nameof(MeterDataSlot));

            // Meter configurations are built under their full property names, as in registration,
            // not under the shorter strings passed to their constructors.
            InputMeterConfiguration.BuildAssignerControl(scope, nameof(InputMeterConfiguration));
            InputRmsMeterConfiguration.BuildAssignerControl(scope, nameof(InputRmsMeterConfiguration));
            OutputMeterConfiguration.BuildAssignerControl(scope, nameof(OutputMeterConfiguration));
            OutputRmsMeterConfiguration.BuildAssignerControl(scope, nameof(OutputRmsMeterConfiguration));
            CompGainMeterConfiguration.BuildAssignerControl(scope, nameof(CompGainMeterConfiguration));
            GateGainMeterConfiguration.BuildAssignerControl(scope, nameof(GateGainMeterConfiguration));
        }
    }
}
