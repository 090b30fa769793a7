using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.CmdInterp;
using static PRIRORA.CmdInterp.ResultOutput;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.AssignerLib.Diagnostics;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;
using static System.Math;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// This Assigner class is an implementation of the Assigner pattern.
    /// When instantiated it creates a unique Assigner object which can be accessed using the
    /// TheAssigner propert.
    /// Given a Control id and a Function id it allows you to find the objects or simply assign to (find and assign in one operation) the control with the function.
    /// Finding or Assigning relies on Control and Function objects having been instantiated and registered with the Assigner class
    /// using an appropriately and mutually unique id.
    /// </summary>
    public abstract class Assigner : IAssignerInternals
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("Assigner", SourceLevels.Information);

        private readonly ReaderWriterLockSlim m_allControlsLock = new ReaderWriterLockSlim();

        private readonly Dictionary<ulong, AssignerControl> m_allControls;

        private readonly ReaderWriterLockSlim m_allFunctionsLock =
            new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        private readonly Dictionary<ulong, AssignableFunction> m_allFunctions;
        private readonly HashSet<string> m_deprecatedFunctionNames;
        private long m_assignDuration;
        private int m_assignCount;
        private static Assigner s_theAssigner = null;
        private readonly IAssignerLatencyManager m_latencyManager;

        /// <summary>
        /// Create the singleton version of the Assigner.
        /// </summary>
        /// <param name="controlDictionarySize">The initial size of the assigner's dictionary for control objects</param>
        /// <param name="functionDictionarySize">The initial size of the assigner's dictionary for function objects</param>
        /// <param name="latencyManager">Optional LatencyManager</param>
        /// <param name="singleThreadInput">Process function input on a single thread</param>
        protected Assigner(int controlDictionarySize, int functionDictionarySize, IAssignerLatencyManager latencyManager = null,
            bool singleThreadInput = false)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                              "Creating instance of Assigner...");

            // Only one instance may exist per process; the constructor publishes itself as
            // TheAssigner below, so a second construction trips this assertion.
            PriroraAssert.Assert(s_theAssigner == null);

            // This has to happen before any functions exist, which is why it comes before the
            // "LedOff" and "LedOn" functions are created further down.
            if(singleThreadInput)
            {
                AssignableFunction.UseSingleThreadForInput();
            }

            m_latencyManager = latencyManager;

            // The console commands are registered before the dictionaries exist, so a diagnostic
            // that runs during construction would find them still null.
            AddDiagnostics();

            m_allControls = new Dictionary<ulong, AssignerControl>(controlDictionarySize);
            m_allFunctions = new Dictionary<ulong, AssignableFunction>(functionDictionarySize);
            m_deprecatedFunctionNames = new HashSet<string>();

            // This must be published before the functions below are constructed, because those
            // constructors are expected to register themselves through TheAssigner.
            s_theAssigner = this;

            // The two read-only LED functions are kept only for their side effect of registering
            // themselves, so the returned references are thrown away.
            NoFunction = new NoAssignerFunction();
            // ReSharper disable once UnusedVariable
            var dummy = 
            new ReadonlyLedAssignerFunction("LedOff", AssignerRegularity.NotSet, 0, 0, LedStatus.StatusOff);

            // ReSharper disable once UnusedVariable
            dummy =
            new ReadonlyLedAssignerFunction("LedOn", AssignerRegularity.NotSet, 0, 0, LedStatus.StatusOn);
            // Deferred assignments are flushed when initialisation ends. Until that event fires,
            // assignments whose control or function is missing are queued rather than reported as
            // errors.
            LifetimeManagement.OnEndInit += LifetimeManagementOnOnEndInit;
        }

        /// <summary>
        /// The location of the server this assigner runs on.
        /// </summary>
        public abstract ServerLocation Location { get; }

        /// <summary>
        /// Raised when the assigner reports a status message.
        /// </summary>
        public event EventHandler<MsgEventArgs> AssignerStatusEvent;

        /// <summary>
        /// This runs once when initialisation ends. A second call would find the deferred list
        /// already null.
        /// </summary>
        private void LifetimeManagementOnOnEndInit(object sender, EventArgs e)
        {
            MakeDeferredAssignments();
        }

        /// <summary>
        /// The Assigner singleton for the process. The assigner should have been created during process
        /// initialization, before any modules are loaded. This allows the assigner to be referenced by
        /// module initializations without risk of having a null reference.
        /// If there is a requirement for code to refer to the assigner specifically or works better then
        /// the AI, the base, etc, than obtain the assigner using this property.
        /// An alternative is to only reference the assigner when it is created (and let the AI do the
        /// assignments in most cases).
        /// </summary>
        public static Assigner TheAssigner => s_theAssigner;

        /// <summary>
        /// Get an no function object which is able to be assigned to controls.
        /// (eg red control is unassigned).
        /// </summary>
        public AssignableFunction NoFunction { get; }

        /// <summary>
        /// The parent should call this method from its handler for the AssignerController's StatusEvent and
        /// pass the message arguments from the controller to here.
        /// </summary>
        /// <param name="message"></param>
        protected void ReportStatus(MsgEventArgs message)
        {
            AssignerStatusEvent?.Invoke(this, message);
        }

        /// <summary>
        /// Register an assignable control with the assigner.
        /// </summary>
        /// <param name="assignerControl"></param>
        internal void RegisterControl(AssignerControl assignerControl)
        {
            bool exists;
            // Controls are keyed by the 64-bit hash of their id. Two distinct ids with the same
            // hash therefore count as duplicates.
            var key = assignerControl.Id.HashU64;
            m_allControlsLock.EnterWriteLock();
            try
            {
                // The lookup and the insert happen under one write lock, so two threads cannot
                // both add the same key.
                exists = m_allControls.ContainsKey(key);
                if(!exists)
                {
                    m_allControls.Add(key, assignerControl);
                }
                else
                {
                    AssignerControl registeredControl = m_allControls[key];
                    s_trace.TraceEvent(TraceEventType.Error, 0, "allControls already contains key {0}", key);
                    s_trace.TraceEvent(TraceEventType.Error, 0, "registered control is {0}", registeredControl);
                    s_trace.TraceEvent(TraceEventType.Error, 0, "new control is {0}", assignerControl);
                    s_trace.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
                }
            }
            finally
            {
                m_allControlsLock.ExitWriteLock();
            }

            // The exception is thrown only after the lock has been released, so a caller that
            // catches it does not leave the lock held.
            if(exists)
            {
                throw new InvalidOperationException("Attempt to add a duplicate control to the assigner! " +
                                                    assignerControl);
            }
        }

        /// <summary>
        /// De-register an assignable control from the assigner.
        /// </summary>
        /// <param name="assignerControl"></param>
        internal void DeregisterControl(AssignerControl assignerControl)
        {
            bool exists;
            var key = assignerControl.Id.HashU64;
            m_allControlsLock.EnterWriteLock();
            try
            {
                exists = m_allControls.ContainsKey(key);
                if(exists)
                {
                    m_allControls.Remove(key);
                }
            }
            finally
            {
                m_allControlsLock.ExitWriteLock();
            }

            // Removing a control that is not registered throws, so every registration should be
            // matched by exactly one deregistration.
            if(!exists)
            {
                throw new InvalidOperationException("Attempt to remove a non-registered Control from the assigner! " +
                                                    assignerControl);
            }
        }

        /// <summary>
        /// Register an assignable function with the assigner.
        /// </summary>
        /// <param name="assignerFunction"></param>
        void IAssignerInternals.RegisterFunction(AssignableFunction assignerFunction)
        {
            bool exists;
            var key = assignerFunction.Id.HashU64;
            // A name that has been deprecated can never be registered again, whatever its
            // regularity or index, because the check uses only the name and not the full id.
            lock(m_deprecatedFunctionNames)
            {
                if(m_deprecatedFunctionNames.Contains(assignerFunction.Id.Name))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                                      "Cannot add a Function called \"{0}\" to the Assigner" +
                                      " as the name has been used before.", assignerFunction.Id.Name);
                    s_trace.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);

                    throw new InvalidOperationException(
                        "Attempt to add a Function with a deprecated name to the assigner! " + assignerFunction);
                }
            }

            m_allFunctionsLock.EnterWriteLock();
            try
            {
                exists = m_allFunctions.ContainsKey(key);
                if(!exists)
                {
                    m_allFunctions.Add(key, assignerFunction);
                    // This is called while the write lock is still held. An override that
                    // registers or looks up functions re-enters the lock, which is why this lock
                    // was created with recursion support.
                    InformServiceOfNewFunction(assignerFunction);
                }
                else
                {
                    AssignableFunction registeredFunction = m_allFunctions[key];
                    s_trace.TraceEvent(TraceEventType.Error, 0, "allfunctions already contains key {0}", key);
                    s_trace.TraceEvent(TraceEventType.Error, 0, "registered function is {0}", registeredFunction);
                    s_trace.TraceEvent(TraceEventType.Error, 0, "new function is {0}", assignerFunction);
                    s_trace.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
                }
            }
            finally
            {
                m_allFunctionsLock.ExitWriteLock();
            }

            // As with controls, a duplicate is rejected only after the lock is released. The
            // function that was already registered stays in place.
            if(exists)
            {
                throw new InvalidOperationException("Attempt to add a duplicate function to the assigner! " +
                                                    assignerFunction);
            }
        }

        protected virtual void InformServiceOfNewFunction(AssignableFunction newFunction)
        {
        }

        /// <summary>
        /// De-register an assignable function from the assigner.
        /// </summary>
        /// <param name="assignerFunction"></param>
        internal void DeregisterFunction(AssignerFunction assignerFunction)
        {
            bool exists;
            var key = assignerFunction.Id.HashU64;
            m_allFunctionsLock.EnterWriteLock();
            try
            {
                exists = m_allFunctions.ContainsKey(key);
                if(exists)
                {
                    m_allFunctions.Remove(key);
                }
            }
            finally
            {
                m_allFunctionsLock.ExitWriteLock();
            }

            if(!exists)
            {
                throw new InvalidOperationException("Attempt to remove a non-registered function from the assigner! " +
                                                    assignerFunction);
            }
        }


        /// <summary>
        /// The name only blocks later registrations. A function already registered under this name
        /// stays registered.
        /// </summary>
        public void DeprecateFunctionName(string name)
        {
            lock(m_deprecatedFunctionNames)
            {
                m_deprecatedFunctionNames.Add(name);
            }
        }

        /// <summary>
        /// Assign the function object given to the control object given.
        /// </summary>
        public void Assign(AssignableControl control, AssignableFunction function)
        {
            control.AssignFunction(function);
        }

        /// <summary>
        /// Assign the function given by name, regularity and index to the control given by name, regularity and index.
        /// </summary>
        public void AssignByName(ControlId controlId, string functionName, AssignerRegularity functionRegularity,
                                 int functionRegular, int functionIndex)
        {
            AssignById(controlId,
                      new FunctionId(functionName, functionRegularity, functionRegular, functionIndex));
        }

        public void AssignByName(AssignableControl control, string functionName, AssignerRegularity functionRegularity = AssignerRegularity.NotSet,
                                 int functionRegular = 0, int functionIndex = 0)
        {
            AssignById(control, new FunctionId(functionName, functionRegularity, functionRegular, functionIndex));
        }

        public void AssignByName(AssignableControl control, string functionName, AssignerRegularity functionRegularity,
                                 int functionRegular, int functionIndex, AssignerFunctionLocation functionLocation)
        {
            AssignById(control,
                      new NetworkFunctionId(functionName, functionRegularity, functionRegular, functionIndex,
                                            functionLocation));
        }

        public void AssignByName(string controlName, AssignerRegularity controlRegularity, int controlRegular,
                                 int controlIndex,
                                 FunctionId functionId)
        {
            AssignById(new ControlId(controlName, controlRegularity, controlRegular, controlIndex), functionId);
        }

        public void AssignByName(string controlName, AssignerRegularity controlRegularity, int controlRegular,
                                 int controlIndex, AssignableFunction function)
        {
            AssignById(new ControlId(controlName, controlRegularity, controlRegular, controlIndex), function);
        }

        public void AssignByName(string controlName, AssignerRegularity controlRegularity, int controlRegular,
                                 string functionName, AssignerRegularity functionRegularity, int functionRegular)
        {
            AssignById(new ControlId(controlName, controlRegularity, controlRegular, 0),
                      new FunctionId(functionName, functionRegularity, functionRegular, 0));
        }

        public void AssignByName(string controlName, AssignerRegularity controlRegularity, int controlRegular,
                                 int controlIndex, AssignerControlLocation controlLocation,
                                 string functionName, AssignerRegularity functionRegularity, int functionRegular,
                                 int functionIndex, AssignerFunctionLocation functionLocation)
        {
            AssignById(new NetworkControlId(controlName, controlRegularity, controlRegular, controlIndex, controlLocation),
                       new NetworkFunctionId(functionName, functionRegularity, functionRegular, functionIndex,
                                             functionLocation));
        }

        public void AssignById(ControlId controlId, FunctionId functionId)
        {
            AssignByIdOrByReference(controlId, functionId);
        }

        public void AssignById(AssignableControl control, FunctionId functionId)
        {
            AssignByIdOrByReference(control.Id, functionId, control);
        }

        public void AssignById(AssignableControl control, FunctionId functionId,
                               AssignerFunctionLocation functionLocation)
        {
            AssignById(control, new NetworkFunctionId(functionId, location: functionLocation));
        }

        public void AssignById(ControlId controlId, AssignableFunction function)
        {
            AssignByIdOrByReference(controlId, function.Id, assignableFunction: function);
        }

        protected virtual void AssignByIdOrByReference(ControlId controlId,
                                                      FunctionId functionId,
                                                      AssignableControl control = null,
                                                      AssignableFunction assignableFunction = null)
        
        {
            // Failures are logged and swallowed here unless the process is configured so that
            // unhandled exceptions terminate it.
            try
            {
                // A control passed in by the caller is used as given and is not looked up in the
                // registry.
                AssignableControl foundControl = control ?? FindControl(controlId);

                if(foundControl != null)
                {
                    AssignableFunction foundFunction = assignableFunction ?? FindFunction(functionId);

                    if(foundFunction != null)
                    {
                        Assign(foundControl, foundFunction);
                    }
                    else
                    {
                        // Only the control reference is queued here, not the control that was
                        // found. A deferred retry with a null control therefore looks the control
                        // up by id again.
                        DeferAssignmentMissingFunctionOrComplainIfStarted(controlId, functionId, control);
                    }
                }
                else
                {
                    DeferAssignmentMissingControlOrComplainIfStarted(controlId, functionId, assignableFunction);
                }
            }
            catch(Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                                  "AssignById FAILED assigning Function:[{0}] -> Control[{1}]", functionId, controlId);
                s_trace.TraceEvent(TraceEventType.Error, 0, "{0}", e);

                if(ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// startTime must be a Stopwatch.GetTimestamp value. Both counters use Interlocked so that
        /// concurrent assignments do not lose updates.
        /// </summary>
        protected void RecordAssignMetrics(long startTime)
        {
            var duration = Stopwatch.GetTimestamp() - startTime;
            Interlocked.Add(ref m_assignDuration, duration);
            Interlocked.Increment(ref m_assignCount);
        }

        protected AssignerControl FindControl(ControlId controlId)
        {
            m_allControlsLock.EnterReadLock();
            AssignerControl foundControl;
            try
            {
                m_allControls.TryGetValue(controlId.HashU64, out foundControl);
            }
            finally
            {
                m_allControlsLock.ExitReadLock();
            }

            return foundControl;
        }

        /// <summary>
        /// Subclasses decide where a function is looked for. A null return means it was not found,
        /// and the assignment is then deferred or logged.
        /// </summary>
        protected internal abstract AssignableFunction FindFunction(FunctionId functionId);
        /// <summary>
        /// As with the public FindFunction, except it only searches local functions.
        /// This is useful for when code already knows they are looking for a local function (functionLocation=ServerLocation.LocalServer).
        /// This avoids (potential) duplicate calls to remote parties when the FindFunction is called.
        /// Note: This method won't auto register the desired function with the remote party. If a function isn't found this call will
        /// return null. If the calling code wants the function anyway then it will have to call the remote Assigner directly.
        /// </summary>
        AssignableFunction IAssignerInternals.FindFunctionLocally(string functionName, AssignerRegularity functionRegularity, int functionRegular, int functionIndex)
        {
            // The hash is computed from the parts directly, so no FunctionId object is built. It
            // must match FunctionId.HashU64 for the same four values, or the lookup will miss.
            ulong key = FunctionId.GetHashCodeU64(functionName, functionRegularity, functionRegular, functionIndex);
            return FindFunctionLocally(key);
        }

        /// <summary>
        /// As with the public FindFunction, except it only searches local functions. A function found on the list
        /// with a different location than the one in the id will still be returned.
        /// This is useful for when code already knows they are looking for a local function (functionLocation=ServerLocation.LocalServer).
        /// This avoids (potential) duplicate calls to remote parties when the FindFunction is called.
        /// Note: This method won't auto register the desired function with the remote party. If a function isn't found this call will
        /// return null. If the calling code wants the function anyway then it will have to call the remote Assigner directly.
        /// </summary>
        AssignableFunction IAssignerInternals.FindFunctionLocally(FunctionId functionId)
        {
            return FindFunctionLocally(functionId.HashU64);
        }

        private AssignableFunction FindFunctionLocally(ulong functionHash)
        {
            m_allFunctionsLock.EnterReadLock();
            AssignableFunction foundFunction;
            try
            {
                m_allFunctions.TryGetValue(functionHash, out foundFunction);
            }
            finally
            {
                m_allFunctionsLock.ExitReadLock();
            }

            return foundFunction;
        }

        /// <summary>
        /// This reads the count without taking the lock, so the value can be momentarily stale
        /// while other threads are registering.
        /// </summary>
        int IAssignerInternals.GetControlDictionarySize()
        {
            return m_allControls.Count;
        }

        int IAssignerInternals.GetFunctionDictionarySize()
        {
            return m_allFunctions.Count;
        }

        private class DeferredAssignment
        {
            public DeferredAssignment(ControlId controlId,
             FunctionId functionId,
             AssignableControl control,
             AssignableFunction assignableFunction)
            {
                ControlId = controlId;
                FunctionId = functionId;
                Control = control;
                AssignableFunction = assignableFunction;
            }

            public ControlId ControlId { get; }
            public FunctionId FunctionId { get; }
            public AssignableControl Control { get; }
            public AssignableFunction AssignableFunction { get; }
        }

        private readonly object m_deferredAssignmentsLock = new object();
        /// <summary>
        /// A null list means initialisation has ended. After that, nothing more is deferred and
        /// missing items are logged instead.
        /// </summary>
        private List<DeferredAssignment> m_deferredAssignments = new List<DeferredAssignment>();

        private void DeferAssignmentMissingFunctionOrComplainIfStarted( ControlId controlId,
                                                                           FunctionId functionId, AssignableControl control )
        {
            lock(m_deferredAssignmentsLock)
            {
                // The null check and the add are made under the same lock that
                // MakeDeferredAssignments uses to swap the list out, so no entry can be added
                // after the list has been taken.
                if(m_deferredAssignments != null)
                {
                    m_deferredAssignments.Add(new DeferredAssignment(controlId, functionId, control,
                                                                     assignableFunction: null));
                    return;
                }
            }

            s_trace.TraceEvent(TraceEventType.Error, 0, "AssignById could not find function [{0}]", functionId);
        }

        private void DeferAssignmentMissingControlOrComplainIfStarted(ControlId controlId, FunctionId functionId,
                                                                         AssignableFunction assignableFunction = null)
        {
            lock(m_deferredAssignmentsLock)
            {
                if(m_deferredAssignments != null)
                {
                    m_deferredAssignments.Add(new DeferredAssignment(controlId, functionId, control: null, assignableFunction: assignableFunction));
                    return;
                }
            }

            s_trace.TraceEvent(TraceEventType.Error, 0, "AssignById could not find control [{0}]", controlId);
        }

        private void MakeDeferredAssignments()
        {
            List<DeferredAssignment> deferredAssignments;
            lock(m_deferredAssignmentsLock)
            {
                deferredAssignments = m_deferredAssignments;
                // The list is detached under the lock but replayed outside it. The replay calls
                // back into the defer methods, which now see null and log an error instead of
                // queueing again.
                m_deferredAssignments = null;
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, "Making deferred assignments...");

            foreach(var deferredAssignment in deferredAssignments)
            {
                // The level check avoids formatting both ids when verbose tracing is off.
                if(s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0,
                                      "Making deferred assignment: Function:[{0}] -> Control:[{1}]",
                                      deferredAssignment.FunctionId,
                                      deferredAssignment.ControlId);
                }

                // Any item that is still missing at this point is logged once and dropped. It is
                // not retried.
                AssignByIdOrByReference(deferredAssignment.ControlId, deferredAssignment.FunctionId,
                                       deferredAssignment.Control, deferredAssignment.AssignableFunction);
            }

            s_trace.TraceEvent(TraceEventType.Information, 0,
                              "Made {0} deferred assignments.", deferredAssignments.Count);
        }

        /// <summary>
        /// Get the command level for the assigner.
        /// </summary>
        public CmdLevel CmdLevel { get; private set; }

        private void AddDiagnostics()
        {
            CmdLevel = new CmdLevel("ASSigner", "Assigner diagnostics");

            CmdLevel.AddCmd(new Cmd("STats", "Show some interesting stats.", StatsCmd));
            CmdLevel.AddCmd(new ListLocalFunctionsCommand("LFuncs",
                                                                "[options] List LOCAL functions (case sensitive). Help for options.",
                                                                GetFuncs).Cmd);

            CmdLevel.AddCmd(new ListLocalControlsCommand("LCons",
                                                               "[options] List LOCAL controls (case sensitive). Help for options",
                                                               GetCons).Cmd);
            CmdLevel.AddCmd(new Cmd("FCHist", "Show function control histogram.", ShowFcHist));
            CmdLevel.AddCmd(new Cmd("LAtency", "Set the latency mode", LatencyModeCmd, new MandatoryArgument("latency mode", "Latency Mode")));
            CmdLevel.AddCmd(new MakeAssignmentCommand().Cmd);
            CmdLevel.AddCmd(new Cmd("MESSage", "<message> Send a message using the Assigner's status event",
                                    MessCmd));

            CmdLevel.AddCmd(new Cmd("Touch", "[-e exclude last] Cause the next function actioned to output its details",
                                    TouchCmd, new SwitchArgument('e', "excludeLast", "Exclude the last function shown from being shown again")));

            CmdLevel.AddCmd(new Cmd("FIDStats", "Show FunctionId cache stats.", FunctionId.ShowCacheStats));
            CmdLevel.AddCmd(new Cmd("NFIDStats", "Show NetworkFunctionId cache stats.", NetworkFunctionId.ShowCacheStats));

            CmdLevel.AddCmd(new Cmd("ShowTOuched", "Show the (local) assigner functions which are touched", ShowTouchedCmd));

            Singleton<Interp>.Instance.AddCmd(CmdLevel);
        }

        private void ShowTouchedCmd()
        {
            Console.WriteLine("Listing all touched functions and the surfaces touching them:");

            // The dictionary is enumerated without m_allFunctionsLock, so a function registered at
            // the same time can make the enumeration throw.
            foreach(var keyAndValue in m_allFunctions)
            {
                var touchedBy = (keyAndValue.Value as AssignerFunction)?.TouchedBy();

                if(touchedBy != null)
                {
                    HashSet<SurfaceId> touched = new HashSet<SurfaceId>();
                    foreach(var u16 in touchedBy)
                    {
                        // Each 16-bit value reported by TouchedBy is cast to a SurfaceId.
                        // Collecting them in a HashSet removes duplicates.
                        touched.Add((SurfaceId)u16);
                    }

                    Console.WriteLine("Function {0} touched by {1}", keyAndValue, touched.ToAllString());
                }
            }
        }

        private void TouchCmd(UserArgumentValues args)
        {
            if(args.ArgumentIsPresent("excludeLast"))
            {
                AssignableFunction.ExcludeLastShownFromTouchTerminalCommand();
            }

            AssignableFunction.Touch = true;
        }

        private void MessCmd()
        {
            var message = Singleton<Interp>.Instance.RestOfLine();
            Console.WriteLine("Sending message \"{0}\"", message);

            ReportStatus(new MsgEventArgs(message, MsgAssignerArgs.StatusMessageDuration.StatusSticky));
        }

        protected virtual void StatsCmd()
        {
            Console.WriteLine("Assigner stats:");

            if(m_latencyManager != null)
            {
                m_latencyManager.Show("  ");
            }
            else
            {
                Console.WriteLine("  No latency manager installed...");
            }

            Console.WriteLine("  Number of controls [{0}]", m_allControls.Count);
            Console.WriteLine("  Number of functions [{0}]", m_allFunctions.Count);
            Console.WriteLine("  Number of calls to assign by name [{0}]", m_assignCount);
            // When no assignments have been counted, m_assignCount is zero and this average
            // divides by zero.
            Console.WriteLine("  Average time taken for assign by name [{0}ms]",
                             StopwatchHelperFunctions.TimestampTicksToMilliseconds(m_assignDuration)/m_assignCount);
            Console.WriteLine("  Total time according to stopwatch [{0}ms]",
                             StopwatchHelperFunctions.TimestampTicksToMilliseconds(m_assignDuration));
        }

        private AssignableFunction[] GetFuncs(
            Filter<AssignableFunction> filter)
        {
            // This locks the dictionary object itself rather than m_allFunctionsLock, so it does
            // not exclude writers that take the reader-writer lock.
            lock(m_allFunctions)
            {
                IEnumerable<AssignableFunction> results = m_allFunctions.Values.AsEnumerable<AssignableFunction>();                
                // A null filter lists everything. The result is copied into an array while the
                // lock is held.
                return filter == null ? results.ToArray() : filter.Invoke(results).ToArray();
            }
        }

        private AssignableControl[] GetCons(
            Filter<AssignableControl> filter)
        {
            lock(m_allControls)
            {
                IEnumerable<AssignableControl> results = m_allControls.Values.AsEnumerable<AssignableControl>();                
                return filter == null ? results.ToArray() : filter.Invoke(results).ToArray();
            }
        }

        private void ShowFcHist()
        {
            // Functions with 31 or more controls are counted together in the last bucket. For
            // example, functions with 31 and with 40 controls both add to histogram[31].
            var maxNumControls = 31;
            int[] histogram = new int[maxNumControls + 1];
            lock(m_allFunctions)
            {
                foreach(var function in m_allFunctions.Values)
                {
                    var histIndex = Math.Min(function.NumControls, maxNumControls);
                    histogram[histIndex]++;
                }
            }

            Console.WriteLine("Num controls per function histogram:");
            for(int i = 0; i < histogram.Length; ++i)
            {
                Console.WriteLine("{0} {1}", i, histogram[i]);
            }
        }

        private void LatencyModeCmd(UserArgumentValues args)
        {
            // The parsed mode is read before the null check, so the argument is parsed even when
            // no latency manager is installed.
            args.GetEnumValueForArgument("latency mode", out AssignerLatencyMode latencyMode);
            if(m_latencyManager != null)
            {
                m_latencyManager.SetAssignerLatencyMode(latencyMode);
                Console.WriteLine("Assigner Latency Mode Set:");
                m_latencyManager.Show("  ");
            }
            else
            {
                Console.WriteLine("No latency manager installed for this Assigner.");
            }
        }

        internal void LowLatency(string requester)
        {
            m_latencyManager?.LowLatency(requester);
        }

        void IAssignerInternals.SetAssignerLatencyMode(AssignerLatencyMode latencyMode)
        {
            m_latencyManager?.SetAssignerLatencyMode(latencyMode);
        }

        AssignerLatencyMode IAssignerInternals.GetAssignerLatencyMode()
        {
            // When no latency manager is installed, this reports Normal.
            return m_latencyManager?.GetAssignerLatencyMode() ?? AssignerLatencyMode.Normal;
        }
    } //Assigner
} //PRIRORA.AssignerLib
