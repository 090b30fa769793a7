/*
 * Declares a per-call throttle decision and a way to clear the accumulated state.
 */
namespace PRIRORA.UtilsLib
{
    public interface IThrottles
    {
        bool ShouldThrottle();
        void ResetState();
    }
}
