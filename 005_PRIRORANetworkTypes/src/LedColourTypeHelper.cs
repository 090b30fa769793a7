/*
 * Converts an LED colour enum into a 16-bit RGB565 word by looking it up in a fixed static
 * dictionary.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.NetworkTypes
{
	public static class LedColourTypeHelper
	{
		public static UInt16 ToRgb565(this LedColourType ledColour)
		{
			// Uses the dictionary indexer, so any LedColourType without an entry, such as an
			// integer cast to the enum, throws KeyNotFoundException instead of returning a
			// default.
			return s_rgb565Colours[ledColour];
		}

		#region Private:

		/// <summary>
		/// Each enum member that needs a colour must have a row here; the table is read-only after
		/// type initialisation.
		/// </summary>
		static readonly Dictionary<LedColourType, UInt16> s_rgb565Colours = new Dictionary<LedColourType, ushort>
		{
			{ LedColourType.None,			0x0000 },
			{ LedColourType.White,			0xFFFF },
			{ LedColourType.Red,			0xF800 },
			{ LedColourType.Green,			0x07E0 },
			{ LedColourType.Blue,			0x001F },
			{ LedColourType.Cyan,			0x6FFF },
			{ LedColourType.Magenta,		0xF39E },
			{ LedColourType.Yellow,		0xF7C2 },
			{ LedColourType.Orange,		0xF4EA },
			{ LedColourType.Purple,		0xAB3E },
			{ LedColourType.Lime,			0x9FD9 },
			{ LedColourType.Pink,			0xFC58 },
			{ LedColourType.SkyBlue,		0x9CFF },
			{ LedColourType.Black,			0x0000 },
		};

		#endregion
	}
}
