using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// The input events arrive as controlInput events, but in some cases there are things that happen
    /// in the input handling that we need to pass on to the control. For example when control input
    /// happens, there may be switch lights or LCD messages that need to be displayed.
    /// Rather than feeding off state changes (which doesn't work) our Tiles will have this extra interface.
    /// If the cl;ass supports it, Tile will pass along control input calls to it too so it can act.
    /// </summary>
    public abstract class TileInputAssignerControl : AssignerControl, IHandlesTileInput
    {
        protected readonly TileInput m_tileInput;

        protected TileInputAssignerControl(string name, AssignerRegularity regularity, int regular, int index,
            TileInput tileInput)
            : base(name, regularity, regular, index)
        {
            m_tileInput = tileInput;
            // A null tile input is allowed; the control is then built without registering as a
            // handler and gets no forwarded events.
            if (m_tileInput == null)
            {
                return;
            }
            m_tileInput.SetTileInputHandler(this);
        }

        /// <summary>
        /// Empty by default so subclasses override only when they react to forwarded tile input.
        /// </summary>
        public virtual void HandleEvent(int i)
        {

        }
    }
}
