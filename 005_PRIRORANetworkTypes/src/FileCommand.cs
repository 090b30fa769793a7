namespace PRIRORA.NetworkTypes
{
    public enum FileCommand
    {
        /// <summary>
        /// Values come from position, so append only. The inline notes say which parameters each
        /// command reads.
        /// </summary>
        Copy, // filename and destination only
        Move, // parameters as for Copy
        Delete, // filename only
        Rename, // parameters are "filename1" and "filename2" (names unchanged by the path change)
        NewDir, // create a new directory in the specified dir
        SetAttributes, // set the read-only bit on the specified file
        ChangeDir, // filename is the directory
        /// <summary>
        /// Three separate file modes exist, user presets, system templates and user templates, at
        /// 7, 8 and 11.
        /// </summary>
        SetUserFilesMode, // show user preset dirs - default
        SetSystemTemplateFilesMode, // show system template dirs (undocumented/not available to users)
        /// <summary>
        /// The file name carries a drive root here, not a file path.
        /// </summary>
        ChangeDisk, // filename is drive root to look in, e.g. G:\
        LocateDir, // open a file explorer window at the supplied directory
        SetUserTemplateFilesMode // show user template dirs (undocumented/not available to users)
    }
}
