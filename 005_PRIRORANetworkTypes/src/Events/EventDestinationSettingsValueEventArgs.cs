/*
 * Defines the settings payloads for event destinations: an abstract base plus fader, function, GPI
 * and MIDI variants. Each variant names itself through SettingsClassName and carries its own
 * fields. The base registers six subclasses with KnownType for DataContract and with ProtoInclude
 * tags for protobuf-net. This lets a field typed as the base, such as
 * EventDestinationValueEventArgs.Settings, carry any of them and be restored as the right class.
 * Member numbers restart at 1 in each subclass because protobuf-net encodes each subtype's members
 * in its own nested message under its include tag.
 */
namespace PRIRORA.NetworkTypes.Events
{
    using ProtoBuf;
    using PRIRORA.NetworkTypes.MidiLib;
    using System.Runtime.Serialization;

    /// <summary>
    /// The include tags 100, 101, 102, 103, 105 and 106 select the subtype on the wire. Each must
    /// stay fixed and unique for stored or exchanged data to keep decoding to the same class.
    /// </summary>
    [DataContract]
    [KnownType(typeof(CueEventDestinationSettingsValueEventArgs))]
    [KnownType(typeof(GpiEventDestinationSettingsValueEventArgs))]
    [KnownType(typeof(MidiEventDestinationSettingsValueEventArgs))]
    [KnownType(typeof(FunctionEventDestinationSettingsValueEventArgs))]
    [KnownType(typeof(AfvEventDestinationSettingsValueEventArgs))]
    [KnownType(typeof(FaderEventDestinationSettingsValueEventArgs))]
    [ProtoContract]
    [ProtoInclude(100, typeof(CueEventDestinationSettingsValueEventArgs))]
    [ProtoInclude(101, typeof(GpiEventDestinationSettingsValueEventArgs))]
    [ProtoInclude(102, typeof(MidiEventDestinationSettingsValueEventArgs))]
    [ProtoInclude(103, typeof(FunctionEventDestinationSettingsValueEventArgs))]
    [ProtoInclude(105, typeof(AfvEventDestinationSettingsValueEventArgs))]
    [ProtoInclude(106, typeof(FaderEventDestinationSettingsValueEventArgs))]
    public abstract class EventDestinationSettingsValueEventArgs : EventModuleSettingsValueEventArgs
    {
        /// <summary>
        /// Passes every argument straight to EventModuleSettingsValueEventArgs. When a subclass
        /// omits creationType, as the GPI variant does, it defaults to Unknown.
        /// </summary>
        protected EventDestinationSettingsValueEventArgs(
            int eventRoutingId,
            int destinationRoutingId,
            bool isEnabled,
            bool state,
            EventManagement.Display.ModuleCreationType creationType = EventManagement.Display.ModuleCreationType.Unknown)
            : base(eventRoutingId, destinationRoutingId, isEnabled, state, creationType)
        { }

        /// <summary>
        /// Leaves every base field at its type default.
        /// </summary>
        protected EventDestinationSettingsValueEventArgs() { }
    }

    /// <summary>
    /// Fader destination settings: a fader index on a regular of a given regularity, a gain value,
    /// an IgnoreRegular flag and a FaderDestinationOption. The fields are readonly, so after
    /// construction they are set only by a serializer that writes fields directly.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class FaderEventDestinationSettingsValueEventArgs : EventDestinationSettingsValueEventArgs
    {
        /// <summary>
        /// A fixed literal, so renaming the C# class does not change the name consumers see.
        /// </summary>
        public override string SettingsClassName => "FaderEventDestinationSettings";

        [DataMember]
        [ProtoMember(1)]
        private readonly AssignerRegularity m_regularity;

        public AssignerRegularity Regularity
        {
            get { return m_regularity; }
        }

        [DataMember]
        [ProtoMember(2)]
        private readonly int m_regular;

        public int Regular
        {
            get { return m_regular; }
        }

        [DataMember]
        [ProtoMember(3)]
        private readonly bool m_ignoreRegular;

        public bool IgnoreRegular
        {
            get { return m_ignoreRegular; }
        }

        [DataMember]
        [ProtoMember(4)]
        private readonly int m_faderIndex;

        public int FaderIndex
        {
            get { return m_faderIndex; }
        }

        [DataMember]
        [ProtoMember(5)]
        private readonly double m_gainValue;

        public double GainValue
        {
            get { return m_gainValue; }
        }

        [DataMember]
        [ProtoMember(6)]
        private readonly FaderDestinationOption m_option;

        public FaderDestinationOption Option
        {
            get { return m_option; }
        }

        /// <summary>
        /// Always passes Unknown as the creation type, unlike the MIDI variant, which lets the
        /// caller choose.
        /// </summary>
        public FaderEventDestinationSettingsValueEventArgs(
            int eventRoutingId,
            int moduleRoutingId,
            bool isEnabled,
            bool state,
            AssignerRegularity regularity,
            int regular,
            bool ignoreRegular,
            int faderIndex,
            double gainValue,
            FaderDestinationOption option)
            : base(eventRoutingId, moduleRoutingId, isEnabled, state, EventManagement.Display.ModuleCreationType.Unknown)
        {
            m_regularity = regularity;
            m_regular = regular;
            m_ignoreRegular = ignoreRegular;
            m_faderIndex = faderIndex;
            m_gainValue = gainValue;
            m_option = option;
        }

        /// <summary>
        /// Leaves every fader field at its type default, for example fader index 0 and gain 0.0.
        /// </summary>
        public FaderEventDestinationSettingsValueEventArgs()
        { }
    }

