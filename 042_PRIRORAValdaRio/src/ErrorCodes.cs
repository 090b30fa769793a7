/*
 * Central table of numeric error codes for this library, held as ushort constants so they can be
 * compared or sent as 16-bit values.
 */
namespace PRIRORA.ValdaRio
{
    /// <summary>
    /// Values run from 404 to 420 but are not contiguous (414, 415 and 419 have no constant here),
    /// so code must match against these names rather than a numeric range.
    /// </summary>
    public static class ErrorCodes
    {
        public const ushort ERROR_CODE_INVALID_USB_COMMAND = 404;
        public const ushort ERROR_CODE_INVALID_RGB_LED_NUMBER = 405;
        public const ushort ERROR_CODE_INVALID_MONO_LED_NUMBER = 406;
        public const ushort ERROR_CODE_INVALID_DISPLAY_NUMBER = 407;
        public const ushort ERROR_CODE_INVALID_FADER_NUMBER = 408;
        public const ushort ERROR_CODE_INVALID_PAGE_NUMBER = 409;
        public const ushort ERROR_CODE_CANNOT_OPEN_FLASH_DEVICE = 410;
        public const ushort ERROR_CODE_CANNOT_GET_FLASH_INFO = 411;
        public const ushort ERROR_CODE_PROGRAM_ERROR = 412;
        public const ushort ERROR_CODE_USB_RX_PACKET_ERROR = 413;
        public const ushort ERROR_CODE_CONNECTION_ERROR = 416;
        public const ushort ERROR_CODE_INVALID_RGB_TYPE = 417;
        public const ushort ERROR_CODE_INVALID_RESISTANCE_SATURATION = 418;
        public const ushort ERROR_CODE_GRAPHICS_ERROR = 420;
    }
}
