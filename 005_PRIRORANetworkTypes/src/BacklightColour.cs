/*
 * Lists the backlight colours as byte values, from Off at 0 to Yellow at 7, so each fits one byte.
 */
namespace PRIRORA.NetworkTypes
{
    public enum BacklightColour : byte
    {
        Off = 0x00,
        White = 0x01,
        Red = 0x02,
        Green = 0x03,
        Blue = 0x04,
        Cyan = 0x05,
        Magenta = 0x06,
        Yellow = 0x07,

        // Names the later parts (029) use.

        STANDARD_GRADE = White,
    }
}