    /// <summary>
    /// Function destination settings. These store the parts of a NetworkFunctionId as separate
    /// fields, next to a display name, an option and an IgnoreRegular flag.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class FunctionEventDestinationSettingsValueEventArgs : EventDestinationSettingsValueEventArgs
    {
        public override string SettingsClassName => "FunctionEventDestinationSettings";

        /// <summary>
        /// The initializer keeps m_name non-null when the constructor receives a null functionId.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        readonly private string m_name = "";

        /// <summary>
        /// Builds a new NetworkFunctionId from the five stored fields on every read. Two reads
        /// therefore give distinct instances, and changing one of them does not alter these
        /// settings.
        /// </summary>
        public NetworkFunctionId FunctionId => new NetworkFunctionId(m_name, m_regularity, m_regular, m_index, m_location);

        [DataMember]
        [ProtoMember(2)]
        private readonly AssignerRegularity m_regularity;

        [DataMember]
        [ProtoMember(3)]
        private readonly int m_regular;

        [DataMember]
        [ProtoMember(4)]
        private readonly int m_index;

        [DataMember]
        [ProtoMember(5)]
        private readonly AssignerFunctionLocation m_location;

        [DataMember]
        [ProtoMember(6)]
        readonly private string m_displayName;

        public string DisplayName => m_displayName;

        /// <summary>
        /// The field initializer supplies FollowOn on the parameterless path. The main constructor
        /// always overwrites it with the option argument.
        /// </summary>
        [DataMember]
        [ProtoMember(7)]
        readonly private FunctionDestinationOption m_option = FunctionDestinationOption.FollowOn;

        public FunctionDestinationOption Option => m_option;

        [DataMember]
        [ProtoMember(8)]
        readonly private bool m_ignoreRegular;

        public bool IgnoreRegular => m_ignoreRegular;

        public FunctionEventDestinationSettingsValueEventArgs(
            int eventRoutingId,
            int destinationRoutingId,
            bool isEnabled,
            bool state,
            NetworkFunctionId functionId,
            string displayName,
            FunctionDestinationOption option,
            bool ignoreRegular)
            : base(eventRoutingId, destinationRoutingId, isEnabled, state, EventManagement.Display.ModuleCreationType.Unknown)
        {
            // A null functionId leaves name, regularity, regular, index and location at their
            // initial values, so FunctionId then rebuilds an id from those defaults. The display
            // name, option and ignoreRegular are stored in either case.
            if (functionId != null)
            {
                m_name = functionId.Name;
                m_regularity = functionId.Regularity;
                m_regular = functionId.Regular;
                m_index = functionId.Index;
                m_location = functionId.Location;
            }
            m_displayName = displayName;
            m_option = option;
            m_ignoreRegular = ignoreRegular;
        }

        public FunctionEventDestinationSettingsValueEventArgs()
        { }
    }

    /// <summary>
    /// GPI destination settings: an output action and an inverted flag. Unlike the other variants
    /// here, its fields are not readonly.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class GpiEventDestinationSettingsValueEventArgs : EventDestinationSettingsValueEventArgs
    {
        public override string SettingsClassName => "GpiEventDestinationSettings";

        [DataMember]
        [ProtoMember(1)]
        GpiOutputAction m_action;
        public GpiOutputAction Action => m_action;

        [DataMember]
        [ProtoMember(2)]
        bool m_inverted;
        public bool Inverted => m_inverted;

        /// <summary>
        /// Omits creationType, so the base default of Unknown applies.
        /// </summary>
        public GpiEventDestinationSettingsValueEventArgs( int eventRoutingId, int destinationRoutingId, bool isEnabled, bool state, GpiOutputAction action, bool inverted)
        : base(eventRoutingId, destinationRoutingId, isEnabled, state)
        {
            m_action = action;
            m_inverted = inverted;
        }

        public GpiEventDestinationSettingsValueEventArgs() { }
    }

    /// <summary>
    /// MIDI destination settings: a MidiMessage and a SendToAllChannels flag.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class MidiEventDestinationSettingsValueEventArgs : EventDestinationSettingsValueEventArgs
    {
        public override string SettingsClassName => "MidiEventDestinationSettings";

        [DataMember]
        [ProtoMember(1)]
        private readonly MidiMessage m_message;

        public MidiMessage Message
        {
            get { return m_message; }
        }

        [DataMember]
        [ProtoMember(2)]
        private readonly bool m_sendToAllChannels;

        public bool SendToAllChannels => m_sendToAllChannels;

        /// <summary>
        /// The only destination here that forwards a creation type chosen by the caller. It
        /// defaults to Unknown when omitted.
        /// </summary>
        public MidiEventDestinationSettingsValueEventArgs(
            int eventRoutingId,
            int destinationRoutingId,
            bool isEnabled,
            bool state,
            MidiMessage message,
            bool sendToAllChannels,
            EventManagement.Display.ModuleCreationType creationType = EventManagement.Display.ModuleCreationType.Unknown)
            : base(eventRoutingId, destinationRoutingId, isEnabled, state, creationType)
        {
            m_message = message;
            m_sendToAllChannels = sendToAllChannels;
        }

        public MidiEventDestinationSettingsValueEventArgs()
        { }
    }
}
