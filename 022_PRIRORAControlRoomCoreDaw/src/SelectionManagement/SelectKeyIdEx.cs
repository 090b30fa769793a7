/*
 * Extension helpers for the SelectKeyId flags enum: a test for exactly one set bit, and a list of
 * every enum value that passes it, built once when the type initialises.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.ControlRoomCore.Daw.SelectionManagement
{
    public static class SelectKeyIdEx
    {
        public const SelectKeyId LastSingleSelectionId = SelectKeyId.Auto;

        public static bool IsSingleKey(this SelectKeyId selectKeyId)
        {
            // x & (x - 1) clears the lowest set bit, so it is zero only for powers of two; for
            // example 4 & 3 = 0, but 6 & 5 = 4.
            return (selectKeyId != SelectKeyId.None) && ((selectKeyId & (selectKeyId - 1)) == 0);
        }

        public static IReadOnlyList<SelectKeyId> AllSingleSelectKeyIds { get; } =
            System.Enum.GetValues(typeof(SelectKeyId)).Cast<SelectKeyId>().Where(curSelectKeyId => curSelectKeyId.IsSingleKey()).ToList();
    }
}
