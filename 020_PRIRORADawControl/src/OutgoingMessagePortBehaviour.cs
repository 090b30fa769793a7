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

		/// <summary>
		/// A modifier key (MCU Shift): sent on its own port and also on the first port, where the
		/// keys it modifies go.
		/// </summary>
		ModifierAlsoOnFirstPort,

		/// <summary>
		/// The MCU Shift key for Cubase, which McuDawMessagePortBehaviour sets apart from the
		/// other DAWs.
		/// </summary>
		InvertedModifier,
	}
}
