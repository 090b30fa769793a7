using System.Diagnostics;
using PRIRORA.SimpleControlProtocol.DspMessages;
using PRIRORA.Severity;

namespace PRIRORA.SimpleControlProtocol.DspParameterMessages
{
	/// <summary>
	/// Class to hold all the information for providing a selection parameter
	/// </summary>
	public class ValueSelectionParameterDspMessage : ParameterDspMessage
	{
		//-------------------------------------------------
		// Constants
		//-------------------------------------------------
		private const DspMessageCodes MessageCode = DspMessageCodes.PARAM_VALUE_SELECTION;

		//-------------------------------------------------
		// Properties with backing store
		//-------------------------------------------------

		//.............................................................................
		/// <summary>
		/// Gets the ushort selection.
		/// </summary>
		/// <value>The selection.</value>
		public ushort Selection { get; }

		//-------------------------------------------------
		// Static constructors
		//-------------------------------------------------

		//.............................................................................
		private static readonly SeverityTraceSource s_trace;

		/// <summary>
		/// Gets a value indicating whether [input valid].
		/// </summary>
		/// <value><c>true</c> if [input valid]; otherwise, <c>false</c>.</value>
		public bool InputValid { get; }

		//.............................................................................
		/// <summary>
		/// Gets a value indicating whether [output valid].
		/// </summary>
		/// <value><c>true</c> if [output valid]; otherwise, <c>false</c>.</value>
		public bool OutputValid { get; }

		//-------------------------------------------------
		// Constructors
		//-------------------------------------------------

		//.............................................................................
		/// <summary>
		/// Class to hold all the information for providing a selection parameter.
		/// </summary>
		/// <param name="buffer">The buffer to take the data from</param>
		public ValueSelectionParameterDspMessage(byte[] buffer) : base(buffer)
		{
			// Selection is two bytes, followed by the two validity flags.
			Selection = BufferBinaryReader.ReadUInt16();
			InputValid = BufferBinaryReader.ReadBoolean();
			OutputValid = BufferBinaryReader.ReadBoolean();
		}

		/// <summary>
		/// Registers the creator with the factory when the class is first touched.
		/// </summary>
		static ValueSelectionParameterDspMessage()
		{
			s_trace = new SeverityTraceSource("ValueSelectionParameterDspMessage", SourceLevels.Information);
			DspMessageFactory.RegisterCreator(MessageCode, Create);
		}

		public static void Initialise()
		{
		}

		/// <param name="buffer">The buffer to take the data from</param>
		private static ValueSelectionParameterDspMessage Create(byte[] buffer)
		{
			// A size mismatch is traced and gives null rather than an exception from the reader.
			if (!MessageCode.ValidMessageSize(buffer.Length))
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, $"Create: Expected message length of {MessageCode.MinMessageSize()} bytes but got {buffer.Length} bytes.");
				return null;
			}

			return new ValueSelectionParameterDspMessage(buffer);
		}
	}
}
