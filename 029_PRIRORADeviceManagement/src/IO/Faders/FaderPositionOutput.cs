using System.Globalization;

using PRIRORA.TempestSerialProtocol;

namespace PRIRORA.DeviceManagement.IO.Faders
{
	public class FaderPositionOutput : TileOutput
	{
		private const byte FaderPositionMessageId = 30;

		int m_position;

		public FaderPositionOutput(PriroraDevice tile, int num) : base(tile, num)
		{
			m_position = 0;
		}

		public int Position
		{
			get { return m_position; }
			set
			{
				lock (m_lockObject)
				{
					m_position = value;

					TxMessage txMsg = TxMessage.Allocate(FaderPositionMessageId);

					txMsg.AddByte((byte)this.m_num);
					// Sent as an unsigned 16 bit value; the 32767 high-resolution maximum fits,
					// negative values do not.
					txMsg.AddUShort((ushort)this.m_position);
					txMsg.End();

					// The message key is used as a format string with the output id, so later
					// positions can replace earlier ones under the same key.
					string queueKey = string.Format(CultureInfo.InvariantCulture, this.GetMessageKey(FaderPositionMessageId), m_outputId);

					// Don't need to bypass here.  If an ioreset occurs then we have to resend all settings and so it does not matter that
					// some parts of the resend bypass the queue but others don't.
					m_tile.QueueForSend(queueKey, txMsg);
				}
			}
		}
		
		public override void Resend()
		{
			lock (m_lockObject)
			{
				Position = m_position;
			}
		}
	}
}
