/*
 * Holds a MIDI program-change setup (channel, bank, sub-bank and program number) as one packed
 * integer, so the generic function framework can store it as a single value. Each setter limits
 * its field's range under a lock and then repacks all four fields, calling SetValue only when the
 * packed value changes. UpdateHardware works the other way: it unpacks the current value into the
 * fields and passes them to the callback given at construction. SendConfiguredProgramChange sends
 * a snapshot of the four fields to the DAW on the configured port.
 */
using System;
using PRIRORA.DawControlAssigner;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    public class ProgramChangeConfigIntGenericFunction : IntRealGenericFunction
    {
        private Action<int, int, int, int> UpdateProgramChangeConfiguration;
        private readonly int m_portNum;
        private int m_midiChannel;
        private int m_bank;
        private int m_subBank;
        private int m_programChange;
        /// <summary>
        /// Guards the four configuration fields so that every read takes all four from the same
        /// moment. The lock is never held while calling SetValue, the DAW or the callback.
        /// </summary>
        private readonly object m_configurationLock = new object();

        public const int NoSelectedEntry = -1;

        public ProgramChangeConfigIntGenericFunction(string name,
                                                     AssignerRegularity regularity,
                                                     int regular,
                                                     int index,
                                                     int port,
                                                     int channel,
                                                     int bank,
                                                     int subBank,
                                                     int programChange,
                                                     string[] legends,
                                                     int minValue,
                                                     int maxValue,
                                                     FileStorageFileId fileId,
                                                     Action<int, int, int, int> callback)
            : base(new RealValueEventArgs(GenerateProgramChangeStorageValue(channel, bank, subBank, programChange)), minValue, maxValue, double.NaN, double.NaN)
        {
            UpdateProgramChangeConfiguration = callback;
            m_portNum = port;
            m_midiChannel = channel;
            m_bank = bank;
            m_subBank = subBank;
            m_programChange = programChange;
            
            var functionId = new FunctionId(name, regularity, regular, index);
            SetFunctions(
                new KnobGenericAssignerFunction(functionId,
                                                DisplayAs.ValueAsType,
                                                legends,
                                                this,
                                                false,
                                                ScaleType.Linear,
                                                double.NaN,
                                                double.NaN,
                                                1,
                                                DisplayUnits.Decimals),
                new MementoFileStorageGenericStorage(this, fileId, FileStorageCategory.User),
                new NoGenericGrouping(this));
        }

        public void SetChannel(int value)
        {
            lock (m_configurationLock)
            {
                // The 1-16 range keeps (channel - 1) within the four bits that the packed value
                // reserves for the channel.
                value = RangeLimitHelper.RangeLimit(value, 1, 16);
                m_midiChannel = value;
            }

            CompressAndStoreConfiguration();
        }
        
        public void SetBank(int value)
        {
            lock (m_configurationLock)
            {
                // 0-127 is exactly the seven-bit field that bank, sub-bank and program each get in
                // the packed value.
                value = RangeLimitHelper.RangeLimit(value, 0, 127);
                m_bank = value;
            }
            
            CompressAndStoreConfiguration();
        }
        
        public void SetSubBank(int value)
        {
            lock (m_configurationLock)
            {
                value = RangeLimitHelper.RangeLimit(value, 0, 127);
                m_subBank = value;
            }
            
            CompressAndStoreConfiguration();
        }
        
        public void SetProgramChange(int value)
        {
            lock (m_configurationLock)
            {
                value = RangeLimitHelper.RangeLimit(value, 0, 127);
                m_programChange = value;
            }

            CompressAndStoreConfiguration();
        }

        /// <summary>
        /// Copies the fields under the lock, then packs and stores the result outside it. The
        /// comparison skips SetValue when a setter leaves the packed value unchanged, for example
        /// when it sets a bank that is already set.
        /// </summary>
        private void CompressAndStoreConfiguration()
        {
            int channel;
            int bank;
            int subBank;
            int programChange;
            
            lock (m_configurationLock)
            {
                channel = m_midiChannel;
                bank = m_bank;
                subBank = m_subBank;
                programChange = m_programChange;
            }
            
            // create value  - this will need adjusted if max values change
            var storageValue = GenerateProgramChangeStorageValue(channel, bank, subBank, programChange);

            if (CurrentIntValue != storageValue)
            {
                SetValue(new RealValueEventArgs(storageValue));
            }
        }

        /// <summary>
        /// Program sits in bits 0-6, sub-bank in bits 7-13 and bank in bits 14-20. For example,
        /// channel 2, bank 3, sub-bank 1 and program 5 give 5 + (1 &lt;&lt; 7) + (3 &lt;&lt; 14) +
        /// (1 &lt;&lt; 21) = 5 + 128 + 49152 + 2097152 = 2146437.
        /// </summary>
        private static int GenerateProgramChangeStorageValue(int channel, int bank, int subBank, int programChange)
        {
            // bit coding each entry, but using 7 bit data values, 16 represents the maximum value that would be passed in
            // bits 21-24 hold the channel, giving 16 options

            // use decrement for channel as it has no 0 option
            var storageValue = programChange;
            storageValue += subBank << 7;
            storageValue += bank << 14;
            storageValue += (channel - 1) << 21;
            return storageValue;
        }

        public void SendConfiguredProgramChange()
        {
            int channel;
            int bank;
            int subBank;
            int programChange;
            
            lock (m_configurationLock)
            {
                channel = m_midiChannel;
                bank = m_bank;
                subBank = m_subBank;
                programChange = m_programChange;
            }
            
            // The channel is sent 0-based, so a stored channel 1 goes out as 0; the other values
            // are sent as stored.
            DawControlManager.TheDawControlManager.SendProgramChangeMessage(m_portNum, channel - 1, bank, subBank, programChange);
        }

        protected override void UpdateHardware()
        {
            int programChange;
            int subBank;
            int bank;
            int midiChannel;
            lock (m_configurationLock)
            {
                // mask value off and store locally
                m_programChange = CurrentIntValue & 0x7F;
                m_subBank = (CurrentIntValue >> 7) & 0x7F;
                m_bank = (CurrentIntValue >> 14) & 0x7F;
                m_midiChannel = ((CurrentIntValue >> 21) & 0xF) + 1;

                programChange = m_programChange;
                subBank = m_subBank;
                bank = m_bank;
                midiChannel = m_midiChannel;
            }
            
            // The callback receives the decoded values in the order channel, bank, sub-bank,
            // program, and is called outside the lock.
            UpdateProgramChangeConfiguration(midiChannel, bank, subBank, programChange); // update the display when it needs updated
        }
    }
}
