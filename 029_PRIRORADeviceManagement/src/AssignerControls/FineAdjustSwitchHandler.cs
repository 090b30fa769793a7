/*
 * Turns a tile switch state into fine mode for the wrapped adjustable: any nonzero state turns
 * fine mode on, and zero turns it off.
 */
using PRIRORA.DeviceManagement.IO;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    public class FineAdjustSwitchHandler : IHandlesTileSwitchState
    {
        private readonly ISupportsFineAdjust m_fineAdjustable;

        public FineAdjustSwitchHandler(ISupportsFineAdjust fineAdjustable)
        {
            m_fineAdjustable = fineAdjustable;
        }

        void IHandlesTileSwitchState.HandleSwitchState(int state)
        {
            bool fineMode = state != 0;
            m_fineAdjustable.SetFineMode(fineMode);
        }
    }

}
