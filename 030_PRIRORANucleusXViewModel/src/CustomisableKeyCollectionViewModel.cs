/*
 * Holds a fixed-size row of customisable keys, each registered as a child named by its position.
 * LoadInScope forwards scope binding to every key, so each key's controls sit under that same
 * indexed name.
 */
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.NucleusXViewModel
{
  public class CustomisableKeyCollectionViewModel : LgxViewModel.LgxViewModel
  {
    private readonly CustomisableKeyViewModel[] m_viewKeysViewModel;
    public CustomisableKeyCollectionViewModel(int numberOfKeys)
    {
      // A count of zero gives no keys, and LoadInScope then does nothing; a negative count throws
      // when the array is created. With 3, the children are CustomKeys[0] to CustomKeys[2].
      m_viewKeysViewModel = new CustomisableKeyViewModel[numberOfKeys];
      for (var i = 0; i < m_viewKeysViewModel.Length; i++)
      {
        m_viewKeysViewModel[i] = new CustomisableKeyViewModel();
        AddChildViewModel(m_viewKeysViewModel[i], "CustomKeys[" + i + "]");
      }
    }

    public void LoadInScope(ControlIdBuilder scope)
    {
      for (var i = 0; i < m_viewKeysViewModel.Length; i++)
      {
        m_viewKeysViewModel[i].LoadInScope(scope.AppendName("CustomKeys[" + i + "]"));
      }
    }
  }
}
