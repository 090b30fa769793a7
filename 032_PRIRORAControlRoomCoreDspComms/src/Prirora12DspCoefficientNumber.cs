/*
 * Describes PRIRORA12 DSP coefficient numbers for the shared DspItemNumber base. The static
 * constructor fills, once, the allowed index set and the send message code for each coefficient,
 * along with the receive-code table and the set of invalid coefficients. Instances only wrap a
 * coefficient value, and the 16-bit item number is that value cast. Index and unit calculation is
 * passed to DefaultDspIndexMap, which always yields unit 1.
 */
namespace PRIRORA.ControlRoomCore.DspComms
{
    using System.Collections.Generic;
    using System.Linq;

    using PRIRORA.NetworkTypes;
    using PRIRORA.SimpleControlProtocol.DspManagement;
    using PRIRORA.SimpleControlProtocol.DspMessages;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Subclass of DspItemNumber to allow coefficient numbers
    /// to be created easily for the PRIRORA12
    /// </summary>
    public class Prirora12DspCoefficientNumber : DspItemNumber<Prirora12DspCoefficients>
    {
        /// <summary>
        /// These bounds cover the X ranges of the mixer and talkback gain layers only. Within them,
        /// MIXER_CROSSPOINT_TABLE allows 144 of the 240 positions and TALKBACK_LEVEL allows only 2,
        /// 4 and 6.
        /// </summary>
        public const int MixerMultiplierMinIndex = 0;

        public const int MixerMultiplierMaxIndex = 239;

        public const int TalkbackLevelMinIndex = 2;

        public const int TalkbackLevelMaxIndex = 7;

