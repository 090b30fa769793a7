using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    /// <summary>
    /// Links one program-change slot to a stored address (1-1000 or unassigned) and points the tile
    /// set and GUI set entries at the functions for that address.
    /// </summary>
    public class ProgramChangeConfig
    {
        private static readonly string[] s_defaultLegend = new string[] { "MCC" };

        private readonly CallbackListIndexIntAssignerFunction m_programChangeAddressFunction;
        private readonly ProgramChangeSet m_programChangeTileSet;
        private readonly ProgramChangeSet m_programChangeViewModelSet;
        private readonly int m_programChangeControlNumber;
        private readonly int m_virtualMidiPort;

        public ProgramChangeConfig(ProgramChangeSet programChangeTileSet, ProgramChangeSet programChangeViewModelSet, int programChangeControlNumber, int virtualMidiPort, int defaultProgramChangeAddress, FileStorageFileId fileStorage, IRegistersFunctions revertFunction = null)
        {
            m_programChangeTileSet = programChangeTileSet;
            m_programChangeViewModelSet = programChangeViewModelSet;
            m_programChangeControlNumber = programChangeControlNumber;
            m_virtualMidiPort = virtualMidiPort;

            // The stored address is what gets persisted and reset; the list function below only
            // writes into it.
            var programChangeGenericFunction = new IntConfigGenericFunction(programChangeViewModelSet.Name + programChangeControlNumber.ToString() + ".AddressStore", AssignerRegularity.MidiChannel, virtualMidiPort, 0, s_defaultLegend, defaultProgramChangeAddress, MidiCcIntConfigFunction.NoSelectedEntry, 1000, fileStorage, UpdateProgramChangeAddress);

            revertFunction?.RegisterFunction(programChangeGenericFunction);

            // Writing a list index straight into the stored value runs UpdateProgramChangeAddress
            // through the store's callback.
            m_programChangeAddressFunction = new CallbackListIndexIntAssignerFunction(programChangeViewModelSet.Name + programChangeControlNumber.ToString() + ".Address", AssignerRegularity.MidiChannel, virtualMidiPort, 0, s_defaultLegend, (x) => programChangeGenericFunction.SetValue(new RealValueEventArgs(x)), MidiCcIntConfigFunction.NoSelectedEntry, 1000);
        }

        private void UpdateProgramChangeAddress(int programChangeAddress)
        {
            // Unassigned clears the tile control and all six GUI entries together.
            if (programChangeAddress == MidiCcIntConfigFunction.NoSelectedEntry)
            {
                m_programChangeTileSet.SetFunctionForControl(m_programChangeControlNumber, GroupBuilder.NoFunctionId);

                m_programChangeViewModelSet.SetFunctionForControl(ProgramChangeSet.GetFunctionIndex(m_programChangeControlNumber, ProgramChangeSet.ProgramChangeFunctionType.PortString), GroupBuilder.NoFunctionId);

                m_programChangeViewModelSet.SetFunctionForControl(ProgramChangeSet.GetFunctionIndex(m_programChangeControlNumber, ProgramChangeSet.ProgramChangeFunctionType.ChannelString), GroupBuilder.NoFunctionId);

                m_programChangeViewModelSet.SetFunctionForControl(ProgramChangeSet.GetFunctionIndex(m_programChangeControlNumber, ProgramChangeSet.ProgramChangeFunctionType.BankString), GroupBuilder.NoFunctionId);

                m_programChangeViewModelSet.SetFunctionForControl(ProgramChangeSet.GetFunctionIndex(m_programChangeControlNumber, ProgramChangeSet.ProgramChangeFunctionType.SubBankString), GroupBuilder.NoFunctionId);

                m_programChangeViewModelSet.SetFunctionForControl(ProgramChangeSet.GetFunctionIndex(m_programChangeControlNumber, ProgramChangeSet.ProgramChangeFunctionType.ProgramChangeString), GroupBuilder.NoFunctionId);

                m_programChangeViewModelSet.SetFunctionForControl(ProgramChangeSet.GetFunctionIndex(m_programChangeControlNumber, ProgramChangeSet.ProgramChangeFunctionType.LabelString), GroupBuilder.NoFunctionId);
            }
            else
            {
                m_programChangeTileSet.SetFunctionForControl(m_programChangeControlNumber, new FunctionId("ProgramChange" + programChangeAddress.ToString() + ".Switch", AssignerRegularity.MidiChannel, m_virtualMidiPort, 0));

                // Each GUI slot is bound to the next function name in the list (PortString to
                // ".Channel", ChannelString to ".Bank", and so on). Keep that pairing unchanged,
                // because GUI entries follow the slot, not the name.
                m_programChangeViewModelSet.SetFunctionForControl(ProgramChangeSet.GetFunctionIndex(m_programChangeControlNumber, ProgramChangeSet.ProgramChangeFunctionType.PortString), new FunctionId("ProgramChange" + programChangeAddress.ToString() + ".Channel", AssignerRegularity.MidiChannel, m_virtualMidiPort, 0));

                m_programChangeViewModelSet.SetFunctionForControl(ProgramChangeSet.GetFunctionIndex(m_programChangeControlNumber, ProgramChangeSet.ProgramChangeFunctionType.ChannelString), new FunctionId("ProgramChange" + programChangeAddress.ToString() + ".Bank", AssignerRegularity.MidiChannel, m_virtualMidiPort, 0));

                m_programChangeViewModelSet.SetFunctionForControl(ProgramChangeSet.GetFunctionIndex(m_programChangeControlNumber, ProgramChangeSet.ProgramChangeFunctionType.BankString), new FunctionId("ProgramChange" + programChangeAddress.ToString() + ".SubBank", AssignerRegularity.MidiChannel, m_virtualMidiPort, 0));

                m_programChangeViewModelSet.SetFunctionForControl(ProgramChangeSet.GetFunctionIndex(m_programChangeControlNumber, ProgramChangeSet.ProgramChangeFunctionType.SubBankString), new FunctionId("ProgramChange" + programChangeAddress.ToString() + ".ProgramChangeValue", AssignerRegularity.MidiChannel, m_virtualMidiPort, 0));

                m_programChangeViewModelSet.SetFunctionForControl(ProgramChangeSet.GetFunctionIndex(m_programChangeControlNumber, ProgramChangeSet.ProgramChangeFunctionType.ProgramChangeString), new FunctionId("ProgramChange" + programChangeAddress.ToString() + ".CustomLabel", AssignerRegularity.MidiChannel, m_virtualMidiPort, 0));

                m_programChangeViewModelSet.SetFunctionForControl(ProgramChangeSet.GetFunctionIndex(m_programChangeControlNumber, ProgramChangeSet.ProgramChangeFunctionType.LabelString), new FunctionId("ProgramChange" + programChangeAddress.ToString() + ".Colour", AssignerRegularity.MidiChannel, m_virtualMidiPort, 0));
            }

            // Runs on both paths so the list always shows the stored address, including
            // unassigned.
            m_programChangeAddressFunction.DisplayListEntry(programChangeAddress);
        }
    }
}
