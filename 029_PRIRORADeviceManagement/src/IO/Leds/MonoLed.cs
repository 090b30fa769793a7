/*
 * Drives a single-colour tile LED by turning the inherited status, brightness and backlight
 * settings into three messages: main level, alt level and on/off value. These are queued on the
 * owning device. Every base-class send hook goes through one method that computes all three bytes
 * and sends only those that differ from the last value sent, unless forced. Resend forces all
 * three while holding the shared lock. Percentages map to bytes 0–255, and backlit display uses a
 * fixed level with the LED value 1.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.ValdaRio;

namespace PRIRORA.DeviceManagement.IO.Leds
{
	public class MonoLed : TileLed
	{
		private const byte MaxTileBrightness = byte.MaxValue;

		private const float BacklightBrightnessPercentage = 0f;

		private const double DimLedBrightnessFraction = 0.2;

		/// <summary>
		/// Evaluates to 0 because the backlight percentage is 0, so backlit display sends zero main
		/// and alt levels while the LED value is 1.
		/// </summary>
		private static readonly byte s_tileBacklightBrightnessValue =
			ConvertBrightnessPercentageToByte(BacklightBrightnessPercentage);
		/// <summary>
		/// These start as null, and a byte never equals null, so the first send after construction
		/// transmits every value even without forcing.
		/// </summary>
		private byte? m_lastMainBrightnessSentToTile;
		private byte? m_lastAltBrightnessSentToTile;
		private byte? m_lastLedValueSentToTile;

		public MonoLed(PriroraDevice tile, int num)
			: base(tile, num)
		{
		}

		/// <summary>
		/// Scales 0–100 onto 0–255 and truncates toward zero. For example, 50 gives 255 * 50 / 100
		/// = 127.5, which becomes 127.
		/// </summary>
		private static byte ConvertBrightnessPercentageToByte(double percentage )
		{
			return (byte)(MaxTileBrightness * percentage / 100.0);
		}

		protected void SendLedValueToTile(byte ledValue)
		{
			TxMessage message = TxMessage.Allocate(MessageCodes.USB_MONO_LED_EXTENDED_CMD_SET);
			message.AddByte(MessageCodes.USB_MONO_LED_EXTENDED_CMD_SET_MONO_LED);
			// The LED is addressed by its number, sent as a ushort after the subcommand byte.
			message.AddUShort((ushort)m_num);
			message.AddByte(ledValue);
			message.End();
			m_tile.QueueForSend($"SetMonoLedValue{m_num}", message);
		}

		protected void SendMainBrightnessToTile(byte brightness)
		{
			TxMessage message = TxMessage.Allocate(MessageCodes.USB_MONO_LED_EXTENDED_CMD_SET);
			message.AddByte(MessageCodes.USB_MONO_LED_EXTENDED_CMD_SET_MONO_LED_MAIN_LEVEL);
			message.AddUShort((ushort)m_num);
			message.AddByte(brightness);
			message.End();
			m_tile.QueueForSend($"SetMonoLedMainLevel{m_num}", message);
		}

		protected void SendAltBrightnessToTile(byte brightness)
		{
			TxMessage message = TxMessage.Allocate(MessageCodes.USB_MONO_LED_EXTENDED_CMD_SET);
			message.AddByte(MessageCodes.USB_MONO_LED_EXTENDED_CMD_SET_MONO_LED_ALT_LEVEL);
			message.AddUShort((ushort)m_num);
			message.AddByte(brightness);
			message.End();
			m_tile.QueueForSend($"SetMonoLedAltLevel{m_num}", message);
		}

		public override void Resend()
		{
			lock (m_lockObject)
			{
				// Forcing bypasses the last-sent comparison, so all three messages are queued
				// again.
				SendLedStatusBacklightAndBrightness(true);
			}
		}

		protected override void SendLedStatus(bool forceSend = false) => SendLedStatusBacklightAndBrightness(forceSend);

		public override bool SupportsVariableBrightness => true;

		protected override void SendMainBrightness(bool forceSend = false) => SendLedStatusBacklightAndBrightness(forceSend);

		protected override void SendAltBrightness(bool forceSend = false) => SendLedStatusBacklightAndBrightness(forceSend);

		protected override void SendBacklightState(bool forceSend = false) => SendLedStatusBacklightAndBrightness(forceSend);

		/// <summary>
		/// Computes main level, alt level and LED value together, then sends each one only if it
		/// changed or forceSend is set. The main and alt levels are queued before the LED value.
		/// </summary>
		private void SendLedStatusBacklightAndBrightness(bool forceSend)
		{
			byte mainBrightness;
			byte altBrightness;
			byte ledValue;
			if (DisplayAsBacklit)
			{
				mainBrightness = s_tileBacklightBrightnessValue;
				altBrightness = s_tileBacklightBrightnessValue;
				ledValue = 1;
			}
			else
			{
				LedStatus ledStatus = LedStatus;
				mainBrightness = ConvertBrightnessPercentageToByte(MainBrightnessPercentage);
				altBrightness = ConvertBrightnessPercentageToByte(AltBrightnessPercentage);
				if (ledStatus == LedStatus.Dim)
				{
					// Dim reuses the requested levels at 20% and is then sent as On, so the
					// dimness lives only in the levels. For example, 100% gives 255, which becomes
					// 51.
					mainBrightness = (byte)(mainBrightness * DimLedBrightnessFraction);
					altBrightness = (byte)(altBrightness * DimLedBrightnessFraction);
					ledStatus = LedStatus.On;
				}
				// Only On or Off reaches here, since Dim has already been turned into On.
				ledValue = GetTileLedValueFromLedStatus(ledStatus);
			}

			if (mainBrightness != m_lastMainBrightnessSentToTile || forceSend)
			{
				m_lastMainBrightnessSentToTile = mainBrightness;
				SendMainBrightnessToTile(mainBrightness);
			}

			if (altBrightness != m_lastAltBrightnessSentToTile || forceSend)
			{
				m_lastAltBrightnessSentToTile = altBrightness;
				SendAltBrightnessToTile(altBrightness);
			}

			if (ledValue != m_lastLedValueSentToTile || forceSend)
			{
				m_lastLedValueSentToTile = ledValue;
				SendLedValueToTile(ledValue);
			}
		}

		public override string ToString()
		{
			return $"Monoled {m_num} State {LedStatus}, Main percentage {MainBrightnessPercentage}, Alt percentage {AltBrightnessPercentage} Backlit {DisplayAsBacklit}";
		}
	}
}
