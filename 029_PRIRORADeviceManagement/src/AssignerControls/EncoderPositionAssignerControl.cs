/*
 * Turns the raw deltas from a tile's rotary encoder into outgoing value events: a real value, a
 * delta, a scroll count or a two-position switch, as chosen by the most recent Prepare call, which
 * must come before any HandleEvent. HandleEvent first holds back small movements until a direction
 * is established, then applies fine, fixed and speed-dependent gearing and sends the result. A
 * one-shot timer, re-armed on every event, ends the movement after a quiet period by clearing the
 * moving state, so each new movement must pass the start threshold again; a touch release through
 * HandleTouchEvent also clears it. Display maps incoming values back to an encoder position
 * through the same law and forwards them to any displayers. HandleEvent resumes from that
 * displayed position whenever no movement is in progress.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.DeviceManagement.IO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using System.Threading;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.TalbeVik.Laws;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// Implements IDisposable because it owns a timer and may own a bitmap legend displayer created
    /// in its constructor.
    /// </summary>
    public class EncoderPositionAssignerControl : TileInputAssignerControl, ISupportsFineAdjust, IHandlesTileDisconnect, IDisposable
    {
        private static SeverityTraceSource s_trace = new SeverityTraceSource("EncoderPositionAssignerControl", SourceLevels.Warning);
        /// <summary>
        /// Chosen in Prepare and read by HandleEvent to decide what event a delta becomes; starts
        /// as InputInvalid, so events before a valid Prepare send nothing.
        /// </summary>
        private enum ProcessMode
        {
            RealArgs,
            DeltaArgs,
            ScrollArgs,
            InputInvalid,
            NotchedTwoPositionRotarySwitch //for situations where you need scroll input and two position output, implemented as applying value up or down but with the ability to indicate neutral state
        };
        /// <summary>
        /// Also the full span of m_position in RealArgs mode (MinEncoderPos to MaxEncoderPos), so
        /// at unit gearing one turn moves from one end stop to the other.
        /// </summary>
        private const int EncoderDeltaPerTurn = 96; // 96 turns a legendless tile round
        private const double MinEncoderPos = 0;
        private const double MaxEncoderPos = 96;
        private const double EncoderPosRange = MaxEncoderPos - MinEncoderPos;
        /// <summary>
        /// Deltas needed in one direction before a movement starts; HandleEvent shows how the
        /// excess is passed on.
        /// </summary>
        private const int MoveThreshold = 3;
        /// <summary>
        /// Four deltas per scroll notch gives 24 notches per 96-delta turn.
        /// </summary>
        private const int EncoderDeltasPerNotch = 4;
        /// <summary>
        /// Fine mode divides travel by eight: RealArgs multiplies the delta by it, DeltaArgs
        /// divides the deltas-per-step by it; scroll modes ignore it.
        /// </summary>
        private const double FineModeFactor = 0.125;
        /// <summary>
        /// Factor applied exactly at the null point; it rises to 1 at the edge of the zone.
        /// </summary>
        private const double NullSensitiveGearingFactor = 0.013;
        /// <summary>
        /// 0.0025 of the 96-unit range is 0.24 position units on each side of the null point.
        /// </summary>
        private const double NullSensitiveGearingZoneFraction = 0.0025; //fraction of position where null sensitive gearing applies = 0.0025 equates to about 3 degrees round the 96 unit circle
        /// <summary>
        /// Quiet time after the last event before the timer ends the movement.
        /// </summary>
        private const int EndMoveDelay = 500;  // ms
        private const int DetentedEncoderEndMoveDelay = 1500; // not as much servo slop as un-detented encoders, so we can wait longer for fast pulses (note heuristic is bad so we can wait even longer)

        /// <summary>
        /// Position used for RealArgs output, kept between 0 and 96.
        /// </summary>
        private double m_position;
        /// <summary>
        /// Last displayed value converted to a position by the law; 0 when there is no law or the
        /// value is not real.
        /// </summary>
        private double m_displayedPosition;
        private readonly Timer m_timer;
        /// <summary>
        /// True from StartTimer until StopTimer; while true, HandleEvent keeps m_position, so
        /// Display calls during a movement do not reset it.
        /// </summary>
        private bool m_timerRunning;
        /// <summary>
        /// Signed sum of deltas counted toward MoveThreshold before m_moving is set.
        /// </summary>
        private int m_startCount = 0;
        /// <summary>
        /// Deltas not yet turned into whole notches; cleared by StopTimer and by touch release.
        /// </summary>
        private int m_accumulatedScrollValue = 0;
        private bool m_moving = false;
        /// <summary>
        /// Travel multiplier from the last real prepare; 1 otherwise.
        /// </summary>
        private double m_scalingFactor = 1.0;
        /// <summary>
        /// Control position of the prepared null value, or null when that value is NaN or the
        /// prepare was not real.
        /// </summary>
        private double? m_nullControlPosition;
        private EncoderSpeedVariableGearing m_speedVariableGearingCalculator;
        /// <summary>
        /// Environment.TickCount at the last HandleEvent, null until the first one; Display reports
        /// the time elapsed since then.
        /// </summary>
        private int? m_lastInputTicks;
        private bool m_wrapAtEndstopsMode = false;
        /// <summary>
        /// Null until the first touch event, then the last reported touch state.
        /// </summary>
        private bool? m_touched = null;

        private readonly List<IDisplayer> m_displayers;

        protected PrepareEventArgs m_ledPrepareEventArgs;
        /// <summary>
        /// Clone of the last prepare arguments; in this class it is only checked for null, to
        /// detect HandleEvent before Prepare.
        /// </summary>
        private PrepareEventArgs m_lastPrepareValue;
        private static readonly LedValueEventArgs s_rgbOnDisplayArgs = LedValueEventArgs.On;
        private readonly LedAssignerOutputHandler m_ledOutputHandler = null;
        private ProcessMode m_processMode = ProcessMode.InputInvalid;
        private ILaw m_law;
        private bool m_fineMode;
        private readonly bool m_detented;
        private readonly bool m_speedVariableValueGearing;
        private readonly bool m_speedVariableScrollGearing;
        private readonly bool m_nullSensitiveGearing;
        /// <summary>
        /// Fixed value gearing: multiplies the step in RealArgs and divides the deltas-per-step in
        /// DeltaArgs; scroll notches ignore it.
        /// </summary>
        private readonly double m_valueGearingFactor;

        /// <summary>
        /// Casting null to IDisplaysLegendOrValue selects the single-display overload below rather
        /// than the enumerable one.
        /// </summary>
        public EncoderPositionAssignerControl(string name, AssignerRegularity regularity, int regular, int index, TileInput encoderDeltaTileInput, TileLed tileLed, IDisplayer ledDisplay, bool detented = false, bool speedVariableValueGearing = false, bool speedVariableScrollGearing = false, bool nullSensitiveGearing = false, double valueGearingFactor = 1.0)
            : this(name, regularity, regular, index, encoderDeltaTileInput, tileLed, (IDisplaysLegendOrValue)null, ledDisplay, detented, speedVariableValueGearing, speedVariableScrollGearing, nullSensitiveGearing, valueGearingFactor)
        {
        }

        /// <summary>
        /// Bitmap-only overload, with every gearing option off and a value gearing factor of 1.
        /// </summary>
        public EncoderPositionAssignerControl(string name, AssignerRegularity regularity, int regular, int index, TileInput encoderDeltaTileInput, TileLed tileLed, IDisplaysLegendOrValue bitmapDisplay, bool detented = false)
            : this(name, regularity, regular, index, encoderDeltaTileInput, tileLed, bitmapDisplay, (IDisplayer)null, detented, false, false, false, 1.0)
        {
        }

        /// <summary>
        /// Wraps each non-null single display in a one-element array so the main constructor treats
        /// both kinds alike; a null display becomes a null collection.
        /// </summary>
        public EncoderPositionAssignerControl(string name, AssignerRegularity regularity, int regular, int index,
            TileInput encoderDeltaTileInput, TileLed tileLed, IDisplaysLegendOrValue bitmapDisplay, IDisplayer ledDisplay, bool detented = false, 
            bool speedVariableValueGearing = false, bool speedVariableScrollGearing = false, bool nullSensitiveGearing = false, double valueGearingFactor = 1.0)
            : this(name, regularity, regular, index, encoderDeltaTileInput, tileLed,
                bitmapDisplay == null ? null : new[] { bitmapDisplay },
                ledDisplay == null ? null : new[] { ledDisplay },
                detented, speedVariableValueGearing, speedVariableScrollGearing, nullSensitiveGearing, valueGearingFactor)
        {

        }

        public EncoderPositionAssignerControl(string name, AssignerRegularity regularity, int regular, int index,
            TileInput encoderDeltaTileInput, TileLed tileLed, IEnumerable<IDisplaysLegendOrValue> bitmapDisplays = null, IEnumerable<IDisplayer> ledDisplays = null,
            bool detented = false, bool speedVariableValueGearing = false, bool speedVariableScrollGearing = false, bool nullSensitiveGearing = false, double valueGearingFactor = 1.0)
            : base(name, regularity, regular, index, encoderDeltaTileInput)
        {
            m_detented = detented;
            m_nullSensitiveGearing = nullSensitiveGearing;
            m_valueGearingFactor = valueGearingFactor;
            if (tileLed != null) // might be null for sbc for e.g.
            {
                m_ledOutputHandler = new LedAssignerOutputHandler(tileLed);
            }
            // Created unarmed; StartTimer arms it as a one-shot after each event.
            m_timer = new Timer(TimerCallback);

            m_displayers = ledDisplays != null ? ledDisplays.ToList() : null;
            // All bitmap displays share one TileBitmapValueLegendDisplayer, added after the LED
            // displayers; it is the only displayer Dispose disposes.
            if (bitmapDisplays != null)
            {
                m_displayers = m_displayers ?? new List<IDisplayer>();
                m_displayers.Add(new TileBitmapValueLegendDisplayer(bitmapDisplays, this));
            }

            // An empty LED collection with no bitmap displays leaves an empty list; nulling it
            // lets the null checks in Prepare, Display and Dispose skip their loops.
            if (m_displayers?.Count == 0)
            {
                m_displayers = null;
            }

            m_speedVariableValueGearing = speedVariableValueGearing;
            m_speedVariableScrollGearing = speedVariableScrollGearing;

            // Only created when a speed flag is set; HandleEvent reads its multipliers only under
            // those same flags.
            if (m_speedVariableValueGearing || m_speedVariableScrollGearing)
            {
                m_speedVariableGearingCalculator = new EncoderSpeedVariableGearing(EncoderDeltaPerTurn);
            }
        }

        protected void PrepareLed(PrepareEventArgs e)
        {
            m_ledOutputHandler?.HandlePrepare(e);
        }

        protected void DisplayOnLed(ValueEventArgs e)
        {
            m_ledOutputHandler?.HandleDisplay(e);
        }

        public override void Prepare(PrepareEventArgs e)
        {
            // The LED only shows status: it takes no input, is marked valid exactly when the
            // incoming input is valid, and is lit uniformly in the base colour.
            PrepareEventArgs ledPrepareEventArgs = new PrepareEventArgs
            {
                InputValid = InputValidity.ValueInvalid,
                OutputValid = e.InputValid == InputValidity.ValueValid ? OutputValidity.ValueValid : OutputValidity.ValueInvalid,
                DisplayAs = DisplayAs.UniformRgb,
                BaseColour = e.BaseColour,
            };
            m_ledPrepareEventArgs = ledPrepareEventArgs;
            PrepareLed(ledPrepareEventArgs);
            DisplayOnLed(s_rgbOnDisplayArgs);
            // Ends any movement in progress, so the new mode starts with a fresh threshold and no
            // leftover scroll deltas.
            StopTimer();
            if (!e.Equals(m_lastPrepareValue))
            {
                m_lastPrepareValue = (PrepareEventArgs)e.Clone();
            }

            RealPrepareEventArgs realPrepareEventArgs = e as RealPrepareEventArgs;
            if (realPrepareEventArgs != null)
            {
                // The law converts between function values and encoder positions in both
                // directions, for sending in HandleEvent and for Display.
                m_law = LawBuilder.MakeMeALaw(realPrepareEventArgs, EncoderDeltaPerTurn, 0, 0.25);
                m_scalingFactor = realPrepareEventArgs.TravelMultiplier;
                m_wrapAtEndstopsMode = realPrepareEventArgs.InfiniteRotation;
                m_nullControlPosition = // null value limits enforced by tile properties UI so no further checks rqd here
                    double.IsNaN(realPrepareEventArgs.NullValue) 
                      ? default(double?) 
                      : m_law.FunctionToControl(realPrepareEventArgs.NullValue);
            }
            else
            {
                // Without a law, RealArgs mode sends 0 (see EncoderPosToFunctionValue) and Display
                // positions reset to 0.
                m_law = null;
                m_wrapAtEndstopsMode = false;
                m_scalingFactor = 1.0;
                m_nullControlPosition = default(double?);
            }
            // Order matters: invalid input wins, then a UniformRgb request gives the two-position
            // switch whatever the argument type, then delta, then scroll; anything else becomes
            // RealArgs, including non-real arguments that leave m_law null.
            if (e.InputValid != InputValidity.ValueValid)
            {
                m_processMode = ProcessMode.InputInvalid;
            }
            else if (e.DisplayAs == DisplayAs.UniformRgb)
            {
                m_processMode = ProcessMode.NotchedTwoPositionRotarySwitch;
            }
            else if (e is DeltaPrepareEventArgs)
            {
                m_processMode = ProcessMode.DeltaArgs;
            }
            else if (e is IRequiresScrollInput)
            {
                m_processMode = ProcessMode.ScrollArgs;
            }
            else
            {
                m_processMode = ProcessMode.RealArgs;
            }

            //Pass the prepare args along to the displayers
            if (m_displayers != null)
            {
                foreach (var displayer in m_displayers)
                {
                    displayer.RequestPrepare(e);
                }
            }
        }

        public override void HandleEvent(int encoderDelta)
        {
            m_lastInputTicks = Environment.TickCount;
            // Only traced; processing continues in whatever mode is set.
            if (m_lastPrepareValue == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, "HandleEvent: Prepare never called for {0}", Id);
            }

            if (!m_timerRunning) m_position = m_displayedPosition; // in case the outer layer calls for display between events
            
            // Every delta is recorded for the speed calculation, including those held back by the
            // threshold.
            m_speedVariableGearingCalculator?.StoreNewIncomingDelta(encoderDelta);

            // Determine whether we are 'moving' - clear to move if the user has already selected a direction otherwise
            // accumulate scrolls until we get 3 in a predominant direction and then clear to move.
            if (m_moving == false)
            {
                // Undetented, from rest: +1 then +1 gives m_startCount 2; a following -1 resets it
                // to -1 because it opposes the sum. Detented encoders always add, so opposing
                // clicks cancel out.
                if (((m_startCount <= 0) && (encoderDelta < 0)) || ((m_startCount >= 0) && (encoderDelta > 0)) || m_detented) // always pass through single detent movements not too fast
                {
                    m_startCount += encoderDelta;
                }
                else
                {
                    // the scroll has overcome the predicted direction.
                    m_startCount = encoderDelta;
                }
                int movementMagnitude = Math.Abs(m_startCount);

                // Undetented examples: +1, +1, +1 reach 3 and pass on 0, so only later deltas
                // move; a single +5 from rest passes 2; a single -4 passes -1. Detented, the whole
                // sum goes through, so three +1 clicks pass 3.
                if(movementMagnitude >= MoveThreshold)
                {
                    m_moving = true;
                    if (!m_detented)
                    {
                        // The direction has been determined, we need only calculate a delta away from -2 to 2..
                        encoderDelta = encoderDelta > 0 ? movementMagnitude - MoveThreshold : MoveThreshold - movementMagnitude;
                    }
                    else
                    {
                        encoderDelta = m_startCount;
                    }
                    // Reset so the next movement, after StopTimer or a touch release, counts from
                    // zero.
                    m_startCount = 0;
                }
            }

            // A zero delta, as at an exact threshold crossing, sends nothing but still re-arms the
            // timer below.
            if (m_moving && encoderDelta != 0)
            {
                switch (m_processMode)
                {
                    case ProcessMode.RealArgs:
                    {
                        Debug.Assert(m_law != null);
                        // Example: TravelMultiplier 2, fine mode, value gearing 1 and no speed
                        // gearing give a factor of 0.25, so a delta of 4 moves one position unit.
                        double gearingFactor = m_fineMode ? m_scalingFactor * FineModeFactor : m_scalingFactor;

                        gearingFactor *= m_valueGearingFactor;
                        if (m_speedVariableValueGearing)
                        {
                            gearingFactor *= m_speedVariableGearingCalculator.GetDeltaGearingMultiplier();
                        }

                        double delta = encoderDelta * gearingFactor;
                        s_trace.TraceEvent(TraceEventType.Verbose,
                            "encoderDelta {0}, applying scaling factor: {1} to give delta {2}", encoderDelta,
                            gearingFactor, delta);

                        // Applies only outside fine mode and when the null point lies strictly
                        // inside 0..96.
                        if(m_nullSensitiveGearing &&
                           m_nullControlPosition != null && 
                           !m_fineMode && 
                           m_nullControlPosition.Value > MinEncoderPos &&
                           m_nullControlPosition.Value < MaxEncoderPos)
                        {
                            var newPosition = m_position + delta;
                            // A step that would cross the null point is cut to land exactly on it:
                            // from 50.3 with null at 50, a delta of -1 becomes -0.3.
                            if ((m_position > m_nullControlPosition.Value && newPosition < m_nullControlPosition.Value) ||
                                (m_position < m_nullControlPosition.Value && newPosition > m_nullControlPosition.Value))
                            {
                                // We have reached the null point, stop at null point
                                delta = m_nullControlPosition.Value - m_position;
                                s_trace.TraceEvent(TraceEventType.Verbose, "null sensitive gearing modified delta to {0} to hit null point.", delta);
                            }
                            else
                            {
                                // Distance as a fraction of the whole range. At the null point the
                                // factor is 0.013, halfway to the zone edge it is 0.013^0.5 (about
                                // 0.114), and at the edge it is 1. A position exactly on the null
                                // point counts as no crossing, so a step away from it is scaled by
                                // 0.013.
                                double distanceFromNull = Math.Abs((m_position - m_nullControlPosition.Value) / EncoderPosRange);
                                if (distanceFromNull <= NullSensitiveGearingZoneFraction)
                                {
                                    // reduce gearing as we approach null-point - 
                                    // x ^ 0 = 1, x ^ (fraction - fraction / fraction) = x ^ (fraction - 1)
                                    // because x is between 0 and zerozonefraction the resulting factor will be between 1 and x 
                                    // as we pass from zone bouandary through to the actual null position (at the power 0).
                                    double nullSensitiveGearingFactor = Math.Pow(NullSensitiveGearingFactor, 1.0 - (distanceFromNull / NullSensitiveGearingZoneFraction));
                                    delta *= nullSensitiveGearingFactor;
                                    s_trace.TraceEvent(TraceEventType.Verbose, "null sensitive gearing modified delta by factor of {0} to {1}", nullSensitiveGearingFactor, delta);
                                }
                            }
                        }

                        m_position += delta;

                        // C# % keeps the dividend's sign: 97.5 becomes 1.5 directly, while -2
                        // stays -2 and is lifted by the range to 94. A position of exactly 0 or 96
                        // is not wrapped.
                        if (m_wrapAtEndstopsMode)
                        {
                            if(m_position < MinEncoderPos || m_position > MaxEncoderPos)
                            {
                                // Wrap round to opposite end stop
                                m_position = MinEncoderPos + ((m_position - MinEncoderPos) % EncoderPosRange);
                                if (m_position < MinEncoderPos)
                                {
                                    // This occurs when the position has moved +ve past >the< MaxEncoderPos and you mod by EncoderPosRange (96),
                                    //     so it is close to the top the top stop, but wrapping round to the bottom stop - so add the range.
                                    // OR the reverse (moving -ve off the bottom). In which case we want it to be close to the bottom stop.
                                    m_position += EncoderPosRange;
                                }
                            }
                        }

                        // Stop from spinning around endlessly past the end stops!
                        if (m_position < MinEncoderPos) m_position = MinEncoderPos;
                        else if (m_position > MaxEncoderPos) m_position = MaxEncoderPos;
                        // The clamped position goes back through the law before sending; without a
                        // law, 0 is sent.
                        Send(new RealValueEventArgs(EncoderPosToFunctionValue(m_position)));
                        break;
                    }

                    case ProcessMode.DeltaArgs:
                    {
                        // Number of encoder deltas per step of the receiving input: 96, divided by
                        // 0.125 in fine mode, then by the value gearing factor and any speed
                        // multiplier; fine mode with factor 2 gives 384.
                        double deltaAmountToUseAsEncoderDeltasPerSupapodInput = EncoderDeltaPerTurn;
                        deltaAmountToUseAsEncoderDeltasPerSupapodInput /= m_fineMode ? FineModeFactor : 1.0d;
                        deltaAmountToUseAsEncoderDeltasPerSupapodInput /= m_valueGearingFactor;
                        if (m_speedVariableValueGearing)
                        {
                            deltaAmountToUseAsEncoderDeltasPerSupapodInput /= m_speedVariableGearingCalculator.GetDeltaGearingMultiplier();
                        }

                        // Convert.ToInt32 rounds to the nearest integer, with halves going to
                        // even.
                        Send(new DeltaValueEventArgs(encoderDelta, Convert.ToInt32(deltaAmountToUseAsEncoderDeltasPerSupapodInput),1));
                        break;
                    }

                    case ProcessMode.ScrollArgs:
                    case ProcessMode.NotchedTwoPositionRotarySwitch: //for situations where you need scroll input and two position output, implemented as applying value up or down but with the ability to indicate neutral state
                    {
                        int encoderDeltaNotches = CalculateScrolledNotches(encoderDelta);

                        if (m_speedVariableScrollGearing)
                        {
                            encoderDeltaNotches *= m_speedVariableGearingCalculator.GetScrollCountMultiplier();
                        }

                        // A turn too small for a whole notch sends nothing; its deltas stay in the
                        // accumulator for the next event.
                        if (encoderDeltaNotches == 0)
                        {
                            break;
                        }

                        // The switch reports direction only: any positive count sends On and any
                        // negative count sends Off, whatever its size.
                        if (m_processMode == ProcessMode.NotchedTwoPositionRotarySwitch)
                        {
                            Send(encoderDeltaNotches > 0 ? SwitchValueEventArgs.On : SwitchValueEventArgs.Off);
                        }
                        else
                        {
                            Send(new ScrollValueEventArgs(encoderDeltaNotches));
                        }
                        break;
                    }

                    // Reached only once moving; the delta is dropped.
                    case ProcessMode.InputInvalid:
                        s_trace.TraceEvent(TraceEventType.Verbose, "Ignoring encoder delta as ProcessMode is InputInvalid");
                        break;

                    default: // nasty experience is that this can happen some times so just bring it to our attention and continue
                        PriroraAssert.Fail("EncoderPositionAssignerControl has an unknown process mode");
                        break;
                }
            }

            // Re-armed on every event, including those held back by the threshold, so the movement
            // ends only after a full delay with no input.
            StartTimer();
        }

        /// <summary>
        /// Adds the delta to the running remainder, takes whole notches rounded at the half-notch,
        /// and keeps the rest. From 0, +2 gives floor(4/4) = 1 notch and leaves -2; a further -1
        /// makes -3, giving floor(-1/4) = -1 notch and leaving +1.
        /// </summary>
        private int CalculateScrolledNotches(int encoderDelta)
        {
            m_accumulatedScrollValue += encoderDelta;

            const int halfEncoderDeltasPerNotch = EncoderDeltasPerNotch >> 1;
            // We want to specifically round away from zero,
            // i.e. +2 to +1 and -2 to -1 but do not treat sign
            // seperately as we want a one-to-one relationship
            // between encoder turn and output move at the transition
            int notches = Convert.ToInt32(Math.Floor((m_accumulatedScrollValue + halfEncoderDeltasPerNotch) / (double)EncoderDeltasPerNotch));
            m_accumulatedScrollValue -= notches * EncoderDeltasPerNotch;

            return notches;
        }

        /// <summary>
        /// Called by the linked touch control. The state is recorded for Display and sent on; a
        /// release clears movement and partial notches but leaves the timer running.
        /// </summary>
        public void HandleTouchEvent(bool touched)
        {
            m_touched = touched;
            Send(touched ? TouchValueEventArgs.TouchOn : TouchValueEventArgs.TouchOff);

            if (!touched)
            {
                m_moving = false;
                m_accumulatedScrollValue = 0;
            }
        }

        /// <summary>
        /// Takes effect from the next delta in RealArgs and DeltaArgs; scroll modes ignore it.
        /// </summary>
        void ISupportsFineAdjust.SetFineMode(bool fineMode)
        {
            m_fineMode = fineMode;
        }

        public override void Display(ValueEventArgs e)
        {
            var realArgs = e as RealValueEventArgs;
            // Only traced; the value is still forwarded to the displayers.
            if (realArgs == null && m_processMode == ProcessMode.RealArgs)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "EncoderPositionAssignerControl received unsupported type {0} to display.", e.GetType());
            }
            // Without a law or a real value the position becomes 0, and HandleEvent starts from it
            // if no movement is running.
            if (m_law != null && realArgs != null)
            {
                m_displayedPosition = m_law.FunctionToControl(realArgs.RealValue);
            }
            else
            {
                m_displayedPosition = 0;
                // This could be valid if soutput not routed
            }
            var touched = m_touched;
            // Milliseconds since the last HandleEvent, null before the first; int subtraction with
            // a uint cast stays correct across TickCount wrap-around in the default unchecked
            // context.
            var timeSinceInput = m_lastInputTicks == null ? default(uint?) : (uint)(Environment.TickCount - (int)m_lastInputTicks);

            if (m_displayers != null)
            {
                foreach (var displayer in m_displayers)
                {
                    displayer.RequestDisplayValue(e, touched, timeSinceInput);
                }
            }
        }

        /// <summary>
        /// Sends a touch-off only if the last touch state was touched; m_touched itself is left
        /// unchanged.
        /// </summary>
        protected override void ProcessDisconnection()
        {
            if (m_touched == true)
            {
                Send(TouchValueEventArgs.TouchOff);
            }
        }

        public void HandleTileDisconnect()
        {
            this.ProcessDisconnection();
        }

        private double EncoderPosToFunctionValue(double encoderPos)
        {
            if (m_law != null)
            {
                return m_law.ControlToFunction(encoderPos);
            }
            s_trace.TraceEvent(TraceEventType.Error, "EncoderPosToFunctionValue called but law is null");
            return 0;
        }


        /// <summary>
        /// Runs on a thread-pool thread after the quiet period and ends the movement through
        /// StopTimer; errors are traced and rethrown only when unhandled exceptions are set to
        /// terminate the process.
        /// </summary>
        private void TimerCallback(object o)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("TimerCallback");
                StopTimer();
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "TimerCallback failed with {0}", e);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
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
        /// One-shot: the period is Infinite and each call replaces the pending due time.
        /// </summary>
        private void StartTimer()
        {
            int endMoveDelay = m_detented ? DetentedEncoderEndMoveDelay : EndMoveDelay;
            m_timer.Change(endMoveDelay, Timeout.Infinite);
            m_timerRunning = true;
        }

        /// <summary>
        /// Shared reset for Prepare and the timer callback: clears movement and partial notches,
        /// then disarms the timer.
        /// </summary>
        private void StopTimer()
        {
            m_moving = false;
            m_timerRunning = false;
            m_accumulatedScrollValue = 0;
            m_timer.Change(Timeout.Infinite, Timeout.Infinite);
        }



        /// <summary>
        /// Disposes the timer and the bitmap legend displayer the constructor created; LED
        /// displayers passed in are left alone.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                m_timer.Dispose();
                if (m_displayers != null)
                {
                    foreach (var displayer in m_displayers)
                    {
                        if (displayer is TileBitmapValueLegendDisplayer disposableDisplayer)
                        {
                            disposableDisplayer.Dispose();
                        }
                    }
                }
            }
        }



        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
