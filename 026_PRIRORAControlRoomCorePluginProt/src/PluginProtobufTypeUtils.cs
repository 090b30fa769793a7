using System.Linq;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
    /// <summary>
    /// Each setting enum ends in a 'Num' count entry that is not a real choice. This class filters
    /// that entry out once and hands callers copies of the result.
    /// </summary>
    public static class PluginProtobufTypeUtils
    {
        /// <summary>
        /// Each table is built once, when the class is first used. It keeps every declared value
        /// except the trailing 'Num' count. Values stay in the order Enum.GetValues gives, which is
        /// ascending by underlying value.
        /// </summary>
        static readonly PluginBusCompAttack[] s_validPluginBusCompAttackEntries = System.Enum.GetValues(typeof(PluginBusCompAttack)).Cast<PluginBusCompAttack>().Where(curEnumEntry => curEnumEntry != PluginBusCompAttack.NumBusCompAttacks).ToArray();
        static readonly PluginBusCompRelease[] s_validPluginBusCompReleaseEntries = System.Enum.GetValues(typeof(PluginBusCompRelease)).Cast<PluginBusCompRelease>().Where(curEnumEntry => curEnumEntry != PluginBusCompRelease.NumBusCompReleases).ToArray();
        static readonly PluginBusCompRatio[] s_validPluginBusCompRatioEntries = System.Enum.GetValues(typeof(PluginBusCompRatio)).Cast<PluginBusCompRatio>().Where(curEnumEntry => curEnumEntry != PluginBusCompRatio.NumBusCompRatios).ToArray();
        static readonly Plugin4kBCompRatio[] s_validPlugin4kBCompRatioEntries = System.Enum.GetValues(typeof(Plugin4kBCompRatio)).Cast<Plugin4kBCompRatio>().Where(curEnumEntry => curEnumEntry != Plugin4kBCompRatio.Num4kBCompRatios).ToArray();
        static readonly Plugin4kBCompRelease[] s_validPlugin4kBCompReleaseEntries = System.Enum.GetValues(typeof(Plugin4kBCompRelease)).Cast<Plugin4kBCompRelease>().Where(curEnumEntry => curEnumEntry != Plugin4kBCompRelease.Num4kBCompReleases).ToArray();
        static readonly Plugin4kBGateRelease[] s_validPlugin4kBGateReleaseEntries = System.Enum.GetValues(typeof(Plugin4kBGateRelease)).Cast<Plugin4kBGateRelease>().Where(curEnumEntry => curEnumEntry != Plugin4kBGateRelease.Num4kBGateReleases).ToArray();
        /// <summary>
        /// Any value added to one of these enums shows up here automatically. Renaming or removing
        /// its 'Num' entry breaks the filter at compile time.
        /// </summary>
        static readonly ChannelStripRoutingType[] s_validPluginChannelStripRoutingTypeEntries = System.Enum.GetValues(typeof(ChannelStripRoutingType)).Cast<ChannelStripRoutingType>().Where(curEnumEntry => curEnumEntry != ChannelStripRoutingType.NumChannelStripRoutingTypes).ToArray();
        /// <summary>
        /// The meter tables follow the same rule: drop only the count entry. Any enum that has two
        /// members with the same underlying value would list that value twice.
        /// </summary>
        static readonly MeterPluginAnalogueMetersMode[] s_validMeterPluginAnalogueMetersModeEntries
            = System.Enum.GetValues(typeof(MeterPluginAnalogueMetersMode)).Cast<MeterPluginAnalogueMetersMode>()
            .Where(curEnumEntry => curEnumEntry != MeterPluginAnalogueMetersMode.NumMeterPluginAnalogueMetersModes).ToArray();

        static readonly MeterPluginAnalogueMetersVUOffset[] s_validMeterPluginAnalogueMetersVUOffsetEntries
            = System.Enum.GetValues(typeof(MeterPluginAnalogueMetersVUOffset)).Cast<MeterPluginAnalogueMetersVUOffset>().Where(
                curEnumEntry => curEnumEntry != MeterPluginAnalogueMetersVUOffset.NumMeterPluginAnalogueMetersVUOffsets).ToArray();
        static readonly MeterPluginAnalogueMetersPeakHold[] s_validMeterPluginAnalogueMetersPeakHoldEntries
            = System.Enum.GetValues(typeof(MeterPluginAnalogueMetersPeakHold)).Cast<MeterPluginAnalogueMetersPeakHold>().Where(
                curEnumEntry => curEnumEntry != MeterPluginAnalogueMetersPeakHold.NumMeterPluginAnalogueMetersPeakHoldOptions).ToArray();
        static readonly MeterPluginAnalogueMetersDualFormat[] s_validMeterPluginAnalogueMetersDualFormatEntries
            = System.Enum.GetValues(typeof(MeterPluginAnalogueMetersDualFormat)).Cast<MeterPluginAnalogueMetersDualFormat>().Where(
                curEnumEntry => curEnumEntry != MeterPluginAnalogueMetersDualFormat.NumMeterPluginAnalogueMetersDualFormats).ToArray();
        static readonly MeterPluginDigitalMetersPeakHold[] s_validMeterPluginDigitalMetersPeakHoldEntries
            = System.Enum.GetValues(typeof(MeterPluginDigitalMetersPeakHold)).Cast<MeterPluginDigitalMetersPeakHold>().Where(
                curEnumEntry => curEnumEntry != MeterPluginDigitalMetersPeakHold.NumMeterPluginDigitalMetersPeakHoldOptions).ToArray();
        static readonly MeterPluginDigitalMetersType[] s_validMeterPluginDigitalMetersTypeEntries
            = System.Enum.GetValues(typeof(MeterPluginDigitalMetersType)).Cast<MeterPluginDigitalMetersType>().Where(
                curEnumEntry => curEnumEntry != MeterPluginDigitalMetersType.NumMeterPluginDigitalMetersTypes).ToArray();
        static readonly MeterPluginLissajousFadeTime[] s_validMeterPluginLissajousFadeTimeEntries
            = System.Enum.GetValues(typeof(MeterPluginLissajousFadeTime)).Cast<MeterPluginLissajousFadeTime>().Where(
                curEnumEntry => curEnumEntry != MeterPluginLissajousFadeTime.NumMeterPluginLissajousFadeTimeOptions).ToArray();
        static readonly MeterPluginRtaPeakHold[] s_validMeterPluginRtaPeakHoldEntries
            = System.Enum.GetValues(typeof(MeterPluginRtaPeakHold)).Cast<MeterPluginRtaPeakHold>().Where(
                curEnumEntry => curEnumEntry != MeterPluginRtaPeakHold.NumMeterPluginRtaPeakHoldOptions).ToArray();
        static readonly MeterPluginRtaSource[] s_validMeterPluginRtaSourceEntries
            = System.Enum.GetValues(typeof(MeterPluginRtaSource)).Cast<MeterPluginRtaSource>().Where(
                curEnumEntry => curEnumEntry != MeterPluginRtaSource.NumMeterPluginRtaSources).ToArray();
        static readonly MeterPluginRtaWeighting[] s_validMeterPluginRtaWeightingEntries
            = System.Enum.GetValues(typeof(MeterPluginRtaWeighting)).Cast<MeterPluginRtaWeighting>().Where(
                curEnumEntry => curEnumEntry != MeterPluginRtaWeighting.NumMeterPluginRtaWeightings).ToArray();
        static readonly MeterPluginRtaAveraging[] s_validMeterPluginRtaAveragingEntries
            = System.Enum.GetValues(typeof(MeterPluginRtaAveraging)).Cast<MeterPluginRtaAveraging>().Where(
                curEnumEntry => curEnumEntry != MeterPluginRtaAveraging.NumMeterPluginRtaAveragingOptions).ToArray();
        static readonly MeterPluginRtaScaleTop[] s_validMeterPluginRtaScaleTopEntries
            = System.Enum.GetValues(typeof(MeterPluginRtaScaleTop)).Cast<MeterPluginRtaScaleTop>().Where(
                curEnumEntry => curEnumEntry != MeterPluginRtaScaleTop.NumMeterPluginRtaScaleTopOptions).ToArray();
        static readonly MeterPluginRtaScaleBottom[] s_validMeterPluginRtaScaleBottomEntries
            = System.Enum.GetValues(typeof(MeterPluginRtaScaleBottom)).Cast<MeterPluginRtaScaleBottom>().Where(
                curEnumEntry => curEnumEntry != MeterPluginRtaScaleBottom.NumMeterPluginRtaScaleBottomOptions).ToArray();
        static readonly MeterPluginRtaSelectedBand[] s_validMeterPluginRtaSelectedBandEntries
            = System.Enum.GetValues(typeof(MeterPluginRtaSelectedBand)).Cast<MeterPluginRtaSelectedBand>().Where(
                curEnumEntry => curEnumEntry != MeterPluginRtaSelectedBand.NumMeterPluginRtaSelectedBandOptions).ToArray();
        static readonly MeterPlugin360View[] s_validMeterPlugin360ViewEntries
            = System.Enum.GetValues(typeof(MeterPlugin360View)).Cast<MeterPlugin360View>().Where(
                curEnumEntry => curEnumEntry != MeterPlugin360View.NumMeterPlugin360Views).ToArray();
        /// <summary>
        /// The name of the 'Num' entry differs between enums, so each table names its own count
        /// member explicitly.
        /// </summary>
        static readonly Plugin4kEEqColour[] s_validPlugin4kEEqColours = System.Enum.GetValues(typeof(Plugin4kEEqColour)).Cast<Plugin4kEEqColour>().Where(curEnumEntry => curEnumEntry != Plugin4kEEqColour.Num4kEEqColours).ToArray();
        static readonly ChanStripsWidthMode[] s_validChannelStripWidthModes = System.Enum.GetValues(typeof(ChanStripsWidthMode)).Cast<ChanStripsWidthMode>().Where(curEnumEntry => curEnumEntry != ChanStripsWidthMode.NumChanStripsWidthModes).ToArray();

        /// <summary>
        /// Returns copy of all valid bus comp attack entries. This excludes any 'Num' enum entries.
        /// </summary>
        public static PluginBusCompAttack[] GetValidPluginBusCompAttackEntries()
        {
            // ToArray returns a fresh array, so a caller that edits its result can never change
            // the shared static table or what other callers receive.
            return s_validPluginBusCompAttackEntries.ToArray();
        }

        /// <summary>
        /// Returns copy of all valid bus comp release entries. This excludes any 'Num' enum entries.
        /// </summary>
        public static PluginBusCompRelease[] GetValidPluginBusCompReleaseEntries()
        {
            // Each call allocates a new array. Callers that ask often may want to hold on to their
            // result.
            return s_validPluginBusCompReleaseEntries.ToArray();
        }

        /// <summary>
        /// Returns copy of all valid bus comp ratio entries. This excludes any 'Num' enum entries.
        /// </summary>
        public static PluginBusCompRatio[] GetValidPluginBusCompRatioEntries()
        {
            return s_validPluginBusCompRatioEntries.ToArray();
        }

        /// <summary>
        /// Returns copy of all valid 4k B style comp ratio entries. This excludes any 'Num' enum entries.
        /// </summary>
        public static Plugin4kBCompRatio[] GetValidPlugin4kBCompRatioEntries()
        {
            return s_validPlugin4kBCompRatioEntries.ToArray();
        }

        /// <summary>
        /// Returns copy of all valid 4K b style release entries. This excludes any 'Num' enum entries.
        /// </summary>
        public static Plugin4kBCompRelease[] GetValidPlugin4kBCompReleaseEntries()
        {
            return s_validPlugin4kBCompReleaseEntries.ToArray();
        }

        /// <summary>
        /// Returns copy of all valid 4k B style gate release entries. This excludes any 'Num' enum entries.
        /// </summary>
        public static Plugin4kBGateRelease[] GetValidPlugin4kBGateReleaseEntries()
        {
            return s_validPlugin4kBGateReleaseEntries.ToArray();
        }

        /// <summary>
        /// Returns copy of all valid ChannelStripRoutingType entries. This excludes any 'Num' enum entries.
        /// </summary>
        public static ChannelStripRoutingType[] GetValidPluginChannelStripRoutingTypeEntries()
        {
            // The filter compares values, not names, so any alias that equals the count value
            // would also be dropped.
            return s_validPluginChannelStripRoutingTypeEntries.ToArray();
        }

        /// <summary>
        /// Returns copy of all valid meter analogue meter mode entries. This excludes any 'Num' enum entries.
        /// </summary>
        public static MeterPluginAnalogueMetersMode[] GetValidMeterPluginAnalogueMetersModeEntries()
        {
            return s_validMeterPluginAnalogueMetersModeEntries.ToArray();
        }

        /// <summary>
        /// Returns copy of all valid meter analogue VU offset dB entries. This excludes any 'Num' enum entries.
        /// </summary>
        public static MeterPluginAnalogueMetersVUOffset[] GetValidMeterPluginAnalogueMetersVUOffsetEntries()
        {
            return s_validMeterPluginAnalogueMetersVUOffsetEntries.ToArray();
        }

        /// <summary>
        /// Returns copy of all valid meter analogue peak hold entries. This excludes any 'Num' enum entries.
        /// </summary>
        public static MeterPluginAnalogueMetersPeakHold[] GetValidMeterPluginAnalogueMetersPeakHoldEntries()
        {
            return s_validMeterPluginAnalogueMetersPeakHoldEntries.ToArray();
        }

        /// <summary>
        /// Returns copy of all valid meter analogue dual format entries. This excludes any 'Num' enum entries.
        /// </summary>
        public static MeterPluginAnalogueMetersDualFormat[] GetValidMeterPluginAnalogueMetersDualFormatEntries()
        {
            return s_validMeterPluginAnalogueMetersDualFormatEntries.ToArray();
        }

        /// <summary>
        /// Returns copy of all valid meter digital peak hold entries. This excludes any 'Num' enum entries.
        /// </summary>
        public static MeterPluginDigitalMetersPeakHold[] GetValidMeterPluginDigitalMetersPeakHoldEntries()
        {
            return s_validMeterPluginDigitalMetersPeakHoldEntries.ToArray();
        }

        /// <summary>
        /// Returns copy of all valid meter digital type entries. This excludes any 'Num' enum entries.
        /// </summary>
        public static MeterPluginDigitalMetersType[] GetValidMeterPluginDigitalMetersTypeEntries()
        {
            return s_validMeterPluginDigitalMetersTypeEntries.ToArray();
        }

        /// <summary>
        /// Returns copy of all valid meter lissajous fade times. This excludes any 'Num' enum entries.
        /// </summary>
        public static MeterPluginLissajousFadeTime[] GetValidMeterPluginLissajousFadeTimeEntries()
        {
            return s_validMeterPluginLissajousFadeTimeEntries.ToArray();
        }

        /// <summary>
        /// Returns copy of all valid meter rta peak hold mode entries. This excludes any 'Num' enum entries.
        /// </summary>
        public static MeterPluginRtaPeakHold[] GetValidMeterPluginRtaPeakHoldEntries()
        {
            return s_validMeterPluginRtaPeakHoldEntries.ToArray();
        }

        /// <summary>
        /// Returns copy of all valid meter rta source entries. This excludes any 'Num' enum entries.
        /// </summary>
        public static MeterPluginRtaSource[] GetValidMeterPluginRtaSourceEntries()
        {
            return s_validMeterPluginRtaSourceEntries.ToArray();
        }

        /// <summary>
        /// Returns copy of all valid meter rta weighting entries. This excludes any 'Num' enum entries.
        /// </summary>
        public static MeterPluginRtaWeighting[] GetValidMeterPluginRtaWeightingEntries()
        {
            return s_validMeterPluginRtaWeightingEntries.ToArray();
        }

        /// <summary>
        /// Returns copy of all valid meter rta averaging entries. This excludes any 'Num' enum entries.
        /// </summary>
        public static MeterPluginRtaAveraging[] GetValidMeterPluginRtaAveragingEntries()
        {
            return s_validMeterPluginRtaAveragingEntries.ToArray();
        }

        /// <summary>
        /// Returns copy of all valid meter rta scale tops. This excludes any 'Num' enum entries.
        /// </summary>
        public static MeterPluginRtaScaleTop[] GetValidMeterPluginRtaScaleTopEntries()
        {
            return s_validMeterPluginRtaScaleTopEntries.ToArray();
        }

        /// <summary>
        /// Returns copy of all valid meter rta scale bottom entries. This excludes any 'Num' enum entries.
        /// </summary>
        public static MeterPluginRtaScaleBottom[] GetValidMeterPluginRtaScaleBottomEntries()
        {
            return s_validMeterPluginRtaScaleBottomEntries.ToArray();
        }

        /// <summary>
        /// Returns copy of all valid meter rta selected band entries. This excludes any 'Num' enum entries.
        /// </summary>
        public static MeterPluginRtaSelectedBand[] GetValidMeterPluginRtaSelectedBandEntries()
        {
            return s_validMeterPluginRtaSelectedBandEntries.ToArray();
        }

        /// <summary>
        /// Returns copy of all valid meter 360 views entries. This excludes any 'Num' enum entries.
        /// </summary>
        public static MeterPlugin360View[] GetValidMeterPlugin360ViewEntries()
        {
            return s_validMeterPlugin360ViewEntries.ToArray();
        }

        /// <summary>
        /// Returns copy of all valid 4k E EQ colour entries. This excludes any 'Num' enum entries.
        /// </summary>
        public static Plugin4kEEqColour[] GetValid4kEEqColours()
        {
            // This copies the table like the other getters, so the result is safe to sort or trim.
            return s_validPlugin4kEEqColours.ToArray();
        }

        /// <summary>
        /// Returns copy of all valid channel strip width mode entries. This excludes any 'Num' enum entries.
        /// </summary>
        public static ChanStripsWidthMode[] GetValidChannelStripWidthModeEntries()
        {
            // The list holds every width mode except the count entry, in ascending order of value.
            return s_validChannelStripWidthModes.ToArray();
        }
    }
}
