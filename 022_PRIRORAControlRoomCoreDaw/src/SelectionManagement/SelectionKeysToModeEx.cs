/*
 * Translates select-key flag combinations into selection modes and back. Two fixed tables map keys
 * to modes: one for momentary presses and one for single latching keys. The static constructor
 * inverts them into per-mode key masks. It also builds, for each single key, the modes that any
 * entry involving that key can trigger. The extension methods answer lookups from these tables,
 * and SelectionModeEnumAssignerFunction only passes incoming SelectionMode values on to displays.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw.SelectionManagement
{
  public static class SelectionKeysToModeEx
  {
    /// <summary>
    /// Keys here are exact combinations. A press of a combination not listed, such as Normal with
    /// Record, has no press mode.
    /// </summary>
    private static readonly Dictionary<SelectKeyId, SelectionMode> s_keyPressSelectionModes =
      new Dictionary<SelectKeyId, SelectionMode>
      {
        {SelectKeyId.Normal, SelectionMode.Clear},
        {SelectKeyId.Record, SelectionMode.All},
        {SelectKeyId.Auto, SelectionMode.Zero},
        {SelectKeyId.RecordAndAuto, SelectionMode.AllZero}
      };

    private static readonly Dictionary<SelectKeyId, SelectionMode> s_singleKeyLatchingSelectionModes =
      new Dictionary<SelectKeyId, SelectionMode>
      {
        {SelectKeyId.Normal, SelectionMode.Normal},
        {SelectKeyId.Record, SelectionMode.Record},
        {SelectKeyId.Auto, SelectionMode.Auto}
      };

    private static readonly IReadOnlyList<SelectionMode> s_allSelectionModes =
      System.Enum.GetValues(typeof(SelectionMode)).Cast<SelectionMode>().ToList();

    private static readonly Dictionary<SelectionMode, SelectKeyId> s_pressSelectKeysForMode;
    private static readonly Dictionary<SelectionMode, SelectKeyId> s_latchingSelectKeysForMode;

    private static readonly Dictionary<SelectKeyId, SelectionMode[]> s_modesTriggeredByKey;

    /// <summary>
    /// Static field initializers run in textual order before this body, so both key tables and the
    /// mode list are filled when the loops read them.
    /// </summary>
    static SelectionKeysToModeEx()
    {
      s_pressSelectKeysForMode = new Dictionary<SelectionMode, SelectKeyId>();
      s_latchingSelectKeysForMode = new Dictionary<SelectionMode, SelectKeyId>();

      foreach (SelectionMode mode in s_allSelectionModes)
      {
        // A mode reached by several entries gets all their keys ORed together. A mode no entry
        // names gets None, so the bit tests below return false for it.
        var selectKeyId = SelectKeyId.None;
        foreach (var keySelects in s_keyPressSelectionModes)
        {
          if (keySelects.Value == mode)
            selectKeyId |= keySelects.Key;
        }

        s_pressSelectKeysForMode.Add(mode, selectKeyId);

        var outSelectKeyId = SelectKeyId.None;
        foreach (var keySelects in s_singleKeyLatchingSelectionModes)
        {
          if (keySelects.Value == mode)
            outSelectKeyId |= keySelects.Key;
        }

        s_latchingSelectKeysForMode.Add(mode, outSelectKeyId);
      }

      s_modesTriggeredByKey = new Dictionary<SelectKeyId, SelectionMode[]>();

      // A single key counts for an entry if the two share any bit. A combined entry such as
      // RecordAndAuto therefore adds its mode to every single key whose bit it contains. The array
      // order comes from the HashSet.
      foreach (var key in SelectKeyIdEx.AllSingleSelectKeyIds)
      {
        var selections = new HashSet<SelectionMode>();
        foreach (var keySelects in s_keyPressSelectionModes)
        {
          if ((keySelects.Key & key) != 0)
          {
            selections.Add(keySelects.Value);
          }
        }

        foreach (var keySelects in s_singleKeyLatchingSelectionModes)
        {
          if ((keySelects.Key & key) != 0)
          {
            selections.Add(keySelects.Value);
          }
        }

        s_modesTriggeredByKey.Add(key, selections.ToArray());
      }
    }

    public static SelectionMode? PressSelectionModeFromSelectionKeys(this SelectKeyId keyIds)
    {
      SelectionMode result;
      // Looks up the exact value with no bit matching, so unlisted combinations give null.
      return s_keyPressSelectionModes.TryGetValue(keyIds, out result)
        ? (SelectionMode?) result
        : null;
    }

    public static SelectionMode? SingleLatchingSelectionModeFromSelectionKeys(this SelectKeyId keyIds)
    {
      SelectionMode result;
      return s_singleKeyLatchingSelectionModes.TryGetValue(keyIds, out result)
        ? (SelectionMode?) result
        : null;
    }

    public static bool SelectionModeCanBeTriggeredByPressedSelectionKey(this SelectKeyId selectKeyId, SelectionMode selectionMode)
    {
      SelectKeyId returnVal;
      // True when the given keys share any bit with the mode's mask, so a combination counts if
      // any one of its keys could press-trigger the mode.
      return s_pressSelectKeysForMode.TryGetValue(selectionMode, out returnVal) && (returnVal & selectKeyId) != 0;
    }

    public static bool SelectionModeCanBeTriggeredByLatchingSelectionKey(this SelectKeyId selectKeyId, SelectionMode selectionMode)
    {
      SelectKeyId returnVal;
      return s_latchingSelectKeysForMode.TryGetValue(selectionMode, out returnVal) && (returnVal & selectKeyId) != 0;
    }

    public static IReadOnlyList<SelectionMode> SelectionModesTriggeredByKey(this SelectKeyId selectKeyId)
    {
      PriroraAssert.Assert(SelectKeyIdEx.IsSingleKey(selectKeyId), "SelectionKeysToModeEx given invalid select keys");
      SelectionMode[] returnVal;
      // Keys absent from the table give an empty array rather than null.
      return s_modesTriggeredByKey.TryGetValue(selectKeyId, out returnVal)
        ? returnVal
        : new SelectionMode[0];
    }
  }

  public class SelectionModeEnumAssignerFunction : EnumAssignerFunction<SelectionMode>
  {
    public SelectionModeEnumAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
      SelectionMode initialValue, SelectionMode[] validEntries = null) : base(name, regularity, regular, index, initialValue, validEntries)
    {
    }

    /// <summary>
    /// Only SelectionMode enum arguments reach the displays. Other argument types are ignored
    /// without error.
    /// </summary>
    protected internal override void Input(ValueEventArgs e)
    {
      var enumArgs = e as EnumValueEventArgs<SelectionMode>;
      if (enumArgs != null)
        SendEnumValueToDisplays(enumArgs.EnumValue);
    }
  }
}
