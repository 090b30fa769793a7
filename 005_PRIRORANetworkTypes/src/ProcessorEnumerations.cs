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
        [EnumMember]
        PrePress,
        [EnumMember]
        Press,
        [EnumMember]
        Release,
        [ProtoEnum(Name = "SwitchEventType_On")]
        [EnumMember]
        On,
        [ProtoEnum(Name = "SwitchEventType_Off")]
        [EnumMember]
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

        // Names the later parts (016 to 041) use. Other names of a written event are the same value;
        // the new events take 6 on. SwitchOnByUser and SwitchOffByUser are commands, kept apart from
        // the hardware On and Off because 025 handles both in one switch. Down and Up are the press
        // and release of a latching switch (025 InvertSwitch forwards them as they are, unlike On
        // and Off).

        /// <summary> Switch set on by a command, apart from the hardware On (025 EnumToSwitch, FuncToResetSwitch). </summary>
        SwitchOnByUser = 6,
        /// <summary> Switch set off by a command, apart from the hardware Off. </summary>
        SwitchOffByUser = 7,
        /// <summary> Press that carries a hardness, apart from Pressed (025 RealToSwitch). </summary>
        HardnessPressed = 8,
        /// <summary> Release after a hardness press. </summary>
        HardnessReleased = 9,
        /// <summary> Press not known to be one: a toggle goes on, a trigger fires without its LED (025). </summary>
        IndeterminatePress = 10,
        /// <summary> Release not known to be one: a toggle goes off (025 ToggleSwitchFunction). </summary>
        IndeterminateRelease = 11,
        /// <summary> A latching switch's change of state, taken as a press by triggers (017, 041). </summary>
        Toggle = 13,
        /// <summary> The end of a run of rapid clicks, which clears like a press (028). </summary>
        RapidClickComplete = 14,
        /// <summary> Switch held down past the hold time. </summary>
        Held = 15,
        /// <summary> Two presses in quick succession. </summary>
        DoubleClick = 16,
        /// <summary> Press made on another host, seen at the controlling host (016). </summary>
        PressedRemoteAtControllingHost = 17,
        /// <summary> Press made here while another host controls (016). </summary>
        PressedLocalAtNotControllingHost = 18,

        SwitchOn = SwitchOnByUser,
        SwitchOff = SwitchOffByUser,
        Activated = Press,
        DownTouched = Press,
        PressedLocalAtControllingHost = Press,
        Push = Press,
        ValueChanged = Press,
        SwitchEvent_Focus = Press,
        Down = Press,
        OnModeToggle = Press,
        Toggled = Toggle,
        Deactivated = Release,
        Unpressed = Release,
        UpTouched = Release,
        Up = Release,
        OffModeToggle = Release,
        SetSwitch = On,
        PressAndReleaseAsOn = On,
        ClearSwitch = Off,
        Idle = NotSet,
        Hold = Held,
        LongPress = Held,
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
