/*
 * Drives numFunctions controls from a list of named entries, each entry giving one function id per
 * control. Selecting an entry by scroll or by description assigns each control its function
 * through Assigner.TheAssigner, publishes the description list and selected position through two
 * assigner functions, and raises SelectedDescriptionChanged. A description not in the list becomes
 * an unknown selection: every control is assigned NoFunction, and the name is shown just after the
 * current real entry until a real entry is selected again.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.AssignerGroups
{
  /// <summary>
  /// This is a helper class that aims to make it easy, on SOIS, to create a
  /// Control that selects between several consistent configurations of
  /// Functions.
  /// </summary>
  /// <remarks>
  /// The biggest limitation of FunctionSelectorAdjuster is that it can't use
  /// the full <see cref="RotaryAssignerControl"/>.  This is because we need to
  /// allow the option of an unknown state, as well as addition and removal of
  /// selection options.
  /// </remarks>
  public class FunctionSelectorAdjuster
  {
    /// <summary>
    /// Publishes the descriptions as shown to the user, including any unknown entry.
    /// </summary>
    private readonly ReadonlyStringListAssignerFunction m_descriptionListFunction;
    /// <summary>
    /// Its Scrolled event moves the selection; its display value is the selected position in the
    /// user-visible list.
    /// </summary>
    private readonly EventScrollAssignerFunction m_listSelectedIndexFunction;
    private readonly List<FunctionSelectorAdjusterInfo> m_selectableFunctions =
      new List<FunctionSelectorAdjusterInfo>();
    /// <summary>
    /// Maps each description to its position, which is the same in m_selectableFunctions and
    /// m_realDescriptions because AddEntry appends to all three together.
    /// </summary>
    private readonly Dictionary<string, int> m_realDescriptionsToIndexes =
      new Dictionary<string, int>();
    private readonly List<string> m_realDescriptions = new List<string>();

    private int m_realSelectedIndex;
    /// <summary>
    /// Null while a real entry is selected; otherwise the description passed to SelectByDescription
    /// that matched no entry.
    /// </summary>
    private string m_unknownSelectedDescription;
    private int m_userVisibleSelectedIndex;
    private List<string> m_userVisibleDescriptions;
    private readonly int m_numFunctions;
    private readonly List<AssignableControl> m_controls;

    public FunctionSelectorAdjuster(string name, AssignerRegularity regularity, 
      int regular, int index, int numFunctions)
    {
      PriroraAssert.Assert(numFunctions > 0,
        "There must be at least one function for each entry.");

      m_descriptionListFunction = new ReadonlyStringListAssignerFunction(
        name + ".List", regularity, regular, index, null, "Funs", "Functions");

      m_numFunctions = numFunctions;
      m_controls = new List<AssignableControl>(numFunctions);
      // Controls and functions are numbered from 1: with numFunctions 2 they are name.Control1,
      // name.Control2 and name.Function1, name.Function2; each function is constructed with its
      // control and not kept here.
      for (int i = 1; i <= numFunctions; ++i)
      {
        var control = new EventAssignerControl(name + ".Control" + i,
                       regularity, regular, index);
        m_controls.Add(control);
        new StraightThroughFunction(new FunctionId(name + ".Function" + i,
                          regularity, regular, index), control);
      }

      m_listSelectedIndexFunction = new EventScrollAssignerFunction(
        name + ".ScrollSelect", regularity, regular, index,
        DisplayAs.UnitsDisplayBlock, new[] {"Sel", "Select"},
        new IntValueEventArgs(0), InputValidity.InputValid,
        OutputValidity.OutputValid, DisplayUnits.Default);
      
      m_listSelectedIndexFunction.Scrolled +=
        ListSelectedIndexFunctionOnScrolled;
    }

    private void ListSelectedIndexFunctionOnScrolled(object sender,
      ScrollValueEventArgs e)
    {
      if (e != null)
      {
        // Scrolling up moves forward through the real entries, clamped to the last one.
        if (e.ScrollValue > 0)
        {
          m_realSelectedIndex = RangeLimitHelper.RangeLimit(
            m_realSelectedIndex + e.ScrollValue, 0,
            m_selectableFunctions.Count - 1);
          
        }
        else if (e.ScrollValue < 0)
        {
          // While an unknown entry is shown it sits just after the real selected entry, so leaving
          // the index as is makes a downward scroll land on that entry: with [A, B, C], A selected
          // and unknown U, the list shows [A, U, B, C]; scrolling down selects A, and scrolling up
          // by one selects B.
          if (m_unknownSelectedDescription == null)
          {
            //Can't scroll down to description we don't know.
            m_realSelectedIndex = RangeLimitHelper.RangeLimit(
              m_realSelectedIndex + e.ScrollValue, 0,
              m_selectableFunctions.Count - 1);
          }
        }
        
        // Any scroll event, even a zero one, clears the unknown description and reapplies the
        // selection.
        SelectByIndex(m_realSelectedIndex);
      }
    }

    public void AddEntry(string description, params FunctionId[] functions)
    {
      PriroraAssert.Assert(functions.Length == m_numFunctions, 
        "The number of functions provided must match the number specified at construction time.");

      m_selectableFunctions.Add(
        new FunctionSelectorAdjusterInfo(description, functions));
      // Dictionary.Add throws ArgumentException on a repeated description, so descriptions must be
      // unique.
      m_realDescriptionsToIndexes.Add(description,
        m_selectableFunctions.Count - 1);
      m_realDescriptions.Add(description);
      // Reapplies at once; the first entry added becomes the selection because the index starts at
      // 0.
      UpdateSelection();
    }

    private void SelectByIndex(int index)
    {
      m_realSelectedIndex = index;
      m_unknownSelectedDescription = null;
      UpdateSelection();
    }

    public void SelectByDescription(string description)
    {
      var index = 0;
      if (m_realDescriptionsToIndexes.TryGetValue(description, out index))
      {
        m_realSelectedIndex = index;
        m_unknownSelectedDescription = null;
      }
      else
      {
        // The real index is kept, so the unknown name is shown next to it and scrolling down
        // returns to it.
        m_unknownSelectedDescription = description;
      }
      UpdateSelection();
    }

    private void UpdateSelection()
    {
      // Displays are updated first, then control assignments, then the event is raised.
      UpdateUserVisibleList();
      UpdateFunctionAssignments();
      
      if (m_unknownSelectedDescription == null)
      {
        SelectedDescriptionChanged?.Invoke(this,
          new SelectionChangedEventArgs(m_realDescriptions[m_realSelectedIndex]));
      }
      else
      {
        SelectedDescriptionChanged?.Invoke(this,
          new SelectionChangedEventArgs(m_unknownSelectedDescription));
      }
    }

    private void UpdateFunctionAssignments()
    {
      if (m_unknownSelectedDescription == null)
      {
        for (int i = 0; i < m_numFunctions; ++i)
        {
          Assigner.TheAssigner.AssignById(m_controls[i],
            m_selectableFunctions[m_realSelectedIndex].Functions[i]);
        }
      }
      else
      {
        for (int i = 0; i < m_numFunctions; ++i)
        {
          // An unknown selection leaves every control without a function rather than keeping the
          // last assignment.
          Assigner.TheAssigner.Assign(m_controls[i], Assigner.TheAssigner.NoFunction);
        }
      }
    }


    internal event EventHandler<SelectionChangedEventArgs> SelectedDescriptionChanged;

    internal class SelectionChangedEventArgs : EventArgs
    {
      public SelectionChangedEventArgs(string description)
      {
        Description = description;
      }

      public string Description { get; }
    }

    private void UpdateUserVisibleList()
    {
      if (m_unknownSelectedDescription == null)
      {
        m_userVisibleSelectedIndex = m_realSelectedIndex;
        // Shares the real list rather than copying it.
        m_userVisibleDescriptions = m_realDescriptions;
      }
      else
      {
        // The unknown name goes right after the real selected entry, and the visible index points
        // at it: real index 1 in [A, B, C] gives [A, B, U, C] with visible index 2.
        m_userVisibleSelectedIndex = m_realSelectedIndex + 1;
        m_userVisibleDescriptions =
          new List<string>(m_realDescriptions.Count + 1);

        for (int i = 0; i <= m_realSelectedIndex; ++i)
        {
          m_userVisibleDescriptions.Add(m_realDescriptions[i]);
        }

        m_userVisibleDescriptions.Add(m_unknownSelectedDescription);

        for (int i = m_realSelectedIndex + 1;
             i < m_realDescriptions.Count; ++i)
        {
          m_userVisibleDescriptions.Add(m_realDescriptions[i]);
        }
      }

      m_listSelectedIndexFunction.SendToDisplays(
        new IntValueEventArgs(m_userVisibleSelectedIndex));
      m_descriptionListFunction.SendValue(
        m_userVisibleDescriptions);
    }

    private class FunctionSelectorAdjusterInfo
    {
      public FunctionSelectorAdjusterInfo(string description,
        params FunctionId[] functions)
      {
        Description = description;
        // Copies the array, so later changes to the caller's array do not affect the entry.
        Functions = new List<FunctionId>(functions);
      }
      
      public string Description { get; private set; }
      public IReadOnlyList<FunctionId> Functions { get; private set; }
    }
  }
}
