/*
 * Frames messages over a PriroraConnection. Receive syncs on a 0xFF start byte, fills a pooled
 * RxMessage's header and payload, and checks its CRC. SendMessageWaitForReply sends a code-only
 * TxMessage and polls Receive for a reply with the same code. Messages come from the RxMessage and
 * TxMessage pools, and every failure path returns an allocated message before giving up.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;

namespace PRIRORA.ValdaRio
{
    public class PriroraDeviceProtocol : PriroraConnection
    {
        /// <summary>
        /// Receive here yields Successful, TimeOut or ReadError; FatalError is not produced in this
        /// class.
        /// </summary>
        public enum ReceiveStatus
        {
            [Description("Success")]
            Successful,
            [Description("Timeout")]
            TimeOut,
            [Description("Read Error")]
            ReadError,
            [Description("Fatal Error")]
            FatalError
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PriroraDeviceProtocol", SourceLevels.Information);

        public PriroraDeviceProtocol(PriroraDeviceCommunication deviceCommunication) : base(deviceCommunication)
        {
        }

        public ReceiveStatus Receive(int timeOutMilliseconds, out RxMessage rxMessage)
        {
            rxMessage = null;

            try
            {
                var rxByte = new byte[1];

                // Discards bytes until 0xFF; each single-byte read gets the full timeout, so a
                // noisy line can make Receive run far longer than timeOutMilliseconds.
                do
                {
                    if (!ReadWhenReady(rxByte, 1, out var isTimeOut, timeOutMilliseconds))
                    {
                        return isTimeOut ? ReceiveStatus.TimeOut : ReceiveStatus.ReadError;
                    }
                } while (rxByte[0] != 0xFF);

                // From here on the caller keeps the pooled message only on success; every other
                // exit returns it to the pool and nulls the out value.
                rxMessage = RxMessage.Allocate();

                if (!ReadWhenReady(rxMessage.HeaderBuffer, rxMessage.HeaderLength, out var isTimeout, timeOutMilliseconds))
                {
                    RxMessage.Return(rxMessage);
                    rxMessage = null;
                    return isTimeout ? ReceiveStatus.TimeOut : ReceiveStatus.ReadError;
                }

                // Reads one byte more than PayloadLength into PayloadBuffer before CheckCrc runs
                // over the message.
                if (!ReadWhenReady(rxMessage.PayloadBuffer, rxMessage.PayloadLength + 1, out isTimeout, timeOutMilliseconds))
                {
                    RxMessage.Return(rxMessage);
                    rxMessage = null;
                    return isTimeout ? ReceiveStatus.TimeOut : ReceiveStatus.ReadError;
                }

                if (!rxMessage.CheckCrc())
                {
                    RxMessage.Return(rxMessage);
                    rxMessage = null;
                    return ReceiveStatus.ReadError;
                }

                return ReceiveStatus.Successful;
            }
            catch (Exception ex)
            {
                // Any exception becomes ReadError after logging, and a partly filled message is
                // returned to the pool.
                s_trace.TraceEvent(TraceEventType.Error, 0, "Receive: Exception: " + ex.Message);
                if (rxMessage != null)
                {
                    RxMessage.Return(rxMessage);
                    rxMessage = null;
                }
            }

            return ReceiveStatus.ReadError;
        }

        /// <summary>
        /// Convenience form that logs the failure reason against the device Identifier and returns
        /// null on any failure. A non-null result must be handed back with RxMessage.Return by the
        /// caller, as SendMessageWaitForReply does for messages it skips.
        /// </summary>
        public RxMessage Receive(int timeOutMilliseconds)
        {
            var receiveStatus = Receive(timeOutMilliseconds, out var rxMessage);

            switch (receiveStatus)
            {
                case ReceiveStatus.TimeOut:
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "Receive: Timeout error receiving rx message for device " + DeviceCommunication.Identifier);
                    break;
                case ReceiveStatus.ReadError:
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "Receive: Read error receiving rx message for device " + DeviceCommunication.Identifier);
                    break;
                case ReceiveStatus.Successful:
                    break;
                default:
                    PriroraAssert.Fail("Unknown ReceiveStatus.");     // Failfast
                    break;
            }

            return rxMessage;
        }

        /// <summary>
        /// Polls in one-second receive attempts, sleeping 500 ms after each empty one, until a
        /// message with the sent code arrives or timeoutMs elapses. With no reply, the default 3000
        /// ms, and each Receive timing out: 1000 + 500 reaches 1500, a second round reaches 3000,
        /// the check fails and null is returned.
        /// </summary>
        public RxMessage SendMessageWaitForReply(byte messageCode, int timeoutMs = 3000)
        {
            var txMessage = TxMessage.Allocate(messageCode);
            txMessage.End();

            var result = Send(txMessage);
            // The transmit message goes back to the pool straight after sending, whether or not
            // Send succeeded.
            TxMessage.Return(txMessage);

            if (!result)
            {
                return null;
            }

            var startTicks = Environment.TickCount;
            do
            {
                var rxMessage = Receive(1000);

                if (rxMessage != null)
                {
                    if (rxMessage.Code == messageCode)
                    {
                        return rxMessage;
                    }

                    s_trace.TraceEvent(TraceEventType.Verbose, 0, string.Format(
                        "SendMessageWaitForReply: Waiting for message code {0} received message {1}", messageCode, rxMessage.Code));
                    // Replies with other codes are logged at verbose level, returned to the pool
                    // and dropped.
                    RxMessage.Return(rxMessage);
                }
                else
                {
                    Thread.Sleep(500);
                }
            } while (Environment.TickCount - startTicks < timeoutMs);

            s_trace.TraceEvent(TraceEventType.Error, 0, $"SendMessageWaitForReply: Waiting for message code {messageCode} timed out after {Environment.TickCount - startTicks}ms");
            return null;
        }
    }
}
