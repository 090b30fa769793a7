/*
 * Builds the whole NucleusX page view model. It covers page selection, the DAW command list,
 * shortcuts, option switches, a save/load panel, user banks and plugin mixer settings. It also
 * holds per-layer sets of user, view and foot-switch keys and per-layer headers. The constructor
 * creates every child and registers it under a name. LoadInScope must follow, binding each child
 * under the given scope with the same name: through the child's own LoadInScope where it has
 * nested controls, and through BuildAssignerControl where it is a single control. Per-layer array
 * sizes come from AssignerRegularityHelper rather than from literals.
 */
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.FileAssignerArgs.Commands;

namespace PRIRORA.NucleusXViewModel
{
  public class NucleusXPageViewModel : LgxViewModel.LgxViewModel
  {
    private NucleusXPageSelectionViewModel NucleusXPageSelection { get; }
    /// <summary>
    /// Sized at field initialisation from the LayerRegulars count and filled in the constructor's
    /// last loop. LoadInScope indexes it by LayerHeaderRegulars positions, which must fall inside
    /// this length.
    /// </summary>
    private readonly LayerHeaderViewModel[] m_layerHeaders = new LayerHeaderViewModel[AssignerRegularityHelper.NumRegulars(AssignerRegularity.LayerRegulars)];

    private LgxListSelectionViewModel UserBanks { get; }

    private NucleusXPluginMixerGlobalSettingsViewModel PluginMixerGlobalSettings { get; }

    /// <summary>
    /// One key collection per layer, like the view and foot-switch arrays below. All three are
    /// sized from the same layer count and indexed by the position that ToIndex gives.
    /// </summary>
    private readonly CustomisableKeyCollectionViewModel[] m_userKeys;
    private readonly CustomisableKeyCollectionViewModel[] m_viewKeys;
    private readonly AdvancedHUISettingsViewModel m_advancedHuiSettings;
    private readonly AdvancedMCUSettingsViewModel m_advancedMcuSettings;
    private readonly CustomisableKeyCollectionViewModel[] m_footSwitchKeys;
    private readonly LgxSwitchLedAssignerControlViewModel m_isTransportMaster;

    private LgxStringArrayAssignerControlViewModel AvailableDawCommands { get; }

    private LgxKeyCommandAssignerControlViewModel PredefinedShortcuts { get; }

    private LgxSwitchLedAssignerControlViewModel OpenAppOnNucleusXTab { get; }
    private SaveLoadPanel SaveLoad { get; }
    private LgxSwitchLedAssignerControlViewModel ShowPageOptions { get; }

    public NucleusXPageViewModel()
    {
      AddChildViewModel(NucleusXPageSelection = new NucleusXPageSelectionViewModel(), "NucleusXPageSelection");
      AddChildViewModel(AvailableDawCommands = new LgxStringArrayAssignerControlViewModel(), "AvailableDawCommands");
      AddChildViewModel(PredefinedShortcuts = new LgxKeyCommandAssignerControlViewModel(), "PredefinedShortcuts");
      AddChildViewModel(OpenAppOnNucleusXTab = new LgxSwitchLedAssignerControlViewModel(), "OpenAppOnNucleusXTab");
      // The panel uses this root path to build its file command path,
      // DataRoot.NucleusXPage.SaveLoad.FileCommands, and uses the registry name to tag its save
      // and clear requests.
      AddChildViewModel(SaveLoad = new SaveLoadPanel("DataRoot.NucleusXPage", "NucleusProfilesSettings"), "SaveLoad");
      AddChildViewModel(ShowPageOptions = new LgxSwitchLedAssignerControlViewModel(), "ShowPageOptions");

      var numLayers = AssignerRegularityHelper.NumRegulars(AssignerRegularity.LayerRegulars);
      m_userKeys = new CustomisableKeyCollectionViewModel[numLayers];
      m_viewKeys = new CustomisableKeyCollectionViewModel[numLayers];
      m_footSwitchKeys = new CustomisableKeyCollectionViewModel[numLayers];

      AddChildViewModel(UserBanks = new LgxListSelectionViewModel(), "UserBanks");

      AddChildViewModel(PluginMixerGlobalSettings = new NucleusXPluginMixerGlobalSettingsViewModel(),
        "PluginMixerGlobalSettings");

      foreach (var index in AssignerRegularityHelper.AllRegulars(AssignerRegularity.LayerRegulars))
      {
        // AllRegulars yields layer identifiers, and ToIndex turns each one into the array position
        // used both here and in LoadInScope.
        var bankIndex = AssignerRegularityHelper.ToIndex(AssignerRegularity.LayerRegulars, index);
        // The user key count per layer comes from the PerSoftKey count, while the view and
        // foot-switch collections use fixed counts of 3 and 2.
        m_userKeys[bankIndex] = new CustomisableKeyCollectionViewModel(AssignerRegularityHelper.NumRegulars(AssignerRegularity.PerSoftKey));
        AddChildViewModel(m_userKeys[bankIndex], $"UserKeys[{bankIndex}]");

        m_viewKeys[bankIndex] = new CustomisableKeyCollectionViewModel(3);
        AddChildViewModel(m_viewKeys[bankIndex], $"ViewKeys[{bankIndex}]");

        m_footSwitchKeys[bankIndex] = new CustomisableKeyCollectionViewModel(2);
        AddChildViewModel(m_footSwitchKeys[bankIndex], $"FootSwitchKeys[{bankIndex}]");
      }

      AddChildViewModel(m_advancedHuiSettings = new AdvancedHUISettingsViewModel(), "AdvancedHUISettings");

      AddChildViewModel(m_advancedMcuSettings = new AdvancedMCUSettingsViewModel(), "AdvancedMCUSettings");

      for (var i = 0; i < m_layerHeaders.Length; i++)
      {
        AddChildViewModel(m_layerHeaders[i] = new LayerHeaderViewModel(), $"LayerHeaders[{i}]");
      }

      AddChildViewModel(m_isTransportMaster = new LgxSwitchLedAssignerControlViewModel(), "IsTransportMaster");
    }

