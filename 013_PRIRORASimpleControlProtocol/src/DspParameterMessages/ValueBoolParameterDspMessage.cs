using System.Diagnostics;
using PRIRORA.SimpleControlProtocol.DspMessages;
using PRIRORA.Severity;

namespace PRIRORA.SimpleControlProtocol.DspParameterMessages
{
	/// <summary>
	/// Class to hold all the information needed for retrieving the value of a bool parameter
	/// </summary>
	public class ValueBoolParameterDspMessage : ParameterDspMessage
	{
		//-------------------------------------------------
		// Constants
		//-------------------------------------------------

		private const DspMessageCodes MessageCode = DspMessageCodes.PARAM_VALUE_BOOL;

		//-------------------------------------------------
		// Properties with backing store
		//-------------------------------------------------

		//.............................................................................
		/// <summary>
		/// Gets the bool state.
		/// </summary>
		/// <value>The state.</value>
		public bool State { get; }

		//-------------------------------------------------
		// Static constructors
		//-------------------------------------------------

		//.............................................................................
		private static readonly SeverityTraceSource s_trace;

		public bool InputValid { get; }

		//-------------------------------------------------
		// Constructors
		//-------------------------------------------------

		//.............................................................................
		public bool OutputValid { get; }

		//.............................................................................
		/// <summary> Class to hold all the information needed for retrieving the value of a bool parameter
		/// </summary>
		/// <param name="buffer">The buffer to take the data from</param>
		private ValueBoolParameterDspMessage(byte[] buffer) : base(buffer)
		{
			// Field order is state, input valid, output valid, and must follow the DSP's layout;
			// reordering swaps the meanings.
			State = BufferBinaryReader.ReadBoolean();
			InputValid = BufferBinaryReader.ReadBoolean();
			OutputValid = BufferBinaryReader.ReadBoolean();
		}

		/// <summary>
		/// Runs on first touch of the class, which DspCommsInitialiser forces, and registers Create
		/// for this message code.
		/// </summary>
		static ValueBoolParameterDspMessage()
		{
			s_trace = new SeverityTraceSource("ValueBoolParameterDspMessage", SourceLevels.Information);
			DspMessageFactory.RegisterCreator(MessageCode, Create);
		}

		/// <summary>
		/// Empty; calling it only triggers the static constructor.
		/// </summary>
		public static void Initialise()
		{
		}

		/// <param name="buffer">The buffer to take the data from</param>
		private static ValueBoolParameterDspMessage Create(byte[] buffer)
		{
			// Length is checked before parsing so a short buffer is traced and dropped as null and
			// never read past its end.
			if (!MessageCode.ValidMessageSize(buffer.Length))
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, $"Create: Expected message length of {MessageCode.MinMessageSize()} bytes but got {buffer.Length} bytes.");
				return null;
			}

			return new ValueBoolParameterDspMessage(buffer);
		}
	}
}
