/*
 * Runs all plugin-tracking work for one hosted plugin type on one DAW host through a single update
 * queue, whose consumer passes each item to a host-specific position manager. Items come from
 * slot-manipulator move requests, from callers of EnqueueUpdateData and from a one-shot watchdog
 * timer. Instantiation, disconnection and parameter updates restart the watchdog. When it fires
 * after a quiet period it queues a plugin check, and any newer update or tick cancels a check
 * still waiting in the queue. Results go back to the UI through the functions held in
 * ConfigAndInfoFunctions.
 */
using System.Collections.Generic;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums.DawControl;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using LogitonixAssignerArgs = PRIRORA.NetworkTypes.LogitonixAssignerArgs;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
  public class ConnectedPluginManager : System.IDisposable, IUpdateQueueAndFunctions
  {
    /// <summary>
    /// Set by Dispose before the queue and timer are disposed; the timer callback and
    /// ResetWatchdogTimer test it so they stop enqueuing or rearming afterwards.
    /// </summary>
    private bool m_disposed;
    static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ConnectedPluginManager",
      System.Diagnostics.SourceLevels.Information);
    /// <summary>
    /// Quiet period in milliseconds after the last instantiation, disconnection or parameter update
    /// before the watchdog queues a plugin check.
    /// </summary>
    public const int WatchdogTimerDefaultDueTimeMs = 2000;
    private readonly PcDataQueue<PluginUpdateData> m_updateQueue;
    private readonly ConfigAndInfoFunctions m_configAndInfoFunctions;
    private readonly PositionManager m_positionManager;
    private Timer m_watchdogTimer;
    /// <summary>
    /// Latest check queued by the timer. Flagging it cancelled makes UpdateAction skip it when it
    /// is dequeued, so only the newest check can run.
    /// </summary>
    private CheckPluginsData m_pendingCheckPluginsData;
    private readonly HostInfo m_hostInfo;

    public ConnectedPluginManager(HostedPluginType pluginType, int hostRegular, PluginHost hostType,
                                  ConfigAndInfoFunctions configAndInfoFunctions)
    {
      // Built first because GetPositionManager passes m_hostInfo to every position manager it
      // creates.
      m_hostInfo = new HostInfo(pluginType, hostType, hostRegular);
      m_configAndInfoFunctions = configAndInfoFunctions;
      // The queue hands each item it dequeues to UpdateAction; the queue name carries plugin type
      // and host for tracing.
      m_updateQueue = new PcDataQueue<PluginUpdateData>(string.Format("Plugin {0} update host {1}", pluginType, m_hostInfo), s_trace, UpdateAction);
      // Created with no due time, so it stays idle until ResetWatchdogTimer first arms it.
      m_watchdogTimer = new Timer(TimerCallback);
      // Throws for a host that is not Pro Tools, Logic Pro or a VST3/AU host, so construction
      // fails before any event subscription.
      m_positionManager = GetPositionManager(hostType);

      m_configAndInfoFunctions.SlotManipulatorFunc.SlotChangeRequested += SlotManipulatorAssignerFunctionOnSlotChangeRequested;
      m_positionManager.DisplayPluginWrapperChanged += DisplayedPluginWrapperChanged;
    }

    private PositionManager GetPositionManager(PluginHost hostType) =>
      hostType switch
      {
        PluginHost.ProTools => new ProToolsPositionManager(m_hostInfo, this),
        PluginHost.LogicPro => new LogicProPositionManager(m_hostInfo, this),
        _ when PluginHostEx.IsVst3AuPluginHost(hostType) => new VstAuPositionManager(m_hostInfo, this, new VstAuPluginStore(m_hostInfo)),
        _ => LogAndThrowInvalidHost<PositionManager>(hostType)
      };

    /// <summary>
    /// The generic return type lets the throwing call sit in a switch-expression arm; the rejected
    /// host is logged before the throw.
    /// </summary>
    private static T LogAndThrowInvalidHost<T>(PluginHost host)
    {
      s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"GetPositionManager host {host} is not  allowed.");
      throw new System.ArgumentException("GetPositionManager, bad host arg hostType");
    }

    /// <summary>
    /// Only the instantiation, disconnection and parameter cases restart the watchdog; moves,
    /// renumbering, checks and function-created data leave it running. Unknown data types are
    /// logged and dropped. Any exception from the position manager is logged with the queue thread
    /// name and rethrown to the queue.
    /// </summary>
    private void UpdateAction(PluginUpdateData updateData)
    {
      s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0,
        $"UpdateAction {m_hostInfo} called with {updateData}");

      try
      {
        var resetWatchdog = false;
        switch (updateData)
        {
          case PluginInstantiationData data:
            m_positionManager.AddNewPluginRegular(data);
            resetWatchdog = true;
            break;

          case PluginDisconnectionData data:
            m_positionManager.RemovePluginRegular(data.PluginRegularAndRegularity, data.CloseReason);
            resetWatchdog = true;
            break;

          case PluginParameterUpdateData data:
            m_positionManager.HandleParameterUpdateData(data);
            resetWatchdog = true;
            break;

          case PluginMoveData data:
            m_positionManager.MovePlugin(data.Source, data.Dest);
            break;

          case NumberAllPluginsByInstantiationTimeData _:
            m_positionManager.RenumberPluginsByInstantiationTime();
            break;

          case CheckPluginsData data:
            // The flag is set when an update or a later timer tick came after this check was
            // queued, so the stale check is skipped.
            if (!data.CheckCancelled)
            {
              m_positionManager.WatchdogCheckPlugins();
            }

            break;

          case PluginFunctionsCreatedData data:
            m_positionManager.AssignControlsToCreatedFunctions(data);
            break;
          default:
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"UpdateAction {m_hostInfo} called with invalid data {updateData.GetType()}");
            break;
        }

        // Restarting after the handler runs also cancels a check already waiting behind this
        // update. For example, an instantiation at 0 ms and a parameter update at 1500 ms give a
        // check near 3500 ms.
        if(resetWatchdog)
        {
           ResetWatchdogTimer();
        }
      }
      catch (System.Exception e)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"UpdateAction {m_hostInfo} for '{m_updateQueue.ThreadName}' threw exception {e} ");
        throw;
      }
    }
    /// <summary>
    /// Runs on a timer thread, not the queue consumer. It cancels any previous pending check,
    /// records a new one and queues it unless disposed. Logged exceptions are rethrown only when
    /// ProcessUtil.UnhandledExceptionsTerminateProcess is set.
    /// </summary>
    private void TimerCallback(object state)
    {
      try
      {
        ThreadManager.AddAndSetDebugName($"ConnectedPluginManager.TimerCallback {m_hostInfo}");
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"TimerCallback {m_hostInfo} called.");
        if (m_pendingCheckPluginsData != null)
          m_pendingCheckPluginsData.CheckCancelled = true;
        m_pendingCheckPluginsData = new CheckPluginsData();
        if (m_disposed == false)
          m_updateQueue.Enqueue(m_pendingCheckPluginsData);
      }
      catch (System.Exception e)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"TimerCallback  {m_hostInfo} failed with {e}");
        //have to swallow exceptions on callbacks - otherwise the app will end.
        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
          throw;
      }
      finally
      {
        ThreadManager.ClearDebugName();
      }
    }

    /// <summary>
    /// Arms a one-shot run 2000 ms from now (period -1 means no repeat), or disables the timer with
    /// -1 once application shutdown has begun. Each call replaces the previous due time, so a burst
    /// of updates delays the check until the burst ends.
    /// </summary>
    private void ResetWatchdogTimer()
    {
      if (m_disposed == false)
        m_watchdogTimer.Change(LifetimeManagement.ApplicationHasBegunShuttingDown ? -1 : WatchdogTimerDefaultDueTimeMs, -1);
      // Cancels a check already queued, so the check waits for the quiet period that has just
      // restarted.
      if (m_pendingCheckPluginsData != null)
        m_pendingCheckPluginsData.CheckCancelled = true;
    }

    /// <summary>
    /// Only position-change arguments are turned into PluginMoveData and queued, so the move is
    /// applied by UpdateAction in order with the other updates. Other argument types are ignored.
    /// </summary>
    private void SlotManipulatorAssignerFunctionOnSlotChangeRequested(object sender, ValueEventArgs e)
    {
      if (e is LogitonixAssignerArgs.PluginPositionChangeValueEventArgs positionArgs)
      {
        EnqueueUpdateData(new PluginMoveData(positionArgs.SourceStripPosition, positionArgs.DestinationStripPosition));
      }
    }

    /// <summary>
    /// Extensions are disabled only for an enum argument naming a wrapper other than Vst3; any
    /// other argument type enables them. A null Vst3ExtensionsEnabledFunc makes this do nothing.
    /// </summary>
    private void DisplayedPluginWrapperChanged(object sender, ValueEventArgs args)
    {
      if (args is EnumValueEventArgs<PluginWrapperType> eventArgs && eventArgs.EnumValue != PluginWrapperType.Vst3)
      {
        m_configAndInfoFunctions.Vst3ExtensionsEnabledFunc?.SendValue(false);
      }
      else
      {
        m_configAndInfoFunctions.Vst3ExtensionsEnabledFunc?.SendValue(true);
      }
    }

    public override string ToString() => m_hostInfo.ToString();

    /// <summary>
    /// Writes a console dump; the position manager's own output is indented two more spaces.
    /// </summary>
    public void Show(string preamble)
    {
      System.Console.WriteLine(preamble + "Info: " + m_hostInfo);
      System.Console.WriteLine($"{preamble}UI Function ID: {m_configAndInfoFunctions.SlotListFunc.Id}");
      System.Console.WriteLine($"{preamble}DAW Host: {m_positionManager.Host}");
      System.Console.WriteLine($"{preamble}Update Queue Depth: {((IUpdateQueueAndFunctions)this).QueueDepth}");
      m_positionManager.Show(preamble + "  ");
    }

    /// <summary>
    /// Detaches only the slot-change handler and sets the manipulator's input validity to None; the
    /// wrapper-changed subscription stays.
    /// </summary>
    public void UnsubscribeFromFunctions()
    {
      m_configAndInfoFunctions.SlotManipulatorFunc.SlotChangeRequested -= SlotManipulatorAssignerFunctionOnSlotChangeRequested;
      m_configAndInfoFunctions.SlotManipulatorFunc.SetInputValidity(InputValidity.None, true);
    }

    /// <summary>
    /// Sends an empty list tagged PluginHost.Unknown rather than this manager's host.
    /// </summary>
    public void ClearSlotListFunctionValue()
    {
      m_configAndInfoFunctions.SlotListFunc.SendNewInformationList(new List<LogitonixAssignerArgs.PluginInformation>(), PluginHost.Unknown);
    }

    /// <summary>
    /// Only the true path does work; with false nothing is released. m_disposed is set first, so a
    /// later timer callback does not enqueue into the disposed queue.
    /// </summary>
    protected virtual void Dispose(bool canDisposeManagedResources)
    {
      if (canDisposeManagedResources)
      {
        m_disposed = true;
        m_updateQueue.Dispose();
        m_positionManager.Dispose();
        m_watchdogTimer.Dispose();
      }
    }

    public void Dispose()
    {
      Dispose(true);
      // Suppress finalization.
      System.GC.SuppressFinalize(this);
    }

    #region IUpdateQueueAndFunctions


    HostedPluginType IUpdateQueueAndFunctions.PluginType => m_hostInfo.PluginType;

    public void EnqueueUpdateData(PluginUpdateData data) => m_updateQueue.Enqueue(data);

    int IUpdateQueueAndFunctions.QueueDepth => m_updateQueue.CurrentDepth;

    /// <summary>
    /// Tags the list with this manager's host, unlike ClearSlotListFunctionValue.
    /// </summary>
    void IUpdateQueueAndFunctions.SendPluginListToUi(List<LogitonixAssignerArgs.PluginInformation> pluginInfoList) =>
      m_configAndInfoFunctions.SlotListFunc.SendNewInformationList(pluginInfoList, m_hostInfo.Host);

    public IReadOnlyList<LogitonixAssignerArgs.PluginInformation> CurrentUiListValue() =>
      m_configAndInfoFunctions.SlotListFunc.CurrentPluginInformationList;

    void IUpdateQueueAndFunctions.SetSlotManipulationFunctionInputValidity(InputValidity inputValidity) =>
      m_configAndInfoFunctions.SlotManipulatorFunc.SetInputValidity(inputValidity, true);

    public void SetPluginMismatchStatusErrorMessage(string errorMessage) =>
      m_configAndInfoFunctions.MismatchedWrapperInfoFunc.SendValue(errorMessage);

    #endregion IUpdateQueueAndFunctions
  }
}
