using System.Diagnostics;

using PRIRORA.Severity;


namespace PRIRORA.DeviceManagement
{
	public abstract class BitfieldSegmentedMeterDriver
		:
		SegmentedMeterDriver
		
	{
		// The bitfield representing an overload
		private readonly ushort m_overloadIndex;
		// If the first LED in a segmented meter supports variable brightness or not
		private readonly double? m_assumedPreviousSegmentLevel;
		// If the last LED in a segmented meter supports variable brightness or not
		private readonly double? m_assumedNextSegmentLevel;
		// The default LED intensities when the assumed levels are used.
		private readonly double[] m_variableLedIntensities;

		// LED index which currently has variable brightness.
		private int? m_partialBrightnessSegmentNum = null;

		// This has to be implemented by the derived class since it has different
		// means to update the LED status.
		protected abstract void SendLevelBitfield(ushort levelBitfield);

		protected BitfieldSegmentedMeterDriver(double[] segmentLevels, bool reversedDisplay, double[] variableLedIntensities, double? assumedPreviousSegmentLevel = null, double? assumedNextSegmentLevel = null)
			:
			base(segmentLevels, reversedDisplay)
		{
			// The top segment's bit marks overload, e.g. 8 segments gives 0x80. Bitfields are
			// ushort, so more than 16 segments cannot be represented.
			m_overloadIndex = (ushort) (1 << (segmentLevels.Length - 1));
			m_variableLedIntensities = variableLedIntensities;
			m_assumedPreviousSegmentLevel = assumedPreviousSegmentLevel;
			m_assumedNextSegmentLevel = assumedNextSegmentLevel;
		}

		public override void SendLevel(double level)
		{
			SendLevelAsBitfield(level, null, null);
		}

		public override void SendLevel(double level, double peakLevel, bool overload)
		{
			SendLevelAsBitfield(level, peakLevel, overload);
		}

		public void SendLevelAsBitfield(double level, double? peakLevel, bool? overload)
		{
			// Segments below topSegmentNum are lit fully, e.g. topSegmentNum 3 gives 0b111.
			ushort topSegmentNum = LevelToSegmentNum(level, null);
			ushort levelBitfield = (ushort) ((1 << topSegmentNum) - 1);

			int? partialBrightnessSegmentNum;
			double partialSegmentBrightness;
			LevelToPartialSegmentBrightness(level, topSegmentNum, out partialBrightnessSegmentNum,
				out partialSegmentBrightness);

			// If we've lit a segment fully, remove it from the partial calc.
			ushort? partialSegmentBit =
				(partialBrightnessSegmentNum == null) ? null : (ushort?) (1 << (partialBrightnessSegmentNum - 1));

			// The peak adds a single lit segment. If it lands on the partial segment, that segment
			// goes full on and needs no brightness command.
			if (peakLevel != null)
			{
				int segLit = LevelToSegmentNum(peakLevel.Value, null) - 1;
				if (segLit >= 0)
				{
					ushort segLitBit = (ushort) (1 << segLit);
					levelBitfield |= segLitBit;
					if (partialSegmentBit == segLitBit)
						partialBrightnessSegmentNum = null;
				}
			}

			// Overload lights the top bit even when the level is lower, and also cancels a partial
			// brightness on that segment.
			if (overload != null && overload.Value)
			{
				levelBitfield |= m_overloadIndex;
				if (partialSegmentBit == m_overloadIndex)
					partialBrightnessSegmentNum = null;
			}

			// The inversion happens after peak and overload bits are merged, so in reversed meters
			// those bits end up cleared in the sent pattern.
			if (ReversedDisplay)
				levelBitfield = (ushort) ~levelBitfield;

			// The partial segment is forced on after inversion so its LED is lit for the
			// brightness command that follows.
			if (partialSegmentBit != null)
				levelBitfield |= partialSegmentBit.Value;

			// "Unset" the currently varying led.
			int? previousPartialSegmentNum;
			// The brightness is set before the bits are sent. A segment that stops being partial
			// is returned to full brightness only afterwards, as sending the bits restores on/off
			// status but not brightness.
			ApplyPartialSegmentBrightness(partialBrightnessSegmentNum, partialSegmentBrightness, out previousPartialSegmentNum);

			SendLevelBitfield(levelBitfield);

			// Statuses will have been resent by the bits, but not brightness values.
			if (previousPartialSegmentNum != null)
				ApplyFullSegmentBrightness(previousPartialSegmentNum.Value);
		}

		/// <summary>
		/// Called when SendLevelAsBitfield() finds an led enabled and, has variable brightness, and
		/// must be commanded directly.
		/// </summary>
		/// <param name="segmentNum"></param>
		/// <param name="segmentBrightness"></param>
		protected virtual void SetSegmentBrightness(int segmentNum, double segmentBrightness)
		{
		}

		/// <summary>
		/// Parse the requested segmentNum to variable state, to see if it varies.
		/// </summary>
		/// <param name="partialBrightnessSegmentNum"></param>
		/// <param name="partialSegmentBrightness"></param>
		/// <param name="previousPartialSegmentNum"></param>
		private void ApplyPartialSegmentBrightness(int? partialBrightnessSegmentNum, double partialSegmentBrightness, out int? previousPartialSegmentNum)
		{
			// The previous segment is reported only if it changed, so an unchanged partial segment
			// is not reset to full.
			previousPartialSegmentNum =
				(m_partialBrightnessSegmentNum == partialBrightnessSegmentNum) ? null : m_partialBrightnessSegmentNum;

			if (partialBrightnessSegmentNum != null)
				SetSegmentBrightness(partialBrightnessSegmentNum.Value, partialSegmentBrightness);

			m_partialBrightnessSegmentNum = partialBrightnessSegmentNum;
		}

		private void ApplyFullSegmentBrightness(int segmentNum)
		{
			SetSegmentBrightness(segmentNum, 1.0);
		}

		/// <summary>
		/// Finds the LED next to the top fully lit one and scales its brightness by how far the
		/// level lies between the two segment levels. A null intensity table disables this.
		/// </summary>
		private void LevelToPartialSegmentBrightness(double level, int segmentNum, out int? partialSegmentNum, out double partialSegmentBrightness)
		{
			partialSegmentNum = null;
			partialSegmentBrightness = 0;

			if (m_variableLedIntensities == null)
				return;

			// Looking for the led that is in transition ... segmentNum is the one which is not lit wholly.
			int ledIndex0 = ReversedDisplay ? segmentNum + 1 : segmentNum;	// 0 based, correct to get neighbour index.
			int ledIndex1 = ReversedDisplay ? ledIndex0 - 1 : ledIndex0 + 1;
			// ledIndex1 is 1-based, and a neighbour outside 1..Length means there is no LED to
			// dim.
			if (ledIndex1 <= 0 || ledIndex1 > SegmentLevels.Length)
				return;	// No second led.
			double level1 = SegmentLevels[ledIndex1 - 1];
			double? level0;
			// Index 0 or Length+1 falls outside the array, so the configured assumed level stands
			// in. A null assumed level means no partial brightness at that end.
			if (ledIndex0 <= 0)
				level0 = m_assumedPreviousSegmentLevel;
			else if (ledIndex0 > SegmentLevels.Length)
				level0 = m_assumedNextSegmentLevel;
			else
				level0 = SegmentLevels[ledIndex0 - 1];
			if (level0 == null)
				return;	// One of the leds configured to be 'zero' ... assume they are not variable led.
			partialSegmentNum = ledIndex1;

			// Set the brightness. The levels may not be equal (eg due to audio parameterisation setting the top
			// segment level). So 'floor' the level ratio rather than 'round()' it.
			int index = (int) (System.Math.Abs((level - level0.Value)/(level1 - level0.Value))*(m_variableLedIntensities.Length + 1) + 1e-5) - 1;
			// A level in the first step leaves the LED dark (brightness 0), not dimmed.
			if (index < 0)
			{
				partialSegmentBrightness = 0;
				return;
			}
			if (index < m_variableLedIntensities.Length)
			{
				partialSegmentBrightness = m_variableLedIntensities[index];
				return;
			}
			// A ratio at or beyond the last step gives full brightness.
			partialSegmentBrightness = 1.0;	// 100%
		}

		/// <summary>
		/// Lights the lowest round(fraction × count) segments, e.g. 0.5 of 7 gives 4. Reversal is
		/// not applied here.
		/// </summary>
		public override void DisplayTestModeFraction(double fractionLit)
		{
			if (fractionLit < 0 || fractionLit > 1.0)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "SegmentedMeterDriver.DisplayTestLeds() requested to display invalid fraction {0} of LEDs.", fractionLit);
				return;
			}

			int numSegs = (int)System.Math.Round(fractionLit * base.SegmentLevels.Length);
			SendLevelBitfield((ushort)((1 << numSegs) - 1));
			int? partialSegment = m_partialBrightnessSegmentNum;
			// Any LED left dimmed by metering is restored to full so the test pattern shows
			// evenly.
			if (partialSegment != null)
				ApplyFullSegmentBrightness(partialSegment.Value);
		}

	}
}
