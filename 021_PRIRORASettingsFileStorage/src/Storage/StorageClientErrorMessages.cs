namespace PRIRORA.SettingsFileStorage.Storage
{
    public static class StorageClientErrorMessages
    {
        // The actual operation error messages should be longer but the name of the file or whatever is appended in the client.
        public const string VersionIncorrectErrorMessage = "Cannot read the saved data as its version cannot be read or is too new.";
        public const string InvalidDirectoryErrorMessage = "Cannot save the data as the folder or device is missing.";
    }
}