    public void LoadInScope(ControlIdBuilder scope)
    {
      // Single-control children are bound with BuildAssignerControl on this scope. Composite
      // children get their own LoadInScope, with their name appended to the scope.
      NucleusXPageSelection.BuildAssignerControl(scope, "NucleusXPageSelection");
      AvailableDawCommands.BuildAssignerControl(scope, "AvailableDawCommands");
      PredefinedShortcuts.BuildAssignerControl(scope, "PredefinedShortcuts");
      OpenAppOnNucleusXTab.BuildAssignerControl(scope, "OpenAppOnNucleusXTab");
      SaveLoad.LoadInScope(scope.AppendName("SaveLoad"));
      ShowPageOptions.BuildAssignerControl(scope, "ShowPageOptions");

      foreach (var index in AssignerRegularityHelper.AllRegulars(AssignerRegularity.LayerRegulars))
      {
        var bankIndex = AssignerRegularityHelper.ToIndex(AssignerRegularity.LayerRegulars, index);
        // The appended names repeat the child names from the constructor; for example, layer index
        // 1 gives UserKeys[1], ViewKeys[1] and FootSwitchKeys[1] under this scope.
        m_userKeys[bankIndex].LoadInScope(scope.AppendName("UserKeys[" + bankIndex + "]"));
        m_viewKeys[bankIndex].LoadInScope(scope.AppendName("ViewKeys[" + bankIndex + "]"));
        m_footSwitchKeys[bankIndex].LoadInScope(scope.AppendName("FootSwitchKeys[" + bankIndex + "]"));
      }

      m_advancedHuiSettings.LoadInScope(scope.AppendName("AdvancedHUISettings"));
      m_advancedMcuSettings.LoadInScope(scope.AppendName("AdvancedMCUSettings"));

      // Iterates the LayerHeaderRegulars set, not LayerRegulars, to place each header under
      // LayerHeaders[n].
      foreach (var index in AssignerRegularityHelper.AllRegulars(AssignerRegularity.LayerHeaderRegulars))
      {
        var bankIndex = AssignerRegularityHelper.ToIndex(AssignerRegularity.LayerHeaderRegulars, index);
        m_layerHeaders[bankIndex].LoadInScope(scope.AppendName("LayerHeaders[" + bankIndex + "]"));
      }

      UserBanks.LoadInScope(scope.AppendName("UserBanks"));
      PluginMixerGlobalSettings.LoadInScope(scope.AppendName("PluginMixerGlobalSettings"));

      m_isTransportMaster.BuildAssignerControl(scope, "IsTransportMaster");
    }
  }
}
