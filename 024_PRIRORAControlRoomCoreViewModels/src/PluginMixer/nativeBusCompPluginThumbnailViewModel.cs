/*
 * Exposes a bus compressor plugin thumbnail as six child view models: a selection switch, the host
 * track index and name, a compressor bypass switch, a meter data slot and one gain reduction meter
 * configuration. The constructor creates and registers each child under its property name.
 * LoadInScope runs the base class first and then builds each child in the given scope, using the
 * same name and the same order.
 */
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.AssignerLib.Helpers;

namespace PRIRORA.ControlRoomCore.ViewModels.PluginMixer
{
    public class NativeBusCompPluginThumbnailViewModel : PluginViewModel
    {
        #region  fields and properties
        public LgxSwitchLedAssignerControlViewModel IsSelected { get; }
        public LgxIntAssignerControlViewModel HostTrackIndex { get; }
        public LgxStringAssignerControlViewModel HostTrackName { get; }
        public LgxSwitchLedAssignerControlViewModel CompBypass { get; }
        public LgxIntAssignerControlViewModel MeterDataSlot { get; }
        /// <summary>
        /// This meter configuration is typed by BusCompMeterType, and its constructor label
        /// "GainReductionMeter" differs from the property name used as its registered and built
        /// name.
        /// </summary>
        public MeterConfigurationViewModel<BusCompMeterType> GainReductionMeterConfiguration { get; }
        #endregion

        public NativeBusCompPluginThumbnailViewModel() : base()
        {
            AddChildViewModel(IsSelected = new LgxSwitchLedAssignerControlViewModel(), nameof(IsSelected));
            AddChildViewModel(HostTrackIndex = new LgxIntAssignerControlViewModel(), nameof(HostTrackIndex));
            AddChildViewModel(HostTrackName = new LgxStringAssignerControlViewModel(), nameof(HostTrackName));
            AddChildViewModel(CompBypass = new LgxSwitchLedAssignerControlViewModel(), nameof(CompBypass));
            AddChildViewModel(MeterDataSlot = new LgxIntAssignerControlViewModel(), nameof(MeterDataSlot));
            AddChildViewModel(GainReductionMeterConfiguration = new MeterConfigurationViewModel<BusCompMeterType>("GainReductionMeter"), nameof(GainReductionMeterConfiguration));
        }

        /// <summary>
        /// Must run after construction because it reads the get-only properties set there. A child
        /// added to the constructor but not here is registered but gets no control in the scope.
        /// </summary>
        public override void LoadInScope(ControlIdBuilder scope)
        {
            base.LoadInScope(scope);
            IsSelected.BuildAssignerControl(scope, nameof(IsSelected));
            HostTrackIndex.BuildAssignerControl(scope, nameof(HostTrackIndex));
            HostTrackName.BuildAssignerControl(scope, nameof(HostTrackName));
            CompBypass.BuildAssignerControl(scope, nameof(CompBypass));
            MeterDataSlot.BuildAssignerControl(scope, nameof(MeterDataSlot));
            GainReductionMeterConfiguration.BuildAssignerControl(scope, nameof(GainReductionMeterConfiguration));
        }
    }
}
