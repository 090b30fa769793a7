/*
 * Exposes the settings of a meter plugin as a tree of child view models under a PluginViewModel
 * base, each child being a typed assigner control or a meter configuration. The constructor
 * creates every child and registers it with AddChildViewModel under its property name. LoadInScope
 * later builds every one of those same children in the scope it is given, passing the same name.
 * The two steps must run in that order, because LoadInScope reads the properties that only the
 * constructor fills. The 24 plain controls and the 8 meter configurations are handled alike, so a
 * new setting must be added to the declarations, the constructor and LoadInScope.
 */
using PRIRORA.LgxViewModel;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.ViewModels.PluginMixer
{
    /// <summary>
    /// Holds no state of its own beyond the child view models; what it adds to the base class is
    /// the set of children and the scope binding for each.
    /// </summary>
    public class MeterPluginViewModel : PluginViewModel
    {
        #region  fields and properties
        /// <summary>
        /// Every property here is get-only, so it can be assigned only in the constructor, and each
        /// keeps that one instance for the life of the view model.
        /// </summary>
        public LgxSwitchLedAssignerControlViewModel IsSelected { get; }
        public LgxSwitchLedAssignerControlViewModel Bypass { get; }
        public LgxRealAssignerControlViewModel GlobalDelay { get; }
        /// <summary>
        /// Each enum control is typed by the enum named in its type argument, so its values follow
        /// that type rather than anything declared here.
        /// </summary>
        public LgxEnumAssignerControlViewModel<MeterPlugin360View> SelectedView { get; }
        public LgxStringAssignerControlViewModel HostTrackName { get; }
        public LgxEnumAssignerControlViewModel<MeterPluginDigitalMetersPeakHold> DigitalMetersPeakHold { get; }
        public LgxSwitchLedAssignerControlViewModel DigitalMetersTruePeak { get; }
        public LgxRealAssignerControlViewModel DigitalMetersRmsIntegrationTime { get; }
        public LgxEnumAssignerControlViewModel<MeterPluginDigitalMetersType> DigitalMetersType { get; }
        public LgxEnumAssignerControlViewModel<MeterPluginAnalogueMetersMode> AnalogueMetersMode { get; }
        public LgxRealAssignerControlViewModel AnalogueMetersRefLevel { get; }
        public LgxEnumAssignerControlViewModel<MeterPluginAnalogueMetersVUOffset> AnalogueMetersVUOffset { get; }
        public LgxEnumAssignerControlViewModel<MeterPluginAnalogueMetersPeakHold> AnalogueMetersPeakHold { get; }
        public LgxEnumAssignerControlViewModel<MeterPluginAnalogueMetersDualFormat> AnalogueMetersDualFormat { get; }
        public LgxEnumAssignerControlViewModel<MeterPluginLissajousFadeTime> LissajousFadeTime { get; }
        public LgxEnumAssignerControlViewModel<MeterPluginRtaPeakHold> RtaPeakHold { get; }
        public LgxEnumAssignerControlViewModel<MeterPluginRtaSource> RtaSource { get; }
        public LgxEnumAssignerControlViewModel<MeterPluginRtaWeighting> RtaWeighting { get; }
        public LgxEnumAssignerControlViewModel<MeterPluginRtaAveraging> RtaAveraging { get; }
        public LgxEnumAssignerControlViewModel<MeterPluginRtaScaleTop> RtaScaleTop{ get; }
        public LgxEnumAssignerControlViewModel<MeterPluginRtaScaleBottom> RtaScaleBottom { get; }
        public LgxEnumAssignerControlViewModel<MeterPluginRtaSelectedBand> RtaSelectedBand { get; }
        public LgxSwitchLedAssignerControlViewModel GlobalResetPeakHoldsAndOverloads { get; }

        /// <summary>
        /// MeterDataSlot is the only integer control in this class, and it is registered and built
        /// the same way as the others.
        /// </summary>
        public LgxIntAssignerControlViewModel MeterDataSlot { get; }

        /// <summary>
        /// The eight meter configurations share the type argument MeterPluginDataType and differ
        /// only in the label string given to their constructor and the property name they are
        /// registered under.
        /// </summary>
        public MeterConfigurationViewModel<MeterPluginDataType> VuPpmConfiguration { get; }
        public MeterConfigurationViewModel<MeterPluginDataType> TextVuPpmConfiguration { get; }
        public MeterConfigurationViewModel<MeterPluginDataType> BarPeakConfiguration { get; }
        public MeterConfigurationViewModel<MeterPluginDataType> BarRmsConfiguration { get; }
        public MeterConfigurationViewModel<MeterPluginDataType> TextPeakConfiguration { get; }
        public MeterConfigurationViewModel<MeterPluginDataType> TextRmsConfiguration { get; }
        public MeterConfigurationViewModel<MeterPluginDataType> CorrelationConfiguration { get; }
        public MeterConfigurationViewModel<MeterPluginDataType> StereoBalanceConfiguration { get; }
        #endregion

        /// <summary>
        /// Builds every child before any scope is known; no control is bound here, which happens
        /// only later in LoadInScope.
        /// </summary>
        public MeterPluginViewModel() : base()
        {
            // Assigning inside the argument sets the get-only property and registers the same
            // instance in one expression. Registration uses nameof, so renaming a property also
            // renames the registered child. Registration starts with Bypass before IsSelected,
            // unlike the declaration order, and LoadInScope follows this same order.
            AddChildViewModel(Bypass = new LgxSwitchLedAssignerControlViewModel(), nameof(Bypass));
            AddChildViewModel(IsSelected = new LgxSwitchLedAssignerControlViewModel(), nameof(IsSelected));
            AddChildViewModel(HostTrackName = new LgxStringAssignerControlViewModel(), nameof(HostTrackName));
            // GlobalDelay, DigitalMetersRmsIntegrationTime and AnalogueMetersRefLevel are the
            // three real-valued controls, and all are constructed with the same argument 5;
            // changing it for one leaves the others unchanged.
            AddChildViewModel(GlobalDelay = new LgxRealAssignerControlViewModel(5), nameof(GlobalDelay));
            AddChildViewModel(SelectedView = new LgxEnumAssignerControlViewModel<MeterPlugin360View>(), nameof(SelectedView));
            AddChildViewModel(DigitalMetersPeakHold = new LgxEnumAssignerControlViewModel<MeterPluginDigitalMetersPeakHold>(), nameof(DigitalMetersPeakHold));
            AddChildViewModel(DigitalMetersTruePeak = new LgxSwitchLedAssignerControlViewModel(), nameof(DigitalMetersTruePeak));
            AddChildViewModel(DigitalMetersRmsIntegrationTime = new LgxRealAssignerControlViewModel(5), nameof(DigitalMetersRmsIntegrationTime));
            AddChildViewModel(DigitalMetersType = new LgxEnumAssignerControlViewModel<MeterPluginDigitalMetersType>(), nameof(DigitalMetersType));
            AddChildViewModel(AnalogueMetersMode = new LgxEnumAssignerControlViewModel<MeterPluginAnalogueMetersMode>(), nameof(AnalogueMetersMode));
            AddChildViewModel(AnalogueMetersRefLevel = new LgxRealAssignerControlViewModel(5), nameof(AnalogueMetersRefLevel));
            AddChildViewModel(AnalogueMetersVUOffset = new LgxEnumAssignerControlViewModel<MeterPluginAnalogueMetersVUOffset>(), nameof(AnalogueMetersVUOffset));
            AddChildViewModel(AnalogueMetersPeakHold = new LgxEnumAssignerControlViewModel<MeterPluginAnalogueMetersPeakHold>(), nameof(AnalogueMetersPeakHold));
            AddChildViewModel(AnalogueMetersDualFormat = new LgxEnumAssignerControlViewModel<MeterPluginAnalogueMetersDualFormat>(), nameof(AnalogueMetersDualFormat));
            AddChildViewModel(LissajousFadeTime = new LgxEnumAssignerControlViewModel<MeterPluginLissajousFadeTime>(), nameof(LissajousFadeTime));
            AddChildViewModel(RtaPeakHold = new LgxEnumAssignerControlViewModel<MeterPluginRtaPeakHold>(), nameof(RtaPeakHold));
            AddChildViewModel(RtaSource = new LgxEnumAssignerControlViewModel<MeterPluginRtaSource>(), nameof(RtaSource));
            AddChildViewModel(RtaWeighting = new LgxEnumAssignerControlViewModel<MeterPluginRtaWeighting>(), nameof(RtaWeighting));
            AddChildViewModel(RtaAveraging = new LgxEnumAssignerControlViewModel<MeterPluginRtaAveraging>(), nameof(RtaAveraging));
            AddChildViewModel(RtaScaleTop = new LgxEnumAssignerControlViewModel<MeterPluginRtaScaleTop>(), nameof(RtaScaleTop));
            AddChildViewModel(RtaScaleBottom = new LgxEnumAssignerControlViewModel<MeterPluginRtaScaleBottom>(), nameof(RtaScaleBottom));
            AddChildViewModel(RtaSelectedBand = new LgxEnumAssignerControlViewModel<MeterPluginRtaSelectedBand>(), nameof(RtaSelectedBand));
            AddChildViewModel(GlobalResetPeakHoldsAndOverloads = new LgxSwitchLedAssignerControlViewModel(), nameof(GlobalResetPeakHoldsAndOverloads));
            AddChildViewModel(MeterDataSlot = new LgxIntAssignerControlViewModel(), nameof(MeterDataSlot));

            // The string given to each meter configuration differs from its property name, for
            // example "VuPpm" against VuPpmConfiguration, so it is a separate label from the
            // nameof key used for registration and in LoadInScope.
            AddChildViewModel(VuPpmConfiguration = new MeterConfigurationViewModel<MeterPluginDataType>("VuPpm"), nameof(VuPpmConfiguration));
            AddChildViewModel(TextVuPpmConfiguration = new MeterConfigurationViewModel<MeterPluginDataType>("TextVuPpm"), nameof(TextVuPpmConfiguration));
            AddChildViewModel(BarPeakConfiguration = new MeterConfigurationViewModel<MeterPluginDataType>("BarPeak"), nameof(BarPeakConfiguration));
            AddChildViewModel(BarRmsConfiguration = new MeterConfigurationViewModel<MeterPluginDataType>("BarRms"), nameof(BarRmsConfiguration));
            AddChildViewModel(TextPeakConfiguration = new MeterConfigurationViewModel<MeterPluginDataType>("TextPeak"), nameof(TextPeakConfiguration));
            AddChildViewModel(TextRmsConfiguration = new MeterConfigurationViewModel<MeterPluginDataType>("TextRms"), nameof(TextRmsConfiguration));
            AddChildViewModel(CorrelationConfiguration = new MeterConfigurationViewModel<MeterPluginDataType>("Correlation"), nameof(CorrelationConfiguration));
            AddChildViewModel(StereoBalanceConfiguration = new MeterConfigurationViewModel<MeterPluginDataType>("StereoBalance"), nameof(StereoBalanceConfiguration));
        }
        /// <summary>
        /// Binds every child to the given scope, passing each child's property name as the control
        /// name. That is the same string used at registration, so the registered name and the built
        /// control's name stay in step.
        /// </summary>
        public override void LoadInScope(ControlIdBuilder scope)
        {
            // The base class loads its own part of the scope first, before any child control is
            // built under that scope.
            base.LoadInScope(scope);

            // Child controls are built in the same order they were registered in the constructor,
            // starting with Bypass. A setting registered in the constructor but left out here is
            // never built in the scope.
            Bypass.BuildAssignerControl(scope, nameof(Bypass));
            IsSelected.BuildAssignerControl(scope, nameof(IsSelected));
            HostTrackName.BuildAssignerControl(scope, nameof(HostTrackName));
            GlobalDelay.BuildAssignerControl(scope, nameof(GlobalDelay));
            SelectedView.BuildAssignerControl(scope, nameof(SelectedView));
            DigitalMetersPeakHold.BuildAssignerControl(scope, nameof(DigitalMetersPeakHold));
            DigitalMetersTruePeak.BuildAssignerControl(scope, nameof(DigitalMetersTruePeak));
            DigitalMetersRmsIntegrationTime.BuildAssignerControl(scope, nameof(DigitalMetersRmsIntegrationTime));
            DigitalMetersType.BuildAssignerControl(scope, nameof(DigitalMetersType));
            AnalogueMetersMode.BuildAssignerControl(scope, nameof(AnalogueMetersMode));
            AnalogueMetersRefLevel.BuildAssignerControl(scope, nameof(AnalogueMetersRefLevel));
            AnalogueMetersVUOffset.BuildAssignerControl(scope, nameof(AnalogueMetersVUOffset));
            AnalogueMetersPeakHold.BuildAssignerControl(scope, nameof(AnalogueMetersPeakHold));
            AnalogueMetersDualFormat.BuildAssignerControl(scope, nameof(AnalogueMetersDualFormat));
            LissajousFadeTime.BuildAssignerControl(scope, nameof(LissajousFadeTime));
            RtaPeakHold.BuildAssignerControl(scope, nameof(RtaPeakHold));
            RtaSource.BuildAssignerControl(scope, nameof(RtaSource));
            RtaWeighting.BuildAssignerControl(scope, nameof(RtaWeighting));
            RtaAveraging.BuildAssignerControl(scope, nameof(RtaAveraging));
            RtaScaleTop.BuildAssignerControl(scope, nameof(RtaScaleTop));
            RtaScaleBottom.BuildAssignerControl(scope, nameof(RtaScaleBottom));
            RtaSelectedBand.BuildAssignerControl(scope, nameof(RtaSelectedBand));
            GlobalResetPeakHoldsAndOverloads.BuildAssignerControl(scope, nameof(GlobalResetPeakHoldsAndOverloads));
            MeterDataSlot.BuildAssignerControl(scope, nameof(MeterDataSlot));
            // The meter configurations are built last, with the same scope and with their property
            // names, not the label strings passed to their constructors.
            VuPpmConfiguration.BuildAssignerControl(scope, nameof(VuPpmConfiguration));
            TextVuPpmConfiguration.BuildAssignerControl(scope, nameof(TextVuPpmConfiguration));
            BarPeakConfiguration.BuildAssignerControl(scope, nameof(BarPeakConfiguration));
            BarRmsConfiguration.BuildAssignerControl(scope, nameof(BarRmsConfiguration));
            TextPeakConfiguration.BuildAssignerControl(scope, nameof(TextPeakConfiguration));
            TextRmsConfiguration.BuildAssignerControl(scope, nameof(TextRmsConfiguration));
            CorrelationConfiguration.BuildAssignerControl(scope, nameof(CorrelationConfiguration));
            StereoBalanceConfiguration.BuildAssignerControl(scope, nameof(StereoBalanceConfiguration));
        }
    }
}
