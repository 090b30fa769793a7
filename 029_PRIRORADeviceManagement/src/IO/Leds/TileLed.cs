using System.Diagnostics;

using PRIRORA.Severity;

using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.IO.Leds
{
	/// <summary>
	/// Keeps colour, brightness and status state and calls the Send hooks only when a value
	/// actually changes; subclasses decide what reaches the hardware.
	/// </summary>
	public abstract class TileLed : TileOutput, ILed
	{
		private const float DefaultMainBrightnessPercentage = 100F;
		private const float DefaultAltBrightnessPercentage = 0F; // off by default
		
		/// <summary>
		/// These need to match firmware exactly
		/// </summary>
		public enum TileLedState : byte
		{
			/// <summary>
			/// Byte values are sent as-is to the device, so numbers must not be reordered.
			/// </summary>
			TileLedOff = 0,
			TileLedOn = 1,
			TileLedFlash = 2,
			TileLedFlashFast = 3,
			TileLedPulse = 4,
			TileLedPulseFast = 5
		}

		private static SeverityTraceSource s_trace = new SeverityTraceSource("TileLed", SourceLevels.Warning);

		private bool HasValidAssignerOutputHandler()
		{
			return AssignerOutputHandler != null;
		}

		// Subclasses that need custom per-LED handler behaviour should override this method and call the base
		// version first to perform common setup.
		public virtual void SetAssignerOutputHandler(LedAssignerOutputHandler ledHandler)
		{
			AssignerOutputHandler = ledHandler;
		}

		protected LedAssignerOutputHandler AssignerOutputHandler
		{
			get; private set;
		}

		/// <summary>
		/// This function turns the test/locked status of the LED on or off
		/// </summary>
		/// <param name="inTestmode">Set to true to enable and false to disable</param>
		public void SetTestMode(bool inTestmode)
		{
			if (HasValidAssignerOutputHandler())
			{
				AssignerOutputHandler.InTestMode = inTestmode;
			}
		}

		/// <summary>
		/// This function turns the lock status of the LED on or off
		/// </summary>
		/// <param name="inLockMode">Set to true to enable and false to disable</param>
		public void SetLockMode(bool inLockMode)
		{
			if (HasValidAssignerOutputHandler())
			{
				AssignerOutputHandler.InLockMode = inLockMode;
			}
		}

		protected TileLed(PriroraDevice tile, int num) : base(tile, num)
		{
			m_mainColour = m_altColour = default(LedColourType);
			m_ledStatus = LedStatus.Off;
			m_mainBrightnessPercentage = DefaultMainBrightnessPercentage;
			m_altBrightnessPercentage = DefaultAltBrightnessPercentage;
		}

		// Whether this led is presented as a backlit display - remembered so we can change just
		// the colours and display type together on resend if the LedStatus changes.
		// Null = display as normal.
		private bool? m_displayAsBacklit = null;

		public bool DisplayAsBacklit
		{
			// Null and false both read as false, but the first assignment of false still differs
			// from null and sends.
			get => m_displayAsBacklit ?? false;
			set
			{
				lock (m_lockObject)
				{
					if (value != m_displayAsBacklit)
					{
						m_displayAsBacklit = value;
						SendBacklightState();
					}
				}
			}
		}

		protected abstract void SendLedStatus(bool forceSend = false);

		// Reasonable defaults are set in the constructor although they'll likely be overridden
		LedColourType m_mainColour;
		LedColourType m_altColour;

		LedStatus m_ledStatus;

		public LedColourType MainColour
		{
			get { return m_mainColour; }
			set
			{
				lock (m_lockObject)
				{
					if (value != m_mainColour)
					{
						m_mainColour = value;
						SendMainColour();
					}
				}
			}
		}

		/// <summary>
		/// Out-of-range values are logged and limited, e.g. 150 becomes 100 and -5 becomes 0.
		/// </summary>
		private double ClampBrightnessPercentage(double percentage)
		{
			if (percentage > 100)
			{
				s_trace.TraceEvent(TraceEventType.Warning, 0, $"TileLed trying to set percentage {percentage}. Limiting to 100");
				percentage = 100;
			}
			if (percentage < 0)
			{
				s_trace.TraceEvent(TraceEventType.Warning, 0, $"TileLed trying to set percentage {percentage}. Limiting to 0");
				percentage = 0;
			}
			return percentage;
		}

		double m_mainBrightnessPercentage;
		double m_altBrightnessPercentage;

		public double MainBrightnessPercentage
		{
			get { return m_mainBrightnessPercentage; }
			set
			{
				// Clamped before the comparison, so setting 150 when already at 100 sends nothing.
				var limitValue = ClampBrightnessPercentage(value);
				lock (m_lockObject)
				{
					if (limitValue != m_mainBrightnessPercentage)
					{
						m_mainBrightnessPercentage = limitValue;
						SendMainBrightness();
					}
				}
			}
		}

		public LedColourType AltColour
		{
			get { return m_altColour; }
			set
			{
				lock (m_lockObject)
				{
					if (value != m_altColour)
					{
						m_altColour = value;
						SendAltColour();
					}
				}
			}
		}

		public double AltBrightnessPercentage
		{
			get { return m_altBrightnessPercentage; }
			set
			{
				var limitValue = ClampBrightnessPercentage(value);
				lock (m_lockObject)
				{
					if (limitValue != m_altBrightnessPercentage)
					{
						m_altBrightnessPercentage = limitValue;
						SendAltBrightness();
					}
				}
			}
		}

		/// <summary>
		/// Reports if to the controlling assigner that this LED supports variable brightness
		/// true - Dim on LED will be shown as dimmer
		/// false - No dimming will be seen
		/// </summary>
		public abstract bool SupportsVariableBrightness
		{
			get;
		}

		public LedStatus LedStatus
		{
			get { return m_ledStatus; }
			set
			{
				lock (m_lockObject)
				{
					if (value != m_ledStatus)
					{
						m_ledStatus = value;
						SendLedStatus();
					}
				}
			}
		}

		/// <summary>
		/// This function should reset the queues and send everything to the device
		/// regardless of whether it changed or not.
		/// </summary>
		public override void Resend()
		{
			// Every hook is called with force, so state reaches the device even when unchanged.
			lock (m_lockObject)
			{
				SendMainColour(true);
				SendAltColour(true);
				SendMainBrightness(true);
				SendAltBrightness(true);
				SendLedStatus(true);
				SendBacklightState(true);
			}
		}

		public static byte GetTileLedValueFromLedStatus(LedStatus status)
		{
			byte ledValue;

			switch (status)
			{
				case LedStatus.Off:
					{
						ledValue = (byte)TileLedState.TileLedOff;
						break;
					}
				case LedStatus.On:
					{
						ledValue = (byte)TileLedState.TileLedOn;
						break;
					}
				case LedStatus.Blink:
					{
						ledValue = (byte)TileLedState.TileLedFlash;
						break;
					}
				case LedStatus.BlinkFast:
					{
						ledValue = (byte)TileLedState.TileLedFlashFast;
						break;
					}
				case LedStatus.Flashing:
					{
						ledValue = (byte)TileLedState.TileLedPulse;
						break;
					}
				case LedStatus.FlashingFast:
					{
						ledValue = (byte)TileLedState.TileLedPulseFast;
						break;
					}
				// Unknown statuses are sent as off and logged rather than thrown.
				default:
					{
						// This case shouldn't happen
						ledValue = (byte)TileLedState.TileLedOff;
						s_trace.TraceEvent(TraceEventType.Error, "GetLedValueFromLedStatus called with unsupported LedStatus {0}", status);
						break;
					}
			}

			return ledValue;
		}

		protected virtual void SendAltColour(bool forceSend = false) { }

		protected virtual void SendMainColour(bool forceSend = false) { }

		protected virtual void SendMainBrightness(bool forceSend = false) { }

		protected virtual void SendAltBrightness(bool forceSend = false) { }

		protected virtual void SendBacklightState(bool forceSend = false) { }
	}
}
