/*
 * Declares a protobuf-net contract class whose get-only properties, tagged 1 to 33, exist only so
 * that Serializer.GetProto can emit a .proto schema covering each listed message and enum type;
 * the properties are never set. The base ProtoBufExporter calls GetProto, strips the proto2 syntax
 * line, then passes the text through each replacer in s_customStringReplacers in array order.
 * GenerateProtoFile writes the syntax line and the result to s_filename. The package list is
 * empty, so only a blank line separates the syntax line from the schema body.
 */
using ProtoBuf;

using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg;
using PRIRORA.LgxProperties;
using PRIRORA.TalbeVik;

namespace PRIRORA.PropertyNotification
{
    /// <summary>
    /// Auto-generating proto for configuring hlmessages for sending Inputs and Params messagess to the
    /// Hlagent - so cs is the source-of-truth for data structs crossing the wire.
    /// </summary>
    [ProtoContract]
    internal class PluginProtoBufExporter : ProtoBufExporter
    {
        /// <summary>
        /// The empty package array and the replacer array both satisfy the base constructor's
        /// non-null asserts. The static fields are initialised before any instance is constructed,
        /// so the base receives the filled values.
        /// </summary>
        internal PluginProtoBufExporter()
            : base(s_filename, new string[] { }, s_customStringReplacers)
        {
        }

        /// <summary>
        /// Each Replace must match a whole generated field line exactly, including type, field
        /// name, tag number and spacing. If the generator's output differs in any of these, that
        /// line passes through unchanged and no error is raised. Each match rewrites the bare
        /// default value to its type-prefixed form, for example NotSet becomes LedColourType_NotSet
        /// and Ratio_Out becomes Plugin4kBCompRatio_Ratio_Out.
        /// </summary>
        static string ProtoEnumNameAttributeStringReplacer(string inputString)
        {
            inputString = inputString.Replace("LedColourType BaseColour = 4 [default = NotSet];", "LedColourType BaseColour = 4[default = LedColourType_NotSet];");
            inputString = inputString.Replace("SwitchEventType m_switchValue = 1 [default = NotSet];", "SwitchEventType m_switchValue = 1 [default = SwitchEventType_NotSet];");
            inputString = inputString.Replace("LedStatus m_ledStatus = 1 [default = NotSet];", "LedStatus m_ledStatus = 1 [default = LedStatus_NotSet];");
            inputString = inputString.Replace("Plugin4kBCompRatio Plugin4kBCompRatio = 31 [default = Ratio_Out];", "Plugin4kBCompRatio Plugin4kBCompRatio = 31 [default = Plugin4kBCompRatio_Ratio_Out];");
            inputString = inputString.Replace("Plugin4kBCompRelease Plugin4kBCompRelease = 32 [default = Release_Ds];", "Plugin4kBCompRelease Plugin4kBCompRelease = 32 [default = Plugin4kBCompRelease_Release_Ds];");
            inputString = inputString.Replace("Plugin4kBGateRelease Plugin4kBGateRelease = 33 [default = Release_0_1];", "Plugin4kBGateRelease Plugin4kBGateRelease = 33 [default = Plugin4kBGateRelease_Release_0_1];");
            return inputString;
        }

        /// <summary>
        /// The schema is generated for this exporter type itself, so it describes this contract as
        /// a message plus every type reachable through its tagged members.
        /// </summary>
        protected override string GetProto()
        {
            return Serializer.GetProto<PluginProtoBufExporter>();
        }

        /// <summary>
        /// The file name is appended to the log directory with a backslash separator.
        /// </summary>
        static string s_filename = PRIRORA.TalbeVik.SystemFilePaths.BaseLogFileDir + "\\AssignerArgsTypes.proto";

        /// <summary>
        /// This isn't public helpful - but the gist is that you can provide declaratively static custom replacers to modify a .proto having been generated.
        /// </summary>
        static readonly StringReplacer[] s_customStringReplacers = new StringReplacer[] { ProtoEnumNameAttributeStringReplacer };

