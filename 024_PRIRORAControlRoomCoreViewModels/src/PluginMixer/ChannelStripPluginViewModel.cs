/*
 * Builds a view model for one channel-strip plugin instance: it creates one child control per
 * plugin parameter, registers each under a fixed name, and later binds each to a control id inside
 * a scope. The constructor creates and registers the children, and LoadInScope binds every child
 * to the same name under the given scope, then creates two event controls. One event control
 * reports plugin info whenever its display changes, and the handler keeps the latest value. The
 * "SetAsUf1SelectedPlugin" action sends that stored value through the other event control, so it
 * does nothing useful until LoadInScope has run.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.ViewModels.PluginMixer
{
    /// <summary>
    /// Adds channel-strip parameters, meters, DAW sends and one action to the members it inherits
    /// from PluginViewModel. Every public control property is set once in the constructor and never
    /// replaced, so views can keep references to them. To add a parameter, declare the property,
    /// register it in the constructor, and build it in LoadInScope with the same name; if the names
    /// differ, the child and its bound control id will not match.
    /// </summary>
    public class ChannelStripPluginViewModel : PluginViewModel
    {
        /// <summary>
        /// Switch-with-LED control, the type used for most on/off parameters here, such as bypass,
        /// the EQ and dynamics stage toggles, solo and undo/redo.
        /// </summary>
        public LgxSwitchLedAssignerControlViewModel IsSelected { get; }
        /// <summary>
        /// Unlike IsSelected, this uses the LED-only control type rather than the switch-with-LED
        /// type.
        /// </summary>
        public LgxLedAssignerControlViewModel IsTrackSelected { get; }
        public LgxSwitchLedAssignerControlViewModel Bypass { get; }
        public LgxSwitchLedAssignerControlViewModel UseExternalKey { get; }
        /// <summary>
        /// Enum-typed control whose values come from ChannelStripRoutingType; EqColour and
        /// WidthMode use the same generic control with their own enums.
        /// </summary>
        public LgxEnumAssignerControlViewModel<ChannelStripRoutingType> Routing { get; }
        public LgxSwitchLedAssignerControlViewModel NextScrollRouting { get; }
        public LgxRealAssignerControlViewModel InputTrim { get; }
        public LgxSwitchLedAssignerControlViewModel PhaseInvert { get; }
        public LgxRealAssignerControlViewModel LowPassFreq { get; }
        public LgxRealAssignerControlViewModel HighPassFreq { get; }
        public LgxSwitchLedAssignerControlViewModel EqIn { get; }
        public LgxSwitchLedAssignerControlViewModel EqE { get; }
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
        public LgxSwitchLedAssignerControlViewModel DynamicsIn { get; }
        public LgxSwitchLedAssignerControlViewModel CompPeak { get; }
        public LgxSwitchLedAssignerControlViewModel CompFastAttack { get; }
        public LgxRealAssignerControlViewModel CompRatio { get; }
        public LgxRealAssignerControlViewModel CompThreshold { get; }
        public LgxRealAssignerControlViewModel CompRelease { get; }
        public LgxSwitchLedAssignerControlViewModel GateExpander { get; }
        public LgxSwitchLedAssignerControlViewModel GateFastAttack { get; }
        public LgxRealAssignerControlViewModel GateHold { get; }
        public LgxRealAssignerControlViewModel GateThreshold { get; }
        public LgxRealAssignerControlViewModel GateRange { get; }
        public LgxRealAssignerControlViewModel GateRelease { get; }
        public LgxSwitchLedAssignerControlViewModel FiltersToInput { get; }
        public LgxSwitchLedAssignerControlViewModel DynamicsPreEq { get; }
        public LgxSwitchLedAssignerControlViewModel FiltersToSidechain { get; }
        public LgxSwitchLedAssignerControlViewModel EqToSidechain { get; }
        public LgxSwitchLedAssignerControlViewModel SidechainListen { get; }
        public LgxRealAssignerControlViewModel OutputTrim { get; }
        public LgxSwitchLedAssignerControlViewModel Cut { get; }
        public LgxSwitchLedAssignerControlViewModel ExternalCut { get; }
        public LgxSwitchLedAssignerControlViewModel Solo { get; }
        public LgxSwitchLedAssignerControlViewModel SoloSafe { get; }
        public LgxSwitchLedAssignerControlViewModel SoloClear { get; }
        /// <summary>
        /// Host track index, name and colour are held as plain int and string controls, not
        /// switches or reals.
        /// </summary>
        public LgxIntAssignerControlViewModel HostTrackIndex { get; }
        public LgxStringAssignerControlViewModel HostTrackName { get; }
        public LgxRealAssignerControlViewModel Width { get; }
        public LgxRealAssignerControlViewModel Pan { get; }
        public LgxRealAssignerControlViewModel FaderLevel { get; }
        public LgxRealAssignerControlViewModel CompMix { get; }
        public LgxRealAssignerControlViewModel SaturationAmount { get; }
        public LgxSwitchLedAssignerControlViewModel SaturationIn { get; }
        public LgxEnumAssignerControlViewModel<Plugin4kEEqColour> EqColour { get; }
        public LgxSwitchLedAssignerControlViewModel StateASelected { get; }
        public LgxSwitchLedAssignerControlViewModel Undo { get; }
        public LgxSwitchLedAssignerControlViewModel Redo { get; }
        public LgxSwitchLedAssignerControlViewModel HighQuality { get; }
        public LgxSwitchLedAssignerControlViewModel FiltersIn { get; }
        /// <summary>
        /// Integer control registered and bound like the others; this class only creates it and
        /// never reads it.
        /// </summary>
        public LgxIntAssignerControlViewModel MeterDataSlot { get; }
        /// <summary>
        /// Six meter configurations share the ChannelStripMeterType parameter; each gets its own
        /// meter name in the constructor and a separate child and control name ending in
        /// "Configuration".
        /// </summary>
        public MeterConfigurationViewModel<ChannelStripMeterType> InputMeterConfiguration { get; }
        public MeterConfigurationViewModel<ChannelStripMeterType> InputRmsMeterConfiguration { get; }
        public MeterConfigurationViewModel<ChannelStripMeterType> OutputMeterConfiguration { get; }
        public MeterConfigurationViewModel<ChannelStripMeterType> OutputRmsMeterConfiguration { get; }
        public MeterConfigurationViewModel<ChannelStripMeterType> CompGainMeterConfiguration { get; }
        public MeterConfigurationViewModel<ChannelStripMeterType> GateGainMeterConfiguration { get; }
        public LgxIntAssignerControlViewModel HostTrackColour { get; }
        /// <summary>
        /// Holds exactly eight entries after construction, indexed from 0 while their names are
        /// numbered from 1.
        /// </summary>
        public List<LgxSwitchLedAssignerControlViewModel> DawSendOn { get; }
        /// <summary>
        /// Parallel to DawSendOn: the same count of eight, and the same 1-based naming with a
        /// "DawSendLevel" prefix.
        /// </summary>
        public List<LgxRealAssignerControlViewModel> DawSendLevel { get; }
        public LgxEnumAssignerControlViewModel<ChanStripsWidthMode> WidthMode { get; }
        public LgxRealAssignerControlViewModel WidthFreq { get; }
        public LgxSwitchLedAssignerControlViewModel CompAutoMakeUp { get; }
        public LgxRealAssignerControlViewModel CompAutoMakeUpCompensation { get; }
        
        /// <summary>
        /// The last control registered and bound before the event controls are created in
        /// LoadInScope.
        /// </summary>
        public LgxSwitchLedAssignerControlViewModel AnalogueVca { get; }

        /// <summary>
        /// Only creates and registers children here; no control ids exist yet, because those come
        /// from the scope passed to LoadInScope.
        /// </summary>
        public ChannelStripPluginViewModel()
        {
            // Each call assigns the property inside the argument list, so the property and the
            // registered child are the same instance. The string is the child's name and must
            // equal the name used for the same property in LoadInScope.
            AddChildViewModel(IsSelected = new LgxSwitchLedAssignerControlViewModel(), "IsSelected");
            AddChildViewModel(IsTrackSelected = new LgxLedAssignerControlViewModel(), "IsTrackSelected");
            AddChildViewModel(Bypass = new LgxSwitchLedAssignerControlViewModel(), "Bypass");
            AddChildViewModel(UseExternalKey = new LgxSwitchLedAssignerControlViewModel(), "UseExternalKey");
            AddChildViewModel(Routing = new LgxEnumAssignerControlViewModel<ChannelStripRoutingType>(), "Routing");
            // The registered name contains a dot, "Next.ScrollRouting", unlike the property name;
            // LoadInScope uses the same dotted name.
            AddChildViewModel(NextScrollRouting = new LgxSwitchLedAssignerControlViewModel(), "Next.ScrollRouting");
            // Every real-valued control in this class is built with the same constructor argument,
            // 5, including the DAW send levels.
            AddChildViewModel(
                InputTrim = new LgxRealAssignerControlViewModel(5),
                "InputTrim");
            AddChildViewModel(PhaseInvert = new LgxSwitchLedAssignerControlViewModel(), "PhaseInvert");
            AddChildViewModel(
                LowPassFreq = new LgxRealAssignerControlViewModel(5),
                "LowPassFreq");
            AddChildViewModel(
                HighPassFreq = new LgxRealAssignerControlViewModel(5),
                "HighPassFreq");
            AddChildViewModel(EqIn = new LgxSwitchLedAssignerControlViewModel(), "EqIn");
            AddChildViewModel(EqE = new LgxSwitchLedAssignerControlViewModel(), "EqE");
            AddChildViewModel(LowEqBell = new LgxSwitchLedAssignerControlViewModel(), "LowEqBell");
            AddChildViewModel(
                LowEqFreq = new LgxRealAssignerControlViewModel(5),
                "LowEqFreq");
            AddChildViewModel(
                LowEqGain = new LgxRealAssignerControlViewModel(5),
                "LowEqGain");
            AddChildViewModel(
                LowMidEqFreq = new LgxRealAssignerControlViewModel(5),
                "LowMidEqFreq");
            AddChildViewModel(
                LowMidEqGain = new LgxRealAssignerControlViewModel(5),
                "LowMidEqGain");
            AddChildViewModel(
                LowMidEqQ = new LgxRealAssignerControlViewModel(5),
                "LowMidEqQ");
            AddChildViewModel(
                HighMidEqFreq = new LgxRealAssignerControlViewModel(5),
                "HighMidEqFreq");
            AddChildViewModel(
                HighMidEqGain = new LgxRealAssignerControlViewModel(5),
                "HighMidEqGain");
            AddChildViewModel(
                HighMidEqQ = new LgxRealAssignerControlViewModel(5),
                "HighMidEqQ");
            AddChildViewModel(HighEqBell = new LgxSwitchLedAssignerControlViewModel(), "HighEqBell");
            AddChildViewModel(
                HighEqFreq = new LgxRealAssignerControlViewModel(5),
                "HighEqFreq");
            AddChildViewModel(
                HighEqGain = new LgxRealAssignerControlViewModel(5),
                "HighEqGain");
            AddChildViewModel(DynamicsIn = new LgxSwitchLedAssignerControlViewModel(), "DynamicsIn");
            AddChildViewModel(CompPeak = new LgxSwitchLedAssignerControlViewModel(), "CompPeak");
            AddChildViewModel(CompFastAttack = new LgxSwitchLedAssignerControlViewModel(), "CompFastAttack");
            AddChildViewModel(
                CompRatio = new LgxRealAssignerControlViewModel(5),
                "CompRatio");
            AddChildViewModel(
                CompThreshold = new LgxRealAssignerControlViewModel(5),
                "CompThreshold");
            AddChildViewModel(
                CompRelease = new LgxRealAssignerControlViewModel(5),
                "CompRelease");
            AddChildViewModel(GateExpander = new LgxSwitchLedAssignerControlViewModel(), "GateExpander");
            AddChildViewModel(GateFastAttack = new LgxSwitchLedAssignerControlViewModel(), "GateFastAttack");
            AddChildViewModel(
                GateHold = new LgxRealAssignerControlViewModel(5),
                "GateHold");
            AddChildViewModel(
                GateThreshold = new LgxRealAssignerControlViewModel(5),
                "GateThreshold");
            AddChildViewModel(
                GateRange = new LgxRealAssignerControlViewModel(5),
                "GateRange");
            AddChildViewModel(
                GateRelease = new LgxRealAssignerControlViewModel(5),
                "GateRelease");
            AddChildViewModel(FiltersToInput = new LgxSwitchLedAssignerControlViewModel(), "FiltersToInput");
            AddChildViewModel(DynamicsPreEq = new LgxSwitchLedAssignerControlViewModel(), "DynamicsPreEq");
            AddChildViewModel(FiltersToSidechain = new LgxSwitchLedAssignerControlViewModel(), "FiltersToSidechain");
            AddChildViewModel(EqToSidechain = new LgxSwitchLedAssignerControlViewModel(), "EqToSidechain");
            AddChildViewModel(SidechainListen = new LgxSwitchLedAssignerControlViewModel(), "SidechainListen");
            AddChildViewModel(
                OutputTrim = new LgxRealAssignerControlViewModel(5),
                "OutputTrim");
            AddChildViewModel(Cut = new LgxSwitchLedAssignerControlViewModel(), "Cut");
            AddChildViewModel(ExternalCut = new LgxSwitchLedAssignerControlViewModel(), "ExternalCut");
            AddChildViewModel(Solo = new LgxSwitchLedAssignerControlViewModel(), "Solo");
            AddChildViewModel(SoloSafe = new LgxSwitchLedAssignerControlViewModel(), "SoloSafe");
            AddChildViewModel(SoloClear = new LgxSwitchLedAssignerControlViewModel(), "SoloClear");
            AddChildViewModel(HostTrackIndex = new LgxIntAssignerControlViewModel(), "HostTrackIndex");
            AddChildViewModel(HostTrackName = new LgxStringAssignerControlViewModel(), "HostTrackName");
            AddChildViewModel(Width = new LgxRealAssignerControlViewModel(5), "Width");
            AddChildViewModel(Pan = new LgxRealAssignerControlViewModel(5), "Pan");
            AddChildViewModel(FaderLevel = new LgxRealAssignerControlViewModel(5), "FaderLevel");
            AddChildViewModel(CompMix = new LgxRealAssignerControlViewModel(5), "CompMix");
            AddChildViewModel(SaturationIn = new LgxSwitchLedAssignerControlViewModel(), "SaturationIn");
            AddChildViewModel(SaturationAmount = new LgxRealAssignerControlViewModel(5), "SaturationAmount");
            AddChildViewModel(EqColour = new LgxEnumAssignerControlViewModel<Plugin4kEEqColour>(), "EqColour");
            AddChildViewModel(StateASelected = new LgxSwitchLedAssignerControlViewModel(), "StateASelected");
            AddChildViewModel(Undo = new LgxSwitchLedAssignerControlViewModel(), "Undo");
            AddChildViewModel(Redo = new LgxSwitchLedAssignerControlViewModel(), "Redo");
            AddChildViewModel(HighQuality = new LgxSwitchLedAssignerControlViewModel(), "HighQuality");
            AddChildViewModel(FiltersIn = new LgxSwitchLedAssignerControlViewModel(), "FiltersIn");
            AddChildViewModel(MeterDataSlot = new LgxIntAssignerControlViewModel(), "MeterDataSlot");
            // The constructor argument "InputMeter" differs from the child name
            // "InputMeterConfiguration"; only the child name is repeated in LoadInScope.
            AddChildViewModel(InputMeterConfiguration = new MeterConfigurationViewModel<ChannelStripMeterType>("InputMeter"), "InputMeterConfiguration");
            AddChildViewModel(InputRmsMeterConfiguration = new MeterConfigurationViewModel<ChannelStripMeterType>("InputRmsMeter"), "InputRmsMeterConfiguration");
            AddChildViewModel(OutputMeterConfiguration = new MeterConfigurationViewModel<ChannelStripMeterType>("OutputMeter"), "OutputMeterConfiguration");
            AddChildViewModel(OutputRmsMeterConfiguration = new MeterConfigurationViewModel<ChannelStripMeterType>("OutputRmsMeter"), "OutputRmsMeterConfiguration");
            AddChildViewModel(CompGainMeterConfiguration = new MeterConfigurationViewModel<ChannelStripMeterType>("CompGainMeter"), "CompGainMeterConfiguration");
            AddChildViewModel(GateGainMeterConfiguration = new MeterConfigurationViewModel<ChannelStripMeterType>("GateGainMeter"), "GateGainMeterConfiguration");
            AddChildViewModel(HostTrackColour = new LgxIntAssignerControlViewModel(), "HostTrackColour");
            // Passing an eight-element array of nulls makes the list's Count 8 at once, so the
            // loop below can assign by index instead of calling Add.
            DawSendOn = new List<LgxSwitchLedAssignerControlViewModel>(new LgxSwitchLedAssignerControlViewModel[8]);
            // Replaces each null slot with a new control, so no entry is left null once the
            // constructor returns.
            for (int i = 0; i < DawSendOn.Count; i++)
            {
                // Names are 1-based: index 0 becomes "DawSendOn1" and index 7 becomes
                // "DawSendOn8".
                AddChildViewModel(DawSendOn[i] = new LgxSwitchLedAssignerControlViewModel(), "DawSendOn" + (i + 1));
            }
            // Same pattern as DawSendOn: eight null slots first, each filled in the loop that
            // follows.
            DawSendLevel = new List<LgxRealAssignerControlViewModel>(new LgxRealAssignerControlViewModel[8]);
            for (int i = 0; i < DawSendLevel.Count; i++)
            {
                // Index i is registered as "DawSendLevel" + (i + 1), so names run from
                // "DawSendLevel1" to "DawSendLevel8", matching the loop in LoadInScope.
                AddChildViewModel(DawSendLevel[i] = new LgxRealAssignerControlViewModel(5), "DawSendLevel" + (i + 1));
            }
            AddChildViewModel(WidthMode = new LgxEnumAssignerControlViewModel<ChanStripsWidthMode>(), "WidthMode");
            AddChildViewModel(
                WidthFreq = new LgxRealAssignerControlViewModel(5),
                "WidthFreq");
            AddChildViewModel(
                CompAutoMakeUp = new LgxSwitchLedAssignerControlViewModel(), "CompAutoMakeUp");
            AddChildViewModel(
                CompAutoMakeUpCompensation =
                    new LgxRealAssignerControlViewModel(5),
                "CompAutoMakeUpCompensation");
            AddChildViewModel(
                AnalogueVca = new LgxSwitchLedAssignerControlViewModel(), "AnalogueVca");
            // Registers the private method as a named action. It can be called before LoadInScope,
            // because the method guards against the setter not yet existing.
            AddAction(SetAsUf1SelectedPlugin, "SetAsUf1SelectedPlugin");
        }

        /// <summary>
        /// Null until LoadInScope runs; it carries the stored plugin info out when the action
        /// fires.
        /// </summary>
        private EventAssignerControl m_uf1selectedPluginSetter;
        /// <summary>
        /// Also created in LoadInScope; its DisplayChanged event is the only place m_curPluginInfo
        /// gets updated.
        /// </summary>
        private EventAssignerControl m_pluginRegularityRegularInfoCtrl;
        /// <summary>
        /// Starts as NotSet, so the action sends NotSet if it runs after binding but before the
        /// info control has raised any display change.
        /// </summary>
        private RegularityRegularValueEventArgs m_curPluginInfo = RegularityRegularValueEventArgs.NotSet;

        /// <summary>
        /// Binds the base members first, then every child in the order they were registered, then
        /// creates the two event controls. Each call builds new event controls from the given scope
        /// and replaces the earlier references.
        /// </summary>
        public override void LoadInScope(ControlIdBuilder scope)
        {
            // Runs before the children are bound so the inherited members get their ids from the
            // same scope.
            base.LoadInScope(scope);
            
            // Each name passed here must equal the one used in the constructor's AddChildViewModel
            // call for the same property.
            IsSelected.BuildAssignerControl(scope, "IsSelected");
            IsTrackSelected.BuildAssignerControl(scope, "IsTrackSelected");
            Bypass.BuildAssignerControl(scope, "Bypass");
            UseExternalKey.BuildAssignerControl(scope, "UseExternalKey");
            Routing.BuildAssignerControl(scope, "Routing");
            // Uses the same dotted name as the constructor.
            NextScrollRouting.BuildAssignerControl(scope, "Next.ScrollRouting");
            InputTrim.BuildAssignerControl(scope, "InputTrim");
            PhaseInvert.BuildAssignerControl(scope, "PhaseInvert");
            LowPassFreq.BuildAssignerControl(scope, "LowPassFreq");
            HighPassFreq.BuildAssignerControl(scope, "HighPassFreq");
            EqIn.BuildAssignerControl(scope, "EqIn");
            EqE.BuildAssignerControl(scope, "EqE");
            LowEqBell.BuildAssignerControl(scope, "LowEqBell");
            LowEqFreq.BuildAssignerControl(scope, "LowEqFreq");
            LowEqGain.BuildAssignerControl(scope, "LowEqGain");
            LowMidEqFreq.BuildAssignerControl(scope, "LowMidEqFreq");
            LowMidEqGain.BuildAssignerControl(scope, "LowMidEqGain");
            LowMidEqQ.BuildAssignerControl(scope, "LowMidEqQ");
            HighMidEqFreq.BuildAssignerControl(scope, "HighMidEqFreq");
            HighMidEqGain.BuildAssignerControl(scope, "HighMidEqGain");
            HighMidEqQ.BuildAssignerControl(scope, "HighMidEqQ");
            HighEqBell.BuildAssignerControl(scope, "HighEqBell");
            HighEqFreq.BuildAssignerControl(scope, "HighEqFreq");
            HighEqGain.BuildAssignerControl(scope, "HighEqGain");
            DynamicsIn.BuildAssignerControl(scope, "DynamicsIn");
            CompPeak.BuildAssignerControl(scope, "CompPeak");
            CompFastAttack.BuildAssignerControl(scope, "CompFastAttack");
            CompRatio.BuildAssignerControl(scope, "CompRatio");
            CompThreshold.BuildAssignerControl(scope, "CompThreshold");
            CompRelease.BuildAssignerControl(scope, "CompRelease");
            GateExpander.BuildAssignerControl(scope, "GateExpander");
            GateFastAttack.BuildAssignerControl(scope, "GateFastAttack");
            GateHold.BuildAssignerControl(scope, "GateHold");
            GateThreshold.BuildAssignerControl(scope, "GateThreshold");
            GateRange.BuildAssignerControl(scope, "GateRange");
            GateRelease.BuildAssignerControl(scope, "GateRelease");
            FiltersToInput.BuildAssignerControl(scope, "FiltersToInput");
            DynamicsPreEq.BuildAssignerControl(scope, "DynamicsPreEq");
            FiltersToSidechain.BuildAssignerControl(scope, "FiltersToSidechain");
            EqToSidechain.BuildAssignerControl(scope, "EqToSidechain");
            SidechainListen.BuildAssignerControl(scope, "SidechainListen");
            OutputTrim.BuildAssignerControl(scope, "OutputTrim");
            Cut.BuildAssignerControl(scope, "Cut");
            ExternalCut.BuildAssignerControl(scope, "ExternalCut");
            Solo.BuildAssignerControl(scope, "Solo");
            SoloSafe.BuildAssignerControl(scope, "SoloSafe");
            SoloClear.BuildAssignerControl(scope, "SoloClear");
            HostTrackIndex.BuildAssignerControl(scope, "HostTrackIndex");
            HostTrackName.BuildAssignerControl(scope, "HostTrackName");
            Width.BuildAssignerControl(scope, "Width");
            Pan.BuildAssignerControl(scope, "Pan");
            FaderLevel.BuildAssignerControl(scope, "FaderLevel");
            CompMix.BuildAssignerControl(scope, "CompMix");
            SaturationIn.BuildAssignerControl(scope, "SaturationIn");
            SaturationAmount.BuildAssignerControl(scope, "SaturationAmount");
            EqColour.BuildAssignerControl(scope, "EqColour");
            StateASelected.BuildAssignerControl(scope, "StateASelected");
            Undo.BuildAssignerControl(scope, "Undo");
            Redo.BuildAssignerControl(scope, "Redo");
            HighQuality.BuildAssignerControl(scope, "HighQuality");
            FiltersIn.BuildAssignerControl(scope, "FiltersIn");
            MeterDataSlot.BuildAssignerControl(scope, "MeterDataSlot");
            // Meter configurations are bound with their child names, for example
            // "InputMeterConfiguration", not the shorter meter name given to their constructor.
            InputMeterConfiguration.BuildAssignerControl(scope, "InputMeterConfiguration");
            InputRmsMeterConfiguration.BuildAssignerControl(scope, "InputRmsMeterConfiguration");
            OutputMeterConfiguration.BuildAssignerControl(scope, "OutputMeterConfiguration");
            OutputRmsMeterConfiguration.BuildAssignerControl(scope, "OutputRmsMeterConfiguration");
            CompGainMeterConfiguration.BuildAssignerControl(scope, "CompGainMeterConfiguration");
            GateGainMeterConfiguration.BuildAssignerControl(scope, "GateGainMeterConfiguration");
            HostTrackColour.BuildAssignerControl(scope, "HostTrackColour");
            // Relies on the constructor having filled all eight slots; a null entry here would
            // throw. The loop gives the same 1-based names, "DawSendOn1" to "DawSendOn8".
            for (int i = 0; i < DawSendOn.Count; i++)
                DawSendOn[i].BuildAssignerControl(scope, "DawSendOn" + (i + 1));
            // Same loop over the eight send levels, from "DawSendLevel1" to "DawSendLevel8".
            for (int i = 0; i < DawSendLevel.Count; i++)
                DawSendLevel[i].BuildAssignerControl(scope, "DawSendLevel" + (i + 1));
            WidthMode.BuildAssignerControl(scope, "WidthMode");
            WidthFreq.BuildAssignerControl(scope, "WidthFreq");
            CompAutoMakeUp.BuildAssignerControl(scope, "CompAutoMakeUp");
            CompAutoMakeUpCompensation.BuildAssignerControl(scope, "CompAutoMakeUpCompensation");
            AnalogueVca.BuildAssignerControl(scope, "AnalogueVca");

            // Event control under the scope's "Uf1SelectedPlugin" id, used only by
            // SetAsUf1SelectedPlugin to send the stored info.
            m_uf1selectedPluginSetter = new EventAssignerControl(scope.ToControlId("Uf1SelectedPlugin"));
            // Event control under the scope's "PluginRegularityRegular" id; the handler attached
            // below reads its display changes.
            m_pluginRegularityRegularInfoCtrl = new EventAssignerControl(scope.ToControlId("PluginRegularityRegular"));
            // Subscribing after the field is assigned ties the handler to the control just created
            // for this scope.
            m_pluginRegularityRegularInfoCtrl.DisplayChanged += PluginRegularityRegularInfoCtrl_DisplayChanged;
        }
        
        /// <summary>
        /// Takes no arguments, which fits the action delegate registered in the constructor, and
        /// sends whatever info value was stored last.
        /// </summary>
        private void SetAsUf1SelectedPlugin()
        {
            // The null-conditional call makes this a no-op before LoadInScope, when the setter has
            // not been created yet. After that it sends m_curPluginInfo: NotSet until the first
            // display change, then the latest value stored.
            m_uf1selectedPluginSetter?.Send(m_curPluginInfo);
        }

        /// <summary>
        /// Stores only the newest plugin info; earlier values are overwritten, not queued.
        /// </summary>
        private void PluginRegularityRegularInfoCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            // Event args of any other ValueEventArgs type are ignored, leaving the previously
            // stored info unchanged.
            if (e is RegularityRegularValueEventArgs v)
            {
                // Keeps the typed args object itself, so the next SetAsUf1SelectedPlugin call
                // sends this exact instance.
                m_curPluginInfo = v;
            }
        }
    }
}
