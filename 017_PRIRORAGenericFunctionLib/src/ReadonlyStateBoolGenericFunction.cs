/*
 * A switch-style bool function whose value is pinned. Every requested value is replaced by the
 * locked one, and only SetLockedValue changes it. It has no storage and no input requirement, and
 * uses either no grouping or master/slave grouping.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Utils;

namespace PRIRORA.GenericFunctionLib {
  public class ReadonlyStateBoolGenericFunction : SwitchBoolGenericFunction {

    private BoolValueEventArgs m_lockedValue;

    public ReadonlyStateBoolGenericFunction(
      string functionName, AssignerRegularity regularity, int regular, int index, 
      string[] legends,
      BoolValueEventArgs value,
      OutputValidity outputValidity = OutputValidity.Valid,
      bool supportMasterSlaveGrouping = false)
      : this(new FunctionId(functionName, regularity, regular, index),
        legends, value, outputValidity, supportMasterSlaveGrouping) {
    }


    public ReadonlyStateBoolGenericFunction(
      FunctionId functionId, string[] legends,
      BoolValueEventArgs value,
      OutputValidity outputValidity = OutputValidity.Valid,
      bool supportMasterSlaveGrouping = false)
      :base(functionId, legends, value, GenericFunctionStorageClass.NoStorage,
        supportMasterSlaveGrouping ? GenericFunctionGroupingClass.NoGroupingMasterSlave 
          : GenericFunctionGroupingClass.NoGrouping) {
      m_lockedValue = value;
      GenericAssignerFunction.SetValidity(InputValidity.Unrequired, outputValidity);

    }

    /// <summary>
    /// Ignores the request entirely. For example, with False locked, a request for True still
    /// yields False.
    /// </summary>
    protected override ValueEventArgs RestrictValue(ValueEventArgs requestedVal) {
      return m_lockedValue;
    }

    public void SetLockedValue(BoolValueEventArgs newValue) {
      // The locked value is updated before SetValue, so RestrictValue lets the new value through.
      m_lockedValue = newValue;
      SetValue(m_lockedValue);
    }
  }
}
