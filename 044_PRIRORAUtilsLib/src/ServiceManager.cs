/*
 * Holds one process-wide IProvidesServiceManagement that is set once and read through
 * ServiceManagement. Both checks use PriroraAssert, which only logs: reading before setting
 * returns null, and a second set replaces the first.
 */
namespace PRIRORA.UtilsLib
{
    public static class ServiceManager
    {
        private static IProvidesServiceManagement s_serviceManagementProvider;

        public static IProvidesServiceManagement ServiceManagement
        {
            get
            {
                PriroraAssert.Assert(s_serviceManagementProvider != null, "You must set a service management provider if you want to use service management.");
                return s_serviceManagementProvider;
            }
        }

        public static void SetServiceManagementProvider(IProvidesServiceManagement serviceManagementProvider)
        {
            PriroraAssert.Assert(s_serviceManagementProvider==null, "A service management provider is already set.");
            s_serviceManagementProvider = serviceManagementProvider;
        }
    }
}
