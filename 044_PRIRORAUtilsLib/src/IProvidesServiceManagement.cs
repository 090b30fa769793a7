/*
 * Declares reading a named service's status, waiting up to a timeout in milliseconds for a wanted
 * status, and requesting a restart; ServiceStatus separates an unknown service from an unknown
 * status.
 */
namespace PRIRORA.UtilsLib
{
    public interface IProvidesServiceManagement
    {
        ServiceStatus GetServiceStatus(string serviceName);
        ServiceStatus WaitForServiceStatus(string serviceName, ServiceStatus serviceStatus, int timeoutMilliseconds);
        void RestartServiceAsync(string serviceName);
    }

    public enum ServiceStatus
    {
        UnknownService,
        UnknownStatus,
        Stopped,
        StartPending,
        StopPending,
        Running,
        ContinuePending,
        PausePending,
        Paused,
    }
}
