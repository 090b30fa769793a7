using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Utils;

namespace PRIRORA.GenericFunctionLib {
  /// <summary>
  /// Abstract bool function that can belong to an IntercancelSet, where switching one member on
  /// switches the others off.
  /// </summary>
  public abstract class IntercancellingBoolGenericFunction : BoolGenericFunction {

    private readonly IntercancelSet m_intercancelSet;

    protected IntercancellingBoolGenericFunction(
      IntercancelSet intercancelSet, BoolValueEventArgs initValue)
      : base(initValue) {

      // A null set means the function never intercancels and every Modify is acted on.
      m_intercancelSet = intercancelSet;
      if (m_intercancelSet != null) {
        // Registration happens in the base constructor, before derived constructors have run, so
        // the set may hold a function still under construction.
        m_intercancelSet.AddFunction(this);
      }
    }

    internal override void Modify(ValueEventArgs newDisplayValue) {
      bool actOnEvent;
      if (m_intercancelSet == null) {
        actOnEvent = true;
      }
      else {
        // The cast assumes any function in a set only ever receives BoolValueEventArgs.
        var boolDisplayValue = (BoolValueEventArgs)newDisplayValue;

        // Slaves can't do intercancelling. Cache controls its own silence / followthrough, and
        // does not pass on calls to slaves.
        if (GenericGrouping is MasterSlaveGenericGrouping masterSlaveGenericGrouping
            && masterSlaveGenericGrouping.GetMasterFunctions().Count > 0
            && !masterSlaveGenericGrouping.SuspendAsSlave) {
          
          // A slave with at least one master that is not suspended skips the set, so its master's
          // state passes straight through.
          actOnEvent = true;
        }
        else {
          // The set decides whether the request is acted on, and it may switch other members off
          // first.
          m_intercancelSet.PerformIntercancelling(this, boolDisplayValue.BoolValue, out actOnEvent);
        }
      }

      if (actOnEvent) {
        base.Modify(newDisplayValue);
      }
    }

  }

  /// <summary>
  /// Group of mutually cancelling bool functions with an optional default member. Switching a
  /// member off is refused unless switch-off is allowed.
  /// </summary>
  public class IntercancelSet {

    public IEnumerable<IntercancellingBoolGenericFunction> IntercancellingFunctions
      => m_intercancellingFunctions;

    private readonly List<IntercancellingBoolGenericFunction> m_intercancellingFunctions =
      new List<IntercancellingBoolGenericFunction>();
    /// <summary>
    /// Guards against re-entry while other members are being switched off.
    /// </summary>
    private bool m_intercancelInProgress;
    private IntercancellingBoolGenericFunction m_defaultFunction;
    /// <summary>
    /// When false, switch-off requests are ignored, so at least one member stays on once any has
    /// been switched on.
    /// </summary>
    private bool m_switchOffAllowed;

    public IntercancelSet(bool allowSwitchOff = false) {
      m_switchOffAllowed = allowSwitchOff;
    }

    public void AllowSwitchOff() {
      m_switchOffAllowed = true;
    }

    public void AddFunction(IntercancellingBoolGenericFunction newFunction) {
      m_intercancellingFunctions.Add(newFunction);
    }

    /// <summary>
    /// A default function implies switch-off is allowed, because switching another member off then
    /// switches the default back on.
    /// </summary>
    public void SetDefaultFunction(IntercancellingBoolGenericFunction defaultFunction) {
      m_defaultFunction = defaultFunction;
      AllowSwitchOff();
    }

    internal void PerformIntercancelling(
      IntercancellingBoolGenericFunction invokingFunction, 
      bool requestedState, out bool actOnEvent) {

      // Re-entrant calls come from the SetValue calls below. Only switch-off requests are acted on
      // here, so a nested switch-on cannot start another cascade.
      if (m_intercancelInProgress) {
        //when we go to display and send a state to a function it might be forced, causing us to recalculate
        //the current state and request it be given a display / ui refresh.
        //Protect against this edge case by only processing the initiating request
        actOnEvent = !requestedState;
        return;
      }

      m_intercancelInProgress = true;
      // Switching a member on: every other member that is on is set to False before this one is
      // applied.
      if (requestedState) {

        // Change state of all the other functions
        foreach (IntercancellingBoolGenericFunction curFunction in m_intercancellingFunctions) {
          if (curFunction != invokingFunction && curFunction.CurrentBoolValue.BoolValue) {
            // A member that is already off is skipped, which keeps the number of nested calls
            // down.
            curFunction.SetValue(BoolValueEventArgs.False, true);
          }
        }

        actOnEvent = true;
        // This flag is cleared only on the normal path, so an exception from a SetValue call above
        // would leave it set and block later intercancelling.
        m_intercancelInProgress = false;
      }
      else {

        // We can only cancel off a function if it's not the default function
        // (eg, for "level" buttons)
        if (m_switchOffAllowed && invokingFunction != m_defaultFunction) {

          // Families of functions like transports may all be inhibited.
          bool m_anyFunctionOn = m_intercancellingFunctions.Any(
            curFunction => curFunction != invokingFunction && curFunction.CurrentBoolValue.BoolValue);

          // The flag is cleared before the default is switched on, so the default's own switch-on
          // request cascades normally and cancels the others.
          m_intercancelInProgress = false;

          // The default is switched on only when no other member is on. Example: with A as the
          // default and B switched off while C is on, A stays off.
          if (!m_anyFunctionOn) {
            // Set back to the default state if there is one.
            m_defaultFunction?.SetValue(BoolValueEventArgs.True, true);
          }

          actOnEvent = true;
        }
        else {

          // Just ignore the function switch-off attempt
          actOnEvent = false;

          // The request is refused: the default member can never be switched off directly, and
          // other members can be switched off only when switch-off is allowed.
          m_intercancelInProgress = false;
        }
      }
    }

  }

}
