/*
 * Builds a keyboard ID dismiss soft key assigner function for each tile regular of the NucleusX
 * and UF1 tile regularities, each sending a fixed HID key sequence. The constructor does all the
 * work, and StoreAssignerFunction records each function in m_allFunctions and sets its base
 * colour.
 */
using System;
using System.Collections.Generic;
using PRIRORA.ControlRoomCore.Functions.Common;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.PriroraDeviceControlsEx;

namespace PRIRORA.ControlRoomCore.Functions
{
    public class KeyboardCommandFunctions
    {
        public KeyboardCommandFunctions()
        {
            // The delegate given with each regularity is passed to every function built for it as
            // isRequiredTileTypeDelegate, together with that tile regular.
            CreateTileKeyboardDismissFunctions(AssignerRegularity.NucleusXTile, tt => tt.IsNucleusXTileType());
            CreateTileKeyboardDismissFunctions(AssignerRegularity.Uf1Tile, tt => tt.IsUf1TileType());
        }

        private readonly LedColourType m_defaultFunctionColour;
        private readonly List<KeyboardSoftKeyAssignerFunction> m_allFunctions = new List<KeyboardSoftKeyAssignerFunction>();

        /// <summary>
        /// Uses baseColour when given, otherwise m_defaultFunctionColour; SetBaseColour is called
        /// after the function is added to the list.
        /// </summary>
        private void StoreAssignerFunction(KeyboardSoftKeyAssignerFunction assignerFunction, LedColourType? baseColour = null)
        {
            var colourToUse = baseColour ?? m_defaultFunctionColour;
            m_allFunctions.Add(assignerFunction);
            assignerFunction.SetBaseColour(colourToUse);
        }

        private void CreateTileKeyboardDismissFunctions(AssignerRegularity tileRegularity, Func<TileType, bool> isRequiredTileTypeDelegate)
        {
            foreach (var regular in tileRegularity.AllRegulars())
            {
                // One function per tile regular, all named KeyboardIdDismiss with index 0 and told
                // apart by regular. The sequence is A three times, then Enter. The function is
                // built with Blue, but StoreAssignerFunction then calls SetBaseColour with White.
                StoreAssignerFunction(new SpecificTileKeyboardSoftKeyAssignerFunction(
                    name: "KeyboardIdDismiss",
                    regularity: tileRegularity,
                    regular: regular,
                    index: 0,
                    legends: new[] {"MKID", "MacKeyID", "Mac Keyboard ID Dismiss"},
                    keySequence: new[]
                    {
                        new HidKeyCommand(HidKeyboardModifierKeys.ModNone, HidKeyboardKeyCode.KeyA, 0),
                        new HidKeyCommand(HidKeyboardModifierKeys.ModNone, HidKeyboardKeyCode.KeyA, 0),
                        new HidKeyCommand(HidKeyboardModifierKeys.ModNone, HidKeyboardKeyCode.KeyA, 0),
                        new HidKeyCommand(HidKeyboardModifierKeys.ModNone, HidKeyboardKeyCode.Enter, 200)
                    },
                    isRequiredTileTypeDelegate: isRequiredTileTypeDelegate,
                    requiredTileRegular: regular,
                    baseColour: LedColourType.Blue), LedColourType.White);
            }
        }

    }
}
