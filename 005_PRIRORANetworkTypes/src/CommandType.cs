/*
 * Lists save, load, clear and system commands, numbered 0 to 9 by position, each with a
 * Description giving its display text.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum CommandType
    {
        /// <summary>
        /// Unknown is 0, so an unset value reads as Unknown; the system commands follow the three
        /// user ones.
        /// </summary>
        [Description("Unknown")] Unknown,
        [Description("Save")] UserSave,
        [Description("Load")] UserLoad,
        [Description("Clear")] Clear,
        [Description("System Background Save")] BackgroundSave,
        [Description("System App Restore")] ClientRestore,
        [Description("Copy Data")] ClientCopy,
        [Description("System Check for Unsaved Data")] CheckUnsaved,
        [Description("System Showfile Shutdown")] SafeShutdown,
        [Description("System Wait for Console Configuration")] WaitForConsoleConfig
    }
}
