/*
 * Builds the plugin mixer's tree of assigner view models and connects it to terminal diagnostics.
 * The constructor creates each child control, registers it under its property name with
 * AddChildViewModel, registers the OpenPluginMixerPage action, then adds the terminal commands.
 * LoadInScope must be called after construction to give each child its control id within a
 * caller-supplied scope. Most children are switch/LED, int, bool or string controls, while the
 * four scroll entries are functions shown as push buttons. The terminal commands list the
 * registered controls and send scroll press and release commands to the GUI.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.CmdInterp;
using PRIRORA.ControlRoomCore.GuiManager;
using PRIRORA.ControlRoomCore.ViewModels.Common;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.ViewModels.PluginMixer
{
  /// <summary>
  /// Root view model for the plugin mixer page. Every member is a get-only property assigned in the
  /// constructor, so the set of children is fixed once an instance exists.
  /// </summary>
  public class PluginMixerViewModel : LgxViewModel.LgxViewModel
  {
    #region Fields

    /// <summary>
    /// Private switch/LED controls like this one are reached only through the child tree. The
    /// constructor registers each under its property name, and LoadInScope builds its control id
    /// with that same name.
    /// </summary>
    private LgxSwitchLedAssignerControlViewModel OpenAppOnPluginControllerTab { get; }

    private LgxSwitchLedAssignerControlViewModel ZoomPluginMixerPage { get; }

    private LgxSwitchLedAssignerControlViewModel ShowPageOptions { get; }

    private LgxSwitchLedAssignerControlViewModel CurrentDawHostSoloClear { get; }

    private LgxSwitchLedAssignerControlViewModel ShowChannelStripOutputMeters { get; }

    private LgxSwitchLedAssignerControlViewModel ShowBusCompPanel { get; }

    private LgxSwitchLedAssignerControlViewModel AutoSelectChannelStrip { get; }

    private LgxSwitchLedAssignerControlViewModel IsFollowingSelectedChannelStrip { get; }

    private LgxSwitchLedAssignerControlViewModel MetersExpanded { get; }

    private LgxSwitchLedAssignerControlViewModel InputExpanded { get; }

    private LgxSwitchLedAssignerControlViewModel DynamicsExpanded { get; }

    private LgxSwitchLedAssignerControlViewModel FiltersExpanded { get; }

    private LgxSwitchLedAssignerControlViewModel EQExpanded { get; }

    private LgxSwitchLedAssignerControlViewModel TrackExpanded { get; }

    private LgxSwitchLedAssignerControlViewModel FadersExpanded { get; }

    private LgxSwitchLedAssignerControlViewModel SendsExpanded { get; }

    private LgxSwitchLedAssignerControlViewModel ShowTrackColours { get; }

    /// <summary>
    /// Public so other code can reach the two drag-and-drop targets. The constructor passes
    /// "Channel" to this one and "Bus" to the bus compressor one.
    /// </summary>
    public DragAndDropSlotAssignerControlViewModel DragAndDropChannelStrip { get; }
    public DragAndDropSlotAssignerControlViewModel DragAndDropBusCompressor { get; }

    /// <summary>
    /// Holds its own child controls. It is scoped by its own LoadInScope and adds its controls to
    /// the diagnostics list.
    /// </summary>
    public SelectControlledDawViewModels SelectControlledDawViewModels { get; }

    /// <summary>
    /// Unlike the other children, its controls are built under a nested scope named Transport in
    /// LoadInScope.
    /// </summary>
    public TransportViewModel Transport { get; }

    private LgxSwitchLedAssignerControlViewModel ShowTransportBar { get; }
    private LgxStringAssignerControlViewModel PluginTypesMismatchedError { get; }

    /// <summary>
    /// Integer controls are registered and built like the switch controls, and all three appear in
    /// the diagnostics list.
    /// </summary>
    private LgxIntAssignerControlViewModel VisiblePluginStripsStartIndex { get; }
    private LgxIntAssignerControlViewModel VisiblePluginStripsCount { get; }
    private LgxIntAssignerControlViewModel Uf1SelectedChannelStripSlotIndex { get; }

    /// <summary>
    /// These are function view models, not control view models. LoadInScope builds them with
    /// BuildAssignerFunction as push buttons named ScrollUp, ScrollDown, ScrollRight and
    /// ScrollLeft.
    /// </summary>
    private LgxSwitchLedAssignerFunctionViewModel ScrollUpFunction { get; }
    private LgxSwitchLedAssignerFunctionViewModel ScrollDownFunction { get; }
    private LgxSwitchLedAssignerFunctionViewModel ScrollRightFunction { get; }
    private LgxSwitchLedAssignerFunctionViewModel ScrollLeftFunction { get; }

    private LgxSwitchLedAssignerControlViewModel SelectNextMeterPlugin { get; }
    private LgxSwitchLedAssignerControlViewModel SelectPrevMeterPlugin { get; }

    private LgxIntAssignerControlViewModel MeterPluginOverviewParamPage { get; }
    private LgxIntAssignerControlViewModel MeterPluginAnalogueMetersParamPage { get; }
    private LgxIntAssignerControlViewModel MeterPluginRtaParamPage { get; }

    private LgxSwitchLedAssignerControlViewModel PanAndFaderLevelSetToPlugins { get; }

    private LgxBoolAssignerControlViewModel Vst3ExtensionsAvailable { get; }

    #endregion

    #region Construction

    /// <summary>
    /// Each call does two things: the assignment inside the argument sets the get-only property,
    /// and the new instance is handed to AddChildViewModel under its nameof key, so the child's
    /// name always matches its property name.
    /// </summary>
    public PluginMixerViewModel()
    {
      AddChildViewModel(OpenAppOnPluginControllerTab = new LgxSwitchLedAssignerControlViewModel(), nameof(OpenAppOnPluginControllerTab));
      AddChildViewModel(ZoomPluginMixerPage = new LgxSwitchLedAssignerControlViewModel(), nameof(ZoomPluginMixerPage));
      AddChildViewModel(ShowPageOptions = new LgxSwitchLedAssignerControlViewModel(), nameof(ShowPageOptions));
      AddChildViewModel(CurrentDawHostSoloClear = new LgxSwitchLedAssignerControlViewModel(), nameof(CurrentDawHostSoloClear));
      AddChildViewModel(ShowChannelStripOutputMeters = new LgxSwitchLedAssignerControlViewModel(), nameof(ShowChannelStripOutputMeters));
      AddChildViewModel(ShowBusCompPanel = new LgxSwitchLedAssignerControlViewModel(), nameof(ShowBusCompPanel));
      AddChildViewModel(AutoSelectChannelStrip = new LgxSwitchLedAssignerControlViewModel(), nameof(AutoSelectChannelStrip));
      AddChildViewModel(IsFollowingSelectedChannelStrip = new LgxSwitchLedAssignerControlViewModel(), nameof(IsFollowingSelectedChannelStrip));
      AddChildViewModel(MetersExpanded = new LgxSwitchLedAssignerControlViewModel(), nameof(MetersExpanded));
      AddChildViewModel(InputExpanded = new LgxSwitchLedAssignerControlViewModel(), nameof(InputExpanded));
      AddChildViewModel(DynamicsExpanded = new LgxSwitchLedAssignerControlViewModel(), nameof(DynamicsExpanded));
      AddChildViewModel(FiltersExpanded = new LgxSwitchLedAssignerControlViewModel(), nameof(FiltersExpanded));
      AddChildViewModel(EQExpanded = new LgxSwitchLedAssignerControlViewModel(), nameof(EQExpanded));
      AddChildViewModel(TrackExpanded = new LgxSwitchLedAssignerControlViewModel(), nameof(TrackExpanded));
      AddChildViewModel(FadersExpanded = new LgxSwitchLedAssignerControlViewModel(), nameof(FadersExpanded));
      AddChildViewModel(ShowTrackColours = new LgxSwitchLedAssignerControlViewModel(), nameof(ShowTrackColours));

      // The two drag-and-drop slots are the same type, created with different constructor strings.
      AddChildViewModel(DragAndDropChannelStrip = new DragAndDropSlotAssignerControlViewModel("Channel"), nameof(DragAndDropChannelStrip));
      AddChildViewModel(DragAndDropBusCompressor = new DragAndDropSlotAssignerControlViewModel("Bus"), nameof(DragAndDropBusCompressor));

      AddChildViewModel(SelectControlledDawViewModels = new SelectControlledDawViewModels(), nameof(SelectControlledDawViewModels));

      AddChildViewModel(Transport = new TransportViewModel(), nameof(Transport));

      AddChildViewModel(ShowTransportBar = new LgxSwitchLedAssignerControlViewModel(), nameof(ShowTransportBar));
      AddChildViewModel(PluginTypesMismatchedError = new LgxStringAssignerControlViewModel(), nameof(PluginTypesMismatchedError));

      AddChildViewModel(VisiblePluginStripsStartIndex = new LgxIntAssignerControlViewModel(), nameof(VisiblePluginStripsStartIndex));
      AddChildViewModel(VisiblePluginStripsCount = new LgxIntAssignerControlViewModel(), nameof(VisiblePluginStripsCount));
      AddChildViewModel(Uf1SelectedChannelStripSlotIndex = new LgxIntAssignerControlViewModel(), nameof(Uf1SelectedChannelStripSlotIndex));

      // Registers a named action, separate from the child controls, that opens the plugin mixer
      // page through GuiAppStarter.
      AddAction(OpenPluginMixerPageAction, "OpenPluginMixerPage");

      AddChildViewModel(ScrollUpFunction = new LgxSwitchLedAssignerFunctionViewModel(), nameof(ScrollUpFunction));
      AddChildViewModel(ScrollDownFunction = new LgxSwitchLedAssignerFunctionViewModel(), nameof(ScrollDownFunction));
      AddChildViewModel(ScrollRightFunction = new LgxSwitchLedAssignerFunctionViewModel(), nameof(ScrollRightFunction));
      AddChildViewModel(ScrollLeftFunction = new LgxSwitchLedAssignerFunctionViewModel(), nameof(ScrollLeftFunction));

      AddChildViewModel(SelectNextMeterPlugin = new LgxSwitchLedAssignerControlViewModel(), nameof(SelectNextMeterPlugin));
      AddChildViewModel(SelectPrevMeterPlugin = new LgxSwitchLedAssignerControlViewModel(), nameof(SelectPrevMeterPlugin));

      AddChildViewModel(MeterPluginOverviewParamPage = new LgxIntAssignerControlViewModel(), nameof(MeterPluginOverviewParamPage));
      AddChildViewModel(MeterPluginAnalogueMetersParamPage = new LgxIntAssignerControlViewModel(), nameof(MeterPluginAnalogueMetersParamPage));
      AddChildViewModel(MeterPluginRtaParamPage = new LgxIntAssignerControlViewModel(), nameof(MeterPluginRtaParamPage));

      AddChildViewModel(PanAndFaderLevelSetToPlugins = new LgxSwitchLedAssignerControlViewModel(), nameof(PanAndFaderLevelSetToPlugins));

      // Children are registered in call order, so SendsExpanded comes after the meter and pan
      // controls here even though it is declared among the expanded switches.
      AddChildViewModel(SendsExpanded = new LgxSwitchLedAssignerControlViewModel(), nameof(SendsExpanded));

      AddChildViewModel(Vst3ExtensionsAvailable = new LgxBoolAssignerControlViewModel(), nameof(Vst3ExtensionsAvailable));

      // This call must come last. AddTerminalCommands copies the child properties into a list, and
      // any child created after this call would still be null there.
      AddTerminalCommands();
    }

    #endregion

    #region ViewModel Command Creators

    // Moved out of constructor, as uses virtual method.
    public void LoadInScope(ControlIdBuilder scope)
    {
      // Every control here uses the same scope plus its property name, so ids differ only by name.
      // Renaming a property therefore changes its control id.
      OpenAppOnPluginControllerTab.BuildAssignerControl(scope, nameof(OpenAppOnPluginControllerTab));
      ZoomPluginMixerPage.BuildAssignerControl(scope, nameof(ZoomPluginMixerPage));
      ShowPageOptions.BuildAssignerControl(scope, nameof(ShowPageOptions));
      CurrentDawHostSoloClear.BuildAssignerControl(scope, nameof(CurrentDawHostSoloClear));
      ShowChannelStripOutputMeters.BuildAssignerControl(scope, nameof(ShowChannelStripOutputMeters));
      ShowBusCompPanel.BuildAssignerControl(scope, nameof(ShowBusCompPanel));

      AutoSelectChannelStrip.BuildAssignerControl(scope, nameof(AutoSelectChannelStrip));
      IsFollowingSelectedChannelStrip.BuildAssignerControl(scope, nameof(IsFollowingSelectedChannelStrip));

      MetersExpanded.BuildAssignerControl(scope, nameof(MetersExpanded));
      InputExpanded.BuildAssignerControl(scope, nameof(InputExpanded));
      DynamicsExpanded.BuildAssignerControl(scope, nameof(DynamicsExpanded));
      FiltersExpanded.BuildAssignerControl(scope, nameof(FiltersExpanded));
      EQExpanded.BuildAssignerControl(scope, nameof(EQExpanded));
      TrackExpanded.BuildAssignerControl(scope, nameof(TrackExpanded));
      FadersExpanded.BuildAssignerControl(scope, nameof(FadersExpanded));
      ShowTrackColours.BuildAssignerControl(scope, nameof(ShowTrackColours));

      DragAndDropChannelStrip.BuildAssignerControl(scope, nameof(DragAndDropChannelStrip));
      DragAndDropBusCompressor.BuildAssignerControl(scope, nameof(DragAndDropBusCompressor));

      VisiblePluginStripsStartIndex.BuildAssignerControl(scope, nameof(VisiblePluginStripsStartIndex));
      VisiblePluginStripsCount.BuildAssignerControl(scope, nameof(VisiblePluginStripsCount));
      Uf1SelectedChannelStripSlotIndex.BuildAssignerControl(scope, nameof(Uf1SelectedChannelStripSlotIndex));

      // The DAW selection children are loaded into the same scope rather than a nested one.
      SelectControlledDawViewModels.LoadInScope(scope);

      // AppendName gives Transport a nested scope, so its control ids sit under Transport rather
      // than directly in this scope.
      Transport.LoadInScope(scope.AppendName("Transport"));
      ShowTransportBar.BuildAssignerControl(scope, nameof(ShowTransportBar));

      PluginTypesMismatchedError.BuildAssignerControl(scope, nameof(PluginTypesMismatchedError));

      // Each scroll function gets a fixed name, push-button display and a one-element array
      // holding a single label string.
      ScrollUpFunction.BuildAssignerFunction(scope, "ScrollUp", DisplayAs.DisplayAsPushButton, new[] {"ScrU, Scroll Up"});
      ScrollDownFunction.BuildAssignerFunction(scope, "ScrollDown", DisplayAs.DisplayAsPushButton, new[] {"ScrD, Scroll Down"});
      ScrollRightFunction.BuildAssignerFunction(scope, "ScrollRight", DisplayAs.DisplayAsPushButton, new[] {"ScrR, Scroll Right"});
      ScrollLeftFunction.BuildAssignerFunction(scope, "ScrollLeft", DisplayAs.DisplayAsPushButton, new[] {"ScrL, Scroll Left"});

      SelectNextMeterPlugin.BuildAssignerControl(scope, nameof(SelectNextMeterPlugin));
      SelectPrevMeterPlugin.BuildAssignerControl(scope, nameof(SelectPrevMeterPlugin));

      MeterPluginOverviewParamPage.BuildAssignerControl(scope, nameof(MeterPluginOverviewParamPage));
      MeterPluginAnalogueMetersParamPage.BuildAssignerControl(scope, nameof(MeterPluginAnalogueMetersParamPage));
      MeterPluginRtaParamPage.BuildAssignerControl(scope, nameof(MeterPluginRtaParamPage));

      PanAndFaderLevelSetToPlugins.BuildAssignerControl(scope, nameof(PanAndFaderLevelSetToPlugins));

      SendsExpanded.BuildAssignerControl(scope, nameof(SendsExpanded));

      Vst3ExtensionsAvailable.BuildAssignerControl(scope, nameof(Vst3ExtensionsAvailable));
    }

    /// <summary>
    /// Static because it uses no instance state. It is the delegate the constructor registers as
    /// OpenPluginMixerPage.
    /// </summary>
    private static void OpenPluginMixerPageAction()
    {
      GuiAppStarter.OpenPluginMixerPage();
    }

    #endregion

    #region Diagnostics

    /// <summary>
    /// Adds a PluginMixerViewModels level to the shared Interp instance. The level holds one
    /// command that lists controls and a Scrolling sublevel of press and release commands.
    /// FindOrAddLevel reuses a level with the same name if one exists.
    /// </summary>
    private void AddTerminalCommands()
    {
      var level = Interp.Instance.FindOrAddLevel("PluginMixerViewModels", "Plugin Mixer View Model Diagnostics");

      // The list command reports on only the controls placed here, plus the DAW selection controls
      // appended below.
      var controls = new List<LgxAssignerControlViewModel>
      {
        OpenAppOnPluginControllerTab,
        ZoomPluginMixerPage,
        ShowPageOptions,
        ShowChannelStripOutputMeters,
        ShowBusCompPanel,

        ShowTransportBar,

        AutoSelectChannelStrip,
        IsFollowingSelectedChannelStrip,

        MetersExpanded,
        InputExpanded,
        DynamicsExpanded,
        FiltersExpanded,
        EQExpanded,
        TrackExpanded,
        FadersExpanded,
        ShowTrackColours,

        DragAndDropChannelStrip,
        DragAndDropBusCompressor,
        VisiblePluginStripsStartIndex,
        VisiblePluginStripsCount,
        Uf1SelectedChannelStripSlotIndex,

        SelectNextMeterPlugin,
        SelectPrevMeterPlugin,

        MeterPluginOverviewParamPage,
        MeterPluginAnalogueMetersParamPage,
        MeterPluginRtaParamPage,

        PanAndFaderLevelSetToPlugins,
        SendsExpanded,
        Vst3ExtensionsAvailable
      };

      // The DAW selection controls are appended after the plugin mixer's own controls, so they
      // follow them in the list.
      controls.AddRange(SelectControlledDawViewModels.GetLgxAssignerControlViewModels());

      // The command object is built from the finished list, and the level exposes its Cmd.
      var listPoViewModels = new ListPluginMixerViewModelsCommand(controls);
      level.AddCmd(listPoViewModels.Cmd);

      var labelLevel = level.FindOrAddLevel("Scrolling", "Scroll the Plugin Mixer GUI.");
      // Each iteration adds two commands, so the loop adds eight in total. For direction Up they
      // are named UpPress and UpRelease.
      foreach (var direction in new[] { "Up", "Down", "Left", "Right" })
      {
        labelLevel.AddCmd(new Cmd($"{direction}Press",
          $"Scroll the Plugin Mixer {direction}.", () =>
        {
          // The foreach variable is fresh on each iteration, so each lambda keeps its own
          // direction. For example, the UpPress command sends DataRoot.PluginMixer.ScrollUp.Press.
          GuiCommsStarter.SendCommand($"DataRoot.PluginMixer.Scroll{direction}.Press");
        }));

        labelLevel.AddCmd(new Cmd($"{direction}Release",
          $"Stop Scrolling {direction}.", () =>
          {
            // Sends the matching Release path for the same direction, for example
            // DataRoot.PluginMixer.ScrollLeft.Release for LeftRelease.
            GuiCommsStarter.SendCommand($"DataRoot.PluginMixer.Scroll{direction}.Release");
          }));
      }
    }

    #endregion
  }
}
