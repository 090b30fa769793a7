/*
 * Wraps one MIDI CC value as a knob-style generic function with MementoFileStorage storage in the
 * User category, and keeps it in step with the DAW. SetAndSendValue applies a value locally and
 * also sends it on the configured port, channel and CC number. Values arriving from the DAW
 * through the registered callback are only applied locally. UpdateHardware hands the current
 * integer value to the callback given at construction.
 */
using System;
using PRIRORA.DawControlAssigner;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    internal class MidiCcConfigIntRealGenericFunction : IntRealGenericFunction
    {
        private readonly Action<int> UpdateMidiCcValue;
        private readonly int m_portNum;
        private readonly int m_midiChannel;
        private readonly int m_midiNumber;

        public MidiCcConfigIntRealGenericFunction(string name,
                                                     AssignerRegularity regularity,
                                                     int regular,
                                                     int index,
                                                     int port,
                                                     int channel,
                                                     int midiNumber,
                                                     string[] legends,
                                                     int initialValue,
                                                     int minValue,
                                                     int maxValue,
                                                     FileStorageFileId fileId,
                                                     Action<int> callback)
            : base(new RealValueEventArgs(initialValue), minValue, maxValue, double.NaN, double.NaN)
        {
            // UpdateHardware invokes this callback without a null check, so callers must supply
            // one.
            UpdateMidiCcValue = callback;
            m_portNum = port;
            m_midiChannel = channel;
            m_midiNumber = midiNumber;
            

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
            
            // Registration comes last, after the function and its storage are set up. It keys the
            // port's handler by channel and CC number, so matching incoming messages reach
            // ValueReceivedFromDaw.
            DawControlManager.TheDawControlManager.GetCallbackMidiCcActionHandler(m_portNum).RegisterCallback(m_midiChannel, m_midiNumber, ValueReceivedFromDaw);
        }

        public void SetAndSendValue(RealValueEventArgs args)
        { 
            SetValue(args);
            // The stored channel is 1-based and is sent 0-based, so channel 1 goes out as 0 and
            // channel 16 as 15.
            DawControlManager.TheDawControlManager.SendMessage(m_portNum,  m_midiChannel - 1, m_midiNumber, args.RealValueAsInt);
        }

        private void ValueReceivedFromDaw(int value)
        {
            // This applies the incoming value without calling SendMessage, so a value from the DAW
            // is not echoed back to it.
            SetValue(new RealValueEventArgs(value));
        }

        protected override void UpdateHardware() => UpdateMidiCcValue.Invoke(CurrentIntValue);
    }
}
