using System;
using System.Diagnostics;
using PRIRORA.SimpleControlProtocol.Connection;
using PRIRORA.SimpleControlProtocol.DspMessages;
using PRIRORA.SimpleControlProtocol.DspParameterMessages;
using PRIRORA.Severity;

namespace PRIRORA.SimpleControlProtocol.DspParameters
{
	/// <summary>
	/// Class used for sending and receiving DSP ushort values
	/// </summary>
	public class SelectionDspParameter : DspParameter
	{
		//-------------------------------------------------
		// Static fields
		//-------------------------------------------------

		//.............................................................................

		/// <summary>
		/// the trace
		/// </summary>
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SelectionDspParameter", SourceLevels.Information);

		//-------------------------------------------------
		//events
		//-------------------------------------------------

		//Using Event instead of WeakReferenceEvent for new code
		//.............................................................................

		/// <summary>
		/// Event to be raised whenever the selection parameter value has been updated from the DSP
		/// </summary>
		public event EventHandler<SelectionDspParameterEventArgs> NewValueFromDsp;

		//---------------------------------------------------------------------
		// Constructor
		//---------------------------------------------------------------------

		//.............................................................................
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="dspConnection">The DSP connection.</param>
		/// <param name="coefficientId">Identity structure to identify where the parameter will reside in the DSP filter memory</param>
		public SelectionDspParameter(DspConnection dspConnection, ParameterIdentity coefficientId) : base(dspConnection, coefficientId)
		{
		}

		//-------------------------------------------------
		// Methods for transmitting values to the DSP
		//-------------------------------------------------

		//.............................................................................
		/// <summary>
		/// Sends a ushort parameter to the DSP. The State will be updated asynchronously (wait for an event on one of the
		/// 'NewValueFromDsp...' classes to retrieve the updated state)
		/// </summary>
		/// <param name="value">The value to be sent</param>
		public void SendParameter(ushort value)
		{
			// The ushort selection is written as two bytes after the number and index.
			var messageToSend = new UpdateSelectionParameterDspMessage(ParameterId.Number, ParameterId.Index, value);
			DspConnection.SendMessageIfReady(messageToSend);
		}

		//-------------------------------------------------
		// Methods for receiving events from DSP
		//-------------------------------------------------

		//.............................................................................
		/// <summary>
		/// Event arguments
		/// </summary>
		public class SelectionDspParameterEventArgs : DspParameterEventArgs
		{
			/// <summary>
			/// The ushort value.
			/// </summary>
			public ushort Value { get; }

			/// <summary>
			/// Initializes a new instance of the <see cref="SelectionDspParameterEventArgs"/> class.
			/// </summary>
			/// <param name="value">ushort value.</param>
			/// <param name="inputValid">if set to <c>true</c> [input valid].</param>
			/// <param name="outputValid">if set to <c>true</c> [output valid].</param>
			public SelectionDspParameterEventArgs(ushort value, bool inputValid, bool outputValid)
				: base(inputValid, outputValid)
			{
				Value = value;
			}

			public override string ToString()
			{
				return "SelectionDspParameterEventArgs[Value:" + Value + " " + base.ToString() + "]";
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
			if (dspMessage is ValueSelectionParameterDspMessage selectionMessage)
			{
				// The event reports the selection the DSP holds, which may differ from what was
				// last sent.
				NewValueFromDsp?.Invoke(this, new SelectionDspParameterEventArgs(selectionMessage.Selection, selectionMessage.InputValid, selectionMessage.OutputValid));
			}
			else
			{
				// Only traced; subscribers get no event for a mismatched message.
				s_trace.TraceEvent(TraceEventType.Error, 0,
					$"ReceiveValue: Parameter {ParameterId} Expected message of type {typeof(ValueSelectionParameterDspMessage)} but got message of type {dspMessage.GetType()}");
			}
		}
	}
}
