/*
 * Builds the view-model tree for a bus compressor in the plugin mixer. BusCompSlotViewModels
 * creates one selected slot, whose plugin view models are full BusCompPluginViewModel instances
 * with a control for each compressor parameter. It also creates an array of thumbnail slots that
 * use NativeBusCompPluginThumbnailViewModel instead. Each slot is built in a ControlIdBuilder
 * scope formed from the parent scope name, its regularity and its regular, and each parameter
 * control is named after its property. Host changes come in through HandlePluginSlotOrderChanged,
 * which publishes how many thumbnail slots are in use, and HandleSelectedBusCompChanged, which
 * sets the plugin type shown in the selected slot.
 */
using System.Diagnostics;
using System.Collections.Generic;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.LgxProperties;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.PropertyNotification;
using PRIRORA.UtilsLib;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.AssignerLib;

namespace PRIRORA.ControlRoomCore.ViewModels.PluginMixer
{
    /// <summary>
    /// Holds one child view model per compressor parameter, plus the host track index and name, a
    /// meter data slot and a gain-reduction meter configuration. Every child is registered in the
    /// constructor and given its assigner control in LoadInScope under the same name, so adding a
    /// parameter means changing both places.
    /// </summary>
    public class BusCompPluginViewModel : PluginViewModel
    {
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

        public LgxIntAssignerControlViewModel HostTrackIndex { get; }
        public LgxStringAssignerControlViewModel HostTrackName { get; }
        public LgxIntAssignerControlViewModel MeterDataSlot { get; }
        public MeterConfigurationViewModel<BusCompMeterType> GainReductionMeterConfiguration { get; }

        /// <summary>
        /// Each child is assigned to its property and registered in the same expression, keyed by
        /// nameof, so the registered name always matches the property name. The real-valued
        /// controls all take the same constructor argument, 5.
        /// </summary>
        public BusCompPluginViewModel()
        {
            AddChildViewModel(UseExternalKey = new LgxSwitchLedAssignerControlViewModel(), nameof(UseExternalKey));
            AddChildViewModel(Threshold = new LgxRealAssignerControlViewModel(5), nameof(Threshold));
            AddChildViewModel(MakeupGain = new LgxRealAssignerControlViewModel(5), nameof(MakeupGain));
            AddChildViewModel(Attack = new LgxRealAssignerControlViewModel(5), nameof(Attack));
            AddChildViewModel(Release = new LgxRealAssignerControlViewModel(5), nameof(Release));
            AddChildViewModel(Ratio = new LgxRealAssignerControlViewModel(5), nameof(Ratio));
            AddChildViewModel(SidechainHPF = new LgxRealAssignerControlViewModel(5), nameof(SidechainHPF));
            AddChildViewModel(DryWetMix = new LgxRealAssignerControlViewModel(5), nameof(DryWetMix));
            AddChildViewModel(MixLock = new LgxSwitchLedAssignerControlViewModel(), nameof(MixLock));
            AddChildViewModel(CompBypass = new LgxSwitchLedAssignerControlViewModel(), nameof(CompBypass));
            AddChildViewModel(HostTrackIndex = new LgxIntAssignerControlViewModel(), nameof(HostTrackIndex));
            AddChildViewModel(HostTrackName = new LgxStringAssignerControlViewModel(), nameof(HostTrackName));
            AddChildViewModel(MeterDataSlot = new LgxIntAssignerControlViewModel(), nameof(MeterDataSlot));
            // The meter configuration is the only child given an explicit string,
            // "GainReductionMeter", apart from the name it is registered under.
            AddChildViewModel(
                GainReductionMeterConfiguration = new MeterConfigurationViewModel<BusCompMeterType>("GainReductionMeter"),
                nameof(GainReductionMeterConfiguration));
        }

        /// <summary>
        /// The base scope is loaded first, and then each child builds its assigner control in the
        /// same scope, under the name used in the constructor. A child left out of this list is
        /// still registered, but this method builds no control for it.
        /// </summary>
        public override void LoadInScope(ControlIdBuilder scope)
        {
            base.LoadInScope(scope);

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
            GainReductionMeterConfiguration.BuildAssignerControl(scope, nameof(GainReductionMeterConfiguration));
        }
    }

