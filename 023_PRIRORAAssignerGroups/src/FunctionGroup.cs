/*
 * Builds a tree of function assignments: each group holds an ordered list of function ids and an
 * ordered list of contained groups. Each group registers itself with the GroupManager singleton
 * when constructed. Once assigned to a ControlGroup, it hands its functions to that group's
 * controls and its contained groups to that group's contained control groups, position by
 * position. Contained groups may be added by id or by reference, and the first operation that
 * needs them resolves every id to a group once, after which no more can be added. Named swap
 * points mark positions in the contained list, so Swap can replace the group there and reapply to
 * every assigned control group, with content guarded by GroupManager.GroupContentLock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
  public class FunctionGroup
  {
    // static members ........
    private static readonly FunctionId s_noFunctionId =
      new FunctionId("No Function", AssignerRegularity.NotSet, 0, 0);

    /// <summary>
    /// Static initializers run in textual order, so this id must stay above s_blankFunctionGroup,
    /// whose constructor reads it; declared lower, the blank group would be built with a null id.
    /// </summary>
    public static readonly FunctionGroupId BlankFunctionGroupId =
      new FunctionGroupId("BlankFunctionGroup", AssignerRegularity.NotSet, 0, 0);

    /// <summary>
    /// Single shared blank group, registered with GroupManager like any other; IsBlankFunctionGroup
    /// compares against this instance by reference, and applying it skips the count checks.
    /// </summary>
    private static readonly FunctionGroup s_blankFunctionGroup =
      new FunctionGroup(FunctionGroup.BlankFunctionGroupId);

    private static readonly SeverityTraceSource s_trace =
      new SeverityTraceSource("FunctionGroup");

    // members ........
    private readonly FunctionGroupId m_functionGroupId;
    /// <summary>
    /// Functions in assignment order: entry i goes to control i of each assigned ControlGroup. Only
    /// grows, and only while no ControlGroup is assigned.
    /// </summary>
    private readonly List<FunctionId> m_containedFunctionIds = new List<FunctionId>();
    /// <summary>
    /// Contained groups as added, each given by id or by reference; set to null by
    /// ResolveContainedFunctionGroups, and that null is what marks the group as resolved and stops
    /// further additions.
    /// </summary>
    private List<FunctionGroupIdOrGroup> m_containedFunctionGroupIds = new List<FunctionGroupIdOrGroup>();
    /// <summary>
    /// Resolved contained groups, same length and order as the list they replace; null until
    /// resolution, and an entry may be null when its id was not found or null was swapped in.
    /// </summary>
    private FunctionGroup[] m_containedFunctionGroups = null;
    /// <summary>
    /// Control groups this group is currently applied to; a Swap reapplies contained groups to each
    /// of them.
    /// </summary>
    private readonly List<ControlGroup> m_controlGroups = new List<ControlGroup>();
    /// <summary>
    /// Swap point name to position in the contained group list; stays null until the first swap
    /// point is added.
    /// </summary>
    private Dictionary<string, int> m_swapPoints = null;

    public FunctionId NoFunctionId => s_noFunctionId;
    public FunctionGroupId Id => m_functionGroupId;
    public int NumFunctions => m_containedFunctionIds.Count;

    public int NumFunctionGroups
    {
      get
      {
        lock (GroupManager.GroupContentLock)
        {
          // Until the contained group ids are resolved to references, count the ids
          return (m_containedFunctionGroups == null) ? m_containedFunctionGroupIds.Count : m_containedFunctionGroups.Length;
        }
      }
    }

    /// <summary>
    /// Reads the resolved array if present, otherwise the pending entries, taking the id from the
    /// referenced group where one was given. A slot left null after resolution yields a null id
    /// rather than being skipped.
    /// </summary>
    public IEnumerable<FunctionGroupId> GetContainedFunctionGroupIds()
    {
      if (this.NumFunctionGroups == 0)
      {
        return Enumerable.Empty<FunctionGroupId>();
      }
      else if (m_containedFunctionGroups != null)
      {
        return from fg in m_containedFunctionGroups
               select fg?.Id;
      }
      else
      {
        return from fgiag in m_containedFunctionGroupIds
               select (fgiag.FunctionGroup == null) ? fgiag.FunctionGroupId : fgiag.FunctionGroup.Id;
      }
    }

    /// <summary>
    /// Reverse lookup over the swap point map: returns the name of the first swap point found at
    /// that position, or an empty string when none points there or no swap points exist.
    /// </summary>
    public string GetSwapPointKeyForIndex(int index)
    {
      if (m_swapPoints != null)
      {
        foreach (KeyValuePair<string,int> swapPoint in from swapPoint in m_swapPoints
                                                       where swapPoint.Value == index
                                                       select swapPoint)
        {
          return swapPoint.Key;
        }
      }

      return string.Empty;
    }

    /// <summary>
    /// Returns the live dictionary, not a copy, and null when no swap point has been added.
    /// </summary>
    public Dictionary<string, int> GetSwapPoints()
    {
      return m_swapPoints;
    }

    /// <summary>
    /// Yields ids as they will be assigned, after MapFunctionId, not as stored; the sequence is
    /// evaluated again each time it is enumerated.
    /// </summary>
    public IEnumerable<FunctionId> GetFunctionIds()
    {
      return this.GetFunctionIdsToAssign();
    }

    public IEnumerable<ControlGroup> GetControlGroups()
    {
      return m_controlGroups;
    }

    [Conditional("DEBUG")]
    private void ObjectInvariant()
    {
    }

    // construction ........

    public FunctionGroup(FunctionGroupId functionGroupId)
    {
      m_functionGroupId = functionGroupId;
      ObjectInvariant();
      // Registration happens before any content is added, so the group is handed to GroupManager
      // while still empty.
      Singleton<GroupManager>.Instance.AddFunctionGroup(this);
    }

    /// <summary>
    /// Groups built from a name default to per-console regularity with regular and index 0.
    /// </summary>
    public FunctionGroup(String name, AssignerRegularity regularity = AssignerRegularity.PerConsole, int regular = 0, int index = 0)
      : this(new FunctionGroupId(name, regularity, regular, index))
    {
      ObjectInvariant();
    }

    public FunctionGroup AddFunction(String functionName,
                                     AssignerRegularity? regularity = null, int? regular = null, int? index = null)
    {
      // Any part left null is taken from this group's own id, so a bare name gives a function id
      // with the group's regularity, regular and index; but a regularity given with no regular
      // that has one regular only (PerConsole's 0) names that regular.
      bool oneRegular = regularity.HasValue && regularity.Value.AnyValidRegulars() && regularity.Value.NumRegulars() == 1;
      // For example, on a group whose id has regularity R, regular 2 and index 1,
      // AddFunction("Gain") yields ("Gain", R, 2, 1), while AddFunction("Gain",
      // AssignerRegularity.PerConsole) yields ("Gain", PerConsole, 0, 1).
      AddFunction(new FunctionId(functionName,
                                 regularity    ?? Id.Regularity,
                                 regular       ?? (oneRegular ? regularity.Value.Min() : Id.Regular),
                                   index       ?? Id.Index));
      return this;
    }

    public FunctionGroup AddFunction(FunctionId functionId)
    {
      ObjectInvariant();

      lock (GroupManager.GroupContentLock)
      {
        // Once any ControlGroup is assigned, functions are refused with a trace error rather than
        // added, since nothing here would pass them to controls already assigned; the call still
        // returns this for chaining.
        if (m_controlGroups.Count > 0)
        {
          s_trace.TraceEvent(TraceEventType.Error, 0,
            "Cannot add {0} to group {1} as group already assigned", functionId, this.Id);
        }
        else
        {
          // The result of Intern() is stored, not the argument itself.
          m_containedFunctionIds.Add(functionId.Intern());
        }
      }

      ObjectInvariant();

      return this;
    }

    public FunctionGroup AddFunctionGroup(String functionGroupName,
                                          AssignerRegularity? regularity = null, int? regular = null, int? index = null,
                                          String swapPoint = null)
    {
      // Missing parts come from this group's own id; unlike AddFunction, a regularity with a
      // single regular does not override the regular.
      AddFunctionGroup(new FunctionGroupId(functionGroupName,
                                           regularity ?? Id.Regularity,
                                           regular ?? Id.Regular,
                                             index ?? Id.Index),
                       swapPoint);
      ObjectInvariant();
      return this;
    }

    public FunctionGroup AddFunctionGroup(FunctionGroupId functionGroupId,
                                          String swapPoint = null)
    {
      // Added by id; the group is looked up only when contained groups are resolved, so it need
      // not exist yet.
      AddContainedFunctionGroup(functionGroupId, null, swapPoint);

      ObjectInvariant();

      return this;
    }

    public FunctionGroup AddFunctionGroup(FunctionGroup functionGroup,
                                          String swapPoint = null)
    {
      AddContainedFunctionGroup(null, functionGroup, swapPoint);

      ObjectInvariant();

      return this;
    }

    public FunctionGroup AddBlankFunctionGroup(String swapPoint = null)
    {
      // Adds the shared blank group by reference; when applied, it skips the count checks.
      AddContainedFunctionGroup(null, FunctionGroup.s_blankFunctionGroup, swapPoint);

      ObjectInvariant();

      return this;
    }

    private void AddContainedFunctionGroup(FunctionGroupId functionGroupId,
                                           FunctionGroup functionGroup,
                                           String swapPoint)
    {
      lock (GroupManager.GroupContentLock)
      {
        // A null id list means the groups were already resolved into a fixed-length array, so the
        // addition is refused with a trace error.
        if (m_containedFunctionGroupIds == null)
        {
          s_trace.TraceEvent(TraceEventType.Error, 0,
              "Cannot add group {0} to group {1} as it has already been processed.",
              functionGroupId ?? functionGroup.Id, this.Id);
          return;
        }

        FunctionGroupIdOrGroup functionGroupIdOrGroup = new FunctionGroupIdOrGroup();

        functionGroupIdOrGroup.FunctionGroupId = functionGroupId;
        functionGroupIdOrGroup.FunctionGroup = functionGroup;

        m_containedFunctionGroupIds.Add(functionGroupIdOrGroup);

        if (swapPoint != null)
        {
          if (m_swapPoints == null)
          {
            m_swapPoints = new Dictionary<string, int>();
          }

          // The swap point records the position just appended: with two groups already present,
          // the new one is at index 2.
          int indexOfAddedGroup = m_containedFunctionGroupIds.Count - 1;
          try
          {
            // Dictionary.Add throws ArgumentException on a repeated name; the first mapping is
            // kept and the group itself stays added, only the new name is dropped.
            m_swapPoints.Add( swapPoint, indexOfAddedGroup );
          }
          catch (ArgumentException)
          {
            s_trace.TraceEvent( TraceEventType.Error, 0,
              "Failed to add swap point {0} to FunctionGroup {1} as it's a duplicate.",
              swapPoint, this.Id);
          }
        }
      }
    }

    private IEnumerable<FunctionId> GetFunctionIdsToAssign()
    {
      // Deferred: MapFunctionId runs on each enumeration, not when functions are added.
      return m_containedFunctionIds.Select(MapFunctionId);
    }

    private static bool IsBlankFunctionGroup(FunctionGroup functionGroup)
    {
      // Reference comparison, so only the shared s_blankFunctionGroup counts, even if another
      // group was built with BlankFunctionGroupId.
      return functionGroup == s_blankFunctionGroup;
    }

    private bool IsBlankFunctionGroup()
    {
      return IsBlankFunctionGroup(this);
    }

    internal void AddControlGroupToControlGroupList(ControlGroup controlGroup)
    {
      lock (GroupManager.GroupContentLock)
      {
        // Recorded before applying, so from here on AddFunction refuses new functions.
        m_controlGroups.Add(controlGroup);
      }

      // Applied outside the lock; functions first, then contained groups.
      ApplyGroupToControlGroup(controlGroup);
    }

    internal void RemoveControlGroupFromControlGroupList(ControlGroup controlGroup)
    {
      lock (GroupManager.GroupContentLock)
      {
        m_controlGroups.Remove(controlGroup);
      }
    }

    internal void ApplyContainedFunctionsToControlGroup(ControlGroup controlGroup)
    {
      bool isBlank = IsBlankFunctionGroup();
      // Counts must match exactly, one function per control, except for the blank group, which
      // covers any number of controls; on a mismatch nothing is assigned.
      if (this.NumFunctions != controlGroup.NumControls && !isBlank)
      {
        s_trace.TraceEvent(TraceEventType.Error, 0,
            "FunctionGroup {0} has {1} Function(s), ControlGroup {2} needs {3}",
            this.Id, this.NumFunctions, controlGroup.Id, controlGroup.NumControls);
        return;
      }

      // A ControlGroup disconnected from its controls gets no function assignments, though
      // ApplyGroupToControlGroup still applies contained groups to it.
      if (!controlGroup.DisconnectedFromControls)
      {
      var controlIds = controlGroup.GetContainedControlIds();
      var functionIds = isBlank ? null : GetFunctionIdsToAssign().ToArray();

      for (int controlIndex = 0; controlIndex < controlIds.Count; ++controlIndex)
      {
        ControlId controlId = controlIds[controlIndex];
        // Dummy controls are skipped but still take a position, so the function at that index goes
        // unused: controls [A, dummy, B] with functions [f0, f1, f2] give A f0 and B f2.
        if (ControlGroup.IsDummyControlId(controlId))
        {
          continue;
        }
        Singleton<GroupManager>.Instance.GroupContentAssigner
          .MakeGroupingAssignment(controlId, isBlank ? NoFunctionId : functionIds[controlIndex]);
      }
      }
    }

    private void ApplyContainedGroupsToControlGroup(ControlGroup controlGroup)
    {
      // Pairing is by position in the resolved array, so resolution must come first.
      this.EnsureContainedGroupsResolved();

      bool isBlank = IsBlankFunctionGroup();

      // One contained group per contained ControlGroup is needed unless this is the blank group.
      if (this.NumFunctionGroups != controlGroup.NumControlGroups &&
          !isBlank)
      {
        s_trace.TraceEvent(TraceEventType.Error, 0,
            "FunctionGroup {0} has {1} group(s), ControlGroup {2} needs {3}",
            this.Id, this.NumFunctionGroups, controlGroup.Id, controlGroup.NumControlGroups);
        return;
      }

      var containedControlGroups = controlGroup.GetContainedControlGroups();

      // The blank group is assigned to every contained ControlGroup instead of pairing by
      // position.
      if (isBlank)
      {
        foreach (var containedControlGroup in containedControlGroups)
        {
          Singleton<GroupManager>.Instance.Assign(containedControlGroup, FunctionGroup.s_blankFunctionGroup);
        }
      }
      else
      {
        var hitControlGroupNull  = false;
        var hitFunctionGroupNull = false;
        // Zip pairs by position and stops at the shorter sequence.
        var controlFunctionGroup = containedControlGroups.Zip(m_containedFunctionGroups,
          (containedControlGroup, containedFunctionGroup) => new
          {
            containedControlGroup,
            containedFunctionGroup
          });

        foreach (var cfg in controlFunctionGroup)
        {
          // A null on either side skips that pair and is reported once after the loop, so the
          // other pairs are still assigned.
          if (cfg.containedControlGroup == null)
          {
            hitControlGroupNull = true;
          }
          else if (cfg.containedFunctionGroup == null)
          {
            hitFunctionGroupNull = true;
          }
          else
          {
            Singleton<GroupManager>.Instance.Assign(cfg.containedControlGroup, cfg.containedFunctionGroup);
          }
        }

        if (hitControlGroupNull || hitFunctionGroupNull)
        {
          // Both kinds missing reports "Function and Control", only a control group "Control",
          // otherwise "Function".
          s_trace.TraceEvent(TraceEventType.Error, 0,
              "Missing {0} Group(s) whilst assigning {1} to {2}",
              hitControlGroupNull ? hitFunctionGroupNull ? "Function and Control" : "Control" : "Function",
              this.Id, controlGroup.Id);
        }
      }
    }

    private void ApplyGroupToControlGroup(ControlGroup controlGroup)
    {
      this.ApplyContainedFunctionsToControlGroup(controlGroup);
      this.ApplyContainedGroupsToControlGroup(controlGroup);
    }

    private void ApplyContainedGroupsToAllControlGroups()
    {
      // Reapplies contained groups only, not functions; Swap calls this while holding
      // GroupContentLock, and C# locks are re-entrant, so locking again on the same thread does
      // not block.
      foreach (ControlGroup controlGroup in m_controlGroups)
      {
        ApplyContainedGroupsToControlGroup(controlGroup);
      }
    }

    protected void ApplyContainedFunctionsToAllControlGroups()
    {
      // Runs every function id through MapFunctionId again for each assigned ControlGroup, so a
      // change in what MapFunctionId returns reaches the controls.
      foreach (ControlGroup controlGroup in m_controlGroups)
      {
        ApplyContainedFunctionsToControlGroup(controlGroup);
      }
    }

    public void Swap(String swapPoint, FunctionGroup newContainedGroup)
    {
      ObjectInvariant();

      lock (GroupManager.GroupContentLock)
      {
        // Checks run in order: no swap points, unknown name, then null group; only the first two
        // abort.
        if (m_swapPoints == null)
        {
          s_trace.TraceEvent(TraceEventType.Error, 0,
              "FunctionGroup {0} doesn't contain any SwapPoints, so failed to find SwapPoint \"{1}\"",
              this.Id, swapPoint);
          return;
        }

        int swapPointIndex;
        if (!m_swapPoints.TryGetValue(swapPoint, out swapPointIndex))
        {
          s_trace.TraceEvent(TraceEventType.Error, 0,
              "Swap failed to find SwapPoint \"{0}\" in FunctionGroup {1}",
              swapPoint, this.Id);
          return;
        }

        if (newContainedGroup == null)
        {
          s_trace.TraceEvent(TraceEventType.Error, 0,
              "Swapping NULL into SwapPoint \"{0}\" of group {1}",
              swapPoint, this.Id);
          // Fall through - it may be deliberate ...
        }

        // Swap indexes the resolved array, so resolution must happen first; it also stops further
        // groups being added.
        EnsureContainedGroupsResolved();

        // Swapping in the group already at that position does nothing, so no reapply happens.
        if (m_containedFunctionGroups[swapPointIndex] != newContainedGroup)
        {
          m_containedFunctionGroups[swapPointIndex] = newContainedGroup;
          // A null swapped in makes this position report a missing Function group and be skipped
          // for every assigned ControlGroup.
          ApplyContainedGroupsToAllControlGroups();
        }
      }
    }

    public void Swap(String swapPoint, FunctionGroupId newContainedGroupId)
    {
      FunctionGroup foundFunctionGroup =
        Singleton<GroupManager>.Instance.FindFunctionGroup(newContainedGroupId);
      // A failed lookup still goes on to Swap with null, which logs a second error and stores null
      // at the swap point.
      if (foundFunctionGroup == null)
      {
        s_trace.TraceEvent(TraceEventType.Error, 0,
            "Swap failed to find specified FunctionGroup: {0}",
            newContainedGroupId);
      }
      Swap(swapPoint, foundFunctionGroup);
    }

    /// <summary>
    /// Identity by default; an override makes the ids assigned to controls differ from the ids
    /// stored, and ShowContents prints both when they differ.
    /// </summary>
    protected virtual FunctionId MapFunctionId(FunctionId functionIdFromGroup)
    {
      return functionIdFromGroup;
    }

    private void ResolveContainedFunctionGroups()
    {
      lock (GroupManager.GroupContentLock)
      {
        // The id list is non-null only before the first resolution; checking it inside the lock
        // makes a second caller that got past EnsureContainedGroupsResolved do nothing.
        if (m_containedFunctionGroupIds != null)
        {
          var numContained = m_containedFunctionGroupIds.Count;
          m_containedFunctionGroups = new FunctionGroup[numContained];
          for (int fgIdIndex = 0; fgIdIndex < numContained; ++fgIdIndex)
          {
            var fgiag = m_containedFunctionGroupIds[fgIdIndex];
            var functionGroup = fgiag.FunctionGroup;
            // A reference given directly is used as is; only id entries are looked up.
            if (functionGroup == null)
            {
              functionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(fgiag.FunctionGroupId);
              if (functionGroup == null)
              {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                  "Failed to find FunctionGroup {0}", fgiag.FunctionGroupId);
              }
            }
            // A group not found is stored as null, so positions, and with them swap point indexes,
            // stay aligned.
            m_containedFunctionGroups[fgIdIndex] = functionGroup;
          }
          // Clearing the id list marks resolution done and makes AddContainedFunctionGroup refuse
          // further groups.
          m_containedFunctionGroupIds = null;
        }
      }
    }

    private void EnsureContainedGroupsResolved()
    {
      // Unlocked check; ResolveContainedFunctionGroups checks again under the lock.
      if (m_containedFunctionGroups == null)
      {
        ResolveContainedFunctionGroups();
      }
    }

    protected internal virtual void ShowInfo()
    {
      Console.WriteLine("FunctionGroup Type: {0}", this.GetType());
    }

    internal void ShowAssignments()
    {
      lock (GroupManager.GroupContentLock)
      {
        Console.WriteLine("Currently assigned to ControlGroup(s):");
        if (!m_controlGroups.Any())
        {
          Console.WriteLine(" None");
        }
        else
        {
          foreach (var controlGroup in m_controlGroups)
          {
            Console.WriteLine(" {0}", controlGroup.Id);
          }
        }
      }
    }

    internal void ShowContents()
    {
      lock (GroupManager.GroupContentLock)
      {
        Console.WriteLine("Contains Functions:");
        if (!m_containedFunctionIds.Any())
        {
          Console.WriteLine(" None");
        }
        else
        {
          foreach (var functionId in m_containedFunctionIds)
          {
            Console.WriteLine(" {0}", functionId);
            if (!functionId.Equals(MapFunctionId(functionId)))
            {
              Console.WriteLine("  (mapped to {0})", MapFunctionId(functionId));
            }
          }
        }

        Console.WriteLine();
        Console.WriteLine("Contains Function Groups:");
        // Printing resolves contained groups as a side effect, after which no more groups can be
        // added.
        EnsureContainedGroupsResolved();
        if (!m_containedFunctionGroups.Any())
        {
          Console.WriteLine(" None");
        }
        else
        {
          int curPos = 0;
          while (curPos < m_containedFunctionGroups.Length)
          {
            var functionGroup = m_containedFunctionGroups[curPos];

            // Is this function group pointed to by a swap point?
            string swapPointText = string.Empty;
            if (m_swapPoints != null &&
                m_swapPoints.Any(curSwapPoint => curSwapPoint.Value == curPos))
            {
              var swapPoint = m_swapPoints.First(curSwapPoint => curSwapPoint.Value == curPos);
              swapPointText = " (SwapPoint \"" + swapPoint.Key + "\")";
            }

            // Entries left null by a failed lookup or a null swap print as MISSING.
            Console.WriteLine(" {0}{1}", functionGroup?.Id?.ToString() ?? "MISSING", swapPointText);
            ++curPos;
          }
        }
      }
    }

    internal void ShowSwapPoints()
    {
      lock (GroupManager.GroupContentLock)
      {
        Console.WriteLine("Contains Swap Points:");
        if (m_swapPoints == null || !m_swapPoints.Any())
        {
          Console.WriteLine(" None");
        }
        else
        {
          // Resolves so each swap point's current group can be printed; a null entry prints as
          // empty.
          EnsureContainedGroupsResolved();

          foreach (var swapPoint in m_swapPoints)
          {
            Console.WriteLine(" \"{0}\", pos {1}, currently {2}",
                              swapPoint.Key, swapPoint.Value, m_containedFunctionGroups[swapPoint.Value]);
          }
        }
      }
    }

    public override String ToString()
    {
      // Starts from object's default text, the type name, then appends the id.
      StringBuilder builder = new StringBuilder(base.ToString(), 128);
      builder.Append(" ID: ").Append(this.Id);
      return builder.ToString();
    }

    /// <summary>
    /// A pending contained entry: callers in this class set exactly one of the two fields, the id
    /// for later lookup or the group reference for direct use.
    /// </summary>
    private class FunctionGroupIdOrGroup
    {
      public FunctionGroupId FunctionGroupId;
      public FunctionGroup FunctionGroup;
    }

  }
}
