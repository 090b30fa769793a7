/*
 * Converts between an int whose bits 0 to 3 stand for shift, control, alt and GUI and the HID
 * modifier flags, in either direction; the two methods share no state and can be called in any
 * order.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik
{
    public static class JuceModifierKeysToUsbHidModifierKeys
    {
        /// <summary>
        /// Only left-hand HID flags are set, and bits 4 and above are ignored; for example 5 (bits
        /// 0 and 2) gives LeftShift | LeftAlt, and 0 gives no flags.
        /// </summary>
        public static HidKeyboardModifierKeys GetUsbHidModifiersFromJuceModifiers(int juceModifiers)
        {
            HidKeyboardModifierKeys hidKeyboardModifierKeys = 0;

            if ( (juceModifiers & (1 << 0)) != 0 )
            {
                hidKeyboardModifierKeys |= HidKeyboardModifierKeys.LeftShift;
            }

            if ( (juceModifiers & (1 << 1)) != 0 )
            {
                hidKeyboardModifierKeys |= HidKeyboardModifierKeys.LeftControl;
            }

            if ( (juceModifiers & (1 << 2)) != 0 )
            {
                hidKeyboardModifierKeys |= HidKeyboardModifierKeys.LeftAlt;
            }

            if ( (juceModifiers & (1 << 3)) != 0 )
            {
                hidKeyboardModifierKeys |= HidKeyboardModifierKeys.LeftGui;
            }

            return hidKeyboardModifierKeys;
        }

        /// <summary>
        /// Left and right flags fold into the same bit, so RightControl alone gives 2, and
        /// converting 2 back yields LeftControl rather than RightControl.
        /// </summary>
        public static int GetJuceModifiersFromUsbHidModifiers(HidKeyboardModifierKeys hidKeyboardModifiers)
        {
            int juceModifierKeys = 0;

            if ( (hidKeyboardModifiers & HidKeyboardModifierKeys.LeftShift) != 0 || (hidKeyboardModifiers & HidKeyboardModifierKeys.RightShift) != 0 )
            {
                juceModifierKeys |= 1 << 0;
            }

            if ( (hidKeyboardModifiers & HidKeyboardModifierKeys.LeftControl) != 0 || (hidKeyboardModifiers & HidKeyboardModifierKeys.RightControl) != 0 )
            {
                juceModifierKeys |= 1 << 1;
            }

            if ( (hidKeyboardModifiers & HidKeyboardModifierKeys.LeftAlt) != 0 || (hidKeyboardModifiers & HidKeyboardModifierKeys.RightAlt) != 0 )
            {
                juceModifierKeys |= 1 << 2;
            }

            if ( (hidKeyboardModifiers & HidKeyboardModifierKeys.LeftGui) != 0 || (hidKeyboardModifiers & HidKeyboardModifierKeys.RightGui) != 0 )
            {
                juceModifierKeys |= 1 << 3;
            }

            return juceModifierKeys;
        }
    }
}
