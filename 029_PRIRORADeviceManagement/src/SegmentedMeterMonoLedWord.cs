/*
 * Shows a segmented meter through one word of LED bits, so each level update or TurnOff replaces
 * all segments in a single write.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement
{
	public sealed class SegmentedMeterMonoLedWord : BitfieldSegmentedMeterDriver
	{
		private readonly MonoLedWord m_monoLedWord;

		/// <summary>
		/// Passing null variable intensities makes the base skip partial-segment brightness, so
		/// segments are only on or off.
		/// </summary>
		public SegmentedMeterMonoLedWord(double[] segmentLevels, bool reversedDisplay, MonoLedWord monoLedWord)
			:
			base(segmentLevels, reversedDisplay, null)
		{
			m_monoLedWord = monoLedWord;
		}

		public override void TurnOff()
		{
			m_monoLedWord.Word = 0;
		}

		protected override void SendLevelBitfield(ushort levelBitfield)
		{
			m_monoLedWord.Word = levelBitfield;
		}
	}
}
