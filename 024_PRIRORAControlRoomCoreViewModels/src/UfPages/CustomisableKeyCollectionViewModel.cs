/*
 * Creates a fixed number of customisable key view models and registers each as a child named
 * "CustomKeys[i]". LoadInScope gives each key the caller's scope extended by that same indexed
 * name.
 */
using System.Runtime.CompilerServices;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.ViewModels.UfPages
{
    public class CustomisableKeyCollectionViewModel : LgxViewModel.LgxViewModel
    {
        /// <summary>
        /// The length is fixed at construction, and both loops walk this same array, so child names
        /// and scope names line up index by index.
        /// </summary>
        private readonly CustomisableKeyViewModel[] m_softKeyViewModels;

        public CustomisableKeyCollectionViewModel(int numSoftKeys)
        {
            // A numSoftKeys of zero gives no keys. A negative value makes this allocation throw
            // OverflowException.
            m_softKeyViewModels = new CustomisableKeyViewModel[numSoftKeys];

            for (var i = 0; i < m_softKeyViewModels.Length; i++)
            {
                m_softKeyViewModels[i] = new CustomisableKeyViewModel();
                AddChildViewModel(m_softKeyViewModels[i], $@"CustomKeys[{i}]");
            }
        }

        public void LoadInScope(ControlIdBuilder scope)
        {
            for (var i = 0; i < m_softKeyViewModels.Length; i++)
            {
                // With numSoftKeys 3, the keys load under CustomKeys[0], CustomKeys[1] and
                // CustomKeys[2].
                m_softKeyViewModels[i].LoadInScope(scope.AppendName($@"CustomKeys[{i}]"));
            }
        }
    }
}
