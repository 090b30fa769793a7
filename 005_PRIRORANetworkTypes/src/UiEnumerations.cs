using ProtoBuf;
using System.ComponentModel;
using System.Reflection;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// TouchOn is 0, so a default event reads as a touch, not a release.
    /// </summary>
    public enum TouchEventType
    {
        TouchOn,
        TouchOff,
        // Used by 025
        Touched = TouchOn,
        NotTouched = TouchOff,
        // Used by 017
        Touch = TouchOn,
        Release = TouchOff,
    }

    [Obfuscation( Exclude = true, Feature = "renaming" )]
    public enum TileScreenSaverState
    {
        Off = 0,
        On,
        // Used by 031: Disabled is the state forced while the screen saver is off, ScreenSaver the one
        // reached after the inactivity time.
        Disabled = Off,
        ScreenSaver = On,
        // Used by 007
        Active = On,
        SCREEN_SAVER_ACTIVE = On,
    }

    [Obfuscation( Exclude = true )]
    public enum SoftKeyFunctionType
    {
        [Description("None")]
        NoSelection = 0,
        [Description("DAW command")]
        DawCommand,
        [Description("Keyboard command")]
        KeyboardCommand
    }

    [Obfuscation( Exclude = true )]
    public enum SoftKeyGroupId
    {
        /// <summary>
        /// Only NotSet and MuteUser have explicit numbers. Menu continues from 2, up to
        /// ChannelViewUserKeys at 9.
        /// </summary>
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
        /// The protobuf name is built with nameof, giving "UserKeyAssignment_None". Renaming the
        /// enum or this member changes the schema name.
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
    }
}
