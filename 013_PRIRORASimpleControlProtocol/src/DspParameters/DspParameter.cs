using System;
using PRIRORA.SimpleControlProtocol.Connection;
using PRIRORA.SimpleControlProtocol.DspMessages;
using PRIRORA.SimpleControlProtocol.DspParameterMessages;

namespace PRIRORA.SimpleControlProtocol.DspParameters
{
	/// <summary>
	/// Abstract class defining behaviour of all DSP parameters
	/// </summary>
	public abstract class DspParameter
	{
		/// <summary>
		/// Number and index select the parameter in every request and update this object sends.
		/// </summary>
		protected ParameterIdentity ParameterId { get; }

		//.............................................................................
		/// <summary>
		/// Base class for exposing DSP coefficient values
		/// </summary>
		public class DspParameterEventArgs : EventArgs
		{
			public bool InputValid { get; }

			public bool OutputValid { get; }

			public DspParameterEventArgs(bool inputValid, bool outputValid)
			{
				InputValid = inputValid;
				OutputValid = outputValid;
			}

			public override string ToString()
			{
				return "InputValid:" + InputValid + " OutputValid:" + OutputValid;
			}
		}

		/// <summary>
		/// Shared by all parameters made with it; each send goes through SendMessageIfReady, so a
		/// request made while the connection is not ready is not sent here.
		/// </summary>
		protected DspConnection DspConnection { get; }

		//.............................................................................
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="dspConnection">The DSP connection.</param>
		/// <param name="parameterId">Identity structure to identify where the parameter will reside in the DSP filter memory</param>
		protected DspParameter(DspConnection dspConnection, ParameterIdentity parameterId)
		{
			DspConnection = dspConnection;
			ParameterId = parameterId;
		}

		//-------------------------------------------------
		// Methods for requesting values from the DSP
		//-------------------------------------------------

		//.............................................................................
		/// <summary>
		/// Requests a parameter value from the DSP. The State will be updated asynchronously (wait for an event on one of the
		/// 'NewValueFromDsp...' classes to retrieve the updated state)
		/// </summary>
		public void RequestValueFromDsp()
		{
			// Only a request is sent; the reply comes back through ReceiveValue on the subclass
			// that matches the parameter type.
			var messageToSend = new ValueRequestParameterDspMessage(ParameterId.Number, ParameterId.Index);
			DspConnection.SendMessageIfReady(messageToSend);
		}

		//.............................................................................
		/// <summary>
		/// Function to use received messages to update the value of this parameter which will
		/// update the float and initialiser values.  This can subsequently be read out by calling software
		/// </summary>
		/// <param name="dspMessage">The dsp message.</param>
		public abstract void ReceiveValue(DspMessage dspMessage);
	}
}
