using System;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.ValdaRio;

namespace PRIRORA.DeviceManagement.IO.Leds
{
	/// <summary>
	/// An RGB LED the tile addresses by its number across all its boards: the main colour, the
	/// alternate colour and the LED state go as three separate messages, each queued under its own
	/// key per LED. Colours are scaled by the tile's red, green and blue factors on the way.
	/// </summary>
	public class BroadcastRgbLed : RgbLed
	{
		/// <summary>
		/// Each colour channel has four bits.
		/// </summary>
		private const int MaxChannelValue = 15;

		public BroadcastRgbLed(PriroraDevice tile, int num) : base(tile, num)
		{
		}

		protected override void SendMainRgbToTile(Rgb rgbColour)
		{
			SendRgb(MessageCodes.USB_SET_RGB_MAIN_COLOUR_EX, rgbColour);
		}

		protected override void SendAltRgbToTile(Rgb rgbColour)
		{
			SendRgb(MessageCodes.USB_SET_RGB_ALT_COLOUR_EX, rgbColour);
		}

		protected override void SendLedValueToTile(byte ledValue)
		{
			TxMessage message = TxMessage.Allocate(MessageCodes.USB_SET_RGB_LED_EX);
			message.AddUShort((ushort)m_num);
			message.AddByte(ledValue);
			message.End();
			m_tile.QueueForSend(GetMessageKey(MessageCodes.USB_SET_RGB_LED_EX), message);
		}

		private void SendRgb(byte messageCode, Rgb rgbColour)
		{
			var scaled = new Rgb(Scale(rgbColour.Red, m_tile.RedScalingFactor), Scale(rgbColour.Green, m_tile.GreenScalingFactor),
				Scale(rgbColour.Blue, m_tile.BlueScalingFactor));

			TxMessage message = TxMessage.Allocate(messageCode);
			message.AddUShort((ushort)m_num);
			message.AddUShort(scaled.GetBitValue());
			message.End();
			m_tile.QueueForSend(GetMessageKey(messageCode), message);
		}

		/// <summary>
		/// Rounded and kept to the four-bit range, e.g. 15 at 0.5 gives 8.
		/// </summary>
		private static byte Scale(byte channel, double factor)
		{
			return (byte)Math.Max(0, Math.Min(MaxChannelValue, Math.Round(channel * factor, MidpointRounding.AwayFromZero)));
		}

		public override string ToString()
		{
			return $"RgbLed {m_num} State {LedStatus}, Main {MainColour}, Alt {AltColour} Backlit {DisplayAsBacklit}";
		}
	}
}
