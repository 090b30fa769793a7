using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.SimpleControlProtocol.DspMessages;
using PRIRORA.UtilsLib;

namespace PRIRORA.SimpleControlProtocol.DspParameterMessages
{
	/// <summary>
	/// Class to hold all the information needed for retrieving the value of a linear gain parameter from the DSP
	/// </summary>
	public class ValueLinearGainParameterDspMessage : ParameterDspMessage
	{
		//-------------------------------------------------
		// Constants
		//-------------------------------------------------

		private const DspMessageCodes MessageCode = DspMessageCodes.PARAM_VALUE_LINEAR_GAIN;

		//-------------------------------------------------
		// Properties with backing store
		//-------------------------------------------------

		//.............................................................................
		/// <summary>
		/// Gets the linear gain value.
		/// </summary>
		/// <value>The value.</value>
		public double Value { get; }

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

		//.............................................................................
		/// <summary>
		/// Gets the linear gain initial value.
		/// </summary>
		/// <value>The initial value.</value>
		public double InitialValue { get; }

		//.............................................................................
		/// <summary>
		/// Gets the linear gain minimum allowed value.
		/// </summary>
		/// <value>The minimum allowed value.</value>
		public double MinAllowedValue { get; }

		//.............................................................................
		/// <summary>
		/// Gets the linear gain maximum allowed value.
		/// </summary>
		/// <value>The maximum allowed value.</value>
		public double MaxAllowedValue { get; }

		//-------------------------------------------------
		// Constructors
		//-------------------------------------------------

		//.............................................................................
		/// <summary>
		/// Class to hold all the information needed for retrieving the value of a linear gain parameter
		/// </summary>
		/// <param name="buffer">The buffer to take the data from</param>
		private ValueLinearGainParameterDspMessage(byte[] buffer) : base(buffer)
		{
			// All four raw words are read before the flags because the flags come after them in
			// the buffer; conversion waits until reading is done.
			var valueTemp = BufferBinaryReader.ReadUInt32();
			var initialValueTemp = BufferBinaryReader.ReadUInt32();
			var minValueTemp = BufferBinaryReader.ReadUInt32();
			var maxValueTemp = BufferBinaryReader.ReadUInt32();

			InputValid = BufferBinaryReader.ReadBoolean();
			OutputValid = BufferBinaryReader.ReadBoolean();

			//Conversion from Q7.25
			Value = valueTemp.FromQFormatUint(25);
			// Uses the same 25 fraction bits as the update message so sent and received gains
			// agree.
			InitialValue = initialValueTemp.FromQFormatUint(25);
			MinAllowedValue = minValueTemp.FromQFormatUint(25);
			MaxAllowedValue = maxValueTemp.FromQFormatUint(25);
		}

		/// <summary>
		/// Registration happens here, so the class must be touched before replies of this code
		/// arrive.
		/// </summary>
		static ValueLinearGainParameterDspMessage()
		{
			s_trace = new SeverityTraceSource("ValueLinearGainParameterDspMessage", SourceLevels.Information);
			DspMessageFactory.RegisterCreator(MessageCode, Create);
		}

		public static void Initialise()
		{
		}

		/// <param name="buffer">The buffer to take the data from</param>
		private static ValueLinearGainParameterDspMessage Create(byte[] buffer)
		{
			// Rejects buffers whose size does not fit this code, returning null with a trace.
			if (!MessageCode.ValidMessageSize(buffer.Length))
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, $"Create: Expected message length of {MessageCode.MinMessageSize()} bytes but got {buffer.Length} bytes.");
				return null;
			}

			return new ValueLinearGainParameterDspMessage(buffer);
		}
	}
}
