/*
 * Requests identification of a tile by sending its tile ID as an int through the assigner control,
 * and cancels by sending 0, which also happens on process disconnect. Incoming prepare and display
 * events are ignored, so this view model keeps no state of its own.
 */
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.ViewModels.HomePage
{
    public class TileIdentifyAssignerControlViewModel : LgxIntAssignerControlViewModel
    {
        protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
        {
            // Ignore. Tile identification is stateless.
        }

        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            // Ignore. Tile identification is stateless.
        }

        protected override void HandleProcessDisconnect()
        {
            CancelIdentifyTile();
        }

        public void IdentifyTile(int tileId)
        {
            EventAssignerControl.Send(new IntValueEventArgs(tileId));
        }

        public void CancelIdentifyTile()
        {
            IdentifyTile(0);
        }
    }
}
