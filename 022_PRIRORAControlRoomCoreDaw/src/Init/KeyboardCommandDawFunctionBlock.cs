/*
 * Builds four keyboard soft-key functions that send Up, Down, Left and Right key chords, with the
 * modifier keys chosen by operating system. Each function is created with its LED off, then stored
 * with a red base colour and kept in a private list.
 */
namespace PRIRORA.ControlRoomCore.Daw.Init
{
    using System.Collections.Generic;
    using PRIRORA.AssignerLib;
    using PRIRORA.NetworkTypes;
    using PRIRORA.PriroraDeviceControlsEx;
    using PRIRORA.TalbeVik;

    public class KeyboardCommandDawFunctionBlock
    {
        private readonly List<KeyboardSoftKeyAssignerFunction> m_allFunctions = new List<KeyboardSoftKeyAssignerFunction>();

	    /// <summary>
	    /// Fallback base colour for StoreAssignerFunction; it must be set before the first store
	    /// call, which is why the constructor assigns it first.
	    /// </summary>
	    private readonly LedColourType m_defaultFunctionColour;

        public KeyboardCommandDawFunctionBlock()
        {
            m_defaultFunctionColour = LedColourType.LedOff;
	        // The platform is read once, so the chosen chords stay fixed for the lifetime of this
	        // object.
	        var isMac = ProcessUtil.SoftwarePlatform == SoftwarePlatform.MacOS;

	        // Up and Down use Right Control on macOS and Left Alt elsewhere, together with the
	        // arrow keys.
	        StoreAssignerFunction(new KeyboardSoftKeyAssignerFunction(
		        "PRIRORAHuiUp", AssignerRegularity.WholeConsole, default, default,
		        new [] { "Up", "PRIRORA Up" },
		        new HidKeyCommand( isMac ? HidKeyboardModifierKeys.ModifierKeyRightControl : HidKeyboardModifierKeys.ModifierKeyLeftAlt, HidKeyboardKeyCode.UpArrow), LedColourType.LedOff), LedColourType.LedRed);
	        StoreAssignerFunction(new KeyboardSoftKeyAssignerFunction(
		        "PRIRORAHuiDown", AssignerRegularity.WholeConsole, default, default,
		        new [] { "Down", "PRIRORA Down" },
		        new HidKeyCommand( isMac ? HidKeyboardModifierKeys.ModifierKeyRightControl : HidKeyboardModifierKeys.ModifierKeyLeftAlt, HidKeyboardKeyCode.DownArrow), LedColourType.LedOff), LedColourType.LedRed);
	        // Left and Right use Left Control on macOS and Left Shift elsewhere, together with the
	        // bracket keys.
	        StoreAssignerFunction(new KeyboardSoftKeyAssignerFunction(
		        "PRIRORAHuiLeft", AssignerRegularity.WholeConsole, default, default,
		        new [] { "Left", "PRIRORA Left" },
		        new HidKeyCommand( isMac ? HidKeyboardModifierKeys.ModifierKeyLeftControl : HidKeyboardModifierKeys.ModifierKeyLeftShift, HidKeyboardKeyCode.OpenBracket), LedColourType.LedOff), LedColourType.LedRed);
	        StoreAssignerFunction(new KeyboardSoftKeyAssignerFunction(
		        "PRIRORAHuiRight", AssignerRegularity.WholeConsole, default, default,
		        new [] { "Right", "PRIRORA Right" },
		        new HidKeyCommand( isMac ? HidKeyboardModifierKeys.ModifierKeyLeftControl : HidKeyboardModifierKeys.ModifierKeyLeftShift, HidKeyboardKeyCode.CloseBracket), LedColourType.LedOff), LedColourType.LedRed);
        }

        private void StoreAssignerFunction(KeyboardSoftKeyAssignerFunction assignerFunction, LedColourType? baseColour = null)
        {
            // A null colour falls back to the default: leaving out the argument gives LedOff,
            // while passing LedRed gives LedRed.
            var userColourSet = baseColour == null ? m_defaultFunctionColour : baseColour.GetValueOrDefault();

            m_allFunctions.Add(assignerFunction);
            assignerFunction.SetBaseColour(userColourSet, true);
        }
    }
}
