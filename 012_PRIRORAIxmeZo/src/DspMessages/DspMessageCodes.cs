namespace PRIRORA.IxmeZo.DspMessages
{
  public enum DspMessageCodes : ushort
  {
    NONE = 0,                             // Not a valid message

    // Communications Messages
    REQUEST_PROTOCOL_VERSION = 1,         // No DataStructure
    /// <summary>
    /// Reply to REQUEST_PROTOCOL_VERSION.
    /// </summary>
    PROTOCOL_VERSION_INFORMATION = 2,     // Sends the version information

    // Parameter Control/Meter Messages
    PARAM_VALUE_REQUEST  = 3,             // Indicates the DSP to send a PARAM_VALUE_* message in response 
                                          // with the parameter specified by the ParameterID field.
    PARAM_UPDATE_BOOL = 4,                // Message to set the parameter to the new ParamValueBool
    /// <summary>
    /// Reply to PARAM_VALUE_REQUEST for bool parameters.
    /// </summary>
    PARAM_VALUE_BOOL = 5,                 // Parameter holding an unsigned 16 bit.

    // Adding messages in place of Tuning parameters
    // Signed up to 15 bits plus sign (+ve only for Linear Gain)
    COEFFICIENT_UPDATE_LINEAR_GAIN = 6,
    /// <summary>
    /// Numbered to follow COEFFICIENT_UPDATE_LINEAR_GAIN. The codes are fixed values on the wire,
    /// so existing entries must keep their numbers.
    /// </summary>
    COEFFICIENT_UPDATE_BOOL = 7,
    COEFFICIENT_UPDATE_SELECTION = 8,
    METER_VALUE_TABLE_15BIT = 9,          // Sends a 15 bit meter parameter, signed and packed in to Uint16s


    // New enum and int messages
    PARAM_UPDATE_SELECTION = 10,          // message to update an enumeration parameter in the DSP
    /// <summary>
    /// Reply to PARAM_VALUE_REQUEST for selection parameters, carrying a ushort that is converted
    /// to the enum.
    /// </summary>
    PARAM_VALUE_SELECTION = 11,           // message from DSP with the enumeration parameter value
    PARAM_UPDATE_LINEAR_GAIN = 12,        // message to update a gain parameter in the DSP
    /// <summary>
    /// Reply to PARAM_VALUE_REQUEST for gain parameters.
    /// </summary>
    PARAM_VALUE_LINEAR_GAIN = 13,         // message from DSP with the gain parameter value

    REQUEST_DSP_VERSION = 14,             // No DataStructure
    /// <summary>
    /// Reply to REQUEST_DSP_VERSION.
    /// </summary>
    DSP_VERSION_INFORMATION = 15,         // Sends the version information

    PARAM_UPDATE_INT = 16,                 // message to update an int parameter in the DSP
    /// <summary>
    /// Reply to PARAM_VALUE_REQUEST for int parameters.
    /// </summary>
    PARAM_VALUE_INT = 17,                  // message from DSP with the int parameter value

    // The names the version requests and DspMessageCodesHelper give these codes.
    DSP_BUILD_ID = REQUEST_PROTOCOL_VERSION,
    GUI_VERSION_CHECK = REQUEST_DSP_VERSION,

    // Codes DspMessageCodesHelper sizes that no message here sends or reads yet.
    METER_VALUE_TABLE_7BIT = 18,
    METER_VALUE_TABLE_3BIT = 19,
    COEFFICIENT_ACKNOWLEDGE_BOOL = 20,
    COEFFICIENT_ACKNOWLEDGE_SELECTION = 21,
    CONFIGURATION_UPLOAD_REQUEST = 22,
    CONFIGURATION_DOWNLOAD = 23,
    ZERO_CAL_REQUEST = 24,
    ZERO_CAL_COMPLETE = 25,
    ZERO_CAL_VALUES = 26,
    SYSTEM_STATUS = 27,
  }
}
