namespace PRIRORA.AssignerLib
{
    using NetworkTypes;

    /// <summary>
    /// A class to extend AssignerFunction with the idea that the function may be
    /// able to be disabled, which will set its input and output validities to Inactive.
    /// </summary>
    /// <remarks>
    /// This class is the base for any function that might need to be able to not control "anything". For instance
    /// a controller G1 can be disconnected to get 0 displacement - and to indicate that, no function SccG1Function
    /// instances should be told that their input to displays should be invalid.
    /// </remarks>
    public abstract class DisableableAssignerFunction : AssignerFunction
    {
        /// <summary>
        /// Disabling forces Inactive on both validities; the function's own validities are kept and
        /// come back when it is enabled again.
        /// </summary>
        private FunctionEnableState m_functionEnable;
        private InputValidity m_functionInputValidity;
        private OutputValidity m_functionOutputValidity;

        protected DisableableAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs,
                                    ValueEventArgs initialValue = null,
                                    InputValidity inputValid = DefaultInputValidity,
                                    OutputValidity outputValid = DefaultOutputValidity,
                                    DisplayUnits displayUnits = DisplayUnits.Native,
                                    LedColourType baseColour = LedColourType.Off
            ):this(new FunctionId(name, regularity, regular, index), displayAs, initialValue, inputValid, outputValid, displayUnits, baseColour)
        {
            
        }

        /// <summary>
        /// This constructor always registers the function with the Assigner.
        /// </summary>
        protected DisableableAssignerFunction(FunctionId functionId, DisplayAs displayAs,
                                    ValueEventArgs initialValue = null,
                                    InputValidity inputValid = DefaultInputValidity,
                                    OutputValidity outputValid = DefaultOutputValidity,
                                    DisplayUnits displayUnits = DisplayUnits.Native,
                                    LedColourType baseColour = LedColourType.Off)
            : base(functionId, displayAs, initialValue, inputValid, outputValid, displayUnits, baseColour)
        {
            // These keep what the function asked for, while the base fields hold the result after
            // the enable state is applied.
            m_functionInputValidity = inputValid;
            m_functionOutputValidity = outputValid;
            m_functionEnable = FunctionEnableState.Enabled;
        }

        /// <summary>
        /// Changes the enable state.
        /// </summary>
        /// <param name="enableState">The new enable state</param>
        public void SetEnable(FunctionEnableState enableState)
        {
            m_functionEnable = enableState;
            // A non-short-circuit | makes both updates run, and a single PrepareAgain covers
            // either change.
            if (UpdateInputValid(false) | UpdateOutputValid(false)) {
                PrepareAgain();
            }
        }

        public void SetValidity(bool valid)
        {
            // True gives ArbitraryNumber input and Positive output; false makes both Inactive.
            SetValidity(valid ? InputValidity.ArbitraryNumber : InputValidity.Inactive,
                        valid ? OutputValidity.Positive : OutputValidity.Inactive);
        }

        /// <summary>
        /// A null argument leaves that validity alone; both changes share one prepare.
        /// </summary>
        public void SetValidity(InputValidity? inputValidity = null, OutputValidity? outputValidity = null)
        {
            bool changed = false;
            if (inputValidity.HasValue) {
                changed |= SetInputValidity(inputValidity.Value, false);
            }
            if (outputValidity.HasValue) {
                changed |= SetOutputValidity(outputValidity.Value, false);
            }
            if (changed) {
                PrepareAgain();
            }
        }

        public sealed override bool SetInputValidity(InputValidity validity, bool prepareAgain=true)
        {
            bool valueChanged = false;
            // Compared with the requested value, not the result, so a change while disabled is
            // stored for later with no prepare.
            if (validity != m_functionInputValidity)
            {
                m_functionInputValidity = validity;
                valueChanged = UpdateInputValid(prepareAgain);
            }
            return valueChanged;
        }

        public sealed override bool SetOutputValidity(OutputValidity validity, bool prepareAgain=true)
        {
            bool valueChanged = false;
            if (validity != m_functionOutputValidity)
            {
                m_functionOutputValidity = validity;
                valueChanged = UpdateOutputValid(prepareAgain);
            }
            return valueChanged;
        }

        private bool UpdateInputValid(bool prepareAgain = true)
        {
            // Disabled always gives Inactive, whatever was requested.
            InputValidity newInputValidity = (m_functionEnable == FunctionEnableState.Enabled) ? m_functionInputValidity : InputValidity.Inactive;
            return base.SetInputValidity(newInputValidity, prepareAgain);
        }

        private bool UpdateOutputValid(bool prepareAgain = true)
        {
            OutputValidity newOutputValidity = (m_functionEnable == FunctionEnableState.Enabled) ? m_functionOutputValidity : OutputValidity.Inactive;
            return base.SetOutputValidity(newOutputValidity, prepareAgain);
        }

    }
}
