/*
 * Mirrors one plugin's solo, solo-safe and cut parameters through assigner controls, and sets that
 * plugin's external cut from the state of its solo group. After construction, AssignToPlugin binds
 * the controls to the plugin's parameters by name. LED changes then arrive through the
 * DisplayIfValidChanged handlers, which record the block's solo and cut state and report
 * transitions to the current SoloGroup. The group calls UpdatePluginExternalCutState, which
 * decides whether this plugin should be cut and sends that value through a one-shot timer after a
 * short delay.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Plugin.PluginManagement;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Plugin.Solo
{
  public class SoloBlock
  {

    #region Constructor

    /// <summary>
    /// Creates the controls and subscribes their change handlers, but leaves them unbound until
    /// AssignToPlugin. The closing calls start the block with the VST3 request LED off, no half
    /// VST3 clear and no group.
    /// </summary>
    public SoloBlock(AssignerRegularity pluginRegularity, int pluginRegular)
    {
      PluginRegularity = pluginRegularity;
      PluginRegular = pluginRegular;

      m_applyExternalCutTimer = new Timer(ApplyExternalCutTimerCallback);
      m_pluginSoloControl = new DisplayIfValidEventAssignerControl("SoloBlockSoloControl", PluginRegularity, PluginRegular);
      m_pluginSoloControl.DisplayIfValidChanged += PluginSoloControlDisplayIfValidChanged;
      m_pluginSoloSafeControl = new DisplayIfValidEventAssignerControl("SoloBlockSoloSafeControl", PluginRegularity, PluginRegular);
      m_pluginSoloSafeControl.DisplayIfValidChanged += PluginSoloSafeControlDisplayIfValidChanged;
      m_pluginCutControl = new DisplayIfValidEventAssignerControl("SoloBlockCutControl", PluginRegularity, PluginRegular);
      m_pluginCutControl.DisplayIfValidChanged += PluginCutControlDisplayIfValidChanged;
      m_pluginExternalCutControl = new SendOnlyAssignerControl("SoloBlockExternalCutControl", PluginRegularity, PluginRegular);
      m_vst3SoloCutAvailableControl = new DisplayIfValidEventAssignerControl("Vst3SoloCutAvailableControl", PluginRegularity, PluginRegular);
      m_vst3SoloCutEnabledInPluginControl = new DisplayIfValidEventAssignerControl("Vst3SoloCutEnabledInPluginControl", PluginRegularity, PluginRegular);
      m_useVst3SoloCutRequestFunction = new ReadonlyLedAssignerFunction("SoloBlockUseVst3SoloCutRequest", pluginRegularity, pluginRegular, 0, LedStatus.Off, s_useVst3SoloCutRequestLegends);
      SetUseVst3SoloMode(false, false);

      // Each wrapper pairs a function id with a control id. AssignToPlugin binds a surface control
      // to the function id, and SetSoloGroup binds the control id to the group's clear function,
      // so a surface press reaches whichever group the block is in.
      m_soloClearFunctionWrapper = new StraightThroughFunction(new FunctionId("SoloClear", pluginRegularity, pluginRegular), new ControlId("SoloBlockSoloClear", pluginRegularity, pluginRegular));
      m_cutClearFunctionWrapper = new StraightThroughFunction(new FunctionId("CutClear", pluginRegularity, pluginRegular), new ControlId("SoloBlockCutClear", pluginRegularity, pluginRegular));
      // With no group the desired external cut is off. This call therefore arms the timer to send
      // Off and points both clear wrappers at no function.
      SetSoloGroup(null);
    }

    #endregion // Constructor

    #region Assignment

    public AssignerRegularity PluginRegularity { get; }
    public int PluginRegular { get; }

    /// <summary>
    /// Binds the controls to the plugin's parameters by name, and must run once after construction,
    /// which SoloBlockStore does. A missing surface view model is only traced, so the other
    /// bindings still take effect.
    /// </summary>
    public void AssignToPlugin()
    {
      Assigner.TheAssigner.AssignByName(m_pluginSoloControl, "Solo2", PluginRegularity, PluginRegular);
      Assigner.TheAssigner.AssignByName(m_pluginSoloSafeControl, "SoloSafe2", PluginRegularity, PluginRegular);
      Assigner.TheAssigner.AssignByName(m_pluginExternalCutControl, "ExternalCut", PluginRegularity, PluginRegular);
      Assigner.TheAssigner.AssignByName(m_pluginCutControl, "Cut2", PluginRegularity, PluginRegular);

      Assigner.TheAssigner.AssignByName(m_vst3SoloCutAvailableControl, "SoloCutSystemAvailable", PluginRegularity, PluginRegular);
      Assigner.TheAssigner.AssignByName(m_vst3SoloCutEnabledInPluginControl, "SoloCutSystemLocalPref", PluginRegularity, PluginRegular);

      var regularAndRegularity = new RegularAndRegularity(PluginRegularity, PluginRegular);
      // Looks up the surface control named SoloClear indexed by this plugin's regular number, e.g.
      // SoloClear[3] for regular 3. It binds that control to the wrapper's function rather than to
      // a group's function, so changing groups needs no rebinding here.
      LgxSwitchLedAssignerControlViewModel soloClearVm = PluginAssignerResourceAllocator.Instance.FindLgxSwitchLedAssignerControlViewModel("Solos", $"SoloClear[{PluginRegular}]", regularAndRegularity);
      if (soloClearVm != null)
      {
        Assigner.TheAssigner.AssignById(soloClearVm.ControlId, m_soloClearFunctionWrapper.FunctionId);
      }
      else
      {
        s_trace.TraceEvent(TraceEventType.Error, "AssignToPlugin could not find a valid Solo Clear control Id to use for {0}", regularAndRegularity);
      }

      LgxSwitchLedAssignerControlViewModel useDawSoloExtensionsVm = PluginAssignerResourceAllocator.Instance.FindLgxSwitchLedAssignerControlViewModel("Solos", $"UseDawSoloExtensions[{PluginRegular}]", regularAndRegularity);
      if (useDawSoloExtensionsVm != null)
      {
        Assigner.TheAssigner.AssignById(useDawSoloExtensionsVm.ControlId, m_useVst3SoloCutRequestFunction.Id);
      }
      else
      {
        s_trace.TraceEvent(TraceEventType.Error, "AssignToPlugin could not find a valid Use DAW Solo Extensions control Id to use for {0}", regularAndRegularity);
      }
    }

    /// <summary>
    /// A null value counts as solo off, and a non-LED value is traced and ignored, leaving the
    /// state unchanged. Any LED status other than Off counts as solo, so both On and Blinking mark
    /// the block as soloed; solo-safe and cut need On.
    /// </summary>
    private void PluginSoloControlDisplayIfValidChanged(object sender, ValueEventArgs e)
    {
      var ledValueEventArgs = e as LedValueEventArgs;
      if (e != null && ledValueEventArgs == null)
      {
        // Solo must be a Led control
        s_trace.TraceEvent(TraceEventType.Error, "Solo Control received unsupported value {0}", e);
        return;
      }

      bool pluginSoloActive = ledValueEventArgs != null && ledValueEventArgs.LedStatus != LedStatus.Off;
      if (pluginSoloActive != PluginSoloActive)
      {
        PluginSoloActive = pluginSoloActive;
        // Read once into a local so that a concurrent SetSoloGroup(null) cannot make the group
        // null between the check and the call.
        SoloGroup soloGroup = m_soloGroup;
        if (soloGroup != null)
        {
          if (PluginSoloActive)
          {
            soloGroup.ApplyBlockSoloActive(this);
          }
          else
          {
            soloGroup.RemoveBlockSoloActive(this);
          }
        }
      }
    }

    public bool PluginSoloActive { get; private set; }

    /// <summary>
    /// True only when the last valid display value is an LED showing Blinking. On, Off, no value or
    /// a non-LED value all give false.
    /// </summary>
    public bool Vst3SoloCutAvailable => ((m_vst3SoloCutAvailableControl.LastValidDisplayValue as LedValueEventArgs)?.LedStatus == LedStatus.Blinking);

    public bool UsingHalfVst3SoloClear { get; private set; }

    /// <summary>
    /// Handlers are attached directly to the underlying control's event, so they receive that
    /// control's raw value rather than a computed flag.
    /// </summary>
    public event EventHandler<ValueEventArgs> Vst3SoloCutAvailableChanged
    {
      add
      {
        m_vst3SoloCutAvailableControl.DisplayIfValidChanged += value;
      }
      remove
      {
        m_vst3SoloCutAvailableControl.DisplayIfValidChanged -= value;
      }
    }

    private bool m_pluginSoloSafeActive;

    /// <summary>
    /// Solo-safe does not involve the group. Only LED On counts as active, and a change just
    /// re-evaluates this block's own external cut.
    /// </summary>
    private void PluginSoloSafeControlDisplayIfValidChanged(object sender, ValueEventArgs e)
    {
      var ledValueEventArgs = e as LedValueEventArgs;
      if (e != null && ledValueEventArgs == null)
      {
        // SoloSafe must be a Led control
        s_trace.TraceEvent(TraceEventType.Error, "SoloSafe Control received unsupported value {0}", e);
        return;
      }

      bool pluginSoloSafeActive = ledValueEventArgs != null && ledValueEventArgs.LedStatus == LedStatus.On;
      if (pluginSoloSafeActive != m_pluginSoloSafeActive)
      {
        m_pluginSoloSafeActive = pluginSoloSafeActive;
        this.UpdatePluginExternalCutState();
      }
    }

    public bool Vst3SoloCutEnabledInPlugin => ((m_vst3SoloCutEnabledInPluginControl.LastValidDisplayValue as LedValueEventArgs)?.LedStatus == LedStatus.Blinking);

    public event EventHandler<ValueEventArgs> Vst3SoloCutEnabledInPluginChanged
    {
      add
      {
        m_vst3SoloCutEnabledInPluginControl.DisplayIfValidChanged += value;
      }
      remove
      {
        m_vst3SoloCutEnabledInPluginControl.DisplayIfValidChanged -= value;
      }
    }

    public bool PluginCutActive { get; private set; }

    /// <summary>
    /// Cut is active only for LED On. Transitions are reported to the group, where they affect only
    /// the Cut Clear switch and not any external cut.
    /// </summary>
    private void PluginCutControlDisplayIfValidChanged(object sender, ValueEventArgs e)
    {
      var ledValueEventArgs = e as LedValueEventArgs;
      if (e != null && ledValueEventArgs == null)
      {
        // Cut must be a Led control
        s_trace.TraceEvent(TraceEventType.Error, "Cut Control received unsupported value {0}", e);
        return;
      }

      bool pluginCutActive = ledValueEventArgs != null && ledValueEventArgs.LedStatus == LedStatus.On;
      if (pluginCutActive != PluginCutActive)
      {
        PluginCutActive = pluginCutActive;
        SoloGroup soloGroup = m_soloGroup;
        if (soloGroup != null)
        {
          if (PluginCutActive)
          {
            soloGroup.ApplyBlockCutActive(this);
          }
          else
          {
            soloGroup.RemoveBlockCutActive(this);
          }
        }
      }
    }

    /// <summary>
    /// Cut is wanted only when the group has at least one soloed block and this block is not
    /// soloed, not solo-safe and not in half VST3 clear mode. Example: with blocks A and B in one
    /// group and only A soloed, A computes Off and B computes On. With no soloed block, or no
    /// group, both compute Off.
    /// </summary>
    public void UpdatePluginExternalCutState()
    {
      bool desiredCutActive = m_soloGroup != null && m_soloGroup.InSoloMode
          && !PluginSoloActive
          && !m_pluginSoloSafeActive
          && !UsingHalfVst3SoloClear;

      // Since we have to set the External Cut for all blocks at the same time (as a group), we should give the other blocks the chance to go out of soloMode if debounce time is activated.
      m_desiredExternalCutAction = desiredCutActive ? SwitchValueEventArgs.On : SwitchValueEventArgs.Off;
      // Restarts the one-shot timer on every call; a period of -1 makes it fire once. Repeated
      // calls within 100 ms therefore collapse into a single send of whichever value was stored
      // last.
      m_applyExternalCutTimer.Change(ExternalCutDelayMs, -1);

      s_trace.TraceEvent(TraceEventType.Verbose, "{0} applied cut {1} to plugin {2} {3}", nameof(UpdatePluginExternalCutState), desiredCutActive, PluginRegularity, PluginRegular);
    }

    /// <summary>
    /// Runs on a timer thread and reads the desired value when it fires, not when the timer was
    /// armed. Exceptions are traced, and rethrown only when the process is configured to terminate
    /// on unhandled exceptions.
    /// </summary>
    private void ApplyExternalCutTimerCallback(object state)
    {
      try
      {
        ThreadManager.AddAndSetDebugName(nameof(ApplyExternalCutTimerCallback));
        var desiredExternalCutAction = m_desiredExternalCutAction;
        m_pluginExternalCutControl.Send(desiredExternalCutAction);
      }
      catch (Exception ex)
      {
        s_trace.TraceEvent(TraceEventType.Error, 0, "{0} failed with {1}", nameof(ApplyExternalCutTimerCallback), ex);
        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
          throw;
      }
      finally
      {
        ThreadManager.ClearDebugName();
      }
    }

    #region Solo Groups

    private SoloGroup m_soloGroup;

    /// <summary>
    /// Recomputes the external cut for the new group at once. A null group routes both clear
    /// wrappers to NoFunctionId, so the block's clear controls then trigger nothing.
    /// </summary>
    public void SetSoloGroup(SoloGroup soloGroup)
    {
      m_soloGroup = soloGroup;
      UpdatePluginExternalCutState();

      Assigner.TheAssigner.AssignById(m_soloClearFunctionWrapper.ControlId, soloGroup?.SoloClearFunctionId ?? CommonFunctionIds.NoFunctionId);
      Assigner.TheAssigner.AssignById(m_cutClearFunctionWrapper.ControlId, soloGroup?.CutClearFunctionId ?? CommonFunctionIds.NoFunctionId);
    }

    public void SwitchOffSolo()
    {
      m_pluginSoloControl.Send(SwitchValueEventArgs.Off);
    }

    public void SwitchOffCut()
    {
      m_pluginCutControl.Send(SwitchValueEventArgs.Off);
    }

    #endregion // Solo Groups

    private static readonly string[] s_useVst3SoloCutRequestLegends = new[] { "VST3", "Request use VST3 Solo/Cut" };
    public const bool DefaultUseVst3SoloMode = false;
    public const bool DefaultUseHalfVst3SoloClearMode = false;
    private readonly DisplayIfValidEventAssignerControl m_pluginSoloControl;
    private readonly DisplayIfValidEventAssignerControl m_pluginSoloSafeControl;
    private readonly SendOnlyAssignerControl m_pluginExternalCutControl;
    private readonly DisplayIfValidEventAssignerControl m_pluginCutControl;
    private readonly StraightThroughFunction m_soloClearFunctionWrapper;
    private readonly StraightThroughFunction m_cutClearFunctionWrapper;
    private readonly DisplayIfValidEventAssignerControl m_vst3SoloCutAvailableControl;
    private readonly DisplayIfValidEventAssignerControl m_vst3SoloCutEnabledInPluginControl;
    private const int ExternalCutDelayMs = 100;
    private readonly Timer m_applyExternalCutTimer;

    private SwitchValueEventArgs m_desiredExternalCutAction;

    private readonly ReadonlyLedAssignerFunction m_useVst3SoloCutRequestFunction;
    /// <summary>
    /// The request LED is On when either flag is set, but only the half clear flag is stored. That
    /// flag affects the external cut from the next UpdatePluginExternalCutState onward.
    /// </summary>
    public void SetUseVst3SoloMode(bool useVst3SoloMode, bool useHalfVst3SoloClear)
    {
      s_trace.TraceEvent(TraceEventType.Verbose, "Requesting VST3 Solo/Cut extensions {0} for {1}", (useVst3SoloMode || useHalfVst3SoloClear) ? "enabled" : "disabled", this);
      m_useVst3SoloCutRequestFunction.SendLedStatusToDisplays((useVst3SoloMode || useHalfVst3SoloClear) ? LedStatus.On : LedStatus.Off);
      UsingHalfVst3SoloClear = useHalfVst3SoloClear;
    }

    #endregion // Assignment

    #region Diagnostics

    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(SoloBlock), SourceLevels.Warning);

    #endregion // Diagnostics
  }
}
