using System.IO;
using PRIRORA.UtilsLib;


// for backwards compatibility with old namespaces

namespace PRIRORA.SimpleControlProtocol.DspParameterMessages
{
	/// <summary>
	/// Class to hold all the information needed for the host comms to update a linear gain parameter
	/// </summary>
	public class UpdateLinearGainParameterDspMessage : ParameterDspMessage
	{
		//-------------------------------------------------
		// Constructors
		//-------------------------------------------------

		//.............................................................................
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parameterNumber">The parameter number.</param>
		/// <param name="parameterIndex">Index of the parameter.</param>
		/// <param name="linearGain">Linear gain value</param>
		public UpdateLinearGainParameterDspMessage(ushort parameterNumber, ushort parameterIndex, double linearGain) :
			base(DspMessages.DspMessageCodes.PARAM_UPDATE_LINEAR_GAIN, parameterNumber, parameterIndex)
		{
			// Converted once here, so the message only holds the Q-format uint that goes on the
			// wire.
			m_linearGainParameterValue = linearGain.ToQFormatUint(25);
		}

		//-------------------------------------------------
		// Internal data store - corresponds to the command data sent to/from the DSP
		//-------------------------------------------------

		//.............................................................................
		/// <summary>
		/// Stores the linear gain parameter value
		/// </summary>
		private readonly uint m_linearGainParameterValue;

		protected override int GetMessageSize(int sizeSoFar)
		{
			// Four bytes for the Q-format word.
			return base.GetMessageSize(sizeSoFar + sizeof(uint));
		}

		protected override void FillMessageBuffer(BinaryWriter binaryWriter)
		{
			base.FillMessageBuffer(binaryWriter);
			// Written after number and index, in the order the DSP expects.
			binaryWriter.Write(m_linearGainParameterValue);
		}
	}
}
