/*
 * Lists the message codes of the DSP control protocol as a ushort-backed enum with explicit
 * numbers, so adding or reordering members cannot shift existing values. The codes fall into
 * families: request and information pairs for the protocol and DSP versions, PARAM_UPDATE and
 * PARAM_VALUE pairs for each parameter type (bool, selection, linear gain and int), coefficient
 * updates, and meter value tables. NONE is zero.
 */
namespace PRIRORA.SimpleControlProtocol.DspMessages
{
    public enum DspMessageCodes : ushort
    {
        NONE = 0,
        REQUEST_PROTOCOL_VERSION = 1,
        PROTOCOL_VERSION_INFORMATION = 2,
        PARAM_VALUE_REQUEST = 3,
        PARAM_UPDATE_BOOL = 4,
        PARAM_VALUE_BOOL = 5,
        COEFFICIENT_UPDATE_LINEAR_GAIN = 6,
        COEFFICIENT_UPDATE_BOOL = 7,
        COEFFICIENT_UPDATE_SELECTION = 8,
        METER_VALUE_TABLE_15BIT = 9,
        PARAM_UPDATE_SELECTION = 10,
        PARAM_VALUE_SELECTION = 11,
        PARAM_UPDATE_LINEAR_GAIN = 12,
        PARAM_VALUE_LINEAR_GAIN = 13,
        REQUEST_DSP_VERSION = 14,
        DSP_VERSION_INFORMATION = 15,
        PARAM_UPDATE_INT = 16,
        PARAM_VALUE_INT = 17,
        // Codes DspMessageCodesHelper sizes that no message here sends or reads yet.
        RESET = 18,
        RESEND_COEFFICIENT = 19,
        RESEND_METER_VALUES = 20,
        RESEND_ALL_PARAMETERS = 21,
        COEFFICIENT_UPDATE_INTEGER = 22,
        COEFFICIENT_UPDATE_RAMPING_LINEAR_GAIN = 23,
        COEFFICIENT_UPDATE_GAIN_LINK = 24,
        COEFFICIENT_UPDATE_GAIN_SAMPLE = 25,
        METER_VALUE_TABLE_CONFIGURATION = 26,
        METER_VALUE_TABLE_12BIT = 27
    }
}
