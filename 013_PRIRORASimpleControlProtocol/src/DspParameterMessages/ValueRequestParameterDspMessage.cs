using PRIRORA.SimpleControlProtocol.DspMessages;

namespace PRIRORA.SimpleControlProtocol.DspParameterMessages
{
	/// <summary>
	/// Class to hold all the information needed for requesting the value of a parameter
	/// </summary>
	public class ValueRequestParameterDspMessage : ParameterDspMessage
	{
		//-------------------------------------------------
		// Constructors
		//-------------------------------------------------

		//.............................................................................
		/// <summary> Class to hold all the information needed for retrieving the value of a parameter
		/// </summary>
		/// <param name="parameterNumber">The parameter number.</param>
		/// <param name="parameterIndex">Index of the parameter.</param>
		public ValueRequestParameterDspMessage(ushort parameterNumber, ushort parameterIndex) : base(DspMessageCodes.PARAM_VALUE_REQUEST, parameterNumber, parameterIndex)
		{
		}
	}
}
