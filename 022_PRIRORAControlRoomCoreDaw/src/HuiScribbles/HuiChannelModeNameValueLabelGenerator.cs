/*
 * Builds the channel-mode name/value scribbles for one port. Each channel gets a temporary-display
 * scribble, an LED that mirrors whether temporary text is showing, a press switch that holds that
 * text on screen, and a hold-extend LED driven by the same switch. The scribbles must exist before
 * CreateDisplayFunctionsAndTempTextHoldControls iterates them. The default and temporary name
 * handlers are created last and write back through this generator. In the nested hold-extend
 * function, each press turns its LED on and restarts a 3000 ms one-shot timer, so the LED goes off
 * 3 s after the last press.
 */
using Regularity = PRIRORA.Regularity.Daw.DefaultClientGroup.HuiChannelMode;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Daw.FineMode;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    public class HuiChannelModeNameValueLabelGenerator : NameValueLabelGenerator
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(HuiChannelModeNameValueLabelGenerator), SourceLevels.Information);

        public HuiChannelModeNameValueLabelGenerator(int port, SelectAssignModeHandler modeHandler) : base(port)
        {
            // Must run first, because the next call iterates ScribbleFunctions to attach LEDs and
            // switches per channel.
            CreateNameValueScribbleFunctions("ChanModeNameValue");
            CreateDisplayFunctionsAndTempTextHoldControls();

            DefaultNameValueScribHandler = new HuiChannelModeDefaultNameScribbleGenerator(PortRegular, modeHandler, this);
            TempNameValueScribHandler = new HuiChannelModeTempNameScribbleGenerator(PortRegular, modeHandler, this);
        }
        
        private void CreateDisplayFunctionsAndTempTextHoldControls()
        {
            foreach (KeyValuePair<int, TempTimedDisplayScribble> scribbleFunction in ScribbleFunctions)
            {
                int regular = scribbleFunction.Key;

                ReadonlyLedAssignerFunction tempDisplayLed = new ReadonlyLedAssignerFunction("NameValueShowingTempDisplayText",
                                                                                             Regularity.NameValueShowingTempDisplayText.Regularity,
                                                                                             regular,
                                                                                             0,
                                                                                             LedStatus.Off);

                // Each loop pass declares its own tempDisplayLed, so every closure drives the LED
                // of its own channel.
                scribbleFunction.Value.DisplayingTempTextChanged += (o, arg) => tempDisplayLed.SendLedStatusToDisplays(arg.BoolValue ? LedStatus.On : LedStatus.Off); 

                PressSwitchAssignerFunction pressSwitchFunction = new PressSwitchAssignerFunction("NameValueHoldTempDisplayText",
                                                                                                     Regularity.NameValueHoldTempDisplayText.Regularity,
                                                                                                     regular,
                                                                                                     0);
                // One handler serves all channels and uses the sender's Regular to pick the
                // scribble.
                pressSwitchFunction.IsPressedChanged += HoldFunctionIsPressedChanged;

                // Shares the press switch with HoldFunctionIsPressedChanged, so one press both
                // holds the text and lights the hold-extend LED.
                new ChannelModeVPotTouchHoldExtendAssignerFunction("NameValueHoldExtend",
                                                                   Regularity.NameValueHoldExtend.Regularity,
                                                                   regular,
                                                                   0,
                                                                   pressSwitchFunction);
            }
        }

        private void HoldFunctionIsPressedChanged(object sender, EventArgs e)
        {
            if (sender is PressSwitchAssignerFunction pressSwitchFunction)
            {
                // Holds the temporary text while the switch is pressed and releases it when it is
                // let go; a regular missing from ScribbleFunctions would throw
                // KeyNotFoundException.
                ScribbleFunctions[pressSwitchFunction.Regular].SetTempTextIsHeld(pressSwitchFunction.IsPressedByControl);
            }
        }
        
        private class ChannelModeVPotTouchHoldExtendAssignerFunction : ReadonlyLedAssignerFunction, IDisposable
        {
            private const int HoldReleaseTimeMs = 3000;

            public ChannelModeVPotTouchHoldExtendAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, PressSwitchAssignerFunction pressSwitchFunction) : base(name, regularity, regular, index, LedStatus.Off)
            {
                m_pressSwitchAssignerFunction = pressSwitchFunction;
                // This constructor leaves the timer disarmed until OnIsPressedChanged calls
                // Change.
                m_revertTextTimer = new System.Threading.Timer(HoldReleaseCallback);
                m_pressSwitchAssignerFunction.IsPressedChanged += OnIsPressedChanged;
            }

            /// <summary>
            /// Acts only on presses; releases are ignored and the LED stays on until the timer
            /// fires.
            /// </summary>
            private void OnIsPressedChanged(object sender, EventArgs e)
            {
                bool isPressed = m_pressSwitchAssignerFunction.IsPressedByControl;
                lock (m_lock)
                {
                    if (isPressed)
                    {
                        // Sends On only on the transition to held, so repeated presses do not
                        // resend the LED status.
                        if (!m_touchHeld)
                        {
                            m_touchHeld = true;
                            OnTouchHeldChanged();
                        }

                        // Each press restarts the one-shot timer, so presses at 0 s and 2 s switch
                        // the LED off at 5 s.
                        m_revertTextTimer.Change(HoldReleaseTimeMs, -1);
                    }
                }
            }

            /// <summary>
            /// Runs on a thread-pool thread; taking the lock stops it from interleaving with a
            /// press that is re-arming the timer.
            /// </summary>
            private void HoldReleaseCallback(object state)
            {
                try
                {
                    ThreadManager.AddAndSetDebugName(nameof(ChannelModeVPotTouchHoldExtendAssignerFunction) + "." + nameof(HoldReleaseCallback));

                    lock (m_lock)
                    {
                        m_touchHeld = false;
                        OnTouchHeldChanged();
                    }
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(HoldReleaseCallback)} failed with {e}");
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

            private void OnTouchHeldChanged()
            {
                SendLedStatusToDisplays(m_touchHeld ? LedStatus.On : LedStatus.Off);
            }
            
            [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                {
                    m_revertTextTimer.Dispose();
                }
            }

            private readonly System.Threading.Timer m_revertTextTimer;
            private readonly PressSwitchAssignerFunction m_pressSwitchAssignerFunction;
            /// <summary>
            /// Mirrors the LED state; true from the first press until the timer fires.
            /// </summary>
            private bool m_touchHeld;
            private readonly object m_lock = new object();
        }
    }
}
