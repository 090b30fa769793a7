using System;
using System.Diagnostics;
using PRIRORA.SimpleControlProtocol.Connection;
using PRIRORA.SimpleControlProtocol.DspMessages;
using PRIRORA.SimpleControlProtocol.DspParameterMessages;
using PRIRORA.Severity;

namespace PRIRORA.SimpleControlProtocol.DspParameters
{
	/// <summary>
	/// Class used for sending and receiving DSP int values
	/// </summary>
	public class IntDspParameter : DspParameter
	{
		//-------------------------------------------------
		// Static fields
		//-------------------------------------------------

		//.............................................................................

		/// <summary>
		/// the trace
		/// </summary>
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("IntDspParameter", SourceLevels.Information);

		//-------------------------------------------------
		//events
		//-------------------------------------------------

		//Using Event instead of WeakReferenceEvent for new code
		//.............................................................................

		/// <summary>
		/// Event to be raised whenever the int parameter value has been updated from the DSP
		/// </summary>
		public event EventHandler<IntDspParameterEventArgs> NewValueFromDsp;

		//---------------------------------------------------------------------
		// Constructor
		//---------------------------------------------------------------------

		//.............................................................................
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="dspConnection">The DSP connection.</param>
		/// <param name="parameterId">Identity structure to identify where the parameter will reside in the DSP filter memory</param>
		public IntDspParameter(DspConnection dspConnection, ParameterIdentity parameterId) : base(dspConnection, parameterId)
		{
		}

		//-------------------------------------------------
		// Methods for transmitting values to the DSP
		//-------------------------------------------------

		//.............................................................................
		/// <summary>
		/// Sends an Int parameter to the DSP. The State will be updated asynchronously (wait for an event on one of the
		/// 'NewValueFromDsp...' classes to retrieve the updated state)
		/// </summary>
		/// <param name="value">The value to be sent</param>
		public void SendParameter(int value)
		{
			// The int is written as four bytes after the number and index.
			var messageToSend = new UpdateIntParameterDspMessage(ParameterId.Number, ParameterId.Index, value);
			DspConnection.SendMessageIfReady(messageToSend);
		}

		//-------------------------------------------------
		// Methods for receiving events from DSP
		//-------------------------------------------------

		//.............................................................................
		/// <summary>
		/// Event arguments
		/// </summary>
		public class IntDspParameterEventArgs : DspParameterEventArgs
		{
			/// <summary>
			/// Int value.
			/// </summary>
			public int Value { get; }

			/// <summary>
			/// Initial int value.
			/// </summary>
			public int InitialValue { get; }

			/// <summary>
			/// Minimum allowed int value.
			/// </summary>
			public int MinAllowedValue { get; }

			/// <summary>
			/// Maximum allowed int value.
			/// </summary>
			public int MaxAllowedValue { get; }

			/// <summary>
			/// Initializes a new instance of the <see cref="IntDspParameterEventArgs"/> class.
			/// </summary>
			/// <param name="value">int value.</param>
			/// <param name="initValue">initial int value.</param>
			/// <param name="minValue">minimum allowed int value.</param>
			/// <param name="maxValue">maximum allowed int value.</param>
			/// <param name="inputValid">if set to <c>true</c> [input valid].</param>
			/// <param name="outputValid">if set to <c>true</c> [output valid].</param>
			public IntDspParameterEventArgs(int value, int initValue, int minValue, int maxValue, bool inputValid, bool outputValid)
				: base(inputValid, outputValid)
			{
				Value = value;
				InitialValue = initValue;
				MinAllowedValue = minValue;
				MaxAllowedValue = maxValue;
			}

			public override string ToString()
			{
				// Lists the range and initial value so a logged reply can be checked against the
				// limits.
				return "IntDspParameterEventArgs[" +
					"Value:" + Value +
					" Min Allowed:" + MinAllowedValue +
					" Max Allowed:" + MaxAllowedValue +
					" Initial Value:" + InitialValue +
					" " + base.ToString() +
					"]";
			}
		}

		//.............................................................................
		/// <summary>
		/// Function to use received messages to update the value of this parameter which will
		/// update the float and initialiser values.  This can subsequently be read out by calling software
		/// </summary>
		/// <param name="dspMessage">The dsp message.</param>
		public override void ReceiveValue(DspMessage dspMessage)
		{
			//Check for casting failure
			if (dspMessage is ValueIntParameterDspMessage intMessage)
			{
				// Initial, minimum and maximum come from the DSP, so a UI can set its range from
				// this event rather than from fixed values.
				NewValueFromDsp?.Invoke(this, new IntDspParameterEventArgs(intMessage.Value, intMessage.InitialValue,
					intMessage.MinAllowedValue, intMessage.MaxAllowedValue, intMessage.InputValid, intMessage.OutputValid));
			}
			else
			{
				// A mismatched message type raises no event; only the trace records it.
				s_trace.TraceEvent(TraceEventType.Error, 0,
					$"ReceiveValue: Param {ParameterId} expected message of type {typeof(ValueIntParameterDspMessage)} but got message of type {dspMessage.GetType()}");
			}
		}
	}
}
