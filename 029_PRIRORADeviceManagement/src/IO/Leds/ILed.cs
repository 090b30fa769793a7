using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.IO.Leds
{
    /// <summary>
    /// This represents an LED at the flexi tile level. It doesn't have pin numbers,
    /// but it is all handled later
    /// </summary>
    public interface ILed
    {
        /// <summary>
        /// Colour, brightness and status are set separately; the pin mapping is done later.
        /// </summary>
        LedColourType MainColour { get; set; }

        /// <summary>
        /// This is the brightness percentage as provided by the surface mode and others
        /// </summary>
        double MainBrightnessPercentage { get; set; }

        /// <summary>
        /// Kept apart from colour and brightness so status can change without touching either.
        /// </summary>
        LedStatus LedStatus { get; set; }
    }
}
