/*
 * Event payloads for switch presses, touches and text values, plus an extension that maps a switch
 * event enum value onto a shared payload instance, and a regularity and regular pair type.
 * SwitchValueEventArgs and TouchValueEventArgs keep ready-made static instances for each event
 * kind that carry no surface id, while their public constructors take a surface id.
 * TextValueEventArgs compares its text by ordinal rules and has TempTextValueEventArgs as a
 * protobuf subtype.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Extensions for The <see cref="SwitchEventType"/> enum.
    /// </summary>
    public static class SwitchEventExtensions
    {
        /// <summary>
        /// Converts the enum to its parent type's (<see cref="SwitchValueEventArgs"/>) static instance.
        /// </summary>
        /// <param name="switchEventType">The <see cref="SwitchEventType"/> instance to convert.</param>
        /// <returns>The static <see cref="SwitchValueEventArgs"/> instance that corresponds to the specified <see cref="SwitchEventType"/>.</returns>
        /// <example>
        /// <code lang="cs" title="Example">
        /// <![CDATA[
        /// SwitchValueEventArgs iseaMyType = SwitchEventType.PrePress.ToSwitchValueEventArgs();
        /// ]]>
        /// </code>
        /// </example>
        public static SwitchValueEventArgs ToSwitchValueEventArgs(this SwitchEventType switchEventType)
        {
            // Each listed enum value maps to the matching static instance, so repeated calls
            // return the same shared object rather than a new one.
            switch (switchEventType)
            {
                case SwitchEventType.NotSet:
                    return SwitchValueEventArgs.NotSet;
                case SwitchEventType.PrePress:
                    return SwitchValueEventArgs.PrePress;
                case SwitchEventType.Press:
                    return SwitchValueEventArgs.Press;
                case SwitchEventType.Release:
                    return SwitchValueEventArgs.Release;
                case SwitchEventType.Off:
                    return SwitchValueEventArgs.Off;
                case SwitchEventType.On:
                    return SwitchValueEventArgs.On;
                // Values outside the listed members, such as an integer cast to the enum, also map
                // to NotSet, so the result is never null.
                default:
                    return SwitchValueEventArgs.NotSet;
            }
        }
    }

    /// <summary>
    /// ProtoInclude registers the tile subtype under protobuf field 100, so a
    /// TileSwitchValueEventArgs sent as this type arrives as the subtype; KnownType does the same
    /// for the data contract serializer. The number 100 must not be reused by a member of this
    /// class.
    /// </summary>
    [DataContract, ProtoContract]
    [KnownType(typeof(TileSwitchValueEventArgs))]
    [ProtoInclude(100, typeof(TileSwitchValueEventArgs))]
    public class SwitchValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Readonly, so the value is fixed by the constructor. The parameterless constructor leaves
        /// it at the enum's default value.
        /// </summary>
        [DataMember, ProtoMember(1)] private readonly SwitchEventType m_switchValue;

        public SwitchEventType SwitchValue
        {
            get { return m_switchValue; }
        }

        /// <summary>
        /// These instances are shared by every caller of ToSwitchValueEventArgs, so setting
        /// SurfaceId on one changes it for all. Build a new instance for a surface-specific event.
        /// </summary>
        static public readonly SwitchValueEventArgs NotSet = new SwitchValueEventArgs(SwitchEventType.NotSet);
        static public readonly SwitchValueEventArgs PrePress = new SwitchValueEventArgs(SwitchEventType.PrePress);
        static public readonly SwitchValueEventArgs Press = new SwitchValueEventArgs(SwitchEventType.Press);
        static public readonly SwitchValueEventArgs Release = new SwitchValueEventArgs(SwitchEventType.Release);
        static public readonly SwitchValueEventArgs On = new SwitchValueEventArgs(SwitchEventType.On);
        static public readonly SwitchValueEventArgs Off = new SwitchValueEventArgs(SwitchEventType.Off);

        /// <summary>
        /// Protected, so outside code cannot build a switch event without a surface id; only the
        /// static instances and subclasses use it.
        /// </summary>
        protected SwitchValueEventArgs(SwitchEventType switchValue)
        {
            m_switchValue = switchValue;
        }

        public SwitchValueEventArgs(SwitchEventType switchValue, short surfaceId)
            : this(switchValue)
        {
            SurfaceId = surfaceId;
        }

        public SwitchValueEventArgs()
        {
        }

        public override string ToString() { return base.ToString() + " " + m_switchValue.ToString(); }
    }

    [DataContract, ProtoContract]
    public class TempTextValueEventArgs : TextValueEventArgs
    {
        public TempTextValueEventArgs(string txtValue)
            : base(txtValue)
        {
        }

        public TempTextValueEventArgs()
        {
        }
    }

    [DataContract, ProtoContract]
    [ProtoInclude(100, typeof(TempTextValueEventArgs))]
    public class TextValueEventArgs : ValueEventArgs
    {
        [DataMember(Order = 1), ProtoMember(1)]
        public string TxtValue { get; private set; }

        /// <summary>
        /// Shared instance holding the empty string; TxtValue has a private setter.
        /// </summary>
        public static readonly TextValueEventArgs EmptyString = new TextValueEventArgs(string.Empty);

        public TextValueEventArgs()
        {
        }

        public TextValueEventArgs(string txtValue)
        {
            TxtValue = txtValue;
        }

        /// <summary>
        /// Copies only the text, and throws if the source object is null.
        /// </summary>
        public TextValueEventArgs(TextValueEventArgs e)
        {
            TxtValue = e.TxtValue;
        }

        /// <summary>
        /// Checks in order: null, same reference, exact runtime type, then the strings. The
        /// reference test on the strings also makes two null texts equal. After that, a single null
        /// text gives false, and otherwise an ordinal, case-sensitive compare decides, so "a" and
        /// "A" differ.
        /// </summary>
        public bool Equals(TextValueEventArgs other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (other.GetType() != GetType())
            {
                return false;
            }

            if (ReferenceEquals(TxtValue, other.TxtValue))
            {
                return true;
            }

            if (TxtValue == null || other.TxtValue == null)
            {
                return false;
            }
            return TxtValue.Equals(other.TxtValue, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TextValueEventArgs);
        }

        public override int GetHashCode()
        {
            // Null text hashes to 0, consistent with Equals treating two null texts as equal.
            return TxtValue == null ? 0 : TxtValue.GetHashCode();
        }

        public override string ToString()
        {
            // Quotes the text so an empty string shows as "" and stays distinct from the word null
            // printed for a missing text.
            return base.ToString() + (TxtValue != null ? " \"" + TxtValue + "\"" : " null");
        }

        public override string ToDisplayString()
        {
            // Unlike ToString, a null text shows here as an empty string.
            return TxtValue ?? string.Empty;
        }
    }

    [DataContract, ProtoContract]
    public class TouchValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] private readonly TouchEventType m_touchValue;

        public TouchEventType TouchValue
        {
            get { return m_touchValue; }
        }

        static public readonly TouchValueEventArgs TouchOn = new TouchValueEventArgs(TouchEventType.TouchOn);
        static public readonly TouchValueEventArgs TouchOff = new TouchValueEventArgs(TouchEventType.TouchOff);

        /// <summary>
        /// Private, so the two static instances are the only touch events without a surface id.
        /// </summary>
        private TouchValueEventArgs(TouchEventType touchValue)
        {
            m_touchValue = touchValue;
        }

        public TouchValueEventArgs(TouchEventType touchValue, short surfaceId) : this(touchValue)
        {
            SurfaceId = surfaceId;
        }

        public TouchValueEventArgs()
        {
        }

        public override string ToString()
        {
            return base.ToString() + " " + m_touchValue.ToString();
        }
    }

    [DataContract, ProtoContract]
    public class RegularAndRegularity
    {
        public RegularAndRegularity(AssignerRegularity regularity, int regular)
        {
            Regular = regular;
            Regularity = regularity;
        }

        public RegularAndRegularity()
        {
        }

        [DataMember, ProtoMember(1)] public int Regular { get; private set; }
        [DataMember, ProtoMember(2)] public AssignerRegularity Regularity { get; private set; }

        /// <summary>
        /// Shared NotSet and 0 pair, whose ToString gives "NotSet 0".
        /// </summary>
        public static readonly RegularAndRegularity Empty = new RegularAndRegularity(AssignerRegularity.NotSet, 0);

        /// <summary>
        /// Requires the exact same runtime type, then equal regularity and equal regular.
        /// </summary>
        public bool Equals(RegularAndRegularity other)
        {
            if (other == null) { return false; }
            if (other.GetType() != GetType()) { return false; }
            if (Regularity.Equals(other.Regularity))
            {
                return Regular.Equals(other.Regular);
            }

            return false;
        }

        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }

            return Equals(obj as RegularAndRegularity);
        }

        public override int GetHashCode()
        {
            return (int)Regularity << 10 + Regular;
        }

        public override string ToString()
        {
            return Regularity + " " + Regular;
        }
    }
}
