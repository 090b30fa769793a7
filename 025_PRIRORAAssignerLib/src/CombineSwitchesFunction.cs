/*
 * Base for functions whose LED output is computed from the LED states of several other assigner
 * functions. The constructor builds one HelperControl per combined function id and assigns it to
 * that function. Each helper caches the latest Prepare and LED Display it receives and calls back
 * into the parent. Prepare updates recompute this function's input and output validity, and
 * display updates run the subclass's ControlDisplayed, which sets the combined output. Subclasses
 * set their own fields and then call DoInitialUpdate, because every recomputation is skipped until
 * m_initComplete is set.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    public abstract class CombineSwitchesFunction : AssignerFunction
    {
        /// <summary>
        /// One helper per combined function, in id order; indexes here match desiredStates and
        /// switchContributesToCombinedState.
        /// </summary>
        protected readonly HelperControl[] m_switchControls;
        /// <summary>
        /// When null, each switch counts by its own on/off state; otherwise a switch counts when
        /// its on/off state equals the entry at its index.
        /// </summary>
        protected readonly bool[] m_desiredStates;
        // True when all input functions are set with data and the function has initialised.
        protected bool m_initComplete;
        protected readonly bool m_outputAlwaysValid;
        private readonly bool[] m_switchContributesToCombinedState;

        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(CombineSwitchesFunction));

        //==========================================================
        protected class HelperControl : AssignerControl
        {
            /// <summary>
            /// The helper's own id runs the parent's Name, Regularity and Regular together, then
            /// adds "." Index "." target name ".LogicalOperatorHelperControl"; for a parent Mix
            /// with Regular 2 and Index 3 combining Mute, that gives Mix + regularity text +
            /// "2.3.Mute.LogicalOperatorHelperControl". It takes the target's regularity, regular
            /// and index.
            /// </summary>
            private readonly CombineSwitchesFunction m_parentFunction;

            /// <summary>
            /// Latest values received; null until the assigned function first prepares or shows an
            /// LED value.
            /// </summary>
            public PrepareEventArgs PrepareData { get; private set; }
            public LedValueEventArgs DisplayData { get; private set; }

            //-------------------------------------------------------------------
            public HelperControl(FunctionId functionId, CombineSwitchesFunction parentFunction) :
                 base(new ControlId(parentFunction.Id.Name + parentFunction.Id.Regularity + parentFunction.Id.Regular + "." + parentFunction.Id.Index + "." + functionId.Name + ".LogicalOperatorHelperControl",
                                    functionId.Regularity,
                                    functionId.Regular,
                                    functionId.Index))
            {
                m_parentFunction = parentFunction;
            }

            //-------------------------------------------------------------------
            public override void Prepare(PrepareEventArgs e)
            {
                PrepareData = e;
                // Any helper's Prepare triggers a full validity recomputation.
                m_parentFunction.ControlPrepared();
            }

            //-------------------------------------------------------------------
            public override void Display(ValueEventArgs e)
            {
                // A non-LED value clears DisplayData, so this switch reads as failed at the next
                // recomputation, but no recomputation runs now.
                DisplayData = e as LedValueEventArgs;
                if (DisplayData != null)
                {
                    m_parentFunction.ControlDisplayed();
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "control {0} called with value of type {1}.", Id, e == null ? "null" : e.GetType().ToString());
                }
            }

            //-------------------------------------------------------------------
            public void SendValueToFunction(SwitchValueEventArgs switchValue)
            {
                // Subclasses use this to forward switch input to the combined function.
                Send(switchValue);
            }
        }

        //-------------------------------------------------------------------
        protected abstract void ControlDisplayed();

        //-------------------------------------------------------------------
        protected bool SwitchContributesToCombinedState(int switchIndex)
        {
            // Example: with a null array every index returns true; with {true, false}, index 1
            // returns false and the subclasses' scans skip it.
            return m_switchContributesToCombinedState?[switchIndex] ?? true;
        }

        //-------------------------------------------------------------------
        protected CombineSwitchesFunction(string name,
                                          AssignerRegularity regularity,
                                          int regular,
                                          int index,
                                          string[] legends,
                                          IReadOnlyList<FunctionId> functionIdsToCombine,
                                          bool outputAlwaysValid,
                                          LedColourType baseColour = LedColourType.Mono,
                                          bool[] desiredStates = null,
                                          bool[] switchContributesToCombinedState = null) :
             base(name: name,
                  regularity: regularity,
                  regular: regular,
                  index: index,
                  displayAs: DisplayAs.Led,
                  initialValue: LedValueEventArgs.Off,
                  inputValid: InputValidity.Invalid,
                  outputValid: outputAlwaysValid ? OutputValidity.Valid : OutputValidity.Invalid,
                  displayUnits: DisplayUnits.Boolean,
                  baseColour: baseColour,
                  addFunction: true)
        {
            // On a length mismatch the assert fires and the array is not stored, so switches are
            // judged by their own state.
            if (desiredStates != null)
            {
                if (desiredStates.Length == functionIdsToCombine.Count)
                {
                    m_desiredStates = desiredStates;
                }
                else
                {
                    PriroraAssert.Assert(false, "CombinedSwitchesFunction " + name + " given invalid desiredStates");
                }
            }

            if (switchContributesToCombinedState != null)
            {
                if (switchContributesToCombinedState.Length == functionIdsToCombine.Count)
                {
                    PriroraAssert.Assert(switchContributesToCombinedState.Any(b => b), "At least one switch must contribute to the combined state");
                    // This only affects the combined LED; validity in ControlPrepared still counts
                    // every switch.
                    m_switchContributesToCombinedState = switchContributesToCombinedState;
                }
                else
                {
                    PriroraAssert.Assert(false, "CombinedSwitchesFunction " + name + " given invalid switchContributesToCombinedState");
                }
            }

            m_outputAlwaysValid = outputAlwaysValid;

            AddLegends(legends);

            int controlCount = functionIdsToCombine.Count;
            // Helpers are assigned while m_initComplete is still false, so anything they receive
            // during construction is only cached.
            m_switchControls = new HelperControl[controlCount];

            for (int i = 0; i < controlCount; ++i)
            {
                FunctionId id = functionIdsToCombine[i];
                m_switchControls[i] = new HelperControl(id, this);
                Assigner.TheAssigner.AssignById(m_switchControls[i], id);
            }
        }

        //-------------------------------------------------------------------
        protected void DoInitialUpdate()
        {
            // The flag is set first so both recomputations run; ControlPrepared may itself call
            // ControlDisplayed, so the output can be computed twice here.
            m_initComplete = true;
            ControlPrepared();
            ControlDisplayed();
        }

        //-------------------------------------------------------------------
        protected virtual bool CombinedInputValid()
        {
            // Every helper must have prepared with valid input; an empty list counts as valid,
            // because All returns true for no elements.
            return m_switchControls.All(delegate (HelperControl curControl)
            {
                return curControl.PrepareData != null && curControl.PrepareData.InputValid == InputValidity.Valid;
            });
        }

        //-------------------------------------------------------------------
        protected void ControlPrepared()
        {
            // Set our status based on whether all our controls are valid.
            if (m_initComplete)
            {
                bool inputValid = CombinedInputValid();

                // Covers every helper, including ones that do not contribute to the combined
                // state.
                bool outputValid = m_switchControls.All(delegate (HelperControl curControl)
                {
                    return curControl.PrepareData != null && curControl.PrepareData.OutputValid == OutputValidity.Valid;
                });

                SetInputValidity(inputValid ? InputValidity.Valid : InputValidity.Invalid, true);
                // With outputAlwaysValid, this function stays valid even while some combined
                // outputs are invalid.
                SetOutputValidity((m_outputAlwaysValid || outputValid) ? OutputValidity.Valid : OutputValidity.Invalid, true);

                // Invalid switches count as failed in the scans, so the LED is recomputed right
                // away.
                if (!outputValid)
                {
                    // Ensure the status of our outputs is correct given the input states.
                    // This will send a display to our controls, setting their states correctly.
                    ControlDisplayed();
                }
            }
        }
    }
}
