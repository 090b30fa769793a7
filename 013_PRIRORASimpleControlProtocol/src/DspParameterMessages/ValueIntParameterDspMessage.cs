using System.Diagnostics;
using PRIRORA.SimpleControlProtocol.DspMessages;
using PRIRORA.Severity;

namespace PRIRORA.SimpleControlProtocol.DspParameterMessages
{
	/// <summary>
	/// Class to hold all the information needed for retrieving the value of an int parameter from the DSP
	/// </summary>
	public class ValueIntParameterDspMessage : ParameterDspMessage
	{
		//-------------------------------------------------
		// Constants
		//-------------------------------------------------

		private const DspMessageCodes MessageCode = DspMessageCodes.PARAM_VALUE_INT;


		//.............................................................................
		/// Gets the Int value.
		public int Value { get; }

		//-------------------------------------------------
		// Static constructors
		//-------------------------------------------------

		//.............................................................................
		private static readonly SeverityTraceSource s_trace;

		/// Gets a value indicating whether [input valid].
		public bool InputValid { get; }

		//-------------------------------------------------
		// Constructors
		//-------------------------------------------------

		//.............................................................................
		/// Gets a value indicating whether [output valid].
		public bool OutputValid { get; }

		//.............................................................................
		/// Gets the int initial value.
		public int InitialValue { get; }

		//.............................................................................
		/// Gets the int minimum allowed value.
		public int MinAllowedValue { get; }

		//.............................................................................
		/// Gets the int maximum allowed value.
		public int MaxAllowedValue { get; }

		//.............................................................................
		/// <summary>
		/// Class to hold all the information needed for retrieving the value of a int parameter.
		/// </summary>
		/// <param name="buffer">The buffer to take the data from</param>
		private ValueIntParameterDspMessage(byte[] buffer) : base(buffer)
		{
			// Four int32 fields come first, then the two validity bytes; this order must match the
			// DSP.
			Value = BufferBinaryReader.ReadInt32();
			InitialValue = BufferBinaryReader.ReadInt32();
			MinAllowedValue = BufferBinaryReader.ReadInt32();
			MaxAllowedValue = BufferBinaryReader.ReadInt32();
			InputValid = BufferBinaryReader.ReadBoolean();
			OutputValid = BufferBinaryReader.ReadBoolean();
		}

		/// <summary>
		/// Registers Create with the factory on first touch of the class.
		/// </summary>
		static ValueIntParameterDspMessage()
		{
			s_trace = new SeverityTraceSource("ValueIntParameterDspMessage", SourceLevels.Information);
			DspMessageFactory.RegisterCreator(MessageCode, Create);
		}

		public static void Initialise()
		{
		}

		/// <param name="buffer">The buffer to take the data from</param>
		private static ValueIntParameterDspMessage Create(byte[] buffer)
		{
			// A wrong length gives null and a trace instead of a partial parse.
			if (!MessageCode.ValidMessageSize(buffer.Length))
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, $"Create: Expected message length of {MessageCode.MinMessageSize()} bytes but got {buffer.Length} bytes.");
				return null;
			}

			return new ValueIntParameterDspMessage(buffer);
		}
	}
}
