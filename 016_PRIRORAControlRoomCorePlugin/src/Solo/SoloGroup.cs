/*
 * Groups the SoloBlocks that belong to one DAW, tracks which of them are soloed or cut, and runs
 * the group's Solo Clear and Cut Clear switches. SetSoloBlocks hands over the membership list, and
 * a background thread applies it by comparing it with the current members and calling SetSoloGroup
 * on each block that joins or leaves. Members report their solo and cut transitions back through
 * the Apply and Remove methods. When the first block solos or the last one stops, every member
 * re-evaluates its external cut and the Solo Clear switch is updated. Dispose wakes the thread so
 * it can finish.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Plugin.Solo
{
  public class SoloGroup : IDisposable
  {

    #region Constructor

    /// <summary>
    /// Each switch state is set right after its function is created, so both switches start off and
    /// invalid while no block is active. The updater is a background thread, so it does not keep
    /// the process alive.
    /// </summary>
    public SoloGroup(AssignerRegularity dawRegularity, int dawRegular)
    {
      m_dawRegularity = dawRegularity;
      m_dawRegular = dawRegular;

      m_soloClearFunction = new EventTriggerSwitchAssignerFunction(
          "SoloClear", dawRegularity, dawRegular, 0, new[] { "S Clr", "Solo Clear" }, HandleSoloClearPress, LedStatus.Blinking);
      this.UpdateSoloClearSwitchState();

      m_cutClearFunction = new EventTriggerSwitchAssignerFunction(
          "CutClear", dawRegularity, dawRegular, 0, new[] { "C Clr", "Cut Clear" }, HandleCutClearPress, LedStatus.Blinking);
      this.UpdateCutClearSwitchState();

      var soloGroupMemberUpdaterThread = new Thread(SoloGroupMemberUpdaterThread)
      {
        IsBackground = true,
        Name = $"Solo Group Member Updater {dawRegularity} {dawRegular}",
        Priority = ThreadPriority.Normal,
      };

      ThreadManager.Add(soloGroupMemberUpdaterThread);
      soloGroupMemberUpdaterThread.Start();
    }

    private void SoloGroupMemberUpdaterThread()
    {
      ThreadManager.Add((string)null);

      while (!LifetimeManagement.ApplicationHasBegunShuttingDown && !m_disposed)
      {
        try
        {
          // Blocks until SetSoloBlocks or Dispose signals. Exchange takes the pending list and
          // leaves null, so each list is applied once, and only the newest list matters. A wake-up
          // with no pending list does nothing, and the loop condition then sees a disposal.
          m_waitForBlocksToSet.WaitOne();
          var blocksToAdd = Interlocked.Exchange(ref m_blocksToSet, null);
          if (blocksToAdd != null)
          {
            // Take a copy of Solo Blocks and determine the ones to remove.
            HashSet<SoloBlock> blocksToRemove;
            var blocksToActuallyAdd = new List<SoloBlock>(blocksToAdd.Count);
            lock (m_groupSoloBlockLock)
            {
              blocksToRemove = new HashSet<SoloBlock>(m_dawSoloBlocks);
              // Example: with members {A, B} and the new list [B, C], A is removed and C is added,
              // while B stays untouched and keeps its solo and cut state in the group.
              foreach (var soloBlock in blocksToAdd)
              {
                blocksToRemove.Remove(soloBlock);

                if (!m_dawSoloBlocks.Contains(soloBlock))
                {
                  blocksToActuallyAdd.Add(soloBlock);
                }
              }
            }

            // Remove Solo Blocks that we aren't going to use anymore.
            foreach (var soloBlock in blocksToRemove)
            {
              // Removals and additions run outside the lock because they call back into the blocks
              // and into the group's active sets.
              RemoveBlock(soloBlock);
            }

            foreach (var soloBlock in blocksToActuallyAdd)
            {
              AddBlock(soloBlock);
            }
          }
        }
        catch (Exception ex)
        {
          s_trace.TraceEvent(TraceEventType.Error, 0, "{0}: {1}", nameof(SoloGroupMemberUpdaterThread), ex);
          if (ProcessUtil.UnhandledExceptionsTerminateProcess)
            throw;
        }
      }

      // The event is disposed only when disposal ended the loop; a loop ended by application
      // shutdown leaves it alone.
      if (m_disposed)
      {
        m_waitForBlocksToSet.Dispose();
      }
    }
    #endregion // Constructor

    #region Assignment

    public FunctionId SoloClearFunctionId => m_soloClearFunction.Id;
    public FunctionId CutClearFunctionId => m_cutClearFunction.Id;

    private IReadOnlyList<SoloBlock> m_blocksToSet;

    /// <summary>
    /// Only the latest list is kept, so calling this again before the thread wakes replaces the
    /// earlier list.
    /// </summary>
    public void SetSoloBlocks(IReadOnlyList<SoloBlock> soloBlocks)
    {
      m_blocksToSet = soloBlocks;
      m_waitForBlocksToSet.Set();
    }

    #endregion // Assignment

    #region Solo

    private readonly AssignerRegularity m_dawRegularity;
    private readonly int m_dawRegular;

    private readonly HashSet<SoloBlock> m_dawSoloBlocks = new HashSet<SoloBlock>();
    private readonly object m_groupSoloBlockLock = new object();
    private readonly AutoResetEvent m_waitForBlocksToSet = new AutoResetEvent(false);

    private bool m_disposed;
    public bool InSoloMode => m_blocksWithSoloActive.AnyBlockActive;
    private readonly ActiveBlocks m_blocksWithSoloActive = new ActiveBlocks();
    private readonly ActiveBlocks m_blocksWithCutActive = new ActiveBlocks();

    private readonly EventTriggerSwitchAssignerFunction m_soloClearFunction;
    private readonly EventTriggerSwitchAssignerFunction m_cutClearFunction;

    /// <summary>
    /// A block that is already soloed or cut when it joins is registered at once, so the group's
    /// state covers it without waiting for a new LED change.
    /// </summary>
    private void AddBlock(SoloBlock soloBlock)
    {
      s_trace.TraceEvent(TraceEventType.Verbose, "Group {0} {1}: about to add Block {2} {3}", m_dawRegularity, m_dawRegular, soloBlock.PluginRegularity, soloBlock.PluginRegular);

      lock (m_groupSoloBlockLock)
      {
        m_dawSoloBlocks.Add(soloBlock);
      }

      soloBlock.SetSoloGroup(this);
      if (soloBlock.PluginSoloActive)
      {
        this.ApplyBlockSoloActive(soloBlock);
      }

      if (soloBlock.PluginCutActive)
      {
        this.ApplyBlockCutActive(soloBlock);
      }
    }

    /// <summary>
    /// Detaches the block first, which recomputes its own cut as off, then drops it from both
    /// active sets so it can no longer hold the group in solo or cut mode.
    /// </summary>
    private void RemoveBlock(SoloBlock soloBlock)
    {
      s_trace.TraceEvent(TraceEventType.Verbose, "Group {0} {1}: about to remove Block {2} {3}", m_dawRegularity, m_dawRegular, soloBlock.PluginRegularity, soloBlock.PluginRegular);

      lock (m_groupSoloBlockLock)
      {
        m_dawSoloBlocks.Remove(soloBlock);
      }

      soloBlock.SetSoloGroup(null);
      this.RemoveBlockSoloActive(soloBlock);
      this.RemoveBlockCutActive(soloBlock);
    }

    /// <summary>
    /// Only the first soloed block changes other members' cut, so every member and the Solo Clear
    /// switch are updated at that point; a later solo changes only this block's own cut. Example: A
    /// solos first, so B and C become cut; when B then solos, only B re-evaluates and turns its cut
    /// off.
    /// </summary>
    public void ApplyBlockSoloActive(SoloBlock soloBlock)
    {
      m_blocksWithSoloActive.MarkBlockActive(soloBlock, out bool overallActiveStateChanged);
      if (overallActiveStateChanged)
      {
        UpdateAllBlocks();
        UpdateSoloClearSwitchState();
      }
      else
      {
        soloBlock.UpdatePluginExternalCutState();
      }
    }

    /// <summary>
    /// Only removing the last soloed block releases every member's cut and turns off the Solo Clear
    /// switch.
    /// </summary>
    public void RemoveBlockSoloActive(SoloBlock soloBlock)
    {
      m_blocksWithSoloActive.RemoveBlockActive(soloBlock, out bool overallActiveStateChanged);
      if (overallActiveStateChanged)
      {
        this.UpdateAllBlocks();
        this.UpdateSoloClearSwitchState();
      }
      else
      {
        soloBlock.UpdatePluginExternalCutState();
      }
    }

    public void ApplyBlockCutActive(SoloBlock soloBlock)
    {
      m_blocksWithCutActive.MarkBlockActive(soloBlock, out bool overallActiveStateChanged);
      if (overallActiveStateChanged)
      {
        this.UpdateCutClearSwitchState();
      }
    }

    public void RemoveBlockCutActive(SoloBlock soloBlock)
    {
      m_blocksWithCutActive.RemoveBlockActive(soloBlock, out bool overallActiveStateChanged);
      if (overallActiveStateChanged)
      {
        this.UpdateCutClearSwitchState();
      }
    }

    #region Helper classes

    /// <summary>
    /// A set of blocks that have one state active, which reports when the set goes from empty to
    /// non-empty or back. Marking reports a change only for a real insert that makes the count 1; a
    /// duplicate mark, or removing a block that is not in the set, reports no change.
    /// </summary>
    private class ActiveBlocks
    {
      public void MarkBlockActive(SoloBlock soloBlock, out bool overallActiveStateChanged)
      {
        overallActiveStateChanged = false;
        lock (m_parameterActiveLock)
        {
          if (m_parameterActiveSoloBlocks.Add(soloBlock))
          {
            overallActiveStateChanged = m_parameterActiveSoloBlocks.Count == 1;
          }
        }
      }

      public void RemoveBlockActive(SoloBlock soloBlock, out bool overallActiveStateChanged)
      {
        overallActiveStateChanged = false;
        lock (m_parameterActiveLock)
        {
          if (m_parameterActiveSoloBlocks.Remove(soloBlock))
          {
            overallActiveStateChanged = m_parameterActiveSoloBlocks.Count == 0;
          }
        }
      }

      private readonly HashSet<SoloBlock> m_parameterActiveSoloBlocks = new HashSet<SoloBlock>();
      private readonly object m_parameterActiveLock = new object();

      public bool AnyBlockActive
      {
        get
        {
          lock (m_parameterActiveLock)
          {
            return m_parameterActiveSoloBlocks.Count > 0;
          }
        }
      }

      /// <summary>
      /// Returns a copy taken under the lock, so callers can iterate over it while other threads
      /// change the set.
      /// </summary>
      public SoloBlock[] GetActiveBlocks()
      {
        lock (m_parameterActiveLock)
        {
          return m_parameterActiveSoloBlocks.ToArray();
        }
      }
    }

    #endregion // Helper classes

    /// <summary>
    /// Members are copied under the lock and updated outside it, so no block update runs while the
    /// membership lock is held.
    /// </summary>
    private void UpdateAllBlocks()
    {
      var allSoloBlocks = new List<SoloBlock>();
      lock (m_groupSoloBlockLock)
      {
        allSoloBlocks.AddRange(m_dawSoloBlocks);
      }

      foreach (var soloBlock in allSoloBlocks)
      {
        soloBlock.UpdatePluginExternalCutState();
      }
    }

    private void UpdateSoloClearSwitchState()
    {
      bool soloModeActive = this.InSoloMode;
      m_soloClearFunction.SetReleasedLedStatus(soloModeActive ? LedStatus.On : LedStatus.Off);
      m_soloClearFunction.SetInputValidity(soloModeActive ? InputValidity.Valid : InputValidity.Invalid);
    }

    private void UpdateCutClearSwitchState()
    {
      bool cutModeActive = m_blocksWithCutActive.AnyBlockActive;
      m_cutClearFunction.SetReleasedLedStatus(cutModeActive ? LedStatus.On : LedStatus.Off);
      m_cutClearFunction.SetInputValidity(cutModeActive ? InputValidity.Valid : InputValidity.Invalid);
    }

    /// <summary>
    /// Switches off solo on each block that was soloed at the time of the press; iterating over a
    /// snapshot keeps the loop unaffected by concurrent changes.
    /// </summary>
    private void HandleSoloClearPress()
    {
      foreach (var soloBlock in m_blocksWithSoloActive.GetActiveBlocks())
      {
        soloBlock.SwitchOffSolo();
      }
    }

    private void HandleCutClearPress()
    {
      foreach (var soloBlock in m_blocksWithCutActive.GetActiveBlocks())
      {
        soloBlock.SwitchOffCut();
      }
    }

    #endregion // Solo

    #region Diagnostics

    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(SoloGroup), SourceLevels.Warning);

    #endregion // Diagnostics

    #region Cleanup

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The flag is set before the event is signalled, so the woken thread sees it and leaves its
    /// loop.
    /// </summary>
    protected virtual void Dispose(bool canDisposeManagedResources)
    {
      m_disposed = true;

      if (canDisposeManagedResources)
      {
        m_waitForBlocksToSet.Set();
      }
    }

    #endregion // Cleanup
  }
}
