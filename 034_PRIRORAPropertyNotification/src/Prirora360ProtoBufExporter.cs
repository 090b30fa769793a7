/*
 * Builds a Protocol Buffers schema for the property types exchanged by this plugin, then rewrites
 * part of the generated text. The class is a protobuf-net contract whose members exist to pull
 * each listed message type into the schema. The base exporter is given an output file path, a
 * package line and one string replacer. GetProto asks protobuf-net for the schema of this class.
 * The replacer changes the default value of each enum-typed LgxProperty field from the C# member
 * name to the name set on that member's ProtoEnum attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ProtoBuf;
using PRIRORA.LgxProperties;
using PRIRORA.TalbeVik;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.NetworkTypes;

namespace PRIRORA.PropertyNotification
{
    [ProtoContract]
    internal class Prirora360ProtoBufExporter : ProtoBufExporter
    {
        /// <summary>
        /// The output path is the log directory plus the file name, joined with a hard-coded
        /// backslash rather than Path.DirectorySeparatorChar.
        /// </summary>
        private static
            string s_filename = SystemFilePaths.BaseLogFileDir + "\\" + "PropertyTypes.proto";

        /// <summary>
        /// Passed to the base constructor as a one-element array.
        /// </summary>
        private const string LgxPackageDeclaration = "package PRIRORA.LgxProperties;";

        /// <summary>
        /// Holds the one replacer, which is a delegate wrapping the static method
        /// ReplaceLgxPropertyDefaultEnumTypes below.
        /// </summary>
        private static readonly StringReplacer[] s_customStringReplacers =
        {
            new StringReplacer(ReplaceLgxPropertyDefaultEnumTypes)
        };

        public Prirora360ProtoBufExporter()

            : base(s_filename, new[] { LgxPackageDeclaration }, s_customStringReplacers)
        {

        }

        /// <summary>
        /// protobuf-net reads the ProtoMember attributes of this type, so every member below adds
        /// its message type to the returned schema text.
        /// </summary>
        protected override string GetProto()
        {
            return Serializer.GetProto<Prirora360ProtoBufExporter>();
        }

        /// <summary>
        /// The tags 1 to 42 become the field numbers in the generated schema, so changing a tag
        /// changes the schema. These getters are never assigned in this class.
        /// </summary>
        [ProtoMember(1)]
        public LgxProperty<bool> LgxPropertyBoolean { get; }

        [ProtoMember(2)]
        public LgxProperty<int> LgxPropertyInt { get; }

        [ProtoMember(3)]
        public LgxProperty<float> LgxPropertyFloat { get; }

        [ProtoMember(4)]
        public LgxProperty<double> LgxPropertyDouble { get; }

        [ProtoMember(5)]
        public LgxProperty<string> LgxPropertyString { get; }

        /// <summary>
        /// This member is not wrapped in LgxProperty&lt;T&gt;, so the default-value replacer never
        /// touches it.
        /// </summary>
        [ProtoMember(6)]
        public ChannelStripMeterType ChannelStripMeterDataTypes { get; }

        [ProtoMember(7)]
        public LgxProperty<InputValidity> LgxPropertyInputValidity { get; }

        [ProtoMember(8)]
        public LgxProperty<OutputValidity> LgxPropertyOutputValidity { get; }

        [ProtoMember(9)]
        public LgxProperty<DisplayAs> LgxPropertyDisplayAs { get; }

        [ProtoMember(10)]
        public LgxProperty<UpdaterState> LgxPropertyUpdaterState { get; }

        [ProtoMember(11)]
        public LgxProperty<LedStatus> LgxPropertyLedStatus { get; }

        [ProtoMember(12)]
        public LgxProperty<TileType> LgxPropertyTileType { get; }

        /// <summary>
        /// LgxPropertyEnumArray&lt;T&gt; members add their types to the schema, but
        /// GetLgxPropertyEnumGenericTypes skips them because of their type name.
        /// </summary>
        [ProtoMember(13)]
        public LgxPropertyEnumArray<DawType> LgxPropertyEnumArrayDawType { get; }

        [ProtoMember(14)]
        public LgxProperty<DawType> LgxPropertyDawType { get; }

        [ProtoMember(15)]
        public LgxPropertyEnumArray<ConfiguredDawInstance>
            LgxPropertyEnumArrayConfiguredDawInstance
        { get; }

        [ProtoMember(16)]
        public LgxProperty<ConfiguredDawInstance>
            LgxPropertyConfiguredDawInstance
        { get; }

        [ProtoMember(17)]
        public LgxProperty<LayerOption> LgxPropertyLayerOption { get; }

        [ProtoMember(18)]
        public LgxPropertyEnumArray<SoftKeyFunctionType>
            LgxPropertyEnumArraySoftKeyFunctionType
        { get; }

        [ProtoMember(19)]
        public LgxProperty<SoftKeyFunctionType>
            LgxPropertySoftKeyFunctionType
        { get; }

        [ProtoMember(20)]
        public LgxPropertyEnumArray<LayeringTarget>
            LgxPropertyEnumArrayLayeringTarget
        { get; }

        [ProtoMember(21)]
        public LgxProperty<LayeringTarget> LgxPropertyLayeringTarget { get; }

        [ProtoMember(22)]
        public LgxPropertyEnumArray<LayerOption>
            LgxPropertyEnumArrayLayerOption
        { get; }

        [ProtoMember(23)]
        public LgxPropertyEnumArray<UserKeyAssignment>
            LgxPropertyEnumArrayUserKeyAssignment
        { get; }

        [ProtoMember(24)]
        public LgxProperty<UserKeyAssignment>
            LgxPropertyUserKeyAssignment
        { get; }

        [ProtoMember(25)]
        public LgxPropertyEnumArray<SampleRate> LgxPropertyEnumArraySampleRate
        { get; }

        [ProtoMember(26)]
        public LgxProperty<SampleRate> LgxPropertySampleRate { get; }

        [ProtoMember(27)]
        public LgxPropertyEnumArray<SyncSource> LgxPropertyEnumArraySyncSource
        { get; }

        [ProtoMember(28)]
        public LgxProperty<SyncSource> LgxPropertySyncSource { get; }


        [ProtoMember(29)]
        public LgxPropertyEnumArray<LoopbackSource>
            LgxPropertyEnumArrayLoopbackSource
        { get; }

        [ProtoMember(30)]
        public LgxProperty<LoopbackSource> LgxPropertyLoopbackSource { get; }

        [ProtoMember(31)]
        public LgxProperty<AssignerRegularity> LgxPropertyAssignerRegularity { get; }

        [ProtoMember(32)]
        public LgxProperty<BusCompMeterType> LgxPropertyBusCompMeterType { get; }

        [ProtoMember(33)]
        public LgxPropertyEnumArray<HeadphoneGainMode>
            LgxPropertyEnumArrayHeadphoneGainMode
        { get; }

        [ProtoMember(34)]
        public LgxProperty<HeadphoneGainMode> LgxPropertyHeadphoneGainMode { get; }

        [ProtoMember(35)]
        public LgxProperty<GuiMeterGroup> LgxPropertyGuiMeterGroup { get; }

        [ProtoMember(36)]
        public LgxPropertyIntArray LgxPropertyIntArray { get; }

        [ProtoMember(37)]
        public LgxPropertyStringArray LgxPropertyStringArray { get; }

        [ProtoMember(38)]
        public LgxKeyCommandArray LgxKeyCommandArray { get; }

        [ProtoMember(39)]
        public LgxPropertyClientCapabilities LgxPropertyClientCapabilities { get; }

        [ProtoMember(40)]
        public LgxPropertyConnectionAnnouncementData LgxPropertyConnectionAnnouncementData { get; }

        [ProtoMember(41)]
        public MeterValuesBatchData MeterValuesBatchData { get; }

        [ProtoMember(42)]
        public UdpMeterDataRequest UdpMeterDataRequest { get; }

        /// <summary>
        /// Example: if an enum's smallest value is Foo and it carries [ProtoEnum(Name = "X_FOO")],
        /// the text "optional TileType m_value = 1 [default = Foo];" becomes "optional TileType
        /// m_value = 1 [default = X_FOO];". Any text that does not match this exact spacing and
        /// field name is left unchanged.
        /// </summary>
        private static string ReplaceLgxPropertyDefaultEnumTypes(string inputString)
        {
            {
                // This reflects over the public instance properties declared on this class, which
                // are the ProtoMember properties above.
                PropertyInfo[] f = typeof(Prirora360ProtoBufExporter).GetProperties();

                HashSet<Type> enumTypes = GetLgxPropertyEnumGenericTypes(f);
                foreach (Type enumType in enumTypes)
                {
                    Array allEnums = enumType.GetEnumValues();
                    // GetEnumValues returns the values sorted by value, so element 0 is the
                    // smallest value. An enum with no members would make GetValue(0) throw.
                    object defaultEnum = allEnums.GetValue(0);
                    string defaultEnumStringValue = defaultEnum.ToString();
                    // The field is found by the member's name, so the attribute comes from the
                    // enum member that ToString printed.
                    ProtoEnumAttribute[] protoEnumAttributes =
                        (ProtoEnumAttribute[])
                            (defaultEnum.GetType().GetField(defaultEnumStringValue))
                                .GetCustomAttributes(typeof(ProtoEnumAttribute), false);
                    // If the member has no ProtoEnum attribute, the schema text for that enum is
                    // kept as generated.
                    if (protoEnumAttributes.Length != 0)
                    {
                        string defaultEnumStringName = protoEnumAttributes.First().Name;

                        string enumValueStringToReplace = "optional " + enumType.Name +
                                                          " m_value = 1 [default = " +
                                                          defaultEnumStringValue + "];";
                        string replacedEnumValueString = "optional " + enumType.Name + " m_value = 1 [default = " +
                                                         defaultEnumStringName + "];";

                        // Replace changes every matching occurrence. Because the enum types come
                        // from a set, each enum is handled only once.
                        inputString = inputString.Replace(enumValueStringToReplace, replacedEnumValueString);
                    }
                }
            }
            return inputString;
        }

        private static HashSet<Type> GetLgxPropertyEnumGenericTypes(PropertyInfo[] propertyInfoCollection)
        {
            HashSet<Type> enumTypes = new HashSet<Type>();
            foreach (PropertyInfo info in propertyInfoCollection)
            {
                // Both tests must pass. The direct base type must be exactly BaseLgxProperty, and
                // the name "LgxProperty`1" excludes the array wrappers. LgxProperty<int> and
                // similar types pass this test but are dropped by the IsEnum check below.
                if (info.PropertyType.BaseType == typeof(BaseLgxProperty) &&
                    info.PropertyType.Name == "LgxProperty`1")
                {
                    Type paramType = info.PropertyType.GetGenericArguments().First();
                    if (paramType.IsEnum)
                    {
                        // The HashSet keeps one entry per enum even if several properties share
                        // the same enum type.
                        enumTypes.Add(paramType);
                    }
                }
            }
            return enumTypes;
        }
    }
}
