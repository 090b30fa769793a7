/*
 * Gives each EventDestinationType a display label through the extension method FullDisplayName;
 * members without a case show their enum identifier. The Function and Fader labels match those
 * that EventSourceTypeNames gives its own Function and Fader members, so a source and a
 * destination can read alike.
 */
using PRIRORA.NetworkTypes.Events;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// EventDestinationType and its extensions
    /// </summary>
    public static class EventDestinationTypeNames
    {
        public static string FullDisplayName(this PRIRORA.NetworkTypes.Events.EventDestinationType destinationType)
        {
            switch (destinationType)
            {
                case EventDestinationType.GpiOutput:
                    return "GP Output";
                case EventDestinationType.MidiOutput:
                    return "MIDI Output";
                case EventDestinationType.AutomationInput:
                    return "Automation Input";
                case EventDestinationType.Function:
                    return "Console Function";
                case EventDestinationType.AudioFollowVideo:
                    return "AFV";
                case EventDestinationType.Fader:
                    return "Fader Function";
                default:
                    return destinationType.ToString();
            }
        }
    }
}
