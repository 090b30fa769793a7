/*
 * Defines the integer codes and display labels exchanged through protobuf-net for control-room
 * plugins: a plugin-kind code, the option sets for the bus compressor, 4k B, meter and 4k E
 * parameters, a table of assigner function types, and a gesture begin/end marker. There is no
 * logic here. Each member's integer is what protobuf encodes, Description holds the text shown for
 * an option, and ProtoEnum Name sets the member name protobuf-net uses for schema names. Most
 * option enums end with a Num member equal to the number of real options before it.
 */
using ProtoBuf;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
    /// <summary>
    /// Plugin kinds are numbered explicitly so each keeps its value however the members are
    /// ordered. EPT_Unknown is 0, which is also default(PluginType), so a field that is never
    /// assigned reads as unknown.
    /// </summary>
    public enum PluginType
    {
        EPT_Unknown = 0,

        EPT_NativeChannelStrip = 1,

        EPT_NativeBusComp = 2,

        EPT_4k_B = 3,

        EPT_Meter = 4,

        /// <summary>
        /// A new kind should take the next unused number, 6, because renumbering an existing member
        /// changes the meaning of data already encoded with the old integer.
        /// </summary>
        EPT_4k_E = 5
    } //PluginType

#region Parameter types

    /// <summary>
    /// No values are written here, so the compiler numbers members from 0 in declared order:
    /// Ratio_1_5 = 0, Ratio_4 = 3, Ratio_Slam = 6, NumBusCompRatios = 7. Inserting a member in the
    /// middle shifts every later value and the count.
    /// </summary>
    public enum PluginBusCompRatio
    {
        [Description("1.5:1")]
        Ratio_1_5,
        [Description("2:1")]
        Ratio_2,
        [Description("3:1")]
        Ratio_3,
        [Description("4:1")]
        Ratio_4,
        [Description("10:1")]
        Ratio_10,
        [Description("20:1")]
        Ratio_20,
        /// <summary>
        /// The last real ratio shows the label "X" instead of a number.
        /// </summary>
        [Description("X")]
        Ratio_Slam,

        /// <summary>
        /// This is a count sentinel, not a selectable ratio. It has no Description, so a lookup of
        /// labels across all members finds none for it.
        /// </summary>
        NumBusCompRatios
    } //PluginBusCompRatio

    /// <summary>
    /// There are seven attack times in ascending order, numbered implicitly from 0. For example,
    /// Attack_10 is 4 and NumBusCompAttacks is 7.
    /// </summary>
    public enum PluginBusCompAttack
    {
        [Description("0.1ms")]
        Attack_0_1,
        [Description("0.3ms")]
        Attack_0_3,
        [Description("1ms")]
        Attack_1,
        [Description("3ms")]
        Attack_3,
        [Description("10ms")]
        Attack_10,
        [Description("20ms")]
        Attack_20,
        [Description("30ms")]
        Attack_30,

        NumBusCompAttacks
    } //PluginBusCompAttack

    /// <summary>
    /// The release times rise from 0.1 s to 1.2 s at values 0 to 5. Release_Auto is value 6 and
    /// shows "AUTO" instead of a time.
    /// </summary>
    public enum PluginBusCompRelease
    {
        [Description("0.1s")]
        Release_0_1,
        [Description("0.3s")]
        Release_0_3,
        [Description("0.4s")]
        Release_0_4,
        [Description("0.6s")]
        Release_0_6,
        [Description("0.8s")]
        Release_0_8,
        [Description("1.2s")]
        Release_1_2,
        [Description("AUTO")]
        Release_Auto,

        NumBusCompReleases
    } //PluginBusCompRelease

    /// <summary>
    /// Each ProtoEnum name starts with the type name. In protobuf, enum value names share their
    /// enclosing scope, so without the prefix members such as Ratio_2 or Ratio_10 would clash with
    /// same-named members of other enums. Ratio_Out is 0, so an unset ratio means "out".
    /// </summary>
    public enum Plugin4kBCompRatio
    {
        [EnumMember]
        [ProtoEnum(Name = "Plugin4kBCompRatio_Ratio_Out")]
        [Description("out")]
        Ratio_Out,
        [ProtoEnum(Name = "Plugin4kBCompRatio_Ratio_2")]
        [Description("2:1")]
        Ratio_2,
        [ProtoEnum(Name = "Plugin4kBCompRatio_Ratio_4")]
        [Description("4:1")]
        Ratio_4,
        [ProtoEnum(Name = "Plugin4kBCompRatio_Ratio_10")]
        [Description("10:1")]
        Ratio_10,
        [ProtoEnum(Name = "Plugin4kBCompRatio_Ratio_Ds")]
        [Description("ds")]
        Ratio_Ds,

        /// <summary>
        /// The count is 5, covering Ratio_Out through Ratio_Ds.
        /// </summary>
        Num4kBCompRatios
    } //Plugin4kBCompRatio

    /// <summary>
    /// Release_Ds is 0 and is the default. The timed releases double from 0.2 s to 1.6 s at values
    /// 1 to 4, Release_Auto is 5, and the count is 6.
    /// </summary>
    public enum Plugin4kBCompRelease
    {
        [EnumMember]
        [ProtoEnum(Name = "Plugin4kBCompRelease_Release_Ds")]
        [Description("ds")]
        Release_Ds,
        [ProtoEnum(Name = "Plugin4kBCompRelease_Release_0_2")]
        [Description("0.2s")]
        Release_0_2,
        [ProtoEnum(Name = "Plugin4kBCompRelease_Release_0_4")]
        [Description("0.4s")]
        Release_0_4,
        [ProtoEnum(Name = "Plugin4kBCompRelease_Release_0_8")]
        [Description("0.8s")]
        Release_0_8,
        [ProtoEnum(Name = "Plugin4kBCompRelease_Release_1_6")]
        [Description("1.6s")]
        Release_1_6,
        [ProtoEnum(Name = "Plugin4kBCompRelease_Release_Auto")]
        [Description("auto")]
        Release_Auto,

        Num4kBCompReleases
    } //Plugin4kBCompRelease

    /// <summary>
    /// The gate release has only timed options, doubling from 0.1 s at 0 to 1.6 s at 4. There is no
    /// ds or auto entry, unlike the compressor release above.
    /// </summary>
    public enum Plugin4kBGateRelease
    {
        [EnumMember]
        [ProtoEnum(Name = "Plugin4kBGateRelease_Release_0_1")]
        [Description("0.1s")]
        Release_0_1,
        [ProtoEnum(Name = "Plugin4kBGateRelease_Release_0_2")]
        [Description("0.2s")]
        Release_0_2,
        [ProtoEnum(Name = "Plugin4kBGateRelease_Release_0_4")]
        [Description("0.4s")]
        Release_0_4,
        [ProtoEnum(Name = "Plugin4kBGateRelease_Release_0_8")]
        [Description("0.8s")]
        Release_0_8,
        [ProtoEnum(Name = "Plugin4kBGateRelease_Release_1_6")]
        [Description("1.6s")]
        Release_1_6,

        Num4kBGateReleases
    } //Plugin4kBGateRelease

