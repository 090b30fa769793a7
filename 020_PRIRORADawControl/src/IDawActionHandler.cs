namespace PRIRORA.DawControl
{
	/// <summary>
	/// Receives only the value, without the port or channel it arrived on.
	/// </summary>
	public delegate void ValueCallback(DawControlValue value);
	/// <summary>
	/// Receives the port and the per-port channel along with the value. This lets one delegate
	/// registered for several channels or ports tell the sources apart. portChan is the same
	/// zero-based channel offset that ExecuteAction and RegisterCallback take.
	/// </summary>
	public delegate void PortChanValueCallback(int port, int portChan, DawControlValue value);

	/// <summary>
	/// This interface defines the methods that plugins can use to interact with the DAW control interface.
	/// Developers should not implement this interface.
	/// </summary>
	public interface IDawActionHandler
	{
		/// <summary>
		/// Executes a DAW control action with the supplied value for all ports or a specific port.
		/// </summary>
		/// <param name="msg">The type of DAW control message to send.</param>
		/// <param name="portChan">If the message type is for multiple channels, specify the channel offset (zero-based).</param>
		/// <param name="value">The value to set for the control message.</param>
		/// <param name="defaultIncomingMessagePortBehaviour">When the natural source is all ports and the value is shared (e.g. transport play/stop) this signifies whether to send to the original port only or all ports. </param>
		void ExecuteAction(DawControlMessage msg, int portChan, DawControlValue value, IncomingMessagePortBehaviour defaultIncomingMessagePortBehaviour);

		/// <summary>
		/// Registers a callback delegate to be notified when a particular control message is received.
		/// </summary>
		/// <param name="msg">The message type to monitor for.</param>
		/// <param name="portChan">When registering for a control message that is associated with multiple port channels, sets the offset channel to respond to. </param>
		/// <param name="valueCallback">The callback delegate to inform when the message type is received.</param>
		/// <param name="incomingMessagePortBehaviour">Optional port behaviour for the callback.</param>
		void RegisterCallback(DawControlMessage msg, int portChan, ValueCallback valueCallback, IncomingMessagePortBehaviour? incomingMessagePortBehaviour);

		/// <summary>
		/// As per the other RegisterCallback but with a port callback delegate signature.
		/// </summary>
		void RegisterCallback(DawControlMessage msg, int portChan, PortChanValueCallback portChanValueCallback, IncomingMessagePortBehaviour? incomingMessagePortBehaviour);
	}
}
