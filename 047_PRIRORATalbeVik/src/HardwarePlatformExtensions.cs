/*
 * Reports a platform as embedded only for TempestConsole and TempestMeterBridge; every other value
 * gives false.
 */
namespace PRIRORA.TalbeVik
{
    public static class HardwarePlatformExtensions
    {
        public static bool IsEmbedded(this HardwarePlatform hardwarePlatform)
        {
            return hardwarePlatform == HardwarePlatform.TempestConsole || 
                   hardwarePlatform == HardwarePlatform.TempestMeterBridge;
        }
    }
}