///////////////////////////////Meter///////////////////////////////
    public enum MeterPluginDataType
    {
        /// <summary>
        /// The values are written out and the member names already carry the type prefix, so these
        /// members need no ProtoEnum name.
        /// </summary>
        MeterPluginDataType_VuPpm = 0,
        MeterPluginDataType_TextVuPpm = 1,
        MeterPluginDataType_BarPeak = 2,
        MeterPluginDataType_BarRms = 3,
        MeterPluginDataType_TextPeak = 4,
        MeterPluginDataType_TextRms = 5,
        MeterPluginDataType_Correlation = 6,
        MeterPluginDataType_StereoBalance = 7,
        /// <summary>
        /// The 31-band RTA matches the 31 bands Band1 to Band31 in MeterPluginRtaSelectedBand
        /// below.
        /// </summary>
        MeterPluginDataType_Rta31Band = 8,
        MeterPluginDataType_TextRta = 9,
        MeterPluginDataType_Lissajous = 10,

        /// <summary>
        /// The count, 11, is written explicitly and must grow if a data type is added after
        /// Lissajous.
        /// </summary>
        NumMeterPluginDataTypes = 11
    } //MeterPluginDataType

    /// <summary>
    /// The first four options are the linear and non-linear dB scales and their 2x variants (values
    /// 0 to 3). The K-20, K-14 and K-12 scales follow at 4 to 6, and the count is 7.
    /// </summary>
    public enum MeterPluginDigitalMetersType
    {
        [EnumMember]
        [ProtoEnum(Name = "MeterPluginDigitalMetersType_DbNonLinear")]
        [Description("Non-Linear")]
        DbNonLinear = 0,

        [ProtoEnum(Name = "MeterPluginDigitalMetersType_DbNonLinear2x")]
        [Description("Non-Lin 2x")]
        DbNonLinear2x = 1,

        [ProtoEnum(Name = "MeterPluginDigitalMetersType_DbLinear")]
        [Description("Linear")]
        DbLinear = 2,

        [ProtoEnum(Name = "MeterPluginDigitalMetersType_DbLinear2x")]
        [Description("Linear 2x")]
        DbLinear2x = 3,

        [ProtoEnum(Name = "MeterPluginDigitalMetersType_K20")]
        [Description("K-20")]
        K20 = 4,

        [ProtoEnum(Name = "MeterPluginDigitalMetersType_K14")]
        [Description("K-14")]
        K14 = 5,

        [ProtoEnum(Name = "MeterPluginDigitalMetersType_K12")]
        [Description("K-12")]
        K12 = 6,

        NumMeterPluginDigitalMetersTypes = 7
    } //MeterPluginDigitalMetersType

    /// <summary>
    /// The numbers are positions, not seconds. PeakHold_6s is 3 and PeakHold_Inf is 4, so code
    /// needing a duration has to map from the member, not from its integer.
    /// </summary>
    public enum MeterPluginDigitalMetersPeakHold
    {
        [EnumMember]
        [ProtoEnum(Name = "MeterPluginDigitalMetersPeakHold_PeakHold_Off")]
        [Description("Off")]
        PeakHold_Off = 0,

        [ProtoEnum(Name = "MeterPluginDigitalMetersPeakHold_PeakHold_1s")]
        [Description("1 sec")]
        PeakHold_1s = 1,

        [ProtoEnum(Name = "MeterPluginDigitalMetersPeakHold_PeakHold_3s")]
        [Description("3 sec")]
        PeakHold_3s = 2,

        [ProtoEnum(Name = "MeterPluginDigitalMetersPeakHold_PeakHold_6s")]
        [Description("6 sec")]
        PeakHold_6s = 3,

        [ProtoEnum(Name = "MeterPluginDigitalMetersPeakHold_PeakHold_Inf")]
        [Description("Infinite")]
        PeakHold_Inf = 4,

        NumMeterPluginDigitalMetersPeakHoldOptions = 5
    } //MeterPluginDigitalMetersPeakHold

    /// <summary>
    /// There are only two options, 0 and 1. The dBu text shown for each comes from its Description,
    /// not from the member name.
    /// </summary>
    public enum MeterPluginAnalogueMetersVUOffset
    {
        [EnumMember]
        [ProtoEnum(Name = "MeterPluginAnalogueMetersVUOffset_Minus4")]
        [Description("+4 dBu")]
        Minus4 = 0,

        [ProtoEnum(Name = "MeterPluginAnalogueMetersVUOffset_Plus2")]
        [Description("-2 dBu")]
        Plus2 = 1,

        NumMeterPluginAnalogueMetersVUOffsets = 2
    } //MeterPluginAnalogueMetersVUOffset

    /// <summary>
    /// There are fewer hold choices than in the digital meter, and the integers do not line up with
    /// it. PeakHold_Inf is 2 here but 4 in MeterPluginDigitalMetersPeakHold, so a value cannot be
    /// passed from one enum to the other.
    /// </summary>
    public enum MeterPluginAnalogueMetersPeakHold
    {
        [EnumMember]
        [ProtoEnum(Name = "MeterPluginAnalogueMetersPeakHold_PeakHold_Off")]
        [Description("Off")]
        PeakHold_Off = 0,

        [ProtoEnum(Name = "MeterPluginAnalogueMetersPeakHold_PeakHold_2s")]
        [Description("2 sec")]
        PeakHold_2s = 1,

        [ProtoEnum(Name = "MeterPluginAnalogueMetersPeakHold_PeakHold_Inf")]
        [Description("Infinite")]
        PeakHold_Inf = 2,

        NumMeterPluginAnalogueMetersPeakHoldOptions = 3
    } //MeterPluginAnalogueMetersPeakHold

    /// <summary>
    /// The RTA input choices are the L+R sum, a single channel, or the mid and side signals, at
    /// values 0 to 4. LplusR is 0, so an unset source is the sum.
    /// </summary>
    public enum MeterPluginRtaSource
    {
        [EnumMember]
        [ProtoEnum(Name = "MeterPluginRtaSource_LplusR")]
        [Description("L+R Sum")]
        LplusR = 0,

        [ProtoEnum(Name = "MeterPluginRtaSource_Left")]
        [Description("Left Only")]
        Left = 1,

        [ProtoEnum(Name = "MeterPluginRtaSource_Right")]
        [Description("Right Only")]
        Right = 2,

        [ProtoEnum(Name = "MeterPluginRtaSource_Mid")]
        [Description("Mid")]
        Mid = 3,
        
        [ProtoEnum(Name = "MeterPluginRtaSource_Side")]
        [Description("Side")]
        Side = 4,

        NumMeterPluginRtaSources = 5
    } //MeterPluginRtaSource

    /// <summary>
    /// There are two choices. None is 0, so an unset weighting means unweighted.
    /// </summary>
    public enum MeterPluginRtaWeighting
    {
        [EnumMember]
        [ProtoEnum (Name = "MeterPluginRtaWeighting_None")]
        [Description("No Weighting")]
        None = 0,

        [ProtoEnum(Name = "MeterPluginRtaWeighting_A")]
        [Description("A-Weighting")]
        A = 1,

        NumMeterPluginRtaWeightings = 2
    } //MeterPluginRtaWeighting

    /// <summary>
    /// The averaging choices are ordered from quickest to slowest response, from RealTime at 0 to
    /// Infinite at 4.
    /// </summary>
    public enum MeterPluginRtaAveraging
    {
        [EnumMember]
        [ProtoEnum(Name = "MeterPluginRtaAveraging_RealTime")]
        [Description("Real Time")]
        RealTime = 0,

        [ProtoEnum(Name = "MeterPluginRtaAveraging_Fast")]
        [Description("Fast")]
        Fast = 1,

        [ProtoEnum(Name = "MeterPluginRtaAveraging_Medium")]
        [Description("Medium")]
        Medium = 2,

        [ProtoEnum(Name = "MeterPluginRtaAveraging_Slow")]
        [Description("Slow")]
        Slow = 3,

        [ProtoEnum(Name = "MeterPluginRtaAveraging_Infinite")]
        [Description("Infinite")]
        Infinite = 4,

        NumMeterPluginRtaAveragingOptions = 5
    } //MeterPluginRtaAveraging

    /// <summary>
    /// Value n means a top of -10n dB. For example, ScaleTop_0dB = 0 gives 0 dB, Minus30dB = 3
    /// gives -30 dB and Minus110dB = 11 gives -110 dB, making 12 options.
    /// </summary>
    public enum MeterPluginRtaScaleTop
    {
        [EnumMember]
        [ProtoEnum(Name = "MeterPluginRtaScaleTop_ScaleTop_0dB")]
        [Description("0 dB")]
        ScaleTop_0dB = 0,

        [ProtoEnum(Name = "MeterPluginRtaScaleTop_Minus10dB")]
        [Description("-10 dB")]
        Minus10dB = 1,

        [ProtoEnum(Name = "MeterPluginRtaScaleTop_Minus20dB")]
        [Description("-20 dB")]
        Minus20dB = 2,

        [ProtoEnum(Name = "MeterPluginRtaScaleTop_Minus30dB")]
        [Description("-30 dB")]
        Minus30dB = 3,

        [ProtoEnum(Name = "MeterPluginRtaScaleTop_Minus40dB")]
        [Description("-40 dB")]
        Minus40dB = 4,

        [ProtoEnum(Name = "MeterPluginRtaScaleTop_Minus50dB")]
        [Description("-50 dB")]
        Minus50dB = 5,

        [ProtoEnum(Name = "MeterPluginRtaScaleTop_Minus60dB")]
        [Description("-60 dB")]
        Minus60dB = 6,

        [ProtoEnum(Name = "MeterPluginRtaScaleTop_Minus70dB")]
        [Description("-70 dB")]
        Minus70dB = 7,

        [ProtoEnum(Name = "MeterPluginRtaScaleTop_Minus80dB")]
        [Description("-80 dB")]
        Minus80dB = 8,

        [ProtoEnum(Name = "MeterPluginRtaScaleTop_Minus90dB")]
        [Description("-90 dB")]
        Minus90dB = 9,

        [ProtoEnum(Name = "MeterPluginRtaScaleTop_Minus100dB")]
        [Description("-100 dB")]
        Minus100dB = 10,

        [ProtoEnum(Name = "MeterPluginRtaScaleTop_Minus110dB")]
        [Description("-110 dB")]
        Minus110dB = 11,

        NumMeterPluginRtaScaleTopOptions = 12
    } //MeterPluginRtaScaleTop

    /// <summary>
    /// The bottom scale is offset by one from the top: value n means -10(n+1) dB, so 0 gives -10 dB
    /// and 11 gives -120 dB. The same name therefore has different integers in the two enums.
    /// Minus30dB is 3 in the top scale but 2 here, so converting between them must go by dB, not by
    /// integer.
    /// </summary>
    public enum MeterPluginRtaScaleBottom
    {
        [EnumMember]
        [ProtoEnum(Name = "MeterPluginRtaScaleBottom_Minus10dB")]
        [Description("-10 dB")]
        Minus10dB = 0,

        [ProtoEnum(Name = "MeterPluginRtaScaleBottom_Minus20dB")]
        [Description("-20 dB")]
        Minus20dB = 1,

        [ProtoEnum(Name = "MeterPluginRtaScaleBottom_Minus30dB")]
        [Description("-30 dB")]
        Minus30dB = 2,

        [ProtoEnum(Name = "MeterPluginRtaScaleBottom_Minus40dB")]
        [Description("-40 dB")]
        Minus40dB = 3,

        [ProtoEnum(Name = "MeterPluginRtaScaleBottom_Minus50dB")]
        [Description("-50 dB")]
        Minus50dB = 4,

        [ProtoEnum(Name = "MeterPluginRtaScaleBottom_Minus60dB")]
        [Description("-60 dB")]
        Minus60dB = 5,

        [ProtoEnum(Name = "MeterPluginRtaScaleBottom_Minus70dB")]
        [Description("-70 dB")]
        Minus70dB = 6,

        [ProtoEnum(Name = "MeterPluginRtaScaleBottom_Minus80dB")]
        [Description("-80 dB")]
        Minus80dB = 7,

        [ProtoEnum(Name = "MeterPluginRtaScaleBottom_Minus90dB")]
        [Description("-90 dB")]
        Minus90dB = 8,

        [ProtoEnum(Name = "MeterPluginRtaScaleBottom_Minus100dB")]
        [Description("-100 dB")]
        Minus100dB = 9,

        [ProtoEnum(Name = "MeterPluginRtaScaleBottom_Minus110dB")]
        [Description("-110 dB")]
        Minus110dB = 10,

        [ProtoEnum(Name = "MeterPluginRtaScaleBottom_Minus120dB")]
        [Description("-120 dB")]
        Minus120dB = 11,

        NumMeterPluginRtaScaleBottomOptions = 12
    } //MeterPluginRtaScaleBottom

    /// <summary>
    /// There are eight hold choices at 0 to 7, from Off through timed holds of 0.5 s to 30 s,
    /// ending with Infinite.
    /// </summary>
    public enum MeterPluginRtaPeakHold
    {
        [EnumMember]
        [ProtoEnum(Name = "MeterPluginRtaPeakHold_PeakHold_Off")]
        [Description("Off")]
        PeakHold_Off = 0,

        [ProtoEnum(Name = "MeterPluginRtaPeakHold_PeakHold_05s")]
        [Description("0.5 sec")]
        PeakHold_05s = 1,

        [ProtoEnum(Name = "MeterPluginRtaPeakHold_PeakHold_1s")]
        [Description("1 sec")]
        PeakHold_1s = 2,

        [ProtoEnum(Name = "MeterPluginRtaPeakHold_PeakHold_2s")]
        [Description("2 sec")]
        PeakHold_2s = 3,

        [ProtoEnum(Name = "MeterPluginRtaPeakHold_PeakHold_3s")]
        [Description("3 sec")]
        PeakHold_3s = 4,

        [ProtoEnum(Name = "MeterPluginRtaPeakHold_PeakHold_10s")]
        [Description("10 sec")]
        PeakHold_10s = 5,

        [ProtoEnum(Name = "MeterPluginRtaPeakHold_PeakHold_30s")]
        [Description("30 sec")]
        PeakHold_30s = 6,

        [ProtoEnum(Name = "MeterPluginRtaPeakHold_PeakHold_Inf")]
        [Description("Infinite")]
        PeakHold_Inf = 7,

        NumMeterPluginRtaPeakHoldOptions = 8
    } //MeterPluginRtaPeakHold

    /// <summary>
    /// There are seven fade times from 0 s at value 0 to 5 s at value 6.
    /// </summary>
    public enum MeterPluginLissajousFadeTime
    {
        [EnumMember]
        [ProtoEnum(Name = "MeterPluginLissajousFadeTime_FadeTime_0s")]
        [Description("0 sec")]
        FadeTime_0s = 0,

        [ProtoEnum(Name = "MeterPluginLissajousFadeTime_FadeTime_025s")]
        [Description("0.25 sec")]
        FadeTime_025s = 1,

        [ProtoEnum(Name = "MeterPluginLissajousFadeTime_FadeTime_05s")]
        [Description("0.5 sec")]
        FadeTime_05s = 2,

        [ProtoEnum(Name = "MeterPluginLissajousFadeTime_FadeTime_1s")]
        [Description("1 sec")]
        FadeTime_1s = 3,

        [ProtoEnum(Name = "MeterPluginLissajousFadeTime_FadeTime_2s")]
        [Description("2 sec")]
        FadeTime_2s = 4,

        [ProtoEnum(Name = "MeterPluginLissajousFadeTime_FadeTime_3s")]
        [Description("3 sec")]
        FadeTime_3s = 5,

        [ProtoEnum(Name = "MeterPluginLissajousFadeTime_FadeTime_5s")]
        [Description("5 sec")]
        FadeTime_5s = 6,

        NumMeterPluginLissajousFadeTimeOptions = 7
    } //MeterPluginLissajousFadeTime

    /// <summary>
    /// Value 0 means no band is selected. Band1 to Band31 carry their own number, so band k is
    /// value k. The count, 32, includes the "none" entry and is one more than the number of bands.
    /// </summary>
    public enum MeterPluginRtaSelectedBand
    {
        [EnumMember]
        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_NoSelectedBand")]
        [Description("None")]
        NoSelectedBand = 0,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band1")]
        [Description("20Hz")]
        Band1 = 1,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band2")]
        [Description("25Hz")]
        Band2 = 2,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band3")]
        [Description("31.5Hz")]
        Band3 = 3,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band4")]
        [Description("40Hz")]
        Band4 = 4,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band5")]
        [Description("50Hz")]
        Band5 = 5,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band6")]
        [Description("63Hz")]
        Band6 = 6,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band7")]
        [Description("80Hz")]
        Band7 = 7,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band8")]
        [Description("100Hz")]
        Band8 = 8,
        
        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band9")]
        [Description("125Hz")]
        Band9 = 9,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band10")]
        [Description("160Hz")]
        Band10 = 10,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band11")]
        [Description("200Hz")]
        Band11 = 11,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band12")]
        [Description("250Hz")]
        Band12 = 12,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band13")]
        [Description("315Hz")]
        Band13 = 13,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band14")]
        [Description("400Hz")]
        Band14 = 14,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band15")]
        [Description("500Hz")]
        Band15 = 15,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band16")]
        [Description("630Hz")]
        Band16 = 16,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band17")]
        [Description("800Hz")]
        Band17 = 17,

        /// <summary>
        /// The labels follow one-third-octave steps. Every three bands the frequency doubles (Band5
        /// is 50 Hz, Band8 is 100 Hz), and every ten bands it rises tenfold (Band8 is 100 Hz,
        /// Band18 is 1.0 kHz, Band28 is 10.0 kHz).
        /// </summary>
        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band18")]
        [Description("1.0kHz")]
        Band18 = 18,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band19")]
        [Description("1.25kHz")]
        Band19 = 19,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band20")]
        [Description("1.6kHz")]
        Band20 = 20,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band21")]
        [Description("2.0kHz")]
        Band21 = 21,
        
        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band22")]
        [Description("2.5kHz")]
        Band22 = 22,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band23")]
        [Description("3.15kHz")]
        Band23 = 23,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band24")]
        [Description("4.0kHz")]
        Band24 = 24,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band25")]
        [Description("5.0kHz")]
        Band25 = 25,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band26")]
        [Description("6.3kHz")]
        Band26 = 26,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band27")]
        [Description("8.0kHz")]
        Band27 = 27,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band28")]
        [Description("10.0kHz")]
        Band28 = 28,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band29")]
        [Description("12.5kHz")]
        Band29 = 29,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band30")]
        [Description("16.0kHz")]
        Band30 = 30,

        [ProtoEnum(Name = "MeterPluginRtaSelectedBand_Band31")]
        [Description("20.0kHz")]
        Band31 = 31,

        NumMeterPluginRtaSelectedBandOptions = 32
    } //MeterPluginRtaSelectedBand

