/*
 * Creates a fixed number of program change control view models and registers each as a child named
 * "Control[i]". LoadInScope gives each control the caller's scope extended by that same indexed
 * name.
 */
using System.Runtime.CompilerServices;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.ViewModels.UfPages
{
    public class ProgramChangeControlCollectionViewModel : LgxViewModel.LgxViewModel
    {
        private readonly ProgramChangeControlViewModel[] m_programChangeControlViewModels;

        public ProgramChangeControlCollectionViewModel(int numControls)
        {
            // A numControls of zero gives no controls. A negative value makes this allocation
            // throw OverflowException.
            m_programChangeControlViewModels = new ProgramChangeControlViewModel[numControls];

            for (var i = 0; i < m_programChangeControlViewModels.Length; i++)
            {
                m_programChangeControlViewModels[i] = new ProgramChangeControlViewModel();
                AddChildViewModel(m_programChangeControlViewModels[i], $@"Control[{i}]");
            }
        }

        public void LoadInScope(ControlIdBuilder scope)
        {
            for (var i = 0; i < m_programChangeControlViewModels.Length; i++)
            {
                // These indexed names are the same strings MidiCcControlCollectionViewModel uses,
                // so controls of the two collections are told apart only by the scope each
                // collection receives.
                m_programChangeControlViewModels[i].LoadInScope(scope.AppendName($@"Control[{i}]"));
            }
        }
    }
}
