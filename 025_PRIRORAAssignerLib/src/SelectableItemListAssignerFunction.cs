#define TRACE
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.AssignerLib;

/// <summary>
/// A function which shows a list of selectable strings (such as station selector).
/// </summary>
public abstract class SelectableItemListAssignerFunction<T> : DisableableAssignerFunction
{
    /// <summary>
    /// There is one trace source for each closed generic type, because the name includes T.
    /// </summary>
    private static readonly SeverityTraceSource s_trace = new($"SelectableItemListAssignerFunction{typeof(T)}",
            SourceLevels.Warning);

    /// <summary>
    /// This lock guards the list and the selected index together, so they are always read and
    /// written as a pair.
    /// </summary>
    private readonly object m_itemListAndIndexLock = new object();
    private readonly List<T> m_itemList = new List<T>();
    private int m_selectedIndex;

    /// <summary>
    /// Creates a SelectableItemListAssignerFunction.
    /// </summary>
    /// <param name="name">The name of this assigner function.</param>
    /// <param name="regularity">The regularity of this function.</param>
    /// <param name="regular">The regular of this function.</param>
    /// <param name="index">The index of this function.</param>
    /// <param name="itemList">The initial list of items which may be selected.</param>
    /// <param name="selectedIndex">The initial selected index of items which is selected.</param>
    /// <param name="legends">Optional list of legends.</param>
    protected SelectableItemListAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, T[]? itemList = null, int selectedIndex = 0, string[]? legends = null)
        : base(name, regularity, regular, index, DisplayAs.SelectableString, null, InputValidity.Valid, OutputValidity.Valid)
    {
        if (legends is not null)
        {
            AddLegends(legends);
        }

        // A null list is treated as empty, which makes the function's output invalid until items
        // are supplied.
        itemList = itemList ?? Array.Empty<T>();

        UpdateItemList(itemList, selectedIndex);
    }

    /// <summary>
    /// Gets the currently selected item in this list. If it is not possible to do as so, it returns false.
    /// </summary>
    /// <param name="selectedItem">The currently selected item in this list.</param>
    /// <returns>True if the currently selected item could be found, else false.</returns>
    private bool GetCurrentlySelectedItem(out T selectedItem)
    {
        // When this returns false, the out value is the default of T.
        selectedItem = default;

        lock (m_itemListAndIndexLock)
        {
            int count = m_itemList.Count;
            // A negative or past-the-end index counts as no selection.
            if (m_selectedIndex >= 0 && m_selectedIndex < count)
            {
                selectedItem = m_itemList[m_selectedIndex];
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// If you need to update the selectable item list, call this function. It cleans up things and logs to the trace.
    /// </summary>
    /// <param name="itemList">The item list. Pass NULL to empty the item list.</param>
    /// <param name="selectedIndex">The selected index. Defaults to the first item in this list.</param>
    public void UpdateItemList(IEnumerable<T> itemList, int selectedIndex = 0)
    {
        // update this internal representation.
        lock (m_itemListAndIndexLock)
        {
            // The list is cleared and refilled under the lock, so readers never see it half
            // replaced.
            m_itemList.Clear();

            // A null list leaves the item list empty.
            if (itemList != null)
                m_itemList.AddRange(itemList);
        }

        // ensure outside world is consistent.
        UpdateSelectedItem(selectedIndex, skipSendToDisplay: true);

        // The prepare is rebuilt so the displays get the new strings and the selected index.
        PrepareAgain();
    }

    /// <summary>
    /// The index is stored even when it is out of range; only the output validity reflects whether
    /// it is usable.
    /// </summary>
    protected void UpdateSelectedItem(int newSelectedIndex, bool skipSendToDisplay = false)
    {
        bool selectedItemCanBeFound;

        // update this internal representation.
        lock (m_itemListAndIndexLock)
        {
            m_selectedIndex = newSelectedIndex;
            int count = m_itemList.Count;
            bool isInRange = (newSelectedIndex >= 0 && newSelectedIndex < count);
            // The count check is already covered by isInRange, because an empty list has no valid
            // index.
            selectedItemCanBeFound = count > 0 && isInRange;
        }

        // update output validity
        if(SetOutputValidity(selectedItemCanBeFound ? OutputValidity.Valid : OutputValidity.Invalid, prepareAgain: true))
        {
            // A second prepare is sent without a display update only when the validity actually
            // changed.
            PrepareAgainNoDisplay();
        }

        s_trace.TraceEvent(TraceEventType.Verbose, $"{Name} Selected index {newSelectedIndex}. Validity {selectedItemCanBeFound}");

        if (!skipSendToDisplay)
        {
            // Send to the associated display(s).
            SendToDisplays(new SelectableItemListValueEventArgs(newSelectedIndex));
        }
    }

    /// <summary>
    /// Called by the framework when an input is received from a display.
    /// </summary>
    /// <param name="e">The args received from the displays.</param>
    protected internal override void Input(ValueEventArgs e)
    {
        // Selection arrives from the displays, so the new index is not echoed back by
        // UpdateSelectedItem. ProcessNewSelectedItem sends it instead.
        s_trace.TraceEvent(TraceEventType.Verbose, $"{Name} Input got input {e}");
        if (e is not SelectableItemListValueEventArgs selectableArgs)
        {
            s_trace.TraceEvent(TraceEventType.Warning, $"{Name} Expecting to get SelectableStringListValueEventArgs, received {e}.");
            return;
        }

        // update the selected index
        UpdateSelectedItem(selectableArgs.SelectedStringIndex, skipSendToDisplay: true);

        // And tell the derived class about this new selection (in case they wish to use it).
        if(GetCurrentlySelectedItem(out var newSelectedItem))
        {
            // This is called only for an index that is in range. An out-of-range selection just
            // marks the output invalid.
            ProcessNewSelectedItem(newSelectedItem);
        }
    }

    /// <summary>
    /// Virtual function which derived classes can use to 'act' on a new selected item.
    /// </summary>
    /// <param name="newSelectedItem">The new selected item in this list.</param>
    protected virtual void ProcessNewSelectedItem(T newSelectedItem)
    {
        // The index is read again under the lock, because another thread may have changed it since
        // the selection.
        int selectedIndex;
        lock (m_itemListAndIndexLock)
        {
            selectedIndex = m_selectedIndex;
        }

        s_trace.TraceEvent(TraceEventType.Verbose, $"{Name} Sending index {selectedIndex}");

        // Send to the associated display(s).
        SendToDisplays(new SelectableItemListValueEventArgs(selectedIndex));
    }

    /// <summary>
    /// Gets the text which represents an item. This method exists only so that CCP derivations may customize this without re-writing the class.
    /// </summary>
    /// <param name="item">The item to get a representative string for.</param>
    protected virtual string GetStringForItem(T item)
    {
        // This throws for a null item when T is a reference type.
        return item.ToString();
    }
    
    /// <summary>
    /// Collates the data which should be sent to the nodes in the prepare.
    /// </summary>
    protected override void CollatePrepareData()
    {
        // The prepare data is created only on first use and reused after that.
        if (PrepareData is null)
        {
            PrepareData = new SelectableItemListPrepareArgs();
        }

        SelectableItemListPrepareArgs data = (SelectableItemListPrepareArgs)PrepareData;

        int indexSelected;
        List<string> stringList;
        lock (m_itemListAndIndexLock)
        {
            // GetStringForItem is called while the lock is held, so overrides must not call back
            // into members that take this lock from another thread.
            stringList = m_itemList.Select(item => GetStringForItem(item)).ToList();
            indexSelected = m_selectedIndex;
        }

        data.StringList = stringList;
        data.SelectedStringIndex = indexSelected;

        s_trace.TraceEvent(TraceEventType.Verbose, $"{Name} Prepare selecting index {indexSelected}");

        // The base class is called after the list and index are filled in.
        base.CollatePrepareData();
    }
}
