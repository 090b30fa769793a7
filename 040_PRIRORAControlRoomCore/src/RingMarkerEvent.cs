namespace PRIRORA.ControlRoomCore
{
	/// <summary>
	/// The event ids the application's own trace lines carry, so its marks (start-up tasks,
	/// lifetime comments) can be picked out of the trace from those of the parts.
	/// </summary>
	public enum RingMarkerEvent
	{
		/// <summary> A note of what the application is doing (lifetime events, waits). </summary>
		Comment = 1,

		/// <summary> The application is starting a long-running task, such as device detection. </summary>
		RunningTasks = 2,
	}
}
