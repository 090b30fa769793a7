using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik;
using System.Collections.Generic;
using PRIRORA.GenericFunctionLib;
using PRIRORA.AssignerLib;


namespace PRIRORA.ControlRoomCore.Functions.Common
{
    /// <summary>
    /// Provides a list of HID key commands to be used as defaults.
    /// </summary>
    public static class PredefinedShortcuts
    {
        /// <summary>
        /// Builds a list of <see cref="HidKeyCommand"/>s.
        /// </summary>
        /// <returns>A list of <see cref="HidKeyCommand"/>.</returns>
        public static List<HidKeyCommand> BuildHidKeyCommandList()
        {
            List<HidKeyCommand> hidKeyList;

            // A new list is built on each call, so callers may change it freely.
            if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.Windows)
            {
                hidKeyList = new List<HidKeyCommand>
                {
                };
            }
            else if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.MacOS)
            {
                hidKeyList = new List<HidKeyCommand>
                {
                };
            }
            else
            {
                hidKeyList = new List<HidKeyCommand>
                {
                };
            }

            return hidKeyList;
        }
    }
}
