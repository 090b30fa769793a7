using System.Diagnostics;

using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    /// A switch that is controlled by one positional switch and paches though another positional switch such as might
    /// be provided by an EVS. Can be used to provide logic to over-ride an EVS recall button over using a cheap local controller.
    /// </summary>
    public class DisableableSwitchControl
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(DisableableSwitchControl));
        private static readonly string[] s_defaultLegends = { "" };

        private readonly DisableableSwitchControlControl m_switchControl;
        private readonly DisableableSwitchControlFunction m_switchFunction;

        /// <summary>
        /// True whenever the disable-input function's LED is anything but On; it stays false if no
        /// input id was given.
        /// </summary>
        internal bool InputDisabled { get; private set; }
        /// <summary>
        /// True whenever the disable-output function's LED is anything but On; it stays false if no
        /// output id was given.
        /// </summary>
        internal bool OutputDisabled { get; private set; }

        /// <summary>
        /// wrappedPrefix names every member created here by appending ".DisableableSwitchControl",
        /// ".DisableableSwitchFunction", ".IsInputDisabled" or ".IsOutputDisabled".
        /// </summary>
        public DisableableSwitchControl(string wrappedPrefix, 
            AssignerRegularity regularity, 
            int regular, int index, 
            FunctionId disableInputFunctionId = null, FunctionId disableOutputFunctionId = null)
        {
            // At least one id is required; with neither, both flags stay false and validity would
            // only follow prepare data.
            PriroraAssert.Assert(disableInputFunctionId != null || disableOutputFunctionId != null, "DisableableSwitchControl expected to have an disable input or output functionId");

            var legends = s_defaultLegends;

            m_switchControl = new DisableableSwitchControlControl(wrappedPrefix + ".DisableableSwitchControl", regularity, regular, index, this);
            m_switchFunction = new DisableableSwitchControlFunction(wrappedPrefix + ".DisableableSwitchFunction", regularity, regular, index, this, legends);

            if (disableInputFunctionId != null)
            {
                // Created only when an id is given; its LED state drives InputDisabled through the
                // handler below.
                var disableInputCtrl = new EventAssignerControl(wrappedPrefix + ".IsInputDisabled", regularity, regular, index);
                disableInputCtrl.DisplayChanged += DisableInputCtrl_DisplayChanged;
                // The handler is attached before AssignById, so it is already in place for
                // anything the assignment raises.
                Assigner.TheAssigner.AssignById(disableInputCtrl, disableInputFunctionId);
            }

            if (disableOutputFunctionId != null)
            {
                var disableOutputCtrl = new EventAssignerControl(wrappedPrefix + ".IsOutputDisabled", regularity, regular, index);
                disableOutputCtrl.DisplayChanged += DisableOutputCtrl_DisplayChanged; ;
                Assigner.TheAssigner.AssignById(disableOutputCtrl, disableOutputFunctionId);
            }
        }

        private void DisableInputCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            if (!(e is LedValueEventArgs lvea))
            {
                // A value that is not an LED value is logged and ignored, leaving InputDisabled as
                // it was.
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"InputValidity Unexpected ValueEventArgs. Expected {nameof(LedValueEventArgs)}, got {e}");
                return;
            }

            // Only On enables; Off or any other status disables the input side.
            InputDisabled = lvea.LedStatus != LedStatus.On;

            m_switchControl.UpdateFunctionValidity();
        }

        private void DisableOutputCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            if (!(e is LedValueEventArgs lvea))
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"OutputValidity Unexpected ValueEventArgs. Expected {nameof(LedValueEventArgs)}, got {e}");
                return;
            }

            // As for input: only On leaves the output side enabled.
            OutputDisabled = lvea.LedStatus != LedStatus.On;

            // Applies the new output flag straight away through the shared validity calculation.
            m_switchControl.UpdateFunctionValidity();
        }

        protected void ControlDisplayValueChanged(ValueEventArgs valueEventArgs)
        {
            m_switchFunction.SendToDisplays(valueEventArgs);
        }

        protected class DisableableSwitchControlControl : AssignerControl
        {
            protected readonly DisableableSwitchControl m_adaptor;
            /// <summary>
            /// Latest prepare data, kept for UpdateFunctionValidity; it is null until the first
            /// Prepare, and while it is null both sides stay invalid.
            /// </summary>
            private PrepareEventArgs m_lastPrepareData;

            public DisableableSwitchControlControl(string name, AssignerRegularity regularity, int regular, int index, DisableableSwitchControl adaptor) :
                base(name, regularity, regular, index)
            {
                m_adaptor = adaptor;
            }

            public override void Display(ValueEventArgs e)
            {
                m_adaptor.ControlDisplayValueChanged(e);
            }

            public override void Prepare(PrepareEventArgs e)
            {
                m_lastPrepareData = (PrepareEventArgs)e.Clone();

                // Validity is set here before passing on. Unlike DisableableSwitch, the last two
                // options below are off.
                UpdateFunctionValidity();

                HelperFunctions.PassOnPrepareData(m_lastPrepareData, m_adaptor.m_switchFunction, true, true, false, false);
            }

            internal void UpdateFunctionValidity()
            {
                // Worked case: stored data says input is valid but InputDisabled is true, so input
                // is set invalid; once the LED turns On, the stored InputValid is restored without
                // a new Prepare.
                var errorPrepareData = m_adaptor.InputDisabled || m_lastPrepareData == null;
                var inputValid = errorPrepareData ? InputValidity.InputInvalid : m_lastPrepareData.InputValid;

                // The output side is worked out separately, so disabling input leaves output
                // validity following the prepare data.
                errorPrepareData = m_adaptor.OutputDisabled || m_lastPrepareData == null;
                var outputValid = errorPrepareData ? OutputValidity.OutputInvalid : m_lastPrepareData.OutputValid;

                m_adaptor.m_switchFunction.SetInputValidity(inputValid, true);
                m_adaptor.m_switchFunction.SetOutputValidity(outputValid, true);
            }
        }

        protected class DisableableSwitchControlFunction : AssignerFunction
        {
            private readonly DisableableSwitchControl m_adaptor;

            /// <summary>
            /// Starts invalid on both sides, and stays so until UpdateFunctionValidity runs with
            /// prepare data and neither flag set.
            /// </summary>
            public DisableableSwitchControlFunction(string functionToCreateName, AssignerRegularity functionToCreateRegularity, int functionToCreateRegular, int functionToCreateIndex, DisableableSwitchControl adaptor, string[] initialLegends) :
                base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex, DisplayAs.ValueEventArgs, null, InputValidity.InputInvalid, OutputValidity.OutputInvalid, DisplayUnits.Labels, LedColourType.Red, true)
            {
                m_adaptor = adaptor;
                AddLegends(initialLegends);
            }

            protected internal override void Input(ValueEventArgs e)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", e);

                m_adaptor.m_switchControl.Send(e);
            }
        }
    }
}
