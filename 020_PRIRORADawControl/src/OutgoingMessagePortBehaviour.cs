namespace PRIRORA.DawControl
{
	/// <summary>
	/// This defines how messages should be distributed across ports when transmitting DawControlMessages down to the DAW.
	/// </summary>
	public enum OutgoingMessagePortBehaviour
	{
		/// <summary>
		/// The default.
		/// </summary>
		StraightThrough,

		/// <summary>
		/// Send on the first port only.
		/// </summary>
		SendOnFirstPort,

		/// <summary>
		/// Send on all ports.
		/// </summary>
		SendOnAllPorts,
	}
}
