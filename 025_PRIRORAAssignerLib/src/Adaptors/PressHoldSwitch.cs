/*
 * Turns a switch function into one whose press reaches the original function only after the key
 * has been held, with options to make a short press switch it off or on instead. The constructor
 * builds a control, assigned by id to the original function, and a new hold function that shares
 * the original's regularity, regular and index. Presses on the hold function go through
 * PressHoldSwitchFunction.Input, which forwards, converts or delays them, then sends them to the
 * control. The control receives the original function's display values and prepare data, stores
 * the last LED value in the adaptor and forwards displays to the hold function. Delayed presses
 * are sent from a one-shot timer callback, and disposing the adaptor disposes the hold function
 * and its timer.
 */
using System;
using System.Reflection;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib.Adaptors {
    public class PressHoldSwitch : IDisposable {
        private readonly PressHoldSwitchControl m_switchControl;
        private readonly PressHoldSwitchFunction m_holdSwitchFunction;
        /// <summary>
        /// When set, a press while the original function's last display is not Off sends Off at
        /// once instead of waiting for the hold. This is checked before m_shortPressOn, so with
        /// both options set an on function is switched off and an off one is switched on.
        /// </summary>
        private readonly bool m_shortPressOff;
        private readonly bool m_shortPressOn;
        /// <summary>
        /// True only when the caller supplied no legends; in that case Prepare lets the original
        /// function's legends pass on to the hold function.
        /// </summary>
        private readonly bool m_passLegendsThrough;

        /// <summary>
        /// Last display value from the original function, set only by ControlDisplayValueChanged.
        /// It stays null until the first Display, and while it is null neither short-press option
        /// applies, so every press takes the hold path.
        /// </summary>
        private LedValueEventArgs m_lastLedValue = null!;

        public bool PassLegendsThrough => m_passLegendsThrough;

        public AssignerFunction HoldAssignerFunction => m_holdSwitchFunction;

        /// <summary>
        /// Convenience overload that builds a plain FunctionId from the four parts.
        /// </summary>
        public PressHoldSwitch( string originalFunctionName, AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex, string holdSwitchFunctionName,
                                bool shortPressOff = false,
                                bool shortPressOn = false,
                                string[] holdSwitchFunctionLegends = null, int? msHoldDuration = null ) :
            this( new FunctionId( originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex), holdSwitchFunctionName, shortPressOff, shortPressOn,
                  holdSwitchFunctionLegends, msHoldDuration ) {
        }

        /// <summary>
        /// Same as above, but identifies the original function with a NetworkFunctionId that also
        /// carries its location.
        /// </summary>
        public PressHoldSwitch( string originalFunctionName, AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex,
                                AssignerFunctionLocation originalFunctionLocation,
                                string holdSwitchFunctionName, bool shortPressOff = false,
                                bool shortPressOn = false,
                                string[] holdSwitchFunctionLegends = null, int? msHoldDuration = null ) :
            this( new NetworkFunctionId( originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex, originalFunctionLocation ), holdSwitchFunctionName, shortPressOff, shortPressOn,
                  holdSwitchFunctionLegends, msHoldDuration ) {
        }

        /// <summary>
        /// Both the control and the hold function are created before AssignById, because Display
        /// and Prepare on the control read the adaptor's hold function field.
        /// </summary>
        public PressHoldSwitch( FunctionId originalFunctionId, string holdSwitchFunctionName, bool shortPressOff = false, bool shortPressOn = false, string[] holdSwitchFunctionLegends = null,
                              int? msHoldDuration = null ) {
            m_shortPressOff = shortPressOff;
            m_shortPressOn = shortPressOn;

            m_passLegendsThrough = holdSwitchFunctionLegends == null;
            // Without caller legends, the hold function is created with the placeholder in
            // s_defaultLegends.
            string[] legends = holdSwitchFunctionLegends ?? s_defaultLegends;

            //define the control we'll be calling with the virtual function's values, if we redefine the original function
            var controlName = holdSwitchFunctionName + ".PressHoldSwitchControl";
            m_switchControl = new PressHoldSwitchControl( controlName,
                                                          originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index,
                                                          this );

            //create the "virtual" function that our control can manipulate, before we change the original function
            m_holdSwitchFunction = new PressHoldSwitchFunction( functionName: holdSwitchFunctionName, regularity: originalFunctionId.Regularity,
                                                                regular: originalFunctionId.Regular, index: originalFunctionId.Index,
                                                                adaptor: this, legends: legends, msHoldDuration: msHoldDuration );

            //assign our Control to the og function
            Assigner.TheAssigner.AssignById( m_switchControl, originalFunctionId );
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PressHoldSwitch");
        private static readonly string[] s_defaultLegends = {"----"};

        /// <summary>
        /// Stands in for a user control on the original function: it receives that function's
        /// display and prepare events, and its Send pushes switch values into it.
        /// </summary>
        private class PressHoldSwitchControl : AssignerControl {
            private readonly PressHoldSwitch m_adaptor;

            public PressHoldSwitchControl( string name, AssignerRegularity regularity, int regular, int index, PressHoldSwitch adaptor ) :
                base( name, regularity, regular, index ) {
                m_adaptor = adaptor;
            }

            /// <summary>
            /// Only LedValueEventArgs are used; any other type is logged as an error and dropped,
            /// leaving m_lastLedValue unchanged.
            /// </summary>
            public override void Display(ValueEventArgs e) {
                if (e is LedValueEventArgs args)
                    m_adaptor.ControlDisplayValueChanged( args );
                else
                    s_trace.TraceEvent( System.Diagnostics.TraceEventType.Error, 0,
                                        "PressHoldSwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})",
                                        e.GetType(), typeof( LedValueEventArgs ));
            }

            /// <summary>
            /// Forwards the original function's prepare data to the hold function, passing legends
            /// only when the caller gave none.
            /// </summary>
            public override void Prepare( PrepareEventArgs e ) {
                HelperFunctions.PassOnPrepareData( e, m_adaptor.m_holdSwitchFunction, m_adaptor.PassLegendsThrough, true, true, true ); //leds tell underlying button what to do with its leds
            }
        }

        //implementation of the function for this adaptor: it redirects its input to the control of the original function, delaying a press until it has been held long enough
        private class PressHoldSwitchFunction : AssignerFunction, IDisposable {
            private const int DefaultHoldPressDuration = 500; //msec - how long after a press before we register a hold

            private readonly PressHoldSwitch m_adaptor;
            private readonly Timer m_timer;
            /// <summary>
            /// Tick count of the last PrePressed, or null when none has arrived since the last
            /// Unpressed; it measures how long the key was already down when Pressed arrives.
            /// </summary>
            private int? m_prePressTickCount;
            /// <summary>
            /// Surface id of the press waiting on the timer, read by the timer callback on another
            /// thread to build the delayed Pressed.
            /// </summary>
            private short m_pendingHoldOriginatingSurfaceId;
            private readonly int m_msHoldPressDuration;

            public PressHoldSwitchFunction( string functionName, AssignerRegularity regularity, int regular, int index, PressHoldSwitch adaptor,
                                            string[] legends, int? msHoldDuration ) :
                base( name: functionName, regularity: regularity, regular: regular,
                      index: index, displayAs: DisplayAs.SingleColourSwitch, initialValue: null,
                      inputValid: InputValidity.Valid, outputValid: OutputValidity.Valid ) {
                m_adaptor = adaptor;
                // With no msHoldDuration the default applies, so a press counted from PrePressed
                // must last 500 ms before Pressed is sent.
                m_msHoldPressDuration = msHoldDuration ?? DefaultHoldPressDuration;
                // Created with no due time, so the timer stays idle until Input arms it with
                // Change. It fires once per arming because the period is always Timeout.Infinite.
                m_timer = new Timer( SwitchHeldTimerCallback );
                AddLegends( legends );
            }

            protected internal override void Input( ValueEventArgs e ) {
                if ( !( e is SwitchValueEventArgs switchValueEventArgs ) ) {
                    s_trace.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "PressHoldSwitch.Function.Input() called, but value isn't SwitchValueEventArgs" );
                    return;
                }
                s_trace.TraceEvent( System.Diagnostics.TraceEventType.Verbose, 0, "Adaptor function received input {0}", switchValueEventArgs.SwitchValue );
                switch(switchValueEventArgs.SwitchValue) {
                    // PrePressed starts the hold clock and is passed on unchanged.
                    case SwitchEventType.PrePressed:
                        m_prePressTickCount = Environment.TickCount;
                        SendToControl( switchValueEventArgs );
                        break;
                    case SwitchEventType.Pressed:
                        // Milliseconds since PrePressed, or 0 if no PrePressed came, in which case
                        // the whole hold duration must still pass.
                        uint timeHeld = (uint) (m_prePressTickCount != null ? Environment.TickCount - m_prePressTickCount.Value : 0);

                        // The short-press options act at once and skip the hold timing. They need
                        // a known display value, so before the first Display they never fire.
                        if( m_adaptor.m_shortPressOff && (m_adaptor.m_lastLedValue != null && m_adaptor.m_lastLedValue.LedStatus != LedStatus.Off) ) {
                            SendToControl( new SwitchValueEventArgs( SwitchEventType.Off, switchValueEventArgs.SurfaceId ) );
                        }
                        else if( m_adaptor.m_shortPressOn && (m_adaptor.m_lastLedValue != null && m_adaptor.m_lastLedValue.LedStatus == LedStatus.Off) ) {
                            SendToControl( new SwitchValueEventArgs( SwitchEventType.On, switchValueEventArgs.SurfaceId ) );
                        }
                        else if( timeHeld > m_msHoldPressDuration ) {
                            SendToControl( switchValueEventArgs );
                        }
                        else {
                            // Otherwise the press waits for the remainder. With a 500 ms duration
                            // and Pressed arriving 120 ms after PrePressed, timeHeld is 120 and
                            // the timer fires in 380 ms, sending Pressed about 500 ms after the
                            // key went down. Math.Max keeps the due time at 0 or more.
                            m_pendingHoldOriginatingSurfaceId = switchValueEventArgs.SurfaceId; //so we can call control if timer expires
                            m_timer.Change( Math.Max( m_msHoldPressDuration - timeHeld, 0 ), Timeout.Infinite );
                        }
                        break;
                    case SwitchEventType.Unpressed:
                        // A release disarms any pending timer, so releasing before the hold time
                        // ends means the control sees PrePressed and Unpressed but never Pressed.
                        // The release itself is always passed on.
                        m_timer.Change( Timeout.Infinite, Timeout.Infinite );
                        m_prePressTickCount = null; //adaptor user can't see this state change, so don't save it
                        SendToControl( switchValueEventArgs );
                        break;
                    // Any other switch value bypasses the hold logic and goes straight through.
                    default:
                        SendToControl( switchValueEventArgs );
                        break;
                }
            }

            /// <summary>
            /// Runs on a timer thread, not on the caller of Input. It rebuilds Pressed from the
            /// stored surface id because the original event is not kept.
            /// </summary>
            private void SwitchHeldTimerCallback( object o ) {
                try {
                    ThreadManager.AddAndSetDebugName( "SwitchHeldTimerCallback" );
                    var switchValueEventArgs = new SwitchValueEventArgs(SwitchEventType.Pressed, surfaceId: m_pendingHoldOriginatingSurfaceId);
                    //Invoke control function using the value passed to the Function, which doesn't call the control function if values are the same as it remembers the last one we sent
                    SendToControl( switchValueEventArgs );
                }
                catch ( Exception e ) {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SwitchHeldTimerCallback: Failed with {0}", e);
                    // Exceptions are logged and rethrown only when this process-wide setting asks
                    // for it; otherwise the timer thread carries on.
                    if( ProcessUtil.UnhandledExceptionsTerminateProcess )
                        throw;
                }
                finally {
                    // Paired with AddAndSetDebugName so the debug name is cleared on every exit
                    // path.
                    ThreadManager.ClearDebugName();
                }
            }

            /// <summary>
            /// Shared by Input and the timer callback, so calls can arrive from either thread.
            /// </summary>
            private void SendToControl(SwitchValueEventArgs switchValueEventArgs) {
                //Invoke control function using the value passed to the Function, which doesn't call the control function if values are the same as it remembers the last one we sent
                s_trace.TraceEvent( System.Diagnostics.TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", switchValueEventArgs.SwitchValue );
                m_adaptor.m_switchControl.Send( switchValueEventArgs );
            }

            /// <summary>
            /// Only the timer is released, and only when the argument is true.
            /// </summary>
            protected virtual void Dispose( bool canDisposeManagedResources )
            {
                if (canDisposeManagedResources)
                    m_timer?.Dispose();
            }

            [Obfuscation(Exclude = true, Feature = "renaming")]
            public void Dispose()
            {
                Dispose( true );
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>This is set by our control's Display() function, because the underlying function supplies us with a display value</summary>
        protected void ControlDisplayValueChanged( LedValueEventArgs ledValueEventArgs) {
            // Stored before forwarding so the next Pressed in Input sees the current on/off state
            // for the short-press options.
            m_lastLedValue = ledValueEventArgs;
            m_holdSwitchFunction.SendToDisplays( ledValueEventArgs ); //send new value onto the user's Displays
        }

        /// <summary>
        /// Disposing the adaptor disposes the hold function, which releases its timer.
        /// </summary>
        protected virtual void Dispose( bool canDisposeManagedResources )
        {
            if (canDisposeManagedResources)
            {
                m_holdSwitchFunction?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize(this);
        }
    }
}
