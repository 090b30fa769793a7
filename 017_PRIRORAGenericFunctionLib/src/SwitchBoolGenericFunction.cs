/*
 * A bool function set on or off by a switch, optionally in an intercancel set. The two convenience
 * constructors chain down to the FunctionId one; the first turns a plain bool into
 * BoolValueEventArgs. The FunctionId constructor joins the intercancel set through the base, then
 * wires a switch assigner function. It also wires storage and grouping built from the chosen
 * storage and grouping classes. The defaults give no storage and no grouping.
 */
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib {
  /// <summary>
  /// Bool function that is set on or off with a switch
  /// </summary>
  public class SwitchBoolGenericFunction : IntercancellingBoolGenericFunction {


    /// <summary>
    /// Turns the plain bool into BoolValueEventArgs, then defers to the next constructor with every
    /// other argument unchanged.
    /// </summary>
    public SwitchBoolGenericFunction(
      string functionName,
      AssignerRegularity regularity, int regular, int index,
      string[] legends,
      bool initValue = false,
      GenericFunctionStorageClass storageClass = GenericFunctionStorageClass.NoStorage,
      GenericFunctionGroupingClass groupingClass = GenericFunctionGroupingClass.NoGrouping,
      GenericStorageProjectItemType projectItemType = GenericStorageProjectItemType.Misc,
      FileStorageCategory mementoFileStorageCategory = FileStorageCategory.Passive,
      AutoSection snapshotStorageAutoSection = AutoSection.NOT_SET,
      IntercancelSet intercancelSet = null)
      : this(
        functionName, regularity, regular, index,
        legends, BoolValueEventArgs.GetBoolValueEventArgs(initValue),
        storageClass, groupingClass, projectItemType, mementoFileStorageCategory,
        snapshotStorageAutoSection, intercancelSet) {
    }

    public SwitchBoolGenericFunction(
      string functionName,
      AssignerRegularity regularity, int regular, int index,
      string[] legends,
      BoolValueEventArgs initValue,
      GenericFunctionStorageClass storageClass = GenericFunctionStorageClass.NoStorage,
      GenericFunctionGroupingClass groupingClass = GenericFunctionGroupingClass.NoGrouping,
      GenericStorageProjectItemType projectItemType = GenericStorageProjectItemType.Misc,
      FileStorageCategory mementoFileStorageCategory = FileStorageCategory.Passive,
      AutoSection snapshotStorageAutoSection = AutoSection.NOT_SET,
      IntercancelSet intercancelSet = null)
      : this(new FunctionId(functionName, regularity, regular, index),
        legends, initValue, storageClass, groupingClass, projectItemType, mementoFileStorageCategory,
        snapshotStorageAutoSection, intercancelSet) { }

    /// <summary>
    /// The base constructor runs first, so the function is already in the intercancel set before
    /// its assigner, storage and grouping exist.
    /// </summary>
    public SwitchBoolGenericFunction(
      FunctionId functionId, string[] legends,
      BoolValueEventArgs initValue,
      GenericFunctionStorageClass storageClass = GenericFunctionStorageClass.NoStorage,
      GenericFunctionGroupingClass groupingClass = GenericFunctionGroupingClass.NoGrouping,
      GenericStorageProjectItemType projectItemType = GenericStorageProjectItemType.Misc,
      FileStorageCategory mementoFileStorageCategory = FileStorageCategory.Passive,
      AutoSection snapshotStorageAutoSection = AutoSection.NOT_SET,
      IntercancelSet intercancelSet = null)
      : base(intercancelSet, initValue) {

      // The regularity given to the storage factory comes from the function id, so it matches the
      // assigner function's id.
      SetFunctions(
        new SwitchGenericAssignerFunction(functionId, legends, this),
        GenericFunctionResources.MakeGenericStorage(
          storageClass, this, functionId.Regularity, projectItemType, 
          mementoFileStorageCategory, snapshotStorageAutoSection),
        GenericFunctionResources.MakeGenericGrouping(groupingClass, this));
    }

    /// <summary>
    /// Empty override: this class sends nothing to hardware. It is not sealed, so subclasses may
    /// override it.
    /// </summary>
    protected override void UpdateHardware() {
    }
  }
}
