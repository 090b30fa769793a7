/*
 * Translates key codes between PC scan codes, Mac scan codes and HID key codes, using four
 * dictionaries that are filled once in the static constructor and only read afterwards. The two
 * forward tables are written out by hand. The two reverse tables are built from them by swapping
 * each key and value, so an edit to a forward table carries into its reverse without further
 * changes. Every lookup method returns false when a code is not listed. A PC code can be turned
 * into a Mac code by going through the HID code: PC 0x1E gives A, and A gives Mac 0x00.
 */
using System.Collections.Generic;

using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik
{
    using PcScanCodeLookup = Dictionary<int, HidKeyboardKeyCode>;

    /// <summary>
    /// Keyboard specific, these are detailed at https://download.microsoft.com/download/1/6/1/161ba512-40e2-4cc9-843a-923143f3456c/scancode.doc.
    /// </summary>
    public static class ScanCodeToHidKeyCode
    {
        /// <summary>
        /// Forward table keyed by PC scan code. Lookups compare the whole int, so callers must pass
        /// the same values the table lists, e.g. 0x1D for LeftControl and 0x9D for RightControl.
        /// </summary>
        private static readonly PcScanCodeLookup s_pcScanCodeToHidKeyboardKeyCode;
        /// <summary>
        /// Same shape as the PC table but keyed by Mac scan code; the PcScanCodeLookup alias names
        /// this same Dictionary type, so the two fields have identical types.
        /// </summary>
        private static readonly Dictionary<int, HidKeyboardKeyCode> s_macScanCodeToHidKeyboardKeyCode;
        /// <summary>
        /// Reverse of the PC table, with one entry per PC entry, so HID codes that only the Mac
        /// table lists, such as Help or F13, have no PC scan code.
        /// </summary>
        private static readonly Dictionary<HidKeyboardKeyCode, int> s_hidKeyboardKeyCodeToPcScanCode;
        /// <summary>
        /// Reverse of the Mac table; HID codes that only the PC table lists, such as Insert or
        /// ScrollLock, have no Mac scan code.
        /// </summary>
        private static readonly Dictionary<HidKeyboardKeyCode, int> s_hidKeyboardKeyCodeToMacScanCode;

        /// <summary>
        /// The runtime runs this once, before the first use of any member; if it throws, every
        /// later call fails with TypeInitializationException. The forward tables must be filled
        /// before the reverse loops below read them.
        /// </summary>
        static ScanCodeToHidKeyCode()
        {
            // Collection-initializer Add throws on a repeated scan code, so each key may appear
            // only once; the values must also be distinct, because the reverse loop adds them as
            // keys.
            s_pcScanCodeToHidKeyboardKeyCode = new PcScanCodeLookup
            {
                { 0x1E, HidKeyboardKeyCode.A },
                { 0x30, HidKeyboardKeyCode.B },
                { 0x2E, HidKeyboardKeyCode.C },
                { 0x20, HidKeyboardKeyCode.D },
                { 0x12, HidKeyboardKeyCode.E },
                { 0x21, HidKeyboardKeyCode.F },
                { 0x22, HidKeyboardKeyCode.G },
                { 0x23, HidKeyboardKeyCode.H },
                { 0x17, HidKeyboardKeyCode.I },
                { 0x24, HidKeyboardKeyCode.J },
                { 0x25, HidKeyboardKeyCode.K },
                { 0x26, HidKeyboardKeyCode.L },
                { 0x32, HidKeyboardKeyCode.M },
                { 0x31, HidKeyboardKeyCode.N },
                { 0x18, HidKeyboardKeyCode.O },
                { 0x19, HidKeyboardKeyCode.P },
                { 0x10, HidKeyboardKeyCode.Q },
                { 0x13, HidKeyboardKeyCode.R },
                { 0x1F, HidKeyboardKeyCode.S },
                { 0x14, HidKeyboardKeyCode.T },
                { 0x16, HidKeyboardKeyCode.U },
                { 0x2F, HidKeyboardKeyCode.V },
                { 0x11, HidKeyboardKeyCode.W },
                { 0x2D, HidKeyboardKeyCode.X },
                { 0x15, HidKeyboardKeyCode.Y },
                { 0x2C, HidKeyboardKeyCode.Z },
                { 0x0B, HidKeyboardKeyCode.KEY_0 },
                { 0x02, HidKeyboardKeyCode.KEY_1 },
                { 0x03, HidKeyboardKeyCode.KEY_2 },
                { 0x04, HidKeyboardKeyCode.KEY_3 },
                { 0x05, HidKeyboardKeyCode.KEY_4 },
                { 0x06, HidKeyboardKeyCode.KEY_5 },
                { 0x07, HidKeyboardKeyCode.KEY_6 },
                { 0x08, HidKeyboardKeyCode.KEY_7 },
                { 0x09, HidKeyboardKeyCode.KEY_8 },
                { 0x0A, HidKeyboardKeyCode.KEY_9 },
                { 0x29, HidKeyboardKeyCode.Grave },
                { 0x0C, HidKeyboardKeyCode.HyphenMinus },
                { 0x0D, HidKeyboardKeyCode.Equals },
                { 0x2B, HidKeyboardKeyCode.Backslash },
                { 0x0E, HidKeyboardKeyCode.BackwardsDelete },
                { 0x39, HidKeyboardKeyCode.Space },
                { 0x0F, HidKeyboardKeyCode.Tab },
                { 0x3A, HidKeyboardKeyCode.CapsLock },
                { 0x2A, HidKeyboardKeyCode.LeftShift },
                { 0x1D, HidKeyboardKeyCode.LeftControl },
                { 0x38, HidKeyboardKeyCode.LeftAlt },
                { 0x36, HidKeyboardKeyCode.RightShift },
                { 0x9D, HidKeyboardKeyCode.RightControl },
                { 0xB8, HidKeyboardKeyCode.RightAlt },
                { 0x1C, HidKeyboardKeyCode.Return },
                { 0x01, HidKeyboardKeyCode.Escape },
                { 0x3B, HidKeyboardKeyCode.F1 },
                { 0x3C, HidKeyboardKeyCode.F2 },
                { 0x3D, HidKeyboardKeyCode.F3 },
                { 0x3E, HidKeyboardKeyCode.F4 },
                { 0x3F, HidKeyboardKeyCode.F5 },
                { 0x40, HidKeyboardKeyCode.F6 },
                { 0x41, HidKeyboardKeyCode.F7 },
                { 0x42, HidKeyboardKeyCode.F8 },
                { 0x43, HidKeyboardKeyCode.F9 },
                { 0x44, HidKeyboardKeyCode.F10 },
                { 0x57, HidKeyboardKeyCode.F11 },
                { 0x58, HidKeyboardKeyCode.F12 },
                { 0x46, HidKeyboardKeyCode.ScrollLock },
                { 0x1A, HidKeyboardKeyCode.OpenSquareBracket },
                { 0XD2, HidKeyboardKeyCode.Insert },
                { 0XC7, HidKeyboardKeyCode.Home },
                { 0XC9, HidKeyboardKeyCode.PageUp },
                { 0XD3, HidKeyboardKeyCode.Delete },
                { 0XCF, HidKeyboardKeyCode.End },
                { 0XD1, HidKeyboardKeyCode.PageDown },
                { 0XC8, HidKeyboardKeyCode.UpArrow },
                { 0XCB, HidKeyboardKeyCode.LeftArrow },
                { 0XD0, HidKeyboardKeyCode.DownArrow },
                { 0XCD, HidKeyboardKeyCode.RightArrow },
                { 0x45, HidKeyboardKeyCode.NumLock },
                { 0XB5, HidKeyboardKeyCode.KpDivide },
                { 0x37, HidKeyboardKeyCode.KpMultiply },
                { 0x4A, HidKeyboardKeyCode.KpMinus },
                { 0x4E, HidKeyboardKeyCode.KpPlus },
                { 0x9C, HidKeyboardKeyCode.KpEnter },
                { 0x53, HidKeyboardKeyCode.KpPeriod },
                { 0x52, HidKeyboardKeyCode.Kp0 },
                { 0x4F, HidKeyboardKeyCode.Kp1 },
                { 0x50, HidKeyboardKeyCode.Kp2 },
                { 0x51, HidKeyboardKeyCode.Kp3 },
                { 0x4B, HidKeyboardKeyCode.Kp4 },
                { 0x4C, HidKeyboardKeyCode.Kp5 },
                { 0x4D, HidKeyboardKeyCode.Kp6 },
                { 0x47, HidKeyboardKeyCode.Kp7 },
                { 0x48, HidKeyboardKeyCode.Kp8 },
                { 0x49, HidKeyboardKeyCode.Kp9 },
                { 0x1B, HidKeyboardKeyCode.CloseSquareBracket },
                { 0x27, HidKeyboardKeyCode.SemiColon },
                { 0x28, HidKeyboardKeyCode.Apostrophe },
                { 0x33, HidKeyboardKeyCode.Comma },
                { 0x34, HidKeyboardKeyCode.Period },
                { 0x35, HidKeyboardKeyCode.ForwardSlash },
            };

            // Keys are not in numeric order (0x24, 0x30 and others come late), which does not
            // matter for a dictionary; as with the PC table, a repeated key or a repeated HID
            // value makes the static constructor throw.
            s_macScanCodeToHidKeyboardKeyCode = new()
            {
                { 0x00, HidKeyboardKeyCode.A },
                { 0x01, HidKeyboardKeyCode.S },
                { 0x02, HidKeyboardKeyCode.D },
                { 0x03, HidKeyboardKeyCode.F },
                { 0x04, HidKeyboardKeyCode.H },
                { 0x05, HidKeyboardKeyCode.G },
                { 0x06, HidKeyboardKeyCode.Z },
                { 0x07, HidKeyboardKeyCode.X },
                { 0x08, HidKeyboardKeyCode.C },
                { 0x09, HidKeyboardKeyCode.V },
                { 0x0A, HidKeyboardKeyCode.Grave },
                { 0x0B, HidKeyboardKeyCode.B },
                { 0x0C, HidKeyboardKeyCode.Q },
                { 0x0D, HidKeyboardKeyCode.W },
                { 0x0E, HidKeyboardKeyCode.E },
                { 0x0F, HidKeyboardKeyCode.R },
                { 0x10, HidKeyboardKeyCode.Y },
                { 0x11, HidKeyboardKeyCode.T },
                { 0x12, HidKeyboardKeyCode.KEY_1 },
                { 0x13, HidKeyboardKeyCode.KEY_2 },
                { 0x14, HidKeyboardKeyCode.KEY_3 },
                { 0x15, HidKeyboardKeyCode.KEY_4 },
                { 0x16, HidKeyboardKeyCode.KEY_6 },
                { 0x17, HidKeyboardKeyCode.KEY_5 },
                { 0x18, HidKeyboardKeyCode.Equals },
                { 0x19, HidKeyboardKeyCode.KEY_9 },
                { 0x1A, HidKeyboardKeyCode.KEY_7 },
                { 0x1B, HidKeyboardKeyCode.HyphenMinus },
                { 0x1C, HidKeyboardKeyCode.KEY_8 },
                { 0x1D, HidKeyboardKeyCode.KEY_0 },
                { 0x1E, HidKeyboardKeyCode.CloseSquareBracket },
                { 0x1F, HidKeyboardKeyCode.O },
                { 0x20, HidKeyboardKeyCode.U },
                { 0x21, HidKeyboardKeyCode.OpenSquareBracket },
                { 0x22, HidKeyboardKeyCode.I },
                { 0x23, HidKeyboardKeyCode.P },
                { 0x25, HidKeyboardKeyCode.L },
                { 0x26, HidKeyboardKeyCode.J },
                { 0x27, HidKeyboardKeyCode.Apostrophe },
                { 0x28, HidKeyboardKeyCode.K },
                { 0x29, HidKeyboardKeyCode.SemiColon },
                { 0x2A, HidKeyboardKeyCode.Backslash },
                { 0x2B, HidKeyboardKeyCode.Comma },
                { 0x2C, HidKeyboardKeyCode.ForwardSlash },
                { 0x2D, HidKeyboardKeyCode.N },
                { 0x2E, HidKeyboardKeyCode.M },
                { 0x2F, HidKeyboardKeyCode.Period },
                { 0x32, HidKeyboardKeyCode.NonUsBackslash },
                { 0x41, HidKeyboardKeyCode.KpPeriod },
                { 0x43, HidKeyboardKeyCode.KpMultiply },
                { 0x45, HidKeyboardKeyCode.KpPlus },
                { 0x47, HidKeyboardKeyCode.NumLock },
                { 0x4B, HidKeyboardKeyCode.KpDivide },
                { 0x4C, HidKeyboardKeyCode.KpEnter },
                { 0x4E, HidKeyboardKeyCode.KpMinus },
                { 0x51, HidKeyboardKeyCode.KpEquals },
                { 0x52, HidKeyboardKeyCode.Kp0 },
                { 0x53, HidKeyboardKeyCode.Kp1 },
                { 0x54, HidKeyboardKeyCode.Kp2 },
                { 0x55, HidKeyboardKeyCode.Kp3 },
                { 0x56, HidKeyboardKeyCode.Kp4 },
                { 0x57, HidKeyboardKeyCode.Kp5 },
                { 0x58, HidKeyboardKeyCode.Kp6 },
                { 0x59, HidKeyboardKeyCode.Kp7 },
                { 0x5B, HidKeyboardKeyCode.Kp8 },
                { 0x5C, HidKeyboardKeyCode.Kp9 },
                { 0x24, HidKeyboardKeyCode.Return },
                { 0x30, HidKeyboardKeyCode.Tab },
                { 0x31, HidKeyboardKeyCode.Space },
                { 0x33, HidKeyboardKeyCode.BackwardsDelete },
                { 0x35, HidKeyboardKeyCode.Escape },
                { 0x38, HidKeyboardKeyCode.LeftShift },
                { 0x39, HidKeyboardKeyCode.CapsLock },
                { 0x3A, HidKeyboardKeyCode.LeftAlt },
                { 0x3B, HidKeyboardKeyCode.LeftControl },
                { 0x3C, HidKeyboardKeyCode.RightShift },
                { 0x3D, HidKeyboardKeyCode.RightAlt },
                { 0x3E, HidKeyboardKeyCode.RightControl },
                { 0x40, HidKeyboardKeyCode.F17 },
                { 0x48, HidKeyboardKeyCode.VolumeUp },
                { 0x49, HidKeyboardKeyCode.VolumeDown },
                { 0x4A, HidKeyboardKeyCode.Mute },
                { 0x4F, HidKeyboardKeyCode.F18 },
                { 0x50, HidKeyboardKeyCode.F19 },
                { 0x5a, HidKeyboardKeyCode.F20 },
                { 0x60, HidKeyboardKeyCode.F5 },
                { 0x61, HidKeyboardKeyCode.F6 },
                { 0x62, HidKeyboardKeyCode.F7 },
                { 0x63, HidKeyboardKeyCode.F3 },
                { 0x64, HidKeyboardKeyCode.F8 },
                { 0x65, HidKeyboardKeyCode.F9 },
                { 0x67, HidKeyboardKeyCode.F11 },
                { 0x69, HidKeyboardKeyCode.F13 },
                { 0x6A, HidKeyboardKeyCode.F16 },
                { 0x6B, HidKeyboardKeyCode.F14 },
                { 0x6D, HidKeyboardKeyCode.F10 },
                { 0x6F, HidKeyboardKeyCode.F12 },
                { 0x71, HidKeyboardKeyCode.F15 },
                { 0x72, HidKeyboardKeyCode.Help },
                { 0x73, HidKeyboardKeyCode.Home },
                { 0x74, HidKeyboardKeyCode.PageUp },
                { 0x75, HidKeyboardKeyCode.Delete },
                { 0x76, HidKeyboardKeyCode.F4 },
                { 0x77, HidKeyboardKeyCode.End },
                { 0x78, HidKeyboardKeyCode.F2 },
                { 0x79, HidKeyboardKeyCode.PageDown },
                { 0x7A, HidKeyboardKeyCode.F1 },
                { 0x7B, HidKeyboardKeyCode.LeftArrow },
                { 0x7C, HidKeyboardKeyCode.RightArrow },
                { 0x7D, HidKeyboardKeyCode.DownArrow },
                { 0x7E, HidKeyboardKeyCode.UpArrow },
                { 0x5F, HidKeyboardKeyCode.KpJpComma },
                { 0x5D, HidKeyboardKeyCode.Yen },
            };

            // Each forward pair is swapped, e.g. PC (0x1E, A) becomes (A, 0x1E); Add is used
            // rather than the indexer, so a HID code listed twice in the forward table throws
            // instead of one entry silently replacing the other.
            s_hidKeyboardKeyCodeToPcScanCode = new();
            foreach ( var item in s_pcScanCodeToHidKeyboardKeyCode )
            {
                s_hidKeyboardKeyCodeToPcScanCode.Add(item.Value, item.Key);
            }

            // Same swap for the Mac table, e.g. (0x00, A) becomes (A, 0x00), which is what lets a
            // PC 0x1E reach Mac 0x00 through the HID code A.
            s_hidKeyboardKeyCodeToMacScanCode = new();
            foreach ( var item in s_macScanCodeToHidKeyboardKeyCode )
            {
                s_hidKeyboardKeyCodeToMacScanCode.Add(item.Value, item.Key);
            }
        }

        /// <summary>
        /// TryGetValue writes the result and the out value together; e.g. A gives true and 0x1E,
        /// while Help, which only the Mac table lists, gives false and leaves pcScanCode at 0.
        /// </summary>
        public static bool GetPcScanCodeFromHidKeyCode(HidKeyboardKeyCode hidKeyboardKeyCode, out int pcScanCode)
        {
            return s_hidKeyboardKeyCodeToPcScanCode.TryGetValue(hidKeyboardKeyCode, out pcScanCode);
        }

        /// <summary>
        /// Mirror of the PC lookup against the Mac reverse table; e.g. NonUsBackslash gives true
        /// and 0x32, while Insert gives false and 0.
        /// </summary>
        public static bool GetMacScanCodeFromHidKeyCode(HidKeyboardKeyCode hidKeyboardKeyCode, out int macScanCode)
        {
            return s_hidKeyboardKeyCodeToMacScanCode.TryGetValue(hidKeyboardKeyCode, out macScanCode);
        }

        /// <summary>
        /// Exact int lookup in the hand-written PC table; any int, including a negative one, is
        /// accepted, and an unlisted value simply returns false.
        /// </summary>
        public static bool GetHidKeyCodeFromPcScanCode(int pcScanCode, out HidKeyboardKeyCode hidKeyboardKeyCode)
        {
            if ( s_pcScanCodeToHidKeyboardKeyCode.TryGetValue(pcScanCode, out hidKeyboardKeyCode) )
            {
                return true;
            }

            // On a miss the caller gets default(HidKeyboardKeyCode), the enum's zero value,
            // together with false, so callers must check the bool rather than the out value.
            hidKeyboardKeyCode = default(HidKeyboardKeyCode);
            return false;
        }

        /// <summary>
        /// Same as the PC lookup but against the Mac table; e.g. 0x24 gives Return, while 0x34,
        /// which is not listed, gives false.
        /// </summary>
        public static bool GetHidKeyCodeFromMacScanCode(int macScanCode, out HidKeyboardKeyCode hidKeyboardKeyCode)
        {
            if ( s_macScanCodeToHidKeyboardKeyCode.TryGetValue(macScanCode, out hidKeyboardKeyCode) )
            {
                return true;
            }

            // As in the PC lookup, a miss yields the enum's zero value alongside false.
            hidKeyboardKeyCode = default(HidKeyboardKeyCode);
            return false;
        }
    }
}
