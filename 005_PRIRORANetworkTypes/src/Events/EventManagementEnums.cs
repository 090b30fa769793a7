/*
 * Defines the event kinds, their sources and destinations, the trigger rules, and the options for
 * fader and function destinations. Each event, source and destination kind has display text.
 * Source and destination kinds are numbered separately, so 1 is AutomationOutput as a source but
 * AutomationInput as a destination, and the fader kind is 9 as a source but 7 as a destination.
 * Casting a value from one enum to the other therefore changes its meaning.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes.Events
{
    public enum EventType
    {
        [Description("Generic")]
        Generic = 0,
        [Description("Automation Input")]
        AutomationInput = 1,
        [Description("Automation Output")]
        AutomationOutput = 2,
        [Description("User Key")]
        UserKey = 3,
        [Description("Console Function")]
        ConsoleFunction = 4,
        /// <summary>
        /// These aliases reuse 1 and 2, with the same descriptions, so DestinationAutomation equals
        /// AutomationInput and SourceAutomation equals AutomationOutput.
        /// </summary>
        [Description("Automation Input")] DestinationAutomation = AutomationInput,
        [Description("Automation Output")] SourceAutomation = AutomationOutput,
    }

    public enum EventSourceType
    {
        [Description("None")]
        None = 0,
        [Description("Automation Output")]
        AutomationOutput = 1,
        [Description("GP Input")]
        GpiInput = 2,
        [Description("MIDI Input")]
        MidiInput = 3,
        [Description("Console Function")]
        Function = 4,
        [Description("User Key")]
        UserKey = 5,
        [Description("Fader Open")]
        FaderStartOpen = 6,
        [Description("Fader Close")]
        FaderStartClose = 7,
        [Description("Path Control")]
        PathControl = 8,
        [Description("Fader Function")]
        Fader = 9,
        [Description("Automation Output")] Automation = AutomationOutput,
        [Description("Console Function")] ConsoleFunction = Function,
        [Description("Fader Close")] FaderClose = FaderStartClose,
        [Description("Fader Function")] FaderFunction = Fader,
        [Description("Fader Open")] FaderOpen = FaderStartOpen,
        [Description("GP Input")] GpInput = GpiInput,
        [Description("Path Control")] PathControls = PathControl,
    }

    public enum EventDestinationType
    {
        [Description("None")]
        None = 0,
        [Description("Automation Input")]
        AutomationInput = 1,
        [Description("GP Output")]
        GpiOutput = 2,
        [Description("MIDI Output")]
        MidiOutput = 3,
        [Description("Console Function")]
        Function = 4,
        [Description("User Key Tally")]
        UserKeyTally = 5,
        [Description("AFV")]
        AudioFollowVideo = 6,
        [Description("Fader Function")]
        Fader = 7,
        [Description("AFV")] AFV = AudioFollowVideo,
        [Description("Automation Input")] Automation = AutomationInput,
        [Description("Console Function")] ConsoleFunction = Function,
        [Description("Fader Function")] FaderFunction = Fader,
        [Description("GP Output")] GpOutput = GpiOutput,
    }

    public enum EventTriggerType
    {
        Active,
        Any,
        All
    }

    /// <summary>
    /// FaderDestinationOption and FunctionDestinationOption list the same six members in the same
    /// order, 0 to 5 with Unknown as 0. A cast between them therefore keeps the member name.
    /// </summary>
    public enum FaderDestinationOption
    {
        Unknown,
        FollowOn,
        FollowOff,
        Toggle,
        TurnOn,
        TurnOff,
    }

    /// <summary>
    /// Open is 0 and Close is 1, unlike EventSourceType, where FaderStartOpen is 6 and
    /// FaderStartClose is 7.
    /// </summary>
    public enum FaderStartAction
    {
        Open,
        Close,
    }

    public enum FunctionDestinationOption
    {
        Unknown,
        FollowOn,
        FollowOff,
        Toggle,
        TurnOn,
        TurnOff,
    }
}
