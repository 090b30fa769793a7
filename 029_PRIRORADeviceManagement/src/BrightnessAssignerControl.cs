/*
 * Passes real-valued assigner display events to a brightness callback supplied at construction, so
 * the assigned value sets the hosting tile's brightness. Prepare does nothing, so only Display has
 * any effect.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// Set the brightness of the hosting tile
    /// </summary>
    public class BrightnessAssignerControl : AssignerControl
    {
        public delegate void SetBrightnessFn(double brightness);
        private readonly SetBrightnessFn m_brightnessFn;

        public BrightnessAssignerControl(SetBrightnessFn brightnessFn, string name, AssignerRegularity regularity, int regular, int index)
            :
            base(name, regularity, regular, index)
        {
            m_brightnessFn = brightnessFn;
        }

        public override void Prepare(PrepareEventArgs e)
        {
        }

        public override void Display(ValueEventArgs e)
        {
            // Value events that aren't real-valued are ignored and leave the brightness unchanged.
            if (e is RealValueEventArgs realValueArgs)
            {
                // The real value is passed on as it is, without scaling or range limiting.
                m_brightnessFn(realValueArgs.RealValue);
            }
        }
    }
}
