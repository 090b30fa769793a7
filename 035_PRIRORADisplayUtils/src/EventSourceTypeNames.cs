using PRIRORA.NetworkTypes.Events;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// EventSourceType and its extensions
    /// </summary>
    public static class EventSourceTypeNames
    {
        /// <summary>
        /// Maps an event source to its display name. Members not listed show their enum member
        /// name.
        /// </summary>
        public static string FullDisplayName(this PRIRORA.NetworkTypes.Events.EventSourceType sourceType)
        {
            switch (sourceType)
            {
                case EventSourceType.GpInput:
                    return "GP Input";
                case EventSourceType.MidiInput:
                    return "MIDI Input";
                // A source of the automation kind is shown as an output, the mirror of the
                // destination kind, which is shown as an input.
                case EventSourceType.Automation:
                    return "Automation Output";
                case EventSourceType.ConsoleFunction:
                    return "Console Function";
                case PRIRORA.NetworkTypes.Events.EventSourceType.UserKey:
                    return "User Key";
                case PRIRORA.NetworkTypes.Events.EventSourceType.FaderOpen:
                    return "Fader Open";
                case PRIRORA.NetworkTypes.Events.EventSourceType.FaderClose:
                    return "Fader Close";
                case EventSourceType.PathControls:
                    return "Path Controls";
                case EventSourceType.FaderFunction:
                    return "Fader Function";
                default:
                    return sourceType.ToString();
            }
        }
    }
}