        /// <summary>
        /// The index table and the send-code table list the same twenty coefficients in the same
        /// order. Enumerable.Range takes a start and a count, so Range(2, 6) gives indices 2 to 7
        /// and Range(0, 3) gives 0 to 2.
        /// </summary>
        static Prirora12DspCoefficientNumber()
        {
            // Index sets are allow-lists checked before sending; an empty set, as for UNKNOWN,
            // makes every index invalid.
            s_validIndices = new Dictionary<Prirora12DspCoefficients, HashSet<int>>()
            {
                { Prirora12DspCoefficients.UNKNOWN, new HashSet<int>() }, // No indices
                { Prirora12DspCoefficients.MIXER_CROSSPOINT_TABLE, MixerMultiplierHashSet() }, // See MixerMultiplierHashSet() function
                { Prirora12DspCoefficients.TALKBACK_LEVEL, new HashSet<int>() { 2, 4, 6 } },
                { Prirora12DspCoefficients.SYSTEM_SELECT, new HashSet<int>() { 0 } },
                { Prirora12DspCoefficients.MONITOR_SELECT, new HashSet<int>() { 2, 3, 4, 6 } },
                { Prirora12DspCoefficients.PLAYBACK_LEVEL_TRIM, new HashSet<int>() { 2 } },
                { Prirora12DspCoefficients.FOLDDOWN, new HashSet<int>() { 2 } },
                { Prirora12DspCoefficients.BUS_OUTPUT_MODE, new HashSet<int>() { 2, 3, 4, 6 } },
                { Prirora12DspCoefficients.OUTPUT_LEVEL_TRIM_KEY_FUNCTIONS, Enumerable.Range(2, 6).ToHashSet() },
                { Prirora12DspCoefficients.CLOCK_SOURCE, new HashSet<int>() { 0, 2, 3, 4, 6 } },
                { Prirora12DspCoefficients.HEADPHONES_GAIN_MODE, new HashSet<int>() { 4, 6 } },
                { Prirora12DspCoefficients.CUT_KEY_FUNCTION, new HashSet<int>() { 0 } },
                { Prirora12DspCoefficients.BLIND_BOX_MODES, Enumerable.Range(0, 3).ToHashSet() },
                { Prirora12DspCoefficients.MAIN_MIX_TYPE, new HashSet<int>() { 0, 2 } },
                { Prirora12DspCoefficients.DUAL_MIX_ASSIGN, new HashSet<int>() { 0 } },
                { Prirora12DspCoefficients.TALK_PRIRORA_12_FUNCTIONS, new HashSet<int>() { 0 } },
                { Prirora12DspCoefficients.USER_BUTTON_FUNCTION, new HashSet<int>() { 4, 6 } },
                { Prirora12DspCoefficients.MULTI_KEY_FUNCTIONS, new HashSet<int>() { 0 } },
                { Prirora12DspCoefficients.KEY_FUNCTIONS_MASK, new HashSet<int>() { 0 } },
                { Prirora12DspCoefficients.HEPHONE_LEVEL, new HashSet<int>() { 0 } }
            };

            // Chooses which message form carries each coefficient (bool, linear gain or selection,
            // as the functions that drive it fetch it); the same table entry must be used for every
            // index of that coefficient.
            s_sendMessageCodes = new Dictionary<Prirora12DspCoefficients, DspMessageCodes>
            {
                { Prirora12DspCoefficients.UNKNOWN, DspMessageCodes.NONE },
                { Prirora12DspCoefficients.MIXER_CROSSPOINT_TABLE, DspMessageCodes.COEFFICIENT_UPDATE_LINEAR_GAIN },
                { Prirora12DspCoefficients.TALKBACK_LEVEL, DspMessageCodes.COEFFICIENT_UPDATE_LINEAR_GAIN },
                { Prirora12DspCoefficients.SYSTEM_SELECT, DspMessageCodes.COEFFICIENT_UPDATE_SELECTION },
                { Prirora12DspCoefficients.MONITOR_SELECT, DspMessageCodes.COEFFICIENT_UPDATE_SELECTION },
                { Prirora12DspCoefficients.PLAYBACK_LEVEL_TRIM, DspMessageCodes.COEFFICIENT_UPDATE_LINEAR_GAIN },
                { Prirora12DspCoefficients.FOLDDOWN, DspMessageCodes.COEFFICIENT_UPDATE_BOOL },
                { Prirora12DspCoefficients.BUS_OUTPUT_MODE, DspMessageCodes.COEFFICIENT_UPDATE_SELECTION },
                { Prirora12DspCoefficients.OUTPUT_LEVEL_TRIM_KEY_FUNCTIONS, DspMessageCodes.COEFFICIENT_UPDATE_SELECTION },
                { Prirora12DspCoefficients.CLOCK_SOURCE, DspMessageCodes.COEFFICIENT_UPDATE_SELECTION },
                { Prirora12DspCoefficients.HEADPHONES_GAIN_MODE, DspMessageCodes.COEFFICIENT_UPDATE_SELECTION },
                { Prirora12DspCoefficients.CUT_KEY_FUNCTION, DspMessageCodes.COEFFICIENT_UPDATE_SELECTION },
                { Prirora12DspCoefficients.BLIND_BOX_MODES, DspMessageCodes.COEFFICIENT_UPDATE_SELECTION },
                { Prirora12DspCoefficients.MAIN_MIX_TYPE, DspMessageCodes.COEFFICIENT_UPDATE_SELECTION },
                { Prirora12DspCoefficients.DUAL_MIX_ASSIGN, DspMessageCodes.COEFFICIENT_UPDATE_BOOL },
                { Prirora12DspCoefficients.TALK_PRIRORA_12_FUNCTIONS, DspMessageCodes.COEFFICIENT_UPDATE_SELECTION },
                { Prirora12DspCoefficients.USER_BUTTON_FUNCTION, DspMessageCodes.COEFFICIENT_UPDATE_SELECTION },
                { Prirora12DspCoefficients.MULTI_KEY_FUNCTIONS, DspMessageCodes.COEFFICIENT_UPDATE_SELECTION },
                { Prirora12DspCoefficients.KEY_FUNCTIONS_MASK, DspMessageCodes.COEFFICIENT_UPDATE_SELECTION },
                { Prirora12DspCoefficients.HEPHONE_LEVEL, DspMessageCodes.COEFFICIENT_UPDATE_LINEAR_GAIN }
            };

            // No coefficient is given a receive message code.
            s_receiveMessageCodes = new Dictionary<Prirora12DspCoefficients, DspMessageCodes>();

            // UNKNOWN is marked invalid as a whole, in line with its empty index set.
            s_invalidItemNumbers = new HashSet<Prirora12DspCoefficients>
            {
                Prirora12DspCoefficients.UNKNOWN
            };
        }

