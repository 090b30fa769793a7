using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.PriroraDeviceControlsEx
{
    /// <summary>
    /// An encoder that turns the mouse wheel of the computer through a tile emulating a mouse:
    /// each turn's signed steps go as the wheel value, with no buttons and no movement. One
    /// function for the whole console; KeyListener and the groups' own FinalFormat are both
    /// PerConsole, so the UF1's KeyListener id and the UF8's name-only id both find it.
    /// </summary>
    public class MouseScrollAssignerFunction : EventScrollAssignerFunction
    {
        public MouseScrollAssignerFunction()
            : base(nameof(MouseScrollAssignerFunction), AssignerRegularity.KeyListener, 0, 0, DisplayAs.Scroll, null)
        {
            Scrolled += (sender, e) => MouseEmulationManager.Instance?.SendMouseState(new PriroraDeviceMouseState(0, 0, 0, (sbyte)e.ScrollValue));
        }
    }
}
