using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    /// Takes a LedValueEventArgs-based function and clones it via another function,
    /// after which the user is free to apply a different base colour to it, while
    /// all other state information is faithfully replicated.
    /// </summary>
    public class BaseColourChangeSwitch
    {
        /// <summary>
        /// Defaults to pass the legends on the original function through to the cloned function in case you don't
        /// specify any legends to be used for the cloned version.
        /// </summary>
        private static readonly string[] s_defaultLegends = { "----" };

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(BaseColourChangeSwitch));

        private readonly BaseColourChangeSwitchControl m_switchControl;
        private readonly BaseColourChangeSwitchFunction m_switchFunction;
        private readonly List<AltColourTriggerControl> m_altColourTriggerControls;
        private readonly bool m_passLegendsThrough;
        private LedColourType? m_defaultColour;

        public bool PassLegendsThrough { get { return m_passLegendsThrough; } }
        public AssignerFunction ColourChangeAssignerFunction { get { return m_switchFunction; } }

        //
        //   Now for a set of ctors that allow the building of the adaptor using various levels of complexity.        

        public BaseColourChangeSwitch(string originalFunctionName, AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex,
                                      string recolouredSwitchFunctionName, LedColourType newBaseColour, string[] baseColourChangeSwitchFunctionLegends = null)
            : this(new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex), recolouredSwitchFunctionName, newBaseColour, baseColourChangeSwitchFunctionLegends)
        {
        }

        public BaseColourChangeSwitch(FunctionId originalFunctionId, string recolouredSwitchFunctionName, LedColourType newBaseColour, string[] baseColourChangeSwitchFunctionLegends = null)
            : this(originalFunctionId, recolouredSwitchFunctionName, null as LedFunctionAndColour[], newBaseColour, baseColourChangeSwitchFunctionLegends)
        {
        }

        /// <summary>
        /// Ctor that allows for the creation of an adaptor that can display a different colour instead of the base colour of the underlying function.
        /// </summary>
        /// <param name="originalFunctionName">Name of the switch function to be cloned.</param>
        /// <param name="originalFunctionRegularity">Regularity of the switch function to be cloned.</param>
        /// <param name="originalFunctionRegular">Regular of the switch function to be cloned.</param>
        /// <param name="originalFunctionIndex">Index of the switch function to be cloned.</param>
        /// <param name="recolouredSwitchFunctionName">Name of the function that will be created by this adaptor.</param>
        /// <param name="altColourTriggerFunctions">Array of functions and required status on whose behalf the altenate colour will be displayed.</param>
        /// <param name="defaultNewBaseColour">What colour to use all of the time.</param>
        /// <param name="baseColourChangeSwitchFunctionLegends">The legends on the cloned function.</param>
        /// <param name="recolouredSwitchFunctionRegularity">Regularity of the function that will be created by this adaptor.</param>
        /// <param name="recolouredSwitchFunctionRegular">Regular of the function that will be created by this adaptor.</param>
        /// <param name="recolouredSwitchFunctionIndex">Index of the function that will be created by this adaptor.</param>
        public BaseColourChangeSwitch(string originalFunctionName, AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex,
                                      string recolouredSwitchFunctionName, LedFunctionAndColour[] altColourTriggerFunctions,
                                      LedColourType? defaultNewBaseColour = null, string[] baseColourChangeSwitchFunctionLegends = null,
                                      AssignerRegularity? recolouredSwitchFunctionRegularity = null, int? recolouredSwitchFunctionRegular = null, int? recolouredSwitchFunctionIndex = null)
            : this(new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex),
                   recolouredSwitchFunctionName, altColourTriggerFunctions,
                   defaultNewBaseColour, baseColourChangeSwitchFunctionLegends,
                   recolouredSwitchFunctionRegularity, recolouredSwitchFunctionRegular, recolouredSwitchFunctionIndex)
        {
        }

        /// <summary>
        /// Ctor that allows for the creation of an adaptor that can display a different colour instead of the base colour of the underlying function.
        /// </summary>
        /// <param name="originalFunctionId">Id of the function to be adapted.</param>
        /// <param name="recolouredSwitchFunctionName">Name of the function that will be created by this adaptor.</param>
        /// <param name="altColourTriggerFunctions">Array of functions and required status on whose behalf the altenate colour will be displayed.</param>
        /// <param name="defaultNewBaseColour">What colour to use all of the time.</param>
        /// <param name="baseColourChangeSwitchFunctionLegends">The legends on the cloned function.</param>
        /// <param name="recolouredSwitchFunctionRegularity">Regularity of the function that will be created by this adaptor.</param>
        /// <param name="recolouredSwitchFunctionRegular">Regular of the function that will be created by this adaptor.</param>
        /// <param name="recolouredSwitchFunctionIndex">Index of the function that will be created by this adaptor.</param>
        public BaseColourChangeSwitch(FunctionId originalFunctionId, string recolouredSwitchFunctionName, LedFunctionAndColour[] altColourTriggerFunctions,
                                      LedColourType? defaultNewBaseColour = null, string[] baseColourChangeSwitchFunctionLegends = null,
                                      AssignerRegularity? recolouredSwitchFunctionRegularity = null, int? recolouredSwitchFunctionRegular = null, int? recolouredSwitchFunctionIndex = null)
        {
            Assigner assigner = Assigner.TheAssigner;

            // Legends are passed through from the original function only when the caller supplies
            // none; the placeholder legend is used meanwhile.
            m_passLegendsThrough = baseColourChangeSwitchFunctionLegends == null;

            string[] legends = baseColourChangeSwitchFunctionLegends ?? s_defaultLegends;

            m_defaultColour = defaultNewBaseColour;

            // Any of regularity, regular or index not given is taken from the original function,
            // so the clone shares its position by default.
            AssignerRegularity regularity = recolouredSwitchFunctionRegularity ?? originalFunctionId.Regularity;
            int regular = recolouredSwitchFunctionRegular ?? originalFunctionId.Regular;
            int index = recolouredSwitchFunctionIndex ?? originalFunctionId.Index;
            string controlName = recolouredSwitchFunctionName + nameof(BaseColourChangeSwitchControl);

            m_switchControl = new BaseColourChangeSwitchControl(controlName, regularity, regular, index, this);
            // With no default colour the function starts at the enum default until the original's
            // base colour arrives through Prepare.
            m_switchFunction = new BaseColourChangeSwitchFunction(recolouredSwitchFunctionName, regularity, regular, index, this, legends, m_defaultColour.GetValueOrDefault());

            // The inner control listens to the original function; its displays and Prepare data
            // are forwarded to the cloned function.
            assigner.AssignById(m_switchControl, originalFunctionId);

            if (altColourTriggerFunctions != null)
            {
                m_altColourTriggerControls = new List<AltColourTriggerControl>(altColourTriggerFunctions.Length);

                foreach (LedFunctionAndColour altColourTrigger in altColourTriggerFunctions)
                {
                    FunctionId altColourTriggerFunctionId = altColourTrigger.FunctionId;
                    // The name combines the trigger function, the clone's id and the trigger
                    // status so each trigger control is distinct.
                    string altControlName = altColourTriggerFunctionId.Name +
                                            ".TriggerControl(" + m_switchFunction.Id + ")." + altColourTrigger.TargetLedStatus.ToString();
                    m_altColourTriggerControls.Add(new AltColourTriggerControl(altControlName, altColourTriggerFunctionId.Regularity, altColourTriggerFunctionId.Regular, altColourTriggerFunctionId.Index, this, altColourTriggerFunctionId, altColourTrigger.ColourToApply, altColourTrigger.TargetLedStatus));
                }
            }
        }

        protected void ControlDispayValueChanged(LedValueEventArgs ledValueEventArgs)
        {
            m_switchFunction.SendToDisplays(ledValueEventArgs);
        }

        /// <summary>
        /// Picks the base colour: the first trigger in list order that is active wins, otherwise
        /// the fixed default colour, otherwise the original's own colour.
        /// </summary>
        private void UpdateColour()
        {
            LedColourType colourToDisplay = m_defaultColour ?? m_switchControl.AdaptedFunctionColour;
            if (m_altColourTriggerControls != null)
            {
                foreach (AltColourTriggerControl ctrl in m_altColourTriggerControls)
                {
                    if (ctrl.ColourToApply != null)
                    {
                        colourToDisplay = ctrl.ColourToApply.Value;
                        break;
                    }
                }
            }

            m_switchFunction.SetBaseColour(colourToDisplay, true);
        }

        /// <summary>
        /// Watches one trigger function and holds an alternate colour while its LED status equals
        /// the target status.
        /// </summary>
        protected class AltColourTriggerControl : AssignerControl
        {
            private readonly BaseColourChangeSwitch m_adaptor;
            private readonly LedColourType m_colourToApplyWhenActive;
            private readonly LedStatus m_ledStatusToTriggerColour;
            private bool m_ledFunctionOutputValid;

            public LedColourType? ColourToApply { get; private set; }

            public AltColourTriggerControl(string name, AssignerRegularity regularity, int regular, int index, BaseColourChangeSwitch adaptor, FunctionId triggerFunctionId, LedColourType colourToApplyWhenActive, LedStatus ledStatusToTriggerColour)
                : base(name, regularity, regular, index)
            {
                m_adaptor = adaptor;
                m_colourToApplyWhenActive = colourToApplyWhenActive;
                m_ledStatusToTriggerColour = ledStatusToTriggerColour;
                Assigner.TheAssigner.AssignById(this, triggerFunctionId);
            }

            public override void Display(ValueEventArgs e)
            {
                // Displays received before a valid Prepare, or after an invalid one, are ignored.
                if (m_ledFunctionOutputValid)
                {
                    if (e is LedValueEventArgs ledValueEventArgs)
                    {
                        LedColourType? colourToApply = ledValueEventArgs.LedStatus == m_ledStatusToTriggerColour ? m_colourToApplyWhenActive : (LedColourType?)null;
                        ApplyColour(colourToApply);
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "BaseColourChangeSwitch.AltColourTriggerControl Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(LedValueEventArgs));
                    }
                }
            }

            public override void Prepare(PrepareEventArgs e)
            {
                m_ledFunctionOutputValid = e.OutputValid == OutputValidity.Valid;
                // Losing valid output clears this trigger so a stale colour does not stay applied.
                if (!m_ledFunctionOutputValid)
                {
                    this.ApplyColour(null);
                }
            }

            private void ApplyColour(LedColourType? colour)
            {
                // The adaptor is only updated when the trigger colour actually changes, avoiding
                // repeated colour sets.
                if (colour != ColourToApply)
                {
                    ColourToApply = colour;
                    m_adaptor.UpdateColour();
                }
            }
        }

        protected class BaseColourChangeSwitchControl : AssignerControl
        {
            private readonly BaseColourChangeSwitch m_adaptor;

            public LedColourType AdaptedFunctionColour { get; private set; }

            /// <summary>
            /// HopOn control that implements the control specific parts of the underlying function.
            /// </summary>
            public BaseColourChangeSwitchControl(string name,
                                                 AssignerRegularity regularity, int regular, int index, BaseColourChangeSwitch adaptor)
                : base(name, regularity, regular, index)
            {
                m_adaptor = adaptor;
            }

            public override void Display(ValueEventArgs e)
            {
                if (e is LedValueEventArgs ledValueEventArgs)
                {
                    m_adaptor.ControlDispayValueChanged(ledValueEventArgs);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "BaseColourChangeSwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(LedValueEventArgs));
                }
            }

            public override void Prepare(PrepareEventArgs e)
            {
                // The original's base colour only affects the clone when no fixed default colour
                // was given.
                if (e.BaseColour != this.AdaptedFunctionColour)
                {
                    this.AdaptedFunctionColour = e.BaseColour;
                    if (m_adaptor.m_defaultColour == null)
                    {
                        m_adaptor.UpdateColour();
                    }
                }

                // Prepare data is forwarded after the colour update; legends only when the caller
                // supplied none.
                HelperFunctions.PassOnPrepareData(e, m_adaptor.m_switchFunction, m_adaptor.PassLegendsThrough, false, true, true);
            }
        }

        /// <summary>
        /// The LedFunctionAndColour combination is used to describe the control. When the control becomes active, show a colour.
        /// </summary>
        public class LedFunctionAndColour
        {
            public FunctionId FunctionId { get; }

            public LedColourType ColourToApply { get; }

            public LedStatus TargetLedStatus { get; }

            /// <summary>
            /// By default the colour applies while the trigger LED is On.
            /// </summary>
            public LedFunctionAndColour(FunctionId functionId, LedColourType colourToApply, LedStatus targetLedStatus = LedStatus.On)
            {
                FunctionId = functionId;
                ColourToApply = colourToApply;
                TargetLedStatus = targetLedStatus;
            }
        }

        protected class BaseColourChangeSwitchFunction : AssignerFunction
        {
            public const int ShortLegendLength = 4;

            private readonly BaseColourChangeSwitch m_adaptor;

            public BaseColourChangeSwitchFunction(string functionToCreateName,
                                                  AssignerRegularity functionToCreateRegularity, int functionToCreateRegular, int functionToCreateIndex,
                                                  BaseColourChangeSwitch adaptor, string[] legends, LedColourType baseColour)
                : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex, DisplayAs.Scalar, null, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.Same, baseColour, true)
            {
                m_adaptor = adaptor;
                AddLegends(legends);
            }

            /// <summary>
            /// Input on the clone is sent on through the inner control to the original function, so
            /// pressing the clone acts on the original.
            /// </summary>
            protected internal override void Input(ValueEventArgs e)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", e);
                m_adaptor.m_switchControl.Send(e);
            }
        }
    }
}
