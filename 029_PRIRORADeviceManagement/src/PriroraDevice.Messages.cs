using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;
using PRIRORA.ValdaRio;

namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// The device's side of the tile protocol: the handshake run on a freshly opened connection,
    /// the send queue and its thread, and the receiver thread that dispatches what the tile sends.
    /// </summary>
    public abstract partial class PriroraDevice
    {
        /// <summary>
        /// How long the receiver waits for a frame before it looks again whether it should stop.
        /// </summary>
        private const int ReceiveTimeoutMs = 500;
        private const int HandshakeReplyTimeoutMs = 3000;

        /// <summary>
        /// A message waiting to be sent. A newer message queued under the same key replaces it
        /// where it stands in the queue.
        /// </summary>
        private sealed class QueuedMessage
        {
            public string Key;
            public TxMessage Message;
            public bool Async;
            public bool NoNeedForTraceLogging;
        }

        private sealed class SendQueue
        {
            public readonly LinkedList<QueuedMessage> Order = new LinkedList<QueuedMessage>();
            public readonly Dictionary<string, LinkedListNode<QueuedMessage>> ByKey = new Dictionary<string, LinkedListNode<QueuedMessage>>();
        }

        private readonly object m_sendQueueLock = new object();
        private readonly SendQueue m_sendQueue = new SendQueue();
        private readonly SendQueue m_lowPrioritySendQueue = new SendQueue();
        private readonly AutoResetEvent m_sendWaitHandle = new AutoResetEvent(false);

        private readonly object m_threadLock = new object();
        private Thread m_senderThread;
        private Thread m_receiverThread;
        private volatile bool m_stopCommunicationThreads;

        private TileInitFlags m_tileInitFlags;

        public PriroraDeviceProtocol Connection { get; private set; }

        /// <summary>
        /// Raised when the tile connects or disconnects; IsConnected tells which.
        /// </summary>
        public event EventHandler ConnectionChanged;

        /// <summary>
        /// Raised when the tile manager has finished initialising a connected tile.
        /// </summary>
        public event EventHandler InitComplete;

        public bool IsConnected { get; private set; }

        /// <summary>
        /// The identifier of the device the tile is connected through; null while disconnected.
        /// </summary>
        public string Serial { get; private set; }

        /// <summary>
        /// The serial the tile had before it last disconnected, by which a replugged tile is found
        /// again.
        /// </summary>
        public string PreviousSerial { get; private set; }

        #region Handshake on a new connection

        /// <summary>
        /// True when the device answers the is-tile request, so it speaks the tile protocol.
        /// </summary>
        public static bool GetIsTile(PriroraDeviceProtocol connection)
        {
            RxMessage reply = connection.SendMessageWaitForReply(MessageCodes.USB_GET_IS_TILE, HandshakeReplyTimeoutMs);
            if (reply == null)
            {
                return false;
            }
            RxMessage.Return(reply);
            return true;
        }

        /// <summary>
        /// The tile's type id, the same for every tile of a type; 0 when the tile does not answer.
        /// </summary>
        public static int ReadTileId(PriroraDeviceProtocol connection)
        {
            RxMessage reply = connection.SendMessageWaitForReply(MessageCodes.USB_GET_TILE_ID, HandshakeReplyTimeoutMs);
            if (reply == null)
            {
                return 0;
            }
            int tileId = reply.PayloadLength >= 2 ? reply.GetUShort() : 0;
            RxMessage.Return(reply);
            return tileId;
        }

        /// <summary>
        /// Tells the tile to initialise and reads back the flags it reports, such as whether its
        /// fader touch calibration has been done; a reply with no payload leaves them clear.
        /// </summary>
        public static bool InitTile(PriroraDeviceProtocol connection, ref TileInitFlags tileInitFlags)
        {
            RxMessage reply = connection.SendMessageWaitForReply(MessageCodes.USB_INIT_TILE, HandshakeReplyTimeoutMs);
            if (reply == null)
            {
                return false;
            }
            tileInitFlags = reply.PayloadLength >= 1 ? (TileInitFlags)reply.GetByte() : default(TileInitFlags);
            RxMessage.Return(reply);
            return true;
        }

        public void SetTileInitFlags(TileInitFlags tileInitFlags)
        {
            m_tileInitFlags = tileInitFlags;
        }

        public bool IsInitFlagsFaderTouchCalibrationComplete()
        {
            return m_tileInitFlags.HasFlag(TileInitFlags.FaderTouchCalibrationCompleted);
        }

        /// <summary>
        /// Takes over an opened connection and reads the tile's versions over it. This runs before
        /// the communication threads start, as the replies are read here.
        /// </summary>
        public void Connect(PriroraDeviceProtocol connection)
        {
            PriroraAssert.Assert(!AreCommunicationThreadsRunning(), "Connect called while the communication threads run");
            Connection = connection;
            Serial = connection.DeviceCommunication.Identifier;
            ReadVersions(connection);
            IsConnected = true;
            s_trace.TraceEvent(TraceEventType.Information, 0, $"Tile 0x{TileId:x4} connected on {Serial}");
            ConnectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Re-initialises a connected tile: the init request goes through the queue (the receiver
        /// takes its reply), then the outputs are resent and the tile's own init runs again.
        /// </summary>
        public bool InitTile()
        {
            if (!IsConnected)
            {
                return false;
            }
            TxMessage message = TxMessage.Allocate(MessageCodes.USB_INIT_TILE);
            message.End();
            QueueForSend("InitTile", message);
            Resend();
            CallTileSpecificInit();
            return true;
        }

        public void CallTileSpecificInit()
        {
            PerformTileSpecificInit();
        }

        /// <summary>
        /// Initialisation a tile type needs once it is connected and its outputs are sent.
        /// </summary>
        protected virtual void PerformTileSpecificInit()
        {
        }

        public void AnnounceInitComplete()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, $"Tile 0x{TileId:x4} on {Serial} initialised");
            InitComplete?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Requests to the tile

        /// <summary>
        /// Sent straight over the connection, not queued, so a request made before the threads run
        /// reaches the tile ahead of anything sent inline after it.
        /// </summary>
        public void GetControlStates(RequestControlStates request)
        {
            PriroraDeviceProtocol connection = Connection;
            if (!IsConnected || connection == null)
            {
                return;
            }
            TxMessage message = TxMessage.Allocate(MessageCodes.USB_REQUEST_CONTROL_STATES);
            message.AddByte((byte)request);
            message.End();
            if (!connection.Send(message))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"Tile 0x{TileId:x4}: failed to request control states");
            }
            TxMessage.Return(message);
        }

        /// <summary>
        /// The flash phase byte: bit 0 fast flash, bit 1 normal flash.
        /// </summary>
        public void SendFlash(byte flashData)
        {
            TxMessage message = TxMessage.Allocate(MessageCodes.USB_DO_FLASH);
            message.AddByte(flashData);
            message.End();
            QueueForSend("Flash", message, noNeedForTraceLogging: true);
        }

        /// <summary>
        /// How far a fader must move before the tile reports a new position.
        /// </summary>
        public void SetFaderMoveThreshold()
        {
            TxMessage message = TxMessage.Allocate(MessageCodes.USB_SET_FADER_MOVE_THRESHOLD);
            message.AddUShort((ushort)FaderController.FaderMoveThreshold);
            message.End();
            QueueForSend("FaderMoveThreshold", message);
        }

        /// <summary>
        /// Tells the tile its connection has to be made again, upon which it restarts and is
        /// detected anew.
        /// </summary>
        public bool RestartTile()
        {
            PriroraDeviceProtocol connection = Connection;
            if (!IsConnected || connection == null)
            {
                return false;
            }
            TxMessage message = TxMessage.Allocate(MessageCodes.USB_RECONNECT_REQUIRED);
            message.End();
            bool sent = connection.Send(message);
            TxMessage.Return(message);
            return sent;
        }

        /// <summary>
        /// Closes the connection as a lost tile would; the receiver thread then handles the
        /// disconnect.
        /// </summary>
        public void TestDisconnect()
        {
            s_trace.TraceEvent(TraceEventType.Warning, 0, $"Tile 0x{TileId:x4}: forcing a disconnect");
            Connection?.Close();
        }

        public void SetLogBytesPerInterval(int intervalSeconds)
        {
            Connection?.SetLogBytesPerInterval(intervalSeconds);
        }

        public string GetConnectionStateDiagString()
        {
            if (IsDoingFirmwareUpdate)
            {
                return "Updating firmware";
            }
            if (!IsConnected)
            {
                return "Disconnected";
            }
            return AreCommunicationThreadsRunning() ? "Connected" : "Connected, not communicating";
        }

        #endregion

        #region Send queue

        /// <summary>
        /// Queues a message for the sender thread, which takes it over: the message goes back to
        /// its pool once sent, or when a newer one of the same key replaces it, or at once if the
        /// tile is not connected (its state is resent on reconnect). Low priority messages go only
        /// when no other message waits. Async messages that follow each other are sent in one
        /// transfer, as the display image blocks need.
        /// </summary>
        public void QueueForSend(string messageKey, TxMessage message, bool isLowPriority = false, bool async = false, bool noNeedForTraceLogging = false)
        {
            if (!IsConnected)
            {
                TxMessage.Return(message);
                return;
            }

            if (!noNeedForTraceLogging && s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Tile 0x{TileId:x4} queueing {messageKey}: {message}");
            }

            SendQueue queue = isLowPriority ? m_lowPrioritySendQueue : m_sendQueue;
            lock (m_sendQueueLock)
            {
                if (queue.ByKey.TryGetValue(messageKey, out LinkedListNode<QueuedMessage> waiting))
                {
                    TxMessage.Return(waiting.Value.Message);
                    waiting.Value.Message = message;
                    waiting.Value.Async = async;
                    waiting.Value.NoNeedForTraceLogging = noNeedForTraceLogging;
                }
                else
                {
                    var queued = new QueuedMessage { Key = messageKey, Message = message, Async = async, NoNeedForTraceLogging = noNeedForTraceLogging };
                    queue.ByKey.Add(messageKey, queue.Order.AddLast(queued));
                }
            }
            m_sendWaitHandle.Set();
        }

        /// <summary>
        /// The next message to send, or the run of async messages starting there; empty when
        /// nothing waits.
        /// </summary>
        private List<QueuedMessage> TakeNextToSend()
        {
            var taken = new List<QueuedMessage>();
            lock (m_sendQueueLock)
            {
                SendQueue queue = m_sendQueue.Order.Count > 0 ? m_sendQueue : m_lowPrioritySendQueue;
                while (queue.Order.Count > 0)
                {
                    QueuedMessage next = queue.Order.First.Value;
                    if (taken.Count > 0 && !next.Async)
                    {
                        break;
                    }
                    queue.Order.RemoveFirst();
                    queue.ByKey.Remove(next.Key);
                    taken.Add(next);
                    if (!next.Async)
                    {
                        break;
                    }
                }
            }
            return taken;
        }

        private void ClearSendQueues()
        {
            lock (m_sendQueueLock)
            {
                foreach (SendQueue queue in new[] { m_sendQueue, m_lowPrioritySendQueue })
                {
                    foreach (QueuedMessage queued in queue.Order)
                    {
                        TxMessage.Return(queued.Message);
                    }
                    queue.Order.Clear();
                    queue.ByKey.Clear();
                }
            }
        }

        private void SenderThread()
        {
            ThreadManager.Add((string)null);
            while (!m_stopCommunicationThreads)
            {
                List<QueuedMessage> toSend = TakeNextToSend();
                if (toSend.Count == 0)
                {
                    m_sendWaitHandle.WaitOne(ReceiveTimeoutMs);
                    continue;
                }

                PriroraDeviceProtocol connection = Connection;
                bool sent;
                try
                {
                    sent = connection != null && (toSend.Count == 1
                        ? connection.Send(toSend[0].Message)
                        : connection.SendMessages(toSend.ConvertAll(queued => queued.Message)));
                }
                catch (Exception ex)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"Tile 0x{TileId:x4} sender: {ex}");
                    sent = false;
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        throw;
                    }
                }

                foreach (QueuedMessage queued in toSend)
                {
                    if (!sent)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0, $"Tile 0x{TileId:x4}: failed to send {queued.Key}");
                    }
                    else if (!queued.NoNeedForTraceLogging && s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Tile 0x{TileId:x4} sent {queued.Key}");
                    }
                    TxMessage.Return(queued.Message);
                }
            }
        }

        #endregion

        #region Communication threads

        public void StartCommunicationThreads()
        {
            lock (m_threadLock)
            {
                if (AreCommunicationThreadsRunning())
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, $"Tile 0x{TileId:x4}: communication threads already running");
                    return;
                }
                m_stopCommunicationThreads = false;
                m_senderThread = new Thread(SenderThread) { IsBackground = true, Name = $"Tile 0x{TileId:x4} sender" };
                m_receiverThread = new Thread(ReceiverThread) { IsBackground = true, Name = $"Tile 0x{TileId:x4} receiver" };
                ThreadManager.Add(m_senderThread);
                ThreadManager.Add(m_receiverThread);
                m_senderThread.Start();
                m_receiverThread.Start();
            }
        }

        /// <summary>
        /// Waits for both threads to end; called from one of them it leaves that one to end by
        /// itself.
        /// </summary>
        public void StopCommunicationThreads()
        {
            lock (m_threadLock)
            {
                m_stopCommunicationThreads = true;
                m_sendWaitHandle.Set();
                foreach (Thread thread in new[] { m_senderThread, m_receiverThread })
                {
                    if (thread != null && thread != Thread.CurrentThread)
                    {
                        thread.Join();
                    }
                }
                m_senderThread = null;
                m_receiverThread = null;
            }
        }

        public bool AreCommunicationThreadsRunning()
        {
            Thread sender = m_senderThread;
            Thread receiver = m_receiverThread;
            return (sender != null && sender.IsAlive) || (receiver != null && receiver.IsAlive);
        }

        private void ReceiverThread()
        {
            ThreadManager.Add((string)null);
            while (!m_stopCommunicationThreads && !LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                PriroraDeviceProtocol connection = Connection;
                if (connection == null || !connection.ConnectionOpen)
                {
                    break;
                }

                PriroraDeviceProtocol.ReceiveStatus status = connection.Receive(ReceiveTimeoutMs, out RxMessage rxMessage);
                if (status == PriroraDeviceProtocol.ReceiveStatus.Successful)
                {
                    try
                    {
                        HandleMessage(rxMessage);
                    }
                    catch (Exception ex)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, $"Tile 0x{TileId:x4} failed handling {rxMessage}: {ex}");
                        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        {
                            throw;
                        }
                    }
                    finally
                    {
                        RxMessage.Return(rxMessage);
                    }
                }
                else if (status == PriroraDeviceProtocol.ReceiveStatus.FatalError)
                {
                    break;
                }
            }

            // Leaving the loop for any reason other than a requested stop means the tile is gone.
            if (!m_stopCommunicationThreads && !LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                HandleDisconnect();
            }
        }

        /// <summary>
        /// The tile is gone: the sender stops, the connection closes, queued messages are dropped
        /// and every input is released, so nothing stays pressed or touched.
        /// </summary>
        private void HandleDisconnect()
        {
            s_trace.TraceEvent(TraceEventType.Warning, 0, $"Tile 0x{TileId:x4} on {Serial} disconnected");
            m_stopCommunicationThreads = true;
            m_sendWaitHandle.Set();

            IsConnected = false;
            PreviousSerial = Serial;
            Serial = null;
            Connection?.Close();
            ClearSendQueues();

            List<IHandlesTileDisconnect> handlers;
            lock (m_controlLockObj)
            {
                handlers = new List<IHandlesTileDisconnect>();
                foreach (var control in m_controls)
                {
                    if (control is IHandlesTileDisconnect handler)
                    {
                        handlers.Add(handler);
                    }
                }
                handlers.AddRange(m_pressModesCreators);
            }

            foreach (var handler in handlers)
            {
                handler.HandleTileDisconnect();
            }
            lock (m_controlLockObj)
            {
                foreach (var fader in m_faderControllers)
                {
                    fader.HandleTileDisconnect();
                }
            }
            m_faderCalibrator?.HandleTileDisconnect();

            ConnectionChanged?.Invoke(this, EventArgs.Empty);
            DeviceManager?.SendTileInfoToFunction();
        }

        #endregion

        #region Messages from the tile

        private void HandleMessage(RxMessage rxMessage)
        {
            if (IsLocked && BlockMessageWhenLocked(rxMessage.Code))
            {
                return;
            }

            if (!HandleTileSpecificMessage(rxMessage))
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"Tile 0x{TileId:x4} sent an unhandled message: {rxMessage}");
            }
        }

        /// <summary>
        /// Whether a message of this code is dropped while the tile is locked. The base drops
        /// none.
        /// </summary>
        protected virtual bool BlockMessageWhenLocked(byte code)
        {
            return false;
        }

        /// <summary>
        /// Handles one message from the tile; false when the code is unknown. Tile types handle
        /// their own codes and pass the rest here, which handles the inputs every tile reports:
        /// switches, encoders, faders (whose extended packets carry a control type, fader or
        /// absolute encoder), backstops, fader touch calibration and error codes.
        /// </summary>
        protected virtual bool HandleTileSpecificMessage(RxMessage tileRxMessage)
        {
            switch (tileRxMessage.Code)
            {
                case MessageCodes.USB_DO_SWITCH_EVENT:
                {
                    int switchIndex = tileRxMessage.GetUShort();
                    HandleInputEvent(m_pushSwitches, switchIndex, tileRxMessage.GetByte());
                    return true;
                }
                case MessageCodes.USB_DO_ENCODER_TOUCH_EVENT:
                {
                    int encoderIndex = tileRxMessage.GetByte();
                    HandleInputEvent(m_encoderTouches, encoderIndex, tileRxMessage.GetByte());
                    return true;
                }
                case MessageCodes.USB_DO_ENCODER_DELTA_EVENT:
                {
                    int encoderIndex = tileRxMessage.GetByte();
                    HandleInputEvent(m_encoderDeltas, encoderIndex, tileRxMessage.GetSByte());
                    return true;
                }
                case MessageCodes.USB_DO_FADER_TOUCH_EVENT:
                {
                    int index = tileRxMessage.GetByte();
                    byte state = tileRxMessage.GetByte();
                    if (tileRxMessage.PayloadLength == MessageCodes.FaderTouchExtendedPacketLen &&
                        tileRxMessage.GetByte() == MessageCodes.AbsEncoderTypeId)
                    {
                        HandleInputEvent(m_absoluteEncoderTouches, index, state);
                    }
                    else
                    {
                        HandleFaderTouchEvent(index, state);
                    }
                    return true;
                }
                case MessageCodes.USB_DO_FADER_POSITION_EVENT:
                {
                    int index = tileRxMessage.GetByte();
                    int position = tileRxMessage.GetUShort();
                    if (tileRxMessage.PayloadLength == MessageCodes.FaderPositionExtendedPacketLen &&
                        tileRxMessage.GetByte() == MessageCodes.AbsEncoderTypeId)
                    {
                        HandleInputEvent(m_absoluteEncoders, index, position);
                    }
                    else
                    {
                        HandleFaderPositionEvent(index, position);
                    }
                    return true;
                }
                case MessageCodes.USB_DO_BACKSTOP_PFL_DETECT_EVENT:
                {
                    int faderIndex = tileRxMessage.GetByte();
                    HandleInputEvent(m_faderBackstops, faderIndex, tileRxMessage.GetByte());
                    return true;
                }
                case MessageCodes.USB_DO_FADER_POSITION_REACHED_EVENT:
                    return true;
                case MessageCodes.USB_FADER_TOUCH_CALIBRATION_DONE:
                    s_trace.TraceEvent(TraceEventType.Information, 0, $"Tile 0x{TileId:x4} finished fader touch calibration");
                    ((ICalibratesFaders)m_faderCalibrator)?.TouchCalibrationComplete();
                    return true;
                case MessageCodes.USB_INIT_TILE:
                    if (tileRxMessage.PayloadLength >= 1)
                    {
                        m_tileInitFlags = (TileInitFlags)tileRxMessage.GetByte();
                    }
                    return true;
                case MessageCodes.USB_CMD_ID_ACK:
                    return true;
                case MessageCodes.USB_PRINT_ERROR_CODE:
                {
                    ushort errorCode = tileRxMessage.GetUShort();
                    if (!HandleErrorCodeEvent(tileRxMessage, errorCode))
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, $"Tile 0x{TileId:x4} reported error code {errorCode}");
                    }
                    return true;
                }
                default:
                    return false;
            }
        }

        /// <summary>
        /// Handles an error code a tile type knows; false leaves it to be logged as it is.
        /// </summary>
        protected virtual bool HandleErrorCodeEvent(RxMessage tileRxMessage, ushort errorCode)
        {
            return false;
        }

        /// <summary>
        /// Indexes the tile reports beyond what was added are dropped.
        /// </summary>
        private void HandleInputEvent(List<TileInput> inputs, int index, int value)
        {
            lock (m_controlLockObj)
            {
                if (index < inputs.Count)
                {
                    inputs[index].HandleEvent(value);
                }
            }
        }

        private void HandleFaderTouchEvent(int index, byte state)
        {
            lock (m_controlLockObj)
            {
                if (index < m_faderControllers.Count)
                {
                    m_faderControllers[index].HandleTouchEvent(state);
                }
                if (index < m_faderTouches.Count)
                {
                    m_faderTouches[index].HandleEvent(state);
                }
            }
        }

        private void HandleFaderPositionEvent(int index, int position)
        {
            lock (m_controlLockObj)
            {
                if (index < m_faderControllers.Count)
                {
                    m_faderControllers[index].HandlePositionEvent(position);
                }
            }
        }

        #endregion
    }
}
