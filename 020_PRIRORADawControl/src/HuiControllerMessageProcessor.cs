/*
 * Decodes controller messages that arrive from the DAW over the HUI protocol and turns them into
 * action-handler calls on the owning HuiProtocolHandler. ProcessControllerMessage first asks
 * DawControlMessageHuiEx whether the controller number belongs to a fader or knob. If it does, the
 * value goes to ProcessFaderOrKnobFromControllerValue. Otherwise the controller is either a zone
 * select, which is only remembered, or zone data, which ProcessLedStateFromControllerValue decodes
 * against the remembered zone. Both paths keep state between calls: a zone select must come before
 * the LED data it qualifies, and a fader MSB is stored until its LSB arrives, when the combined
 * position is converted to decibels and published. V-pot values update the handler's ring LEDs,
 * and status-info switches can also drive the handler's timecode processor.
 */
namespace PRIRORA.DawControl
{
    using Severity;

    using System;
    using NetworkTypes;

    #region Usings

    #endregion

    /// <summary>
    /// Handles controller messages (CC on midi channel 0) received from the DAW.
    /// </summary>
    public class HuiControllerMessageProcessor
    {
        #region Fields

        /// <summary>
        /// Shared by every instance. ProcessControllerMessage checks its switch before formatting
        /// the verbose per-message trace, so that trace costs little when verbose tracing is off.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(HuiControllerMessageProcessor));

        /// <summary>
        /// One gain law, built for the HUI DAW type and shared by all instances. It converts the
        /// combined fader positions received from the DAW into decibel gains.
        /// </summary>
        private static readonly DawFaderGainLaw s_huiFaderGainLaw = new DawFaderGainLaw(DawType.Hui);

        /// <summary>
        /// Owning protocol handler. Every decoded message is delivered through its
        /// InvokeActionHandler, UpdateVPotLeds or TimecodeProcessor members, so this class keeps no
        /// listeners of its own.
        /// </summary>
        private readonly HuiProtocolHandler m_handler;

        /// <summary>
        /// Most recent fader MSB for each channel index, sized to the number of port channels. A
        /// FaderMsb message writes an entry and the following FaderLsb reads it without clearing
        /// it. An LSB with no preceding MSB therefore combines with the last MSB stored for that
        /// channel, or with 0 before any has arrived. Indexes outside 0 to NumPortChannels - 1
        /// throw IndexOutOfRangeException.
        /// </summary>
        private readonly int[] m_lastFaderMsbValue = new int[DawProtocolHandler.NumPortChannels];

        /// <summary>
        /// Zone chosen by the last SwitchZoneControl message. It stays selected until the next one,
        /// so several SwitchZoneData messages may follow a single zone select. It is 0 until the
        /// first zone select arrives.
        /// </summary>
        private int m_selectedSwitchZone;

        #endregion

        #region Constructors and Destructors

        /// <summary>Initializes a new instance of the <see cref="HuiControllerMessageProcessor"/> class.</summary>
        /// <param name="handler">The HUI protocol handler instance that owns this processor.</param>
        public HuiControllerMessageProcessor(HuiProtocolHandler handler)
        {
            // Stored as given; every dispatch in this class goes through this handler.
            m_handler = handler;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Processes a controller message.
        /// </summary>
        /// <param name="controller">
        /// The controller.
        /// </param>
        /// <param name="value">
        /// The value of the controller.
        /// </param>
        public void ProcessControllerMessage(int controller, int value)
        {
            // Checking the switch first keeps the controller and value from being boxed and
            // formatted when verbose tracing is off.
            if (s_trace.Switch.ShouldTrace(System.Diagnostics.TraceEventType.Verbose))
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "ProcessControllerMessage got controller 0x{0:X}, value 0x{1:X}", controller, value);
            }

