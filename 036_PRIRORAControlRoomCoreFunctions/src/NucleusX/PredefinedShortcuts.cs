/*
 * Provides a builder for a list of HID key commands; as written, each call returns a new, empty
 * list.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
    public static class PredefinedShortcuts
    {
        public static List<HidKeyCommand> BuildHidKeyCommandList()
        {
            List<HidKeyCommand> hidKeys = new List<HidKeyCommand>();

            return hidKeys;
        }
    }
}
