using System;
using System.Diagnostics;

using PRIRORA.SimpleControlProtocol.Connection;
using PRIRORA.SimpleControlProtocol.DspMessages;
using PRIRORA.SimpleControlProtocol.DspParameterMessages;
using PRIRORA.Severity;

namespace PRIRORA.SimpleControlProtocol.DspParameters
{
	/// <summary>
	/// Class used for sending and receiving DSP bool values
	/// </summary>
	public class BoolDspParameter : DspParameter
	{
		//-------------------------------------------------
		// Static fields
		//-------------------------------------------------

		//.............................................................................

		/// <summary>
		/// the trace
		/// </summary>
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("BoolDspParameter", SourceLevels.Information);

		//-------------------------------------------------
		//events
		//-------------------------------------------------

		//Using Event instead of WeakReferenceEvent for new code
		//.............................................................................

		/// <summary>
		/// Event to be raised whenever the bool parameter value has been updated from the DSP
		/// </summary>
		public event EventHandler<BoolDspParameterEventArgs> NewValueFromDsp;

		//---------------------------------------------------------------------
		// Constructor
		//---------------------------------------------------------------------

		//.............................................................................
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="dspConnection">The DSP connection.</param>
		/// <param name="coefficientId">Identity structure to identify where the parameter will reside in the DSP filter memory</param>
		public BoolDspParameter(DspConnection dspConnection, ParameterIdentity coefficientId) : base(dspConnection, coefficientId)
		{
		}

		//-------------------------------------------------
		// Methods for transmitting values to the DSP
		//-------------------------------------------------

		//.............................................................................
		/// <summary>
		/// Sends a bool parameter to the DSP. The State will be updated asynchronously (wait for an event on one of the
		/// 'NewValueFromDsp...' classes to retrieve the updated state)
		/// </summary>
		/// <param name="value">The value to be sent</param>
		public void SendParameter(bool value)
		{
			// The send only happens if the connection is ready; no local state changes, so callers
			// learn the result only from NewValueFromDsp.
			var messageToSend = new UpdateBoolParameterDspMessage(ParameterId.Number, ParameterId.Index, value);
			DspConnection.SendMessageIfReady(messageToSend);
		}

		//-------------------------------------------------
		// Methods for receiving events from DSP
		//-------------------------------------------------

		//.............................................................................
		/// <summary>
		/// Event arguments
		/// </summary>
		public class BoolDspParameterEventArgs : DspParameterEventArgs
		{
			/// <summary>
			/// Bool value.
			/// </summary>
			public bool Value { get; }

			/// <summary>
			/// Initializes a new instance of the <see cref="BoolDspParameterEventArgs"/> class.
			/// </summary>
			/// <param name="value">bool value.</param>
			/// <param name="inputValid">if set to <c>true</c> [input valid].</param>
			/// <param name="outputValid">if set to <c>true</c> [output valid].</param>
			public BoolDspParameterEventArgs(bool value, bool inputValid, bool outputValid)
				: base(inputValid, outputValid)
			{
				Value = value;
			}

			public override string ToString()
			{
				// Appends the base text so both validity flags show next to the value.
				return "BoolDspParameterEventArgs[Value:" + Value + " " + base.ToString() + "]";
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
			if (dspMessage is ValueBoolParameterDspMessage boolMessage)
			{
				// The event carries the value the DSP reports, which need not match what was last
				// sent.
				NewValueFromDsp?.Invoke(this, new BoolDspParameterEventArgs(boolMessage.State, boolMessage.InputValid, boolMessage.OutputValid));
			}
			else
			{
				// A message of the wrong type is only traced and no event is raised, so a bad
				// routing shows up only in the trace.
				s_trace.TraceEvent(TraceEventType.Error, 0,
					$"ReceiveValue: Param {ParameterId} expected message of type {typeof(ValueBoolParameterDspMessage)} but got message of type {dspMessage.GetType()}");
			}
		}
	}
}
