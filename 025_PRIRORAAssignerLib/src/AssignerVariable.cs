/*
 * Shares a typed value by name over the assigner network and lists every such value through a
 * diagnostic command. With the Remote location, a variable owns or reuses a local
 * AssignerVariableFunction kept per name and learns values from that function's inputs. With any
 * other location, it creates a control bound to the named function there and learns values from
 * the control's display updates. Writing Value stores the value and pushes it out through
 * whichever of the two it holds. A control also re-sends a locally written value whenever its
 * Prepare changes.
 */
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;

namespace PRIRORA.AssignerLib
{
    public delegate void AssignerVariableValueChanged<in T>(string name, T value);

    public abstract class AssignerVariable
    {
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AssignerVariable");

        /// <summary>
        /// Every constructed variable is added here and never removed; ShowCmd walks it.
        /// </summary>
        private static readonly List<AssignerVariable> s_allVariables = new List<AssignerVariable>();
        /// <summary>
        /// Keyed by variable name rather than function name, so all variables of one name in the
        /// process share one function.
        /// </summary>
        protected static readonly Dictionary<string, AssignerFunction> s_assignerFunctions = new Dictionary<string, AssignerFunction>();

        /// <summary>
        /// Runs once before the type is first used and registers Show under the AssignerVariable
        /// level of the ASSigner command level.
        /// </summary>
        static AssignerVariable()
        {
            CmdLevel assignerVariablelLevel = new CmdLevel("AssignerVariable", "Assigner Variable Diagnostics");
            assignerVariablelLevel.AddCmd(new Cmd("Show", "Show all assigner variables", ShowCmd));
            Singleton<Interp>.Instance
                .FindOrAddLevel("ASSigner")
                .AddCmd(assignerVariablelLevel);
        }

        protected static void AddToList(AssignerVariable variable)
        {
            s_allVariables.Add(variable);
        }

        private static void ShowCmd()
        {
            Console.WriteLine("Showing all assigner variables:");
            foreach (AssignerVariable variable in s_allVariables)
            {
                Console.WriteLine();
                variable.Show("  ");
            }
        }

        protected abstract void Show(string preamble);
    }

    public class AssignerVariable<T> : AssignerVariable
    {
        private readonly object m_lock = new object();
        private readonly string m_name;

        private readonly AssignerVariableFunction<T> m_function;
        private readonly AutoEventAssignerControl m_control;

        private T m_value;
        private bool m_valueSet;

        public event AssignerVariableValueChanged<T> OnValueChanged;

        public AssignerVariable(string name, AssignerFunctionLocation location)
        {
            m_name = name;
            // The function built below and the NetworkFunctionId used by the control both use this
            // name with regularity variable, regular 0 and index 0, so they meet.
            string functionName = name + "_Function";

            if (location == AssignerFunctionLocation.Remote)
            {
                if (!s_assignerFunctions.ContainsKey(name))
                {
                    AssignerVariableFunction<T> assignerVariable =
                        new AssignerVariableFunction<T>(
                            functionName,
                            0,
                            AssignerRegularity.variable,
                            0);

                    s_assignerFunctions.Add(name, assignerVariable);
                }

                // If the shared entry was made for another T, the cast yields null and this
                // variable is hooked to nothing, so its setter only stores locally.
                m_function = s_assignerFunctions[name] as AssignerVariableFunction<T>;
                if (m_function != null)
                {
                    // Inputs reaching the function update this variable and raise OnValueChanged.
                    m_function.Action += SetValue;

                    // A variable created after others of the same name starts from the value last
                    // shown by the function instead of default(T).
                    GenericValueEventArgs genericEvent = m_function.LastDisplayedValue as GenericValueEventArgs;
                    if (genericEvent != null)
                    {
                        m_value = (T)genericEvent.Value;
                    }
                }
            }
            else
            {
                m_control = new AutoEventAssignerControl(
                    name + "_Control",
                    AssignerRegularity.variableControl,
                    0,
                    0);

                m_control.DisplayChanged += ControlDisplayChanged;
                m_control.PrepareChanged += ControlPrepareChanged;
                // Binds the control to the named function at the given location; its display
                // updates then arrive through ControlDisplayChanged.
                Assigner.TheAssigner.AssignById(
                    m_control,
                    new NetworkFunctionId(functionName, AssignerRegularity.variable, 0, 0, location));
            }
            AddToList(this);
        }

        private void ControlPrepareChanged(object sender, PrepareEventArgs e)
        {
            bool valueSet;
            lock (m_lock)
            {
                valueSet = m_valueSet;
            }

            // Only values written through the Value setter are re-sent, because SetValue never
            // sets m_valueSet.
            if (valueSet)
            {
                // The send runs on a thread-pool task rather than inside the Prepare callback;
                // exceptions are traced and rethrown only when
                // ProcessUtil.UnhandledExceptionsTerminateProcess is set.
                System.Threading.Tasks.Task.Run(
                    () =>
                    {
                        try
                        {
                            ThreadManager.AddAndSetDebugName("AssignerVariable.SendValue");
                            SendValue();
                        }
                        catch (Exception exception)
                        {
                            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ControlPrepareChanged: {0}", exception);
                            if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                            {
                                // Rethrow
                                throw;
                            }
                        }
                        finally
                        {
                            ThreadManager.ClearDebugName();
                        }
                    });
            }
        }

        private void SendValue()
        {
            m_control.Send(new GenericValueEventArgs(Value));
        }

        private void ControlDisplayChanged(object sender, ValueEventArgs e)
        {
            GenericValueEventArgs genericEvent = e as GenericValueEventArgs;
            if (genericEvent != null)
            {
                // The cast to T throws InvalidCastException when the value is of another type.
                SetValue((T)genericEvent.Value);
            }
        }

        /// <summary>
        /// Sends nothing on, so values received from the network are not echoed back.
        /// </summary>
        private void SetValue(T value)
        {
            lock (m_lock)
            {
                m_value = value;
            }

            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "AssignerVariable \"{0}\" SetValue called with {1}", m_name, value);
            // Handlers run outside the lock, on the thread that delivered the value.
            if (OnValueChanged != null)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "    - and calling OnValueChanged...");
                OnValueChanged(m_name, value);
            }
        }

        public T Value
        {
            get
            {
                lock (m_lock)
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "AssignerVariable \"{0}\" returning {1}",
                        m_name, m_value);
                    return m_value;
                }
            }

            // Marks the value as locally set so later Prepare changes re-send it. It then pushes
            // the value through the function's displays on the Remote side, or through the control
            // otherwise.
            set
            {
                lock (m_lock)
                {
                    m_value = value;
                    m_valueSet = true;
                }

                if (m_function != null)
                {
                    m_function.SendToDisplays(new GenericValueEventArgs(value));
                }
                else if (m_control != null)
                {
                    m_control.Send(new GenericValueEventArgs(value));
                }
            }
        }

        protected override void Show(string preamble)
        {
            Console.WriteLine("{0}Name:\"{1}\"", preamble, m_name);
            Console.WriteLine("{0}Value:{1}", preamble, m_value);
            Console.WriteLine("{0}Value Set:{1}", preamble, m_valueSet);

            if (m_function != null)
            {
                Console.WriteLine("{0}Function:", preamble);
                m_function.Show(preamble + "    ");
            }

            if (m_control != null)
            {
                Console.WriteLine("{0}Control:", preamble);
                m_control.Show(preamble + "    ");
            }
        }
    }
}
