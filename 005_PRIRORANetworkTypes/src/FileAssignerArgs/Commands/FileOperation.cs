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
        // Used by 021
        BackgroundSave = BackgroundAutoSave,
        Restore = RestoreFromMostRecent,
    }
}
