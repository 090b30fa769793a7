/*
 * Defines the protobuf-net contracts for plugin control data, in two parts: enums that name meter
 * types, view modes and routing slots, and PluginDataBridge subclasses that travel as messages and
 * convert to and from the AssignerArgs types of NetworkTypes. Each bridge's GetAsAssignerArgs
 * builds the matching AssignerArgs object and passes it to its own FillAssignerArgsMembers. That
 * method copies the class's own fields into the object, then hands the same object down to a
 * nested PluginPrepareEventArgs or PluginValueEventArgs, which hands it on to a
 * PluginAssignerArgs. Where ConfigureFromAssignerArgs has a body, it runs the same chain in
 * reverse: it pattern-matches the specific args type, copies the typed value, then delegates down.
 * The ProtoMember numbers identify fields on the wire, so an existing number must keep its
 * meaning.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ProtoBuf;
using System.Runtime.Serialization;

using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.LogitonixAssignerArgs;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf {
    /// <summary>
    /// Values are Full = 0, Low = 1, High = 2. ProtoEnum Name sets the name each value carries in
    /// protobuf-net's schema output, and Description comes from System.ComponentModel for display
    /// text.
    /// </summary>
    public enum ChanStripsWidthMode {
        [EnumMember]
        [ProtoEnum(Name = "ChanStrips_WidthFull")]
        [Description("Full")]
        Full,
        [EnumMember]
        [ProtoEnum(Name = "ChanStrips_WidthLow")]
        [Description("Low")]
        Low,
        [EnumMember]
        [ProtoEnum(Name = "ChanStrips_WidthHigh")]
        [Description("High")]
        High,
        /// <summary>
        /// Count sentinel equal to 3, the number of modes above it. It has no attributes. A new
        /// mode must go above it to keep it a count.
        /// </summary>
        NumChanStripsWidthModes
    }


    /// <summary>
    /// Single member, so its value is 0, which is also the type's default.
    /// </summary>
    public enum BusCompMeterType { 
        BusCompMeterType_GainReduction 
    };



    public enum ChannelStripMeterType {
        ChannelStripMeterType_Input,
        ChannelStripMeterType_InputRms,
        ChannelStripMeterType_Output,
        ChannelStripMeterType_OutputRms,
        ChannelStripMeterType_CompGain,
        ChannelStripMeterType_GateGain,
        ChannelStripMeterType_MicPreSaturation,
        /// <summary>
        /// Count sentinel equal to 7. The seven meter types run from 0 to 6 in the order listed.
        /// </summary>
        NumChannelStripMeterTypes
    } 

    /// <summary>
    /// The meter plugin's meter types, the DataType numbers of its PluginMeterDataMessage. Written
    /// for 028's PluginDataManager, which registers one meter type per entry in this order.
    /// </summary>
    public enum MeterPluginMeterType {
        /// <summary>
        /// Values run 0 to 10 in declaration order. Reordering members changes the DataType number
        /// sent for each meter.
        /// </summary>
        MeterPluginMeterTypeMeterALevel,
        MeterPluginMeterTypeMeterBLevel,
        MeterPluginMeterTypeMeterSLevel,
        MeterPluginMeterTypeMeterMLevel,
        MeterPluginMeterTypeMeterCorr,
        MeterPluginMeterTypeMeterBal,
        MeterPluginMeterTypeCorrelationValue,
        MeterPluginMeterTypeBalanceValue,
        MeterPluginMeterTypeRtaPlot,
        MeterPluginMeterTypeRtaPeakPlot,
        /// <summary>
        /// Last member, value 10. Unlike its neighbours this enum has no count sentinel, so the
        /// type count is 11.
        /// </summary>
        MeterPluginMeterTypeLissajousPlot
    }

    public enum ChannelStripRoutingType {
       ChannelStripRoutingType_1a,
       ChannelStripRoutingType_1b,
       ChannelStripRoutingType_2a,
       ChannelStripRoutingType_2b,
       ChannelStripRoutingType_3a,
       ChannelStripRoutingType_3b,
       ChannelStripRoutingType_4a,
       ChannelStripRoutingType_4b,
       ChannelStripRoutingType_5a,
       ChannelStripRoutingType_5b,
       ChannelStripRoutingType_6a,
       ChannelStripRoutingType_6b,
       ChannelStripRoutingType_7a,
       ChannelStripRoutingType_7b,
       ChannelStripRoutingType_8a,
       ChannelStripRoutingType_8b,
       ChannelStripRoutingType_9a,
       ChannelStripRoutingType_9b,
       ChannelStripRoutingType_10a,
       ChannelStripRoutingType_10b,
       /// <summary>
       /// Equals 20, the number of routing slots above it. Invalid follows at 21, so a loop bounded
       /// by this count never reaches Invalid.
       /// </summary>
       NumChannelStripRoutingTypes,
       Invalid
    };

    /// <summary>
    /// GMG_Unknown is 0, so an unset or default GuiMeterGroup reads as Unknown.
    /// </summary>
    public enum GuiMeterGroup {
        GMG_Unknown,
        GMG_NativeChannelStripPlugin,
        GMG_NativeBusCompPlugin,
        GMG_Prirora12UsbAudioDevice,
        GMG_Prirora4kBChannelStripPlugin,
        GMG_PriroraMeterPlugin,
        GMG_Prirora4kEChannelStripPlugin
    }

    public enum MeterPlugin360View {
        /// <summary>
        /// Only Overview carries EnumMember here. Each value has a long Description and a shorter
        /// ShortDescription label.
        /// </summary>
        [EnumMember]
        [ProtoEnum(Name = "MeterPlugin360View_Overview")]
        [Description("Bar Meters and Lissajous")]
        [ShortDescription("OVERVIEW")]
        Overview,
        [ProtoEnum(Name = "MeterPlugin360View_AnalogueMeters")]
        [Description("VU and PPM Meters")]
        [ShortDescription("ANALOGUE")]
        AnalogueMeters,
        [ProtoEnum(Name = "MeterPlugin360View_Rta")]
        [Description("Real Time Analyser")]
        [ShortDescription("RTA")]
        Rta,
        /// <summary>
        /// Count sentinel equal to 3. The trailing comma after it is legal C#.
        /// </summary>
        NumMeterPlugin360Views,
    }

    public enum MeterPluginAnalogueMetersDualFormat {
        [EnumMember]
        [ProtoEnum(Name ="MeterPluginAnalogueMetersDualFormat_LR")]
        [Description("Stereo")]
        LR,
        [ProtoEnum(Name ="MeterPluginAnalogueMetersDualFormat_MidSide")]
        [Description("Mid-Side")]
        MidSide,
        /// <summary>
        /// Count sentinel equal to 2, after LR = 0 and MidSide = 1.
        /// </summary>
        NumMeterPluginAnalogueMetersDualFormats
    }
    
    public enum MeterPluginAnalogueMetersMode {
        [EnumMember]
        [ProtoEnum(Name = "MeterPluginAnalogueMetersMode_VU")]
        [Description("VU")]
        VU,
        [ProtoEnum(Name = "MeterPluginAnalogueMetersMode_PPM")]
        [Description("PPM")]
        PPM,
        /// <summary>
        /// Count sentinel equal to 2, after VU = 0 and PPM = 1.
        /// </summary>
        NumMeterPluginAnalogueMetersModes
    };


}

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg {
    //reminder: pay attention to backwards and forwards compatibility
    //https://developers.google.com/protocol-buffers/docs/overview#updating-message-types

    [ProtoContract]
    public class PluginGestureValueEventArgs : PluginDataBridge {

        /// <summary>
        /// Field 1 holds the shared value-level args and field 2 the gesture type. The private
        /// setters leave these properties to be filled by deserialization.
        /// </summary>
        [DataMember, ProtoMember(1)]
        public PluginValueEventArgs ValueEventArgs { get; private set; }


        [DataMember, ProtoMember(2)]
        public GestureEventType GestureEvent { get; private set; }   
        public override AssignerArgs GetAsAssignerArgs() {
            return null;
        }

        public override void FillAssignerArgsMembers(AssignerArgs toFill) {
            
        }

        public override void ConfigureFromAssignerArgs(AssignerArgs args) {
            
        }
    }

    /// <summary>
    /// Wire form of an integer prepare with a 64-bit travel range. Field 1 nests the common prepare
    /// data, which must be set before any conversion runs, because Fill dereferences it.
    /// </summary>
    [ProtoContract]
    public class PluginInt64PrepareEventArgs : PluginDataBridge {

        [DataMember, ProtoMember(1)]
        public PluginPrepareEventArgs PrepareEventArgs { get; set; }
        [DataMember, ProtoMember(2)]
        public long TravelMin { get; set; }
        [DataMember, ProtoMember(3)]
        public long TravelMax { get; set; }

        /// <summary>
        /// Builds an empty Int64PrepareEventArgs and lets Fill copy the travel range and the common
        /// prepare data into it.
        /// </summary>
        public override AssignerArgs GetAsAssignerArgs() {
            var value = new Int64PrepareEventArgs();
            FillAssignerArgsMembers(value);
            return value;
        }
        public override void ConfigureFromAssignerArgs(AssignerArgs args) {
        }

        public override void FillAssignerArgsMembers(AssignerArgs toFill) {
            // The travel range is copied only when the target really is an Int64PrepareEventArgs.
            // Any other target still receives the common prepare members on the next line.
            if (toFill is Int64PrepareEventArgs ret) {
                ret.TravelMin = TravelMin;
                ret.TravelMax = TravelMax;
            }
            PrepareEventArgs.FillAssignerArgsMembers(toFill);
        }
    }

    [ProtoContract]
    public class PluginInt64ValueEventArgs : PluginDataBridge {

        /// <summary>
        /// The 64-bit value sits at field 1 and the nested base args at field 2.
        /// </summary>
        [DataMember, ProtoMember(1)]
        private long m_int64Value;
        [DataMember, ProtoMember(2)]
        private PluginValueEventArgs m_valueEventArgs = new PluginValueEventArgs();

        public override AssignerArgs GetAsAssignerArgs() {
            // The value goes in through the constructor, not through Fill. Calling Fill on some
            // other object therefore copies only the base members, never m_int64Value.
            var value = new Int64ValueEventArgs(m_int64Value);
            FillAssignerArgsMembers(value);
            return value;
        }

        public override void FillAssignerArgsMembers(AssignerArgs toFill) {
            m_valueEventArgs.FillAssignerArgsMembers(toFill);
        }

        public override void ConfigureFromAssignerArgs(AssignerArgs args) {
            // If args is not an Int64ValueEventArgs, m_int64Value keeps its previous value, but
            // the base members are still configured from args.
            if (args is Int64ValueEventArgs int64ValueEventArgs) {
                m_int64Value = int64ValueEventArgs.IntValue;
            }
            m_valueEventArgs.ConfigureFromAssignerArgs(args);
        }
    }

    /// <summary>
    /// The 32-bit counterpart of PluginInt64PrepareEventArgs, with the same field numbering and the
    /// same need for PrepareEventArgs to be non-null.
    /// </summary>
    [ProtoContract]
    public class PluginIntPrepareEventArgs : PluginDataBridge {

        [DataMember, ProtoMember(1)]
        public PluginPrepareEventArgs PrepareEventArgs { get; set; }
        [DataMember, ProtoMember(2)]
        public int TravelMin { get; set; }
        [DataMember, ProtoMember(3)]
        public int TravelMax { get; set; }
        public override AssignerArgs GetAsAssignerArgs() {
            var value = new IntPrepareEventArgs();
            FillAssignerArgsMembers(value);
            return value;
        }

        public override void ConfigureFromAssignerArgs(AssignerArgs args) {
        }

        public override void FillAssignerArgsMembers(AssignerArgs toFill) {
            // TravelMin and TravelMax are copied only into an IntPrepareEventArgs. The common
            // prepare data is filled for any target.
            if (toFill is IntPrepareEventArgs ret) {
                ret.TravelMin = TravelMin;
                ret.TravelMax = TravelMax;
            }
            PrepareEventArgs.FillAssignerArgsMembers(toFill);
        }
    }


    [ProtoContract]
    public class PluginIntValueEventArgs : PluginDataBridge {

        /// <summary>
        /// Field 1 is the integer value. Field 2 is created at construction, so Fill and Configure
        /// always have an object to delegate to.
        /// </summary>
        [DataMember, ProtoMember(1)]
        private int m_intValue;
        [DataMember, ProtoMember(2)]
        private PluginValueEventArgs m_valueEventArgs = new PluginValueEventArgs();

        public override AssignerArgs GetAsAssignerArgs() {
            // Like the 64-bit version, the value travels through the constructor, and Fill adds
            // only the base members.
            var value = new IntValueEventArgs(m_intValue);
            FillAssignerArgsMembers(value);
            return value;
        }

        public override void FillAssignerArgsMembers(AssignerArgs toFill) {
            m_valueEventArgs.FillAssignerArgsMembers(toFill);
        }

        public override void ConfigureFromAssignerArgs(AssignerArgs args) {
            // When the type does not match, the integer is left as it was, and only the base args
            // are refreshed.
            if (args is IntValueEventArgs intValueEventArgs) {
                m_intValue = intValueEventArgs.IntValue;
            }
            m_valueEventArgs.ConfigureFromAssignerArgs(args);
        }
    }

    [ProtoContract]
    public class PluginLedValueEventArgs : PluginDataBridge {

        /// <summary>
        /// Field 1 is the LED state and field 2 its display text. The nested base args sit at field
        /// 3, declared at the end of the class.
        /// </summary>
        [DataMember, ProtoMember(1)]
        private LedStatus m_ledStatus;
        [DataMember, ProtoMember(2)]
        private string m_ledStatusDisplayString;

        public override AssignerArgs GetAsAssignerArgs() {
            // Both colour arguments are fixed to LedColourType.Red, so colour is never carried on
            // the wire. Only the status and the display string come from the message.
            var value = new CustomStringLedValueEventArgs(m_ledStatus, m_ledStatusDisplayString,
                LedColourType.Red, LedColourType.Red);
            FillAssignerArgsMembers(value);
            return value;
        }

        public override void ConfigureFromAssignerArgs(AssignerArgs args) {
            // The two type checks are independent. An args object matching both updates both the
            // status and the string, and one matching neither changes neither, though the base
            // args are still configured.
            if (args is LedValueEventArgs ledValueEventArgs) {
                m_ledStatus = ledValueEventArgs.LedStatus;
            }
            if (args is CustomStringLedValueEventArgs customStringLedValueEventArgs) {
                m_ledStatusDisplayString = customStringLedValueEventArgs.DisplayString;
            }
            m_valueEventArgs.ConfigureFromAssignerArgs(args);
        }
        
        public override void FillAssignerArgsMembers(AssignerArgs toFill) {
            m_valueEventArgs.FillAssignerArgsMembers(toFill);
        }

        /// <summary>
        /// Declaration order does not matter to protobuf. The number 3 alone places this field on
        /// the wire.
        /// </summary>
        [DataMember, ProtoMember(3)]
        private PluginValueEventArgs m_valueEventArgs = new PluginValueEventArgs();
    }

    /// <summary>
    /// Meter configuration message. Its fields carry ProtoMember only, without DataMember. The
    /// nested base args are field 1 here, not the last field.
    /// </summary>
    [ProtoContract]
    public class PluginMeterConfigurationValueEventArgs : PluginDataBridge {

        [ProtoMember(1)]
        private PluginValueEventArgs m_valueEventArgs = new PluginValueEventArgs();
        [ProtoMember(2)]
        public int MeterDataType { get; set; }
        [ProtoMember(3)]
        public int NumEnabledValues { get; set; }

        public override AssignerArgs GetAsAssignerArgs() {
            var value = new MeterConfigurationValueEventArgs();
            FillAssignerArgsMembers(value);
            return value;
        }

        public override void ConfigureFromAssignerArgs(AssignerArgs args) {
            // Copies the meter data type and the count of enabled values only from a
            // MeterConfigurationValueEventArgs. Base members are configured in every case.
            if (args is MeterConfigurationValueEventArgs meterConfigurationValueEventArgs) {
                MeterDataType = meterConfigurationValueEventArgs.MeterDataType;
                NumEnabledValues = meterConfigurationValueEventArgs.NumEnabledValues;
            }
            m_valueEventArgs.ConfigureFromAssignerArgs(args);
        }

        public override void FillAssignerArgsMembers(AssignerArgs toFill) {
            // Unlike the other bridges, this Fill asserts the target type. With a different type
            // the assert reports it, the typed fields are skipped, and the base members are still
            // filled.
            var typedAssignerArgs = toFill as MeterConfigurationValueEventArgs;
            PriroraAssert.Assert(typedAssignerArgs != null, "Unexpected assignerArgs type received in fill");
            if (typedAssignerArgs != null) {
                typedAssignerArgs.MeterDataType = MeterDataType;
                typedAssignerArgs.NumEnabledValues = NumEnabledValues;
            }
            m_valueEventArgs.FillAssignerArgsMembers(toFill);
        }
    }

    /// <summary>
    /// Common prepare data shared by the int, int64, real and scroll prepare bridges, which each
    /// nest it at field 1. It forwards in turn to its own PluginAssignerArgs at field 7.
    /// </summary>
    [ProtoContract]
    public class PluginPrepareEventArgs : PluginDataBridge {

        [DataMember, ProtoMember(1)]
        public InputValidity InputValid { get; set; }
        [DataMember, ProtoMember(2)]
        public OutputValidity OutputValid { get; set; }
        [DataMember, ProtoMember(3)]
        public DisplayAs DisplayAs { get; set; }
        [DataMember, ProtoMember(4)]
        public LedColourType BaseColour { get; set; }
        [DataMember, ProtoMember(5)]
        public DisplayUnits DisplayUnits { get; set; }
        [DataMember, ProtoMember(6)]
        public string[] Legends { get; set; }
        /// <summary>
        /// Created at construction, so Fill can delegate to it even on a fresh instance with
        /// nothing deserialized.
        /// </summary>
        [DataMember, ProtoMember(7)]
        private PluginAssignerArgs m_assignerArgs = new PluginAssignerArgs();
        [DataMember, ProtoMember(8)] 
        public bool ParameterIsAutomatable { get; set; }
        [DataMember, ProtoMember(9)]
        public bool ParameterIsUndoable { get; set; }
    
        public override AssignerArgs GetAsAssignerArgs() {
            var value = new PrepareEventArgs();
            FillAssignerArgsMembers(value);
            return value;
        }

        public override void ConfigureFromAssignerArgs(AssignerArgs args) {
            
        }

        public override void FillAssignerArgsMembers(AssignerArgs toFill) {
            // The display settings are copied only when the target is a PrepareEventArgs. Legends
            // is assigned by reference, so the source and the target share one array.
            if (toFill is PrepareEventArgs ret) {
                ret.InputValid = InputValid;
                ret.OutputValid = OutputValid;
                ret.DisplayAs = DisplayAs;
                ret.BaseColour = BaseColour;
                ret.DisplayUnits = DisplayUnits;
                ret.Legends = Legends;
            }
            // Runs last, after the typed members have been set, whether or not the type check
            // above matched.
            m_assignerArgs.FillAssignerArgsMembers(toFill);
        }
    }

    /// <summary>
    /// Real-valued prepare message. It covers the travel range, scaling, rotation and skew, an
    /// optional null value, and an optional mapped law given as paired arrays at fields 15 and 16.
    /// </summary>
    [ProtoContract]
    public class PluginRealPrepareEventArgs : PluginDataBridge {

        /// <summary>
        /// Starts TravelMultiplier and Skew at 1.0 rather than 0 for every instance created through
        /// this constructor.
        /// </summary>
        public PluginRealPrepareEventArgs() {
            TravelMultiplier = 1.0;
            Skew = 1.0;
        }

        [DataMember, ProtoMember(1)] 
        public PluginPrepareEventArgs PrepareEventArgs { get; set; }

        [DataMember, ProtoMember(2)] 
        public double TravelMin { get; set; }

        [DataMember, ProtoMember(3)] 
        public double TravelMax { get; set; }

        [DataMember, ProtoMember(4)] 
        public bool TravelInverted { get; set; }

        [DataMember, ProtoMember(5)] 
        public ScaleType MappingScale { get; set; }

        [DataMember, ProtoMember(6)] 
        public double TravelMultiplier { get; set; }

        [DataMember, ProtoMember(7)] 
        public double ScaledMin{ get; set; }

        [DataMember, ProtoMember(8)] 
        public double ScaledMax { get; set; }

        [DataMember, ProtoMember(9)] 
        public bool InfiniteRotation { get; set; }
        [DataMember, ProtoMember(10)] 
        public bool TopDownVerticalTravel { get; set; }

        [DataMember, ProtoMember(11)] 
        public double Skew { get; set; }
        [DataMember, ProtoMember(12)] 
        public double NullValue { get; set; }
        /// <summary>
        /// Flag that decides whether NullValue is used at all. See the NaN substitution in Fill.
        /// </summary>
        [DataMember, ProtoMember(13)] 
        public bool HasNullValue { get; set; }
        [DataMember, ProtoMember(14)] 
        public float DefaultValue { get; set; }
        
        [DataMember, ProtoMember(15)] 
        public double[] MappedControlRefPoints { get; set; } = null;
        
        [DataMember, ProtoMember(16)] 
        public double[] MappedFunctionValues { get; set; } = null;
        
        [DataMember, ProtoMember(17)] 
        public bool FirstSectionConstantValue { get; set; } = false;
        
        [DataMember, ProtoMember(18)] 
        public bool LastSectionConstantValue { get; set; } = false;

        public override AssignerArgs GetAsAssignerArgs() {
            // Picks the mapped-law type only when both arrays are non-null. For example, with
            // MappedControlRefPoints set but MappedFunctionValues null, a plain
            // RealPrepareEventArgs is built and neither array is passed on.
            var value = (MappedControlRefPoints != null && MappedFunctionValues != null) ? new MappedLawRealPrepareEventArgs() : new RealPrepareEventArgs();
            FillAssignerArgsMembers(value);
            return value;
        }

        public override void ConfigureFromAssignerArgs(AssignerArgs args) {
        }

        public override void FillAssignerArgsMembers(AssignerArgs toFill) {
            // Fills the scaling and travel fields when the target is a RealPrepareEventArgs. The
            // mapped-law fields are handled by a separate type check below.
            if (toFill is RealPrepareEventArgs ret) {
                ret.TravelMin = TravelMin;
                ret.TravelMax = TravelMax;
                ret.TravelInverted = TravelInverted;
                ret.MappingScale = MappingScale;
                ret.TravelMultiplier = TravelMultiplier;
                ret.ScaledMin = ScaledMin;
                ret.ScaledMax = ScaledMax;
                ret.InfiniteRotation = InfiniteRotation;
                ret.TopDownVerticalTravel = TopDownVerticalTravel;
                ret.Skew = Skew;
                // Both acceleration thresholds are always set to NaN, because the message has no
                // fields for them.
                ret.AccelerateBelow = double.NaN;
                ret.AccelerateAbove = double.NaN;
                // Without a null value, NaN is sent in its place. For example, HasNullValue false
                // and NullValue 5.0 give NaN, while HasNullValue true and NullValue 5.0 give 5.0.
                ret.NullValue = HasNullValue ? NullValue : double.NaN;
            }

            // A second, separate type check copies the array references and the two
            // constant-section flags onto a MappedLawRealPrepareEventArgs target.
            var typedRet = toFill as MappedLawRealPrepareEventArgs;
            if (typedRet != null) {
                typedRet.MappedControlRefPoints = MappedControlRefPoints;
                typedRet.MappedFunctionValues = MappedFunctionValues;
                typedRet.FirstSectionConstantValue = FirstSectionConstantValue;
                typedRet.LastSectionConstantValue = LastSectionConstantValue;
            }

            // The common prepare data is filled last, so PrepareEventArgs must be non-null here as
            // in the other prepare bridges.
            PrepareEventArgs.FillAssignerArgsMembers(toFill);
        }
    }

    [ProtoContract]
    public class PluginRealValueEventArgs : PluginDataBridge {

        /// <summary>
        /// The real value is field 1 and goes through the RealValueEventArgs constructor. Fill
        /// itself adds only the base members.
        /// </summary>
        [DataMember, ProtoMember(1)]
        public double RealValue { get; set; }
        [DataMember, ProtoMember(2)]
        private PluginValueEventArgs m_valueEventArgs = new PluginValueEventArgs();

        public override AssignerArgs GetAsAssignerArgs() {
            var value =new RealValueEventArgs(RealValue, 0);
            FillAssignerArgsMembers(value);
            return value;
        }

        public override void ConfigureFromAssignerArgs(AssignerArgs args) {
            // RealValue is replaced only from a RealValueEventArgs. For other args types it keeps
            // its previous value.
            if (args is RealValueEventArgs realValueEventArgs) {
                RealValue = realValueEventArgs.RealValue;
            }
            m_valueEventArgs.ConfigureFromAssignerArgs(args);
        }

        public override void FillAssignerArgsMembers(AssignerArgs toFill) {
            m_valueEventArgs.FillAssignerArgsMembers(toFill);
        }
    }

    /// <summary>
    /// Scroll prepare carries nothing beyond the common prepare data. Conversion is just a new
    /// ScrollPrepareEventArgs filled by that nested object.
    /// </summary>
    [ProtoContract]
    public class PluginScrollPrepareEventArgs : PluginDataBridge {

        [DataMember, ProtoMember(1)]
        public PluginPrepareEventArgs PrepareEventArgs { get; set; }

        public override AssignerArgs GetAsAssignerArgs() {
            var scrollPrepareEventArgs = new ScrollPrepareEventArgs();
            FillAssignerArgsMembers(scrollPrepareEventArgs);
            return scrollPrepareEventArgs;
        }

        public override void ConfigureFromAssignerArgs(AssignerArgs args) {
        }

        public override void FillAssignerArgsMembers(AssignerArgs toFill) {
            PrepareEventArgs.FillAssignerArgsMembers(toFill);
        }
    }

    [ProtoContract]
    public class PluginScrollValueEventArgs : PluginDataBridge {

        /// <summary>
        /// Field 1 is the scroll amount, passed to the ScrollValueEventArgs constructor. Field 2
        /// holds the base args.
        /// </summary>
        [DataMember, ProtoMember(1)]
        private int m_scrollValue;
        [DataMember, ProtoMember(2)]
        private PluginValueEventArgs m_valueEventArgs = new PluginValueEventArgs();

        public override AssignerArgs GetAsAssignerArgs() {
            var value =  new ScrollValueEventArgs(m_scrollValue);
            FillAssignerArgsMembers(value);
            return value;
        }

        public override void FillAssignerArgsMembers(AssignerArgs toFill) {
            m_valueEventArgs.FillAssignerArgsMembers(toFill);
        }

        public override void ConfigureFromAssignerArgs(AssignerArgs args) {
            // Reads ScrollValue only from a ScrollValueEventArgs. Otherwise the stored value stays
            // unchanged, while the base args are still configured.
            if (args is ScrollValueEventArgs realValueEventArgs) {
                m_scrollValue = realValueEventArgs.ScrollValue;
            }
            m_valueEventArgs.ConfigureFromAssignerArgs(args);
        }
    }

    [ProtoContract]
    public class PluginSwitchValueEventArgs : PluginDataBridge {

        /// <summary>
        /// The switch event type is field 1 and reaches SwitchValueEventArgs through its
        /// constructor, followed by the base members through Fill.
        /// </summary>
        [DataMember, ProtoMember(1)]
        private SwitchEventType m_switchValue;
        [DataMember, ProtoMember(2)]
        private PluginValueEventArgs m_valueEventArgs = new PluginValueEventArgs();

        public override AssignerArgs GetAsAssignerArgs() {
            var value = new SwitchValueEventArgs(m_switchValue, 0);
            FillAssignerArgsMembers(value);
            return value;
        }

        public override void ConfigureFromAssignerArgs(AssignerArgs args) {
            // Takes SwitchValue only from a SwitchValueEventArgs. The base args are configured
            // either way.
            if (args is SwitchValueEventArgs switchValueEventArgs) {
                m_switchValue = switchValueEventArgs.SwitchValue;
            }
            m_valueEventArgs.ConfigureFromAssignerArgs(args);
        }

        public override void FillAssignerArgsMembers(AssignerArgs toFill) {
            m_valueEventArgs.FillAssignerArgsMembers(toFill);
        }
        
    }

    [ProtoContract]
    public class PluginTextValueEventArgs : PluginDataBridge {

        /// <summary>
        /// The text value is field 1 and may be null if the message omits it, since no initializer
        /// sets it.
        /// </summary>
        [DataMember, ProtoMember(1)]
        private string m_textValue;
        [DataMember, ProtoMember(2)]
        private PluginValueEventArgs m_valueEventArgs = new PluginValueEventArgs();

        public override AssignerArgs GetAsAssignerArgs() {
            var value = new TextValueEventArgs(m_textValue);
            FillAssignerArgsMembers(value);
            return value;
        }

        public override void FillAssignerArgsMembers(AssignerArgs toFill) {
            m_valueEventArgs.FillAssignerArgsMembers(toFill);
        }

        public override void ConfigureFromAssignerArgs(AssignerArgs args) {
            // Copies TxtValue only from a TextValueEventArgs. Other args types leave m_textValue
            // unchanged.
            if (args is TextValueEventArgs realValueEventArgs) {
                m_textValue = realValueEventArgs.TxtValue;
            }
            m_valueEventArgs.ConfigureFromAssignerArgs(args);
        }
    }

    /// <summary>
    /// Bottom layer of the value chain, nested by every value bridge above. It holds only a
    /// PluginAssignerArgs and forwards both Fill and Configure to it unchanged.
    /// </summary>
    [ProtoContract]
    public class PluginValueEventArgs : PluginDataBridge {

        [DataMember, ProtoMember(1)]
        private PluginAssignerArgs m_assignerArgs = new PluginAssignerArgs();

        public override AssignerArgs GetAsAssignerArgs() {
            // Converted on its own, it yields a plain ValueEventArgs carrying only the
            // assigner-level members.
            var valueEventArgs =  new ValueEventArgs();
            FillAssignerArgsMembers(valueEventArgs);
            return valueEventArgs;
        }

        public override void FillAssignerArgsMembers(AssignerArgs toFill) {
            m_assignerArgs.FillAssignerArgsMembers(toFill);
        }

        public override void ConfigureFromAssignerArgs(AssignerArgs args) {
            m_assignerArgs.ConfigureFromAssignerArgs(args);
        }
    }
}
