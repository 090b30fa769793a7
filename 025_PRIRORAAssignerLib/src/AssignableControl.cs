using System;
using System.Diagnostics;
using System.Text;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Abstract base for class defining an object which can be
    /// assigned to a <see cref="AssignableFunction"/>
    /// </summary>
    public abstract class AssignableControl
    {
        /// <summary>
        /// Shared by every control; the name becomes the trace source name used to configure its
        /// output.
        /// </summary>
        static readonly TraceSource s_trace = new PRIRORA.Severity.SeverityTraceSource("AssignableControl");
        /// <summary>
        /// Guards m_function only. Calls into the function made while holding it must not call back
        /// into this control's lock on another thread.
        /// </summary>
        readonly object m_functionLock = new object();

        readonly ControlId m_controlId;
        /// <summary>
        /// Starts true, so timed updates that arrive before the first assignment are dropped as
        /// stale.
        /// </summary>
        bool m_ignoreUpdates = true;
        AssignableFunction m_function;

        /// <summary>
        /// Method provided by each sub-class to implement output to the user
        /// </summary>
        public abstract void Display(ValueEventArgs e);
        /// <summary>
        /// Called only through TimedDisplay, and only while updates are not being ignored.
        /// </summary>
        protected abstract void DoTimedDisplay(ValueEventArgs e);
        /// <summary>
        /// Method provided by each sub-class to implement prepare (set up for a new function that may have been assigned)
        /// </summary>
        public abstract void Prepare(PrepareEventArgs e);
        /// <summary>
        /// Called only through TimedPrepare, and only while updates are not being ignored.
        /// </summary>
        protected abstract void DoTimedPrepare(PrepareEventArgs e);

        /// <summary>
        /// Method provided by each sub-class to implement displayMessage
        /// </summary>
        public abstract void DisplayMessage(MsgEventArgs m);

        /// <summary>
        /// Display a message on all controls in the Connection
        /// </summary>
        /// <param name="m"></param>
        public abstract void AllDisplayMessage(MsgEventArgs m);

        /// <summary>
        /// Create a control
        /// Each control has a Name, Regularity and Regular number
        /// and a function when assigned from the CMD interface.
        /// There is no way to assign a function from code.
        /// </summary>
        /// <param name="name">Control Name</param>
        /// <param name="regularity">Control Regularity</param>
        /// <param name="regular">Control regular</param>
        /// <param name="index">Control Index</param>
        protected AssignableControl(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index)
            : this(new ControlId( name, regularity, regular, index)) { }

        protected AssignableControl(ControlId controlId)
        {
            m_controlId = controlId;
        }

        /// <summary>
        /// Returns the Id of the control
        /// </summary>
        /// <returns>The ControlId of this control</returns>
        public ControlId Id
        {
            get { return m_controlId; }
        }

        public String Name { get { return Id.Name; } }
        public AssignerRegularity Regularity { get { return Id.Regularity; } }
        public int Regular { get { return Id.Regular; } }
        public int Index{ get { return Id.Index; } }

        internal string GetFunctionAsString()
        {
            lock (m_functionLock)
            {
                if (m_function != null)
                {
                    // Ends in "\r\n", while the unassigned branch ends in "\n" only.
                    return "    " + m_function.ToString() + "\r\n";
                }
                else
                {
                    return "    No function assigned\n";
                }
            }
        }

        internal void AssignFunction(AssignableFunction function)
        {
            // The function is read under the lock but compared outside it, so the lock is never
            // held across DeassignFunction.
            AssignableFunction tempFunction;
            lock (m_functionLock)
            {
                tempFunction = m_function;
            }

            // Reassigning the same function does nothing, so no disconnect is raised and no
            // duplicate list entry is added.
            if (tempFunction != function)
            {
                // Runs before the flag is cleared, so the old function is fully detached and its
                // pending updates are drained first.
                DeassignFunction();
                // Cleared before registering with the new function, so the update sent on
                // registration is not dropped as stale.
                m_ignoreUpdates = false;
                lock (m_functionLock)
                {
                    m_function = function;
                    // A null function throws here, after the old function has already been
                    // detached.
                    m_function.AddControlToControlListAndUpdate(this);
                }
            }
        }

        protected virtual void ProcessDisconnection() { }

        internal void PassOnInformOfDisconnect()
        {
            ProcessDisconnection();
        }

        /// <summary>
        /// Safe to call with nothing assigned; it then only sets the ignore flag.
        /// </summary>
        protected void DeassignFunction()
        {
            // Checked outside the lock, so the disconnect hook only runs when a function was seen
            // as assigned.
            if (m_function != null)
            {
                ProcessDisconnection();
            }
            // Set before detaching, so updates still in flight from the old function are dropped
            // as stale.
            m_ignoreUpdates = true;
            AssignableFunction function = null;
            lock (m_functionLock)
            {
                if (m_function != null)
                {
                    function = m_function;
                    m_function.RemoveControlFromControlList(this);
                    m_function = null;
                }
            }
            if (function != null)
            {
                // Waits outside the lock so that pending updates which take the lock themselves
                // can finish without blocking.
                function.WaitForPendingUpdates();
            }
        }

        /// <summary>
        /// Unlocked read, so the answer may already be out of date when used.
        /// </summary>
        public bool FunctionAssigned { get { return m_function != null; } }

        /// <summary>
        /// allow derived classes to do their own processing before InputIfValid
        /// </summary>
        public virtual void Send(ValueEventArgs e)
        {
            // Only user-driven input is reported to the low-latency hook. Programmatic input skips
            // it.
            if (e?.IsProgrammaticInput != true)
            {
                Assigner.TheAssigner.LowLatency("CONTROL: " + Name);
            }
            AssignableFunction tempFunction;
            lock (m_functionLock)
            {
                // Uses a local copy so the function runs its input without the lock held.
                tempFunction = m_function;
            }
            if (tempFunction != null)
            {
                tempFunction.InputIfValid(this, e);
            }
            else
            {
                // Input to an unassigned control is logged and then discarded.
                s_trace.TraceEvent(TraceEventType.Error, 0, "No function assigned to control {0}", this);
            }
        }

        internal void TimedDisplay(ValueEventArgs e)
        {
            // An unlocked flag check: an update racing with deassignment may still get through
            // once.
            if (!m_ignoreUpdates)
            {
                DoTimedDisplay(e);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "TimedDisplay: {0} ignored a stale update.", this);
            }
        }

        internal void TimedPrepare(PrepareEventArgs e)
        {
            if (!m_ignoreUpdates)
            {
                DoTimedPrepare(e);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "TimedPrepare: {0} ignored a stale update.", this);
            }
        }

        public void RefreshDisplay()
        {
            ValueEventArgs args = null;
            lock (m_functionLock)
            {
                if (m_function != null)
                {
                    // Replays the function's last value; nothing is shown if the function has not
                    // yet displayed one.
                    args = m_function.LastDisplayedValue;
                }
            }
            if (args != null)
            {
                // Goes through TimedDisplay, so a refresh is still dropped while updates are being
                // ignored.
                TimedDisplay(args);
            }
        }

        public void ShowIdAndType(string preamble)
        {
            Console.WriteLine("{0}Name: \"{1}\"  Regularity: {2}  Regular: {3}  Index: {4}",
                              preamble,
                              Id.Name,
                              Id.Regularity,
                              Id.Regular,
                              Id.Index);
            Console.WriteLine("{0}Type: {1}", preamble, GetType());
        }

        /// <summary>
        /// This function shows details of the user control.
        /// Is overridden by sub-classes
        /// </summary>
        /// <param name="preamble"></param>
        ///
        public virtual void Show(string preamble)
        {
            ShowIdAndType(preamble);
            // Read without the lock.
            if (m_function == null)
            {
                Console.WriteLine("{0}No function assigned.", preamble);
            }
            else
            {
                Console.WriteLine("{0}Function:", preamble);
                m_function.Show(preamble + "  ");
            }
        }

        public override string ToString()
        {
            // 128 is only an initial capacity; the builder grows if the text is longer.
            var sb = new StringBuilder(base.ToString(), 128);
            sb.Append(" ID: ").Append(Id);
            return sb.ToString();
        }
    }
}
