/*
 * Connects the console to a DAW over the HUI MIDI protocol in both directions. Outgoing control
 * messages are built into MIDI sequences by HuiMidiSequenceBuilder and written to the port.
 * Incoming MIDI is routed by type: controller changes go to HuiControllerMessageProcessor,
 * aftertouch goes to HuiMetersHandler, and a note 0 with velocity 0 is reported as active sense.
 * DAW SysEx is parsed into channel names, centre-section labels and timecode. Parsed text is
 * cached per slot and passed on through InvokeActionHandler, and timecode is decoded only when
 * this instance is master.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.MidiUtilsLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// Implements protocol for HUI
    /// </summary>
    public class HuiProtocolHandler : DawProtocolHandler
    {
        /// <summary>
        /// Shared by all instances. Parse and send errors are logged here instead of being thrown,
        /// except where SendMessage rethrows.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("HuiProtocolHandler");

        /// <summary>
        /// Limit for one centre-section label in HandleCentreLabels. A 41st printable byte makes
        /// the parser log an error and drop that label and every later one in the same message.
        /// </summary>
        private const int                   MaxDspAreaLabelLength           = 40;
        /// <summary>
        /// Channel and select-assign names keep at most this many bytes. Longer SysEx text is cut
        /// off, and shorter text leaves the rest of the buffer zero.
        /// </summary>
        private const int                   FaderLabelLen                   = 4;

        private readonly HuiControllerMessageProcessor  m_controllerMessageProcessor;
        private readonly HuiMetersHandler               m_metersHandler;

        private readonly HuiMidiSequenceBuilder         m_sendMessageBuilder            = new HuiMidiSequenceBuilder();

        /// <summary>
        /// Last name received per channel strip, pre-filled with empty strings for keys
        /// 0..NumPortChannels-1. Written only for part ids 0 to 7 of a channel-names message.
        /// </summary>
        private readonly Dictionary<int, string>        m_faderLabels                   = Enumerable.Range(0, DawProtocolHandler.NumPortChannels)
                                                                                                .ToDictionary(i => i, i => string.Empty);
        /// <summary>
        /// Last text per centre-section slot, keyed by the marker byte (0 to 7) that came before
        /// the text in a centre-section message.
        /// </summary>
        private readonly Dictionary<int, string>        m_centreLabels                  = Enumerable.Range(0, DawProtocolHandler.NumPortChannels)
                                                                                                .ToDictionary(i => i, i => string.Empty);

        /// <summary>
        /// Written when a channel-names message carries part id 8, and then forwarded as
        /// CentreScribble.
        /// </summary>
        private string                                  m_selectAssignAreaLabel         = string.Empty;  // Received from Daw sysex.

        /// <summary>
        /// Compared with the byte at index 5 to choose how the rest of a HUI SysEx message is
        /// parsed. Any other value is ignored.
        /// </summary>
        private const byte ChannelNamesSysExMsgId                                       = 0x10;
        private const byte TimecodeSysExMsgId                                           = 0x11;
        private const byte CentreSectionNamesSysExMsgId                                 = 0x12;

        /// <summary>
        /// Compared with bytes 3 and 4 of incoming SysEx; a message with any other pair is dropped.
        /// </summary>
        private const byte HuiProductIdByte1                                            = 0x05;       // HUI response to macro ID inquiry is F0 00 00 66 05 00...
        private const byte HuiProductIdByte2                                            = 0x00;

        public HuiProtocolHandler(IDawControlInterface controller, bool isMaster)
        {
            // Controller and IsMaster are assigned before the helpers that receive this handler
            // are constructed.
            Controller              = controller;
            IsMaster                = isMaster;
            m_controllerMessageProcessor = new HuiControllerMessageProcessor(this);
            TimecodeProcessor       = new HuiTimecodeMessageProcessor();
            m_metersHandler         = new HuiMetersHandler(this);
        }

        /// <summary>
        /// Created once in the constructor. Its format LED states decide the delimiter in the
        /// timecode strings sent from ReceiveDawSystemExclusive.
        /// </summary>
        internal HuiTimecodeMessageProcessor TimecodeProcessor { get; }
        
        /// <summary>
        /// Only a master instance decodes timecode. Other instances drop timecode SysEx without
        /// touching TimecodeProcessor.
        /// </summary>
        internal bool ShouldProcessTimecodeMessages                                     => IsMaster;

        #region Daw --> Console Messages
        /// <summary>
        /// valueForTally is always null here. tallyExpected comes from the sequence builder, or is
        /// null when building or sending throws and the exception is not rethrown.
        /// </summary>
        protected override void SendMessage(int channel, DawControlMessage msg, DawControlValue value, out bool? tallyExpected, out DawControlValue valueForTally)
        {
            valueForTally = null;

            try
            {
                MidiSequence message = m_sendMessageBuilder.BuildSendMessageMidiSequence(channel, msg, value, out tallyExpected);
                // A null sequence means there is nothing to send, but tallyExpected still holds
                // what the builder reported.
                if (message != null)
                {
                    SendMidiSequenceToPort(message);
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"SendMessage threw: {ex}");

                // When ProcessUtil reports that unhandled exceptions end the process, the
                // exception goes on to the caller instead of being swallowed.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;

                // Assigns the out parameter on the swallowed-exception path, because the builder
                // may have thrown before setting it.
                tallyExpected = null;
            }
        }
        #endregion

        #region Console --> Daw Messages
        #region Controller/port behaviours

        /// <summary>
        /// For a given Daw message, return behaviour wrt Port Activity 'meters' (all 8 lamps on or one by one) and press/release tally...
        /// </summary>
        public override OutgoingMessagePortBehaviour GetOutgoingMessagePortBehaviour(DawControlMessage msg)
        {
            return HuiDawMessagePortBehaviour.GetOutgoingMessagePortBehaviour(msg);
        }

        /// <summary>
        /// Both behaviours come from the static HUI table and do not depend on instance state.
        /// </summary>
        public override IncomingMessagePortBehaviour GetIncomingMessagePortBehaviour(DawControlMessage msg)
        {
            return HuiDawMessagePortBehaviour.GetIncomingMessagePortBehaviour(msg);
        }
        #endregion

        /// <summary>
        /// Note on and note off share one path, and the MIDI channel is ignored.
        /// </summary>
        public override void ReceiveNoteOn(int channel, int note, int velocity)
        {
            ProcessNoteOnOrOff(note, velocity);
        }

        public override void ReceiveNoteOff(int channel, int note, int velocity)
        {
            ProcessNoteOnOrOff(note, velocity);
        }

        private void ProcessNoteOnOrOff(int note, int velocity)
        {
            // Only note 0 with velocity 0 matters, and it is passed to the connection manager as
            // active sense. Every other note is ignored.
            if (velocity == 0 && note == 0)
            {
                Controller.DawControlProtocolConnectionManager.ReceivedActiveSense();
            }
        }

        /// <summary>
        /// Note and pressure go to the meters handler, and the channel is dropped.
        /// </summary>
        public override void ReceiveAfterTouch(int channel, int note, int pressure)
        {
            m_metersHandler.HandleMeteringMessageFromAfterTouch(note, pressure);
        }

        /// <summary>
        /// The controller processor holds a reference to this handler and gets only the controller
        /// number and value.
        /// </summary>
        public override void ReceiveController(int channel, int controller, int value)
        {
            m_controllerMessageProcessor.ProcessControllerMessage(controller, value);
        }

        /// <summary>
        /// Quarter-frame data is ignored. HUI timecode is taken from DAW SysEx with
        /// TimecodeSysExMsgId instead.
        /// </summary>
        public override void ReceiveQuarterFrame(byte[] data)
        {
        }

        public override void ReceiveRealtimeSystemExclusive(byte[] data)
        {
        }

        /// <summary>
        /// Expected layout: index 2 matches the fourth byte of McuSysExHeader, indexes 3 and 4 are
        /// the product id, index 5 is the message id, and the rest depends on that id. A message
        /// that fails these checks, or has an unknown id, is dropped without a log entry.
        /// </summary>
        public override void ReceiveDawSystemExclusive(byte[] data)
        {
            if (data == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "ReceiveDawSystemExclusive: null data.");
                return;
            }

            int dataLen = data.Length;

            // A length of 6 or more makes the reads of indexes 2 to 5 valid.
            if (dataLen >= 6 &&
                data[2] == McuSysExUtils.McuSysExHeader[3])
            {
                if (data[3] == HuiProductIdByte1 &&
                    data[4] == HuiProductIdByte2)
                {
                    switch (data[5])
                    {
                        case ChannelNamesSysExMsgId:
                        {
                            // Holds four name bytes plus one trailing zero. The new array starts
                            // zeroed, so for dataLen 9 only min(4, 2) = 2 bytes are copied from
                            // index 7, and indexes 2 to 4 stay zero.
                            var faderLabelBytes = new byte[FaderLabelLen + 1 /*eom*/];
                            // The message needs the part id at index 6 and at least one name byte
                            // at index 7. Anything shorter is logged as invalid.
                            if (dataLen > 7)
                            {
                                Array.Copy(data, 7, faderLabelBytes, 0, Math.Min(FaderLabelLen, dataLen - 7));
                                faderLabelBytes[FaderLabelLen] = 0;

                                // Bytes that are not valid characters are replaced with '_' in
                                // place. The name is still used, and the replacement is only
                                // logged.
                                AsciiStringUtils.ReplaceNonChars(faderLabelBytes, (byte)'_', out bool asciiNonCharsReplaced);
                                if (asciiNonCharsReplaced)
                                {
                                    s_trace.TraceEvent(TraceEventType.Error, 0, "SysEx chan name contained invalid chars. Converted to: {0}", faderLabelBytes.AsString(false, false, " "));
                                }

                                // Part ids 0 to 7 name a channel strip and go out as ChName on
                                // that channel. Id 8 names the select-assign area and goes out as
                                // CentreScribble on channel 0. Higher ids are read but ignored.
                                var partId = data[6];
                                if (partId <= 7)        // Console part id
                                {
                                    m_faderLabels[partId] = AsciiStringUtils.ByteArrayToString(faderLabelBytes);
                                    InvokeActionHandler(DawControlMessage.ChName, partId, new StringDawControlValue(m_faderLabels[partId]));
                                }
                                else if (partId == 8)
                                {
                                    m_selectAssignAreaLabel = AsciiStringUtils.ByteArrayToString(faderLabelBytes);
                                    InvokeActionHandler(DawControlMessage.CentreScribble, 0, new StringDawControlValue(m_selectAssignAreaLabel));
                                }
                            }
                            else
                            {
                                s_trace.TraceEvent(TraceEventType.Error, 0, "Received invalid chan/centre scrib DAW SysEx with length {0}", dataLen);
                            }
                            break;
                        }

                        case CentreSectionNamesSysExMsgId:
                        {
                            // Centre labels start right after the message id, at index 6.
                            HandleCentreLabels(data, 6, dataLen);
                            break;
                        }
                        case TimecodeSysExMsgId:
                        {
                            // Each message updates the stored timecode bytes, then the whole
                            // rendered string is sent again.
                            if (ShouldProcessTimecodeMessages)
                            {
                                TimecodeProcessor.UpdateTimecodeStringFromSysExData(data);
                                InvokeActionHandler(DawControlMessage.Timecode, 0, new StringDawControlValue(TimecodeProcessor.GetCurrentTimecodeString()));
                            }
                            break;
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Parses a run of markers and text. Any byte outside 32 to 127 is a slot marker, and the
        /// printable bytes that follow are that slot's text. The text is stored and sent when the
        /// next marker arrives or the data ends. Example: 00 'A' 'B' 01 'C' gives slot 0 = "AB" as
        /// CsLabel1, then slot 1 = "C" as CsLabel2.
        /// </summary>
        private void HandleCentreLabels(byte[] data, int initialDataIndex, int dataLen)
        {
            // Reused for every label without being cleared. Each flush writes a null right after
            // the current text.
            var itemText = new byte[MaxDspAreaLabelLength];
            var numItemBytes = 0;
            // A value of -1 means no marker has been seen yet, so any text before the first marker
            // is discarded at the first flush.
            var observedCentreLabel = -1;

            for (int i = initialDataIndex; i < dataLen;)
            {
                bool addCentreLabelCommand;
                var nextByte = data[i++];

                if (nextByte >= 32 &&
                    nextByte <= 127)
                {
                    //Just append this character.
                    if (numItemBytes < MaxDspAreaLabelLength)
                    {
                        itemText[numItemBytes++] = nextByte;
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "HandleCentreLabels: label length too long.");
                        // Returning here drops the current label and all later ones in this
                        // message. Labels already sent are kept.
                        return;
                    }

                    // The last byte of the data also triggers a flush, so a final label with no
                    // closing marker is still sent.
                    addCentreLabelCommand = i == dataLen;
                }
                else
                {
                    addCentreLabelCommand = true;
                }

                if (addCentreLabelCommand)
                {
                    // Markers above 7, and the starting -1, discard the collected text instead of
                    // storing it.
                    if (observedCentreLabel >= 0 && observedCentreLabel <= 7)
                    {
                        // At exactly 40 bytes there is no room for the null, so the full buffer is
                        // converted.
                        if (numItemBytes < MaxDspAreaLabelLength)
                        {
                            itemText[numItemBytes] = AsciiStringUtils.NullChar;
                        }

                        m_centreLabels[observedCentreLabel] = AsciiStringUtils.ByteArrayToString(itemText);

                        // Slot n is sent as CsLabel(n+1), always on channel 0.
                        switch (observedCentreLabel)
                        {
                            case 0:
                                InvokeActionHandler(DawControlMessage.CsLabel1, 0, new StringDawControlValue(m_centreLabels[0]));
                                break;

                            case 1:
                                InvokeActionHandler(DawControlMessage.CsLabel2, 0, new StringDawControlValue(m_centreLabels[1]));
                                break;

                            case 2:
                                InvokeActionHandler(DawControlMessage.CsLabel3, 0, new StringDawControlValue(m_centreLabels[2]));
                                break;

                            case 3:
                                InvokeActionHandler(DawControlMessage.CsLabel4, 0, new StringDawControlValue(m_centreLabels[3]));
                                break;

                            case 4:
                                InvokeActionHandler(DawControlMessage.CsLabel5, 0, new StringDawControlValue(m_centreLabels[4]));
                                break;

                            case 5:
                                InvokeActionHandler(DawControlMessage.CsLabel6, 0, new StringDawControlValue(m_centreLabels[5]));
                                break;

                            case 6:
                                InvokeActionHandler(DawControlMessage.CsLabel7, 0, new StringDawControlValue(m_centreLabels[6]));
                                break;

                            case 7:
                                InvokeActionHandler(DawControlMessage.CsLabel8, 0, new StringDawControlValue(m_centreLabels[7]));
                                break;
                        }
                    }

                    // The marker becomes the next slot. After the final flush at the end of data
                    // this is a printable byte, and it is never used.
                    observedCentreLabel = nextByte;
                    numItemBytes = 0;
                }
            }
        }
    }
}