        /// <summary>
        /// Only the coefficient is stored; indices are passed separately to the calls that use it,
        /// such as IsIndexValid.
        /// </summary>
        public Prirora12DspCoefficientNumber(Prirora12DspCoefficients itemNumber)
            : base(itemNumber)
        {
        }

        /// <summary>
        /// Gets the item number as a 16 bit unsigned number.
        /// </summary>
        public override ushort ItemNumberShort => (ushort)ItemNumber;

        /// <summary>
        /// Builds the MIXER_CROSSPOINT_TABLE allow-list from single values and runs of consecutive
        /// indices. Range's second argument is a count, so Range(8, 4) adds 8 to 11 and Range(60,
        /// 12) adds 60 to 71. The runs do not overlap and give 144 indices between 0 and 231, so
        /// 232 to 239 of the mixer layer's X range are never in the set.
        /// </summary>
        private static HashSet<int> MixerMultiplierHashSet()
        {
            var result = new HashSet<int>();

            result.UnionWith(new HashSet<int>() { 0, 2, 4, 6 });
            result.UnionWith(Enumerable.Range(8, 4));
            result.UnionWith(Enumerable.Range(14, 8));
            result.UnionWith(Enumerable.Range(24, 3));

            // 28 stands alone: its neighbours 27, 29 and 30, like 12, 13, 22 and 23, are left out.
            result.Add(28);

            result.UnionWith(new HashSet<int>() { 31, 33, 35 });

            result.UnionWith(Enumerable.Range(37, 5));
            result.UnionWith(Enumerable.Range(44, 8));
            result.UnionWith(Enumerable.Range(54, 2));
            result.UnionWith(new HashSet<int>() { 57, 59 });
            result.UnionWith(Enumerable.Range(60, 12));
            result.UnionWith(Enumerable.Range(74, 8));
            result.UnionWith(Enumerable.Range(90, 12));
            result.UnionWith(Enumerable.Range(104, 8));
            result.UnionWith(new HashSet<int>() { 120, 122, 124, 126 });
            result.UnionWith(Enumerable.Range(128, 4));
            result.UnionWith(Enumerable.Range(134, 8));
            result.UnionWith(new HashSet<int>() { 151, 153, 155 });
            result.UnionWith(Enumerable.Range(157, 5));
            result.UnionWith(Enumerable.Range(164, 8));
            result.UnionWith(new HashSet<int>() { 180, 182, 184, 186 });
            result.UnionWith(Enumerable.Range(188, 4));
            result.UnionWith(Enumerable.Range(194, 8));
            result.UnionWith(new HashSet<int>() { 211, 213, 215 });
            result.UnionWith(Enumerable.Range(217, 5));
            result.UnionWith(Enumerable.Range(224, 8));

            // A new set is built on each call; the static constructor calls this once.
            return result;
        }

        /// <summary>
        /// Index and unit lookup is delegated to the shared default map, so every PRIRORA12
        /// coefficient uses unit 1.
        /// </summary>
        protected override void CalculateItemIndicesAndUnits(AssignerRegularity regularity, int regular, int instanceNumber, out IReadOnlyList<ushort> indices, out IReadOnlyList<int> unitNumbers)
        {
            // The regularity decides only whether DefaultDspIndexMap traces an error; unit 1 is
            // returned either way.
            DefaultDspIndexMap.GetDefaultDspIndices(regularity, regular, instanceNumber, out indices, out unitNumbers);
        }
    }
}
