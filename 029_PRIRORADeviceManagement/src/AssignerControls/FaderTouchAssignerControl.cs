using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// Sends press and release for a fader's touch sensor and takes no display input.
    /// </summary>
    public class FaderTouchAssignerControl : TileInputAssignerControl, IHandlesTileDisconnect
    {
        private bool m_lastSentPress;

        public FaderTouchAssignerControl(string name, AssignerRegularity regularity, int regular, int index, TileInput faderTouch)
             : base(name, regularity, regular, index, faderTouch)
        {
        }

        public override void Prepare(PrepareEventArgs e)
        {
            // We do nothing here, but don't want to inherit the base behaviour
            // of toggling an LED.
        }

        public override void HandleEvent(int state)
        {
            if (state > 0)
            {
                m_lastSentPress = true;
                Send(SwitchValueEventArgs.Press);
            }
            else
            {
                m_lastSentPress = false;
                Send(SwitchValueEventArgs.Release);
            }
        }

        public override void Display(ValueEventArgs e)
        {
            // We do nothing here, since there is no display value for fader touch
        }

        /// <summary>
        /// After a tile disconnect, a release is sent only if the last state sent was a press, so
        /// the network does not see a button stuck down.
        /// </summary>
        public void HandleTileDisconnect()
        {
            if (m_lastSentPress)
                Send(SwitchValueEventArgs.Release);
        }
    }
}
