using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// Forwards prepare and display straight to a single displayer, which must not be null.
    /// </summary>
    public class DisplayerAssignerControl : AssignerControl
    {
        private readonly IDisplayer m_displayer;

        public DisplayerAssignerControl(string name, AssignerRegularity regularity, int regular, int index, IDisplayer displayer) : base(name, regularity, regular, index)
        {
            m_displayer = displayer;
        }

        public override void Prepare(PrepareEventArgs e)
        {
            m_displayer.RequestPrepare(e);
        }

        public override void Display(ValueEventArgs e)
        {
            // Passes false as the second argument, which Display in
            // AbsEncoderPositionAssignerControl does not.
            m_displayer.RequestDisplayValue(e, false);
        }
    }
}