///////////////////////////////4k E///////////////////////////////
    public enum Plugin4kEEqColour {
        /// <summary>
        /// Unlike the other option enums, every colour member here carries EnumMember as well as
        /// ProtoEnum. Brown is 0 and is the default colour.
        /// </summary>
        [EnumMember]
        [ProtoEnum(Name = "Plugin4kEEqColour_Brown")]
        [Description("Brown")]
        Brown = 0,

        [EnumMember]
        [ProtoEnum(Name = "Plugin4kEEqColour_Black")]
        [Description("Black")]
        Black = 1,
        [EnumMember]
        [ProtoEnum(Name = "Plugin4kEEqColour_Orange")]
        [Description("Orange")]
        Orange = 2,

        /// <summary>
        /// The count is 3, after Brown, Black and Orange.
        /// </summary>
        Num4kEEqColours = 3
    } //Plugin4kEEqColour

    /// <summary>
    /// The function types are numbered explicitly and grouped: general kinds at 0 to 16, meter
    /// settings at 17 to 31, the 4k E colour at 32 and the native width mode at 33. Several members
    /// share names with the parameter enums above, for example PAFT_BusCompRatio and
    /// PAFT_MeterPluginRtaScaleTop. Others, such as the analogue mode, dual format and 360 view
    /// entries, have no option enum in this file.
    /// </summary>
    public enum PluginAssignerFunctionType {
        /// <summary>
        /// The member named EndOfFunctions holds 0, which is also
        /// default(PluginAssignerFunctionType).
        /// </summary>
        PAFT_EndOfFunctions = 0,
        PAFT_SwitchLed = 1,
        PAFT_RealValue = 2,
        PAFT_Text = 3,
        PAFT_BusCompAttack = 4,
        PAFT_BusCompRelease = 5,
        PAFT_BusCompRatio = 6,
        PAFT_IntValue = 7,
        PAFT_PresetList = 8,
        PAFT_ChannelStripRouting = 9,
        PAFT_MeterConfiguration = 10,
        PAFT_ScrollValue = 11,
        PAFT_Int64Value = 12,
        PAFT_4kBCompRatio = 13,
        PAFT_4kBCompRelease = 14,
        PAFT_4kBGateRelease = 15,
        PAFT_CurveData = 16,
        ///////////////////Meter
        PAFT_MeterPluginAnalogueMetersMode = 17,
        PAFT_MeterPluginAnalogueMetersVUOffset = 18,
        PAFT_MeterPluginAnalogueMetersPeakHold = 19,
        PAFT_MeterPluginAnalogueMetersDualFormat = 20,
        PAFT_MeterPluginDigitalMetersPeakHold = 21,
        PAFT_MeterPluginDigitalMetersType = 22,
        PAFT_MeterPluginLissajousFadeTime = 23,
        PAFT_MeterPluginRtaPeakHold = 24,
        PAFT_MeterPluginRtaSource = 25,
        PAFT_MeterPluginRtaWeighting = 26,
        PAFT_MeterPluginRtaAveraging = 27,
        PAFT_MeterPluginRtaScaleTop = 28,
        PAFT_MeterPluginRtaScaleBottom = 29,
        PAFT_MeterPluginRTASelectedBand = 30,
        /// <summary>
        /// The meter group ends at 31, followed by the 4k E and native entries at 32 and 33. A new
        /// function type should take 34 rather than being inserted into a group, which would move
        /// the numbers of the entries after it.
        /// </summary>
        PAFT_MeterPlugin360View = 31,
        //4k E
        PAFT_4kEEqColour = 32,
        //Native 
        PAFT_ChanStripsWidthMode = 33
    } //PluginAssignerFunctionType

#endregion

} //namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
namespace PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg
{
    /// <summary>
    /// This enum sits in a separate EventArg namespace and has no count sentinel. It marks the
    /// start (0) and end (1) of a gesture.
    /// </summary>
    public enum GestureEventType
    {
        GET_GestureBeginEvent = 0, GET_GestureEndEvent = 1
    }

} //namespace PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg
