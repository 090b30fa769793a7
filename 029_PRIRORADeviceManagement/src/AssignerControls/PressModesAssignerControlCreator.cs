/*
 * Turns the raw press and release states of one tile push switch into presses on separate assigner
 * controls, one per enabled press mode (single press, press and hold, double tap, triple tap,
 * double tap and hold), each registered on the tile. HandleEvent counts presses and releases
 * within a tap sequence and starts one-shot timers, and whichever timer callback or release
 * decides first selects the control that receives Press, then Release. The counters, the selected
 * control and the control owning the display are shared between the input thread and the timer
 * threads; sends and selection changes are serialized by one lock. Prepare and Display calls from
 * the controls come back through CallPrepare and CallDisplay, which forward them to the LED and
 * external displayers only for the control currently allowed to use them.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using Timer = System.Threading.Timer;


namespace PRIRORA.DeviceManagement.AssignerControls
{
    public class PressModesAssignerControlCreator : IHandlesTileInput, IHandlesTileDisconnect, IDisposable
    {
        /// <summary>
        /// Values are milliseconds; the constructor casts the chosen value to int for the
        /// press-and-hold timer, so Medium resolves to 900 and Half to 500.
        /// </summary>
        public enum DelayTime
        {
            ShortDelay = 600,
            MediumDelay = 900,
            LongDelay = 1200,
            // The names the tiles (001, 039) use: no delay, half a second, and the medium delay.
            None = 0,
            Ms500 = 500,
            Medium = MediumDelay,
            Half = Ms500
        }

        /// <summary>
        /// SinglePress is 0, so HasFlag(Modes.SinglePress) is true for every value; code that needs
        /// "single press only" compares with == instead, and None, Momentary and Flip are all that
        /// same 0.
        /// </summary>
        [Flags]
        public enum Modes
        {
            SinglePress = 0,
            PressHold = 1,
            DoubleTap = 2,
            TripleTap = 4,
            DoubleTapHold = 8,
            // The names the tiles (001, 039) use for a plain press and for press-and-hold.
            None = SinglePress,
            Momentary = SinglePress,
            Flip = SinglePress,
            PressAndHold = PressHold
        }

        /// <summary>
        /// Wraps a one-shot System.Threading.Timer that fires once, m_delay ms after Start, on a
        /// thread-pool thread. IsRunning is only cleared by Stop, never by the firing itself, which
        /// is why each callback in the outer class calls Stop on its own timer.
        /// </summary>
        private class ControlTimer : IDisposable
        {
            private readonly int m_delay;
            private Timer m_timer;

            public ControlTimer ( int delay )
            {
                m_delay = delay;
                IsRunning = false;
            }

            public void Start ( TimerCallback callback )
            {
                // Disposing the previous timer before creating a new one means a restart replaces
                // any pending callback, including one passed with a different method.
                m_timer?.Dispose();
                // A period of -1 disables periodic signalling, so the callback runs at most once
                // per Start.
                m_timer = new Timer( callback, null, m_delay, -1 );
                IsRunning = true;
            }

            public void Stop ()
            {
                m_timer?.Dispose();
                IsRunning = false;
            }

            public bool IsRunning { get; private set; }

            /// <summary>
            /// Only the inner timer is released; IsRunning keeps whatever value it had.
            /// </summary>
            protected virtual void Dispose ( bool canDisposeManagedResources )
            {
                if( canDisposeManagedResources )
                {
                    m_timer?.Dispose();
                }
            }

            #region IDisposable Members

            [System.Reflection.Obfuscation( Exclude = true, Feature = "renaming" )]
            public void Dispose ()
            {
                Dispose( true );
                GC.SuppressFinalize( this );
            }

            #endregion
        }

        /// <summary>
        /// One assigner control per press mode; it caches the last Prepare and Display arguments so
        /// the owner can replay them whenever display ownership moves to this control.
        /// </summary>
        private class BasicAssignerControl : AssignerControl
        {
            private readonly PressModesAssignerControlCreator m_owner;
            private PrepareEventArgs m_prepareEventArgs;
            private ValueEventArgs m_valueEventArgs;
            /// <summary>
            /// True while the last switch event sent was Press or PrePress, so a disconnection can
            /// close it with a Release.
            /// </summary>
            private bool m_lastPressOrPrepress;

            public BasicAssignerControl ( string     name, AssignerRegularity regularity, int regular, int index,
                PressModesAssignerControlCreator owner ) : base ( name, regularity, regular, index )
            {
                m_owner = owner;
            }

            /// <summary>
            /// Both validity flags are false until a Prepare has arrived; the owner treats a
            /// control with neither valid as having nothing assigned.
            /// </summary>
            public bool InputValid => m_prepareEventArgs != null && m_prepareEventArgs.InputValid == InputValidity.Valid;

            public bool OutputValid => m_prepareEventArgs != null && m_prepareEventArgs.OutputValid == OutputValidity.Valid;

            public override void Prepare ( PrepareEventArgs e )
            {
                m_prepareEventArgs = e;
                // A new Prepare drops the cached value, so a replay before the next Display passes
                // null display arguments.
                m_valueEventArgs = null;
                m_owner.CallPrepare( this, e );
            }

            public override void Display ( ValueEventArgs e )
            {
                m_valueEventArgs = e;
                m_owner.CallDisplay( this, e );
            }

            public void RePrepareAndDisplay ()
            {
                // The replay goes through the owner again, so the displays only receive it if
                // ControlCanUseLed now allows this control.
                m_owner.CallPrepare( this, m_prepareEventArgs );
                m_owner.CallDisplay( this, m_valueEventArgs );
            }

            public override void Send ( ValueEventArgs e )
            {
                if( e is SwitchValueEventArgs switchEventArgs )
                {
                    m_lastPressOrPrepress = ( switchEventArgs.SwitchValue == SwitchEventType.Press ) ||
                                            ( switchEventArgs.SwitchValue == SwitchEventType.PrePress );
                }

                base.Send( e );
            }

            protected override void ProcessDisconnection ()
            {
                if( m_lastPressOrPrepress )
                {
                    // Reuses the owner's preallocated Release arguments so the held assignment
                    // sees a normal release.
                    Send( m_owner.m_switchReleaseArgs );
                }
            }
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource( nameof ( PressModesAssignerControlCreator ) );

        /// <summary>
        /// Milliseconds from the first press; a second press must come before this for a double
        /// tap.
        /// </summary>
        private const int DoubleTapTime = 500;
        /// <summary>
        /// Slightly longer than the double-tap window, so with both modes the double-tap callback
        /// runs first.
        /// </summary>
        private const int TripleTapTime = 550;
        private const DelayTime DefaultPressHoldTime = DelayTime.MediumDelay;

        private readonly BasicAssignerControl m_singlePressCtrl;
        private readonly BasicAssignerControl m_pressAndHoldCtrl;
        private readonly BasicAssignerControl m_doubleTapCtrl;
        private readonly BasicAssignerControl m_tripleTapCtrl;
        private readonly BasicAssignerControl m_doubleTapAndHoldCtrl;

        /// <summary>
        /// Shared by press and hold (PressHoldTimerCallback, started on the first press) and double
        /// tap and hold (DoublePressHoldTimerCallback, started on the second press); each Start
        /// replaces whatever callback was pending.
        /// </summary>
        private readonly ControlTimer m_pressHoldTimer;
        private readonly ControlTimer m_doubleTapTimer = new ControlTimer( DoubleTapTime );
        private readonly ControlTimer m_tripleTapTimer = new ControlTimer( TripleTapTime );

        // These args don't change, so can be preallocated.
        private readonly TileSwitchValueEventArgs m_switchPrePressArgs;
        private readonly TileSwitchValueEventArgs m_switchPressArgs;
        /// <summary>
        /// Also sent by BasicAssignerControl.ProcessDisconnection through its owner reference.
        /// </summary>
        private readonly TileSwitchValueEventArgs m_switchReleaseArgs;

        /// <summary>
        /// Serializes Send calls and changes to m_selectedControl between the input path and the
        /// timer callbacks.
        /// </summary>
        private readonly object m_lockObj = new object();
        /// <summary>
        /// True between a press and its release; HandleTileDisconnect uses it to inject the missing
        /// release.
        /// </summary>
        private bool m_lastWasPress;

        /// <summary>
        /// Holds the LED output handler and/or the external displayer, in that order, depending on
        /// which constructor arguments were given.
        /// </summary>
        private readonly List<IDisplayer> m_displayControls = new List<IDisplayer>();

        /// <summary>
        /// Creation order, single press first; used to broadcast pre-press and to test whether the
        /// time-based modes have anything assigned.
        /// </summary>
        private readonly List<BasicAssignerControl> m_allBasicAssignerControls = new List<BasicAssignerControl>();

        private readonly Modes m_modes;

        /// <summary>
        /// Presses and releases in the current tap sequence; ResetStates zeroes both, and the
        /// release path caps m_numReleases at m_numPresses.
        /// </summary>
        private int m_numPresses;
        private int m_numReleases;

        // If an assigner control is in triple tap mode, but doesn't have anything set for double tap and
        // double tap then wait, then cannot respond after sending a precommand if all other buttons are invalid;
        private bool m_sentForcedSinglePress;

        /// <summary>
        /// Control that received the latest Press, or null while the sequence is undecided;
        /// callbacks test for null so that a decision already made is not made twice.
        /// </summary>
        private BasicAssignerControl m_selectedControl;
        /// <summary>
        /// Control whose Prepare and Display reach the displayers; starts as the single-press
        /// control.
        /// </summary>
        private BasicAssignerControl m_controlUsingDisplay;

        /// <summary>
        /// Optional handler given each raw switch state before this class processes it.
        /// </summary>
        private IHandlesTileSwitchState m_extraParallelInputHandler;

        // The reason why all this extra stuff is required, because of the way the assigner control works is that
        // if a part of it is taken off the stack, then the display is lost, must always tell both the
        // pressed control and the singlepress control about all the stuff.

        public PressModesAssignerControlCreator ( PriroraDevice tile, string name, AssignerRegularity regularity,
            int           regular, int index, IReportsTileInput pushSwitch, TileLed tileLed,
            Modes                      ctrlModes    = Modes.SinglePress, LedAssignerOutputHandler.Flags flags = LedAssignerOutputHandler.Flags.None,
            DelayTime                  pressHoldTime = DefaultPressHoldTime, IDisplayer                  externalDisplayControl = null )
        {
            // From here on, switch states arrive through IHandlesTileInput.HandleEvent.
            pushSwitch.SetTileInputHandler( this );

            if( tileLed != null )
            {
                m_displayControls.Add( new LedAssignerOutputHandler( tileLed, flags ) );
            }

            if( externalDisplayControl != null )
            {
                m_displayControls.Add( externalDisplayControl );
            }

            // All three argument objects carry the same tile id and are reused for every send.
            m_switchPrePressArgs = new TileSwitchValueEventArgs( SwitchEventType.PrePress, tile.TileId );
            m_switchPressArgs = new TileSwitchValueEventArgs( SwitchEventType.Press, tile.TileId );
            m_switchReleaseArgs = new TileSwitchValueEventArgs( SwitchEventType.Release, tile.TileId );

            // The single-press control always exists and keeps the plain name; other modes get the
            // suffixes .PH, .DT, .TT and .DTH.
            m_singlePressCtrl = new BasicAssignerControl( name, regularity, regular, index, this );
            m_allBasicAssignerControls.Add( m_singlePressCtrl );

            tile.AddControl( m_singlePressCtrl );
            m_controlUsingDisplay = m_singlePressCtrl;

            m_modes = ctrlModes;
            
            // Created even without PressHold because double tap and hold also runs on this timer.
            m_pressHoldTimer = new ControlTimer( (int)pressHoldTime );

            // Fields for modes that are not enabled stay null, so later code must only reach them
            // when the matching flag is set.
            if( m_modes.HasFlag( Modes.PressHold ) )
            {
                m_pressAndHoldCtrl = new BasicAssignerControl( name + ".PH", regularity, regular, index, this );
                m_allBasicAssignerControls.Add( m_pressAndHoldCtrl );

                tile.AddControl( m_pressAndHoldCtrl );
            }

            if( m_modes.HasFlag( Modes.DoubleTap ) )
            {
                m_doubleTapCtrl = new BasicAssignerControl( name + ".DT", regularity, regular, index, this );
                m_allBasicAssignerControls.Add( m_doubleTapCtrl );

                tile.AddControl( m_doubleTapCtrl );
            }

            if( m_modes.HasFlag( Modes.TripleTap ) )
            {
                m_tripleTapCtrl = new BasicAssignerControl( name + ".TT", regularity, regular, index, this );
                m_allBasicAssignerControls.Add( m_tripleTapCtrl );

                tile.AddControl( m_tripleTapCtrl );
            }

            if ( m_modes.HasFlag( Modes.DoubleTapHold ) )
            {
                m_doubleTapAndHoldCtrl = new BasicAssignerControl( name + ".DTH", regularity, regular, index, this );
                m_allBasicAssignerControls.Add( m_doubleTapAndHoldCtrl );

                tile.AddControl( m_doubleTapAndHoldCtrl );
            }
        }

        public void SetExtraParallelInputHandler ( IHandlesTileSwitchState extraInputHandler ) =>
            m_extraParallelInputHandler = extraInputHandler;

        /// <summary>
        /// True when every control other than single press has neither valid input nor valid
        /// output. With only SinglePress enabled, Where yields nothing and All returns true, but
        /// HandleEvent returns before asking in that mode.
        /// </summary>
        private bool TimeBasedModesAllInvalid () =>
            m_allBasicAssignerControls.Where( curBasicControl => curBasicControl != m_singlePressCtrl ).
                                       All( curBasicControl => !curBasicControl.InputValid && !curBasicControl.OutputValid );

        public void HandleTileDisconnect ()
        {
            // The injected state 0 takes the normal release path, so counters, timers and the
            // selected control end as they would after a real release.
            if( m_lastWasPress )
            {
                s_trace.TraceEvent( TraceEventType.Error, 0, "HandleTileDisconnect: Passing in release on disconnect." );
                ( (IHandlesTileInput)this ).HandleEvent( 0 );
            }
        }

        /// <summary>
        /// Any state greater than zero is a press; zero or below is a release.
        /// </summary>
        void IHandlesTileInput.HandleEvent ( int state )
        {
            if( m_extraParallelInputHandler != null )
            {
                m_extraParallelInputHandler.HandleSwitchState( state );
            }

            if( state > 0 )
            {
                m_lastWasPress = true;

                if( m_numPresses == 0 )
                {
                    // Pre-press goes to every control only on the first press of a sequence. In
                    // SinglePress mode m_numPresses is never incremented, so every press is
                    // preceded by a pre-press.
                    m_allBasicAssignerControls.ForEach( SendPrePressCmdTo );
                }

                // No other mode is enabled, so there is nothing to wait for and the press goes
                // straight to single press.
                if( m_modes == Modes.SinglePress )
                {
                    SendPressCmdTo( m_singlePressCtrl );
                    return;
                }

                // When no time-based mode has anything assigned, waiting for timers is pointless.
                // The sequence is cleared, single press is sent at once, and
                // m_sentForcedSinglePress makes the matching release bypass the counting.
                if( TimeBasedModesAllInvalid() )
                {
                    ResetStates();
                    SendPressCmdTo( m_singlePressCtrl );
                    m_sentForcedSinglePress = true;
                    return;
                }

                // The counter is only incremented past the early returns, so the cases below see 1
                // for the first press of a sequence.
                ++m_numPresses;

                switch( m_numPresses ) // Can also use a state machine here, but this is probably simpler.
                {
                    case 1:
                    {
                        if( m_modes.HasFlag( Modes.PressHold ) )
                        {
                            // All applicable timers run in parallel from the first press. For
                            // example, with PressHold and DoubleTap the double-tap callback looks
                            // at the state after 500 ms and the hold callback after the
                            // press-and-hold delay.
                            m_pressHoldTimer.Start( PressHoldTimerCallback );
                        }

                        if( m_modes.HasFlag( Modes.DoubleTap ) ||
                            m_modes.HasFlag( Modes.DoubleTapHold ) )
                        {
                            // Double tap and hold also uses the double-tap window to decide the
                            // single-press case.
                            m_doubleTapTimer.Start( DoubleTapTimerCallback );
                        }

                        if( m_modes.HasFlag( Modes.TripleTap ) )
                        {
                            m_tripleTapTimer.Start( TripleTapTimerCallback );
                        }

                        break;
                    }

                    case 2:
                    {
                        // An immediate double tap is only possible when no triple tap or
                        // double-tap-hold could still follow. Stopping the timers keeps them from
                        // re-deciding, while the counters stay so the release path can finish.
                        if( m_modes == Modes.DoubleTap ||
                            m_modes == ( Modes.PressHold | Modes.DoubleTap ) )
                        {
                            SendPressCmdTo( m_doubleTapCtrl );
                            ResetTimers();
                        }
                        else if ( m_modes.HasFlag( Modes.DoubleTapHold ) )
                        {
                            // The second press restarts the shared timer with the double-hold
                            // callback, replacing any pending single-press hold. This branch is
                            // also taken when TripleTap is enabled together with DoubleTapHold.
                            m_pressHoldTimer.Start( DoublePressHoldTimerCallback );
                        }

                        break;
                    }

                    case 3:
                    {
                        if( m_modes.HasFlag( Modes.TripleTap ) )
                        {
                            // No timers are stopped here. When the triple-tap timer later fires
                            // with three presses, neither of its cases matches, and it only
                            // releases if the counts are equal.
                            SendPressCmdTo( m_tripleTapCtrl );
                        }

                        break;
                    }

                    default:
                    {
                        // A fourth press abandons the sequence without sending Press; the zeroed
                        // counter makes the next press start a new sequence with a pre-press.
                        ResetStates();
                        break;
                    }
                }
            }
            else // it is a release
            {
                m_lastWasPress = false;

                if( m_modes == Modes.SinglePress )
                {
                    // SendReleaseCmd releases the single-press control and resets the sequence.
                    SendReleaseCmd();
                }
                else if( m_sentForcedSinglePress )
                {
                    SendReleaseCmd();
                    m_sentForcedSinglePress = false;
                }
                else
                {
                    // Capping keeps releases from outrunning presses. For example, after a fourth
                    // press has reset the counters, m_numPresses is 0, the result is min(0, 1) =
                    // 0, and the release falls to the default case.
                    m_numReleases = Math.Min( m_numPresses, m_numReleases + 1 );

                    switch( m_numReleases ) // Can also use a state machine here, but this is probably simpler.
                    {
                        case 1:
                        {
                            // Only in pure press-and-hold mode does letting go before the hold
                            // delay mean a short press. In that case single press is sent here,
                            // and the release below completes it.
                            if( m_modes == Modes.PressHold &&
                                m_pressHoldTimer.IsRunning )
                            {
                                SendPressCmdTo( m_singlePressCtrl );
                                ResetTimers();
                            }

                            break;
                        }

                        case 2:
                        {
                            lock( m_lockObj )
                            {
                                // With double tap and hold but no triple tap, releasing the second
                                // press before the double-hold timer fires rules out the hold. If
                                // DoubleTap is enabled the result is a double tap; otherwise it
                                // becomes two single presses.
                                if( m_modes.HasFlag( Modes.DoubleTapHold ) &&
                                    m_selectedControl is null &&
                                    !m_modes.HasFlag( Modes.TripleTap ) )
                                {
                                    if( m_modes.HasFlag( Modes.DoubleTap ) )
                                    {
                                        SendPressCmdTo( m_doubleTapCtrl );
                                        ResetTimers();
                                    }
                                    else
                                    {
                                        // Press, release without reset, then press again; the
                                        // release at the end of this method completes the second
                                        // single press and resets the sequence.
                                        SendPressCmdTo( m_singlePressCtrl );
                                        SendReleaseCmd( false );
                                        SendPressCmdTo( m_singlePressCtrl );
                                        ResetTimers();
                                    }
                                }
                            }

                            break;
                        }

                        case 3:
                        {
                            // Nothing special on the third release; the release below goes to
                            // whatever control was selected, such as triple tap.
                            break;
                        }

                        // Releases beyond the third reset the sequence and return, skipping the
                        // SendReleaseCmd below.
                        default:
                        {
                            ResetStates();
                            return;
                        }
                    }

                    // When nothing is selected yet, SendReleaseCmd does nothing and the counters
                    // are kept, so a later timer callback that finds presses equal to releases
                    // sends the release itself.
                    SendReleaseCmd();
                }
            }
        }

        /// <summary>
        /// Decides whether a control's Prepare and Display may reach the displayers.
        /// </summary>
        private bool ControlCanUseLed( BasicAssignerControl control )
        {
            if( control == m_controlUsingDisplay )
            {
                return true;
            }

            // Press and hold may also use them while the single-press owner has nothing assigned,
            // so an assignment made only on the hold control still shows on the LED.
            if( ( control == m_pressAndHoldCtrl )                  && 
                ( m_controlUsingDisplay == m_singlePressCtrl )    &&
                !m_controlUsingDisplay.OutputValid                &&
                !m_controlUsingDisplay.InputValid )
            {
                return true;
            }

            return false;
        }


        private void CallPrepare ( BasicAssignerControl sourceControl, PrepareEventArgs e )
        {
            if( ControlCanUseLed( sourceControl ) )
            {
                foreach( IDisplayer displayControl in m_displayControls )
                {
                    displayControl.RequestPrepare( e );
                }
            }

            // This forces the singlepress control to be displayed as the press is setting it's value, and will
            // issue a Prepare so the leds will look like the 1 prepare/display, when disconnect.
            // This can only be fired asynchronously
            if( m_pressAndHoldCtrl != null &&
                sourceControl == m_singlePressCtrl &&
                !sourceControl.OutputValid &&
                !sourceControl.InputValid )
            {
                // Replays the hold control's cached state, which ControlCanUseLed now lets through
                // because the single-press control has nothing assigned.
                m_pressAndHoldCtrl.RePrepareAndDisplay();
            }
        }

        private void CallDisplay ( BasicAssignerControl sourceControl, ValueEventArgs e )
        {
            // Values are only shown for the allowed control when it has a valid output.
            if( ControlCanUseLed( sourceControl )    &&
                sourceControl.OutputValid )
            {
                foreach( IDisplayer displayControl in m_displayControls )
                {
                    displayControl.RequestDisplayValue( e );
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread once the press-and-hold delay has passed since the first
        /// press.
        /// </summary>
        private void PressHoldTimerCallback ( object o )
        {
            try
            {
                ThreadManager.AddAndSetDebugName( nameof ( PressHoldTimerCallback ) );

                lock( m_lockObj )
                {
                    // A selection already made by a release or another callback wins, and this
                    // callback sends nothing.
                    if( m_selectedControl is null )
                    {
                        // Still held after exactly one press means press and hold; any other count
                        // at this point falls back to single press.
                        if( m_numPresses == 1 &&
                            m_numReleases == 0 &&
                            m_modes.HasFlag( Modes.PressHold ) )
                        {
                            SendPressCmdTo( m_pressAndHoldCtrl );
                        }
                        else
                        {
                            SendPressCmdTo( m_singlePressCtrl );
                        }

                        // When the button was already let go, the release follows at once and
                        // resets the sequence.
                        if( m_numPresses == m_numReleases )
                        {
                            SendReleaseCmd();
                        }
                    }
                }

                m_pressHoldTimer.Stop();
            }
            catch( Exception e )
            {
                s_trace.TraceEvent( TraceEventType.Error, 0, "{0}: Failed with {1}", nameof ( PressHoldTimerCallback ), e );

                // Unless the process is configured to terminate on unhandled exceptions, the error
                // is only traced and the timer thread carries on.
                if( ProcessUtil.UnhandledExceptionsTerminateProcess )
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Started by the second press and run after the press-and-hold delay. It chooses between
        /// double tap and hold, double tap, or two single presses.
        /// </summary>
        private void DoublePressHoldTimerCallback ( object o )
        {
            try
            {
                ThreadManager.AddAndSetDebugName( nameof ( DoublePressHoldTimerCallback ) );

                switch( m_numPresses )
                {
                    case 1:
                    {
                        SendPressCmdTo( m_singlePressCtrl );
                        break;
                    }
                    case 2:
                    {
                        // One release with two presses means the second press is still held, which
                        // makes it a double tap and hold.
                        if( m_numReleases == 1 && m_modes.HasFlag( Modes.DoubleTapHold ) )
                        {
                            SendPressCmdTo( m_doubleTapAndHoldCtrl );
                        }
                        else if( m_modes.HasFlag( Modes.DoubleTap ) )
                        {
                            SendPressCmdTo( m_doubleTapCtrl );
                        }
                        else
                        {
                            // Without a double-tap control, the two taps are sent as single press,
                            // release without reset, and single press again.
                            SendPressCmdTo( m_singlePressCtrl );
                            SendReleaseCmd( false );
                            SendPressCmdTo( m_singlePressCtrl );
                        }

                        break;
                    }
                }

                // When every press has been released, the release completes the choice and resets.
                // Otherwise only the timer is stopped, and the real release later reaches the
                // selected control.
                if( m_numPresses == m_numReleases )
                {
                    SendReleaseCmd();
                }
                else
                {
                    m_pressHoldTimer.Stop();
                }
            }
            catch ( Exception e)
            {
                s_trace.TraceEvent( TraceEventType.Error, 0, "{0}: Failed with {1}", nameof ( DoublePressHoldTimerCallback ), e );

                if ( ProcessUtil.UnhandledExceptionsTerminateProcess )
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        //  Nothing to do for release because it gets cancelled. 
        private void DoubleTapTimerCallback ( object o )
        {
            // After the double-tap window, one press with no triple tap enabled is a single press.
            // When press and hold is enabled, this only happens if the button was already
            // released; a held button is left to the hold timer.
            try
            {
                ThreadManager.AddAndSetDebugName( nameof ( DoubleTapTimerCallback ) );

                if( !m_modes.HasFlag( Modes.TripleTap ) &&
                    m_numPresses == 1                   &&
                    ( !m_modes.HasFlag( Modes.PressHold )   || m_numReleases == 1 ) )
                {
                    SendPressCmdTo( m_singlePressCtrl );

                    // Sends the release when the only press has already ended; otherwise the
                    // user's release does it.
                    if( m_numReleases == 1 )
                    {
                        SendReleaseCmd();
                    }
                }

                // Stopping only clears IsRunning here, since the one-shot timer has already fired.
                m_doubleTapTimer.Stop();
            }
            catch ( Exception e )
            {
                s_trace.TraceEvent( TraceEventType.Error, 0, "{0}: Failed with {1}", nameof ( DoubleTapTimerCallback ), e );

                if( ProcessUtil.UnhandledExceptionsTerminateProcess )
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        // A tap hold is only going to occur after the first press has timed out.
        // Once it does, the press and hold timer will start, after the second tap.
        private void TripleTapTimerCallback ( object o )
        {
            // Runs after the triple-tap window and decides the sequences that did not reach three
            // presses.
            try
            {
                ThreadManager.AddAndSetDebugName( nameof ( TripleTapTimerCallback ) );

                switch( m_numPresses )
                {
                    case 1:
                    {
                        // One press becomes single press unless the hold timer is still pending
                        // and the button is still held, in which case the hold callback decides.
                        if( !m_modes.HasFlag( Modes.PressHold )    ||
                            !m_pressHoldTimer.IsRunning ||
                            m_numReleases == 1 )
                        {
                            SendPressCmdTo( m_singlePressCtrl );
                        }

                        break;
                    }

                    case 2:
                    {
                        // Two presses settle here unless double tap and hold is enabled and the
                        // second press is still held, which is left to
                        // DoublePressHoldTimerCallback.
                        if( !m_modes.HasFlag( Modes.DoubleTapHold ) ||
                            m_numReleases == m_numPresses )
                        {
                            if( m_modes.HasFlag( Modes.DoubleTap ) )
                            {
                                SendPressCmdTo( m_doubleTapCtrl );
                            }
                            else if( m_modes.HasFlag( Modes.PressHold ) )
                            {
                                // This would mean the press&hold control would be stuck on the device.
                                // It should be looking for the press it was just sent not a second one.
                                // The queue needs to be cleared, or the press and hold timer needs to be
                                // canceled. 
                                m_pressHoldTimer.Stop();
                            }
                        }
                            
                        // Without a double-tap control, two taps are sent as two single presses,
                        // unless the second press is still held for a possible double tap and
                        // hold.
                        if( !m_modes.HasFlag( Modes.DoubleTap ) )
                        {
                            if( !m_modes.HasFlag( Modes.DoubleTapHold ) ||
                                 m_numReleases >= m_numPresses )
                            {
                                SendPressCmdTo( m_singlePressCtrl );
                                SendReleaseCmd( false );
                                SendPressCmdTo( m_singlePressCtrl );
                            }
                        }

                        break;
                    }
                }

                // Releases and resets only when every press has been released; a held button keeps
                // the selected control pressed until its release.
                if( m_numPresses == m_numReleases )
                {
                    SendReleaseCmd();
                }

                m_tripleTapTimer.Stop();
            }
            catch( Exception e )
            {
                s_trace.TraceEvent( TraceEventType.Error, 0, "{0}: Failed with {1}", nameof ( TripleTapTimerCallback ), e );

                if( ProcessUtil.UnhandledExceptionsTerminateProcess )
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Takes the lock so a pre-press cannot interleave with a press or release sent from a
        /// timer thread.
        /// </summary>
        private void SendPrePressCmdTo ( BasicAssignerControl ctrl )
        {
            lock( m_lockObj )
            {
                ctrl.Send( m_switchPrePressArgs );
            }
        }

        /// <summary>
        /// Makes the control both selected and the display owner, and replays its cached state so
        /// the displayers show that control before its Press is sent.
        /// </summary>
        private void SendPressCmdTo ( BasicAssignerControl ctrl )
        {
            lock( m_lockObj )
            {
                m_selectedControl = ctrl;
                m_controlUsingDisplay = m_selectedControl;
                m_selectedControl.RePrepareAndDisplay();
                m_selectedControl.Send( m_switchPressArgs );
            }
        }

        /// <summary>
        /// Passing reset as false keeps counters and timers, which the two-single-press sequences
        /// need between their two presses. It does nothing when no control is selected.
        /// </summary>
        private void SendReleaseCmd ( bool reset = true )
        {
            lock( m_lockObj )
            {
                if( m_selectedControl != null )
                {
                    m_selectedControl.Send( m_switchReleaseArgs );

                    if( m_selectedControl != m_singlePressCtrl )
                    {
                        // Put LED on the single press if we use that control after press, so that
                        // if another control ( double tap ) pressed, the pressed led will remain on.
                        m_controlUsingDisplay = m_singlePressCtrl;
                        m_singlePressCtrl.RePrepareAndDisplay();
                    }

                    if( reset )
                    {
                        ResetStates();
                    }
                }
            }
        }

        /// <summary>
        /// Only the selection is cleared under the lock; the counters are written directly.
        /// </summary>
        private void ResetStates()
        {
            m_numPresses = 0;
            m_numReleases = 0;

            lock( m_lockObj )
            {
                m_selectedControl = null;
            }

            ResetTimers();
        }

        /// <summary>
        /// Stop disposes the timers, so pending callbacks are cancelled; later Start calls create
        /// new timers.
        /// </summary>
        private void ResetTimers()
        {
            m_pressHoldTimer.Stop();
            m_doubleTapTimer.Stop();
            m_tripleTapTimer.Stop();
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes only the three timers; the controls registered on the tile are left untouched.
        /// </summary>
        protected virtual void Dispose ( bool canDisposeManagedResources )
        {
            if( canDisposeManagedResources )
            {
                m_pressHoldTimer.Dispose();
                m_doubleTapTimer.Dispose();
                m_tripleTapTimer.Dispose();
            }
        }

        public void Dispose ()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        #endregion
    }
}