            // A non-null result means the controller number belongs to a fader or knob. It
            // supplies both the message type and the channel or knob index, so the controller
            // number itself is not needed further down.
            var faderOrKnob = DawControlMessageHuiEx.GetFaderOrKnobMessageFromController(controller);
            // Fader and knob controllers are checked before the zone controllers, so a controller
            // number found by the lookup never reaches the switch below.
            if (faderOrKnob != null)
            {
                ProcessFaderOrKnobFromControllerValue(faderOrKnob.MessageType, faderOrKnob.Index, value);
            }
            else
            {
                // What is left is either the zone selector or the zone data carrier. Zone data
                // only has meaning relative to the zone stored by an earlier SwitchZoneControl.
                switch (controller)
                {
                    // Switch zone controller
                    case HuiProtocolConstants.Controller.SwitchZoneControl:
                        // Only stored; no action is raised until a SwitchZoneData message arrives.
                        // The value is not range checked. An unrecognised zone raises nothing
                        // later, unless it is at or below Zone.Window8, in which case it is
                        // decoded as a channel strip.
                        m_selectedSwitchZone = value;
                        break;

                    // LED state controller
                    case HuiProtocolConstants.Controller.SwitchZoneData:
                        // Decoded against m_selectedSwitchZone, so it must come after the zone
                        // select it belongs to.
                        ProcessLedStateFromControllerValue(value);
                        break;

                    // Any other controller number is traced as an error and otherwise ignored, and
                    // the selected zone is left unchanged.
                    default:
                        // The interpolated message string is built for every unknown controller,
                        // whatever the trace level.
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"Unknown controller value {controller}");
                        break;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Handles the fader and knob controllers identified in ProcessControllerMessage; msg
        /// selects the kind of control and idx its channel or knob index. A fader arrives as two
        /// messages, MSB then LSB, and only the LSB produces output. A knob produces output on each
        /// message. Message types without a case here fall out of the switch with no action and no
        /// trace.
        /// </summary>
        private void ProcessFaderOrKnobFromControllerValue(DawControlMessage msg, int idx, int value)
        {
            switch (msg)
            {
                case DawControlMessage.FaderMsb:
                    // The MSB alone raises nothing. It waits here for the matching LSB of the same
                    // channel.
                    m_lastFaderMsbValue[idx] = value;
                    break;
                // The LSB completes the pair. The stored MSB for this channel and this value are
                // combined into one fader position, converted to decibels by the HUI gain law and
                // published as a Fader action carrying a double. If the DAW sent an LSB for a
                // channel before any MSB, the combination uses 0 as the MSB.
                case DawControlMessage.FaderLsb:
                    int chan = idx;
                    int msbValue = m_lastFaderMsbValue[chan];
                    int lsbValue = value;

                    // The argument order is MSB first, then LSB.
                    int tenBitFaderPos = HuiMidiSequenceBuilder.CombineLsbMsbToTenBitValue(msbValue, lsbValue);
                    double gainDb = s_huiFaderGainLaw.DawFaderPosToDb(tenBitFaderPos);

                    // The published value is the decibel gain, not the raw position, so consumers
                    // of Fader actions see the gain law's output.
                    m_handler.InvokeActionHandler(DawControlMessage.Fader, chan, new DoubleDawControlValue(gainDb));
                    break;

                case DawControlMessage.ChVPot:
                    // Each V-pot kind is passed together with its matching LED message, so
                    // UpdateVPotLeds can handle both the knob and its LED ring for that index. The
                    // cast to byte keeps only the low eight bits of the value.
                    m_handler.UpdateVPotLeds(idx, (byte)value, DawControlMessage.ChVPot, DawControlMessage.ChVPotLed);
                    break;
                case DawControlMessage.PluginVPot1:
                    m_handler.UpdateVPotLeds(idx, (byte)value, DawControlMessage.PluginVPot1, DawControlMessage.PluginVPotLed1);
                    break;
                case DawControlMessage.PluginVPot2:
                    m_handler.UpdateVPotLeds(idx, (byte)value, DawControlMessage.PluginVPot2, DawControlMessage.PluginVPotLed2);
                    break;
                case DawControlMessage.PluginVPot3:
                    m_handler.UpdateVPotLeds(idx, (byte)value, DawControlMessage.PluginVPot3, DawControlMessage.PluginVPotLed3);
                    break;
                case DawControlMessage.PluginVPot4:
                    m_handler.UpdateVPotLeds(idx, (byte)value, DawControlMessage.PluginVPot4, DawControlMessage.PluginVPotLed4);
                    break;
                case DawControlMessage.PluginScrollVPot:
                    // The plugin scroll knob is recognised as a knob controller but has no action
                    // here; it is only traced as a warning.
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "ProcessFaderOrKnobFromControllerValue called with plugin area scroll controller value 0x{0:X}", value);
                    break;
            }
        }

