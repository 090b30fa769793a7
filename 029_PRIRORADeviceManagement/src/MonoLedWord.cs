/*
 * Keeps a 16-bit word for one mono LED output of a device and sends it as a USB_SET_MONO_LED_WORD
 * message whenever the value changes or Resend is called. A shared lock keeps the stored word and
 * the message built from it consistent across threads.
 */
using PRIRORA.DeviceManagement.IO;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.ValdaRio;

namespace PRIRORA.DeviceManagement
{
    public class MonoLedWord : TileOutput
    {
        public MonoLedWord(PriroraDevice tile, int num)
            : base(tile, num)
        {
            m_word = 0;
        }

        public ushort Word
        {
            get { return m_word; }
            set
            {
                lock (m_lockObject)
                {
                    // Setting the same value again sends nothing.
                    if (value != m_word)
                    {
                        m_word = value;
                        Send();
                    }
                }
            }
        }

        /// <summary>
        /// Sends the current word even if it has not changed.
        /// </summary>
        public override void Resend()
        {
            lock (m_lockObject)
            {
                Send();
            }
        }

        /// <summary>
        /// Callers must hold m_lockObject. The message carries the output number as one byte,
        /// followed by the word.
        /// </summary>
        private void Send()
        {
            TxMessage msg = TxMessage.Allocate(MessageCodes.USB_SET_MONO_LED_WORD);
            msg.AddByte((byte)m_num);
            msg.AddUShort(m_word);
            msg.End();

            // Queued under a key derived from the message code.
            m_tile.QueueForSend(GetMessageKey(MessageCodes.USB_SET_MONO_LED_WORD), msg, false);
        }

        private ushort m_word;
    }
}
