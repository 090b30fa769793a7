using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControl
{
    internal class McuSysExUtils
    {
        private static readonly List<byte> s_mcuSysExHeaderByteList = new List<byte>
        {
            0xF0, 0x00, 0x00, 0x66
        };

        private static readonly List<byte> s_serialNumberByteList = new List<byte>
        {
            49, 50, 51, 52, 53, 54 // 1,2,3,4,5,6
        };

        private static readonly List<byte> s_challengeBytes = new List<byte>
        {
            1, 2, 3, 4
        };

        /// <summary>
        /// Takes the model ID and returns the appropriate byte for an outbound message.
        /// </summary>
        /// <param name="isMaster">Is this a primary/master controller or an extender.</param>
        /// <param name="dawType">Type of receiving DAW.</param>
        /// <returns></returns>
        public static byte ControllerModelId(bool isMaster, DawType dawType)
        {
            // Master mode is MCU emulation; extenders use the extender id, except for Cubase which requires the master id.
            return isMaster || dawType == DawType.Cubase ? McuMasterId : McuExtenderId;
        }

        public const byte McuMasterId = 0x14;
        public const byte McuExtenderId = 0x15;
        public const byte InvalidSysExDataByte = 0xFF;
        private const byte SysExTermByte = 0xF7; // i.e. 247, or kMackieHUIMetersOff in OSX versiin's enum.
        public const byte McuConnectionQueryId = 0x0001;
        public const byte McuConnectionConfirmId = 0x0003;
        public const byte McuConnectionErrorId = 0x0004;
        public const byte McuFirmwareReplyId = 0x14;
        public const byte McuDeviceQueryId = 0x000;
        public const byte McuGoOfflineId = 0x0f;
        public const byte McuConnectionReplyId = 0x0002;
        public const byte McuFirmwareRequestId = 0x13;
        public const byte McuResetFadersId = 0x61;
        public const byte McuLedsOffId = 0x62;
        public const byte McuResetAllId = 0x63;
        public const byte McuTransportClickId = 0x0a;
        public const byte McuLcdSaverId = 0x0b;
        public const byte McuFaderTouchDisableId = 0x0c;
        public const byte McuFaderTouchSensitivityId = 0x0e;
        public const byte McuLcdScribblesId = 0x12;
        public const byte McuTimecodeBarBeatId = 0x10; // However look at nonstatic variable, kMackieScribbles1To57Timecode1To57, for timebeats!
        public const byte McuModeSevenSegCharsId = 0x11; // Shows L-O-O at start. It's actually two 7 segment mode displays. Is really LCD String command.
        public const byte McuChannelMetersId = 0x20;
        public const byte McuLcdMetersId = 0x21;

        /// <summary>
        /// Ids of the messages this side sends in the connection handshake and firmware reply.
        /// </summary>
        public static class McuSysExMessageType
        {
            public const byte ChallengeQuery = McuConnectionQueryId;
            public const byte ChallengeResponseOk = McuConnectionConfirmId;
            public const byte ChallengeResponseFail = McuConnectionErrorId;
            public const byte DawFirmwareVersion = McuFirmwareReplyId;
        }


        public static readonly List<byte> VersionByteList = new List<byte>
        {
            0x76, // v
            0x31, // 1
            0x2e, // .
            0x30, // 0
            0x30 // 0
        };
        // ^ "v1.00" Reply for firmware request: (note official mackie conttrol product reports 1.23)

        // Convenience constant lists. 
        public static readonly byte[] McuSysExHeader = s_mcuSysExHeaderByteList.ToArray();

        public const byte McuModelIdIndex = 3;
        public const byte McuMessageIdIndex = 4;
        public const byte McuFirstMessageDataByteIndex = 5;

        /// <summary>
        /// Expects data without the leading 0xF0, because data[0] is compared with header byte 1.
        /// With the header 0xF0 00 00 66, data[0..2] must be 00 00 66.
        /// </summary>
        public static bool HasValidMackieSysExId(byte[] data)
        {
            // ID. Offset one byte from sysex start marker.
            return data[0] == McuSysExHeader[1] && data[1] == McuSysExHeader[2] && data[2] == McuSysExHeader[3];
        }

        public static bool IsValidMcuSysEx(byte[] data, bool isMaster, DawType dawType)
        {
            // Needs at least 6 bytes, so the model id at [3] and the message id at [4] are
            // readable.
            return data.Length > 5 && HasValidMackieSysExId(data) &&
                   data[McuModelIdIndex] == ControllerModelId(isMaster, dawType); // Model ID. MCU = 0x14, XCU = 0x15
        }

        /// <summary>
        /// Drops the first five bytes, manufacturer id through message id, in the same framing
        /// without 0xF0. The terminator, if present, is kept in the payload.
        /// </summary>
        public static byte[] GetMcuSysExDataPayload(byte[] data)
        {
            if (data.Length >= McuFirstMessageDataByteIndex)
            {
                var retval = new byte[data.Length - McuFirstMessageDataByteIndex];
                Array.Copy(data, McuFirstMessageDataByteIndex, retval, 0, retval.Length);
                return retval;
            }

            return Array.Empty<byte>();
        }

        public static byte GetMcuSysExMessageId(byte[] data)
        {
            if (data.Length > McuMessageIdIndex)
                return data[McuMessageIdIndex];
            return InvalidSysExDataByte;
        }

        /// <summary>
        /// Creates a List starting with all bytes in McuHeader plus whatever
        /// other bytes for the specific message type.
        /// To allow further modification, the message is _not_ terminated.
        /// </summary>
        /// <param name="isMaster"></param>
        /// <param name="dawType"></param>
        /// <param name="sysExMessageId"></param>
        /// <returns></returns>

        public static List<byte> StartSysExMessage(bool isMaster, DawType dawType, byte sysExMessageId)
        {
            // The copy keeps the shared header list unchanged when the caller appends bytes.
            return new List<byte>(s_mcuSysExHeaderByteList)
            {
                ControllerModelId(isMaster, dawType),
                sysExMessageId
            };
        }

        public static byte[] MakeTerminatedSysExMessageArray(List<byte> nonTerminatedMessageBytes)
        {
            nonTerminatedMessageBytes.Add(SysExTermByte);
            return nonTerminatedMessageBytes.ToArray();
        }

        // Connection communication. 
        public static bool IsValidConnectionMessageId(byte id)
        {
            return id == McuConnectionReplyId || id == McuDeviceQueryId || id == McuGoOfflineId;
        }

        public static List<byte> GetSerialNumber(int index)
        {
            var retval = new List<byte>();
            retval.AddRange(s_serialNumberByteList);
            // Adds 48 to the index, so an index of 0 to 9 gives the characters '0' to '9'. The
            // final & keeps only the low 8 bits.
            retval.Add((byte) ((index + 48) & 0xff));
            return retval;
        }

        public static List<byte> GetChallengeBytes()
        {
            // Returns the shared list itself, so anything added to it changes every later
            // challenge.
            return s_challengeBytes;
        }

        /// <summary>
        /// Reads the first four bytes and needs at least four; a shorter array throws. Every result
        /// byte is masked to 7 bits so it stays valid MIDI data.
        /// </summary>
        public static byte[] CalculateResponseBytes(byte[] challengeBytes)
        {
            // Internet lore suggests that the challenge "response" is hard coded (not dynaamic) in many Mackie devices.
            // Doesn't work with SSLv3 (or M-Secret) at all.
            // Based on (minus error handling) http://manpages.ubuntu.com/manpages/raring/man1/mackie-send.1.html

            var r = new byte[4];
            int n1 = challengeBytes[0];
            int n2 = challengeBytes[1];
            int n3 = challengeBytes[2];
            int n4 = challengeBytes[3];
            Console.WriteLine($"challenge: l1={n1} l2={n2} l3={n3} l4={n4}");

            // This is not a typo. The MCU expects exactly this response.
            r[0] = (byte) (127 & (n1 + (n2 ^ 10) - n4));
            r[1] = (byte) (127 & ((n3 >> 4) ^ (n1 + n4)));
            // C# ranks ^ below - and <<, so this computes (n4 - (n3 << 2)) ^ (n1 | n2).
            r[2] = (byte) (127 & (n4 - (n3 << 2) ^ (n1 | n2)));
            r[3] = (byte) (127 & (n2 - n3 + (240 ^ (n4 << 4))));

            Console.WriteLine($" response: r1={r[0]} r2={r[1]} r3={r[2]} r4={r[3]}");

            return r;
        }
    }
}
