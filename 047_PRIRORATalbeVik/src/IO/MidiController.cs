/*
 * Base class for a MIDI connector identified by its connector number. Subclasses implement
 * sending. Received bytes enter through ReceivedMidiData, which wraps them together with the
 * length and daisy-chain position and raises ReceivedData for subscribers.
 */
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik.IO
{
    public abstract class MidiController
    {
        private readonly int m_connectorNum;

        public abstract void SendData(byte[] data, int daisyChainIndex = 0);

        protected MidiController(int connectorNum)
        {
            m_connectorNum = connectorNum;
        }

        public int Index
        {
            get { return m_connectorNum; }
        }

        public void ReceivedMidiData(int daisyChainIndex, int length, byte[] data)
        {
            OnReceivedData(new MidiDataEventArgs(data, length, daisyChainIndex));
        }

        public event EventHandler<MidiDataEventArgs> ReceivedData;

        void OnReceivedData(MidiDataEventArgs e)
        {
            // The delegate is copied to a local before the null check, so a subscriber removed on
            // another thread between the check and the call cannot cause a null dereference.
            var handler = ReceivedData;
            handler?.Invoke(this, e);
        }
    }

    public class MidiDataEventArgs : EventArgs
    {
        private readonly byte[] m_data;
        private readonly int m_length;
        private readonly int m_daisyChainIndex;

        /// <summary>
        /// The length is stored as given, next to the array. The array itself is kept as the same
        /// reference.
        /// </summary>
        public MidiDataEventArgs(byte[] data, int length, int daisyChainIndex = 0)
        {
            m_length = length;
            m_daisyChainIndex = daisyChainIndex;
            m_data = data;
        }

        public byte[] Data
        {
            get
            {
                return m_data;
            }
        }

        public int Length
        {
            get
            {
                return m_length;
            }
        }

        public int DaisyChainIndex
        {
            get
            {
                return m_daisyChainIndex;
            }
        }
    }
}
