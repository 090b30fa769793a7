using PRIRORA.NetworkTypes;

namespace PRIRORA.PriroraDeviceControlsEx
{
    /// <summary>
    /// The keys a tile emulating a USB HID keyboard reports as held: the modifier keys and one key.
    /// A state with no modifier and key code 0 is every key released.
    /// </summary>
    public class PriroraDeviceKeyboardState
    {
        public static readonly PriroraDeviceKeyboardState AllReleased = new PriroraDeviceKeyboardState(HidKeyboardModifierKeys.None, HidKeyboardKeyCode.NoError);

        public PriroraDeviceKeyboardState(HidKeyboardModifierKeys hidKeyboardModifierKeys, HidKeyboardKeyCode hidKeyboardKeyCode)
        {
            HidKeyboardModifierKeys = hidKeyboardModifierKeys;
            HidKeyboardKeyCode = hidKeyboardKeyCode;
        }

        public HidKeyboardModifierKeys HidKeyboardModifierKeys { get; }

        public HidKeyboardKeyCode HidKeyboardKeyCode { get; }

        public override string ToString()
        {
            return $"Keys {HidKeyboardModifierKeys} + {HidKeyboardKeyCode}";
        }
    }
}
