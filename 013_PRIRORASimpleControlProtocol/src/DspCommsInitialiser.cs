using System.Runtime.CompilerServices;
using PRIRORA.SimpleControlProtocol.DspParameterMessages;

namespace PRIRORA.SimpleControlProtocol
{
	/// <summary>
	/// Static class containing the static Initialise function to force the init of static DSP messages on startup
	/// </summary>
	public static class DspCommsInitialiser
	{
		/// <summary>
		/// Static constructor - this is automatically called on first touch of the static class
		/// </summary>
		static DspCommsInitialiser()
		{
			//Messages must be initialised BEFORE any connections are started

			// Parameters messages
			ValueBoolParameterDspMessage.Initialise();
			// Each Initialise call touches that message class so its static constructor runs and
			// registers its creator with the factory; a class left out here has no creator for
			// incoming messages of its code.
			ValueLinearGainParameterDspMessage.Initialise();
			ValueIntParameterDspMessage.Initialise();
			ValueSelectionParameterDspMessage.Initialise();

			// Metering messages
			DspMessages.MeterValueTableDspMessage.Initialise();

			// Misc messages
			DspMessages.ProtocolVersionInformationDspMessage.Initialise();
			DspMessages.DspVersionInformationDspMessage.Initialise();
		}

		/// <summary>
		/// Empty on purpose: calling it touches this class, which runs the static constructor once;
		/// later calls do nothing.
		/// </summary>
		public static void Initialise()
		{
			//Static cctor is called upon first touch, exposed function is required to call this.
		}
	}
}
