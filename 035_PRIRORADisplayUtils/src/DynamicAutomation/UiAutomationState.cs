/*
 * Lists six automation states, numbered implicitly from 0 with Off first.
 */
namespace PRIRORA.DisplayUtils.DynamicAutomation
{
    public enum UiAutomationState
    {
        Off,
        ReadyToWrite,
        InWrite,
        Protect,
        Safe,
        ProtectWithBlockedWrites
    }
}
