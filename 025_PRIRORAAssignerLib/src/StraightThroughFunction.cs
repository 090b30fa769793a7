/*
 * Republishes another function under a new id. An EventAssignerControl is assigned to the source
 * function, and its prepare, display and disconnect events are relayed to the controls assigned to
 * this function. Input from those controls is sent back to the source through the same control.
 * Prepare data can have its colour and legends overridden on the way through, and the last
 * received prepare data is kept so overrides can be changed and reapplied. Until the source sends
 * prepare data, a default with invalid input and valid output is used.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public class StraightThroughFunction : AssignerFunction
    {
        public FunctionId FunctionId
        {
            get
            {
                return Id;
            }
        }

        public ControlId ControlId
        {
            get
            {
                return m_control.Id;
            }
        }

        /// <summary>
        /// Raised after each input has been sent on to the control.
        /// </summary>
        public event EventHandler InputForwardedToControl;

        public StraightThroughFunction(FunctionId functionId, EventAssignerControl control, LedColourType? overrideColour = null, string[] overrideLegends = null, bool preserveBlankLegends = true)
            : base(functionId, DisplayAs.Headtally, null, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.Relative)
        {
            m_control = control;
            m_overrideColour = overrideColour;
            m_overrideLegends = overrideLegends;
            m_preserveBlankLegends = preserveBlankLegends;

            // From here on, every prepare, display or disconnect event of the control is relayed
            // through this function.
            control.PrepareChanged += ControlPrepareChanged;
            control.DisplayChanged += ControlDisplayChanged;
            control.ProcessDisconnectChanged += ProcessDisconnectChanged;
        }

        // create with Id copied from base control
        public StraightThroughFunction(EventAssignerControl control)
            : this(new FunctionId(control.Id.Name, control.Id.Regularity, control.Id.Regular, control.Id.Index), control)
        { }

        /// <summary>
        /// The new control is not assigned to a function in this constructor; AssignToFunction does
        /// that.
        /// </summary>
        public StraightThroughFunction(FunctionId functionId, ControlId controlId, LedColourType? overrideColour = null, string[] overrideLegends = null, bool preserveBlankLegends = true)
            : this(functionId, new EventAssignerControl(controlId), overrideColour, overrideLegends, preserveBlankLegends)
        { }

        // create with Id copied from original function
        public StraightThroughFunction(FunctionId functionId, FunctionId originalFunctionId, LedColourType? overrideColour = null, string[] overrideLegends = null, bool preserveBlankLegends = true)
            : this(functionId, new EventAssignerControl(functionId.Name + "_control", functionId.Regularity, functionId.Regular, functionId.Index), overrideColour, overrideLegends, preserveBlankLegends)
        {
            // The control, named after this function with a _control suffix, is assigned to the
            // original function only after the chained constructor has subscribed to its events.
            AssignToFunction(originalFunctionId);
        }

        // create with Id copied from original function except for name
        public StraightThroughFunction(string functionName, FunctionId originalFunctionId, LedColourType? overrideColour = null, string[] overrideLegends = null, bool preserveBlankLegends = true)
            : this(new FunctionId(functionName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index), originalFunctionId, overrideColour, overrideLegends, preserveBlankLegends)
        { }

        public void AssignToFunction(FunctionId functionId)
        {
            Assigner.TheAssigner.AssignById(m_control, functionId);
        }

        protected override void CollatePrepareData()
        {
            // Prepare data is filled in only when none has been set yet, using the default passed
            // through the current overrides. Data already set from the source is left alone.
            if (PrepareData == null)
            {
                PrepareData = ProcessPrepareEventArgs(s_defaultPrepareData);
            }
        }

        /// <summary>
        /// Replaces the override colour, or with null passes the source's colour through again, and
        /// prepares the controls anew from the source's last prepare data.
        /// </summary>
        public void SetOverrideColour(LedColourType? overrideColour)
        {
            m_overrideColour = overrideColour;
            // Falls back to the default when the source has not prepared yet, and prepares the
            // controls with DontCallDisplay.
            PrepareData = ProcessPrepareEventArgs(m_receivedPrepareData ?? s_defaultPrepareData);
            PrepareAllControls(PrepareDisplayAction.DontCallDisplay);
        }

        /// <summary>
        /// Replaces the override legends, or with null passes the source's legends through again,
        /// and prepares the controls anew from the source's last prepare data.
        /// </summary>
        public void SetOverrideLegends(string[] overrideLegends)
        {
            m_overrideLegends = overrideLegends;
            PrepareData = ProcessPrepareEventArgs(m_receivedPrepareData ?? s_defaultPrepareData);
            PrepareAllControls(PrepareDisplayAction.DontCallDisplay);
        }

        private void ControlPrepareChanged(object sender, PrepareEventArgs e)
        {
            // The raw data is kept before processing, so later override changes start from what
            // the source sent and not from an overridden copy.
            m_receivedPrepareData = e;
            PrepareData = ProcessPrepareEventArgs(e);
            PrepareAllControls(PrepareDisplayAction.DontCallDisplay);
        }

        private PrepareEventArgs ProcessPrepareEventArgs(PrepareEventArgs receivedPrepareEventArgs)
        {
            PrepareEventArgs result;

            if (!m_overrideColour.HasValue && m_overrideLegends == null)
            {
                // With no overrides, the received object itself is used rather than a copy.
                result = receivedPrepareEventArgs;
            }
            else
            {
                // Overrides are written to a clone, not to the received object.
                PrepareEventArgs newPrepareEventArgs = (PrepareEventArgs)receivedPrepareEventArgs.Clone();

                // override colour if required
                if (m_overrideColour.HasValue)
                {
                    newPrepareEventArgs.BaseColour = m_overrideColour.Value;
                }

                // override legends if required
                if (m_overrideLegends != null)
                {
                    string[] receivedLegends = receivedPrepareEventArgs.Legends;

                    // replace the legends in this function only if:
                    // we don't care about blank legends or
                    // the received legends are not blank (a blank first String implies that all following Strings are blank)
                    // otherwise leave the existing blank legends alone
                    if (!m_preserveBlankLegends || (receivedLegends != null && receivedLegends.Length != 0 && receivedLegends[0].Length > 0))
                    {
                        newPrepareEventArgs.Legends = m_overrideLegends;
                    }
                }

                result = newPrepareEventArgs;
            }

            return result;
        }

        private void ControlDisplayChanged(object sender, ValueEventArgs e)
        {
            // Values are forwarded unchanged, because colour and legend overrides affect prepare
            // data only.
            SendToDisplays(e);
        }

        private void ProcessDisconnectChanged(object sender, EventArgs e)
        {
            // Controls are told of the disconnect first. The cached last value is then dropped
            // without being sent to them.
            ProcessDisconnectAllControls();
            ClearLastDisplayedValueWithoutSending();
        }

        protected internal override void Input(ValueEventArgs e)
        {
            m_control.Send(e);
            InputForwardedToControl?.Invoke(this, EventArgs.Empty);
        }

        public override void Show(string preamble)
        {
            ShowAssignableFunction(preamble);
            // The comparison is by reference, so the default label shows only when no override
            // made ProcessPrepareEventArgs return a copy.
            Console.WriteLine("{0}Cached Prepare data{1}:", preamble, (PrepareData == s_defaultPrepareData ? " (s_defaultPrepareData)" : string.Empty));
            Console.WriteLine("{0}  {1}", preamble, PrepareData);
        }

        /// <summary>
        /// Shared by all instances and passed through ProcessPrepareEventArgs, which clones it
        /// before writing any override.
        /// </summary>
        private static readonly PrepareEventArgs s_defaultPrepareData = new PrepareEventArgs { InputValid = InputValidity.Invalid, OutputValid = OutputValidity.Valid };

        private readonly EventAssignerControl m_control;
        private LedColourType? m_overrideColour;
        private PrepareEventArgs m_receivedPrepareData;
        private string[] m_overrideLegends;
        private readonly bool m_preserveBlankLegends;
    }
}