    /// <summary>
    /// Represents a collection of view models for a plugin slot.
    /// </summary>
    public class BusCompSlotViewModel : SlotViewModel
    {
        public BusCompSlotViewModel(string pathPrefix, VmPath parentPath, int slotRegular, IReadOnlyCollection<AssignerRegularity> pluginTypes)
            : base(pathPrefix, parentPath, slotRegular, pluginTypes)
        { }

        /// <summary>
        /// Gives the selected bus compressor slot full parameter view models rather than
        /// thumbnails.
        /// </summary>
        protected override PluginViewModel BuildPluginViewModel()
        {
            return new BusCompPluginViewModel();
        }
    }

    /// <summary>
    /// Represents a collection of view models for each track thumbnail GUI element.
    /// </summary>
    public class BusCompSlotViewModels : SlotViewModels
    {
        /// <summary>
        /// The single selected-compressor slot, shared by all tracks.
        /// </summary>
        private BusCompSlotViewModel BusCompSlot { get; }
        /// <summary>
        /// Indexed by ToIndex of each thumbnail regular, and its length is NumRegulars of the
        /// thumbnail regularity.
        /// </summary>
        private readonly BusCompThumbnailSlotViewModel[] m_busCompThumbnailSlots;
        private readonly VmPath m_numBusCompThumbnailSlotsVmPath;

        /// <summary>
        /// the selected bus comp is shared amongst all tracks, so there is currently only one selectedBusCompSlot entry.
        /// </summary>
        private static readonly int s_selectedBusCompSlotRegular = AssignerRegularityHelper.Min(AssignerRegularity.PerPluginMixerBusCompSlot);

        private LgxProperty<int> NumBusCompThumbnailSlots { get; }
        /// <summary>
        /// Lock object handed to the thumbnail list command together with the array it lists.
        /// </summary>
        private readonly object m_viewModelsLock = new object();

        public BusCompSlotViewModels(string parentPath)
            : base(parentPath)
        {
            // The selected slot and its scope use the same regular, so its control ids sit under
            // PerPluginMixerBusCompSlot at the minimum regular.
            BusCompSlot = new BusCompSlotViewModel("BusCompSlot", ParentPath, s_selectedBusCompSlotRegular, ControlRoomConstants.ValidBusCompPluginRegularities);
            var busCompSlotScope = new ControlIdBuilder(ParentScope.Name, AssignerRegularity.PerPluginMixerBusCompSlot,
                s_selectedBusCompSlotRegular);
            BusCompSlot.BuildPluginViewModels(busCompSlotScope);

            // The array is sized from NumRegulars, and each view model is stored at the position
            // ToIndex gives rather than at its loop position. Each thumbnail gets its own scope,
            // keyed by its regular.
            m_busCompThumbnailSlots = new BusCompThumbnailSlotViewModel[AssignerRegularityHelper.NumRegulars(AssignerRegularity.PerPluginMixerBusCompThumbnailSlot)];
            foreach (var regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.PerPluginMixerBusCompThumbnailSlot))
            {
                var vm = new BusCompThumbnailSlotViewModel("BusCompThumbnailSlot", ParentPath, regular, ControlRoomConstants.ValidBusCompPluginRegularities);
                var busCompScope = new ControlIdBuilder(ParentScope.Name, AssignerRegularity.PerPluginMixerBusCompThumbnailSlot, regular);
                vm.BuildPluginViewModels(busCompScope);
                var index = AssignerRegularityHelper.ToIndex(AssignerRegularity.PerPluginMixerBusCompThumbnailSlot, regular);
                m_busCompThumbnailSlots[index] = vm;
            }

