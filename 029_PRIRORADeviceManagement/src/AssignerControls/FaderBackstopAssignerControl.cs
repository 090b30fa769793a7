/*
 * Reports a fader's backstop switch as switch events: a positive state sends PrePress then Press,
 * any other state sends Release. It tracks whether a press is outstanding so a tile disconnect
 * sends the missing Release once, and it ignores Prepare and Display.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.DeviceManagement.IO;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    public class FaderBackstopAssignerControl : TileInputAssignerControl, IHandlesTileDisconnect
    {
        private bool m_lastSentPress;

        public FaderBackstopAssignerControl(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            TileInput backstopSwitch)
            : base(name, regularity, regular, index, backstopSwitch)
        {
        }

        public override void Prepare(PrepareEventArgs e)
        {
        }

        public override void HandleEvent(int state)
        {
            if (state > 0)
            {
                m_lastSentPress = true;
                Send(SwitchValueEventArgs.PrePress);
                Send(SwitchValueEventArgs.Press);
            }
            else
            {
                Send(SwitchValueEventArgs.Release);
                m_lastSentPress = false;
            }
        }

        public override void Display(ValueEventArgs e)
        {
            // Ok, do nothing.
        }

        /// <summary>
        /// Acts only when a press was sent; clearing the flag stops a repeated disconnect from
        /// sending a second Release.
        /// </summary>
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
