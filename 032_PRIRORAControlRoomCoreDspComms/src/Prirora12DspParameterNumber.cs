/*
 * Describes each Prirora12DspParameters value to its base class DspItemNumber through static
 * tables, built once in the static constructor. The tables give the channel indices a parameter
 * accepts, its write and read message codes, and the item numbers that count as invalid. An
 * instance wraps one enum value, exposes it as a ushort item number, and leaves index and unit
 * calculation to DefaultDspIndexMap. All three dictionaries hold an entry for each of the fifteen
 * enum values, so a new value needs a row in each.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.SimpleControlProtocol.DspManagement;
using PRIRORA.SimpleControlProtocol.DspMessages;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.DspComms
{
    /// <summary>
    /// Binds each Prirora12DspParameters value to the channel indices it may address and to the
    /// message codes used to write and read it.
    /// </summary>
    public class Prirora12DspParameterNumber : DspItemNumber<Prirora12DspParameters>
    {
        /// <summary>
        /// Runs once, before the type is first used. The dictionaries are filled through collection
        /// initializers, which call Add, so a repeated key throws here and surfaces as a
        /// TypeInitializationException on first use of the class.
        /// </summary>
        static Prirora12DspParameterNumber()
        {
            // Enumerable.Range(0, 4) yields 0, 1, 2 and 3, so each input parameter accepts four
            // channels. OUTPUT_LEVEL accepts only 0, 4 and 6, not the range between them. The two
            // entries for INPUT_INSTRUMENT_INPUT are 0 and 1. The empty set for UNKNOWN leaves it
            // no valid index at all.
            s_validIndices = new Dictionary<Prirora12DspParameters, HashSet<int>>()
            {
                { Prirora12DspParameters.UNKNOWN,                  new HashSet<int>() },
                { Prirora12DspParameters.INPUT_PHANTOM_POWER,      Enumerable.Range(0, 4).ToHashSet() },
                { Prirora12DspParameters.INPUT_HPF,                Enumerable.Range(0, 4).ToHashSet() },
                { Prirora12DspParameters.INPUT_LINE_INPUT,         Enumerable.Range(0, 4).ToHashSet() },
                { Prirora12DspParameters.OUTPUT_BUS_PHASE_L,       new HashSet<int>() { 0 } },
                { Prirora12DspParameters.OUTPUT_BUS_MONO,          new HashSet<int>() { 0 } },
                { Prirora12DspParameters.OUTPUT_BUS_DIM,           new HashSet<int>() { 0 } },
                { Prirora12DspParameters.OUTPUT_BUS_CUT,           new HashSet<int>() { 0 } },
                { Prirora12DspParameters.OUTPUT_BUS_ALT,           new HashSet<int>() { 0 } },
                { Prirora12DspParameters.OUTPUT_BUS_TALKBACK_ENABLE, new HashSet<int>() { 0 } },
                { Prirora12DspParameters.OUTPUT_LEVEL,             new HashSet<int>() { 0, 4, 6 } },
                { Prirora12DspParameters.INPUT_INSTRUMENT_INPUT,   new HashSet<int>() { 0, 1 } },
                { Prirora12DspParameters.SAMPLE_RATE,              new HashSet<int>() { 0 } },
                { Prirora12DspParameters.CLOCK_SELECTION,          new HashSet<int>() { 0 } },
                { Prirora12DspParameters.CLOCK_VALID,              new HashSet<int>() { 0 } },
            };

            // Codes used when writing: flags are bool parameters, the output level a linear gain,
            // the sample rate an int and the clock selection a selection, as the functions made on
            // them (033) read and write them.
            s_sendMessageCodes = new Dictionary<Prirora12DspParameters, DspMessageCodes>()
            {
                { Prirora12DspParameters.UNKNOWN,                  DspMessageCodes.NONE },
                { Prirora12DspParameters.INPUT_PHANTOM_POWER,      DspMessageCodes.PARAM_UPDATE_BOOL },
                { Prirora12DspParameters.INPUT_HPF,                DspMessageCodes.PARAM_UPDATE_BOOL },
                { Prirora12DspParameters.INPUT_LINE_INPUT,         DspMessageCodes.PARAM_UPDATE_BOOL },
                { Prirora12DspParameters.OUTPUT_BUS_PHASE_L,       DspMessageCodes.PARAM_UPDATE_BOOL },
                { Prirora12DspParameters.OUTPUT_BUS_MONO,          DspMessageCodes.PARAM_UPDATE_BOOL },
                { Prirora12DspParameters.OUTPUT_BUS_DIM,           DspMessageCodes.PARAM_UPDATE_BOOL },
                { Prirora12DspParameters.OUTPUT_BUS_CUT,           DspMessageCodes.PARAM_UPDATE_BOOL },
                { Prirora12DspParameters.OUTPUT_BUS_ALT,           DspMessageCodes.PARAM_UPDATE_BOOL },
                { Prirora12DspParameters.OUTPUT_BUS_TALKBACK_ENABLE, DspMessageCodes.PARAM_UPDATE_BOOL },
                { Prirora12DspParameters.OUTPUT_LEVEL,             DspMessageCodes.PARAM_UPDATE_LINEAR_GAIN },
                { Prirora12DspParameters.INPUT_INSTRUMENT_INPUT,   DspMessageCodes.PARAM_UPDATE_BOOL },
                { Prirora12DspParameters.SAMPLE_RATE,              DspMessageCodes.PARAM_UPDATE_INT },
                { Prirora12DspParameters.CLOCK_SELECTION,          DspMessageCodes.PARAM_UPDATE_SELECTION },
                { Prirora12DspParameters.CLOCK_VALID,              DspMessageCodes.PARAM_UPDATE_BOOL },
            };

            // Codes expected when reading back; each must be the read form of its send code, such
            // as PARAM_UPDATE_BOOL with PARAM_VALUE_BOOL, or replies decode as the wrong type.
            s_receiveMessageCodes = new Dictionary<Prirora12DspParameters, DspMessageCodes>()
            {
                { Prirora12DspParameters.UNKNOWN,                  DspMessageCodes.NONE },
                { Prirora12DspParameters.INPUT_PHANTOM_POWER,      DspMessageCodes.PARAM_VALUE_BOOL },
                { Prirora12DspParameters.INPUT_HPF,                DspMessageCodes.PARAM_VALUE_BOOL },
                { Prirora12DspParameters.INPUT_LINE_INPUT,         DspMessageCodes.PARAM_VALUE_BOOL },
                { Prirora12DspParameters.OUTPUT_BUS_PHASE_L,       DspMessageCodes.PARAM_VALUE_BOOL },
                { Prirora12DspParameters.OUTPUT_BUS_MONO,          DspMessageCodes.PARAM_VALUE_BOOL },
                { Prirora12DspParameters.OUTPUT_BUS_DIM,           DspMessageCodes.PARAM_VALUE_BOOL },
                { Prirora12DspParameters.OUTPUT_BUS_CUT,           DspMessageCodes.PARAM_VALUE_BOOL },
                { Prirora12DspParameters.OUTPUT_BUS_ALT,           DspMessageCodes.PARAM_VALUE_BOOL },
                { Prirora12DspParameters.OUTPUT_BUS_TALKBACK_ENABLE, DspMessageCodes.PARAM_VALUE_BOOL },
                { Prirora12DspParameters.OUTPUT_LEVEL,             DspMessageCodes.PARAM_VALUE_LINEAR_GAIN },
                { Prirora12DspParameters.INPUT_INSTRUMENT_INPUT,   DspMessageCodes.PARAM_VALUE_BOOL },
                { Prirora12DspParameters.SAMPLE_RATE,              DspMessageCodes.PARAM_VALUE_INT },
                { Prirora12DspParameters.CLOCK_SELECTION,          DspMessageCodes.PARAM_VALUE_SELECTION },
                { Prirora12DspParameters.CLOCK_VALID,              DspMessageCodes.PARAM_VALUE_BOOL },
            };

            // UNKNOWN is the only invalid number, in keeping with its empty index set and its NONE
            // codes in both directions.
            s_invalidItemNumbers = new HashSet<Prirora12DspParameters>()
            {
                Prirora12DspParameters.UNKNOWN
            };
        }

        /// <summary>
        /// The value is handed to the base unchanged. Nothing here rejects UNKNOWN, so an instance
        /// for it can still be built.
        /// </summary>
        public Prirora12DspParameterNumber(Prirora12DspParameters itemNumber)
            : base(itemNumber)
        { }

        /// <summary>
        /// The enum's underlying type is ushort, so the cast keeps the number. For example,
        /// OUTPUT_LEVEL is the eleventh member counting from UNKNOWN = 0, so it becomes 10.
        /// Reordering or inserting enum members therefore changes the numbers this property yields.
        /// </summary>
        public override ushort ItemNumberShort => (ushort)ItemNumber;

        /// <summary>
        /// Gives the base the message indices and unit numbers for a parameter placement, returned
        /// through the two out lists.
        /// </summary>
        protected override void CalculateItemIndicesAndUnits(AssignerRegularity regularity,
                                                             int regular,
                                                             int instanceNumber,
                                                             out IReadOnlyList<ushort> indices,
                                                             out IReadOnlyList<int> unitNumbers)
        {
            // All four arguments pass straight through, so the result depends only on regularity,
            // regular and instanceNumber. The parameter this instance wraps plays no part in it.
            DefaultDspIndexMap.GetDefaultDspIndices(regularity, regular, instanceNumber, out indices, out unitNumbers);
        }
    }
}
