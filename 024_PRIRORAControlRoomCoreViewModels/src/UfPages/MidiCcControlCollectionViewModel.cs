/*
 * Creates a fixed number of MIDI CC control view models and registers each as a child named
 * "Control[i]". LoadInScope hands each control the caller's scope extended by that same indexed
 * name.
 */
using System.Runtime.CompilerServices;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.ViewModels.UfPages
{
    public class MidiCcControlCollectionViewModel : LgxViewModel.LgxViewModel
    {
        private readonly MidiCcControlViewModel[] m_midiCcControlViewModels;

        public MidiCcControlCollectionViewModel(int numControls)
        {
            // A numControls of zero gives no controls. A negative value makes this allocation
            // throw OverflowException.
            m_midiCcControlViewModels = new MidiCcControlViewModel[numControls];

            for (var i = 0; i < m_midiCcControlViewModels.Length; i++)
            {
                m_midiCcControlViewModels[i] = new MidiCcControlViewModel();
                AddChildViewModel(m_midiCcControlViewModels[i], $@"Control[{i}]");
            }
        }

        public void LoadInScope(ControlIdBuilder scope)
        {
            for (var i = 0; i < m_midiCcControlViewModels.Length; i++)
            {
                // With numControls 2, the controls load under Control[0] and Control[1].
                m_midiCcControlViewModels[i].LoadInScope(scope.AppendName($@"Control[{i}]"));
            }
        }
    }
}
