using System.ComponentModel;

namespace PRIRORA.DisplayUtils
{
	/// <summary>
	/// Settings of the EffectCategory property of the EffectInfo are represented
	/// by an array of these fields
	/// </summary>
	public enum EffectCategory { Delay, Dynamics, EQ, Modulation, Reverb, Other, Tools, 
		/// <summary>
		/// Members from here on follow the broad categories, so inserting before them shifts their
		/// numeric values.
		/// </summary>
		[Description("Echo Delay")]EchoDelay, 
		[Description("Multi-Tap Delay")]MultiTapDelay, 
		Compressor, 
		[Description("Dynamic EQ")]DynamicEQ, 
		[Description("G-Flex EQ")]GFlexEQ,
		[Description("Parametric EQ")]ParametricEQ,
		Chorus, 
		Flanger,
		[Description("ER Reverb")]ErReverb,
		[Description("Guitar Amp")]GuitarAmp,
		[Description("Basic Delay")]BasicDelay
	}
}
