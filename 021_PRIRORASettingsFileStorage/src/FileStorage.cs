/*
 * Declares the autosave modes and the file-operation completion callback signature.
 */
namespace PRIRORA.SettingsFileStorage
{
    public enum AutosaveType
    {
        EventTriggered,
        Polled
    }

    public delegate void FileOperationCompletedCallback(FileOperationResultEventArgs args);
}
