using System.IO;
using PRIRORA.SimpleControlProtocol.DspMessages;
// for backwards compatibility with old namespaces

namespace PRIRORA.SimpleControlProtocol.DspParameterMessages
{
	/// <summary>
	/// Class to hold all the information needed for the host comms to update a ushort parameter
	/// </summary>
	public class UpdateSelectionParameterDspMessage : ParameterDspMessage
	{
		//-------------------------------------------------
		// Constructors
		//-------------------------------------------------

		//.............................................................................
		/// <summary>Initialize class as new Update Selection Parameter Message
		/// </summary>
		/// <param name="parameterNumber">The parameter number.</param>
		/// <param name="parameterIndex">Index of the parameter.</param>
		/// <param name="selection">Selection value</param>
		public UpdateSelectionParameterDspMessage(ushort parameterNumber, ushort parameterIndex, ushort selection) : base(DspMessageCodes.PARAM_UPDATE_SELECTION, parameterNumber, parameterIndex)
		{
			// Two-byte selection written last.
			m_selection = selection;
		}

		//-------------------------------------------------
		// Internal data store - corresponds to the command data sent to/from the DSP
		//-------------------------------------------------

		//.............................................................................
		/// <summary>
		/// Stores the ushort parameter value
		/// </summary>
		private readonly ushort m_selection;

		protected override int GetMessageSize(int sizeSoFar)
		{
			// sizeof(ushort) is 2, matching the single Write of m_selection.
			return base.GetMessageSize(sizeSoFar + sizeof(ushort));
		}

		protected override void FillMessageBuffer(BinaryWriter binaryWriter)
		{
			base.FillMessageBuffer(binaryWriter);
			binaryWriter.Write(m_selection);
		}
	}
}
