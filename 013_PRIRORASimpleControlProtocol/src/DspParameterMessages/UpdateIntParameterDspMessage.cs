using System.IO;
using PRIRORA.SimpleControlProtocol.DspMessages;
using PRIRORA.UtilsLib;
// for backwards compatibility with old namespaces

namespace PRIRORA.SimpleControlProtocol.DspParameterMessages
{
	/// <summary>
	/// Class to hold all the information needed for the host comms to update a int parameter
	/// </summary>
	public class UpdateIntParameterDspMessage : ParameterDspMessage
	{
		//-------------------------------------------------
		// Constructors
		//-------------------------------------------------

		//.............................................................................
		/// <summary>Initialize class as new Update Int Parameter Message
		/// </summary>
		/// <param name="parameterNumber">The parameter number.</param>
		/// <param name="parameterIndex">Index of the parameter.</param>
		/// <param name="intValue">Int value</param>
		public UpdateIntParameterDspMessage(ushort parameterNumber, ushort parameterIndex, int intValue) : base(DspMessageCodes.PARAM_UPDATE_INT, parameterNumber, parameterIndex)
		{
			// Written as a four-byte int after number and index.
			m_intParameterValue = intValue;
		}

		//-------------------------------------------------
		// Message data member
		//-------------------------------------------------

		//.............................................................................
		/// <summary>
		/// Stores the int parameter value
		/// </summary>
		private readonly int m_intParameterValue;

		protected override int GetMessageSize(int sizeSoFar)
		{
			// Size and write must grow together, or the buffer length will not match what is
			// written.
			return base.GetMessageSize(sizeSoFar + sizeof(int));
		}

		protected override void FillMessageBuffer(BinaryWriter binaryWriter)
		{
			base.FillMessageBuffer(binaryWriter);
			binaryWriter.Write(m_intParameterValue);
		}
	}
}
