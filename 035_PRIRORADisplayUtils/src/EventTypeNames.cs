/*
 * Maps EventType values to display labels by splitting the four two-word members into separate
 * words. Any other member falls back to its enum identifier through the default branch.
 */
using PRIRORA.NetworkTypes.Events;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// EventType and its extensions
    /// </summary>
    public static class EventTypeNames
    {
        public static string FullDisplayName(this PRIRORA.NetworkTypes.Events.EventType eventType)
        {
            switch (eventType)
            {
                case EventType.AutomationInput:
                    return "Automation Input";
                case EventType.AutomationOutput:
                    return "Automation Output";
                case EventType.ConsoleFunction:
                    return "Console Function";
                case EventType.UserKey:
                    return "User Key";
                default:
                    return eventType.ToString();
            }
        }
    }
}
