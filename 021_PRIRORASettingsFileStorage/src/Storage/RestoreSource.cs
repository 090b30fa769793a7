/*
 * Which file settings are restored from: none, autosave, or user file.
 */
namespace PRIRORA.SettingsFileStorage.Storage
{
    public enum RestoreSource
    {
        None,
        AutoSave,
        UserFile
    }
}
