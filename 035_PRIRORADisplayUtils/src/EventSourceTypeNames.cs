/*
 * Maps EventSourceType values to display labels through one extension method. Members with no case
 * show their enum identifier.
 */
using PRIRORA.NetworkTypes.Events;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// EventSourceType and its extensions
    /// </summary>
    public static class EventSourceTypeNames
    {
        public static string FullDisplayName(this PRIRORA.NetworkTypes.Events.EventSourceType sourceType)
        {
            switch (sourceType)
            {
                case EventSourceType.GpiInput:
                    return "GP Input";
                case EventSourceType.MidiInput:
                    return "MIDI Input";
                case EventSourceType.AutomationOutput:
                    return "Automation Output";
                // Function and Fader share their labels with the EventDestinationType members of
                // the same names.
                case EventSourceType.Function:
                    return "Console Function";
                // These three cases are fully qualified but name the same enum as the other cases.
                // The two fader-start members drop the word Start from their labels.
                case PRIRORA.NetworkTypes.Events.EventSourceType.UserKey:
                    return "User Key";
                case PRIRORA.NetworkTypes.Events.EventSourceType.FaderStartOpen:
                    return "Fader Open";
                case PRIRORA.NetworkTypes.Events.EventSourceType.FaderStartClose:
                    return "Fader Close";
                case EventSourceType.PathControl:
                    return "Path Controls";
                case EventSourceType.Fader:
                    return "Fader Function";
                default:
                    return sourceType.ToString();
            }
        }
    }
}
