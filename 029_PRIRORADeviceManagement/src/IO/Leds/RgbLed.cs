using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.IO.Leds
{
	/// <summary>
	/// Analog of <see cref="TileLed"/> for LEDs implemented with individual RGB LEDs rather than
	/// monochrome LEDs with additional Red/Green/Blue passed to logic rather than being a local colour.
	/// In reality, multi-tile <see cref="RgbLed"/>s are also likely to have presets that allow setting
	/// some or all of the RGB values to local constants.
	/// </summary>
	public abstract class RgbLed : TileLed
	{
		/// <summary>
		/// Compared by reference, so handing in an equal but distinct Rgb instance counts as a
		/// change and triggers a send.
		/// </summary>
		private Rgb m_customMainRgb;  // Remembered main RGB set via SetMainCustomRgb (null if not currently in use)

		/// <summary>
		/// These are compared by reference, so a new Rgb instance with the same values is resent.
		/// </summary>
		private Rgb m_lastMainRgbSentToTile;  // Remembered to make sure we don't resend needlessly
		private Rgb m_lastAltRgbSentToTile;
		/// <summary>
		/// Nullable so the first call always differs from it and sends the value.
		/// </summary>
		private byte? m_lastLedValueSentToTile;

		/// <summary>
		/// Send the specified RGB to the implementing class.
		/// </summary>
		/// <remarks>
		/// Only call if the RGB value actually needs sending (but don't need to track that yourself as the outer does)
		/// </remarks>
		protected abstract void SendMainRgbToTile(Rgb rgbColour);

		/// <summary>
		/// Send the specified Alt RGB to the implementing class.
		/// </summary>
		/// <remarks>
		/// Only call if the RGB value actually needs sending (but don't need to track that yourself as the outer does)
		/// </remarks>
		protected abstract void SendAltRgbToTile(Rgb rgbColour);

		/// <summary>
		/// Send the specified LED value (status/nominal) to the implementing class.
		/// </summary>
		/// <remarks>
		/// Only call if the value actually needs sending (but don't need to track that yourself as the outer does)
		/// </remarks>
		protected abstract void SendLedValueToTile(byte ledValue);

		protected RgbLed(PriroraDevice tile, int num): base(tile, num)
		{
		}

		/// <summary>
		/// This function should reset the queues and send everything to the device
		/// regardless of whether it changed or not.
		/// </summary>
		public override void Resend()
		{
			// Alt brightness is not overridden here, so it goes to the base no-op; the first and
			// last calls together send the full state once with force.
			lock (m_lockObject)
			{
				SendMainBrightness(true);
				SendAltBrightness(true);
				SendLedStatusBacklightColourAndBrightness(true);
			}
		}

		protected sealed override void SendBacklightState(bool forceSend = false)
		{
			SendLedStatusBacklightColourAndBrightness(forceSend);
		}

		protected sealed override void SendLedStatus(bool forceSend = false)
		{
			SendLedStatusBacklightColourAndBrightness(forceSend);
		}

		protected sealed override void SendMainColour(bool forceSend = false)
		{
			SendLedStatusBacklightColourAndBrightness(forceSend);
		}

		protected sealed override void SendAltColour(bool forceSend = false)
		{
			SendLedStatusBacklightColourAndBrightness(forceSend);
		}

		public sealed override bool SupportsVariableBrightness => false;

		protected override void SendMainBrightness(bool forceSend = false)
		{
			SendLedStatusBacklightColourAndBrightness(forceSend);
		}

		/// <summary>
		/// Set or clear a custom RGB for the nominal face.
		/// </summary>
		public void SetMainCustomRgb(Rgb customRgb)
		{
			lock (m_lockObject)
			{
				// Passing null clears the custom colour and returns to the colour derived from
				// MainColour.
				if (!ReferenceEquals(customRgb, m_customMainRgb))
				{
					m_customMainRgb = customRgb;
					SendLedStatusBacklightColourAndBrightness(false);
				}
			}
		}

		/// <summary>
		/// Every colour, status, brightness and backlight change funnels here, so the three values
		/// sent to the tile are always derived together from the current state.
		/// </summary>
		private void SendLedStatusBacklightColourAndBrightness(bool forceSend)
		{
			lock (m_lockObject)
			{
				Rgb mainRgb;
				Rgb altRgb;

				byte ledValue;

				// Backlit display overrides status, colour and brightness: both faces take the
				// backlight colour and the LED is held on.
				if (DisplayAsBacklit)
				{
					// RGB and value for when display unit is presented as backlit
					mainRgb = PriroraDeviceManager.BacklightColourRgb;
					altRgb = PriroraDeviceManager.BacklightColourRgb;
					ledValue = (byte)TileLedState.TileLedOn;
				}
				else
				{
					// RGB and value for when display unit is presented as normal (type 1 or 2)

					LedStatus ledStatus = LedStatus;
					LedStatus ledStatusToNow = ledStatus;

					// 0% nominal brightness is not valid for RGB LEDs, so emulate it by making
					// the status dim.
					if (MainBrightnessPercentage == 0.0)
					{
						// With zero main brightness the LED is sent as off, whatever its status.
						ledStatusToNow = LedStatus.Off;
					}
					else
					{
						// Special case: blinking LED with dim alt is like normally blinking.
						if (ledStatus == LedStatus.Flashing)
						{
							// Flashing and FlashingFast would map to pulse states; here they are
							// sent as plain blink, and Dim is sent as on, because dimming is done
							// through the colour instead.
							ledStatusToNow = LedStatus.Blink;
						}
						else if (ledStatus == LedStatus.FlashingFast)
						{
							ledStatusToNow = LedStatus.BlinkFast;
						}
						else if (ledStatus == LedStatus.Dim)
						{
							ledStatusToNow = LedStatus.On;
						}
						// else unchanged
					}

					// Dim is tested on the original status, not the remapped one, so a Dim LED
					// gets the dim RGB while its tile value is On.
					mainRgb = m_customMainRgb ?? ((ledStatus == LedStatus.Dim) ? RgbLedColours.ToTileDimRgb(MainColour) : RgbLedColours.ToTileRgb(MainColour));
					altRgb = (ledStatus == LedStatus.Dim) ? RgbLedColours.ToTileDimRgb(AltColour) : RgbLedColours.ToTileRgb(AltColour);
					ledValue = GetTileLedValueFromLedStatus(ledStatusToNow);
				}

				// Send only if changed
				if (!ReferenceEquals(mainRgb, m_lastMainRgbSentToTile) || forceSend)
				{
					m_lastMainRgbSentToTile = mainRgb;
					SendMainRgbToTile(mainRgb);
				}

				if (!ReferenceEquals(altRgb, m_lastAltRgbSentToTile) || forceSend)
				{
					m_lastAltRgbSentToTile = altRgb;
					SendAltRgbToTile(altRgb);
				}

				// A null last value never equals a byte, so the first send always goes through.
				if (ledValue != m_lastLedValueSentToTile || forceSend)
				{
					m_lastLedValueSentToTile = ledValue;
					SendLedValueToTile(ledValue);
				}
			}
		}
	}
}
