/*
 * Serialises an MCU sysex message for the MIDI protocol version set globally in MidiUtils, either
 * as one terminated MIDI 1.0 sysex or as a run of UMP sysex packets.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.MidiUtilsLib;
using PRIRORA.MidiUtilsLib.MidiV2;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl
{
    public class McuDawSysExMessage : DawSysExMessage
    {
        private readonly bool m_isMaster;
        private readonly DawType m_dawType;
        private const int DefaultUmpGroup = 0; // Right now DAW Control only has one group so we always use group 0.

        public McuDawSysExMessage(byte[] sysExPayload, byte msgId, bool isMaster, DawType dawType)
            : base(sysExPayload, msgId)
        {
            m_isMaster = isMaster;
            m_dawType = dawType;
        }

        /// <summary>
        /// Any protocol version other than 1 or 2 throws InvalidOperationException.
        /// </summary>
        public override byte[] ToBinary()
        {
            if (MidiUtils.MidiVersion == MidiUtils.MidiProtocolVersion.Version1)
            {
                return MakeMidiVersionOneBytes();
            }
            if (MidiUtils.MidiVersion == MidiUtils.MidiProtocolVersion.Version2)
            {
                return MakeMidiVersionTwoBytes();
            }

            throw new System.InvalidOperationException($"MIDIVersion {MidiUtils.MidiVersion} not supported.");
        }

        private byte[] MakeMidiVersionOneBytes()
        {
            // Version 1 output is a header built from the master flag, DAW type and message id,
            // followed by the payload, then the terminator.
            var mesg = McuSysExUtils.StartSysExMessage(m_isMaster, m_dawType, SysExMessageId);
            mesg.AddRange(Payload);
            return McuSysExUtils.MakeTerminatedSysExMessageArray(mesg);
        }

        private byte[] MakeMidiVersionTwoBytes()
        {
            var messages = new List<byte[]>();
            // Each UMP sysex packet carries at most 6 payload bytes, so a payload of 0 to 6 bytes,
            // empty included, fits in one CompleteMessage packet.
            UmpSysExStatus status = Payload.Count <= 6 ? UmpSysExStatus.CompleteMessage : UmpSysExStatus.Start;

            if (status == UmpSysExStatus.CompleteMessage)
            {
                byte[] message = UmpSysExMessageBuilder.MakeUmpSysExMessage(DefaultUmpGroup, status, Payload.Count, 0, Payload);
                messages.Add(message);
            }
            else
            {
                int payloadIndex = 0;
                // Worked example with 14 bytes: Start with bytes 0-5, Continue with bytes 6-11,
                // then End with the 2 bytes from index 12. With 12 bytes the status never leaves
                // Start, giving Start then End with 6 bytes; the loop always leaves 1 to 6 bytes
                // for End.
                while (Payload.Count - payloadIndex > 6)
                {
                    byte[] message = UmpSysExMessageBuilder.MakeUmpSysExMessage(DefaultUmpGroup, status, 6, payloadIndex, Payload);
                    messages.Add(message);

                    payloadIndex += 6;
                    if (status == UmpSysExStatus.Start && (Payload.Count - payloadIndex) > 6)
                        status = UmpSysExStatus.Continue;
                }

                int bytesRemaining = Payload.Count - payloadIndex;
                PriroraAssert.Assert(bytesRemaining >= 1 && bytesRemaining <= 6, "payloadBytesLeft should be between 1 and 6 only.");
                byte[] lastMessage = UmpSysExMessageBuilder.MakeUmpSysExMessage(DefaultUmpGroup, UmpSysExStatus.End, bytesRemaining, payloadIndex, Payload);
                messages.Add(lastMessage);
            }

            // The packets are concatenated into one array in send order.
            return messages.SelectMany(msg => msg).ToArray();
        }
    }
}
