/*
 * Forwards an encoder's touch sensor as switch events and passes the touch state to the linked
 * position control, where a release ends the current movement. A positive state sends PrePress
 * then Press; any other state sends Release. If the tile disconnects while a press is outstanding,
 * one Release is sent.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.DeviceManagement.IO;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    public class EncoderTouchAssignerControl : TileInputAssignerControl, IHandlesTileDisconnect
    {
        private readonly EncoderPositionAssignerControl m_linkedPostionAssignerControl;
        private bool m_lastSentPress;

        public EncoderTouchAssignerControl(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            TileInput encoderTouch,
            EncoderPositionAssignerControl postionAssignerControl)
            : base(name, regularity, regular, index, encoderTouch)
        {
            m_linkedPostionAssignerControl = postionAssignerControl;
        }

        /// <summary>
        /// Prepare and Display are empty because this control only sends.
        /// </summary>
        public override void Prepare(PrepareEventArgs e)
        {
        }

        public override void HandleEvent(int state)
        {
            // Any positive state counts as touched; zero or negative sends Release even if already
            // released.
            if (state > 0)
            {
                Send(SwitchValueEventArgs.PrePress);
                Send(SwitchValueEventArgs.Press);
                m_lastSentPress = true;
                m_linkedPostionAssignerControl.HandleTouchEvent(true);
            }
            else
            {
                Send(SwitchValueEventArgs.Release);
                m_lastSentPress = false;
                m_linkedPostionAssignerControl.HandleTouchEvent(false);
            }
        }

        public override void Display(ValueEventArgs e)
        {
            // Ok, do nothing.
        }

        protected override void ProcessDisconnection()
        {
            if (m_lastSentPress)
            {
                Send(SwitchValueEventArgs.Release);
                m_lastSentPress = false;
            }
        }

        public void HandleTileDisconnect()
        {
            this.ProcessDisconnection();
        }
    }
}
