/*
 * Couples one named test control with the function it drives, so command input can be parsed,
 * checked and sent to that function and its displayed value read back. The inner control keeps the
 * latest prepare and display values pushed to it: the prepare value describes the input accepted,
 * and the display value is what the function shows. UpdateAssignment binds the control to its
 * function or to no function. SetValueFromCmdArgs parses the "Value" argument against the current
 * prepare value and sends it only while the input is valid. Display changes are printed while
 * monitoring is on.
 */
using System;
using System.Text;

using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace ControlRoomCore.DeviceTest
{
    public class TestControlAndFuncId
    {
        public string ControlName => m_control.Id.Name;
        public string FunctionName => FuncId.Name;

        public FunctionId FuncId { get; }

        public bool MonitorValueChanges { get; set; } = false;

        /// <summary>
        /// Null until the inner control's PrepareChanged event has fired at least once; Set and
        /// Info both read it.
        /// </summary>
        public PrepareEventArgs CurrentPrepareArgs => m_control.PrepareVal;
        public ValueEventArgs CurrentDisplayArgs => m_control.DisplayVal;

        #region Public Interface
        public TestControlAndFuncId(string functionName, AssignerRegularity regularity, int regular, TestControlMode mode)
        {
            // Joins the function, regularity and regular with dots, so the function "Talkback"
            // with regular 2 gives "Talkback.<regularity>.2", which is the name that operators
            // type.
            string ctrlName = string.Format("{0}.{1}.{2}", functionName, regularity, regular);
            m_control = new TestCommandControl(ctrlName);
            FuncId = new FunctionId(functionName, regularity, regular, 0);

            // Subscribed once for the life of the object; the handler prints only while
            // MonitorValueChanges is true.
            m_control.DisplayValUpdated += ControlValueUpdated;

            m_controlMode = mode;
        }

        public void SetValueFromCmdArgs(UserArgumentValues args)
        {
            // ReadOnly controls refuse every Set before the input is even read.
            if (m_controlMode == TestControlMode.ReadOnly)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "The " + ControlName + " does not allow setting of values.");
                return;
            }

            string inputString = GetStringValueFromCmdArgs(args);
            if (!string.IsNullOrWhiteSpace(inputString))
            {
                // The parser receives the current prepare value along with the text, so the same
                // string can be accepted or refused depending on what the function is preparing at
                // that moment.
                if (ValueDisplayStringParser.ParseString(inputString, CurrentPrepareArgs, out ValueEventArgs valArgs))
                {
                    if (valArgs != null)
                    {
                        SendValue(valArgs);
                    }
                    else
                    {
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "Bad value type for " + ControlName + " (" + valArgs + ")");
                    }
                }
                else
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, string.Format("Failed to parse a valid value for {0} and {1}", ControlName, CurrentPrepareArgs.GetType()));
                }
            }
            else
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "Blank or null input value.");
            }
        }

        public void UpdateAssignment(bool assignToFunction)
        {
            // Goes through the shared assigner by control id; unassigning binds the control to the
            // no-function id rather than leaving it without a binding.
            Assigner.TheAssigner.AssignById(m_control.Id, assignToFunction ? FuncId : CommonFunctionIds.NoFunctionId);
        }
        #endregion

        #region Privates
        private void ControlValueUpdated(object sender, EventArgs e)
        {
            if (MonitorValueChanges)
            {
                Console.WriteLine(GetFormattedTestTraceString());
            }
        }

        protected void SendValue(ValueEventArgs args)
        {
            // Checked against the latest prepare value at send time, so a value that parsed can
            // still be refused when the function reports that it does not accept input.
            bool canReceiveValue = m_control.PrepareVal.InputValid == InputValidity.Valid;
            if (canReceiveValue)
            {
                m_control.Send(args);
            }
            else
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "The function of " + ControlName + " does not currently accept input");
            }
        }

        protected string GetStringValueFromCmdArgs(UserArgumentValues args)
        {
            // The argument name "Value" matches the mandatory argument of the Set command that
            // leads here.
            bool hasValueData = args.GetValueForArgument("Value", out string valString);
            if (hasValueData)
            {
                return valString;
            }
            else
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "No value from command input.");
            }
            return null;
        }
        #endregion

        public override string ToString()
        {
            return string.Format("{0}:{1} {2}", ControlName, CurrentDisplayArgs, CurrentPrepareArgs);
        }

        public string GetInfoString()
        {
            StringBuilder sb = new StringBuilder();
            // Builds the trace string followed by the mode name, such as "DeviceTestControl
            // Talkback.<regularity>.2 [<display>] ReadWrite", and adds input options only for
            // ReadWrite.
            sb.Append(GetFormattedTestTraceString() + " " + string.Format("{0}", m_controlMode));
            if (m_controlMode == TestControlMode.ReadWrite)
            {
                sb.Append(" Inputs: [").Append(GetInputOptionsAsString()).Append(']');
            }
            return sb.ToString();
        }

        public string GetFormattedTestTraceString()
        {
            // The null-conditional leaves the brackets empty until a display value has arrived.
            return TracePrefix + " " + ControlName + " [" + CurrentDisplayArgs?.ToDisplayString() + "]";
        }

        private const string TracePrefix = "DeviceTestControl";
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource(TracePrefix, System.Diagnostics.SourceLevels.Information);

        private string GetInputOptionsAsString()
        {
            // Checks the most specific case first: enum entry names, then the real travel range
            // (for example, TravelMin 0 and TravelMax 10 give "0..10"), then boolean display, and
            // otherwise falls back to the DisplayAs name.
            if (CurrentPrepareArgs is EnumPrepareEventArgs enumArg)
            {
                return enumArg.ValidEnumEntryNames.AsString();
            }
            else if (CurrentPrepareArgs is RealPrepareEventArgs realArg)
            {
                return string.Format("{0}..{1}", realArg.TravelMin, realArg.TravelMax);
            }
            else if (CurrentPrepareArgs.DisplayAs == DisplayAs.Boolean)
            {
                return "Off/On";
            }
            return CurrentPrepareArgs.DisplayAs.ToString();
        }

        private class TestCommandControl : AutoEventAssignerControl
        {
            /// <summary>
            /// Created with regularity NotSet; the function's regularity and regular are held in
            /// FuncId instead.
            /// </summary>
            public TestCommandControl(string name) : base(name, AssignerRegularity.NotSet)
            {
                // Each display push stores the value before raising DisplayValUpdated, so the
                // monitoring trace shows the new value.
                DisplayChanged += (s, e) => { DisplayVal = e; DisplayValUpdated?.Invoke(this, EventArgs.Empty); };
                // Prepare pushes are only stored, and no event is raised for them.
                PrepareChanged += (s, e) => { PrepareVal = e; };
            }

            public ValueEventArgs DisplayVal { get; private set; }
            public PrepareEventArgs PrepareVal { get; private set; }

            public event EventHandler DisplayValUpdated;
        }
        private readonly TestCommandControl m_control;
        private readonly TestControlMode m_controlMode;
    }

    public enum TestControlMode
    {
        ReadOnly,
        ReadWrite
    }
}
