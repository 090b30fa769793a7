/*
 * Callback types, each taking one data object: update check finished, download progress, download
 * finished.
 */
namespace PRIRORA.TalbeVik.SoftwareUpdate
{
    public delegate void UpdateCheckCompletedCallback(UpdateCheckCompletedData e);

    public delegate void DownloadProgressChangedCallback(DownloadProgressChangedData e);

    public delegate void DownloadDataCompletedCallback(DownloadDataCompletedData e);
}
