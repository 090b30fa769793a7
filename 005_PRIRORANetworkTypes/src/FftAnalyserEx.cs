/*
 * Decides which FftOverlayControllerType values count as controller FX rack types: every value
 * except None and Path, including undeclared integers cast to the enum.
 */
namespace PRIRORA.NetworkTypes
{
    public static class FftAnalyserEx
    {
        public static bool IsControllerFxRackType(this FftOverlayControllerType type)
        {
            return
                type != FftOverlayControllerType.None &&
                type != FftOverlayControllerType.Path;
        }
    }
}
