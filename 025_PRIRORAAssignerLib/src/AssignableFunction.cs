namespace PRIRORA.AssignerLib
{
    using NetworkTypes;
    using Severity;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using UtilsLib;

    /// <summary>
    /// Implementations of this class provide different types of function that an AssignablControl
    /// can be assigned to.
    /// This is a low-level class only to be used inside the Assigner library.
    /// </summary>
    /// <remarks>
    /// <para>Note that the base class provides no way to create new instances; it is intended as a base class for
    /// the actual implementations of assignable functions.
    /// </para>
    /// <para>These should only ever be manipulated via the external interface to the Assigner -
    /// the functions in PRIRORA.AssignerLib.SccManager.cs</para>
    /// <para>
    /// Visibility of this class should be kept as low as possible.
    /// </para>
    /// </remarks>
    public abstract class AssignableFunction
    {
        /// <summary>
        /// Selects whether PrepareAllControls follows each control's TimedPrepare with a
        /// TimedDisplay of LastDisplayedValue.
        /// </summary>
        protected enum PrepareDisplayAction
        {
            CallDisplay,        // Call Prepare and Display
            DontCallDisplay,    // Only call Prepare
            WaitForUpdate = DontCallDisplay,
            Defer = DontCallDisplay,
        }

        /// <summary>
        /// One lock shared by every function instance, so list edits, copies and the copies count
        /// of all functions serialise against each other.
        /// </summary>
        private static readonly object s_controlsLock = new object();
        /// <summary>
        /// Null whenever no control is assigned; it is created on the first add and set back to
        /// null when the last control is removed.
        /// </summary>
        private List<AssignableControl> mControls;

        // Allow potentially untouchable functions to be specified - e.g. from a script.
        // Implicitly, all other functions *are* touchable.
        private static readonly HashSet<AssignableFunction> s_untouchables = new HashSet<AssignableFunction>();

        /// <summary>
        /// Tracing in this file goes to the "AssignableFunction" source; AssignerFunction has its
        /// own.
        /// </summary>
        private readonly static Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource("AssignableFunction");

        // The display last sent to controls.
        private ValueEventArgs m_lastDisplayedValue;

        // A count of the number of copies of control lists that are currently alive.
        private byte m_copiesCount;

        /// <summary>
        /// Subclasses call this to implement their behaviour on input.
        /// </summary>
        /// <remarks>
        /// To conform with "All public or protected member functions should be thread safe" rule this
        /// is internal or protected internal if necessary.
        /// </remarks>
        protected internal abstract void Input(ValueEventArgs e);

        /// <summary>
        /// Constructor ready for external sub-classes.
        /// </summary>
        /// <param name="name">The function's name.</param>
        /// <param name="regularity">How the function's regular and index are to be interpreted.</param>
        /// <param name="regular">The first index.</param>
        /// <param name="index">The second index.</param>
        /// <param name="initVal">An optional initial value.</param>
        protected AssignableFunction(string name, AssignerRegularity regularity, int regular, int index, ValueEventArgs initVal)
            : this(new FunctionId(name, regularity, regular, index), initVal)
        {
        }

        /// <summary>
        /// The initial value becomes LastDisplayedValue, so a control added before any
        /// SendToDisplays is shown initVal straight after its prepare.
        /// </summary>
        protected AssignableFunction(FunctionId functionId, ValueEventArgs initVal)
        {
            // Id is get-only, so name, regularity, regular and index are fixed for the life of the
            // instance.
            Id = functionId;
            // The control list stays null until the first control is added.
            mControls = null;
            m_lastDisplayedValue = initVal;
        }

        /// <summary>
        /// Function Id, combines name, regularity and regular and index.
        /// </summary>
        public FunctionId Id { get; }

        /// <summary>
        /// The Id name.
        /// </summary>
        public string Name
        {
            // Name, Regularity, Regular and Index all read through Id and cannot change.
            get { return Id.Name; }
        }

        /// <summary>
        /// Regularity, from Id.
        /// </summary>
        public AssignerRegularity Regularity
        {
            get { return Id.Regularity; }
        }

        /// <summary>
        /// Regular, from Id.
        /// </summary>
        public int Regular
        {
            get { return Id.Regular; }
        }

        /// <summary>
        /// Index, from Id.
        /// </summary>
        public int Index
        {
            get { return Id.Index; }
        }

        /// <summary>
        /// The prepare data sent to controls.
        /// </summary>
        protected PrepareEventArgs PrepareData { get; set; }

        /// <summary>
        /// Set on every input, so SendMessage answers the control that last sent input, not the
        /// last one assigned.
        /// </summary>
        private AssignableControl LastControl { get; set; }

        /// <summary>
        /// The value of the last display sent to controls.
        /// </summary>
        public ValueEventArgs LastDisplayedValue
        {
            // This is a clone taken in SendToDisplays, so later changes to the caller's object do
            // not alter it.
            get { return m_lastDisplayedValue; }
        }

        #region Touch

        /// <summary>
        /// Another sort of input handled by Assigner - 'touched' state for the function.
        /// </summary>
        internal static bool Touch { get; set; }

        /// <summary>
        /// Remembers the function last shown by the touch command, for
        /// ExcludeLastShownFromTouchTerminalCommand.
        /// </summary>
        private static AssignableFunction s_lastTouchCmdFunctionHash;

        /// <summary>
        /// Stops this function from being shown when the touch command is armed.
        /// </summary>
        public void ExcludeFromTouchTerminalCommand()
        {
            s_untouchables.Add(this);
        }

        /// <summary>
        /// Adds whichever function the touch command reported last; before any report that is null.
        /// </summary>
        public static void ExcludeLastShownFromTouchTerminalCommand()
        {
            Console.WriteLine("Adding last function shown to untouchables....");
            // HashSet allows a single null entry, so this does not throw when nothing has been
            // shown yet.
            s_untouchables.Add(s_lastTouchCmdFunctionHash);
        }

        #endregion

        /// <summary>
        /// Public method to show diagnostic info, including sub-class parameters.
        /// </summary>
        /// <param name="preamble">A prefix for each displayed line of information.</param>
        public virtual void Show(string preamble)
        {
            // Subclasses override Show and call down to this, so the base output always comes
            // first.
            ShowAssignableFunction(preamble);
        }

        /// <summary>
        /// Gives a string such as "(a), (b)" for controls with ids a and b, and an empty string
        /// when none are assigned.
        /// </summary>
        public string GetAssignedControlsString()
        {
            var ss = string.Empty;
            // Taking a copy raises the copies count, so every path must reach ReturnControlsCopy,
            // which the finally ensures.
            var copy = GetCopyOfControlList();
            if (copy != null) {
                try {
                    var controls = copy.ToList();
                    if (controls.Count > 0) {
                        // The seed is empty, so the first id is written without a leading comma
                        // and every later one with ", ".
                        ss = controls.Select(c => c.Id).Aggregate(string.Empty,
                         (s, id) => string.IsNullOrEmpty(s) ? "(" + id + ")" : (s + ", (" + id + ")"));
                    }
                }
                finally {
                    ReturnControlsCopy();
                }
            }
            return ss;
        }

        /// <summary>
        /// Writes the Id fields and the runtime subclass type, each line starting with the
        /// preamble.
        /// </summary>
        public void ShowIdAndType(string preamble)
        {
            Console.WriteLine("{0}Name: \"{1}\"  Regularity: {2}  Regular: {3}  Index: {4}", preamble, Id.Name, Id.Regularity, Id.Regular, Id.Index);
            Console.WriteLine("{0}Type: {1}", preamble, GetType());
        }

        /// <summary>
        /// Reads mControls without the lock; this is diagnostic output only.
        /// </summary>
        protected void ShowAssignableFunction(string preamble)
        {
            ShowIdAndType(preamble);
            if (mControls?.Count > 0) {
                Console.WriteLine("{0}Connected controls:", preamble);
                Console.Write("{0}", ListControls(preamble + "  "));
            } else {
                Console.WriteLine("{0}No controls connected.", preamble);
            }
            if (PrepareData != null) {
                Console.WriteLine("{0}Prepare data:", preamble);
                Console.WriteLine("{0}  {1}", preamble, PrepareData);
            } else {
                Console.WriteLine("{0}No prepare data - never prepared?", preamble);
            }
            if (LastDisplayedValue != null) {
                Console.WriteLine("{0}Last displayed value:", preamble);
                Console.WriteLine("{0}  {1}", preamble, LastDisplayedValue);
            } else {
                Console.WriteLine("{0}No last displayed value.", preamble);
            }
        }

        /// <summary>
        /// Returns a copy of the control list if is not null, and increases copies count.
        /// </summary>
        /// <returns>A copy of the control list if it is not null, and increases the copies count.</returns>
        /// <remarks>
        /// Differs from Assigner.GetCopyOfControlList() in that is doesn't do a deep-copy of the controls.
        /// </remarks>
        private IEnumerable<AssignableControl> GetCopyOfControlList()
        {
            // Stays null when no controls are assigned; callers test for null before taking the
            // copy and calling ReturnControlsCopy.
            List<AssignableControl> controls = null;
            lock (s_controlsLock)
            {
                if (mControls != null)
                {
                    // A shallow copy, so callers iterate outside the lock while the shared list is
                    // still edited.
                    controls = new List<AssignableControl>(mControls);
                    // Only counted when a copy is really made, which keeps each ReturnControlsCopy
                    // paired with one increment.
                    ++m_copiesCount;
                }
            }
            return controls;
        }

        /// <summary>
        /// Reduces the copies count.
        /// </summary>
        private void ReturnControlsCopy()
        {
            lock (s_controlsLock)
            {
                // Stops the byte counter wrapping to 255 if it is returned more often than taken.
                if (m_copiesCount > 0)
                {
                    --m_copiesCount;
                }
            }
        }

        /// <summary>
        /// Adds a control to the control handlers list. Assumes it doesn't
        /// already exist in the list.
        /// Does not update the newly added control in any way.
        /// </summary>
        /// <param name="assignableControl">The control to be added.</param>
        private void AddControlToControlList(AssignableControl assignableControl)
        {
            // If the function is the no function then adding it to the control list is just
            // a waste of time
            if (this != Assigner.TheAssigner.NoFunction)
            {
                // Lock so that the controls list doesn't change, in particular between the test for
                // whether the list is null, and instantiating the list - that would lead to reset
                // any pervious assignments.
                lock (s_controlsLock)
                {
                    // The list may be null, either never created or cleared by
                    // RemoveControlFromControlList after its last control left.
                    if (mControls == null)
                    {
                        // Capacity 1, as a function usually has few controls.
                        mControls = new List<AssignableControl>(1);
                    }
                    // Duplicates are not checked, so adding the same control twice lists it twice.
                    mControls.Add(assignableControl);
                }
            }
            // Runs outside the lock and even for the NoFunction, so overrides must not rely on the
            // control being in the list.
            ControlAdded();
        }

        /// <summary>
        /// Subclasses should override this if anything needs to be done in response to a new control being added.
        /// </summary>
        /// <remarks>
        /// ControlAdded may be called twice for one function and control combination if AddControlAndUpdate()
        /// is called more than once.
        /// </remarks>
        protected virtual void ControlAdded() { }

        /// <summary>
        /// Implementations to create PrepareData which, if made available to the control, will fully define
        /// how the control's display and input should be created.
        /// </summary>
        /// <remarks>
        /// A typical process for this method is to call another method in the class that can be
        /// used whenever a member variable that influences PrepareData is changed; then set PrepareData
        /// to the result of calling that method.
        /// And example for MultiFaderFunction is:
        /// <code>
        /// protected override void CollatePrepareData() =&gt; PrepareData = PreparedValues(ControlRegular);
        /// </code>
        /// </remarks>
        protected virtual void CollatePrepareData() { }

        /// <summary>
        /// Called after ConfirmPrepareData() to check that PrepareData is valid; in particular
        /// that relevant control input or output validity is based on what the function is prepared
        /// to control.  For instance a fader function can only take an assignable controller if it has
        /// ControllerVoltageValidity.
        /// </summary>
        protected virtual void CheckPrepare() { }

        /// <summary>
        /// Called by Assigner when we need to update the assignable control with our PrepareData
        /// and the current display.
        /// </summary>
        /// <param name="assignableControl"></param>
        internal void AddControlToControlListAndUpdate(AssignableControl assignableControl)
        {
            // The list would accept null, but TimedPrepare on the next lines needs a real control.
            PriroraAssert.Assert(assignableControl != null);
            // Add the control to the handlers list.
            AddControlToControlList(assignableControl);

            // A subclass can put off preparing the control until FunctionReady returns true; the
            // control is still added to the list either way.
            if (FunctionReady())
            {
                // If not already done so, collate the PrepareData once now (after adding control to list,
                // so preparation of a new function regular ID can be based on the control)
                if (PrepareData == null)
                {
                    // Only the first control to arrive triggers collation; later additions reuse
                    // PrepareData until something calls PrepareAgain.
                    CollatePrepareData();
                    // If CheckPrepare throws, the control stays in the list but never receives a
                    // prepare.
                    CheckPrepare();     // Throws an exception or returns - PrepareData will not be null.
                                        // Do this each time, to ensure that a function's
                                        // implementation is always up to date with validity requirements.
                }

                // Update the assignable control with our PrepareData and LastDisplayedValue
                if (PrepareData != null) {
                    // Each control gets its own clone, so a control changing its args cannot alter
                    // the shared PrepareData.
                    var pd = (PrepareEventArgs)((AssignerArgs)PrepareData).Clone();
                    // Prepare must come before display so the control knows how to render the
                    // value it receives next.
                    assignableControl.TimedPrepare(pd);
                    // With no value yet, the control is prepared but shows nothing.
                    if (LastDisplayedValue != null)
                    {
                        assignableControl.TimedDisplay(LastDisplayedValue);
                    }
                } else {
                    // Reached only if a CollatePrepareData override leaves PrepareData null.
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to find prepare data for function {0}", this);
                }
            }
        }

        /// <summary>
        /// Removes a control from the control handlers list. Deals
        /// with the fact that this control may not be in the list.
        /// </summary>
        /// <param name="assignableControl">The control to be removed.</param>
        internal void RemoveControlFromControlList(AssignableControl assignableControl)
        {
            // Matches AddControlToControlList, which never lists controls for the NoFunction.
            if (this != Assigner.TheAssigner.NoFunction)
            {
                lock (s_controlsLock)
                {
                    if (mControls != null)
                    {
                        // Removing a control that is not in the list does nothing.
                        mControls.Remove(assignableControl);
                        // Drop the empty list so that "no controls" is always represented by null.
                        if (mControls.Count == 0)
                        {
                            mControls = null;
                        }
                    }
                }
            }

            // Called even when the control was not in the list.
            ControlRemoved();
        }

        /// <summary>
        /// Subclasses should override this if anything needs to be done in response to a new control being removed.
        /// </summary>
        protected virtual void ControlRemoved() { }

        /// <summary>
        /// Checks the copies count and waits as necessary for it to drop to 0.
        /// </summary>
        /// <remarks>
        /// This method is not part of the external interface for AssignableControl.
        /// This method should only be called by Assigner when some action is required that cannot leave control copies
        /// active, but not referenced by the assignableControl list.  This is at the time when either the control controls
        /// list is to be cleared, or the Init() command is to be called on all controls.
        /// If this isn't done then, for instance, a control used to be assigned to AssignableControl A  in the controls list.
        /// It is then initialised and put in AssignableControl B.  Some function changes, and the assigner tries
        /// to update the controls on AssignableControl B.  This change may be registered immediately by the function;
        /// after this, if a worker thread is still busy copying the controls list, the controls can still be updated
        /// as if they were assigned to AssignableControl A, and their PrepareData can be provided as a function regular
        /// and index that is now incorrect.
        /// </remarks>
        internal void WaitForPendingUpdates()
        {
            // m_copiesCount is read here without the lock.
            if (m_copiesCount != 0)
            {
                // Waits at most about 1000 ms, polling every 1 ms; the wait ends when the count
                // reaches zero.
                long loopEndTickCount = Environment.TickCount + 1000;
                int loopCount = 0;
                // Environment.TickCount is an int that wraps after about 24.9 days; near the wrap
                // the long end time may never be reached, and then only the count ends the loop.
                while (m_copiesCount > 0 && Environment.TickCount < loopEndTickCount)
                {
                    Thread.Sleep(1);
                    ++loopCount;
                }
                s_trace.TraceEvent(TraceEventType.Information, 0, "WaitForPendingUpdates: Looped {0} times waiting for pending updates.", loopCount);
                // Logs the timeout but carries on, so the caller goes ahead with copies possibly
                // still in use.
                if (Environment.TickCount > loopEndTickCount)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "WaitForPendingUpdates: Timed out waiting for pending updates to complete.");
                }
            }
        }

        /// <summary>
        /// Number of controls in the list - may be 0
        /// </summary>
        public int NumControls
        {
            // Takes the lock so the null check and Count read see the same list.
            get
            {
                lock (s_controlsLock)
                {
                    return mControls?.Count ?? 0;
                }
            }
        }

        /// <summary>
        /// One control per line; the control that last sent input is marked with "-&gt;".
        /// </summary>
        internal string ListControls(string preamble)
        {
            lock (s_controlsLock)
            {
                // An empty string when no controls are assigned.
                if (mControls == null) {
                    return string.Empty;
                }
                var ss = new StringBuilder();
                foreach (var con in mControls) {
                    if (con == LastControl) {
                        ss.Append(preamble).Append("->").Append(con).Append("\r\n");
                    } else {
                        ss.Append(preamble).Append(con).Append("\r\n");
                    }
                }
                return ss.ToString();
            }
        }

        /// <summary>
        /// Prepare for and then send the last value (if available) to all controls in the controls list.
        /// </summary>
        protected void PrepareAllControls(PrepareDisplayAction displayAction = PrepareDisplayAction.CallDisplay)
        {
            // Make a copy now so that we don't lock all other controls
            var controls = GetCopyOfControlList();
            // Null means no controls are assigned, and then no copy was counted.
            if (controls != null) {
                try {
                    foreach (var c in controls) {
                        try {
                            // Each control gets its own clone of PrepareData; PrepareData must not
                            // be null here, as callers check before calling.
                            c.TimedPrepare((PrepareEventArgs)((AssignerArgs)PrepareData).Clone());
                            if (displayAction == PrepareDisplayAction.CallDisplay && LastDisplayedValue != null) {
                                c.TimedDisplay(LastDisplayedValue);
                            }
                        }
                        catch (Exception e)
                        {
                            // A failing control is logged and the loop moves on, so one bad
                            // control does not starve the rest.
                            s_trace.TraceEvent(TraceEventType.Error, "{0}: PrepareAllControls updating {1} got exception: {2}", this, c, e);
                            // When that process flag is set the exception is rethrown instead,
                            // ending the loop; the finally still returns the copy.
                            if (ProcessUtil.UnhandledExceptionsTerminateProcess) {
                                throw;
                            }
                        }
                    }
                }
                finally {
                    ReturnControlsCopy();
                }
            }
        }

        /// <summary>
        /// Passes a disconnect notice to each assigned control. There is no per-control catch, so
        /// one throw stops the rest.
        /// </summary>
        public void ProcessDisconnectAllControls()
        {
            var controls = GetCopyOfControlList();
            if (controls != null) {
                try {
                    foreach (var c in controls) {
                        c.PassOnInformOfDisconnect();
                    }
                }
                finally {
                    ReturnControlsCopy();
                }
            }
        }

        /// <summary>
        /// Subclasses return false to put off preparing newly added controls.
        /// </summary>
        protected virtual bool FunctionReady()
        {
            return true;
        }

        /// <summary>
        /// Sends an incoming value from the assignment function to all controls in the controls list.
        /// </summary>
        /// <param name="e"></param>
        public virtual void SendToDisplays(ValueEventArgs e)
        {
            // The value is cloned before being stored, so later changes by the caller do not alter
            // what is replayed to controls added later.
            m_lastDisplayedValue = (ValueEventArgs)((AssignerArgs)e).Clone();
            SendLastValueToDisplays();
        }

        /// <summary>
        /// New controls are then prepared without a display, and nothing is sent to the current
        /// controls.
        /// </summary>
        protected void ClearLastDisplayedValueWithoutSending()
        {
            m_lastDisplayedValue = null;
        }

        /// <summary>
        /// Sends LastDisplayedValue to all controls in the controls list.
        /// </summary>
        private void SendLastValueToDisplays()
        {
            // Display goes to a copy of the list, so controls added meanwhile get the value from
            // AddControlToControlListAndUpdate instead.
            var controls = GetCopyOfControlList();
            if (controls != null) {
                try {
                    foreach (var c in controls) {
                        try {
                            // Sends the same LastDisplayedValue instance to every control.
                            c.TimedDisplay(LastDisplayedValue);
                        }
                        catch (Exception e)
                        {
                            s_trace.TraceEvent(TraceEventType.Error, "{0}: TimedDisplay on {1} of value {2} got exception: {3}", this, c, LastDisplayedValue, e);
                            if (ProcessUtil.UnhandledExceptionsTerminateProcess) {
                                throw;
                            }
                        }
                    }
                }
                finally {
                    ReturnControlsCopy();
                }
            }
        }

        /// <summary>
        /// Displays the message on the last assigned control.
        /// </summary>
        /// <param name="m">The message to be displayed.</param>
        public void SendMessage(MsgEventArgs m)
        {
            // Does nothing when no input has been received yet.
            LastControl?.DisplayMessage(m);
        }

        /// <summary>
        /// Displays the message on all assigned controls.
        /// </summary>
        /// <param name="m">The message to be displayed.</param>
        public void AllSendMessage(MsgEventArgs m)
        {
            // Unlike SendMessage, every assigned control receives the message via
            // AllDisplayMessage.
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "AllSendMessage gets \"{0}\"", m);
            var controls = GetCopyOfControlList();
            if (controls != null) {
                try {
                    foreach (var c in controls) {
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "    AllSendMessage sending to control [{0}]", c);
                        c.AllDisplayMessage(m);
                    }
                }
                finally {
                    ReturnControlsCopy();
                }
            }
        }

        #region Input handling and queuing

        /// <summary>
        /// The base version does no validity check; it handles the touch command, the low-latency
        /// hint and passing input to Input.
        /// </summary>
        internal virtual void InputIfValid(AssignableControl control, ValueEventArgs e)
        {
            // Examine any 'touch' changes, so can show function and whether its been touched.
            // Don't need necessarily to finish this processing before allowing the function to process
            // the controller state; this is not safety related.
            if (e?.IsProgrammaticInput != true)
            {
                // Programmatic input never triggers the command; the first real input after Touch
                // is set shows this function and clears Touch.
                if (Touch && !s_untouchables.Contains(this))
                {
                    Console.WriteLine("Function got input value [{0}]", e);
                    Show("  ");
                    Touch = false;
                    s_lastTouchCmdFunctionHash = this;
                }

                // Runs for every non-programmatic input, before Input is called or queued.
                Assigner.TheAssigner.LowLatency("FUNCTION: " + Name);
            }

            // Store the control so that SendMessage() - via Function - knows where to send the message to.
            LastControl = control;

            // Send the state of the controller to the function. e may be null; this requires
            // that functions treat a null value as a no-value state, which is what a controller goes to when
            // controlling authority is given up.
            if (s_queue != null)
            {
                // Once single-thread mode is on, every function's input is handled in order on the
                // queue's thread, and this call returns before Input runs.
                s_queue.Enqueue(new InputInfo(this, e));
            }
            else
            {
                // Without the queue, Input runs on the caller's thread, so concurrent callers may
                // enter Input at once.
                Input(e);
            }
        }

        /// <summary>
        /// A function and value pair held on the single-thread input queue.
        /// </summary>
        private class InputInfo
        {
            public AssignableFunction TheFunction { get; }
            public ValueEventArgs TheValue { get; }

            public InputInfo(AssignableFunction function, ValueEventArgs value)
            {
                TheFunction = function;
                TheValue = value; 
            }
        }

        /// <summary>
        /// Stays null unless UseSingleThreadForInput is called; this null choice is shared by all
        /// functions.
        /// </summary>
        private static PcDataQueue<InputInfo> s_queue = null;

        /// <summary>
        /// Meant to be called once; a later call fails the assert and leaves the existing queue in
        /// place.
        /// </summary>
        internal static void UseSingleThreadForInput()
        {
            // The check in the assert is repeated below, so the queue is never replaced whatever
            // the assert does.
            PriroraAssert.Assert(s_queue == null, "You should only ask for single threading to be enabled once.");
            if (s_queue == null)
            {
                s_queue = new PcDataQueue<InputInfo>("Single Thread Assigner Input Queue", s_trace, InputAction);
            }
        }

        /// <summary>
        /// Runs on the queue's thread; the value may be null.
        /// </summary>
        private static void InputAction(InputInfo inputInfo)
        {
            inputInfo.TheFunction.Input(inputInfo.TheValue);
        }

        #endregion

        #region Diagnostics

        /// <summary>
        /// Gives the runtime type name followed by " ID: " and the Id.
        /// </summary>
        public override string ToString()
        {
            var ss = new StringBuilder(base.ToString(), 128);
            ss.Append(" ID: ").Append(Id);
            return ss.ToString();
        }
        #endregion

        /// <summary>
        /// A no data value event args object.
        /// </summary>
        public static ValueEventArgs NoValueEventArgs { get; } = new ValueEventArgs();
    }
}
