using ProtoBuf;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The implicit values run NotSet 0, PrePress 1, Press 2, Release 3, On 4, Off 5. Inserting a
    /// member shifts later numbers in both serializers.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public enum SwitchEventType
    {
        /// <summary>
        /// The protobuf names are prefixed because proto enum value names share one scope, and
        /// NotSet, On and Off are common names.
        /// </summary>
        [ProtoEnum(Name = "SwitchEventType_NotSet", Value = 0)]
        [EnumMember]
        NotSet = 0,
        PrePress,
        Press,
        Release,
        [ProtoEnum(Name = "SwitchEventType_On")]
        On,
        [ProtoEnum(Name = "SwitchEventType_Off")]
        Off,
        None = NotSet,
        PrePressed = PrePress,
        Pressed = Press,
        Released = Release,
        SwitchEventTypeOff = Off,
        SwitchEventTypeOn = On,
        SwitchEventTypePress = Press,
        SwitchEvent_Press = Press,
        SwitchEvent_Release = Release,
        SwitchOff = SwitchOffByUser,
        SwitchOn = SwitchOnByUser,
        // Used by 025
        SwitchOnByUser = 6,
        SwitchOffByUser = 7,
        HardnessPressed = 8,
        HardnessReleased = 9,
        IndeterminatePress = 10,
        IndeterminateRelease = 11,
        PressAndReleaseAsOn = 12,
        Down = Press,
        Up = Release,
        Unpressed = Release,
        OnModeToggle = Press,
        OffModeToggle = Release,
        // Used by 017: a latching switch's change of state; Idle is no event.
        Toggle = 13,
        Idle = NotSet,
        // Used by 029: LongPress and DoubleClick are new events of the test switches
        Activated = Press,
        Deactivated = Release,
        Push = Press,
        LongPress = 14,
        DoubleClick = 15,
    }
}

namespace PRIRORA.NetworkTypes.AudioProcessingAssignerArgs
{
    /// <summary>
    /// The implicit values are Mono 0, Stereo 1 and FiveOne 2. FiveOne means 5.1, which is six
    /// channels.
    /// </summary>
    public enum MonitorSectionMainMonitorMode
    {
        [Description("Mono")]
        Mono,
        [Description("Stereo")]
        Stereo,
        [Description("5.1")]
        FiveOne,
    }

    public enum MonitorSectionMainMonitorSource
    {
        [Description("Primary")]
        Primary,
        [Description("Ext 1")]
        Ext1,
        [Description("Ext 2")]
        Ext2,
    }

    /// <summary>
    /// None is 0, so PFL1 and PFL2 carry their bus number as their value.
    /// </summary>
    public enum MonitorSectionPFLSource
    {
        [Description("None")]
        None,
        [Description("PFL 1")]
        PFL1,
        [Description("PFL 2")]
        PFL2,
    }

    /// <summary>
    /// None is 0, so AFL1 and AFL2 carry their bus number as their value.
    /// </summary>
    public enum MonitorSectionAFLSource
    {
        [Description("None")]
        None,
        [Description("AFL 1")]
        AFL1,
        [Description("AFL 2")]
        AFL2,
    }

    public enum MonitorSectionFormatComponentSwitchMode
    {
        [Description("Mute")]
        Mute,
        [Description("Solo")]
        Solo,
        [Description("Phase Invert")]
        PhaseInvert,
    }

    /// <summary>
    /// None is 0, so SrcN has the value N (1 to 24), matching its description.
    /// </summary>
    public enum StudioMonitorMonitorSource
    {
        [Description("None")]
        None,
        [Description("1")]
        Src1,
        [Description("2")]
        Src2,
        [Description("3")]
        Src3,
        [Description("4")]
        Src4,
        [Description("5")]
        Src5,
        [Description("6")]
        Src6,
        [Description("7")]
        Src7,
        [Description("8")]
        Src8,
        [Description("9")]
        Src9,
        [Description("10")]
        Src10,
        [Description("11")]
        Src11,
        [Description("12")]
        Src12,
        [Description("13")]
        Src13,
        [Description("14")]
        Src14,
        [Description("15")]
        Src15,
        [Description("16")]
        Src16,
        [Description("17")]
        Src17,
        [Description("18")]
        Src18,
        [Description("19")]
        Src19,
        [Description("20")]
        Src20,
        [Description("21")]
        Src21,
        [Description("22")]
        Src22,
        [Description("23")]
        Src23,
        [Description("24")]
        Src24,
    }

    /// <summary>
    /// Here AflBus1 is 1, while in SoloBusToFeed it is 4; the two enums are not interchangeable.
    /// </summary>
    public enum StudioMonitorSoloSource
    {
        [Description("None")]
        None,
        [Description("AFL Bus 1")]
        AflBus1,
        [Description("AFL Bus 2")]
        AflBus2,
        [Description("PFL Bus 1")]
        PflBus1,
        [Description("PFL Bus 2")]
        PflBus2,
    }
}
