/*
 * Builds one keyboard-ID-dismiss soft-key assigner function for each NucleusX regular and keeps
 * them in a list. Each one sends the dismiss sequence, is limited to NucleusX tile types, and gets
 * magenta as its base colour instead of the black default.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.ControlRoomCore.Functions.Common;
using PRIRORA.PriroraDeviceControlsEx;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
    public class KeyboardCommandFunctions
    {
        public KeyboardCommandFunctions()
        {
            // Each function uses index 0, and its regular is passed both as the function's regular
            // and again after the tile-type filter.
            foreach (int regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.NucleusX))
            {
                StoreAssignerFunction(
                    new SpecificTileKeyboardSoftKeyAssignerFunction(
                        s_keyboardIdDismiss,
                        AssignerRegularity.NucleusX,
                        regular,
                        0,
                        s_keyboardIdDismissDescriptions,
                        s_keyboardIdDismissCommands,
                        TileTypeExtensions.IsNucleusXTileType,
                        regular,
                        LedColourType.Black),
                    LedColourType.Magenta);
            }
        }

        /// <summary>
        /// Records the function and applies its base colour; a null colour falls back to the class
        /// default of black.
        /// </summary>
        private void StoreAssignerFunction(KeyboardSoftKeyAssignerFunction assignerFunction,
                                           LedColourType? baseColour = null)
        {
            LedColourType selectedBaseColour = baseColour ?? m_defaultFunctionColour;

            m_allFunctions.Add(assignerFunction);
            assignerFunction.SetBaseColour(selectedBaseColour);
        }

        private const string s_keyboardIdDismiss = "KeyboardIdDismiss";

        private static readonly string[] s_keyboardIdDismissDescriptions = { "KeyID", "Keyboard ID Dismiss" };

        /// <summary>
        /// Three unmodified A presses followed by Enter, with Enter alone carrying 200 as its third
        /// argument.
        /// </summary>
        private static readonly HidKeyCommand[] s_keyboardIdDismissCommands =
        {
            new HidKeyCommand(HidKeyboardModifierKeys.None, HidKeyboardKeyCode.A, 0),
            new HidKeyCommand(HidKeyboardModifierKeys.None, HidKeyboardKeyCode.A, 0),
            new HidKeyCommand(HidKeyboardModifierKeys.None, HidKeyboardKeyCode.A, 0),
            new HidKeyCommand(HidKeyboardModifierKeys.None, HidKeyboardKeyCode.Enter, 200)
        };

        private readonly LedColourType m_defaultFunctionColour = LedColourType.Black;
        private readonly List<KeyboardSoftKeyAssignerFunction> m_allFunctions = new List<KeyboardSoftKeyAssignerFunction>();
    }
}
