#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using PRIRORA.DawControl.MCU;
using PRIRORA.MidiUtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.DawControl
{
    /// <summary>
    /// Implements the PRIRORA flavor of the Mackie Control Unit (MCU) protocol.
    /// </summary>
    public class McuProtocolHandler : DawProtocolHandler, IDisposable
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("McuProtocolHandler", SourceLevels.Error);


        /// <summary>
        /// One LCD line is 8 scribble strips of 7 characters, so a line is 56 characters and the
        /// two-line buffer is 112.
        /// </summary>
        private const int NumberOfMcuScribblesPerBank = 8;
        private const int McuScribbleStringLen = 7;
        private const int McuScribbleBankCharLen = NumberOfMcuScribblesPerBank*McuScribbleStringLen; // 7 chars (6 + seperator) x 8 faders = 56.
        private const int LcdBufferSize = 2*McuScribbleBankCharLen;

        private readonly McuMetersHandler m_mcuMetersHandler;

        private readonly McuNoteOnMessageProcessor m_noteOnMessageProcessor;

        private readonly McuMidiSequenceBuilder m_messageBuilder;
        private readonly McuTimecodeMessageProcessor m_timecodeMessageProcessor;

        private DawFaderGainLaw m_dawFaderGainLaw;

        /// <summary>
        /// Starts as all spaces so a partial scribble update never copies uninitialised characters
        /// into a strip string.
        /// </summary>
        private readonly char[] m_lcdBuffer = Enumerable.Repeat(' ', LcdBufferSize).ToArray();

        private byte m_rightHandAuxChar;
        private byte m_leftHandAuxChar;

        /// <summary>
        /// Stays null unless the DAW is Logic Pro X; SendMessage and Dispose both test for null
        /// before using it.
        /// </summary>
        private readonly DeltaAccumulatorAndDelayedSender[] m_vPotDeltaAccumulators;

        /// <summary>
        /// The type of our DAW.
        /// </summary>
        public DawType DawType { get; }

        public McuProtocolHandler(IDawControlInterface controller, McuNoteOnMidiCodeLookup midiCodeLookup,
            DawType dawType, bool isMaster)
        {
            Controller = controller;
            DawType = dawType;
            IsMaster = isMaster;

            m_dawFaderGainLaw = new DawFaderGainLaw(dawType);
            m_mcuMetersHandler = new McuMetersHandler(this, true);
            m_timecodeMessageProcessor = new McuTimecodeMessageProcessor(DawType);

            m_noteOnMessageProcessor = new McuNoteOnMessageProcessor(this, midiCodeLookup, m_timecodeMessageProcessor);
            m_messageBuilder = new McuMidiSequenceBuilder(this, midiCodeLookup, dawType, m_dawFaderGainLaw);

            m_timecodeMessageProcessor.TimecodeMessageUpdated +=
                OnTimecodeMessageUpdated;

            // Only Logic gets one delta accumulator per port channel; every other DAW sends VPot
            // changes straight through the message builder.
            if (dawType == DawType.LogicProX)
            {
                // when Logic is receiving VPot "incremental mode" values, we handle relative delta accumulation and tallying.
                // In this case, the accumulators are each slaved to a port channel
                // this allows the VPots to collectively spin at different speeds
                // this also allows pan linking in the daw (which doesn't tally correctly if done individually)

                this.m_vPotDeltaAccumulators = new DeltaAccumulatorAndDelayedSender[NumPortChannels];
                for (var ch = 0; ch < NumPortChannels; ch++)
                {
                    // Each accumulator sends through SendChanVPotMessage, so at most one message
                    // per channel goes out per 35 ms window.
                    this.m_vPotDeltaAccumulators[ch] = new DeltaAccumulatorAndDelayedSender(
                        ch,
                        minDeltaIntervalMs: 35, // upper bound on value change rate that Logic expects
                        sendMessageToDawDelegate:
                        this.SendChanVPotMessage);
                }
            }
        }

        /// <summary>
        /// From now on faders sent to and received from the DAW use this law.
        /// </summary>
        public void SetDawFaderGainLaw(DawFaderGainLaw dawFaderGainLaw)
        {
            m_dawFaderGainLaw = dawFaderGainLaw;
            m_messageBuilder.DawFaderGainLaw = dawFaderGainLaw;
        }

        private void SendChanVPotMessage(int channel, IntDawControlValue value)
        {
            var midiSequence = m_messageBuilder.BuildSendMessageMidiSequence(
                channel, DawControlMessage.ChVPot, value, out var _, out _);
            SendMidiSequenceToPort(midiSequence);
        }

        /// <summary>
        /// Falls back to 1 when no MIDI handler is attached, so trace lines can still be formatted.
        /// </summary>
        internal int PortIndex => this.MidiHandler?.MidiPort.Index ?? 1;

        #region MCU to UC1 messages

        protected override void SendMessage(int channel,
            DawControlMessage msg,
            DawControlValue value,
            out bool? tallyExpected,
            out DawControlValue valueForTally)
        {
            try
            {
                // Channel indexes the accumulator array directly, so it must be below
                // NumPortChannels here.
                if (msg == DawControlMessage.ChVPot && this.m_vPotDeltaAccumulators != null)
                {
                    // hand it off to the slave who will be the only one manipulating/sending the sequence value back into Logic
                    // we don't actually get tallying back in any way - so we simulate it ourselves
                    this.m_vPotDeltaAccumulators[channel].SendNowOrLaterAsRequired(value);
                    // Nothing comes back from Logic for these values, so the tally is reported as
                    // expected with no tally value.
                    tallyExpected = true;
                    valueForTally = null;
                }
                else
                {
                    var midiSequence = m_messageBuilder.BuildSendMessageMidiSequence(channel,
                        msg,
                        value,
                        out tallyExpected,
                        out valueForTally);
                    // The builder can return null for a message it has no MIDI form for; then
                    // nothing is sent.
                    if (midiSequence != null)
                        SendMidiSequenceToPort(midiSequence);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("SendMessage threw: {0}", e));
                // Unless the process is set to terminate on unhandled exceptions, the error is
                // only traced and both out values are cleared to null.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;

                tallyExpected = null;
                valueForTally = null;
            }
        }

        #endregion

        #region DAW to UC1 messages

        public override OutgoingMessagePortBehaviour GetOutgoingMessagePortBehaviour(
            DawControlMessage msg)
        {
            return McuDawMessagePortBehaviour.GetOutgoingMessagePortBehaviour(DawType, msg);
        }

        public override IncomingMessagePortBehaviour GetIncomingMessagePortBehaviour(
            DawControlMessage msg)
        {
            return McuDawMessagePortBehaviour.GetIncomingMessagePortBehaviour(DawType, msg);
        }

        public override void ReceiveNoteOn(int channel, int note, int velocity)
        {
            m_noteOnMessageProcessor.ProcessNoteOn(note, velocity);
        }

        public override void ReceiveNoteOff(int channel, int note, int velocity)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0,
                "Port {0} ReceiveNoteOff called with ch={1:x} note={2:x} vel={3:x}",
                PortIndex, channel, note, velocity);
        }

        public override void ReceivePitchWheel(int channel, int controller, int value)
        {
            // The pitch-wheel data and controller bytes are combined as LSB and MSB into one
            // ten-bit fader position before the gain law maps it to dB.
            var norm = HuiMidiSequenceBuilder.CombineLsbMsbToTenBitValue(value, controller);
            var db = m_dawFaderGainLaw.DawFaderPosToDb(norm);
            if (s_trace.Switch.ShouldTrace(TraceEventType.Information))
                s_trace.TraceEvent(TraceEventType.Information, 0,
                    "Port {0} ReceivePitchWheel called with ch={1:x} pos={2} dB={3}",
                    PortIndex, channel, norm, db);

            switch (channel)
            {
                // Channels 0 to 7 are strip faders and 8 is the master fader; anything above 8 is
                // traced and dropped.
                case >= 8:
                {
                    // 8 is master fader on LC24
                    if (channel > 8)
                    {
                        // Pretty sure if has a channel index higher than 8
                        // it's a malfunctioning controller. 
                        s_trace.TraceEvent(TraceEventType.Information, 0,
                            "ReceivePitchWheel got unknown channel ID of {0} and with dB={1}", channel, db);
                        return;
                    }

                    // The master fader is always reported on index 0 whatever channel carried it.
                    InvokeActionHandler(DawControlMessage.MasterFader, 0, new DoubleDawControlValue(db));
                    break;
                }
                default:
                    InvokeActionHandler(DawControlMessage.Fader, channel, new DoubleDawControlValue(db));
                    break;
            }
        }

        public override void ReceiveChannelPressure(int channel, int value)
        {
            m_mcuMetersHandler.McuChannelPressureChange(value);
        }

        public override void ReceiveController(int channel, int controller, int value)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0,
                "Port {0} ReceiveController called with ch={1:x} controller={2:x} val={3:x}",
                PortIndex, channel, controller, value);

            // Is timecode or vpots
            if ((controller & 0b110000) > 0) // 0b110000 == 48; MCU allows for two different vpot messages.
            {
                // If it has a channel ID; then it's a VPOT. 
                var chanId = controller & 0b00001111; // mask the 4 lsbs which contain the channel
                // Only the low four bits pick the strip, so controllers 16 and 48 both address
                // strip 0.
                UpdateVPotLeds(chanId, (byte) value, DawControlMessage.ChVPot, DawControlMessage.ChVPotLed);
            }

            // Top row timecode from the Master.
            else if (this.IsMaster)
            {
                // Timecode and the assignment characters are handled only on the master; extenders
                // ignore these controllers.
                switch (controller)
                {
                    // MCU assignment message. Last two are used on the master for AUX
                    // See http://uaudio.com/webzine/2006/june/content/roland/mackiecontrol4.html
                    case 74: // TimecodeSeconds LED: (1 == no fader touched, on == fader being touched)
                        m_rightHandAuxChar = (byte) value;
                        UpdateModeDisplay();
                        break;
                    case 75: // TimecodeSmpte LED: (1 == no fader touched, on == fader being touched)
                        m_leftHandAuxChar = (byte) value;
                        UpdateModeDisplay();
                        break;
                    default:
                        // Controllers outside 64 to 73 are filtered out again inside the timecode
                        // processor.
                        m_timecodeMessageProcessor.ProcessSingleCharFromControllerMessage(controller, value);
                        break;
                }
            }
        }

        public override void ReceiveQuarterFrame(byte[] data)
        {
            // We don't use quarter frames. 
        }

        public override void ReceiveRealtimeSystemExclusive(byte[] data)
        {
            // We don't use real-time. 
        }

        public override void ReceiveDawSystemExclusive(byte[] data)
        {
            try
            {
                if (data == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "ReceiveDawSystemExclusive got null data.");
                    return;
                }

                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    var dumpStr = HexDump.Dump(data);
                    s_trace.TraceEvent(TraceEventType.Verbose, 0,
                        string.Format("Port {0} ReceiveDawSystemExclusive got data bytes: {1}", PortIndex, dumpStr));
                }

                // Not MCU? Skip it. 
                if (!McuSysExUtils.IsValidMcuSysEx(data, IsMaster, DawType))
                    return;

                // Filter for proper SysEx message types. 
                switch (
                    data[4] // 5th byte; aka m_mcuMessageTypeIndex
                )
                {
                    case McuSysExUtils.McuChannelMetersId:
                        // Note: M-Secret is turning off meters. 
                        HandleChannelMetersMessage(data);
                        break;

                    case McuSysExUtils.McuLcdMetersId:
                        // Note: M-Secret doesn't ever seem to send this one.
                        HandleLcdMetersMessage(data);
                        break;

                    case McuSysExUtils.McuLcdScribblesId:
                        HandleLcdScribblesMessage(data);
                        break;

                    case McuSysExUtils.McuModeSevenSegCharsId:
                        HandleAssignmentModeMessage(data);
                        break;

                    case McuSysExUtils.McuTimecodeBarBeatId:
                        m_timecodeMessageProcessor.ProcessMultipleCharsFromSysExMessage(data);
                        break;

                    case McuSysExUtils.McuDeviceQueryId:
                    case McuSysExUtils.McuConnectionReplyId:
                        Controller.DawControlProtocolConnectionManager.ReceivedSysExConnectionMessage(data);
                        break;

                    case McuSysExUtils.McuFirmwareRequestId:
                        HandleFirmwareVersionMessage();
                        break;

                    default:
                        HandleConfigurationMessage(data);
                        break;
                }
            }
            catch (Exception e)
            {
                var dumpStr = HexDump.Dump(data);
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    string.Format("Exception when processing System Exclusive message: {0} \n {1}", e,
                        dumpStr));
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
        }

        /// <summary>
        /// Do NOTHING with the metering responses. It's garbage on MCU. 
        /// </summary>
        /// <param name="data"></param>
        private void HandleChannelMetersMessage(byte[] data)
        {
            // This is the way the OSX version was configured. 
            s_trace.TraceEvent(TraceEventType.Information, 0,
                $"HandleChannelMetersMessage called with data length {data.Length}.");
        }

        /// <summary>
        /// Do NOTHING with the metering responses. It's garbage on MCU. 
        /// </summary>
        /// <param name="data"></param>
        private void HandleLcdMetersMessage(byte[] data)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0,
                $"HandleLcdMetersMessage called with data length {data.Length}."); // This is the way the OS X version was configured
            // The only data we really seem to get back is a return channel ID. 
        }

        /// <summary>
        /// Copies the changed text into the 112-character LCD buffer and refreshes only the strips
        /// that the changed range touches.
        /// </summary>
        private void HandleLcdScribblesMessage(byte[] data)
        {
            // Difference Between Pro Control Communication and MCU:
            // There are two sysex types:
            // x12 == Scribble
            // x13 == Meters (???)
            // There are 16 strings used. 
            // 8 strings (7 x 8 = 56 chars) are mapped to the top scribbles on all channels
            // 8 strings (7 x 8 = 56 chars) are mapped to the bottom scribbles on all channels
            // Add string lengths to get the total string length per line (112)

            // We only care about type x12 and it's (one) argument: The character position of the first character changed. 
            var dawArguments = McuSysExUtils.GetMcuSysExDataPayload(data);

            // The start offset comes from the message. An offset of 112 or more writes nothing,
            // and cutoffChar then falls below startedChar, so no strip is refreshed.
            var i = dawArguments[0]; // First byte in argument is the char ID of the first changed character. 
            var j = 1; // After the first byte is the ASCII payload itself. 
            var startedChar = i;
            // Text past the end of the buffer is dropped. With an offset of 50 and 10 characters,
            // positions 50 to 59 change, so strips 7 and 8 refresh.
            while (i < LcdBufferSize && j < dawArguments.Length)
                m_lcdBuffer[i++] = (char) dawArguments[j++];
            var cutoffChar = i - 1;

            UpdateScribbles(startedChar, cutoffChar);
        }

        private void OnTimecodeMessageUpdated(object sender, EventArgs e)
        {
            InvokeActionHandler(DawControlMessage.Timecode,
                0,
                new StringDawControlValue(m_timecodeMessageProcessor.FullTimecodeString));
        }

        /// <summary>
        /// The assignment display exists only on the master. A byte is taken only when the message
        /// is long enough, so a short message keeps the previous character.
        /// </summary>
        private void HandleAssignmentModeMessage(byte[] data)
        {
            // "Modes" let you assign functions to faders.
            if (!IsMaster) return;

            // Length will be 5 in SMPTE mode.
            if (data.Length > 5)
            {
                // The trailing SysEx terminator can land in these slots as well, because only the
                // length is checked.
                m_rightHandAuxChar = data[5];
            }

            // Length will be 6 in BarBeats mode.
            if (data.Length > 6)
            {
                m_leftHandAuxChar = data[6];
            }

            UpdateModeDisplay();
        }

        private void HandleFirmwareVersionMessage()
        {
            // This is a weird message.
            // It's an echo of another message originating from MCU.
            Controller.DawProtocolHandler.SendMessageToDaw(
                0, DawControlMessage.FirmwareVersionReply, null);
        }

        private void HandleConfigurationMessage(byte[] data)
        {
            // Configuration Information (Scribble information)
            // Ignored by both MCU and M-Secret. 
            s_trace.TraceEvent(TraceEventType.Information, 0,
                "HandleConfigurationMessage got ID of 0x{0}", data[4]);
        }

        /// <summary>
        /// The defaults refresh all 16 strips. Strip i covers buffer characters i*7 to i*7+6, and
        /// strips 8 to 15 map to the bottom row of channels 0 to 7.
        /// </summary>
        private void UpdateScribbles(int bufferFirstChangeIndex = 0, int bufferLastChangeIndex = LcdBufferSize - 1)
        {
            var str = new char[McuScribbleStringLen]; // 7 chars. 6 printable + 1 separator. 

            // With first and last indexes of 10 and 20, strips 1 and 2 are refreshed.
            var firstBank = bufferFirstChangeIndex/McuScribbleStringLen;
            var lastBank = bufferLastChangeIndex/McuScribbleStringLen;
            for (var i = firstBank; i <= lastBank; i++)
            {
                var pos = i*McuScribbleStringLen;

                Array.Copy(m_lcdBuffer, pos, str, 0, McuScribbleStringLen);

                var idIndex = i; // 0 to 7 == top; 8 to 15 == bottom

                if (i < NumberOfMcuScribblesPerBank)
                {
                    // Top banks, useful for e.g. channel names. 
                    InvokeActionHandler(DawControlMessage.ChName, idIndex, new StringDawControlValue(new string(str)));
                }
                else
                {
                    // Bottom banks; for e.g. channel pan names. 
                    InvokeActionHandler(DawControlMessage.ChScrib, idIndex - 8,
                        new StringDawControlValue(new string(str)));
                }
            }
        }

        /// <summary>
        /// The two assignment characters become up to four display characters, because each one can
        /// add a decimal point after itself. The result is padded to 4 characters.
        /// </summary>
        private void UpdateModeDisplay()
        {
            // NOTE: the "." in the left hand display is actually a decimal separator. So we have to mimic it artificially. 
            // NOTE: this is still displayed even in PRIRORA mode. 
            // Left AUX Display, displays the first (of two) assignment characters
            var autoChars = new List<char>
            {
                AsciiStringUtils.TranslateMcuMidiByteToAscii(m_leftHandAuxChar, out var autoDecimal)
            };

            if (autoDecimal) autoChars.Add('.');

            // Right AUX Display, displays the second (of two) assignment characters
            autoChars.Add(AsciiStringUtils.TranslateMcuMidiByteToAscii(m_rightHandAuxChar, out autoDecimal));

            if (autoDecimal) autoChars.Add('.');

            var str1 = new string(autoChars.ToArray());

            var str2 = str1.PadRight(4); // Pad up to four characters. 

            s_trace.TraceEvent(TraceEventType.Information, 0,
                "Port {0} UpdateModeDisplay sending mode string \"{1}\"", PortIndex, str2);
            InvokeActionHandler(DawControlMessage.CsAuxDisp, 0, new StringDawControlValue(str2));
        }

        #endregion

        #region IDisposable Support

        public bool Disposed { get; set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Sets Disposed only when called with disposing true. Calling it twice disposes the meters
        /// handler and accumulators again.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_mcuMetersHandler?.Dispose();
                if (this.m_vPotDeltaAccumulators != null)
                    foreach (var d in this.m_vPotDeltaAccumulators)
                        d.Dispose();
                Disposed = true;
            }
        }

        #endregion
    }
}
