/*
 * Settings sent ahead of real-valued input: travel range and inversion, scale type, acceleration
 * thresholds, multiplier, scaled range, rotation, skew and a null value. The constructor fills
 * defaults, and each property keeps its own protobuf field number. Subclasses are registered as
 * protobuf subtypes under fields 100 to 103.
 */
using System.Runtime.Serialization;

using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Defines a slider window (min/max) A value is restricted to his window, and a software-controlled joystick autocentres to 50% of the window.
    ///
    /// The PrepareData adds mapping specific data to the slider window so the scroll range can be restricted.
    /// </summary>
    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(RestrictedRealPrepareEventArgs))]
    [ProtoInclude(101, typeof(DelayedValueRealPrepareEventArgs))]
    [ProtoInclude(102, typeof(SendScrollReceiveRealPrepareEventArgs))]
    [ProtoInclude(103, typeof(MappedLawRealPrepareEventArgs))]
    public class RealPrepareEventArgs : PrepareEventArgs
    {
        public RealPrepareEventArgs()
        {
            TravelMin = 0;
            TravelMax = 0;
            TravelMultiplier = 1;
            MappingScale = ScaleType.Linear;
            // NaN marks the acceleration thresholds and NullValue as unset by default;
            // TopDownVerticalTravel is not assigned and stays false.
            AccelerateBelow = double.NaN;
            AccelerateAbove = double.NaN;
            TravelInverted = false;
            ScaledMin = 0;
            ScaledMax = 0;
            InfiniteRotation = false;
            Skew = DefaultSkew;
            NullValue = double.NaN;
        }

        /// <summary>
        /// Changing this constant changes the default Skew of every instance built with the
        /// parameterless constructor.
        /// </summary>
        public const double DefaultSkew = 1;

        [DataMember]
        [ProtoMember(1)]
        public double TravelMin { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public double TravelMax { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public bool TravelInverted { get; set; }

        [DataMember]
        [ProtoMember(4)]
        public ScaleType MappingScale { get; set; }

        [DataMember]
        [ProtoMember(5)]
        public double AccelerateBelow { get; set; }

        [DataMember]
        [ProtoMember(6)]
        public double AccelerateAbove { get; set; }

        [DataMember]
        [ProtoMember(7)]
        public double TravelMultiplier { get; set; }

        [DataMember]
        [ProtoMember(8)]
        public double ScaledMin { get; set; }

        [DataMember]
        [ProtoMember(9)]
        public double ScaledMax { get; set; }

        [DataMember]
        [ProtoMember(10)]
        public bool InfiniteRotation { get; set; }

        [DataMember]
        [ProtoMember(11)]
        public bool TopDownVerticalTravel { get; set; }

        [DataMember]
        [ProtoMember(12)]
        public double Skew { get; set; }

        [DataMember]
        [ProtoMember(13)]
        public double NullValue { get; set; }

        public override string  ToString()
        {
            // Reports only the travel bounds; the other settings do not appear.
            return base.ToString() + " Min=" + TravelMin + " Max=" + TravelMax;
        }

    }

    /// <summary>
    /// Adds no data of its own; only the IRequiresScrollInput marker interface sets it apart from
    /// its base.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class SendScrollReceiveRealPrepareEventArgs : RealPrepareEventArgs, IRequiresScrollInput
    {
    }
}
