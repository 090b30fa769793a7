/*
 * Drives one seven-segment digit plus its decimal point, made of eight TileLeds, by switching each
 * LED on or off. A static table maps the supported characters to the segments they light.
 * DisplayValue shows a character and optional decimal point, IlluminateNMonoleds lights a count of
 * segments as a bar, and TurnDisplayOff blanks every LED. The constructor sets each LED's main
 * brightness once, and later calls change only on/off status.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.IO.SegmentedDisplay
{
	public class SegmentedDigit
	{
		public enum Segment
		{
			Top,
			LeftTop,
			RightTop,
			Middle,
			LeftBottom,
			RightBottom,
			Bottom,
			DecimalPoint
		}

		/// <summary>
		/// Shared empty set returned for any character not in the table, so unsupported characters
		/// show a blank digit instead of throwing.
		/// </summary>
		private static HashSet<Segment> s_unsupportedCharacter = new HashSet<Segment>();


		/// <summary>
		/// Keys are case-sensitive: only uppercase 'L' and 'S' exist, so 'l' or 's' display blank.
		/// 'S' lights the same segments as '5'.
		/// </summary>
		private static Dictionary<char, HashSet<Segment>> s_supportedCharacters =
			new Dictionary<char, HashSet<Segment>>
			{
				{
					' ',
					new HashSet<Segment>()
				},
				{
					'-',
					new HashSet<Segment>
					{
						Segment.Middle
					}
				},
				{
					'0',
					new HashSet<Segment>
					{
						Segment.Top,
						Segment.LeftTop,
						Segment.RightTop,
						Segment.LeftBottom,
						Segment.RightBottom,
						Segment.Bottom
					}
				},
				{
					'1',
					new HashSet<Segment>
					{
						Segment.RightTop,
						Segment.RightBottom
					}
				},
				{
					'2',
					new HashSet<Segment>
					{
						Segment.Top,
						Segment.RightTop,
						Segment.Middle,
						Segment.LeftBottom,
						Segment.Bottom
					}
				},
				{
					'3',
					new HashSet<Segment>
					{
						Segment.Top,
						Segment.RightTop,
						Segment.Middle,
						Segment.RightBottom,
						Segment.Bottom
					}
				},
				{
					'4',
					new HashSet<Segment>
					{
						Segment.LeftTop,
						Segment.RightTop,
						Segment.Middle,
						Segment.RightBottom
					}
				},
				{
					'5',
					new HashSet<Segment>
					{
						Segment.Top,
						Segment.LeftTop,
						Segment.Middle,
						Segment.RightBottom,
						Segment.Bottom
					}
				},
				{
					'6',
					new HashSet<Segment>
					{
						Segment.Top,
						Segment.LeftTop,
						Segment.Middle,
						Segment.LeftBottom,
						Segment.RightBottom,
						Segment.Bottom
					}
				},
				{
					'7',
					new HashSet<Segment>
					{
						Segment.Top,
						Segment.RightTop,
						Segment.RightBottom
					}
				},
				{
					'8',
					new HashSet<Segment>
					{
						Segment.Top,
						Segment.LeftTop,
						Segment.RightTop,
						Segment.Middle,
						Segment.LeftBottom,
						Segment.RightBottom,
						Segment.Bottom
					}
				},
				{
					'9',
					new HashSet<Segment>
					{
						Segment.Top,
						Segment.LeftTop,
						Segment.RightTop,
						Segment.Middle,
						Segment.RightBottom,
						Segment.Bottom
					}
				},
				{
					'L',
					new HashSet<Segment>
					{
						Segment.LeftTop,
						Segment.LeftBottom,
						Segment.Bottom
					}
				},
				{
					'S',
					new HashSet<Segment>
					{
						Segment.Top,
						Segment.LeftTop,
						Segment.Middle,
						Segment.RightBottom,
						Segment.Bottom
					}
				}
			};


		/// <summary>
		/// Once constructed this holds exactly one entry per Segment value. IlluminateNMonoleds
		/// walks it in its enumeration order.
		/// </summary>
		private readonly Dictionary<Segment, TileLed> m_monoledSegments = new Dictionary<Segment, TileLed>();

		public SegmentedDigit(TileLed top, TileLed rightTop, TileLed rightBottom, TileLed bottom, TileLed leftBottom,
							  TileLed leftTop, TileLed middle, TileLed decimalPoint, double ledBrightnessPercentage = 100.0)
		{
			// Segments are added clockwise around the outer ring from the top, then the middle,
			// then the decimal point.
			m_monoledSegments[Segment.Top] = top;
			m_monoledSegments[Segment.RightTop] = rightTop;
			m_monoledSegments[Segment.RightBottom] = rightBottom;
			m_monoledSegments[Segment.Bottom] = bottom;
			m_monoledSegments[Segment.LeftBottom] = leftBottom;
			m_monoledSegments[Segment.LeftTop] = leftTop;
			m_monoledSegments[Segment.Middle] = middle;
			m_monoledSegments[Segment.DecimalPoint] = decimalPoint;
			foreach (TileLed curTileLed in m_monoledSegments.Values)
			{
				// Brightness is set only here, defaulting to 100%.
				curTileLed.MainBrightnessPercentage = ledBrightnessPercentage;
			}
		}

		public int GetNumberOfSegments()
		{
			// Always 8, since the constructor assigns every Segment key.
			return m_monoledSegments.Count;
		}

		private HashSet<Segment> GetLitSegmentsForChar(char character)
		{
			if (s_supportedCharacters.TryGetValue(character, out HashSet<Segment> segmentsToLight))
				return segmentsToLight;

			return s_unsupportedCharacter;
		}

		internal void DisplayValue(char character, bool decimalPoint)
		{
			HashSet<Segment> segmentsToLight = GetLitSegmentsForChar(character);
			foreach (KeyValuePair<Segment, TileLed> keyValuePair in m_monoledSegments)
			{
				TileLed led = keyValuePair.Value;
				// The decimal point is lit only by the flag, because no table entry includes
				// DecimalPoint. For example, '7' with true lights Top, RightTop, RightBottom and
				// DecimalPoint; the other four go Off.
				if ((keyValuePair.Key == Segment.DecimalPoint & decimalPoint) || segmentsToLight.Contains(keyValuePair.Key)) // Bitwise since need to test both
				{
					led.LedStatus = LedStatus.On;
				}
				else
				{
					led.LedStatus = LedStatus.Off;
				}
			}
		}

		/// <summary>
		/// Acts as a bar: with 3, the first three entries in enumeration order turn On and the
		/// remaining five Off. Zero or negative turns all off, and 8 or more turns all on.
		/// </summary>
		internal void IlluminateNMonoleds(int numSegmentsToIlluminate)
		{
			for (int index = 0; index < m_monoledSegments.Count; index++)
			{
				var keyValuePair = m_monoledSegments.ElementAt(index);
				TileLed led = keyValuePair.Value;
				led.LedStatus = index < numSegmentsToIlluminate ? LedStatus.On : LedStatus.Off;
			}
		}

		internal void TurnDisplayOff()
		{
			foreach (TileLed curMonoLed in m_monoledSegments.Values)
			{
				curMonoLed.LedStatus = LedStatus.Off;
			}
		}
	}
}
