using System;
using System.Diagnostics;

using PRIRORA.SimpleControlProtocol.Connection;
using PRIRORA.SimpleControlProtocol.DspMessages;
using PRIRORA.SimpleControlProtocol.DspParameterMessages;
using PRIRORA.Severity;

namespace PRIRORA.SimpleControlProtocol.DspParameters
{
	/// <summary>
	/// Class used for sending and receiving DSP linear gain values
	/// </summary>
	public class LinearGainDspParameter : DspParameter
	{
		//-------------------------------------------------
		// Static fields
		//-------------------------------------------------

		//.............................................................................

		/// <summary>
		/// the trace
		/// </summary>
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("LinearGainDspParameter", SourceLevels.Information);

		//-------------------------------------------------
		//events
		//-------------------------------------------------

		//Using Event instead of WeakReferenceEvent for new code
		//.............................................................................

		/// <summary>
		/// Event to be raised whenever the linear gain value has been updated from the DSP
		/// </summary>
		public event EventHandler<LinearGainDspParameterEventArgs> NewValueFromDsp;

		//---------------------------------------------------------------------
		// Constructor
		//---------------------------------------------------------------------

		//.............................................................................
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="dspConnection">The DSP connection.</param>
		/// <param name="parameterId">Identity structure to identify where the parameter will reside in the DSP filter memory</param>
		public LinearGainDspParameter(DspConnection dspConnection, ParameterIdentity parameterId) : base(dspConnection, parameterId)
		{
		}

		//-------------------------------------------------
		// Methods for transmitting values to the DSP
		//-------------------------------------------------

		//.............................................................................
		/// <summary>
		/// Sends a linear gain parameter to the DSP. The State will be updated asynchronously (wait for an event on one of the
		/// 'NewValueFromDsp...' classes to retrieve the updated state)
		/// </summary>
		/// <param name="value">The value to be sent</param>
		public void SendParameter(double value)
		{
			// The double is converted to unsigned Q format with 25 fraction bits in the message,
			// so precision is limited to 2^-25 and values outside that format's range do not
			// arrive as given.
			var messageToSend = new UpdateLinearGainParameterDspMessage(ParameterId.Number, ParameterId.Index, value);
			DspConnection.SendMessageIfReady(messageToSend);
		}

		//-------------------------------------------------
		// Methods for receiving events from DSP
		//-------------------------------------------------

		//.............................................................................
		/// <summary>
		/// Event arguments
		/// </summary>
		public class LinearGainDspParameterEventArgs : DspParameterEventArgs
		{
			/// <summary>
			/// linear gain value.
			/// </summary>
			public double Value { get; }

			/// <summary>
			/// Initial linear gain value.
			/// </summary>
			public double InitialValue { get; }

			/// <summary>
			/// Minimum allowed linear gain value.
			/// </summary>
			public double MinAllowedValue { get; }

			/// <summary>
			/// Maximum allowed linear gain value.
			/// </summary>
			public double MaxAllowedValue { get; }

			/// <summary>
			/// Initializes a new instance of the <see cref="LinearGainDspParameterEventArgs"/> class.
			/// </summary>
			/// <param name="value">linear gain value.</param>
			/// <param name="initValue">initial linear gain value.</param>
			/// <param name="minValue">minimum allowed linear gain value.</param>
			/// <param name="maxValue">maximum allowed linear gain value.</param>
			/// <param name="inputValid">if set to <c>true</c> [input valid].</param>
			/// <param name="outputValid">if set to <c>true</c> [output valid].</param>
			public LinearGainDspParameterEventArgs(double value, double initValue, double minValue, double maxValue, bool inputValid, bool outputValid)
				: base(inputValid, outputValid)
			{
				Value = value;
				InitialValue = initValue;
				MinAllowedValue = minValue;
				MaxAllowedValue = maxValue;
			}

			public override string ToString()
			{
				// Shows value, range and initial value together for tracing.
				return "LinearGainDspParameterEventArgs[" +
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
			if (dspMessage is ValueLinearGainParameterDspMessage linGainMessage)
			{
				// All four gains here were already converted back from Q format by the message, so
				// subscribers see doubles.
				NewValueFromDsp?.Invoke(this, new LinearGainDspParameterEventArgs(linGainMessage.Value, linGainMessage.InitialValue,
					linGainMessage.MinAllowedValue, linGainMessage.MaxAllowedValue, linGainMessage.InputValid, linGainMessage.OutputValid));
			}
			else
			{
				// Wrong message types are traced and dropped without raising the event.
				s_trace.TraceEvent(TraceEventType.Error, 0,
					$"ReceiveValue: Param {ParameterId} expected message of type {typeof(ValueLinearGainParameterDspMessage)} but got message of type {dspMessage.GetType()}");
			}
		}
	}
}
