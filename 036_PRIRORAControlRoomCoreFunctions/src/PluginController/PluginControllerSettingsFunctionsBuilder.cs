/*
 * Registers the plugin controller's per-console settings: an LCD screen saver timeout and three
 * follow options. All of them sit under one revert function named "PluginControllerRevertConfig".
 */
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;
using PRIRORA.CmdInterp;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.ControlRoomCore.Functions.Common;
using PRIRORA.DawControlAssigner;

namespace PRIRORA.ControlRoomCore.Functions.PluginController
{
    public static class PluginControllerSettingsFunctionsBuilder
    {
        public static void BuildFunctions()
        {
            // The settings registered below are grouped under this function, which is created per
            // console with both trailing arguments set to 0.
            RevertAssignerFunction func = new RevertAssignerFunction("PluginControllerRevertConfig", AssignerRegularity.PerConsole, 0, 0);
            // Each setting carries a short code and a display name, and keeps its data in the
            // plugin controller file's Misc category.
            func.RegisterFunction(new ScreenSaverTimePeriodFunction("PluginControllerLcdTimeout", AssignerRegularity.PerConsole, 0, 0, new string[] { "UCSS", "UC1 Screen Saver Time" }, FileStorageFileId.PluginController, FileStorageCategory.Misc));
            // Each follow option starts as false: BoolValueEventArgs.False is passed as its
            // initial value, which the timeout setting does not take.
            func.RegisterFunction(new FollowStateFunction("MixerScreenFollowsSelectedChan", AssignerRegularity.PerConsole, 0, 0, new string[] {"MFOL", "Mix Screen Follows Selected Chan"}, FileStorageFileId.PluginController, FileStorageCategory.Misc, BoolValueEventArgs.False) );
            func.RegisterFunction(new FollowStateFunction("ChanSlotFollowsStripControl", AssignerRegularity.PerConsole, 0, 0, new string[] { "CFOL", "Chan Selection Follows Control" }, FileStorageFileId.PluginController, FileStorageCategory.Misc, BoolValueEventArgs.False));
            func.RegisterFunction(new FollowStateFunction("BusSlotFollowsBusControl", AssignerRegularity.PerConsole, 0, 0, new string[] { "BFOL", "Bus Selection Follows Control" }, FileStorageFileId.PluginController, FileStorageCategory.Misc, BoolValueEventArgs.False));
        }
    }
}
