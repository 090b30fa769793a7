/*
 * Process-wide press-and-hold duration, defaulting to 500, readable anywhere but changed only
 * through SetPressHoldDuration.
 */
namespace PRIRORA.UtilsLib
{
    public static class MouseTouchSettings
    {
        public static double PressHoldDuration { get; private set; } = 500;
        public static void SetPressHoldDuration(double pressHoldDuration)
        {
            PressHoldDuration = pressHoldDuration;
        }
    }
}
