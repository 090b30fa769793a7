/*
 * Holds a fixed set of user keys, each pairing a switch/LED control with an enum control of type
 * UserKeyAssignment. The constructor and LoadInScope loop over the same indexes and take every
 * child's name from the same two helpers. As a result, registration and binding use identical
 * names.
 */
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.ViewModels.PRIRORA12
{
    public class Prirora12UserKeysViewModel : LgxViewModel.LgxViewModel
    {
        /// <summary>
        /// Sizes both arrays and bounds both loops, so the names run from [0] to [NumUserKeys-1].
        /// </summary>
        private const int NumUserKeys = 3;

        public Prirora12UserKeysViewModel()
        {
            m_userKeys = new LgxSwitchLedAssignerControlViewModel[NumUserKeys];
            m_userKeyAssignments = new LgxEnumAssignerControlViewModel<UserKeyAssignment>[NumUserKeys];

            for (var i = 0; i < NumUserKeys; ++i)
            {
                AddChildViewModel(m_userKeys[i] = new LgxSwitchLedAssignerControlViewModel(), BuildUserKeyVmName(i));
                AddChildViewModel(m_userKeyAssignments[i] = new LgxEnumAssignerControlViewModel<UserKeyAssignment>(), BuildUserKeyAssignmentVmName(i));
            }
        }

        public void LoadInScope(ControlIdBuilder scope)
        {
            for (var i = 0; i < NumUserKeys; ++i)
            {
                m_userKeys[i].BuildAssignerControl(scope, BuildUserKeyVmName(i));
                m_userKeyAssignments[i].BuildAssignerControl(scope, BuildUserKeyAssignmentVmName(i));
            }
        }

        /// <summary>
        /// For example, index 1 gives "UserKey[1]", and the assignment helper gives
        /// "UserKeyAssignment[1]" for the same key.
        /// </summary>
        private static string BuildUserKeyVmName(int userKeyIndex)
        {
            return $"UserKey[{userKeyIndex}]";
        }

        private static string BuildUserKeyAssignmentVmName(int userKeyIndex)
        {
            return $"UserKeyAssignment[{userKeyIndex}]";
        }

        private readonly LgxSwitchLedAssignerControlViewModel[] m_userKeys;
        private readonly LgxEnumAssignerControlViewModel<UserKeyAssignment>[] m_userKeyAssignments;
    }
}
