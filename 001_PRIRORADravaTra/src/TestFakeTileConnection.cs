/*
 * Stands in for a serial tile link by answering each sent buffer with a canned reply chosen by the
 * message code in byte 1. SendBuffer builds the reply through the overridable GetReturnMessage and
 * pushes its bytes onto a concurrent queue. GetNumRxBytes reports that queue's length and
 * ReadByteArray drains it. Once a receive event is registered, it is signalled as each byte is
 * queued so a waiting reader wakes. The port-setting methods only log to the console and report
 * success, and the open flag changes only through OpenDevice and CloseDevice.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using PRIRORA.ValdaRio;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DravaTra
{
    public class TestFakeTileConnection : PriroraDeviceCommunication
    {
        /// <summary>
        /// Tile type sent back in the read-tile-id reply.
        /// </summary>
        private readonly ushort m_tileTypeId;
        private bool m_isOpen;
        /// <summary>
        /// Null until RegisterReceivedEvent is called; until then bytes are still queued but no one
        /// is signalled.
        /// </summary>
        private AutoResetEvent m_dataAvailable;
        /// <summary>
        /// Holds reply bytes in arrival order across sends, so replies to several sends sit back to
        /// back until read.
        /// </summary>
        private readonly ConcurrentQueue<byte> m_returnQueue = new ConcurrentQueue<byte>();

        public TestFakeTileConnection(string identifier, ushort tileTypeId)
        {
            Identifier = identifier;
            Description = "I am a fake connection";
            m_isOpen = false;
            m_tileTypeId = tileTypeId;
        }

        /// <summary>
        /// Builds a frame of 0xff, message code 2, payload length 2, the two id bytes, and a
        /// checksum equal to code plus length plus payload, truncated to a byte. Example: tile type
        /// 0x1234 on a little-endian machine gives bytes 0x34, 0x12 and checksum 4 + 0x34 + 0x12 =
        /// 0x4A.
        /// </summary>
        private byte[] GetTileIdReturnMessage()
        {
            byte[] bytes = BitConverter.GetBytes(m_tileTypeId);
            var csum = (byte)(4 + bytes[0] + bytes[1]);
            return new[] {(byte) 0xff, (byte) 2, (byte)2, bytes[0], bytes[1], csum};
        }

        public override string Identifier { get; }

        public override string Description { get; }

        /// <summary>
        /// Tracks only OpenDevice and CloseDevice; SendBuffer and ReadByteArray run whether or not
        /// the flag is set.
        /// </summary>
        public override bool IsOpen { get { return m_isOpen; } }

        public override bool OpenDevice()
        {
            Console.WriteLine("TestFakeTileConnection OpenDevice");
            m_isOpen = true;
            return true;
        }

        public override bool CloseDevice()
        {
            Console.WriteLine("TestFakeTileConnection CloseDevice");
            m_isOpen = false;
            return true;
        }

        public override bool SetBaudRate(uint baudRate)
        {
            Console.WriteLine($"TestFakeTileConnection SetBaudRate {baudRate}");
            return true;
        }

        public override bool GetNumTxBytes(out uint numTxBytes)
        {
            numTxBytes = 0;
            return true;
        }

        public override bool GetNumRxBytes(out uint numRxBytes)
        {
            // Counts bytes still waiting to be read, including any left from earlier replies.
            numRxBytes = (uint)m_returnQueue.Count;
            return true;
        }

        /// <summary>
        /// Protected and virtual so a subclass can add or replace replies. An empty array means the
        /// message gets no reply and nothing is queued.
        /// </summary>
        protected virtual byte[] GetReturnMessage(byte messageCode, byte[] buffer)
        {
            byte[] returnBytes = Array.Empty<byte>();

            switch (messageCode)
            {
                case 0:
                    break;
                case 1: //SPROTO_GENERAL_MSG_CODE.SPROTO_GENERAL_READ_IDENTIFIERS:
                    returnBytes = new byte[] { 0xff, 0x01, 2, 0x34, 0x12, 0x49 };
                    break;
                case 2: //SPROTO_GENERAL_MSG_CODE.SPROTO_GENERAL_READ_TILE_ID:
                    returnBytes = GetTileIdReturnMessage();
                    break;
                case 5: //SPROTO_GENERAL_MSG_CODE.SPROTO_GENERAL_HB_COUNTER_REQUEST: Heartbeat Counter
                    returnBytes = new byte[] { 0xff, 0x05, 0x00, 0x05 };
                    break;
                case 75: //SPROTO_GENERAL_MSG_CODE.SPROTO_GENERAL_READ_TILE_SERIAL:
                    returnBytes = new byte[] { 0xff, 0x4b, 0x09, 0x8D , 0x65 , 0x00 , 0x00 , 0x01 , 0x8E , 0x65 , 0x00 , 0x00 ,0x3A};
                    break;
                case 78: //SPROTO_GENERAL_MSG_CODE.SPROTO_GENERAL_READ_FIRMWARE_ID:
                    returnBytes = new byte[] { 0xff, 0x4e, 0x02, 0x01, 0x00, 0x51 };
                    break;
                case 19: //SPROTO_GENERAL_MSG_CODE.SPROTO_GENERAL_SET_DTR:
                    break;
                case 20: //SPROTO_GENERAL_MSG_CODE.SPROTO_GENERAL_SET_RTS:
                    break;
                case 27: // SPROTO_GENERAL_MSG_CODE.SPROTO_GENERAL_LED_TEST
                    break;
                case 29: // SPROTO_GENERAL_MSG_CODE.SPROTO_GENERAL_ENABLE_POWER_STATE_CTRL:
                    break;
                case 31: // SPROTO_GENERAL_MSG_CODE.SPROTO_GENERAL_RPM_FADER_RESET:
                    break;
                case 45: // SPROTO_GENERAL_MSG_CODE.SPROTO_GENERAL_SET_BAUD_RATE:
                    break;
                case 56: //SPROTO_GENERAL_MSG_CODE.SPROTO_GENERAL_ENABLE_HB_COUNTER_CHECK_REQUEST:
                case 57: //SPROTO_GENERAL_MSG_CODE.SPROTO_GENERAL_READ_HB_COUNTER_ERROR_FLAGS:
                    break;
                case 59: //SPROTO_GENERAL_MSG_CODE.SPROTO_GENERAL_ENABLE_HB_COUNTER_STATUS_REQUEST:
                    break;
                case 91:  //SPROTO_GENERAL_MSG_CODE.SPROTO_GENERAL_SET_DEVICE_MODE:
                case 92: // SPROTO_GENERAL_MSG_CODE.SPROTO_GENERAL_GET_DEVICE_MODE:
                    // Nothing for these two
                    break;

                case 99: //SPROTO_GENERAL_MSG_CODE.SPROTO_GENERAL_UNIT_TEST_MSG: Unit test - generic happy response
                    // Echoes buffer[3] with the same checksum rule, 99 + 2 + buffer[3] + 0; for
                    // example, buffer[3] = 7 gives 108. The sent buffer must hold at least 4
                    // bytes.
                    returnBytes = new byte[] { 0xff, 99, 2, buffer[3], 0, (byte)(99+2+buffer[3])};
                    break;
                case 43: //SPROTO_GENERAL_READ_REGULARITY_MAPPING: 1 zero per assigner Regularity
                    // A fixed multi-frame reply that is queued as one block.
                    returnBytes = new byte[]
                    {
                        255, 34, 3, 2, 0, 1, 40,
                        255, 34, 3, 4, 0, 1, 42,
                        255, 34, 3, 21, 0, 1, 59,
                        255, 34, 3, 62, 0, 1, 100,
                        255, 34, 3, 100, 0, 1, 138,
                        255, 34, 3, 102, 0, 1, 140,
                    };
                    break;
                case 84: //SPROTO_GENERAL_MSG_CODE.SPROTO_GENERAL_READ_BUTTON_CTRL_ERROR_COUNTERS:
                    returnBytes = new byte[] { 0xff, 85, 0, 85 };
                    break;
                case 30: //SPROTO_GENERAL_MSG_CODE.SPROTO_GENERAL_ENC_CTRL_HAPTIC_INVERSION:
                    {
                        // The fixed 36 is the reply code 33 plus length 3, and the three bytes
                        // echoed from buffer[3] to buffer[5] are added to it. The sent buffer must
                        // hold at least 6 bytes.
                        byte checksum = (byte)(36 + buffer[3] + buffer[4] + buffer[5]);
                        returnBytes = new byte[] { 0xff, 33, 3, buffer[3], buffer[4], buffer[5], checksum };
                    }
                    break;
                case 102: // SPROTO_GENERAL_MSG_CODE.SPROTO_GENERAL_ENABLE_SET_SECONDARY_TILE_ADDRESS:
                    break;

                default:
                    // Unlisted codes are traced at Information level and get an empty reply.
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, $"No reply for message code {messageCode}");
                    break;
            }

            return returnBytes;
        }

        public override bool SendBuffer(byte[] buffer, uint numBytes, out uint numBytesSent)
        {
            // The message code comes from index 1, so the buffer needs at least two bytes. The
            // reply is built and queued before this returns, and numBytesSent always reports the
            // full request.
            byte messageCode = buffer[1];
            numBytesSent = numBytes;
            var returnBuffer = GetReturnMessage(messageCode, buffer);

            SendDataViaReturnQueue(returnBuffer);
            return true;
        }

        protected void SendDataViaReturnQueue(byte[] buffer)
        {
            // The lock keeps one reply's bytes together with respect to other calls of this
            // method; ReadByteArray dequeues without taking it.
            lock(m_returnQueue)
            {
                foreach (byte b in buffer)
                {
                    m_returnQueue.Enqueue(b);
                    // The event is set once per byte; on an AutoResetEvent, several Sets before a
                    // wait merge into a single wake-up.
                    m_dataAvailable?.Set();
                }
            }
        }

        public override bool ReadByteArray(out byte[] readBuffer, uint numBytesToRead, out uint numBytesRead)
        {
            readBuffer = new byte[numBytesToRead];
            // Callers must ask for no more than GetNumRxBytes reported. numBytesRead is set to the
            // requested count without checking how many dequeues succeeded.
            PriroraAssert.Assert(numBytesToRead <= m_returnQueue.Count);
            numBytesRead = numBytesToRead;
            for (int i = 0; i < numBytesToRead; i++)
            {
                // If TryDequeue fails, that slot keeps its default value of 0.
                m_returnQueue.TryDequeue(out readBuffer[i]);
            }
            return true;
        }

        public override string GetDebugString(string preamble)
        {
            return preamble + "TestFakeTile Connection";
        }

        public override void ClearIOQueue()
        {
            // Only logs; queued reply bytes stay in place.
            Console.WriteLine("TestFakeTileConnection ClearIOQueue");
        }

        public override bool SetDataCharacteristics(LineControl defaultDeviceDataCharacteristics)
        {
            Console.WriteLine($"TestFakeTileConnection SetDataCharacteristics to {defaultDeviceDataCharacteristics}");
            return true;
        }

        public override bool SetFlowControl(FlowControl defaultDeviceFlowControl)
        {
            Console.WriteLine($"TestFakeTileConnection SetFlowControl to {defaultDeviceFlowControl}");
            return true;
        }

        public override bool SetTimeouts(uint defaultReadTimeoutMs, uint defaultWriteTimeoutMs)
        {
            Console.WriteLine($"TestFakeTileConnection SetTimeouts default read {defaultReadTimeoutMs}, write {defaultWriteTimeoutMs}");
            return true;
        }

        public override bool SetLatencyTimer(byte defaultLatencyMs)
        {
            Console.WriteLine($"TestFakeTileConnection SetLatencyTimer to {defaultLatencyMs}ms");
            return true;
        }

        public override bool RegisterReceivedEvent(AutoResetEvent receivedDataEvent)
        {
            Console.WriteLine("TestFakeTileConnection RegisterReceivedEvent");
            // Replaces any earlier event, so bytes queued from now on signal this one.
            m_dataAvailable = receivedDataEvent;
            return true;
        }

        public override bool Purge()
        {
            // Only logs; the reply queue is not emptied.
            Console.WriteLine("TestFakeTileConnection PurgeRequested");
            return true;
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(TestFakeTileConnection), System.Diagnostics.SourceLevels.Information);
    }
}
