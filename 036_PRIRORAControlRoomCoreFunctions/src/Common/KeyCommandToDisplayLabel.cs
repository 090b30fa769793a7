/*
 * Turns a sequence of HID key commands into a short, space-separated label for display, such as
 * "Shift Ctrl F5". GetShortDisplayLabel walks the commands in order and prints a modifier name
 * only the first time that modifier appears in the sequence. It then resolves the key itself,
 * first from a fixed table of named keys. Otherwise it converts the HID code to a platform scan
 * code and asks the operating system's current keyboard layout for the character: user32
 * MapVirtualKey on Windows, Carbon UCKeyTranslate on macOS. A failure at any lookup step is traced
 * as a warning and shown as "?".
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using PRIRORA.CoreFoundation;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using static PRIRORA.TalbeVik.ScanCodeToHidKeyCode;
using OSStatus = System.Int32;
using StringRef = System.IntPtr;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    using Utils = PRIRORA.CoreFoundation.Utils;

    public static class KeyCommandToDisplayLabel
    {
        /// <summary>
        /// Written between two parts only after a non-empty part has already been written; see
        /// AppendWithSeparator.
        /// </summary>
        private const string CharacterSeparator = " ";

        /// <summary>
        /// Shown when a HID code has no scan code, or its scan code gives no printable label from
        /// the layout.
        /// </summary>
        private const string UnknownCharLabel = "?";

        private const string ShiftLabel = "Shift";
        private const string ControlLabel = "Ctrl";
        /// <summary>
        /// Alt and Command get platform-specific names, chosen by IsMacOS at each use; Shift and
        /// Control read the same on both platforms.
        /// </summary>
        private const string PcAltLabel = "Alt";
        private const string MacAltLabel = "Opt";
        private const string PcCommandLabel = "Win";
        private const string MacCommandLabel = "Cmd";

        /// <summary>
        /// Only warnings and above pass at this level, so the Verbose traces of resolved labels in
        /// the two lookup methods stay silent unless the level is raised.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("KeyCommandToDisplayLabel", SourceLevels.Warning);

        /// <summary>
        /// Fixed labels for navigation, editing, keypad and function keys. A HID code found here
        /// skips the OS layout lookup entirely. Keypad digits carry an "N" prefix, so keypad "N5"
        /// and a main-row "5" from the layout stay distinct.
        /// </summary>
        private static readonly Dictionary<HidKeyboardKeyCode, string> s_knownHidKeyCodeMappings = new Dictionary<HidKeyboardKeyCode, string>
        {
            { HidKeyboardKeyCode.Backspace, "Bksp" },
            { HidKeyboardKeyCode.Tab, "Tab" },
            { HidKeyboardKeyCode.Return, "Rtn" },
            { HidKeyboardKeyCode.Escape, "Esc" },
            { HidKeyboardKeyCode.Space, "Space" },
            { HidKeyboardKeyCode.PageUp, "PgUp" },
            { HidKeyboardKeyCode.PageDown, "PgDn" },
            { HidKeyboardKeyCode.End, "End" },
            { HidKeyboardKeyCode.Home, "Home" },
            { HidKeyboardKeyCode.LeftArrow, "Left" },
            { HidKeyboardKeyCode.UpArrow, "Up" },
            { HidKeyboardKeyCode.RightArrow, "Right" },
            { HidKeyboardKeyCode.DownArrow, "Down" },
            { HidKeyboardKeyCode.Insert, "Ins" },
            { HidKeyboardKeyCode.Delete, "Del" },
            { HidKeyboardKeyCode.NumLock, "NumL" },
            { HidKeyboardKeyCode.Keypad0, "N0" },
            { HidKeyboardKeyCode.Keypad1, "N1" },
            { HidKeyboardKeyCode.Keypad2, "N2" },
            { HidKeyboardKeyCode.Keypad3, "N3" },
            { HidKeyboardKeyCode.Keypad4, "N4" },
            { HidKeyboardKeyCode.Keypad5, "N5" },
            { HidKeyboardKeyCode.Keypad6, "N6" },
            { HidKeyboardKeyCode.Keypad7, "N7" },
            { HidKeyboardKeyCode.Keypad8, "N8" },
            { HidKeyboardKeyCode.Keypad9, "N9" },
            { HidKeyboardKeyCode.KeypadPeriod, "N." },
            { HidKeyboardKeyCode.KeypadEqual, "=" },
            { HidKeyboardKeyCode.KeypadDivide, "/" },
            { HidKeyboardKeyCode.KeypadMultiply, "*" },
            { HidKeyboardKeyCode.KeypadMinus, "-" },
            { HidKeyboardKeyCode.KeypadPlus, "+" },
            { HidKeyboardKeyCode.KeypadEnter, "Enter" },
            { HidKeyboardKeyCode.F1, "F1" },
            { HidKeyboardKeyCode.F2, "F2" },
            { HidKeyboardKeyCode.F3, "F3" },
            { HidKeyboardKeyCode.F4, "F4" },
            { HidKeyboardKeyCode.F5, "F5" },
            { HidKeyboardKeyCode.F6, "F6" },
            { HidKeyboardKeyCode.F7, "F7" },
            { HidKeyboardKeyCode.F8, "F8" },
            { HidKeyboardKeyCode.F9, "F9" },
            { HidKeyboardKeyCode.F10, "F10" },
            { HidKeyboardKeyCode.F11, "F11" },
            { HidKeyboardKeyCode.F12, "F12" },
            { HidKeyboardKeyCode.F13, "F13" },
            { HidKeyboardKeyCode.F14, "F14" },
            { HidKeyboardKeyCode.F15, "F15" },
            { HidKeyboardKeyCode.F16, "F16" },
            { HidKeyboardKeyCode.F17, "F17" },
            { HidKeyboardKeyCode.F18, "F18" },
            { HidKeyboardKeyCode.F19, "F19" },
            { HidKeyboardKeyCode.F20, "F20" },
            { HidKeyboardKeyCode.F21, "F21" },
            { HidKeyboardKeyCode.F22, "F22" },
            { HidKeyboardKeyCode.F23, "F23" },
            { HidKeyboardKeyCode.F24, "F24" },
        };

        /// <summary>
        /// Returns an empty string when the command array is null or empty. Modifiers build up
        /// across the sequence: each command adds only the modifier flags not printed by an earlier
        /// one. So [Ctrl+A, Ctrl+B] reads "Ctrl A B" and [Ctrl+A, Ctrl+Shift+B] reads "Ctrl A Shift
        /// B". Tracking is per flag, so a RightShift after an earlier LeftShift prints "Shift"
        /// again. Within one command the order is always Shift, Ctrl, Alt/Opt, Win/Cmd.
        /// </summary>
        public static string GetShortDisplayLabel(this KeyCommandValueEventArgs keyCommandValueEventArgs)
        {
            var stringBuilder = new StringBuilder();

            if (keyCommandValueEventArgs.HidKeyCommandArrayValue != null)
            {
                // Stays true until a non-empty part is written and is passed by ref, so every
                // AppendWithSeparator call in the loop shares and updates it.
                var firstChar = true;
                var previousModifiers = HidKeyboardModifierKeys.None;
                foreach (var keyCommand in keyCommandValueEventArgs.HidKeyCommandArrayValue)
                {
                    // Removes the flags already printed by earlier commands in this sequence.
                    var keyModifiersToUse = keyCommand.Modifiers & (~previousModifiers);

                    if (keyModifiersToUse.HasFlag(HidKeyboardModifierKeys.LeftShift) || keyModifiersToUse.HasFlag(HidKeyboardModifierKeys.RightShift))
                    {
                        stringBuilder.AppendWithSeparator(ShiftLabel, ref firstChar);
                    }
                    if (keyModifiersToUse.HasFlag(HidKeyboardModifierKeys.LeftControl) || keyModifiersToUse.HasFlag(HidKeyboardModifierKeys.RightControl))
                    {
                        stringBuilder.AppendWithSeparator(ControlLabel, ref firstChar);
                    }
                    if (keyModifiersToUse.HasFlag(HidKeyboardModifierKeys.LeftAlt) || keyModifiersToUse.HasFlag(HidKeyboardModifierKeys.RightAlt))
                    {
                        stringBuilder.AppendWithSeparator(IsMacOS() ? MacAltLabel : PcAltLabel, ref firstChar);
                    }
                    if (keyModifiersToUse.HasFlag(HidKeyboardModifierKeys.LeftCommand) || keyModifiersToUse.HasFlag(HidKeyboardModifierKeys.RightCommand))
                    {
                        stringBuilder.AppendWithSeparator(IsMacOS() ? MacCommandLabel : PcCommandLabel, ref firstChar);
                    }

                    // The set of printed flags only grows, so later commands never repeat a
                    // modifier flag already shown.
                    previousModifiers |= keyModifiersToUse;

                    var hidKeyCode = keyCommand.HidKeyCode;

                    string label;
                    // An Unknown key adds an empty part. A separator is still written before it
                    // once earlier parts exist, so Shift with an Unknown key yields "Shift " with
                    // a trailing space.
                    if (hidKeyCode == HidKeyboardKeyCode.Unknown)
                    {
                        label = string.Empty;
                    }
                    else if (!s_knownHidKeyCodeMappings.TryGetValue(hidKeyCode, out label))
                    {
                        // Two-step fallback for keys not in the table: HID code to the platform's
                        // scan code, then scan code to the layout's character. On Windows,
                        // macScanCode holds the PC scan code.
                        if (!(IsMacOS() ? GetMacScanCodeFromHidKeyCode(hidKeyCode, out var macScanCode) : GetPcScanCodeFromHidKeyCode(hidKeyCode, out macScanCode)))
                        {
                            s_trace.TraceEvent(TraceEventType.Warning, "Failed to find ScanCode from HID KeyCode {0}", hidKeyCode);
                            label = UnknownCharLabel;
                        }
                        else if (!(IsMacOS() ? MacGetVirtualKeyCodeFromScanCode(macScanCode, out label) : WindowsGetKeyLabelFromScanCode(macScanCode, out label)))
                        {
                            s_trace.TraceEvent(TraceEventType.Warning, "Failed to find Key Label from ScanCode {0}", macScanCode);
                            label = UnknownCharLabel;
                        }
                    }

                    stringBuilder.AppendWithSeparator(label, ref firstChar);
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Maps a PC scan code to a virtual-key code, then maps that virtual-key code to the
        /// character MapVirtualKey reports for it. For letter keys this character is the uppercase
        /// letter. Returns false with a null label when there is no virtual key or the character is
        /// a control character.
        /// </summary>
        private static bool WindowsGetKeyLabelFromScanCode(int pcScanCode, out string keyLabel)
        {
            try
            {
                // MapVirtualKey returns 0 when the scan code has no virtual-key mapping.
                var vkCode = NativeMethods.MapVirtualKey((uint)pcScanCode, NativeMethods.MAPVK_VSC_TO_VK);
                if (vkCode == 0)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, "Failed to find Windows Virtual KeyCode from ScanCode {0}", pcScanCode);
                    keyLabel = null;
                }
                else
                {
                    // The char cast keeps only the low 16 bits of the returned value, so the high
                    // bit that MAPVK_VK_TO_CHAR sets for dead keys is dropped.
                    var keyChar = (char)NativeMethods.MapVirtualKey(vkCode, NativeMethods.MAPVK_VK_TO_CHAR);
                    // A non-printing key gives a control character, which yields no label; the
                    // caller then shows "?".
                    keyLabel = char.IsControl(keyChar) ? null : keyChar.ToString();
                    s_trace.TraceEvent(TraceEventType.Verbose, "WindowsGetKeyLabelFromScanCode got label \"{0}\" from ScanCode {1} (vcc 0x{2:X}, char 0x{3:x})", keyLabel, pcScanCode, vkCode, (int)keyChar);
                }
            }
            catch
            {
                // Any exception becomes a false result, for example a missing user32 on a
                // non-Windows host. It is rethrown instead when the process is set to let
                // unhandled exceptions terminate it.
                keyLabel = null;
                if (PRIRORA.UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }

            // Success depends only on the label being non-null.
            return keyLabel != null;
        }

        /// <summary>
        /// Reads the Unicode layout data of the current keyboard input source. It runs
        /// UCKeyTranslate on the scan code as a key-down with no modifiers and uppercases the
        /// result invariantly, so "a" becomes "A". Returns false with a null label when any step
        /// yields no data or UCKeyTranslate returns a nonzero OSStatus.
        /// </summary>
        private static bool MacGetVirtualKeyCodeFromScanCode(int macScanCode, out string keyLabel)
        {
            // All four start as zero, so the finally block can run on any path;
            // Marshal.FreeHGlobal ignores IntPtr.Zero, so buffers that were never allocated are
            // skipped.
            var currentInputSource = IntPtr.Zero;
            var deadKeyState = IntPtr.Zero;
            var unicodeName = IntPtr.Zero;
            var actualStringLength = IntPtr.Zero;
            try
            {
                // get the user's current key layout data
                currentInputSource = NativeMethods.TISCopyCurrentKeyboardInputSource();
                if (currentInputSource != IntPtr.Zero)
                {
                    StringRef propertyKey = Utils.ToStringRef("TISPropertyUnicodeKeyLayoutData");
                    IntPtr unicodeKeyLayoutPtr = NativeMethods.TISGetInputSourceProperty(currentInputSource, propertyKey);
                    if (unicodeKeyLayoutPtr != IntPtr.Zero)
                    {
                        // This pointer refers into data held by currentInputSource. It is used
                        // before that source is released in the finally block.
                        var keyLayoutDataBytePtr = Utils.DataGetBytePtr(unicodeKeyLayoutPtr);
                        if (keyLayoutDataBytePtr != IntPtr.Zero)
                        {
                            // Create zero'd memory blocks to be populated in UCKeyTranslate...
                            deadKeyState = Marshal.AllocHGlobal(sizeof(int)); // dead-key state is 4 bytes
                            // AllocHGlobal does not clear memory, so each buffer is zeroed by
                            // copying in a zero array. A zero dead-key state means no dead key is
                            // pending.
                            Marshal.Copy(new byte[sizeof(int)], 0, deadKeyState, sizeof(int));

                            unicodeName = Marshal.AllocHGlobal(sizeof(long)); // room for up to 4 UTF-16 characters
                            Marshal.Copy(new byte[sizeof(long)], 0, unicodeName, sizeof(long));

                            actualStringLength = Marshal.AllocHGlobal(sizeof(long)); // Sizeof(UInt64) = max required is 8 bytes
                            Marshal.Copy(new byte[sizeof(long)], 0, actualStringLength, sizeof(long));

                            // call UCKeyTranslate, placing the output in unicodeName
                            var keyboardType = NativeMethods.LMGetKbdType();

                            // A modifier state of 0 means no modifiers. The capacity of 4 matches
                            // the 8-byte unicodeName buffer, which holds four UTF-16 units.
                            var status = NativeMethods.UCKeyTranslate(keyLayoutDataBytePtr, (ushort)macScanCode, NativeMethods.UcKeyActionDown,
                                0, keyboardType, NativeMethods.UcKeyTranslateNoDeadKeysBit, deadKeyState,
                                4, actualStringLength, unicodeName);

                            // An OSStatus of 0 means no error.
                            if (status == 0)
                            {
                                long[] outLength = new long[1];
                                // The length is read as a 64-bit value, matching the 8-byte buffer
                                // allocated for it.
                                Marshal.Copy(actualStringLength, outLength, 0, 1);

                                // The length counts UTF-16 units, and PtrToStringUni reads exactly
                                // that many. A zero length gives an empty, non-null label, which
                                // counts as success.
                                keyLabel = Marshal.PtrToStringUni(unicodeName, (int)outLength[0]).ToUpperInvariant();

                                s_trace.TraceEvent(TraceEventType.Verbose, "MacGetVirtualKeyCodeFromScanCode got label \"{0}\" from ScanCode {1}", keyLabel, macScanCode);
                            }
                            else
                            {
                                s_trace.TraceEvent(TraceEventType.Warning, "UCKeyTranslate failed to find MAC unicodeString from ScanCode {0}, OSStatus: {1}", macScanCode, status);
                                keyLabel = null;
                            }
                        }
                        else
                        {
                            s_trace.TraceEvent(TraceEventType.Warning, "NativeMethods.CFDataGetBytePtr method returned IntPtr.Zero");
                            keyLabel = null;
                        }
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, "NativeMethods.TISGetInputSourceProperty method returned IntPtr.Zero");
                        keyLabel = null;
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, "NativeMethods.TISCopyCurrentKeyboardInputSource method returned IntPtr.Zero");
                    keyLabel = null;
                }
            }
            catch
            {
                keyLabel = null;
                // Same rule as the Windows path: swallow the exception and return false, unless
                // unhandled exceptions are set to terminate the process.
                if (PRIRORA.UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                // Releases the input source copied by TISCopyCurrentKeyboardInputSource; this line
                // runs on every path.
                Utils.Release(currentInputSource);

                // Free our buffers
                Marshal.FreeHGlobal(deadKeyState);
                Marshal.FreeHGlobal(unicodeName);
                Marshal.FreeHGlobal(actualStringLength);
            }

            return keyLabel != null;
        }

        /// <summary>
        /// Writes the separator only after a non-empty part has been written, then appends value.
        /// firstChar turns false only for non-empty values, so leading null or empty parts leave no
        /// leading space. For example, an Unknown key followed by "A" gives "A". Returns the
        /// builder for chaining.
        /// </summary>
        private static StringBuilder AppendWithSeparator(this StringBuilder stringBuilder, string value, ref bool firstChar)
        {
            if (!firstChar)
            {
                stringBuilder.Append(CharacterSeparator);
            }

            if (!string.IsNullOrEmpty(value))
            {
                firstChar = false;
            }

            return stringBuilder.Append(value);
        }

        private static bool IsMacOS()
        {
            // The platform is checked on every call; the result is not cached.
            return PRIRORA.TalbeVik.ProcessUtil.SoftwarePlatform == SoftwarePlatform.MacOS;
        }

        /// <summary>
        /// Carbon entry points resolve only on macOS and user32 only on Windows. Each is called
        /// only from the branch that IsMacOS selects for its platform.
        /// </summary>
        private static class NativeMethods
        {
            private const string PcLibraryName = "user32.dll";
            private const string CarbonLibraryName = "/System/Library/Frameworks/Carbon.framework/Versions/Current/Carbon";

            /// <summary>
            /// Key action passed to UCKeyTranslate: translate as a key press.
            /// </summary>
            internal const ushort UcKeyActionDown = 0;
            internal const uint UcKeyTranslateNoDeadKeysBit = 0x00000000;

            /// <summary>
            /// Win32 MapVirtualKey mapping types: scan code to virtual key, and virtual key to
            /// character.
            /// </summary>
            public const int MAPVK_VSC_TO_VK = 0x01;
            public const int MAPVK_VK_TO_CHAR = 0x02;

            #region MAC Methods

            [DllImport(CarbonLibraryName)]
            internal static extern StringRef TISCopyCurrentKeyboardInputSource();

            [DllImport(CarbonLibraryName)]
            internal static extern StringRef TISGetInputSourceProperty(StringRef inputSource, StringRef propertyKey);

            [DllImport(CarbonLibraryName)]
            internal static extern OSStatus UCKeyTranslate(
                StringRef keyLayoutPtr,	/* keyLayoutPtr points to 'uchr' resource */
                ushort virtualKeyCode,
                ushort keyAction,
                uint modifierKeyState,
                uint keyboardType,
                uint keyTranslateOptions,
                IntPtr deadKeyState,   /* pointer to dead-key state, persistent for each 'uchr'*/
                ulong maxStringLength,   /* capacity of unicodeString */
                IntPtr actualStringLength,   /* actual length of unicodeString - set on return */
                IntPtr unicodeString         /* buffer to receive output - modified on return */
            );

            /// <summary>
            /// Supplies the hardware keyboard type that UCKeyTranslate needs with the layout data.
            /// </summary>
            [DllImport(CarbonLibraryName)]
            internal static extern byte LMGetKbdType();

            #endregion

            #region PC Methods
            [DllImport(PcLibraryName)]
            internal static extern uint MapVirtualKey(uint uCode, uint uMapType);
            #endregion
        }
    }
}