        /// <summary>
        /// Each ProtoMember number becomes the field tag in the generated schema, and a tag must
        /// not repeat within this class.
        /// </summary>
        [ProtoMember(1)]
        public PluginPrepareEventArgs PluginPrepareEventArgs { get; }

        [ProtoMember(2)]
        public PluginSwitchValueEventArgs PluginSwitchValueEventArgs { get; }

        [ProtoMember(3)]
        public LgxPropertyConnectionAnnouncementData LgxPropertyConnectionAnnouncementData { get; }

        [ProtoMember(4)]
        public LgxProperty<int> LgxPropertyInt { get; }

        [ProtoMember(5)]
        public LgxProperty<string> LgxPropertyString { get; }

        [ProtoMember(6)]
        public LgxProperty<bool> LgxPropertyBool { get; }

        [ProtoMember(7)]
        public LgxProperty<float> LgxPropertyFloat { get; }

        [ProtoMember(8)]
        public LgxProperty<double> LgxPropertyDouble { get; }

        [ProtoMember(9)]
        public PluginAssignerFunctionRequest PluginAssignerFunctionRequest { get; }

        [ProtoMember(10)]
        public PluginLedValueEventArgs PluginLedValueEventArgs { get; }

        [ProtoMember(11)]
        public PluginRealPrepareEventArgs PluginRealPrepareEventArgs { get; }

        [ProtoMember(12)]
        public PluginRealValueEventArgs PluginRealValueEventArgs { get; }

        [ProtoMember(13)]
        public PluginConfigMessage PluginConfigMessage { get; }

        [ProtoMember(14)]
        public PluginBusCompAttack PluginBusCompAttack { get; }

        [ProtoMember(15)]
        public PluginIntValueEventArgs PluginIntValueEventArgs { get; }

        [ProtoMember(16)]
        public PluginTextValueEventArgs PluginTextValueEventArgs { get; }

        [ProtoMember(17)]
        public PluginMeterDataMessage PluginMeterDataMessage { get; }

        [ProtoMember(18)]
        public ServerConfigMessage ServerConfigMessage { get; }

        [ProtoMember(19)]
        public PluginMeterDataReference PluginMeterDataReference { get; }

        [ProtoMember(20)]
        public PluginBusCompRelease PluginBusCompRelease { get; }

        [ProtoMember(21)]
        public PluginBusCompRatio PluginBusCompRatio { get; }

        [ProtoMember(22)]
        public BusCompMeterType BusCompMeterType { get; }

        [ProtoMember(23)]
        public ChannelStripMeterType ChannelStripMeterType { get; }

        [ProtoMember(24)]
        public ChannelStripRoutingType ChannelStripRoutingType { get; }

        [ProtoMember(25)]
        public PluginIntPrepareEventArgs PluginIntPrepareEventArgs { get; }
        [ProtoMember(26)]
        public PluginAutomationActionEventArgs PluginAutomationActionEventArgs { get; }

        [ProtoMember(27)]
        public PluginMeterConfigurationValueEventArgs PluginMeterConfigurationValueEventArgs { get; }

        [ProtoMember(28)]
        public PluginScrollPrepareEventArgs PluginScrollPrepareEventArgs { get; }

        [ProtoMember(29)]
        public PluginScrollValueEventArgs PluginScrollValueEventArgs { get; }

        [ProtoMember(30)]
        public PluginGestureValueEventArgs PluginGestureValueEventArgs { get; }

        /// <summary>
        /// Tags 31, 32 and 33 also appear literally in the replacer strings, so changing the number
        /// or the property name here stops the matching default rewrite from applying.
        /// </summary>
        [ProtoMember(31)]
        public Plugin4kBCompRatio Plugin4kBCompRatio { get; }

        [ProtoMember(32)]
        public Plugin4kBCompRelease Plugin4kBCompRelease { get; }

        [ProtoMember(33)]
        public Plugin4kBGateRelease Plugin4kBGateRelease { get; }
    }
}
