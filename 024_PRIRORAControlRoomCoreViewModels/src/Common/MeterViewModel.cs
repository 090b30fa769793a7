/*
 * Publishes meter layout for the view: when the meter control created in LoadInScope raises
 * PrepareChanged, the handler copies the meter group, meter data type and per-source meter numbers
 * into the MeterGroup, MeterDataType and MeterSlots properties. The four clear controls are
 * created and registered as child view models in the constructor. Their assigner controls are
 * built only in LoadInScope, under the same names they were registered with.
 */
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.ControlRoomCore.Metering;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.LgxProperties;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.ViewModels.Common
{
    public class MeterViewModel : LgxViewModel.LgxViewModel
    {
        private LgxSwitchLedAssignerControlViewModel ClearOverloads { get; }
        private LgxSwitchLedAssignerControlViewModel ClearAllOverloads { get; }
        private LgxSwitchLedAssignerControlViewModel ClearPeakHolds { get; }
        private LgxSwitchLedAssignerControlViewModel ClearAllPeakHolds { get; }

        private LgxProperty<GuiMeterGroup> MeterGroup { get; }
        private LgxProperty<int> MeterDataType { get; }
        private LgxPropertyIntArray MeterSlots { get; }

        public MeterViewModel()
        {
            MeterGroup = new LgxProperty<GuiMeterGroup>();
            MeterDataType = new LgxProperty<int>();
            MeterSlots = new LgxPropertyIntArray();
            AddChildViewModel(ClearOverloads = new LgxSwitchLedAssignerControlViewModel(), "ClearOverloads");
            AddChildViewModel(ClearAllOverloads = new LgxSwitchLedAssignerControlViewModel(), "ClearAllOverloads");
            AddChildViewModel(ClearPeakHolds = new LgxSwitchLedAssignerControlViewModel(), "ClearPeakHolds");
            AddChildViewModel(ClearAllPeakHolds = new LgxSwitchLedAssignerControlViewModel(), "ClearAllPeakHolds");

            AddProperty(MeterSlots, "MeterSlots");
            AddProperty(MeterDataType, "MeterDataType");
            AddProperty(MeterGroup, "MeterGroup");
        }

        public void LoadInScope(ControlIdBuilder scope)
        {
            // The control is named from the scope plus a ".Meter" suffix and takes the scope's
            // regularity and regular; the view model keeps no field for it and uses only its
            // PrepareChanged event.
            var meterControl = new AutoEventAssignerControl($"{scope.Name}.Meter", scope.Regularity, scope.Regular);
            meterControl.PrepareChanged += MeterControlPrepareChanged;

            ClearOverloads.BuildAssignerControl(scope, "ClearOverloads");
            ClearAllOverloads.BuildAssignerControl(scope, "ClearAllOverloads");
            ClearPeakHolds.BuildAssignerControl(scope, "ClearPeakHolds");
            ClearAllPeakHolds.BuildAssignerControl(scope, "ClearAllPeakHolds");
        }

        private void MeterControlPrepareChanged(object sender, PrepareEventArgs e)
        {
            // A null argument or any other PrepareEventArgs type gives a null cast and so a source
            // count of 0, which leaves all three properties unchanged.
            var meterPrepareEventArgs = e as MeterPrepareEventArgs;

            var numMeterSources = meterPrepareEventArgs?.NumMeterSources ?? 0;
            if (numMeterSources > 0)
            {
                // Group and data type come from the first source only, so every published slot
                // shares that one entry's domain and meter type.
                MeterEntry meterEntry = meterPrepareEventArgs.SourceInfoList.First().MeterEntry;
                var meterSlots = new int[numMeterSources];
                GuiMeterGroup meterGroup = UsbAudioDeviceMeterUtils.GuiMeterGroupFromMeterDomainAndMeterType(meterEntry.DomainId,
                    meterEntry.MeterType);
                var meterDataType = meterEntry.MeterType;

                // Slots follow list order, e.g. sources with meter numbers 4, 5 and 6 give
                // MeterSlots [4, 5, 6].
                var i = 0;
                foreach (MeterPrepareEventArgs.SourceInfo sourceInfo in meterPrepareEventArgs.SourceInfoList)
                {
                    meterSlots[i++] = sourceInfo.MeterEntry.MeterNum;
                }

                // All three values are set together, group and type before the slots.
                MeterGroup.SetValue(meterGroup);
                MeterDataType.SetValue(meterDataType);
                MeterSlots.SetValue(meterSlots);
            }
        }
    }
}
