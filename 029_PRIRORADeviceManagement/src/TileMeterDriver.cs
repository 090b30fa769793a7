/*
 * Defines what every tile meter driver must do: turn off, show a level with or without peak and
 * overload, and show a test fraction. The colour test and update-mode setup do nothing unless
 * overridden, and all drivers share one trace source.
 */
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.DeviceManagement
{
	public abstract class TileMeterDriver
	{
		public enum TileMeterUpdateMode
		{
			Continuous,
			Sporadic,
		}

		public abstract void TurnOff();

		public abstract void SendLevel(double level);
		public abstract void SendLevel(double level, double peakLevel, bool overload);

		public abstract void DisplayTestModeFraction(double fractionLit);

		public virtual void DisplayTestColour(LedColourType ledColour)
		{
		}

		public virtual void ConfigureForUpdateMode(TileMeterUpdateMode mode)
		{}

		protected TileMeterDriver()
		{
		}

		protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TileMeterDriver");
	}
}
