/*
 * Shows a segmented meter on a list of tile LEDs, one LED per segment, with bit 0 of the level
 * bitfield driving the first LED. Colours come from ordered level breaks, or from a forced test
 * colour that overrides them. The base class sets the brightness of the segment that is partly lit
 * through SetSegmentBrightness. The RGB and mono variants differ only in LED type, and only the
 * mono one can pass variable intensities.
 */
using System.Collections.Generic;

using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement
{
	public abstract class SegmentedMeterTileLed<T>
		:
		BitfieldSegmentedMeterDriver
		where T : TileLed
	{
		/// <summary>
		/// Colour of the segments below the first break.
		/// </summary>
		private const LedColourType MeterBaseColour = LedColourType.Red;
		private readonly List<T> m_tileLeds;
		private List<System.Tuple<double, LedColourType>> m_colourBreaks;
		/// <summary>
		/// Off means no forced colour; any other value overrides the breaks.
		/// </summary>
		private LedColourType m_forcedColour;

		protected SegmentedMeterTileLed(double[] segmentLevels, List<T> tileLeds, bool reversedDisplay, double[] variableLedIntensities, double? assumedPreviousSegmentLevel = null, double? assumedNextSegmentLevel = null)
			:
			base(segmentLevels, reversedDisplay, variableLedIntensities, assumedPreviousSegmentLevel, assumedNextSegmentLevel)
		{
			// Segment numbers index this list directly, so the two lengths must match.
			PriroraAssert.Assert(segmentLevels.Length == tileLeds.Count, "Segments and LED list differ in length.");

			m_tileLeds = tileLeds;

			foreach (T monoLed in m_tileLeds)
				monoLed.LedStatus = LedStatus.Off;
			ApplyLedColours();
		}
	
		public void SetColourBreaks(List<System.Tuple<double, LedColourType>> colourBreaks)
		{
			m_colourBreaks = colourBreaks;
			ApplyLedColours();
		}

		private void ApplyLedColours()
		{
			if (m_forcedColour != LedColourType.Off)
			{
				foreach (T led in m_tileLeds)
					led.MainColour = m_forcedColour;
				return;
			}
			

			LedColourType colour = MeterBaseColour;
			int segNumFrom = 1;

			if (m_colourBreaks != null)
			{
				// Breaks are used in list order. Each one colours the segments from the previous
				// boundary up to, but not including, its own segment; for example, with 6 LEDs and
				// one Yellow break at segment 4, segments 1 to 3 are Red and 4 to 6 are Yellow. A
				// break that maps below the current boundary colours nothing.
				foreach (var colourBreak in m_colourBreaks)
				{
					// Find the segment at which the colour changes
					ushort segNumTo = LevelToSegmentNum(colourBreak.Item1, false);

					// Set this range to previous colour.
					for (int segNum = segNumFrom; segNum < segNumTo; ++segNum)
						m_tileLeds[segNum - 1].MainColour = colour;
	
					// And adopt new colour
					colour = colourBreak.Item2;

					segNumFrom = segNumTo;
				}
			}

			// Set the remaining leds to the last used colour.
			for (int segNum = segNumFrom; segNum <= m_tileLeds.Count; ++segNum)
				m_tileLeds[segNum - 1].MainColour = colour;
		}

		public override void TurnOff()
		{
			foreach (T monoLed in m_tileLeds)
				monoLed.LedStatus = LedStatus.Off;
		}

		/// <summary>
		/// Sets every LED at once; a later SetSegmentBrightness call overwrites the partly lit one.
		/// </summary>
		public void SetMeterBrightnessPercentage(float percentage)
		{
			foreach (T monoLed in m_tileLeds)
				monoLed.MainBrightnessPercentage = percentage;
		}

		public override void DisplayTestColour(LedColourType ledColour)
		{
			// Skipping an unchanged colour avoids recolouring; passing Off brings back the break
			// colours.
			if (m_forcedColour == ledColour)
				return;

			m_forcedColour = ledColour;
			ApplyLedColours();
		}

		protected override void SendLevelBitfield(ushort levelBitfield)
		{
			// Takes one bit per LED from the lowest bit upward. A list longer than 16 LEDs leaves
			// the extra ones Off, because the word has shifted to zero by then.
			foreach (T mono in m_tileLeds)
			{
				mono.LedStatus = ((levelBitfield & 1) == 0) ? LedStatus.Off : LedStatus.On;
				levelBitfield >>= 1;
			}
		}

		protected override void SetSegmentBrightness(int segmentNum, double segmentBrightness)
		{
			// Segment numbers are 1-based; anything outside the list is ignored.
			if (segmentNum <= 0 || segmentNum > m_tileLeds.Count)
				return;

			T led = m_tileLeds[segmentNum - 1];
			// A brightness of 0.6 gives 60% on a variable LED, but 0% on one that only switches
			// fully on at 1.0.
			double brightness = led.SupportsVariableBrightness
				? segmentBrightness*100.0
				: ((segmentBrightness < 1.0) ? 0.0 : 100.0);
			led.MainBrightnessPercentage = (float) brightness;
		}

	}

	public sealed class SegmentedMeterRgbLed : SegmentedMeterTileLed<RgbLed>
	{
		public SegmentedMeterRgbLed(double[] segmentLevels, List<RgbLed> rgbLeds, bool reversedDisplay = false)
			:
			base(segmentLevels, rgbLeds, reversedDisplay, null)
		{				
		}
		
	}

	public sealed class SegmentedMeterMonoLed : SegmentedMeterTileLed<MonoLed>
	{
		public SegmentedMeterMonoLed(double[] segmentLevels, List<MonoLed> monoLeds, bool reversedDisplay = false, double[] variableLedIntensities = null, double? assumedPreviousSegmentLevel = null, double? assumedNextSegmentLevel = null)
			:
		base(segmentLevels, monoLeds, reversedDisplay, variableLedIntensities, assumedPreviousSegmentLevel, assumedNextSegmentLevel)
		{			
		}
	}
}
