/*
 * Turns colour enums into the 16-bit values a tile uses for RGB LEDs. Rgb keeps three channel
 * bytes and recomputes its packed value whenever a channel is set. RgbLedColours maps
 * LedColourType and BacklightColour to Rgb instances held in static tables, indexed by the enum's
 * numeric value.
 */
using System.Diagnostics;

using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.IO.Leds
{
    public class Rgb
    {
        /// <summary>
        /// Equals the packed value of an all-zero colour, since the top nibble is always set.
        /// </summary>
        public const ushort Off = 0xF000;

        public Rgb(byte red, byte green, byte blue)
        {
            m_red = red;
            m_green = green;
            m_blue = blue;

            SetBitValue();
        }

        private byte m_red;

        public byte Red
        {
            get => m_red;
            set
            {
                m_red = value;
                SetBitValue();
            }
        }

        private byte m_green;

        public byte Green
        {
            get => m_green;
            set
            {
                m_green = value;
                SetBitValue();
            }
        }

        private byte m_blue;

        public byte Blue
        {
            get => m_blue;
            set
            {
                m_blue = value;
                SetBitValue();
            }
        }

        private void SetBitValue()
        {
            // Keeps only the low 4 bits of each channel: blue in bits 8–11, green in 4–7, red in
            // 0–3, with the top nibble fixed at 0xF. For example, (15,3,0) gives 0xF03F. A channel
            // of 16 packs the same as 0.
            m_bitValue = unchecked((ushort)(0xF000 | ((m_blue & 0x0F) << 8) | ((m_green & 0x0F) << 4) | (m_red & 0x0F)));
        }

        private ushort m_bitValue;

        public ushort GetBitValue()
        {
            return m_bitValue;
        }
    }

    public static class RgbLedColours
    {
        /// <summary>
        /// The index is the enum's numeric value, so table order must follow the enum declaration
        /// order. A value past the table's end throws IndexOutOfRangeException.
        /// </summary>
        public static Rgb ToTileRgb(this LedColourType colour) => s_colours[(byte)colour];

        public static Rgb ToTileDimRgb(this LedColourType colour) => s_dimColours[(byte)colour];

        public static Rgb ToTileRgb(this BacklightColour backlightColour) => s_backlightColours[(int)backlightColour];

        private static readonly Rgb[] s_colours =
        {
            new Rgb(0, 0, 0), new Rgb(15, 15, 15), new Rgb(15, 0, 0), new Rgb(0, 15, 0), new Rgb(0, 0, 15),
            new Rgb(0, 15, 15), new Rgb(15, 0, 15),
            new Rgb(15, 14, 0), // Yellow
            new Rgb(15, 3, 0),  // Orange
            new Rgb(3, 0, 15),  // Purple
            new Rgb(4, 15, 1),  // Lime
            new Rgb(15, 2, 4),  // Pink
            new Rgb(2, 3, 15),  // Lavender
            new Rgb(0, 0, 0)    // Black *for both DarkGreen and Off*
        };

        /// <summary>
        /// Follows the same order as s_colours, with the last entry again black for both DarkGreen
        /// and Off.
        /// </summary>
        private static readonly Rgb[] s_dimColours =
        {
            new Rgb(0, 0, 0), new Rgb(5, 5, 5), new Rgb(5, 0, 0), new Rgb(0, 5, 0), new Rgb(0, 0, 5),
            new Rgb(0, 5, 5), new Rgb(5, 0, 5), new Rgb(5, 5, 0), new Rgb(5, 1, 0), new Rgb(1, 0, 5),
            new Rgb(1, 5, 0), new Rgb(5, 1, 1), new Rgb(1, 1, 5),
            new Rgb(0, 0, 0)    // Black *for both DarkGreen and Off*
        };

        /// <summary>
        /// Indexed by BacklightColour; every channel is either 0 or 1, far below the full-colour
        /// tables.
        /// </summary>
        private static readonly Rgb[] s_backlightColours =
        {
            new Rgb(0, 0, 0),
            new Rgb(1, 1, 1),
            new Rgb(1, 0, 0),
            new Rgb(0, 1, 0),
            new Rgb(0, 0, 1),
            new Rgb(0, 1, 1),
            new Rgb(1, 0, 1),
            new Rgb(1, 1, 0)
        };

        /// <summary>
        /// The Conditional attribute drops calls in builds without DEBUG. The check requires each
        /// colour table to hold exactly one entry per defined LedColourType.
        /// </summary>
        [Conditional("DEBUG")]
        private static void ObjectInvariant()
        {
            Debug.Assert(s_colours.Length == (byte)LedColourType.NumDefined);
            Debug.Assert(s_dimColours.Length == (byte)LedColourType.NumDefined);
        }
    }
}
