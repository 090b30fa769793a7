/*
 * Enumerates speaker channel layouts. Each value carries a Description label, and some also carry
 * HasSideSpeakers or HasTopSpeakers attributes.
 */
using System.ComponentModel;

namespace PRIRORA.DisplayUtils
{
	public enum ChannelModes
	{
		/// <summary>
		/// None has an empty Description, so a label read from that attribute is blank.
		/// </summary>
		[Description("")]
		None,
		[Description("Mono")]
		Mono,
		[Description("Stereo")]
		Stereo,
		[Description("LCR")]
		LCR,
		[Description("4.0")]
		FourNought,
		[Description("5.1")]
		FiveOne,
		/// <summary>
		/// SevenOne is the only layout marked with side speakers but not top speakers.
		/// </summary>
		[Description("7.1"),HasSideSpeakers(true)]
		SevenOne,
		[Description("5.1.2"), HasTopSpeakers(true)]
		FiveOneTwo,
		[Description("5.1.4"), HasTopSpeakers(true)]
		FiveOneFour,
		[Description("7.1.2"), HasSideSpeakers(true), HasTopSpeakers(true)]
		SevenOneTwo,
		[Description("7.1.4"), HasSideSpeakers(true), HasTopSpeakers(true)]
		SevenOneFour,
		[Description("4.0.4"), HasTopSpeakers(true)]
		FourZeroFour,
		/// <summary>
		/// None of the Wide layouts carries a speaker-group attribute.
		/// </summary>
		[Description("4-Wide")]
		FourWide,
		[Description("8-Wide")]
		EightWide,
		[Description("12-Wide")]
		TwelveWide,
		[Description("16-Wide")]
		SixteenWide,
		[Description("24-Wide")]
		TwentyfourWide,
		[Description("32-Wide")]
		ThirtyTwoWide
	}
}
