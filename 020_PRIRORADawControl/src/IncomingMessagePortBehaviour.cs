namespace PRIRORA.DawControl
{
	/// <summary>
	/// StraightThrough is the first member, so it is the default value of this enum.
	/// </summary>
	public enum IncomingMessagePortBehaviour
	{
		/// <summary>
		/// The default.
		/// </summary>
		StraightThrough,

		FirstPortUpdatesAll
	}
}
