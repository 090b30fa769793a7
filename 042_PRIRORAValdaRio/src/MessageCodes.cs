/*
 * Defines the numeric codes of a USB message protocol as byte constants in one static class, plus
 * a few int constants giving packet lengths and type identifiers for extended event packets. The
 * class holds no state and no methods, so code elsewhere reads, writes or compares these values
 * directly, and each byte constant stands for one byte value.
 */
namespace PRIRORA.ValdaRio
{
    /// <summary>
    /// Every member is const, so its value is copied into each caller when that caller is compiled.
    /// A changed value here takes effect elsewhere only after the code that uses it is rebuilt.
    /// </summary>
    public static class MessageCodes
    {
        /// <summary>
        /// Because these are declared as byte, each code must lie between 0 and 255. The numbering
        /// has gaps, so not every value in that range is assigned a name.
        /// </summary>
        public const byte USB_GET_IS_TILE = 1;
        public const byte USB_GET_TILE_ID = 2;
        public const byte USB_PRINT_ERROR_CODE = 4;
        public const byte USB_INIT_TILE = 5;
        public const byte USB_RECONNECT_REQUIRED = 6;
        public const byte USB_DISCONNECT = 9;
        public const byte USB_START_DOWNLOAD_CMD = 10;
        public const byte USB_SEND_BLOCK_CMD = 11;
        public const byte USB_SAVE_DOWNLOAD_CMD = 12;
        public const byte USB_PROGRAM_ERROR = 13;
        public const byte USB_PROGRAM_DONE = 14;
        public const byte USB_RELOAD_FPGA = 15;
        public const byte USB_START_FIRMWARE_UPDATE = 16;
        public const byte USB_SEND_BLOCK_TYPE_BYTE = 17;
        public const byte USB_SEND_BLOCK_LENGTH = 18;
        public const byte USB_MONO_LED_EXTENDED_CMD_SET = 19;
        /// <summary>
        /// These three values, 1 to 3, overlap the top-level codes, and 1 and 2 equal
        /// USB_GET_IS_TILE and USB_GET_TILE_ID. A byte value alone therefore does not tell which of
        /// these constants it matches.
        /// </summary>
        public const byte USB_MONO_LED_EXTENDED_CMD_SET_MONO_LED = 1;
        public const byte USB_MONO_LED_EXTENDED_CMD_SET_MONO_LED_MAIN_LEVEL = 2;
        public const byte USB_MONO_LED_EXTENDED_CMD_SET_MONO_LED_ALT_LEVEL = 3;
        public const byte USB_SET_MONO_GLOBAL_INTENSITY = 20;
        public const byte USB_SET_MONO_LED = 21;
        public const byte USB_SET_MONO_LED_WORD = 22;
        public const byte USB_DO_FLASH = 27;
        public const byte USB_SET_BITMAP_DISPLAY = 28;
        public const byte USB_SET_FADER_MOTOR_ENABLE = 29;
        public const byte USB_SET_FADER_POSITION = 30;
        public const byte USB_SET_FADER_MOVE_THRESHOLD = 31;
        public const byte USB_DO_FADER_TOUCH_EVENT = 32;
        public const byte USB_DO_FADER_POSITION_EVENT = 33;
        public const byte USB_DO_SWITCH_EVENT = 34;
        public const byte USB_DO_ENCODER_TOUCH_EVENT = 35;
        public const byte USB_DO_ENCODER_DELTA_EVENT = 36;
        public const byte USB_SET_RGB_FLAG_INTENSITY = 37;
        public const byte USB_SET_BITMAP_DISPLAY_INTENSITY = 38;
        public const byte USB_SET_RGB_TRANSITION_TIME = 40;
        public const byte USB_SET_RGB_TRANSITION_COLOUR = 41;
        public const byte USB_REQUEST_CONTROL_STATES = 43;
        public const byte USB_INVERSE_DISPLAY = 44;
        public const byte USB_SET_BITMAP_DISPLAY_N_CONTRAST = 45;
        public const byte USB_SET_RGB_OEN = 45;
        public const byte USB_DO_FADER_POSITION_REACHED_EVENT = 51;
        public const byte USB_DO_BACKSTOP_PFL_DETECT_EVENT = 52;
        public const byte USB_SET_RGB_MAIN_COLOUR_EX = 56;
        public const byte USB_SET_RGB_ALT_COLOUR_EX = 57;
        public const byte USB_SET_RGB_TRANSITION_COLOUR_EX = 58;
        public const byte USB_SET_RGB_LED_EX = 59;
        public const byte USB_SET_HIBERNATION = 71;
        public const byte USB_GET_SOFTWARE_VERSION_INT = 75;
        public const byte USB_GET_HW_VERSION = 78;
        public const byte USB_START_FADER_TOUCH_CALIBRATION = 84;
        public const byte USB_FADER_TOUCH_CALIBRATION_DONE = 85;
        public const byte USB_UPDATE_COMP_METER_POSITION = 91;
        public const byte USB_SET_COMP_METER_BACKLIGHT = 92;
        public const byte USB_CALIBRATE_COMP_METER_POSITION = 93;
        public const byte USB_CMD_ID_ACK = 99;
        public const byte USB_RGB_DISPLAY_GRAPHICS = 100;
        public const byte USB_SEND_16BIT_RGB_BMP_BLOCK = 101;
        public const byte USB_SEND_GRAPHICS_OBJECT_VALUES = 102;
        public const byte USB_SEND_MOUSE_CONTROL = 105;
        public const byte USB_SEND_KEYBOARD_CONTROL = 106;
        public const byte USB_SEND_SPCP_DATA = 107;
        public const byte USB_RECEIVE_SPCP_DATA = 108;

        // extended event packets
        public const int FaderPositionExtendedPacketLen = 4;
        /// <summary>
        /// Unlike the byte codes above, these four are int. The two lengths differ, 4 for fader
        /// position and 3 for fader touch, and the two type ids are 0 and 1.
        /// </summary>
        public const int FaderTouchExtendedPacketLen = 3;
        public const int FaderTypeId = 0;
        public const int AbsEncoderTypeId = 1;
    }
}
