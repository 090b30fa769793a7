namespace PRIRORA.AssignerLib
{
    using Severity;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using NetworkTypes;
    using System.Linq;
    using UtilsLib;

    /// <summary>
    /// The extension of AssignableFunction for eventual implementation of Scc functions.
    /// </summary>
    public abstract class AssignerFunction : AssignableFunction
    {
        /// <summary>
        /// Matches the values SetValidity(true) uses: ArbitraryNumber input and Positive output.
        /// </summary>
        protected const InputValidity DefaultInputValidity = InputValidity.ArbitraryNumber;
        protected const OutputValidity DefaultOutputValidity = OutputValidity.Positive;

        /// <summary>
        /// Input is passed to the function only while this is ArbitraryNumber, and touch input
        /// always passes.
        /// </summary>
        private InputValidity m_inputValid;
        private OutputValidity m_outputValid;

        private readonly DisplayAs m_displayAs;
        private LedColourType m_baseColour;
        private DisplayUnits m_displayUnits;
        private string[] m_legends;
        /// <summary>
        /// Holds the ids of surfaces touching the function; null means no surface does. Guarded by
        /// s_touchLock.
        /// </summary>
        private HashSet<short> m_touched;

        protected InputValidity InputValid
        {
            get { return m_inputValid; }
        }

        protected OutputValidity OutputValid
        {
            get { return m_outputValid; }
        }

        protected LedColourType BaseColour
        {
            get { return m_baseColour; }
        }

        /// <summary>
        /// A single static lock used for every function's touched set.
        /// </summary>
        private static readonly object s_touchLock = new object();
        private readonly static SeverityTraceSource s_trace = new SeverityTraceSource("AssignerFunction");

        protected AssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
                                 DisplayAs displayAs,
                                 ValueEventArgs initialValue = null,
                                 InputValidity inputValid = DefaultInputValidity,
                                 OutputValidity outputValid = DefaultOutputValidity,
                                 DisplayUnits displayUnits = DisplayUnits.Native,
                                 LedColourType baseColour = LedColourType.Off,
                                 bool addFunction = true)
            : this(new FunctionId(name, regularity, regular, index), displayAs, initialValue, inputValid, outputValid, displayUnits, baseColour,
                   addFunction)
        {
        }

        /// <summary>
        /// With addFunction true, the function registers itself with the Assigner before any
        /// subclass constructor body has run.
        /// </summary>
        protected AssignerFunction(FunctionId functionId,
                                 DisplayAs displayAs,
                                 ValueEventArgs initialValue = null,
                                 InputValidity inputValid = DefaultInputValidity,
                                 OutputValidity outputValid = DefaultOutputValidity,
                                 DisplayUnits displayUnits = DisplayUnits.Native,
                                 LedColourType baseColour = LedColourType.Off,
                                 bool addFunction = true)
            :base(functionId, initialValue)
        {
            m_displayAs = displayAs;
            m_inputValid = inputValid;
            m_outputValid = outputValid;
            m_displayUnits = displayUnits;
            m_baseColour = baseColour;

            if (addFunction)
            {
                ((IAssignerInternals)Assigner.TheAssigner).RegisterFunction(this);
            }
        }

        /// <summary>
        /// Show all available diagnostic information.
        /// </summary>
        /// <param name="preamble">A prefix for each displayed line of information.</param>
        public override void Show(string preamble)
        {
            // Base details are printed first, then this class's fields.
            base.Show(preamble);
            Console.WriteLine("{0}Input valid: {1}", preamble, m_inputValid);
            Console.WriteLine("{0}Output valid: {1}", preamble, m_outputValid);
            Console.WriteLine("{0}Display as: {1}", preamble, m_displayAs);
            Console.WriteLine("{0}Base colour: {1}", preamble, m_baseColour);
            Console.WriteLine("{0}Display units: {1}", preamble, m_displayUnits);
            if (m_legends != null) {
                Console.WriteLine("{0}Legends: [{1}]", preamble, m_legends.AsString(false, true));
            } else {
                Console.WriteLine("{0}No legends.", preamble);
            }
            if (m_touched != null) {
                Console.WriteLine("{0}Touched by: [{1}]", preamble, PrepareEventArgs.TouchedByDiagString(m_touched));
            } else {
                Console.WriteLine("{0}Not touched.", preamble);
            }
        }

        /// <summary>
        /// Called after the new input validity is stored, and after controls are prepared again if
        /// that was asked for.
        /// </summary>
        protected virtual void OnInputValidityChanged(InputValidity newInputValidity) { }

        #region Legends

        /// <summary>
        /// Adds a new legend to the list of legends to be displayed.
        /// </summary>
        /// <param name="legend">The legend to be added to the list.</param>
        public void AddLegend(string legend)
        {
            // AddLegend and AddLegends do not prepare again; new legends reach controls only at
            // the next collation.
            if (m_legends == null)
            {
                m_legends = new[] { legend };
            }
            else
            {
                // Builds a new array rather than editing the old one, so a PrepareData already
                // holding the old array is unchanged.
                var list = new List<string>(m_legends) { legend };
                m_legends = list.ToArray();
            }
        }

        /// <summary>
        /// Adds a new list of legends to the list of legends to be displayed.
        /// </summary>
        /// <param name="legends">The list of legends to be added to the current list.</param>
        public void AddLegends(string[] legends)
        {
            if (m_legends == null)
            {
                // Stores the caller's array as it is, not a copy, so later changes the caller
                // makes to it are seen.
                m_legends = legends;
            }
            else
            {
                // Concat with a null argument throws ArgumentNullException.
                m_legends = m_legends.Concat(legends).ToArray();
            }
        }

        /// <summary>
        /// Replaces any legends with the list provided.
        /// </summary>
        /// <param name="newLegends"></param>
        public void ReplaceLegends(string[] newLegends, bool prepareAgain=true)
        {
            // A null array removes all legends.
            m_legends = newLegends;
            if (prepareAgain) {
                PrepareAgain();
            }
        }
        #endregion

        /// <summary>
        /// Sets the input validity for the function.
        /// </summary>
        /// <param name="validity">The new validity to set.</param>
        public virtual bool SetInputValidity(InputValidity validity, bool prepareAgain=true)
        {
            var valueChanged = false;
            // Setting the same value again is a no-op and returns false, with no prepare and no
            // callback.
            if (validity != m_inputValid)
            {
                m_inputValid = validity;
                if (prepareAgain) {
                    PrepareAgain();
                }
                valueChanged = true;
                OnInputValidityChanged(m_inputValid);
            }
            return valueChanged;
        }

        /// <summary>
        /// Sets the output validity for the function.
        /// </summary>
        /// <param name="validity">The new validity to set.</param>
        public virtual bool SetOutputValidity(OutputValidity validity, bool prepareAgain=true)
        {
            var valueChanged = false;
            // Returns true only on a real change, so callers can batch several changes into one
            // PrepareAgain.
            if (validity != m_outputValid)
            {
                m_outputValid = validity;
                if (prepareAgain) {
                    PrepareAgain();
                }
                valueChanged = true;
            }
            return valueChanged;
        }

        public void SetDisplayUnits(DisplayUnits displayUnits, bool prepareAgain=true)
        {
            // Only an actual change leads to a prepare.
            if (displayUnits != m_displayUnits)
            {
                m_displayUnits = displayUnits;
                if (prepareAgain) {
                    PrepareAgain();
                }
            }
        }

        public void SetBaseColour(LedColourType baseColour, bool prepareAgain=true)
        {
            if (baseColour != m_baseColour)
            {
                 m_baseColour = baseColour;
                if (prepareAgain) {
                    PrepareAgain();
                }
            }
        }

        /// <summary>
        /// Creates a PrepareEventArgs for the Function. To be used by sub classes.
        /// </summary>
        protected override void CollatePrepareData()
        {
            // The same object is updated in place, and controls only ever receive clones of it.
            if (PrepareData == null) {
                PrepareData = new PrepareEventArgs();
            }
            PrepareData.InputValid = m_inputValid;
            PrepareData.OutputValid = m_outputValid;
            PrepareData.DisplayAs = m_displayAs;
            PrepareData.DisplayUnits = m_displayUnits;
            PrepareData.Legends = m_legends;
            PrepareData.BaseColour = m_baseColour;
            lock (s_touchLock) {
                // The touched set is copied under the lock so that controls never share the live
                // set.
                PrepareData.TouchedBy = m_touched != null ? new HashSet<short>(m_touched) : null;
            }
        }

        protected override void CheckPrepare()
        {
            // A zero value means this base collation did not run; subclasses must call it.
            if (PrepareData.InputValid == default(InputValidity) || PrepareData.OutputValid == default(OutputValidity)) {
                throw new InvalidOperationException("Prepare data has not been correctly collated! Has a derived class's " +
                    "CollatePrepareData not called the base class CollatePrepareData?");
            }
        }

        private void CallPrepareAgain(PrepareDisplayAction displayAction)
        {
            // Before the first control has been prepared, changes are only stored; the first
            // AddControlToControlListAndUpdate collates them.
            if (PrepareData != null) {
                CollatePrepareData();
                CheckPrepare();
                // Each control gets a clone of the new PrepareData and, if asked,
                // LastDisplayedValue.
                PrepareAllControls(displayAction);
            }
        }

        /// <summary>
        /// Called immediately after creating the function, or whenever the validity, display units,
        /// display type or other init values are altered to recreate PreparedData and pass it to the control
        /// </summary>
        public void PrepareAgain()
        {
            CallPrepareAgain(PrepareDisplayAction.CallDisplay);
        }

        /// <summary>
        /// Prepares the controls again without sending LastDisplayedValue.
        /// </summary>
        public void PrepareAgainNoDisplay()
        {
            CallPrepareAgain(PrepareDisplayAction.DontCallDisplay);
        }

        // Process a touch state change.  Returns true iff the state changed.
        private bool ProcessTouch(ValueEventArgs touchArgs)
        {
            bool touchChanged = false;
            var touch = touchArgs as TouchValueEventArgs;
            // Anything other than touch args is logged as an error and reported as no change.
            if (touch != null)
            {
                if (touch.TouchValue == TouchEventType.Touched)
                {
                    lock (s_touchLock)
                    {
                        if (m_touched == null)
                        {
                            m_touched = new HashSet<short>();
                        }
                        // HashSet.Add returns false if this surface was already recorded, so
                        // repeated touches cause no prepare.
                        touchChanged = m_touched.Add(touch.SurfaceId);
                    }
                }
                else if (touch.TouchValue == TouchEventType.NotTouched)
                {
                    lock (s_touchLock)
                    {
                        if (m_touched != null)
                        {
                            touchChanged = m_touched.Remove(touch.SurfaceId);
                            // Setting the set to null once empty keeps Touched equal to "at least
                            // one surface".
                            if (m_touched.Count == 0)
                            {
                                m_touched = null;
                            }
                        }
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "AssignerFunction: Unknown touch value {0}", touch.TouchValue);
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "AssignerFunction: Failed to process touch.");
            }

            return touchChanged;
        }

        /// <summary>
        /// Function *may* only be touched by surfaces, so returns whether it is touched or not.
        /// </summary>
        public bool Touched { get { return m_touched != null; } }

        /// <summary>
        /// The SurfaceId is cast to short to match the ids stored from touch events.
        /// </summary>
        public bool TouchedBy(SurfaceId surfaceId) { lock (s_touchLock) { return m_touched != null && m_touched.Contains((short)surfaceId); } }

        /// <summary>
        /// Returns a copy, or null when untouched, so callers never hold the live set.
        /// </summary>
        public HashSet<short> TouchedBy() { lock (s_touchLock) { return m_touched != null ? new HashSet<short>(m_touched) : null; } }

        /// <summary>
        /// Touched state (which is part of PrepareData) can be set directly either locally or remotely (via
        /// Prepare or PrepareIfChanged.  These calls can, in pass, call ResetTouch() to locally reset the touch state.
        /// </summary>
        /// <remarks>
        /// ResetTouch() is public so it can be used remotely; it is static because there is no other checking
        /// that the function or control can do at that point.
        /// </remarks>
        public static void ResetTouch(PrepareEventArgs prepareData) { prepareData.TouchedBy = null; }

        #region Input handling and queuing

        internal override void InputIfValid(AssignableControl control, ValueEventArgs e)
        {
            // Check if input is valid for the function, if not just return
            // Alwyas pass touch through
            bool isTouch = e is TouchValueEventArgs;
            // Any non-touch input is dropped without notice while input validity is anything but
            // ArbitraryNumber.
            if (m_inputValid == InputValidity.ArbitraryNumber || isTouch)
            {
                var start = Stopwatch.GetTimestamp();

                // Process touch
                if (isTouch)
                {
                    // Touch is recorded first, so controls get the new TouchedBy before the value
                    // is passed to Input.
                    if (ProcessTouch(e))
                    {
                        CallPrepareAgain(PrepareDisplayAction.CallDisplay);     // If something changed, send it to all subscribed controls.
                    }
                }
                
                // Otherwise, do the processing required for this function.
                base.InputIfValid(control, e);

                // Time taken includes any prepare of all controls; when input is queued, Input
                // itself runs later and is not counted.
                float elapsed = StopwatchHelperFunctions.TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - start);
                // Over 20 ms logs a warning; nothing else happens.
                if (elapsed > 20) {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "{0} took {1} to execute Input. TOO LONG!", this, elapsed);
                }
            }
        }

        #endregion
    }
}
