using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// A class to represent a Control on an Assigner.
    /// The user should define a class derived from this
    /// class to directly do whatever they wish in the
    /// Display method
    /// </summary>
    public abstract class AssignerControl : AssignableControl
    {
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AssignerControl");
        /// <summary>
        /// Copied into each control at construction. Changing it later does not affect controls
        /// that already exist.
        /// </summary>
        static IUserMessageDisplay s_defaultDefaultMessageDisplay;

        private IUserMessageDisplay m_defaultMessageDisplay;
        private Dictionary<Type, IUserMessageDisplay> m_specificMessageDisplays;

        protected AssignerControl(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index = 0)
            : this(new ControlId(name, regularity, regular, index))
        { }
        protected AssignerControl(ControlId controlId)
            : base(controlId)
        {
            // Registers with the global assigner during base construction, before any derived
            // constructor body has run.
            Assigner.TheAssigner.RegisterControl(this);
            // A null here leaves the control showing no messages until a default display is set.
            m_defaultMessageDisplay = s_defaultDefaultMessageDisplay;
        }

        protected override void DoTimedDisplay(ValueEventArgs e)
        {
            long start = Stopwatch.GetTimestamp();
            Display(e);
            if (s_trace.Switch.ShouldTrace(TraceEventType.Warning))
            {
                float ms = StopwatchHelperFunctions.TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - start);
                // Warns when one Display call takes longer than 20 ms. The timing is skipped
                // entirely when warnings are not traced.
                if (ms > 20)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "{0} took {1} to execute Display. TOO LONG!", this, ms);
                }
            }
        }

        protected override void DoTimedPrepare(PrepareEventArgs e)
        {
            long start = Stopwatch.GetTimestamp();
            Prepare(e);
            if (s_trace.Switch.ShouldTrace(TraceEventType.Warning))
            {
                float ms = StopwatchHelperFunctions.TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - start);
                // The same 20 ms limit applies to Prepare.
                if (ms > 20)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "{0} took {1} to execute Prepare. TOO LONG!", this, ms);
                }
            }
        }

        /// <summary>
        /// Deassigns before deregistering, so the function no longer pushes updates to an
        /// unregistered control.
        /// </summary>
        public void PrepareForDestroy()
        {
            DeassignFunction();
            Assigner.TheAssigner.DeregisterControl(this);
        }

        public override void DisplayMessage(MsgEventArgs m)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "I want to display message \"{0}\"", m.Message);

            IUserMessageDisplay messageDisplay;
            // Lookup uses the exact runtime type of the message. A subclass of a mapped type falls
            // back to the default display.
            if (m_specificMessageDisplays != null && m_specificMessageDisplays.TryGetValue(m.GetType(), out messageDisplay))
            {
                // There is a specific display for this type of message - use it
                messageDisplay.DisplayUserMessage(m);
                return;
            }

            if (m_defaultMessageDisplay != null)
            {
                // There is a default display - use it
                m_defaultMessageDisplay.DisplayUserMessage(m);
            }
            // else there is no default display so don't display anything
        }

        public override void AllDisplayMessage(MsgEventArgs m)
        {
            // This implementation only shows the message on this control itself.
            DisplayMessage(m);
        }

        /// <summary>
        /// Used to set the default message display for this 
        /// control or all control that inherit from this class
        /// </summary>
        /// <param name="display"></param>
        public void SetDefaultMessageDisplay(IUserMessageDisplay display)
        {
            // Null turns off default message display for this control.
            m_defaultMessageDisplay = display;
        }

        /// <summary>
        /// This is a static method that is used to set the default
        /// message display for AssignerControl and all sub-classes of it
        /// </summary>
        /// <param name="display"></param>
        public static void SetDefaultDefaultMessageDisplay(IUserMessageDisplay display)
        {
            s_defaultDefaultMessageDisplay = display;
        }
        
        /// <summary>
        /// Use this to map messages of a specific type to a specific message display
        /// </summary>
        /// <param name="messageType">Type of message to display</param>
        /// <param name="disp">Display method for this class of message</param>
        public void AddSpecificMessageDisplay(Type messageType, IUserMessageDisplay disp)
        {
            if (m_specificMessageDisplays == null)
            {
                m_specificMessageDisplays = new Dictionary<Type, IUserMessageDisplay>();
            }
            // Adding the same message type twice throws ArgumentException.
            m_specificMessageDisplays.Add(messageType, disp);
        }

        /// <summary>
        /// Displays details of the control
        /// </summary>
        /// <param name="preamble"></param>
        public override void Show(string preamble)
        {
            base.Show(preamble);
            Console.WriteLine("{0}Default message display: {1}", preamble, m_defaultMessageDisplay);
            if (m_specificMessageDisplays == null)
            {
                Console.WriteLine("{0}No specific message displays.", preamble);
            }
            else
            {
                Console.WriteLine("{0}Specific message displays:", preamble);
                foreach (KeyValuePair<Type,IUserMessageDisplay> kvp in m_specificMessageDisplays)
                {
                    Console.WriteLine("{0}  {1}: {2}", preamble, kvp.Key, kvp.Value);
                }
            }
        }
    }
}
