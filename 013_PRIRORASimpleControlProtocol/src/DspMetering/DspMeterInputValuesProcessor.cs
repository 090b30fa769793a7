using PRIRORA.MeterSlotsLib;
using PRIRORA.Severity;
using PRIRORA.SimpleControlProtocol.DspMessages;
using PRIRORA.SimpleControlProtocol.Utils;
using PRIRORA.UtilsLib;

namespace PRIRORA.SimpleControlProtocol.DspMetering
{
	/// <summary>
	/// Class for managing the input meter values for a given level meter subsystem
	/// </summary>
	public class DspMeterInputValuesProcessor
	{
		//-------------------------------------------------
		// Local variables
		//-------------------------------------------------

		//.............................................................................
		/// <summary>
		/// Number of milliseconds for which each meter should remain valid before performing reset.
		/// </summary>
		private const int DefaultWatchdogTimeoutMs = 500;

		/// <summary>
		/// Together with the offset, this sets the range of meter slots this processor writes and
		/// resets.
		/// </summary>
		private readonly int m_numMeters;

		private readonly int m_meterNumOffset;
		private readonly ISetsMeterSlot<double, double?, bool> m_meterValuesDestination;

		//.............................................................................
		public string Name { get; }

		private MeterDataWatchdog Watchdog { get; }

		//.............................................................................
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">The name of the level meter subsystem whoe input values we are handling.</param>
		/// <param name="meterValuesDestination">The object to direct processed meter values/overload info to.</param>
		/// <param name="numMeters">The number of meters being used.</param>
		/// <param name="meterNumOffset">The zero-based meter number offset (default = 0).</param>
		public DspMeterInputValuesProcessor(string name, ISetsMeterSlot<double, double?, bool> meterValuesDestination, int numMeters, int meterNumOffset = 0)
		{
			Name = name;
			m_numMeters = numMeters;
			m_meterNumOffset = meterNumOffset;
			m_meterValuesDestination = meterValuesDestination;
			// If no data arrives within 500 ms, the watchdog calls the reset so stale levels do
			// not stay on the displays.
			Watchdog = new ActionMeterDataWatchdog(DefaultWatchdogTimeoutMs, Name, ResetCacheValuesOnTimeout);
		}

		//.............................................................................

		//-------------------------------------------------
		/// <summary>
		/// Utility function to process input values for a subsystem
		/// </summary>
		/// <param name="data">The data.</param>
		//-------------------------------------------------
		public void ProcessInputValues(byte[] data)
		{
			// Values are written before the watchdog is fed, so the timeout counts from the last
			// successful write.
			DspMeterUtils.WriteSignalAndOverloadValues(m_meterValuesDestination, m_meterNumOffset, m_numMeters, data);

			Watchdog.MeterDataReceived();
		}

		//.............................................................................

		//-------------------------------------------------
		/// <summary>
		/// Resets the cache values.  Created to be called by the watchdog when it has not recevied any new data in the specified time-frame.
		/// </summary>
		//-------------------------------------------------
		private void ResetCacheValuesOnTimeout()
		{
			// The range is inclusive: offset 8 with 4 meters resets slots 8 to 11.
			m_meterValuesDestination.Reset(m_meterNumOffset, m_meterNumOffset + m_numMeters - 1);
		}
	}
}
