/*
 * Creates every MIDI CC and program change function at start-up. For each regular of the
 * ControlRoomMidi regularity, it targets that regular's first virtual MIDI port. It builds one
 * MidiCcFunctions per CC number and channel, then 1000 program change slots. It also supplies the
 * naming scheme for the CC functions.
 */
using PRIRORA.NetworkTypes;

using PRIRORA.ControlRoomCore.Daw;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    public static class MidiCcFunctionsBuilder
    {
        public static void BuildFunctions()
        {
            // Per regular this builds 16 × 128 = 2048 CC function sets plus 1000 program change
            // sets. The created objects are not kept here.
            foreach (var regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.ControlRoomMidi))
            {
                var portRegular = LayerToVirtualMidiPortMapper.GetFirstVirtualMidiPortForDaw(regular);
                for (int midiChannel = 1; midiChannel <= 16; midiChannel++)
                {
                    for (int i = 0; i <= 127; i++)
                    {
                        new MidiCcFunctions(GetMidiFunctionNameFromValues(i, midiChannel), portRegular, i, midiChannel);
                    }
                }

                for (int programChangeConfigNumber = 1; programChangeConfigNumber <= 1000; programChangeConfigNumber++)
                {
                    // Each slot defaults to MIDI channel 1, bank 0, sub-bank 0 and program 0.
                    new ProgramChangeFunctions(programChangeConfigNumber, portRegular, 1, 0, 0, 0);
                }
            }
        }

        /// <summary>
        /// For example, CC 7 on channel 1 gives "MidiCc7.MidiChannel1". The name is unique per CC
        /// and channel, but not per port.
        /// </summary>
        public static string GetMidiFunctionNameFromValues(int midiCc, int midiChannel)
        {
            return $"MidiCc{midiCc}.MidiChannel{midiChannel}";
        }
    }
}
