/*
 * Enumerations for OSC control: the data type a value carries, the kind of device addressed, the
 * kind of parameter (with display text in Description attributes), and a soundscape mapping area,
 * axis and delay mode.
 */
using System.ComponentModel;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.OSC
{
    public enum OscDataType
    {
        None,

        FloatData,

        IntegerData,

        StringData
    }

    public enum OscDeviceType
    {
        None,

        Sigma,

        Lisa,

        Generic,

        DbSoundscape,

        Spacemap
    }

    /// <summary>
    /// The display text differs from some member names; for example, Real is shown as "Fader".
    /// </summary>
    public enum ParameterType
    {
        [Description("None")]
        None,

        [Description("Fader")]
        Real,

        [Description("Toggle Switch")]
        ToggleSwitch,

        [Description("Integer")]
        IntegerParameter,

        [Description("Text")]
        StringParameter,

        [Description("Push Switch")]
        PushSwitch,

        [Description("Bounded integer straight through parameter")]
        BoundedIntegerStraightThroughParameter,

        [Description("Bounded real straight through parameter")]
        BoundedRealStraightThroughParameter
    }

    public enum DbSoundscapeMappingArea
    {
        /// <summary>
        /// Invalid is value 0, so an unset field reads as Invalid; ProtoEnum gives it the protobuf
        /// name "Invalid_NotSet".
        /// </summary>
        [ProtoEnum(Name = "Invalid_NotSet")]
        Invalid,
        [Description("Area 1")]
        Area1,
        [Description("Area 2")]
        Area2,
        [Description("Area 3")]
        Area3,
        [Description("Area 4")]
        Area4
    }

    public enum DbSoundscapeAxis
    {
        X,
        Y
    }

    public enum DbSoundscapeDelay
    {
        [Description("Off")] Off,
        [Description("Tight")] Tight,
        [Description("Full")] Full
    }
}
