using System.IO;
// for backwards compatibility with old namespaces

namespace PRIRORA.SimpleControlProtocol.DspParameterMessages
{
	/// <summary>
	/// Class to hold all the information needed for the host comms to update a bool parameter
	/// </summary>
	public class UpdateBoolParameterDspMessage : ParameterDspMessage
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
		/// <param name="value">bool value</param>
		public UpdateBoolParameterDspMessage(ushort parameterNumber, ushort parameterIndex, bool value)
			: base(DspMessages.DspMessageCodes.PARAM_UPDATE_BOOL, parameterNumber, parameterIndex)
		{
			// Stored only to be written by FillMessageBuffer.
			m_value = value;
		}

		//-------------------------------------------------
		// Internal data store - corresponds to the command data sent to/from the DSP
		//-------------------------------------------------

		//.............................................................................
		/// <summary>
		/// Stores the bool parameter value
		/// </summary>
		private readonly bool m_value;

		protected override int GetMessageSize(int sizeSoFar)
		{
			// sizeof(bool) is 1, matching the single byte BinaryWriter writes for a bool.
			return base.GetMessageSize(sizeSoFar + sizeof(bool));
		}

		protected override void FillMessageBuffer(BinaryWriter binaryWriter)
		{
			base.FillMessageBuffer(binaryWriter);
			// Written after number and index; the value must stay last so the DSP reads it at the
			// right offset.
			binaryWriter.Write(m_value);
		}
	}
}
