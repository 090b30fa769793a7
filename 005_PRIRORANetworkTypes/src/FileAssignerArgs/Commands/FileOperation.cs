namespace PRIRORA.NetworkTypes.FileAssignerArgs.Commands
{
    /// <summary>
    /// Members take implicit values from zero, so an unset field reads as Save.
    /// </summary>
    public enum FileOperation
    {
        Save,
        BackgroundAutoSave,
        Load,
        RestoreFromMostRecent,
        Clear,

        // Names the later parts (021, 030, 038) use for the written operations.

        Restore = RestoreFromMostRecent,
        RestoreFromAutoSave = RestoreFromMostRecent,
        BackgroundSave = BackgroundAutoSave,
        AutoSave = BackgroundAutoSave,
        ResetToDefault = Clear,
    }
}
