/*
 * Binds one program change control slot to functions named after a stored program change address.
 * A per-control IntConfigGenericFunction persists the address (-1 for none, up to 1000) and calls
 * UpdateProgramChangeAddress with it. A list function lets the user pick an address and writes the
 * pick into that stored function. UpdateProgramChangeAddress then points the tile slot and six GUI
 * slots at the matching ProgramChange<address> functions, or clears them, and shows the address in
 * the picker.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    public class ProgramChangeConfig
    {
        /// <summary>
        /// Legend shared by both functions of every instance.
        /// </summary>
        private static readonly string[] s_defaultLegend = new string[] { "MCC" };

        /// <summary>
        /// Picker whose displayed entry UpdateProgramChangeAddress keeps in step with the stored
        /// address.
        /// </summary>
        private readonly CallbackListIndexIntAssignerFunction m_programChangeAddressFunction;
        private readonly ProgramChangeSet m_programChangeTileSet;
        private readonly ProgramChangeSet m_programChangeViewModelSet;
        /// <summary>
        /// Used directly as the tile slot index, and through ProgramChangeSet.GetFunctionIndex to
        /// find this control's GUI slots.
        /// </summary>
        private readonly int m_programChangeControlNumber;
        private readonly int m_virtualMidiPort;

        /// <summary>
        /// Names are built from the GUI set's name and the control number: set "P" and control 2
        /// give "P2.AddressStore" and "P2.Address", so each control of a set gets its own stored
        /// function.
        /// </summary>
        public ProgramChangeConfig(ProgramChangeSet programChangeTileSet, ProgramChangeSet programChangeViewModelSet, int programChangeControlNumber, int virtualMidiPort, int defaultProgramChangeAddress, FileStorageFileId fileStorage, IRegistersFunctions revertFunction = null)
        {
            m_programChangeTileSet = programChangeTileSet;
            m_programChangeViewModelSet = programChangeViewModelSet;
            m_programChangeControlNumber = programChangeControlNumber;
            m_virtualMidiPort = virtualMidiPort;

            var programChangeGenericFunction = new IntConfigGenericFunction(programChangeViewModelSet.Name + programChangeControlNumber.ToString() + ".AddressStore", AssignerRegularity.MidiChannel, virtualMidiPort, 0, s_defaultLegend, defaultProgramChangeAddress, MidiCcIntConfigFunction.NoSelectedEntry, 1000, fileStorage, UpdateProgramChangeAddress);

            // Registered with the revert function, if given, so it can be reset along with the
            // other functions registered there.
            revertFunction?.RegisterFunction(programChangeGenericFunction);

            // A pick is written into the stored function through SetValue rather than applied
            // here, so the sets are bound only from that function's callback.
            m_programChangeAddressFunction = new CallbackListIndexIntAssignerFunction(programChangeViewModelSet.Name + programChangeControlNumber.ToString() + ".Address", AssignerRegularity.MidiChannel, virtualMidiPort, 0, s_defaultLegend, (x) => programChangeGenericFunction.SetValue(new RealValueEventArgs(x)), MidiCcIntConfigFunction.NoSelectedEntry, 1000);
        }

        /// <summary>
        /// Callback of the stored function. -1 clears the tile slot and the Channel, Bank, SubBank,
        /// ProgramChangeValue, Name and Colour GUI slots; any other address binds them to functions
        /// named after it.
        /// </summary>
        private void UpdateProgramChangeAddress(int programChangeAddress)
        {
            if (programChangeAddress == MidiCcIntConfigFunction.NoSelectedEntry)
            {
                m_programChangeTileSet.SetFunctionForControl(m_programChangeControlNumber, GroupBuilder.NoFunctionId);

                m_programChangeViewModelSet.SetFunctionForControl(ProgramChangeSet.GetFunctionIndex(m_programChangeControlNumber, ProgramChangeSet.ProgramChangeFunctionType.Channel), GroupBuilder.NoFunctionId);

                m_programChangeViewModelSet.SetFunctionForControl(ProgramChangeSet.GetFunctionIndex(m_programChangeControlNumber, ProgramChangeSet.ProgramChangeFunctionType.Bank), GroupBuilder.NoFunctionId);

                m_programChangeViewModelSet.SetFunctionForControl(ProgramChangeSet.GetFunctionIndex(m_programChangeControlNumber, ProgramChangeSet.ProgramChangeFunctionType.SubBank), GroupBuilder.NoFunctionId);

                m_programChangeViewModelSet.SetFunctionForControl(ProgramChangeSet.GetFunctionIndex(m_programChangeControlNumber, ProgramChangeSet.ProgramChangeFunctionType.ProgramChangeValue), GroupBuilder.NoFunctionId);

                m_programChangeViewModelSet.SetFunctionForControl(ProgramChangeSet.GetFunctionIndex(m_programChangeControlNumber, ProgramChangeSet.ProgramChangeFunctionType.Name), GroupBuilder.NoFunctionId);

                m_programChangeViewModelSet.SetFunctionForControl(ProgramChangeSet.GetFunctionIndex(m_programChangeControlNumber, ProgramChangeSet.ProgramChangeFunctionType.Colour), GroupBuilder.NoFunctionId);
            }
            else
            {
                // Example: address 18 binds the tile slot to ProgramChange18.Switch, while the GUI
                // slots take the per-field suffixes below.
                m_programChangeTileSet.SetFunctionForControl(m_programChangeControlNumber, new FunctionId("ProgramChange" + programChangeAddress.ToString() + ".Switch", AssignerRegularity.MidiChannel, m_virtualMidiPort, 0));

                // Each GUI slot is bound to the function of its own name (Channel to ".Channel",
                // Name to ".CustomLabel").
                m_programChangeViewModelSet.SetFunctionForControl(ProgramChangeSet.GetFunctionIndex(m_programChangeControlNumber, ProgramChangeSet.ProgramChangeFunctionType.Channel), new FunctionId("ProgramChange" + programChangeAddress.ToString() + ".Channel", AssignerRegularity.MidiChannel, m_virtualMidiPort, 0));

                m_programChangeViewModelSet.SetFunctionForControl(ProgramChangeSet.GetFunctionIndex(m_programChangeControlNumber, ProgramChangeSet.ProgramChangeFunctionType.Bank), new FunctionId("ProgramChange" + programChangeAddress.ToString() + ".Bank", AssignerRegularity.MidiChannel, m_virtualMidiPort, 0));

                m_programChangeViewModelSet.SetFunctionForControl(ProgramChangeSet.GetFunctionIndex(m_programChangeControlNumber, ProgramChangeSet.ProgramChangeFunctionType.SubBank), new FunctionId("ProgramChange" + programChangeAddress.ToString() + ".SubBank", AssignerRegularity.MidiChannel, m_virtualMidiPort, 0));

                m_programChangeViewModelSet.SetFunctionForControl(ProgramChangeSet.GetFunctionIndex(m_programChangeControlNumber, ProgramChangeSet.ProgramChangeFunctionType.ProgramChangeValue), new FunctionId("ProgramChange" + programChangeAddress.ToString() + ".ProgramChangeValue", AssignerRegularity.MidiChannel, m_virtualMidiPort, 0));

                m_programChangeViewModelSet.SetFunctionForControl(ProgramChangeSet.GetFunctionIndex(m_programChangeControlNumber, ProgramChangeSet.ProgramChangeFunctionType.Name), new FunctionId("ProgramChange" + programChangeAddress.ToString() + ".CustomLabel", AssignerRegularity.MidiChannel, m_virtualMidiPort, 0));

                m_programChangeViewModelSet.SetFunctionForControl(ProgramChangeSet.GetFunctionIndex(m_programChangeControlNumber, ProgramChangeSet.ProgramChangeFunctionType.Colour), new FunctionId("ProgramChange" + programChangeAddress.ToString() + ".Colour", AssignerRegularity.MidiChannel, m_virtualMidiPort, 0));
            }

            // Runs in both branches, so the picker shows -1 after a clear.
            m_programChangeAddressFunction.DisplayListEntry(programChangeAddress);
        }
    }
}
