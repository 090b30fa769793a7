/*
 * Passes firmware-update progress between an assigner control and the UI. DoUpdateForTile records
 * which serial is updating and sends the tile id over the assigner control. Incoming display
 * events carrying progress update the percentage and the in-progress flag.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.LgxProperties;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.ViewModels.HomePage
{
    public class FirmwareUpdateAssignerControlViewModel : LgxAssignerControlViewModel
    {
        protected LgxProperty<int> UpdateProgress { get; }
        public LgxProperty<bool> IsUpdating { get; }
        public LgxProperty<string> UpdatingSerialNumber { get; }

        public FirmwareUpdateAssignerControlViewModel()
        {
            AddProperty(IsUpdating = new LgxProperty<bool>(), "IsUpdating");
            AddProperty(UpdateProgress = new LgxProperty<int>(), "UpdateProgress");
            AddProperty(UpdatingSerialNumber = new LgxProperty<string>(), "UpdatingSerialNumber");
        }

        protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
        {
        }

        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            // Value events of any other type are ignored.
            if (valueEventArgs is ProgressPopupValueEventArgs popupValueEventArgs)
            {
                UpdateProgress.SetValue(popupValueEventArgs.PercentageProgress, true);
                IsUpdating.SetValue(popupValueEventArgs.UpdateInProgress, true);
                
                // When the update reports it is finished, the updating serial is cleared so no
                // tile appears to be updating.
                if(!popupValueEventArgs.UpdateInProgress)
                    UpdatingSerialNumber.SetValue(null, true);
            }
        }
        public void DoUpdateForTile(string serialNumber, int tileid)
        {
            // Set before sending so the UI can mark the tile even before the first progress event
            // arrives.
            UpdatingSerialNumber.SetValue(serialNumber, true);
            EventAssignerControl.Send(
                new IntListValueEventArgs(new List<int> {tileid}));
        }
    }
}