        /// <summary>
        /// Decodes one SwitchZoneData value against the zone from the last SwitchZoneControl. One
        /// mask bit gives the on/off state and the remaining bits identify the switch within the
        /// zone. Each zone block maps those switch numbers to DawControlMessage values and raises
        /// them on channel 0 with the on/off state. Zones at or below Zone.Window8 are channel
        /// strips, decoded last with the channel taken from the zone number. The blocks are
        /// separate if statements rather than else-if, so every block whose condition holds for the
        /// stored zone runs.
        /// </summary>
        private void ProcessLedStateFromControllerValue(int value)
        {
            // If the on-mask bit is set in value the state is LedOn, otherwise LedOff. The same
            // value with that bit cleared is the switch number, so the on and off reports of one
            // switch share a switch number.
            DawControlValue onOffValue = (value & HuiProtocolConstants.ControllerData.SwitchLedOnMask) != 0 ? LedDawControlValue.LedOn : LedDawControlValue.LedOff;
            int led = value & ~HuiProtocolConstants.ControllerData.SwitchLedOnMask;

            // Transport
            if (m_selectedSwitchZone == HuiProtocolConstants.Zone.Transport)
            {
                // Global switches have no channel, so every call in this and the following
                // named-zone blocks passes channel 0.
                switch (led)
                {
                    case HuiProtocolConstants.Led.Transport.Rw:
                        m_handler.InvokeActionHandler(DawControlMessage.TcRw, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Transport.Fw:
                        m_handler.InvokeActionHandler(DawControlMessage.TcFw, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Transport.Stop:
                        m_handler.InvokeActionHandler(DawControlMessage.TcStop, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Transport.Play:
                        m_handler.InvokeActionHandler(DawControlMessage.TcPlay, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Transport.Rec:
                        m_handler.InvokeActionHandler(DawControlMessage.TcRec, 0, onOffValue);
                        break;
                    default:
                        // Unrecognised switch numbers are only traced at verbose level. The trace
                        // prints the whole value, including the on/off bit, not the masked switch
                        // number.
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Undefined switch in Transport group {0}", value);
                        break;
                }
            }

            // Transport Edit
            if (m_selectedSwitchZone == HuiProtocolConstants.Zone.TransportEdit)
            {
                switch (led)
                {
                    case HuiProtocolConstants.Led.TransportEdit.Rtz:
                        m_handler.InvokeActionHandler(DawControlMessage.TcRtz, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.TransportEdit.End:
                        m_handler.InvokeActionHandler(DawControlMessage.TcEnd, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.TransportEdit.OnLine:
                        m_handler.InvokeActionHandler(DawControlMessage.TcOnLine, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.TransportEdit.Loop:
                        m_handler.InvokeActionHandler(DawControlMessage.TcLoop, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.TransportEdit.Punch:
                        m_handler.InvokeActionHandler(DawControlMessage.TcPunch, 0, onOffValue);
                        break;
                    default:
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Undefined switch in Transport Edit group {0}", value);
                        break;
                }
            }

            // Transport Edit Audition
            if (m_selectedSwitchZone == HuiProtocolConstants.Zone.TransportEditAudition)
            {
                switch (led)
                {
                    case HuiProtocolConstants.Led.TransportEditAudition.Aud:
                        m_handler.InvokeActionHandler(DawControlMessage.TcAud, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.TransportEditAudition.Pre:
                        m_handler.InvokeActionHandler(DawControlMessage.TcPre, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.TransportEditAudition.In:
                        m_handler.InvokeActionHandler(DawControlMessage.TcIn, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.TransportEditAudition.Out:
                        m_handler.InvokeActionHandler(DawControlMessage.TcOut, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.TransportEditAudition.Post:
                        m_handler.InvokeActionHandler(DawControlMessage.TcPost, 0, onOffValue);
                        break;
                    default:
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Undefined switch in Transport Edit Audition group {0}", value);
                        break;
                }
            }

            // Status/Info switches
            if (m_selectedSwitchZone == HuiProtocolConstants.Zone.StatusInfo)
            {
                // Unlike the other named zones, this switch has no default, so unrecognised
                // status-info switches are dropped without a trace.
                switch (led)
                {
                    case HuiProtocolConstants.Led.StatusInfo.Timecode:
                        // The three timecode-format switches do more than raise their action. When
                        // the handler has timecode processing enabled, they also set the matching
                        // format LED on the handler's timecode processor. The state passed is true
                        // exactly when the LED value is LedOn.
                        m_handler.InvokeActionHandler(DawControlMessage.SiTimecode, 0, onOffValue);
                        if (m_handler.ShouldProcessTimecodeMessages)
                        {
                            bool state = onOffValue == LedDawControlValue.LedOn;
                            m_handler.TimecodeProcessor.SetFormatLedState(HuiTimecodeMessageProcessor.Format.Smpte, state);
                        }

                        break;
                    case HuiProtocolConstants.Led.StatusInfo.FeetFrames:
                        m_handler.InvokeActionHandler(DawControlMessage.SiFeetFrames, 0, onOffValue);
                        if (m_handler.ShouldProcessTimecodeMessages)
                        {
                            bool state = onOffValue == LedDawControlValue.LedOn;
                            m_handler.TimecodeProcessor.SetFormatLedState(HuiTimecodeMessageProcessor.Format.FeetFrames, state);
                        }

                        break;
                    case HuiProtocolConstants.Led.StatusInfo.Beats:
                        // Beats are more bar-beats really, in practice
                        m_handler.InvokeActionHandler(DawControlMessage.SiBarBeats, 0, onOffValue);
                        if (m_handler.ShouldProcessTimecodeMessages)
                        {
                            bool state = onOffValue == LedDawControlValue.LedOn;
                            m_handler.TimecodeProcessor.SetFormatLedState(HuiTimecodeMessageProcessor.Format.BarBeats, state);
                            // Only the bar-beats switch also re-publishes the current timecode
                            // string as a Timecode action, right after its format LED changes. The
                            // SMPTE and feet-frames switches do not do this.
                            m_handler.InvokeActionHandler(DawControlMessage.Timecode, 0, new StringDawControlValue(m_handler.TimecodeProcessor.GetCurrentTimecodeString()));
                        }

                        break;
                    case HuiProtocolConstants.Led.StatusInfo.RudeSolo:
                        m_handler.InvokeActionHandler(DawControlMessage.SiRudeSolo, 0, onOffValue);
                        break;
                }
            }

            // Auto Enable
            if (m_selectedSwitchZone == HuiProtocolConstants.Zone.AutoEnable)
            {
                switch (led)
                {
                    case HuiProtocolConstants.Led.AutoEnable.Plugin:
                        m_handler.InvokeActionHandler(DawControlMessage.AePlugin, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.AutoEnable.Pan:
                        m_handler.InvokeActionHandler(DawControlMessage.AePan, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.AutoEnable.Fader:
                        m_handler.InvokeActionHandler(DawControlMessage.AeFader, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.AutoEnable.SendMute:
                        m_handler.InvokeActionHandler(DawControlMessage.AeSendMute, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.AutoEnable.Send:
                        m_handler.InvokeActionHandler(DawControlMessage.AeSend, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.AutoEnable.Mute:
                        m_handler.InvokeActionHandler(DawControlMessage.AeMute, 0, onOffValue);
                        break;
                    default:
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Undefined switch in Auto Enable group {0}", value);
                        break;
                }
            }

            // Auto Mode switches
            if (m_selectedSwitchZone == HuiProtocolConstants.Zone.AutoMode)
            {
                // Each automation mode button is reported here as its own on/off message. The
                // per-channel Auto case at the end instead decodes a single mode from bits.
                switch (led)
                {
                    case HuiProtocolConstants.Led.AutoMode.Trim:
                        m_handler.InvokeActionHandler(DawControlMessage.AmTrim, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.AutoMode.Latch:
                        m_handler.InvokeActionHandler(DawControlMessage.AmLatch, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.AutoMode.Read:
                        m_handler.InvokeActionHandler(DawControlMessage.AmRead, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.AutoMode.Off:
                        m_handler.InvokeActionHandler(DawControlMessage.AmOff, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.AutoMode.Write:
                        m_handler.InvokeActionHandler(DawControlMessage.AmWrite, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.AutoMode.Touch:
                        m_handler.InvokeActionHandler(DawControlMessage.AmTouch, 0, onOffValue);
                        break;
                    default:
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Undefined switch in Auto Mode switches group {0}", value);
                        break;
                }
            }

            // Status/Group switches
            if (m_selectedSwitchZone == HuiProtocolConstants.Zone.Status)
            {
                switch (led)
                {
                    case HuiProtocolConstants.Led.Status.Phase:
                        m_handler.InvokeActionHandler(DawControlMessage.StPhase, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Status.Monitor:
                        m_handler.InvokeActionHandler(DawControlMessage.StMonitor, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Status.Auto:
                        m_handler.InvokeActionHandler(DawControlMessage.StAuto, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Status.Suspend:
                        m_handler.InvokeActionHandler(DawControlMessage.StSuspend, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Status.Create:
                        m_handler.InvokeActionHandler(DawControlMessage.StCreate, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Status.Group:
                        m_handler.InvokeActionHandler(DawControlMessage.StGroup, 0, onOffValue);
                        break;
                    default:
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Undefined switch in Status/Group switches group {0}", value);
                        break;
                }
            }

            // Edit switches
            if (m_selectedSwitchZone == HuiProtocolConstants.Zone.Edit)
            {
                switch (led)
                {
                    case HuiProtocolConstants.Led.Edit.Paste:
                        m_handler.InvokeActionHandler(DawControlMessage.EdPaste, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Edit.Cut:
                        m_handler.InvokeActionHandler(DawControlMessage.EdCut, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Edit.Capture:
                        m_handler.InvokeActionHandler(DawControlMessage.EdCapture, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Edit.Delete:
                        m_handler.InvokeActionHandler(DawControlMessage.EdDelete, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Edit.Copy:
                        m_handler.InvokeActionHandler(DawControlMessage.EdCopy, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Edit.Separate:
                        m_handler.InvokeActionHandler(DawControlMessage.EdSeparate, 0, onOffValue);
                        break;
                    default:
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Undefined switch in Edit switches group {0}", value);
                        break;
                }
            }

            // Function key switches
            if (m_selectedSwitchZone == HuiProtocolConstants.Zone.Function)
            {
                // Function keys 1 to 8 map one-to-one to F1 to F8.
                switch (led)
                {
                    case HuiProtocolConstants.Led.FunctionKey.Function1:
                        m_handler.InvokeActionHandler(DawControlMessage.F1, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.FunctionKey.Function2:
                        m_handler.InvokeActionHandler(DawControlMessage.F2, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.FunctionKey.Function3:
                        m_handler.InvokeActionHandler(DawControlMessage.F3, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.FunctionKey.Function4:
                        m_handler.InvokeActionHandler(DawControlMessage.F4, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.FunctionKey.Function5:
                        m_handler.InvokeActionHandler(DawControlMessage.F5, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.FunctionKey.Function6:
                        m_handler.InvokeActionHandler(DawControlMessage.F6, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.FunctionKey.Function7:
                        m_handler.InvokeActionHandler(DawControlMessage.F7, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.FunctionKey.Function8:
                        m_handler.InvokeActionHandler(DawControlMessage.F8, 0, onOffValue);
                        break;
                    default:
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Undefined switch in function key group {0}", value);
                        break;
                }
            }

            // Plug-in control switches
            if (m_selectedSwitchZone == HuiProtocolConstants.Zone.PluginControl)
            {
                // This zone has twelve switch numbers. The four with Unknown names are still
                // forwarded, as PluginUnknown1 to PluginUnknown4, rather than traced.
                switch (led)
                {
                    case HuiProtocolConstants.Led.PluginControl.InsertParam:
                        m_handler.InvokeActionHandler(DawControlMessage.PluginInsertParam, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.PluginControl.Assign:
                        m_handler.InvokeActionHandler(DawControlMessage.PluginAssign, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.PluginControl.Sel1:
                        m_handler.InvokeActionHandler(DawControlMessage.PluginSel1, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.PluginControl.Sel2:
                        m_handler.InvokeActionHandler(DawControlMessage.PluginSel2, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.PluginControl.Sel3:
                        m_handler.InvokeActionHandler(DawControlMessage.PluginSel3, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.PluginControl.Sel4:
                        m_handler.InvokeActionHandler(DawControlMessage.PluginSel4, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.PluginControl.Bypass:
                        m_handler.InvokeActionHandler(DawControlMessage.PluginBypass, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.PluginControl.Compare:
                        m_handler.InvokeActionHandler(DawControlMessage.PluginCompare, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.PluginControl.Unknown1:
                        m_handler.InvokeActionHandler(DawControlMessage.PluginUnknown1, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.PluginControl.Unknown2:
                        m_handler.InvokeActionHandler(DawControlMessage.PluginUnknown2, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.PluginControl.Unknown3:
                        m_handler.InvokeActionHandler(DawControlMessage.PluginUnknown3, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.PluginControl.Unknown4:
                        m_handler.InvokeActionHandler(DawControlMessage.PluginUnknown4, 0, onOffValue);
                        break;
                    default:
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Undefined switch in Plugin Ctrl group {0}", value);
                        break;
                }
            }

            // Banks/channel switches
            if (m_selectedSwitchZone == HuiProtocolConstants.Zone.Banks)
            {
                // Bank and channel scrolling switches. When these same messages are sent out,
                // HuiDawMessagePortBehaviour routes them to the first port only.
                switch (led)
                {
                    case HuiProtocolConstants.Led.Banks.ChanLeft:
                        m_handler.InvokeActionHandler(DawControlMessage.BanksChanLeft, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Banks.ChanRight:
                        m_handler.InvokeActionHandler(DawControlMessage.BanksChanRight, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Banks.BankLeft:
                        m_handler.InvokeActionHandler(DawControlMessage.BanksBankLeft, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Banks.BankRight:
                        m_handler.InvokeActionHandler(DawControlMessage.BanksBankRight, 0, onOffValue);
                        break;
                    default:
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Undefined switch in Bank/Channel group {0}", value);
                        break;
                }
            }

            // Cursor/Transport
            if (m_selectedSwitchZone == HuiProtocolConstants.Zone.CursorTransport)
            {
                switch (led)
                {
                    case HuiProtocolConstants.Led.Cursor.Down:
                        m_handler.InvokeActionHandler(DawControlMessage.CursorDown, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Cursor.Left:
                        m_handler.InvokeActionHandler(DawControlMessage.CursorLeft, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Cursor.Mode:
                        m_handler.InvokeActionHandler(DawControlMessage.CursorMode, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Cursor.Right:
                        m_handler.InvokeActionHandler(DawControlMessage.CursorRight, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Cursor.Up:
                        m_handler.InvokeActionHandler(DawControlMessage.CursorUp, 0, onOffValue);
                        break;
                    // The cursor zone also carries scrub and shuttle, which are matched with the
                    // Transport LED constants. C# requires every case constant in this switch to
                    // be distinct, so these cannot share a number with the cursor switches.
                    case HuiProtocolConstants.Led.Transport.Scrub:
                        m_handler.InvokeActionHandler(DawControlMessage.TcScrub, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Transport.Shuttle:
                        m_handler.InvokeActionHandler(DawControlMessage.TcShuttle, 0, onOffValue);
                        break;
                    default:
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Undefined switch in Cursor/Transport group {0}", value);
                        break;
                }
            }

            // Window
            if (m_selectedSwitchZone == HuiProtocolConstants.Zone.Window)
            {
                switch (led)
                {
                    case HuiProtocolConstants.Led.Window.Mix:
                        m_handler.InvokeActionHandler(DawControlMessage.WsMix, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Window.Edit:
                        m_handler.InvokeActionHandler(DawControlMessage.WsEdit, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Window.Trans:
                        m_handler.InvokeActionHandler(DawControlMessage.WsTrans, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Window.Mem:
                        m_handler.InvokeActionHandler(DawControlMessage.WsMem, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Window.Status:
                        m_handler.InvokeActionHandler(DawControlMessage.WsStatus, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Window.Alt:
                        m_handler.InvokeActionHandler(DawControlMessage.WsAlt, 0, onOffValue);
                        break;
                    default:
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Undefined switch in Window group {0}", value);
                        break;
                }
            }

            // Send select
            if (m_selectedSwitchZone == HuiProtocolConstants.Zone.SendSelect)
            {
                // Output and input are sent only on the first port when going out, while pan and
                // the five sends go to all ports, as HuiDawMessagePortBehaviour decides.
                switch (led)
                {
                    case HuiProtocolConstants.Led.SendSelect.Output:
                        m_handler.InvokeActionHandler(DawControlMessage.CsOutput, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.SendSelect.Input:
                        m_handler.InvokeActionHandler(DawControlMessage.CsInput, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.SendSelect.Pan:
                        m_handler.InvokeActionHandler(DawControlMessage.CsPan, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.SendSelect.SendE:
                        m_handler.InvokeActionHandler(DawControlMessage.CsSendE, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.SendSelect.SendD:
                        m_handler.InvokeActionHandler(DawControlMessage.CsSendD, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.SendSelect.SendC:
                        m_handler.InvokeActionHandler(DawControlMessage.CsSendC, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.SendSelect.SendB:
                        m_handler.InvokeActionHandler(DawControlMessage.CsSendB, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.SendSelect.SendA:
                        m_handler.InvokeActionHandler(DawControlMessage.CsSendA, 0, onOffValue);
                        break;
                    default:
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Undefined switch in Send Select group {0}", value);
                        break;
                }
            }

            // Keyboard
            if (m_selectedSwitchZone == HuiProtocolConstants.Zone.Keyboard)
            {
                switch (led)
                {
                    case HuiProtocolConstants.Led.Keyboard.Ctrl:
                        // Keyboard modifier switches are reported with Ed-prefixed messages.
                        m_handler.InvokeActionHandler(DawControlMessage.EdCtrl, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Keyboard.Shift:
                        m_handler.InvokeActionHandler(DawControlMessage.EdShift, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Keyboard.Mode:
                        m_handler.InvokeActionHandler(DawControlMessage.EdMode, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Keyboard.Undo:
                        m_handler.InvokeActionHandler(DawControlMessage.EdUndo, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Keyboard.Alt:
                        m_handler.InvokeActionHandler(DawControlMessage.EdAlt, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Keyboard.Option:
                        m_handler.InvokeActionHandler(DawControlMessage.EdOption, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Keyboard.Tool:
                        m_handler.InvokeActionHandler(DawControlMessage.EdTool, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Keyboard.Save:
                        m_handler.InvokeActionHandler(DawControlMessage.EdSave, 0, onOffValue);
                        break;
                    default:
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Undefined switch in Keyboard group {0}", value);
                        break;
                }
            }

            // Assign Select
            if (m_selectedSwitchZone == HuiProtocolConstants.Zone.AssignSelect)
            {
                switch (led)
                {
                    case HuiProtocolConstants.Led.AssignSelect.Assign:
                        // Assign Select is a different zone from Send Select, although both report
                        // Cs-prefixed messages.
                        m_handler.InvokeActionHandler(DawControlMessage.CsAssign, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.AssignSelect.Default:
                        m_handler.InvokeActionHandler(DawControlMessage.CsDefault, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.AssignSelect.Suspend:
                        m_handler.InvokeActionHandler(DawControlMessage.CsSuspend, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.AssignSelect.Flip:
                        m_handler.InvokeActionHandler(DawControlMessage.CsFlip, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.AssignSelect.Mute:
                        m_handler.InvokeActionHandler(DawControlMessage.CsMute, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.AssignSelect.Bypass:
                        m_handler.InvokeActionHandler(DawControlMessage.CsBypass, 0, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.AssignSelect.RdyAll:
                        m_handler.InvokeActionHandler(DawControlMessage.CsRdyAll, 0, onOffValue);
                        break;
                    default:
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Undefined switch in Assign Select group {0}", value);
                        break;
                }
            }

            // Check for window/channel Select/Cut/Solo mode
            if (m_selectedSwitchZone <= HuiProtocolConstants.Zone.Window8)
            {
                // Zones up to Zone.Window8 are channel-strip zones, and the low three bits of the
                // zone give the strip. For example, zone 0x03 gives channel 3 and zone 0x00 gives
                // channel 0, so chan always lies in 0 to 7. This block runs after all the
                // named-zone blocks.
                int chan = m_selectedSwitchZone & 0x07;
                // Here only the auto-mode bits are cleared, not the on/off bit, so the strip cases
                // are matched against the value with those bits removed. This lets the Auto case
                // match whatever automation mode is encoded in them.
                switch (value & ~HuiProtocolConstants.ControllerData.AutoModeMask)
                {
                    case HuiProtocolConstants.Led.Window8.Select: // SELECT
                        m_handler.InvokeActionHandler(DawControlMessage.Select, chan, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Window8.Cut: // CUT
                        m_handler.InvokeActionHandler(DawControlMessage.Cut, chan, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Window8.Solo: // SOLO
                        m_handler.InvokeActionHandler(DawControlMessage.Solo, chan, onOffValue);
                        break;

                    // The automation switch reports a mode rather than on/off. The auto-mode bits
                    // of value select Read, Write, Touch or Latch, which is published for this
                    // channel as an AutoMode action with an enum value. Any other bit pattern is
                    // traced as an error.
                    case HuiProtocolConstants.Led.Window8.Auto: // AC
                        DawAutoMode? am = null;
                        switch (value & HuiProtocolConstants.ControllerData.AutoModeMask)
                        {
                            case HuiProtocolConstants.ControllerData.AutoModeRead:
                                am = DawAutoMode.Read;
                                break;
                            case HuiProtocolConstants.ControllerData.AutoModeWrite: // Write
                                am = DawAutoMode.Write;
                                break;
                            case HuiProtocolConstants.ControllerData.AutoModeTouch: // Touch
                                am = DawAutoMode.Touch;
                                break;
                            case HuiProtocolConstants.ControllerData.AutoModeLatch: // Latch
                                am = DawAutoMode.Latch;
                                break;
                            default:
                                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Received unsupported auto mode value {0}", value);
                                break;
                        }

                        // am stays null on the default path, so an unsupported mode raises no
                        // action.
                        if (am.HasValue)
                        {
                            m_handler.InvokeActionHandler(DawControlMessage.AutoMode, chan, new EnumDawControlValue<DawAutoMode>(am.Value));
                        }

                        break;

                    case HuiProtocolConstants.Led.Window8.Select2: // Channel Select
                        m_handler.InvokeActionHandler(DawControlMessage.ChVSel, chan, onOffValue);
                        break;

                    case HuiProtocolConstants.Led.Window8.AudSel: // Record Ready
                        m_handler.InvokeActionHandler(DawControlMessage.RecReady, chan, onOffValue);
                        break;
                    case HuiProtocolConstants.Led.Window8.DsrSel: // Insert Mode
                        m_handler.InvokeActionHandler(DawControlMessage.Insert, chan, onOffValue);
                        break;
                    default:
                        // Unknown strip switches are traced as errors, unlike the verbose traces
                        // of the global zones.
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Undefined switch on channel {0} ", value);
                        break;
                }
            }
        }

        #endregion
    }
}
