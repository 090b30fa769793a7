/*
 * Defines touch events, tile screen-saver states, soft-key function types and groups, show modes
 * and user-key assignments. Most of these enums give a value several names, and Enum.ToString
 * returns only one of them, so the numeric value is what stays stable. Where an alias has a
 * DescriptionAttribute, it repeats its target's text.
 */
using ProtoBuf;
using System.ComponentModel;
using System.Reflection;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Only two distinct values exist: Touch and Touched are 0, while Release and NotTouched are 1.
    /// </summary>
    public enum TouchEventType
    {
        TouchOn,
        TouchOff,

        // Names the later parts (016, 017, 025, 045) use for the written events.

        Touch = TouchOn,
        Touched = TouchOn,
        Release = TouchOff,
        NotTouched = TouchOff,
    }

    [Obfuscation( Exclude = true, Feature = "renaming" )]
    public enum TileScreenSaverState
    {
        Off = 0,
        On,

        // Names the later parts (007, 031) use for the written states.

        Active = On,
        SCREEN_SAVER_ACTIVE = On,
        ScreenSaver = On,
        Disabled = Off,
    }

    [Obfuscation( Exclude = true )]
    public enum SoftKeyFunctionType
    {
        /// <summary>
        /// Only three values exist, 0 to 2. NoSelection alone has four aliases, all described
        /// "None".
        /// </summary>
        [Description("None")]
        NoSelection = 0,
        [Description("DAW command")]
        DawCommand,
        [Description("Keyboard command")]
        KeyboardCommand,

        // Names the later parts (024, 030, 036) use for the three written choices.

        [Description("None")] None = NoSelection,
        [Description("None")] NoFunction = NoSelection,
        [Description("None")] UseDefault = NoSelection,
        [Description("None")] Default = NoSelection,
        [Description("DAW command")] DawCommandSoftKey = DawCommand,
        [Description("Keyboard command")] KeyCommand = KeyboardCommand,
        [Description("Keyboard command")] UserDefinedKey = KeyboardCommand,
    }

    /// <summary>
    /// NotSet is 0 and MuteUser is set to 1, so the rest follow as 2 for Menu up to 9 for
    /// ChannelViewUserKeys.
    /// </summary>
    [Obfuscation( Exclude = true )]
    public enum SoftKeyGroupId
    {
        NotSet = 0,
        MuteUser = 1,
        Menu,
        ControlUser,
        MasterUser,
        SmallScreen,
        Ts300UserA,
        Ts300UserB,
        Ts300UserC,
        ChannelViewUserKeys,
    }

    [Obfuscation( Exclude = true )]
    public enum ShowMode
    {
        Routes,
        QuickControls,
        Faders
    }

    [Obfuscation( Exclude = true )]
    public enum UserKeyAssignment
    {
        /// <summary>
        /// nameof is evaluated at compile time, so the ProtoEnum name is "UserKeyAssignment_None"
        /// and changes if either the enum or the member is renamed.
        /// </summary>
        [ProtoEnum(Name = nameof(UserKeyAssignment) + "_" + nameof(None))]
        [Description("None")]
        None = 0,
        [Description("Dim")]
        MonitorDim,
        [Description("Cut")]
        MonitorCut,
        [Description("Mono Sum")]
        MonitorMonoSum,
        [Description("Alt")]
        MonitorAltOutput,
        [Description("Invert Phase Left")]
        MonitorInvertPhaseLeft,
        [Description("Talkback")]
        ActivateTalkback,

        // Names the later parts (032) use; talkback to the PRIRORA12 is new.

        /// <summary> Talkback to the PRIRORA12, apart from talkback to the players (032). </summary>
        [Description("Talkback To PRIRORA12")]
        TalkToPrirora12 = 7,

        /// <summary>
        /// These are aliases for 1 to 6 with their targets' descriptions. TalkToPrirora12 remains
        /// the only name for 7.
        /// </summary>
        [Description("Dim")] Dim = MonitorDim,
        [Description("Cut")] Cut = MonitorCut,
        [Description("Mono Sum")] Mono = MonitorMonoSum,
        [Description("Invert Phase Left")] PhaseLeft = MonitorInvertPhaseLeft,
        [Description("Alt")] AltPlayback = MonitorAltOutput,
        [Description("Talkback")] TalkToPlayers = ActivateTalkback,
    }
}
