/*
 * Turns an outgoing control request (strip channel, message kind and value) into a MidiSequence
 * for an MCU-protocol DAW. BuildSendMessageMidiSequence tries three sources in turn and stops at
 * the first non-null result. The first is the note-on code lookup for plain buttons. The second is
 * a set of messages built directly: V-pot and jog-wheel control changes, fader pitch wheel, and
 * SysEx handshake and version replies. The third is compound sequences that wrap a modifier press
 * and release around another button, built by calling BuildSendMessageMidiSequence recursively.
 * The DAW type fixed at construction decides which variants apply, and the caller also learns
 * whether a tally is expected and, for faders, the level actually sent.
 */
namespace PRIRORA.DawControl
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using PRIRORA.MidiUtilsLib;
    using PRIRORA.NetworkTypes;
    using PRIRORA.Severity;
    using PRIRORA.TalbeVik;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Stateless per call apart from the gain law, so one instance can build sequences for every
    /// strip on its port.
    /// </summary>
    public class McuMidiSequenceBuilder
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("McuMidiSequenceBuilder", SourceLevels.Error);
        private readonly McuProtocolHandler m_handler;
        private readonly McuNoteOnMidiCodeLookup m_midiCodeLookup;
        private readonly DawType m_dawType;
        /// <summary>
        /// Not readonly because the internal setter can replace it; GetFaderPositionMidiMessage
        /// reads it on every fader message, so a new law applies from the next fader conversion on.
        /// </summary>
        private DawFaderGainLaw m_dawFaderGainLaw;
        internal DawFaderGainLaw DawFaderGainLaw { set => m_dawFaderGainLaw = value; }

        public McuMidiSequenceBuilder(McuProtocolHandler mcuProtocolHandler, McuNoteOnMidiCodeLookup midiCodeLookup, DawType dawType, DawFaderGainLaw dawFaderGainLaw)
        {
            m_dawType = dawType;
            m_dawFaderGainLaw = dawFaderGainLaw;
            m_handler = mcuProtocolHandler;
            m_midiCodeLookup = midiCodeLookup;
        }

        /// <summary>
        /// Convenience overload for callers that do not need the tally outputs.
        /// </summary>
        public MidiSequence BuildSendMessageMidiSequence(int channel, DawControlMessage msg, DawControlValue value)
        {
            return this.BuildSendMessageMidiSequence(channel, msg, value, out _, out _);
        }

        /// <summary>
        /// Returns null, after logging an error, when no path handles the message. tallyExpected
        /// comes from the lookup for plain buttons, is true for the V-pot, is true for the fader
        /// except on Cubase and Nuendo, and is false for compound sequences; other cases leave it
        /// null. valueForTally is set only for the fader and holds the level that the gain law
        /// actually encoded.
        /// </summary>
        public MidiSequence BuildSendMessageMidiSequence(int channel, DawControlMessage msg, DawControlValue value, out bool? tallyExpected, out DawControlValue valueForTally)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "BuildSendMessageMidiSequence Called with {0} {1}", msg, value);
            valueForTally = null;

            // Plain buttons resolve here; a message with no note-on code for this channel, or a
            // value that is neither a switch nor a bool, yields null and falls through.
            MidiSequence midiSequence = this.BuildNoteOnMessageMidiSequence(channel, msg, value, out tallyExpected);

            if (midiSequence == null)
            {
                // Discards any tally flag the failed lookup produced, so special cases that do not
                // set their own report null.
                tallyExpected = null;

                // handle special cases here
                switch (msg)
                {
                    case DawControlMessage.ChVPot:
                    {
                        tallyExpected = true;
                        midiSequence = new MidiSequence(MakeVPotMidiMessage(channel, value));
                        break;
                    }
                    case DawControlMessage.Fader:
                    {
                        tallyExpected = m_dawType != DawType.Cubase && m_dawType != DawType.Nuendo;
                        // The fader out value is the level the chosen fader position stands for,
                        // which may differ from the requested dB, so tallies compare against what
                        // was sent.
                        midiSequence = new MidiSequence(this.GetFaderPositionMidiMessage(channel, value, out DawControlValue valueInMessage));
                        valueForTally = valueInMessage;
                        break;
                    }
                    case DawControlMessage.JogWheel:
                    {
                        midiSequence = new MidiSequence(MakeJogWheelMidiMessage(value));
                        break;
                    }
                    case DawControlMessage.McuExtControl:
                    {
                        midiSequence = new MidiSequence(MakeExtControllerMidiMessage(value));
                        break;
                    }
                    case DawControlMessage.ConnectionQuery:
                    {
                        // Challenge query payload is this port's serial bytes followed by the
                        // challenge bytes (see GetConnectionQueryBytes).
                        midiSequence = new MidiSequence(new McuDawSysExMessage(this.GetConnectionQueryBytes(), McuSysExUtils.McuSysExMessageType.ChallengeQuery, m_handler.IsMaster, m_handler.DawType));
                        break;
                    }
                    case DawControlMessage.QueryResponseOk:
                    {
                        midiSequence = new MidiSequence(new McuDawSysExMessage(McuSysExUtils.GetSerialNumber(m_handler.PortIndex).ToArray(), McuSysExUtils.McuSysExMessageType.ChallengeResponseOk, m_handler.IsMaster, m_handler.DawType));
                        break;
                    }
                    case DawControlMessage.QueryResponseError:
                    {
                        // Same serial payload as the OK response; only the SysEx message type
                        // differs.
                        midiSequence = new MidiSequence(new McuDawSysExMessage(McuSysExUtils.GetSerialNumber(m_handler.PortIndex).ToArray(), McuSysExUtils.McuSysExMessageType.ChallengeResponseFail, m_handler.IsMaster, m_handler.DawType));
                        break;
                    }
                    case DawControlMessage.FirmwareVersionReply:
                    {
                        midiSequence = new MidiSequence(new McuDawSysExMessage(McuSysExUtils.VersionByteList.ToArray(), McuSysExUtils.McuSysExMessageType.DawFirmwareVersion, m_handler.IsMaster, m_handler.DawType));
                        break;
                    }
                    default:
                    {
                        // Leaving null here lets the compound builder below try the message.
                        midiSequence = null;
                        break;
                    }
                }
            }

            if (midiSequence == null)
            {
                // Overwrites tallyExpected: false if a compound sequence was built, null if not.
                midiSequence = this.BuildSwitchCompoundMidiSequence(channel, msg, value, out tallyExpected);
            }

            if (midiSequence == null)
            {
                // The error is only logged; null is still returned, so callers must handle it.
                s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("Error: unsupported MCU message (ch={0:x} msg=\"{1}\" value={2}) for DAW type {3}", channel, msg, value, m_dawType));
            }

            return midiSequence;
        }

        /// <summary>
        /// Returns null when the lookup gives its int.MaxValue sentinel or the value type cannot
        /// become a note-on. tallyExpected passes through from the lookup even when null is
        /// returned, which is why the caller resets it.
        /// </summary>
        private MidiSequence BuildNoteOnMessageMidiSequence(int channel, DawControlMessage msg, DawControlValue value, out bool? tallyExpected)
        {
            MidiSequence ret = null;
            int noteOnValue = m_midiCodeLookup.GetMidiNoteOnValueFromControlMessageAndChannel(msg, channel, out tallyExpected);
            if (noteOnValue != int.MaxValue)
            {
                MidiMessage msgToSend = GetNoteOnMidiMessage(noteOnValue, value);
                if (msgToSend != null)
                {
                    ret = new MidiSequence(msgToSend);
                }
            }
            return ret;
        }

        /// <summary>
        /// When the value is a switch Press, each case returns a nested sequence, typically
        /// modifier press, target press, target release, modifier release, each built by a
        /// recursive BuildSendMessageMidiSequence call. Any other value gives an empty sequence
        /// rather than null, so the message counts as handled and nothing is sent. A case whose
        /// when guard fails for this DAW type leaves ret null. Example: ClearSolos on ProTools with
        /// Press gives EdOption press, Solo press on the channel, Solo release, EdOption release.
        /// </summary>
        private MidiSequence BuildSwitchCompoundMidiSequence(int channel, DawControlMessage msg, DawControlValue value, out bool? tallyExpected)
        {
            // False for anything but a switch Press, including a Release or a BoolDawControlValue,
            // so those values take the empty-sequence branch.
            bool switchPressed = value is SwitchDawControlValue switchValue && switchValue.Value == SwitchDawControlValue.SwitchAction.Press;
            MidiSequence ret = null;
            switch (msg)
            {
                case DawControlMessage.ClearSolos when m_dawType == DawType.ProTools:
                {
                    ret = switchPressed ?
                        new MidiSequence(
                            this.BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
                            this.BuildSendMessageMidiSequence(channel, DawControlMessage.Solo, SwitchDawControlValue.Press),
                            this.BuildSendMessageMidiSequence(channel, DawControlMessage.Solo, SwitchDawControlValue.Release),
                            this.BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Release))
                        : new MidiSequence();
                    break;
                }
                case DawControlMessage.ClearMutes when m_dawType == DawType.ProTools:
                {
                    ret = switchPressed ?
                        new MidiSequence(
                            this.BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
                            this.BuildSendMessageMidiSequence(channel, DawControlMessage.Cut, SwitchDawControlValue.Press),
                            this.BuildSendMessageMidiSequence(channel, DawControlMessage.Cut, SwitchDawControlValue.Release),
                            this.BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Release))
                        : new MidiSequence();
                    break;
                }
                case DawControlMessage.RecRdyAll when m_dawType == DawType.ProTools:
                {
                    ret = switchPressed ?
                        new MidiSequence(
                            this.BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
                            this.BuildSendMessageMidiSequence(channel, DawControlMessage.RecReady, SwitchDawControlValue.Press),
                            this.BuildSendMessageMidiSequence(channel, DawControlMessage.RecReady, SwitchDawControlValue.Release),
                            this.BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Release))
                        : new MidiSequence();
                    break;
                }
                // No DAW guard: every DAW type gets Shift held around a Select press and release
                // on the requested channel.
                case DawControlMessage.FaderToZero:
                {
                    ret = switchPressed ?
                        new MidiSequence(
                            this.BuildSendMessageMidiSequence(0, DawControlMessage.EdShift, SwitchDawControlValue.Press),
                            this.BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Press),
                            this.BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Release),
                            this.BuildSendMessageMidiSequence(0, DawControlMessage.EdShift, SwitchDawControlValue.Release))
                        : new MidiSequence();
                    break;
                }
                // Applies to every DAW type except Cubase; all four steps use channel 0 whatever
                // channel was requested.
                case DawControlMessage.ClearAllMeterOverloads when m_dawType != DawType.Cubase:
                {
                    ret = switchPressed ?
                        new MidiSequence(
                            this.BuildSendMessageMidiSequence(0, DawControlMessage.EdCtrl, SwitchDawControlValue.Press),
                            this.BuildSendMessageMidiSequence(0, DawControlMessage.NameVal, SwitchDawControlValue.Press),
                            this.BuildSendMessageMidiSequence(0, DawControlMessage.NameVal, SwitchDawControlValue.Release),
                            this.BuildSendMessageMidiSequence(0, DawControlMessage.EdCtrl, SwitchDawControlValue.Release))
                        : new MidiSequence();
                    break;
                }
                case DawControlMessage.Swap:
                {
                    ret = switchPressed ?
                        new MidiSequence(
                            this.BuildSendMessageMidiSequence(0, DawControlMessage.EdShift, SwitchDawControlValue.Press),
                            this.BuildSendMessageMidiSequence(channel, DawControlMessage.CsFlip, SwitchDawControlValue.Press),
                            this.BuildSendMessageMidiSequence(channel, DawControlMessage.CsFlip, SwitchDawControlValue.Release),
                            this.BuildSendMessageMidiSequence(0, DawControlMessage.EdShift, SwitchDawControlValue.Release))
                        : new MidiSequence();
                    break;
                }
                // Cubase only: delay messages of 10 sit between pressing Shift and the bank
                // button, and again before releasing Shift, so the modifier is held around the
                // button press.
                case DawControlMessage.BanksChanLeft when m_dawType == DawType.Cubase:
                {
                    ret = switchPressed ?
                        new MidiSequence(
                            this.BuildSendMessageMidiSequence(0, DawControlMessage.EdShift, SwitchDawControlValue.Press),
                            new MidiSequence(new PriroraMidiTxDelayMessage(10)),
                            this.BuildSendMessageMidiSequence(channel, DawControlMessage.BanksBankLeft, SwitchDawControlValue.Press),
                            this.BuildSendMessageMidiSequence(channel, DawControlMessage.BanksBankLeft, SwitchDawControlValue.Release),
                            new MidiSequence(new PriroraMidiTxDelayMessage(10)),
                            this.BuildSendMessageMidiSequence(0, DawControlMessage.EdShift, SwitchDawControlValue.Release))
                        : new MidiSequence();
                    break;
                }
                case DawControlMessage.BanksChanRight when m_dawType == DawType.Cubase:
                {
                    ret = switchPressed ?
                        new MidiSequence(
                            this.BuildSendMessageMidiSequence(0, DawControlMessage.EdShift, SwitchDawControlValue.Press),
                            new MidiSequence(new PriroraMidiTxDelayMessage(10)),
                            this.BuildSendMessageMidiSequence(channel, DawControlMessage.BanksBankRight, SwitchDawControlValue.Press),
                            this.BuildSendMessageMidiSequence(channel, DawControlMessage.BanksBankRight, SwitchDawControlValue.Release),
                            new MidiSequence(new PriroraMidiTxDelayMessage(10)),
                            this.BuildSendMessageMidiSequence(0, DawControlMessage.EdShift, SwitchDawControlValue.Release))
                        : new MidiSequence();
                    break;
                }
                case DawControlMessage.PreviousDevice when m_dawType == DawType.Reaper:
                {
                    // On macOS a delay of 10 is placed between each step; on other platforms null
                    // is passed in those slots instead.
                    MidiSequence pluginCompensationSequence = TalbeVik.ProcessUtil.SoftwarePlatform == SoftwarePlatform.MacOS ? new MidiSequence(new PriroraMidiTxDelayMessage(10)) : null;

                    ret = switchPressed ?
                        new MidiSequence(
                            this.BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
                            pluginCompensationSequence,
                            this.BuildSendMessageMidiSequence(channel, DawControlMessage.BanksBankLeft, SwitchDawControlValue.Press),
                            pluginCompensationSequence,
                            this.BuildSendMessageMidiSequence(channel, DawControlMessage.BanksBankLeft, SwitchDawControlValue.Release),
                            pluginCompensationSequence,
                            this.BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Release))
                        : new MidiSequence();
                    break;
                }
                case DawControlMessage.NextDevice when m_dawType == DawType.Reaper:
                {
                    MidiSequence pluginCompensationSequence = TalbeVik.ProcessUtil.SoftwarePlatform == SoftwarePlatform.MacOS ? new MidiSequence(new PriroraMidiTxDelayMessage(10)) : null;

                    ret = switchPressed ?
                        new MidiSequence(
                            this.BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
                            pluginCompensationSequence,
                            this.BuildSendMessageMidiSequence(channel, DawControlMessage.BanksBankRight, SwitchDawControlValue.Press),
                            pluginCompensationSequence,
                            this.BuildSendMessageMidiSequence(channel, DawControlMessage.BanksBankRight, SwitchDawControlValue.Release),
                            pluginCompensationSequence,
                            this.BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Release))
                        : new MidiSequence();
                    break;
                }
                case DawControlMessage.DisarmAllTracks when m_dawType == DawType.ProTools:
                {
                    ret = switchPressed ?
                        new MidiSequence(
                            this.BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
                            this.BuildSendMessageMidiSequence(channel, DawControlMessage.RecReady, SwitchDawControlValue.Press),
                            this.BuildSendMessageMidiSequence(channel, DawControlMessage.RecReady, SwitchDawControlValue.Release),
                            this.BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Release))
                        : new MidiSequence();
                    break;
                }
                // Sends two full AmRead clicks. On Reaper a delay of 10 follows each press and
                // another delay of 10 separates the clicks. On ProTools nothing follows the
                // presses and a delay of 50 separates the clicks.
                case DawControlMessage.DoublePressAmRead when m_dawType == DawType.ProTools || m_dawType == DawType.Reaper:
                {
                    (MidiSequence releaseIntermediateSequence, MidiSequence between_clicks) = m_dawType == DawType.Reaper
                        ? (new MidiSequence(new PriroraMidiTxDelayMessage(10)), new MidiSequence(new PriroraMidiTxDelayMessage(10)))
                        : (null, new MidiSequence(new PriroraMidiTxDelayMessage(50)));

                    ret = switchPressed ?
                        new MidiSequence(
                            this.BuildSendMessageMidiSequence(channel, DawControlMessage.AmRead, SwitchDawControlValue.Press),
                            releaseIntermediateSequence,
                            this.BuildSendMessageMidiSequence(channel, DawControlMessage.AmRead, SwitchDawControlValue.Release),
                            between_clicks,
                            this.BuildSendMessageMidiSequence(channel, DawControlMessage.AmRead, SwitchDawControlValue.Press),
                            releaseIntermediateSequence,
                            this.BuildSendMessageMidiSequence(channel, DawControlMessage.AmRead, SwitchDawControlValue.Release))
                        : new MidiSequence();
                    break;
                }
            }

            // Any built sequence, including the empty one for a release, reports false; an
            // unmatched message reports null.
            tallyExpected = ret != null ? false : (bool?)null;
            return ret;
        }

        /// <summary>
        /// Payload for the challenge query: the serial-number bytes for this handler's port index
        /// with the challenge bytes appended after them.
        /// </summary>
        private byte[] GetConnectionQueryBytes()
        {
            List<byte> msgBytes = McuSysExUtils.GetSerialNumber(m_handler.PortIndex);
            List<byte> challenge = McuSysExUtils.GetChallengeBytes();
            msgBytes.AddRange(challenge);

            return msgBytes.ToArray();
        }

        /// <summary>
        /// Press and true map to velocity 0x7f, Release and false to 0, and the first argument to
        /// NoteOnMessage is always 0. Any other value type logs an error and returns null.
        /// </summary>
        private static MidiMessage GetNoteOnMidiMessage(int noteOnMidiCode, DawControlValue value)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "GetNoteOnMidiMessage called with message {0:x} val {1:x}", noteOnMidiCode, value);
            switch (value)
            {
                case SwitchDawControlValue switchValue:
                {
                    return new NoteOnMessage(0, noteOnMidiCode, switchValue.Value == SwitchDawControlValue.SwitchAction.Press ? 0x7f : 0);
                }
                case BoolDawControlValue boolValue:
                {
                    return new NoteOnMessage(0, noteOnMidiCode, boolValue.Value ? 0x7f : 0);
                }
                default:
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"GetNoteOnMidiMessage bad DawControlValue type {value.GetType()}");
                    return null;
                }
            }
        }

        /// <summary>
        /// The gain law converts the requested dB into a DAW fader position and also returns the dB
        /// that position stands for. The position is split into 7-bit MSB and LSB by the shared HUI
        /// helper, which gets a flag set only for Nuendo, and is sent as a pitch wheel message on
        /// the strip's channel. Non-double values log an error, echo the input as valueInMessage
        /// and return null.
        /// </summary>
        private MidiMessage GetFaderPositionMidiMessage(int channel, DawControlValue value, out DawControlValue valueInMessage)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "GetFaderPositionMidiMessage called: chan {0:x} val {1}", channel, value);
            switch (value)
            {
                case DoubleDawControlValue doubleValue:
                {
                    int newLevelIn = m_dawFaderGainLaw.DbToDawFaderPos(doubleValue.Value, out double dbevelOut);
                    valueInMessage = new DoubleDawControlValue(dbevelOut);
                    HuiMidiSequenceBuilder.TenBitValueToSevenBitMsbLsb(newLevelIn, out int msb, out int lsb, m_dawType == DawType.Nuendo);

                    s_trace.TraceEvent(TraceEventType.Verbose, "GetFaderPositionMidiMessage building PitchWheel MidiSequence with position value {0}, msb 0x{1:x}, lsb 0x{2:x}", newLevelIn, msb, lsb);
                    return new PitchWheelMessage(channel, lsb, msb);
                }
                default:
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"GetFaderPositionMidiMessage bad DawControlValue type {value.GetType()}");
                    valueInMessage = value;
                    return null;
                }
            }
        }

        /// <summary>
        /// The controller number is the channel with bit 0x10 set, so channel 3 uses controller
        /// 0x13; the value uses the relative encoding in
        /// ControllerMessageValueFromIntDawControlValue.
        /// </summary>
        private static MidiMessage MakeVPotMidiMessage(int channel, DawControlValue value)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "MakeVPotMidiMessage called: chan {0:x} val {1}", channel, value);
            switch (value)
            {
                case IntDawControlValue intVal:
                {
                    return new ControlChangeMessage(0, channel | 0x10, ControllerMessageValueFromIntDawControlValue(intVal));
                }
                default:
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"MakeVPotMidiMessage bad DawControlValue type {value.GetType()}");
                    return null;
                }
            }
        }

        /// <summary>
        /// Fixed controller 0x3c with the same relative delta encoding as the V-pot; no channel is
        /// involved.
        /// </summary>
        private static MidiMessage MakeJogWheelMidiMessage(DawControlValue value)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "MakeJogWheelMidiMessage called: val {0}", value);
            switch (value)
            {
                case IntDawControlValue intVal:
                {
                    return new ControlChangeMessage(0, 0x3c, ControllerMessageValueFromIntDawControlValue(intVal));
                }
                default:
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"MakeJogWheelMidiMessage bad DawControlValue type {value.GetType()}");
                    return null;
                }
            }
        }

        private MidiMessage MakeExtControllerMidiMessage(DawControlValue value)
        {
            s_trace.TraceEvent(TraceEventType.Error, 0, "MakeExtControllerMidiMessage: this is not yet fully implemented.");
            switch (value)
            {
                case IntDawControlValue intVal:
                {
                    return new ControlChangeMessage(0, 0x2e, intVal.Value > 0 ? 127 : 0);
                }
                default:
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"MakeExtControllerMidiMessage bad DawControlValue type {value.GetType()}");
                    return null;
                }
            }
        }

        /// <summary>
        /// Encodes a signed delta as a relative controller value: bit 0x40 marks a negative delta
        /// and the low six bits hold the magnitude divided by 4, capped at 0x3f. Examples: -10
        /// gives 0x40 | 2 = 0x42; 300 gives 75, capped to 0x3f; +3 gives 0, because the integer
        /// division drops it.
        /// </summary>
        private static int ControllerMessageValueFromIntDawControlValue(IntDawControlValue deltaValue)
        {
            byte directionBits = (byte)(deltaValue.Value < 0 ? 0x40 : 0);
            int magnitudeBits = System.Math.Min(System.Math.Abs(deltaValue.Value) / 4, 0x3f);
            return directionBits | magnitudeBits;
        }
    }
}
