using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Utils;

namespace PRIRORA.GenericFunctionLib {
  /// <summary>
  /// Bool generic functions which can support temporary programmatic overrides and forcing.
  /// NOTE Overridden functions should NOT be added to intercancel sets.
  /// This would be denied by intercancel sets' recursion prevention mechanism.
  /// </summary>
  public abstract class OverridableBoolGenericFunction : BoolGenericFunction, IAppliesValidity {

    /// <summary>
    /// A non-null value replaces the output value without changing the stored value. Null means no
    /// override.
    /// </summary>
    private bool? m_overrideState;
    /// <summary>
    /// A non-null value replaces every requested value at restriction time. Null means requests
    /// pass through.
    /// </summary>
    private bool? m_forcedState;
    /// <summary>
    /// Holds the most recent external input validity, so it can be restored when override and
    /// forcing are both cleared.
    /// </summary>
    private InputValidity m_lastRequestedExternalInputValidity;

    protected OverridableBoolGenericFunction(BoolValueEventArgs initValue, bool excludeFromLinking = false)
      : base(initValue, excludeFromLinking) {

      // If we don't overrode ApplyExternalValidity, AND we don't set our input validity,
      // our input validity remains Unrequired.  This means intercancel sets and controls
      // which trigger another function  (Jog from Solo) forget to set their validity up if
      // left to defaults.
      m_lastRequestedExternalInputValidity = GenericAssignerFunction.DefaultInputValidity;
    }

    public override ValueEventArgs LimitOutputValue(ValueEventArgs requestedVal) {

      // while overriden, return the overridden value
      bool? overriden = m_overrideState;
      // An override affects only the output. The value restricted and stored underneath keeps
      // changing.
      return overriden != null ? BoolValueEventArgs.GetBoolValueEventArgs(overriden.Value) : base.LimitOutputValue(requestedVal);
    }

    protected override ValueEventArgs RestrictValue(ValueEventArgs requestedVal) {

      // Note use already checked, this just changes the value we say to them
      bool? forced = m_forcedState;
      // A forced state replaces the request entirely, so the stored value becomes the forced
      // value.
      return forced != null ? BoolValueEventArgs.GetBoolValueEventArgs(forced.Value) : base.RestrictValue(requestedVal);
    }

    public void SetOverrideState(bool? overrideState) {
      if (m_overrideState != overrideState) {
        m_overrideState = overrideState;
        // Outputs are refreshed first so they show the override, then input is refused while an
        // override is active.
        RefreshOutputs();
        RefreshInputValidity();
      }
    }

    public void SetForcedState(bool? forcedState) {
      if (m_forcedState != forcedState) {
        m_forcedState = forcedState;

        if (m_forcedState != null) {
          // Right now we're whatever they asked for last, but now we need to be comply, so ask again
          // probably we could remember what they asked but it'd mean inspecting the listeners queue.
          // The override likely does not matter at ask-time, it is always checked prior to
          // responding with the asked-for value as we do instantly.
          ReapplyCurrentValue(FunctionNewValueOrigin.Unknown);
        }

        RefreshInputValidity();
      }
    }

    /// <summary>
    /// The cast assumes the generic assigner function is always an AssignerFunction.
    /// </summary>
    private void RefreshInputValidity() {
      ((AssignerFunction)GenericAssignerFunction).SetInputValidity(CalculateRequiredInputValidity(), true);
    }

    void IAppliesValidity.ApplyExternalValidity(bool valid) {
      ((IAppliesValidity)this).ApplyExternalValidity(valid ? InputValidity.Required : InputValidity.Unrequired,
        valid ? OutputValidity.Valid : OutputValidity.Invalid);
    }

    void IAppliesValidity.ApplyExternalValidity(
      InputValidity? inputValidity = null, OutputValidity? outputValidity = null) {

      // A null input validity leaves both the stored request and the input validity unchanged.
      if (inputValidity != null) {
        // Remember the latest request in case we want to restore it
        m_lastRequestedExternalInputValidity = inputValidity.Value;
      }
      GenericAssignerFunction.SetValidity(
        inputValidity == null ? (InputValidity?)null : CalculateRequiredInputValidity(), outputValidity);
    }
    private InputValidity CalculateRequiredInputValidity() {

      // We defend against input request if we or are overridden in the requests via override or forced requests:
      return (m_overrideState != null || m_forcedState != null) ? InputValidity.Unrequired : m_lastRequestedExternalInputValidity;
    }
  }
}