            // The slot count is published as a notifying property so that clients can size their
            // thumbnail list to match the array built above, until a slot order gives the number in
            // use (HandlePluginSlotOrderChanged).
            NumBusCompThumbnailSlots = new LgxProperty<int>(AssignerRegularityHelper.NumRegulars(AssignerRegularity.PerPluginMixerBusCompThumbnailSlot));
            // The path is kept so the diagnostic list command can show where the count is
            // published.
            m_numBusCompThumbnailSlotsVmPath = ParentPath.Extend(nameof(NumBusCompThumbnailSlots));
            Singleton<NotificationManager>.Instance.RegisterProperty(NumBusCompThumbnailSlots, m_numBusCompThumbnailSlotsVmPath);

            AddTerminalCommands();
        }

        /// <summary>
        /// The host's bus compressors fill the thumbnail slots in order; the count published is the
        /// number of slots in use, at most the number of thumbnail slots.
        /// </summary>
        public void HandlePluginSlotOrderChanged(List<AssignerRegularity> pluginTypeSlotOrder)
        {
            // Clamps the count to the array length. For example, 6 entries in the order with 4
            // thumbnail slots gives 4, 2 entries gives 2, and an empty list gives 0.
            int numSlotsInUse = System.Math.Min(pluginTypeSlotOrder.Count, m_busCompThumbnailSlots.Length);
            // The value is set and traced only on a real change, so a new order with the same
            // count sends nothing.
            if (NumBusCompThumbnailSlots.GetValue() != numSlotsInUse)
            {
                ((BaseLgxProperty)NumBusCompThumbnailSlots).SetValue(numSlotsInUse, TransmitOverNetwork.Always);
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"{nameof(NumBusCompThumbnailSlots)} changed to {numSlotsInUse}");
            }
        }

        /// <summary>
        /// Shows the plugin type of the selected bus compressor in the selected slot; NotSet when
        /// none is selected.
        /// </summary>
        public void HandleSelectedBusCompChanged(AssignerRegularity pluginType)
        {
            // Every plugin view model in the selected slot gets the same type, whichever type it
            // was built for. The thumbnail slots are left unchanged.
            foreach (var pluginViewModel in BusCompSlot.GetAllPluginViewModels())
            {
                pluginViewModel.PluginType.EnumValue.SetValue(pluginType);
            }
        }

        /// <summary>
        /// Created at the Information level, below which the Verbose count-change message falls.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(BusCompSlotViewModels), System.Diagnostics.SourceLevels.Information);

        /// <summary>
        /// Registers two commands on the shared PluginMixerViewModels level of the command
        /// interpreter. One shows the selected slot. The other lists the thumbnail slots and
        /// receives the count property, its path, the array and m_viewModelsLock.
        /// </summary>
        private void AddTerminalCommands()
        {
            var level = Singleton<CmdInterp.Interp>.Instance.FindOrAddLevel("PluginMixerViewModels", "Plugin Mixer View Model Diagnostics");
            var showBusCompViewModelCmd = new ShowBusCompSlotViewModelCommand(BusCompSlot);
            level.AddCmd(showBusCompViewModelCmd.Cmd);
            var listBusCompViewModelsCmd = new ListBusCompThumbnailViewModelsCommand(
                m_numBusCompThumbnailSlotsVmPath, NumBusCompThumbnailSlots, m_busCompThumbnailSlots, m_viewModelsLock);
            level.AddCmd(listBusCompViewModelsCmd.Cmd);
        }
    }

    public class BusCompThumbnailSlotViewModel : SlotViewModel
    {
        public BusCompThumbnailSlotViewModel(string pathPrefix, VmPath parentPath, int slotRegular, IReadOnlyCollection<AssignerRegularity> pluginTypes) 
            : base(pathPrefix, parentPath, slotRegular, pluginTypes) 
        { }

        /// <summary>
        /// Thumbnail slots build the native thumbnail view model instead of the full
        /// BusCompPluginViewModel that the selected slot uses.
        /// </summary>
        protected override PluginViewModel BuildPluginViewModel()
        {
            return new NativeBusCompPluginThumbnailViewModel();
        }
    }
}
