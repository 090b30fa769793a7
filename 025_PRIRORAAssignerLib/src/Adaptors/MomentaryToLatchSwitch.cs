using System;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors {
    /// <summary>Adapt/convert a momentary function into a latching function. That is, handling a UI function that does not latch, as a latching function.
    /// For example you may want a function that switches a relay on while a button is pressed, but once the button is released the relay remains switched.
    /// The caveat is that the external Assigners function must be a SwitchValueEventArgs type, because these send a "pressed" command, and also a separate "unpressed" command.
    /// The button's UI function may latch, for which this script will do nothing, or not latch, in which case we need this script to manage when to switch the relay.
    /// This script must replace the original function, since the assigner cannot assign to both the source function and a "latching" controller at the same time,
    /// so we redefine the original function as our "latching" function (AssignLatching), and we also create a "method"/"control" function to call when the original is pressed/released.
    /// </summary>
    public class MomentaryToLatchSwitch {
        /// <summary>Control used to send a value to the underlying function</summary>
        private readonly MomentaryToLatchSwitchControl m_switchControl;
        /// <summary>The virtual function the Adaptor hides when capturing its control function in our Control</summary>
        private readonly MomentaryToLatchSwitchFunction m_switchFunction;
        /// <summary>
        /// If true, a release that follows a short press is passed on to the underlying function.
        /// If false, releases are never passed on.
        /// </summary>
        private readonly bool m_pressMomentaryHoldLatch;

        /// <summary>
        /// Indicates whether or not current function legends are passed through to the adaptor function
        /// </summary>
        public bool PassLegendsThrough { get; }

        /// <summary>
        /// Exposes the adaptor's own function, not the original one, so callers assign surfaces to
        /// this and the original stays driven only through the hidden control.
        /// </summary>
        public AssignerFunction LatchingAssignerFunction {
            get {
                return m_switchFunction;
            }
        }

        /// <summary>
        /// Convenience overload that builds the FunctionId from its parts and defers all set-up to
        /// the FunctionId constructor.
        /// </summary>
        public MomentaryToLatchSwitch( string originalFunctionName, AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex,
                                       string latchingSwitchFunctionName, bool pressMomentaryHoldLatching = false, string[] latchingSwitchFunctionLegends = null) :
            this( new FunctionId( originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex ), latchingSwitchFunctionName, pressMomentaryHoldLatching,
                   latchingSwitchFunctionLegends ) {
        }

        /// <summary>
        /// Order matters: the control and the virtual function both exist before AssignById,
        /// because the control's Display and Prepare reach into the adaptor's function and state.
        /// </summary>
        public MomentaryToLatchSwitch( FunctionId originalFunctionId, string latchingSwitchFunctionName,
                                           bool  pressMomentaryHoldLatching = false,
                                           string[] latchingSwitchFunctionLegends = null ) {
            Assigner assigner = Assigner.TheAssigner;
            m_pressMomentaryHoldLatch = pressMomentaryHoldLatching;

            // Null legends means "follow the original function's legends". Supplied legends are
            // kept fixed and the placeholder is used only until a Prepare arrives.
            PassLegendsThrough = latchingSwitchFunctionLegends == null;
            string[] legends = latchingSwitchFunctionLegends ?? s_defaultLegends;

            //define the control we'll be calling with the virtual function's values, if we redefine the original function
            m_switchControl = new MomentaryToLatchSwitchControl( name: latchingSwitchFunctionName+"MomentaryToLatchSwitchControl", regularity: originalFunctionId.Regularity,
                                                                 regular: originalFunctionId.Regular, index: originalFunctionId.Index, adaptor: this );

            //create the "virtual" function that our control can manipulate, before we change the original function
            m_switchFunction = new MomentaryToLatchSwitchFunction( functionToCreateName: latchingSwitchFunctionName, functionToCreateRegularity: originalFunctionId.Regularity,
                                                                   functionToCreateRegular: originalFunctionId.Regular, functionToCreateIndex: originalFunctionId.Index,
                                                                   adaptor: this, legends: legends );

            //assign our Control to the og function
            assigner.AssignById( m_switchControl, originalFunctionId );
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MomentaryToLatchSwitch");
        private static readonly string[] s_defaultLegends = {"----"};

        protected class MomentaryToLatchSwitchControl : AssignerControl {
            private readonly MomentaryToLatchSwitch m_adaptor;

            public MomentaryToLatchSwitchControl( string name, AssignerRegularity regularity, int regular, int index, MomentaryToLatchSwitch adaptor ) :
                base( name, regularity, regular, index ) {
                m_adaptor = adaptor;
            }

            /// <summary>We want to receive the latest legend/colour from the underlying function</summary>
            public override void Display( ValueEventArgs e ) {
                // Only LED values carry the on/off state that MomentaryFunctionOn relies on. Any
                // other type is logged and dropped, so the last known state is kept.
                if (e is LedValueEventArgs args)
                    m_adaptor.ControlDispayValueChanged( args );
                else
                    s_trace.TraceEvent( System.Diagnostics.TraceEventType.Error, 0,
                                        "MomentaryToLatchSwitchControl.MomentaryToLatchSwitchControl Display() called but ValueEventArgs ({0}) isn't correct type ({1})",
                                        e.GetType(), typeof( LedValueEventArgs ));
            }

            /// <summary>Pass on the Prepare to our function, which will combine it with its own Prepare</summary>
            public override void Prepare( PrepareEventArgs e ) {
                // The validity is recorded after the Prepare data is passed on, and
                // MomentaryFunctionOn reads it when deciding whether a press turns the target on
                // or off.
                HelperFunctions.PassOnPrepareData( e, m_adaptor.m_switchFunction, m_adaptor.PassLegendsThrough, true, true, true ); //leds tell underlying button what to do with its leds
                m_adaptor.ControlLastOutputValidity = e.OutputValid;
            }
        }

        /// <summary>
        /// The virtual function that surfaces press. Each Pressed toggles the original function,
        /// using its last reported state, so a momentary button behaves as a latch.
        /// </summary>
        protected class MomentaryToLatchSwitchFunction : AssignerFunction {
            /// <summary>
            /// Compared against a TickCount difference, so it is in milliseconds, measured from
            /// PrePressed rather than from Pressed.
            /// </summary>
            private const double MomentaryPressDuration = 300; //msec - how long must key be pressed before we ignore/drop the subsequent key release

            /// <summary>
            /// Null until a PrePressed arrives. A Pressed with no PrePressed before it leaves
            /// m_pressTicks null, so that release is never passed on.
            /// </summary>
            private int? m_prePressTicks;
            private int? m_pressTicks;
            private readonly MomentaryToLatchSwitch m_adaptor;

            public MomentaryToLatchSwitchFunction( string functionToCreateName,  AssignerRegularity functionToCreateRegularity, int functionToCreateRegular,
                                                   int functionToCreateIndex,    MomentaryToLatchSwitch adaptor,
                                                   string[] legends )
                : base( name: functionToCreateName, regularity: functionToCreateRegularity,
                        regular: functionToCreateRegular, index: functionToCreateIndex, displayAs: DisplayAs.SingleColourSwitch,
                        initialValue: null, inputValid: InputValidity.Valid, outputValid: OutputValidity.Valid ) {
                m_adaptor = adaptor;
                AddLegends( legends );
            }

            protected internal override void Input(ValueEventArgs e) {
                if (! ( e is SwitchValueEventArgs switchValueEventArgs )) {
                    s_trace.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "MomentaryToLatchSwitch.Function.Input() called, but value isn't SwitchValueEventArgs" );
                    return;
                }
                switch(switchValueEventArgs.SwitchValue) {
                    case SwitchEventType.PrePressed:
                        m_prePressTicks = Environment.TickCount;
                        SendToControl( switchValueEventArgs );
                        break;
                    case SwitchEventType.Pressed:
                        // The press time is taken from PrePressed, so the 300 ms window starts at
                        // first touch. For example, PrePressed at 1000 and Unpressed at 1250 gives
                        // 250, which is within the window.
                        m_pressTicks = m_prePressTicks;
                        // This is the toggle. If the original is currently on, an Unpressed is
                        // sent to drop it; otherwise a Pressed is sent to switch it on.
                        SendToControl( m_adaptor.MomentaryFunctionOn ? new SwitchValueEventArgs( SwitchEventType.Unpressed, switchValueEventArgs.SurfaceId )
                                                                     : new SwitchValueEventArgs( SwitchEventType.Pressed, switchValueEventArgs.SurfaceId ) );
                        break;
                    case SwitchEventType.Unpressed:
                        // TickCount subtraction stays correct across wraparound in an unchecked
                        // context, because only the difference is used. A release after more than
                        // 300 ms is swallowed, leaving the function latched.
                        if (m_adaptor.m_pressMomentaryHoldLatch && (m_pressTicks != null) && (Environment.TickCount - m_pressTicks.Value <= MomentaryPressDuration))
                            SendToControl( switchValueEventArgs );

                        // Both times are cleared on every release, so a stale press cannot open
                        // the window for a later release.
                        m_pressTicks = null;
                        m_prePressTicks = null; //adaptor user can't see this state change, so don't save it
                        break;
                    default:
                        SendToControl( switchValueEventArgs );
                        break;
                }
            }

            private void SendToControl( SwitchValueEventArgs switchValueEventArgs ) {
                //Invoke control function using the value passed to the Function, which doesn't call the control function if values are the same as it remembers the last one we sent
                m_adaptor.m_switchControl.Send( switchValueEventArgs );
            }
        }

        /// <summary>This is set by our control's Display() function, because the underlying function supplies us with a display value</summary>
        protected void ControlDispayValueChanged( LedValueEventArgs ledValueEventArgs) {
            // The original's display is forwarded unchanged, so the latching button shows the real
            // state of the underlying function.
            m_switchFunction.SendToDisplays( ledValueEventArgs ); //send new value onto the user's Displays
            ControlLastDisplayValue = ledValueEventArgs;
        }

        /// <summary>
        /// This value is set by the Control, since its called automatically by Assigner when the function for which the control is assigned has its value changed. This variable is used
        /// in the function to identify whether or not the underlying control is "on" (i.e. presses of the Virtual function), or "off" (i.e. presses of the virtual function are transmitted to
        /// the Control, because it's supposed to be latched/non-momentary-switch-like).
        /// </summary>
        private OutputValidity ControlLastOutputValidity { get; set; }
        /// <summary>
        /// Store original function's last reported value, so each call after the first reports that last value as the new value
        /// </summary>
        private LedValueEventArgs ControlLastDisplayValue { get; set; } //Set by control Display()
        /// <summary>
        /// Returns true when the underlying function is valid and its display is not off
        /// </summary>
        private bool MomentaryFunctionOn =>
            ControlLastOutputValidity == OutputValidity.Valid && ControlLastDisplayValue.LedStatus != LedStatus.Off; //if our tied function is working and has a colour/velocity value (not "off"), say true
    }
}
