/*
 * Drives one control-surface tile over a message protocol by building outgoing TxMessages for
 * acknowledgements, keyboard and mouse state, the serial string, hibernation and display setup,
 * and mostly handing them to QueueForSend. Incoming RxMessages reach HandleTileSpecificMessage,
 * which decodes switch, encoder, fader and absolute-encoder events and forwards them, under
 * m_controlLockObj, to per-index input objects in lists that the *AtIndex accessors also expose.
 * BlockMessageWhenLocked decides which of those codes are dropped while the tile is locked.
 * Firmware update runs PrepareTileForFirmwareUpdate, then TransmitFirmwareDataToDevice. Both rely
 * on SendAndWaitForAcknowledgement reading replies straight from the connection, so the
 * communication threads must be stopped first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.AnalogueMeter;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.Diagnostics.Timing;
using PRIRORA.EvratixDisplay;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.PriroraDeviceControlsEx;
using PRIRORA.ValdaRio;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;

namespace PRIRORA.DravaTra
{
    public abstract class EvratixTile : PriroraDevice
    {
        /// <summary>
        /// Yields null when the owning manager is not an EvratixTileManager, because it uses an
        /// 'as' cast rather than a throwing cast.
        /// </summary>
        protected EvratixTileManager EvratixTileManager => DeviceManager as EvratixTileManager;

        /// <summary>
        /// Set only by subclasses and copied into LogitonixTileValueEventArgs by
        /// FillTileValueEventArgs.
        /// </summary>
        public int TileRegular { get; protected set; }

        /// <summary>
        /// Keeps a single handler, so a later registration replaces an earlier one. Passing null
        /// makes HandleSpcpData drop incoming SPCP messages.
        /// </summary>
        public void RegisterSpcpDataHandler(Action<RxMessage> spcpDataAction)
        {
            m_spcpDataAction = spcpDataAction;
        }

        /// <summary>
        /// Parses the version as a double and truncates it to a whole number, so "3.7" gives 3 and
        /// "12" gives 12. Parse failures are logged and reported as version 0.
        /// </summary>
        protected override uint ToVersionNumber(string versionString)
        {
            try
            {
                // CultureInfo.InvariantCulture used to set the culture to invariant from user default gives a period here not a comma
                return (uint)Convert.ToDouble(versionString, CultureInfo.InvariantCulture);
            }
            catch (FormatException e2)
            {
                // Returning 0 instead of rethrowing lets the version comparison carry on with a
                // zero version.
                s_trace.TraceEvent(TraceEventType.Error, 0, $"ToVersionNumber format error: {e2.Message}");
                return 0;
            }
            catch (OverflowException e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"ToVersionNumber overflow error: {e.Message}");
                return 0;
            }
        }

        /// <summary>
        /// Pushes every cached output state (LEDs, fader positions, meters) back to the tile and
        /// re-enables all fader motors. The lock keeps the input handlers, which take the same
        /// lock, from running mid-resend.
        /// </summary>
        public override void Resend()
        {
            lock (m_controlLockObj)
            {
                foreach (var led in m_monoLeds)
                    led.Resend();

                foreach (var led in m_rgbLeds)
                    led.Resend();

                foreach (var faderPos in m_faderPositionOutputs)
                    faderPos.Resend();

                foreach (var aMeter in m_analogueMeters)
                    aMeter.Resend();

                // Motors are switched on unconditionally rather than restored to a previous value.
                foreach (var faderMotor in m_faderMotorEnables)
                    faderMotor.Enable = true;
            }
        }

        /// <summary>
        /// Sends a USB_CMD_ID_ACK request carrying cmdId and blocks until the tile echoes that same
        /// id back. It reads the connection directly, which is why the receiver threads must not be
        /// running. A replyTimeoutMs of 0 waits indefinitely. Otherwise it gives up once the
        /// elapsed time since the first receive reaches replyTimeoutMs and returns false.
        /// </summary>
        public bool SendAndWaitForAcknowledgement(PriroraDeviceProtocol connection, ushort cmdId, int replyTimeoutMs)
        {
            PriroraAssert.Assert(connection != null, "SendAndWaitForAcknowledgement provided a null connection");
            // A running receiver thread would compete for the same incoming messages, and the
            // acknowledgement could be consumed elsewhere.
            PriroraAssert.Assert(!AreCommunicationThreadsRunning(), "SendAndWaitForAcknowledgement requires the communications threads to not be running.");

            TxMessage txMsg = null;
            RxMessage rxMsg = null;
            try
            {
                txMsg = TxMessage.Allocate(MessageCodes.USB_CMD_ID_ACK);
                txMsg.AddUShort(cmdId);
                txMsg.End();
                // If the request cannot be sent there is nothing to wait for, so the method fails
                // at once. The finally block still returns the message to the pool.
                if (!connection.Send(txMsg))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"SendAndWaitForAcknowledgement: Failed sending USB_CMD_ID_ACK message for code {cmdId}.");
                    return false;
                }

                int delayWaitingForReply = 0;
                var startRequestTs = Stopwatch.GetTimestamp();
                do
                {
                    // Each receive can itself block for up to replyTimeoutMs, so the total wait
                    // can overrun the timeout by up to one receive period.
                    var receiveResult = connection.Receive(replyTimeoutMs, out rxMsg);
                    if (receiveResult != PriroraDeviceProtocol.ReceiveStatus.Successful)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0, $"SendAndWaitForAcknowledgement: Receive error: {receiveResult.ToDescription()}.");

                        // Wait a short period before trying again. Don't do so if we're returning a success or fatal error (we've requested a shutdown)
                        // Expectation here is that the tile we're communicating with may be performing a firmware upgrade or other time consuming task.
                        if (receiveResult != PriroraDeviceProtocol.ReceiveStatus.FatalError)
                        {
                            // Back-off is a quarter of the timeout with a 100 ms floor: 1000 ms
                            // gives 250 ms, 15000 ms gives 3750 ms, and 200 ms gives 100 ms. A
                            // FatalError skips the sleep so the loop reaches its exit check
                            // sooner.
                            System.Threading.Thread.Sleep(Math.Max(replyTimeoutMs / 4, 100));
                        }
                    }

                    // Elapsed time is measured from the first receive, not per attempt, so retries
                    // share one overall budget.
                    delayWaitingForReply = (int)StopwatchHelperFunctions.TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - startRequestTs);

                    // Process message
                    if (rxMsg is null)
                    {
                        // No message received. We should have timed out waiting for a response.
                        continue;
                    }

                    // Any other traffic is logged and skipped rather than treated as failure, so
                    // stray event messages do not abort the wait.
                    if (rxMsg.Code != MessageCodes.USB_CMD_ID_ACK)
                    {
                        // Received a message unexpected by this function.
                        s_trace.TraceEvent(TraceEventType.Warning, 0, $"SendAndWaitForAcknowledgement: Received unexpected message : {rxMsg}.");
                        continue;
                    }

                    // The ack payload starts with the ushort id being acknowledged. It must match
                    // cmdId, which during firmware transfer is the frame index.
                    ushort ackCode = rxMsg.GetUShort();
                    if (ackCode != cmdId)
                    {
                        // Received an ack for a different code than we're waiting for.
                        s_trace.TraceEvent(TraceEventType.Warning, 0, $"SendAndWaitForAcknowledgement: Received ack with unexpected code '{ackCode}'.");
                        continue;
                    }

                    s_trace.TraceEvent(TraceEventType.Verbose, 0, $"SendAndWaitForAcknowledgement: Received ack for code '{ackCode}' after {delayWaitingForReply}.");
                    return true;
                }
                while ((replyTimeoutMs == 0) || (delayWaitingForReply < replyTimeoutMs));

                s_trace.TraceEvent(TraceEventType.Warning, 0, $"SendAndWaitForAcknowledgement: Timed out waiting for ack '{cmdId}' message.");
                return false;
            }
            finally
            {
                // Both pooled messages are returned whichever path leaves the try block, including
                // the early failure return.
                if (txMsg != null)
                {
                    TxMessage.Return(txMsg);
                }

                if (rxMsg != null)
                {
                    RxMessage.Return(rxMsg);
                }
            }
        }

        /// <summary>
        /// Sets sendInline to bypass the send queue and write straight to Connection. Failure is
        /// only logged. Queued sends are labelled "ACK" plus the id, for example "ACK7".
        /// </summary>
        public void SendCommandIdAcknowledgement(ushort cmdId, bool isLowPriority = false, bool sendInline = false)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Sending acknowledgement request to 0x{TileId:x4}");

            var tileTxMessage = TxMessage.Allocate(MessageCodes.USB_CMD_ID_ACK);
            tileTxMessage.AddUShort(cmdId);
            tileTxMessage.End();

            if (sendInline)
            {
                if (!Connection.Send(tileTxMessage))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"SendCommandIdAcknowledgement: Inline send of {nameof(MessageCodes.USB_CMD_ID_ACK)} message failed.");
                }
            }
            else
            {
                QueueForSend($"ACK{cmdId}", tileTxMessage, isLowPriority);
            }
        }

        /// <summary>
        /// Payload is seven bytes: the modifier mask, one key code, then five zero bytes.
        /// </summary>
        public void SendKeyStateToDevice(PriroraDeviceKeyboardState keyCombo)
        {
            var tileTxMessage = TxMessage.Allocate(MessageCodes.USB_SEND_KEYBOARD_CONTROL);
            tileTxMessage.AddByte((byte)keyCombo.HidKeyboardModifierKeys);             //!< 1st -> Modifiers
            tileTxMessage.AddByte((byte)keyCombo.HidKeyboardKeyCode);                   //!< 2nd -> Keystroke
            tileTxMessage.AddByte((byte)0);
            tileTxMessage.AddByte((byte)0);
            tileTxMessage.AddByte((byte)0);
            tileTxMessage.AddByte((byte)0);
            tileTxMessage.AddByte((byte)0);
            tileTxMessage.End();
            // Append sequence number to the message debug string.
            string messageString = $"KeyCtrl{Interlocked.Increment(ref m_keyboardControlMsgSequenceNumber)}";
            QueueForSend(messageString, tileTxMessage, false);
        }

        /// <summary>
        /// Payload is the button bitmask followed by signed X, Y and wheel deltas, one byte each.
        /// </summary>
        public void SendMouseStateToDevice(PriroraDeviceMouseState mouseState)
        {
            var tileTxMessage = TxMessage.Allocate(MessageCodes.USB_SEND_MOUSE_CONTROL);
            tileTxMessage.AddByte(mouseState.ButtonStates);
            tileTxMessage.AddSByte(mouseState.dX);
            tileTxMessage.AddSByte(mouseState.dY);
            tileTxMessage.AddSByte(mouseState.Wheel);
            tileTxMessage.End();
            // Append sequence number to the message debug string.
            string messageString = $"MouseCtrl{Interlocked.Increment(ref m_mouseControlMsgSequenceNumber)}";
            QueueForSend(messageString, tileTxMessage, false);
        }

        /// <summary>
        /// FillTileValueEventArgs below relies on this subtype to carry TileRegular.
        /// </summary>
        protected override TileValueEventArgs CreateTileValueEventArgs()
        {
            return new LogitonixTileValueEventArgs();
        }

        /// <summary>
        /// Base values are filled first, then the tile type, then TileRegular. The 'as' check lets
        /// a subclass that creates a different args type still get the base fields.
        /// </summary>
        protected override void FillTileValueEventArgs(TileValueEventArgs tvea)
        {
            base.FillTileValueEventArgs(tvea);
            tvea.TileType = m_TileType;

            var lteva = tvea as LogitonixTileValueEventArgs;
            if (lteva != null)
            {
                lteva.TileRegular = TileRegular;
            }
        }

        /// <summary>
        /// The base rule wins first. Fader position events are blocked while locked unless
        /// calibration is running, so calibration still receives travel data.
        /// </summary>
        protected override bool BlockMessageWhenLocked(byte code)
        {
            if (base.BlockMessageWhenLocked(code))
                return true;

            switch (code)
            {
                // Codes 34 and 36 are the switch and encoder delta messages handled below; 36
                // and 52 are dropped while the tile is locked. 34 is passed on so that
                // HandleSwitchEvent can still let releases through.
                case 34:
                    return false;
                case 36:
                case 52:
                    return true;
                case MessageCodes.USB_DO_FADER_POSITION_EVENT:
                    if (!InFaderCalibrationMode)
                        return true;
                    break;
            }
            return false;
        }

        /// <summary>
        /// Reply layout is a 4-byte main version followed by 5-byte entries (1-byte module index,
        /// 4-byte version). A payload of 14 bytes gives (14-4)/5 = 2 sub-modules. A null reply
        /// means the request got no answer, and the caller receives null.
        /// </summary>
        protected override SortedDictionary<byte, uint> GetSoftwareVersion(PriroraDeviceProtocol priroraDeviceConnection)
        {
            var reply = priroraDeviceConnection.SendMessageWaitForReply(MessageCodes.USB_GET_SOFTWARE_VERSION_INT, 3000);
            if (reply == null)
                return null;

            var mainVersion = reply.GetUInt();
            s_trace.TraceEvent(TraceEventType.Information, 0, $"Main module version is {mainVersion}");

            // The main module is stored under MainModuleIndex (0). A sub-module reporting the same
            // index, or any repeated index, makes SortedDictionary.Add throw ArgumentException.
            var allModuleVersions = new SortedDictionary<byte, uint> { { MainModuleIndex, mainVersion } };
            var moduleCount = (reply.PayloadLength - 4) / 5;
            for (var i = 0; i < moduleCount; i++)
            {
                var moduleIndex = reply.GetByte();
                var moduleVersion = reply.GetUInt();
                s_trace.TraceEvent(TraceEventType.Information, 0, $"Sub module {moduleIndex} version is {moduleVersion}");
                allModuleVersions.Add(moduleIndex, moduleVersion);
            }

            RxMessage.Return(reply);

            return allModuleVersions;
        }

        /// <summary>
        /// Returns 0 when no reply arrives within 3 s. Otherwise it returns the first ushort of the
        /// reply payload.
        /// </summary>
        protected override uint GetHardwareVersion(PriroraDeviceProtocol priroraDeviceConnection)
        {
            var reply = priroraDeviceConnection.SendMessageWaitForReply(MessageCodes.USB_GET_HW_VERSION, 3000);
            if (reply == null)
                return 0;

            ushort versionNumber = reply.GetUShort();
            RxMessage.Return(reply);
            return versionNumber;
        }

        /// <summary>
        /// Sends each character as one byte. Null or empty input sends a message with no payload.
        /// Any character at or above 128 throws ArgumentException before anything is queued.
        /// </summary>
        public void SetDeviceSerialString(string deviceSerialString = null)
        {
            const int maxMessageLen = 256;

            TxMessage txMsg = TxMessage.Allocate(MessageCodes.USB_GET_HW_VERSION);
            if (!string.IsNullOrEmpty(deviceSerialString))
            {
                s_trace.TraceEvent(TraceEventType.Information, $"Sending device serial '{deviceSerialString}' to tile");

                // Convert the string into an one byte ascii chars
                char[] hwStringChars = deviceSerialString.ToCharArray();
                // The limit leaves room for a terminating byte within the protocol's 255-byte
                // payload, so at most 255 characters pass.
                PriroraAssert.Assert(hwStringChars.Length < maxMessageLen); // Tempest serial protocol payload has max length of 255 bytes, need one byte extra for null char.

                // Fill the messsage buffer with the specified values truncation to 1 byte
                foreach (var ch in hwStringChars)
                {
                    // We only accept Ascii (i.e. < 128) chars
                    if (ch < 128)
                    {
                        txMsg.AddSByte((sbyte)ch);
                    }
                    else
                    {
                        throw new ArgumentException("SetDeviceSerialString passed non-ASCII characters in string", nameof(deviceSerialString));
                    }
                }
            }

            txMsg.End();

            QueueForSend("SetDeviceSerial", txMsg, false);
        }

        /// <summary>
        /// Queues a single zero-byte graphics message. Replies with this code are consumed without
        /// action in HandleTileSpecificMessage.
        /// </summary>
        public void InitQuanoVias()
        {
            var tileTxMessage = TxMessage.Allocate(MessageCodes.USB_RGB_DISPLAY_GRAPHICS);
            tileTxMessage.AddByte(0);
            tileTxMessage.End();

            QueueForSend("InitialiseQuanoVia", tileTxMessage, false);
        }

        public void DebugImageTest()
        {
            // Does nothing on tiles built without displays, where m_imageManager is null.
            m_imageManager?.DebugImageCache();
        }

        /// <summary>
        /// Returns true when the code was handled here. Unrecognised codes go to the base handler.
        /// Codes 34, 35 and 36 are decoded by the switch, encoder-touch and encoder-delta handlers
        /// below.
        /// </summary>
        protected override bool HandleTileSpecificMessage(RxMessage tileRxMessage)
        {
            switch (tileRxMessage.Code)
            {
                case 34:
                    HandleSwitchEvent(tileRxMessage);
                    return true;

                case 35:
                    HandleEncoderTouchEvent(tileRxMessage);
                    return true;

                case 36:
                    HandleEncoderDeltaEvent(tileRxMessage);
                    return true;

                case MessageCodes.USB_DO_FADER_TOUCH_EVENT:
                    HandleFaderOrAbsEncoderTouchEvent(tileRxMessage);
                    return true;

                case MessageCodes.USB_DO_FADER_POSITION_EVENT:
                    HandleFaderOrAbsEncoderPositionEvent(tileRxMessage);
                    return true;

                case MessageCodes.USB_RGB_DISPLAY_GRAPHICS:
                    return true;

                // The id is read as a single byte here, while SendAndWaitForAcknowledgement reads
                // a ushort. The value is only logged.
                case MessageCodes.USB_CMD_ID_ACK:
                    {
                        // Currently only expect an ack with no param. If this changes then we should
                        // remove this check.
                        byte cmdReceived = tileRxMessage.GetByte();
                        s_trace.TraceEvent(TraceEventType.Warning, 0,
                            $"Received unexpected ack with code {cmdReceived} from tile 0x{TileId:x4}");
                        return true;
                    }

                case MessageCodes.USB_RECEIVE_SPCP_DATA:
                    {
                        HandleSpcpData(tileRxMessage);
                        return true;
                    }
                case MessageCodes.USB_GET_HW_VERSION:
                    {
                        HandleHwVersionString(tileRxMessage);
                        return true;
                    }
            }

            return base.HandleTileSpecificMessage(tileRxMessage);
        }

        /// <summary>
        /// Reads the first two bytes of the payload buffer as a ushort in the machine's byte order
        /// and prints it to the console. It does not store the value.
        /// </summary>
        private void HandleHwVersionString(RxMessage tileRxMessage)
        {
            const int ushortSizeInBytes = 2;

            // Get contents of tileRxMessage into a buffer.
            byte[] dataBuffer = tileRxMessage.PayloadBuffer;
            if (dataBuffer.Length >= ushortSizeInBytes)
            {
                ushort version = BitConverter.ToUInt16(dataBuffer, 0);

                Console.WriteLine($@"Received hardware version {version} from device.");
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, "HandleHwDataString did not receive any valid data.");
            }
        }

        private void HandleSpcpData(RxMessage tileRxMessage)
        {
            m_spcpDataAction?.Invoke(tileRxMessage);
        }

        /// <summary>
        /// Only graphics errors are decoded here, from the first payload byte. Returning false for
        /// any other code passes it to the generic handler.
        /// </summary>
        protected override bool HandleErrorCodeEvent(RxMessage tileRxMessage, ushort errorCode)
        {
            string error;
            if (errorCode == ErrorCodes.ERROR_CODE_GRAPHICS_ERROR)
            {
                //! Take the first payload byte to see if it is a known graphics error, otherwise put the err error string to report in the unknown  
                switch (tileRxMessage.GetByte())
                {
                    case LgxErrorMessages.INVALID_COMMAND:
                        {
                            error = "Graphics error: Invalid Command";
                            break;
                        }
                    case LgxErrorMessages.COMMAND_FIFO_FULL:
                        {
                            error = "Graphics error: Command Fifo full";
                            break;
                        }
                    case LgxErrorMessages.INVALID_DISPLAY_ADDRESS:
                        {
                            error = "Graphics error: Invalid display address";
                            break;
                        }
                    case LgxErrorMessages.INVALID_BMP_CACHE_ADDRESS:
                        {
                            error = "Graphics error: Invalid cache address";
                            break;
                        }
                    default:
                        {
                            error = "Unknown graphics Error ";
                            break;
                        }
                }
            }
            else
            {
                //! This Handle does not manage this error code and the error string is passed back so the generic error code handler can see if it can do anything
                return false;
            }

            s_trace.TraceEvent(TraceEventType.Error, 0, $"Message from tile 0x{TileId:x4}: Error code {errorCode}, string '{error}'");
            return true;
        }

        /// <summary>
        /// While the tile is locked, only state 0 is let through; any non-zero state is dropped.
        /// This is why BlockMessageWhenLocked passes code 34. Switch ids at or beyond the
        /// registered count are ignored silently.
        /// </summary>
        private void HandleSwitchEvent(RxMessage tileRxMessage)
        {
            lock (m_controlLockObj)
            {
                int switchId = tileRxMessage.GetUShort();
                var state = tileRxMessage.GetByte();
                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0,
                        $"USB ReceiverThread: HandleSwitchEvent: switch={switchId}, state={state}");
                }

                if (IsLocked &&
                    state != 0)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0,
                        "HandleSwitchEvent ignored state {0} as tile locked", state);
                    return;
                }

                if (switchId < m_pushSwitches.Count)
                {
                    m_pushSwitches[switchId].HandleEvent(state);
                }
            }
        }

        private void HandleEncoderTouchEvent(RxMessage tileRxMessage)
        {
            lock (m_controlLockObj)
            {
                int encoderId = tileRxMessage.GetByte();
                var state = tileRxMessage.GetByte();
                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0,
                        $"USB ReceiverThread: HandleEncoderTouchEvent: encoder={encoderId}, state={state}");
                }

                if (encoderId < m_encoderTouches.Count)
                {
                    m_encoderTouches[encoderId].HandleEvent(state);
                }
            }
        }

        private void HandleEncoderDeltaEvent(RxMessage tileRxMessage)
        {
            lock (m_controlLockObj)
            {
                var encoderId = tileRxMessage.GetByte();
                // The byte is read as signed, then values 32 to 63 are folded down by 64, treating
                // it as a 6-bit two's-complement step. A raw 62 becomes -2, a raw 5 stays 5, and
                // raw values below 0 pass through unchanged.
                var unsignedDelta = (int)tileRxMessage.GetSByte();
                int delta = (unsignedDelta >= 32) ? unsignedDelta - 64 : unsignedDelta;

                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0,
                        $"USB ReceiverThread: HandleEncoderDeltaEvent: encoder={encoderId}, delta={delta})");
                }

                // Deltas for encoders that were never registered are dropped without error.
                if (encoderId < m_encoderDeltas.Count)
                {
                    m_encoderDeltas[encoderId].HandleEvent(delta);
                }
            }
        }

        /// <summary>
        /// A 3-byte payload carries a trailing control-type byte choosing fader or absolute
        /// encoder. Any other length is treated as a fader event.
        /// </summary>
        private void HandleFaderOrAbsEncoderTouchEvent(RxMessage tileRxMessage)
        {
            lock (m_controlLockObj)
            {
                int triggerNumber = tileRxMessage.GetByte();
                byte state = tileRxMessage.GetByte();
                if (tileRxMessage.PayloadLength == 3)
                {
                    byte controlType = tileRxMessage.GetByte();
                    if (controlType == MessageCodes.FaderTypeId)
                    {
                        HandleFaderTouchEvent(triggerNumber, state);
                    }
                    else if (controlType == MessageCodes.AbsEncoderTypeId)
                    {
                        HandleAbsEncoderTouchEvent(triggerNumber, state);
                    }
                    else
                    {
                        // An unknown type byte only asserts, and the event is not delivered
                        // anywhere.
                        PriroraAssert.Assert(false, "Bad encoder type " + controlType);
                    }
                }
                else
                {
                    HandleFaderTouchEvent(triggerNumber, state);
                }
            }
        }

        /// <summary>
        /// Payload is a 1-byte index and a 2-byte position, plus an optional type byte. A length of
        /// exactly 4 means the type is present; otherwise it is treated as a fader position.
        /// </summary>
        private void HandleFaderOrAbsEncoderPositionEvent(RxMessage tileRxMessage)
        {
            lock (m_controlLockObj)
            {
                int triggerNumber = tileRxMessage.GetByte();
                int positionValue = tileRxMessage.GetUShort();

                if (tileRxMessage.PayloadLength == 4)
                {
                    byte controlType = tileRxMessage.GetByte();
                    if (controlType == MessageCodes.FaderTypeId)
                    {
                        HandleFaderPositionEvent(triggerNumber, positionValue);
                    }
                    else if (controlType == MessageCodes.AbsEncoderTypeId)
                    {
                        HandleAbsEncoderPositionEvent(triggerNumber, positionValue);
                    }
                    else
                    {
                        PriroraAssert.Assert(false, "Bad encoder type " + controlType);
                    }
                }
                else
                {
                    HandleFaderPositionEvent(triggerNumber, positionValue);
                }
            }
        }

        /// <summary>
        /// One touch event feeds both the fader controller, which presumably drives the motor
        /// logic, and the separate touch input, each only when the index exists in its own list.
        /// </summary>
        private void HandleFaderTouchEvent(int index, byte state)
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

        private void HandleFaderPositionEvent(int index, int absPosition)
        {
            if (index < m_faderControllers.Count)
            {
                m_faderControllers[index].HandlePositionEvent(absPosition);
            }
        }

        private void HandleAbsEncoderPositionEvent(int index, int absPosition)
        {
            if (index < m_absoluteEncoders.Count)
            {
                m_absoluteEncoders[index].HandleEvent(absPosition);
            }
        }

        private void HandleAbsEncoderTouchEvent(int index, byte state)
        {
            if (index < m_absoluteEncoderTouches.Count)
            {
                m_absoluteEncoderTouches[index].HandleEvent(state);
            }
        }

        public virtual void DetermineTile()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "Nothing to do to DetermineTile");
        }

        /// <summary>
        /// New LEDs continue the existing numbering. With 4 LEDs already present, adding 3 creates
        /// indices 4, 5 and 6.
        /// </summary>
        internal void AddRgbLeds(int numLeds)
        {
            lock (m_controlLockObj)
            {
                var alreadyCreatedLedsCount = m_rgbLeds.Count;
                for (var i = 0; i < numLeds; ++i)
                {
                    m_rgbLeds.Add(new BroadcastRgbLed(this, i + alreadyCreatedLedsCount));
                }
            }
        }

        /// <summary>
        /// Display indices start at 0 on every call, unlike AddRgbLeds. Every display shares the
        /// one image manager, which is null on tiles built without displays.
        /// </summary>
        internal void AddQuanoVias(int numDisplays, int width, int height)
        {
            lock (m_controlLockObj)
            {
                for (var i = (byte)0; i < numDisplays; ++i)
                {
                    m_quanoVias.Add(new QuanoVia(this, i, m_imageManager, (byte)width, (byte)height));
                }
            }
        }

        /// <summary>
        /// The accessors below only assert on the upper bound, and a failed assert still reaches
        /// the list indexer. A negative index is caught only in LedAtIndex.
        /// </summary>
        internal QuanoVia QuanoViaAtIndex(int index)
        {
            PriroraAssert.Assert(
                index < m_quanoVias.Count,
                "Trying to access quanoVias outside of the m_quanoVias array.");
            return m_quanoVias[index];
        }

        internal TileInput SwitchAtIndex(int index)
        {
            PriroraAssert.Assert(
                index < m_pushSwitches.Count,
                "Trying to access switches outside of the m_pushSwitches array.");
            return m_pushSwitches[index];
        }

        internal TileInput EncoderTouchAtIndex(int index)
        {
            PriroraAssert.Assert(
                index < m_encoderTouches.Count,
                "Trying to access encoder touches outside of the m_encoderTouches array.");
            return m_encoderTouches[index];
        }

        internal TileInput EncoderDeltaAtIndex(int index)
        {
            PriroraAssert.Assert(
                index < m_encoderDeltas.Count,
                "Trying to access encoder deltas outside of the m_encoderDeltas array.");
            return m_encoderDeltas[index];
        }

        internal TileInput GetFaderTouchAtIndex(int faderIndex)
        {
            PriroraAssert.Assert(
                faderIndex < m_faderTouches.Count,
                "Trying to access fader touch outside of the m_faderTouches array.");
            return m_faderTouches[faderIndex];
        }

        /// <summary>
        /// Backstop inputs exist only when the options report backstop support, so this asserts
        /// that first.
        /// </summary>
        internal TileInput FaderBackstopAtIndex(int index)
        {
            PriroraAssert.Assert(
                Options.Options.HasBackstopPfl,
                "Accessing Backstop indexes when fader backstops aren't supported");
            PriroraAssert.Assert(
                index < m_faderBackstops.Count,
                "Trying to access fader backstops outside of the m_faderBackstops array.");
            return m_faderBackstops[index];
        }

        internal RgbLed LedAtIndex(int ledIndex)
        {
            PriroraAssert.Assert(
                ledIndex >= 0,
                "Trying to access m_rgbLeds array with a negative index");
            PriroraAssert.Assert(
                ledIndex < m_rgbLeds.Count,
                "Trying to access rgb leds outside of the m_rgbLeds array.");

            return m_rgbLeds[ledIndex];
        }

        /// <summary>
        /// The bound checked is the fader controller count, so m_faderMotorEnables is expected to
        /// hold one entry per controller.
        /// </summary>
        internal FaderMotorEnable FaderMotorAtIndex(int index)
        {
            PriroraAssert.Assert(
                index < m_faderControllers.Count,
                "Trying to access fader motors outside of the m_faderMotorEnables array.");
            return m_faderMotorEnables[index];
        }

        internal FaderPositionOutput FaderPositionAtIndex(int index)
        {
            PriroraAssert.Assert(
                index < m_faderControllers.Count,
                "Trying to access fader positions outside of the m_faderPositionOutputs array.");
            return m_faderPositionOutputs[index];
        }

        internal FaderController FaderControllerAtIndex(int index)
        {
            PriroraAssert.Assert(
                index < m_faderControllers.Count,
                "Trying to access fader controllers outside of the m_faderControllers array.");
            return m_faderControllers[index];
        }

        /// <summary>
        /// Translates the state into a level byte through s_hibernationLevels. A state missing from
        /// that table makes the dictionary lookup throw KeyNotFoundException.
        /// </summary>
        public void SetHibernation(HibernationState hibernationState)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Send a message to the tile to set hibernation to {hibernationState}");
            var tileTxMessage = TxMessage.Allocate(MessageCodes.USB_SET_HIBERNATION);
            tileTxMessage.AddByte(s_hibernationLevels[hibernationState]);
            tileTxMessage.End();
            QueueForSend("SetHibernation", tileTxMessage, false);
        }

        public override string FirmwareUpdateName => m_TileType.ToDescription();
        /// <summary>
        /// Marks where the embedded version text starts in a firmware file.
        /// GetFirmwareDataFromFirmwareFile cuts the data there.
        /// </summary>
        protected sealed override string FirmwareVersionSearchKey => "SVN_Version:";

        protected override bool ModuleIndexIsMainModule(byte moduleIndex)
        {
            return moduleIndex == MainModuleIndex;
        }

        /// <summary>
        /// Sends only the bytes before the version marker. If the marker is at offset 40000, the
        /// first 40000 bytes are sent. A marker at offset 0, or a non-positive result, leaves the
        /// data untouched.
        /// </summary>
        protected sealed override byte[] GetFirmwareDataFromFirmwareFile(byte[] firmwareData)
        {
            var stringHexIndex = Locate(firmwareData, StrToByteArray(FirmwareVersionSearchKey));
            if (stringHexIndex > 0)
            {
                return firmwareData.Take(stringHexIndex).ToArray();
            }

            return firmwareData;
        }

        /// <summary>
        /// Builds the expected version per module from the firmware files on disk. It is keyed like
        /// GetSoftwareVersion so the two dictionaries can be compared entry by entry.
        /// </summary>
        protected override SortedDictionary<byte, uint> GetFirmwareVersions()
        {
            var tileModuleVersions = new SortedDictionary<byte, uint>();
            foreach (var moduleIndex in FirmwareModuleIndexes)
            {
                var firmwareFileName = GetTileFirmwareFilename(moduleIndex);
                var requiredVersion = ReadRequiredVersion(firmwareFileName);
                s_trace.TraceEvent(TraceEventType.Information, 0, $"Module index {moduleIndex} has firmware binary {firmwareFileName} which is version {requiredVersion}");

                tileModuleVersions[moduleIndex] = requiredVersion;
            }

            return tileModuleVersions;
        }

        /// <summary>
        /// Tells the tile which module is about to be rewritten, then waits up to 15 s for it to
        /// acknowledge USB_START_FIRMWARE_UPDATE. Any exception is logged and turned into false, so
        /// the caller sees one failure path.
        /// </summary>
        protected sealed override bool PrepareTileForFirmwareUpdate(PriroraDeviceProtocol priroraDeviceConnection, byte moduleIndex)
        {
            const int tileAckTimeout = 15000; // This offset time was copied from Firmware code

            PriroraAssert.Assert(IsValidModuleIndex(moduleIndex), $"TransmitFirmwareStartToTile was provided an invalid {nameof(moduleIndex)}");

            TxMessage txMessage = null;
            string interfaceName = priroraDeviceConnection.DeviceCommunication.Identifier;

            try
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, $"Sending firmware checksum for module {moduleIndex}");
                txMessage = TxMessage.Allocate(MessageCodes.USB_START_FIRMWARE_UPDATE);
                txMessage.AddByte(moduleIndex);         //that is usb_payload[0] expected by main.c function processUsbMessages() 
                txMessage.End();
                if (!priroraDeviceConnection.Send(txMessage))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"Unable to send start firmware command to tile with device ID {interfaceName}.");
                    return false;
                }

                //! Wait for a start/restart acknowledge
                if (!SendAndWaitForAcknowledgement(priroraDeviceConnection, MessageCodes.USB_START_FIRMWARE_UPDATE, tileAckTimeout))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"Failed to receive start firmware ack for tile with device ID {interfaceName}.");
                    return false;
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"FinaliseFirmwareUpdate threw exception trying to send firmware checksum for {interfaceName}. Exception {e}");
                return false;
            }
            finally
            {
                if (txMessage != null)
                {
                    TxMessage.Return(txMessage);
                }
            }

            return true;
        }

        /// <summary>
        /// Streams the image in 128-byte frames, each carrying its byte offset, its length and the
        /// data. Each frame waits for an ack tagged with its frame index before the next is built.
        /// Faults are counted across the whole transfer, not per frame, so the fifth missed ack
        /// anywhere aborts with InvalidOperationException.
        /// </summary>
        protected sealed override void TransmitFirmwareDataToDevice(PriroraDeviceProtocol priroraDeviceConnection, byte[] firmwareData)
        {
            PriroraAssert.Assert(priroraDeviceConnection != null, $"{nameof(TransmitFirmwareDataToDevice)} was provided null {nameof(priroraDeviceConnection)}");
            PriroraAssert.Assert(priroraDeviceConnection.DeviceCommunication != null, $"{nameof(TransmitFirmwareDataToDevice)} was provided null {nameof(priroraDeviceConnection)}.{nameof(priroraDeviceConnection.DeviceCommunication)}");
            PriroraAssert.Assert(priroraDeviceConnection.DeviceCommunication.Identifier != null, $"{nameof(TransmitFirmwareDataToDevice)} was provided null {nameof(priroraDeviceConnection.DeviceCommunication)} {nameof(priroraDeviceConnection.DeviceCommunication.Identifier)}");

            const int maxAcceptedFwFaults = 5;
            const int ackTimeout = 1000; // The offset time was copied from Firmware code
            const int bytesPerFrame = 128; // Firmware can only accept blocks up to 256 bytes in length
            var interfaceName = priroraDeviceConnection.DeviceCommunication.Identifier;
            int remaining = firmwareData.Length;
            int sendOffset = 0;
            var numFaults = 0;
            int frameIndex = 0;
            // Ceiling division: 1000 bytes gives (1000+127)/128 = 8 frames, the last carrying
            // 1000-896 = 104 bytes. Empty data skips the loop and only the timing summary is
            // logged.
            int totalFrames = (remaining + bytesPerFrame - 1) / bytesPerFrame;

            // Stopwatches to time how long we're taking
            List<float> stopWatches = new List<float>();

            while (remaining > 0)
            {
                int bool_send = 0;
                var txMessage = TxMessage.Allocate(MessageCodes.USB_SEND_BLOCK_CMD);
                var currentBytes = remaining < bytesPerFrame ? remaining : bytesPerFrame;
                txMessage.AddInt(sendOffset);
                txMessage.AddInt(currentBytes);
                // The length fits the byte parameter because currentBytes never exceeds
                // bytesPerFrame (128).
                txMessage.AddBuffer(firmwareData, sendOffset, (byte)(currentBytes));
                txMessage.End();
                // The offset advances before the ack is confirmed. A retry resends the same
                // already-built message, so the tile still gets the original offset.
                sendOffset += currentBytes;
                remaining -= currentBytes;

                do
                {
                    bool_send = 0;
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Transmitting block {frameIndex} of {totalFrames} to device {interfaceName}");

                    using (new UsingStopwatch("Firmware Block Transfer", null, stopWatches))
                    {
                        var sendResult = priroraDeviceConnection.Send(txMessage);
                        if (!sendResult)
                        {
                            TxMessage.Return(txMessage);
                            // A failed send is treated as fatal at once, unlike a missing ack,
                            // which is retried.
                            throw new InvalidOperationException($"Unable to send firmware block {frameIndex} of {totalFrames} to tile with device ID {interfaceName}");
                        }
                    }

                    // The frame index truncated to ushort is the ack id, and it advances only on
                    // success. Retries therefore wait for the same id.
                    var ackReceived = SendAndWaitForAcknowledgement(priroraDeviceConnection, (ushort)frameIndex, ackTimeout);
                    if (!ackReceived)
                    {
                        ++numFaults;
                        bool_send = 1;
                        s_trace.TraceEvent(TraceEventType.Warning, 0, $"Device {interfaceName} failed to receive ack for firmware block {frameIndex}.");

                        if (numFaults >= maxAcceptedFwFaults)
                        {
                            TxMessage.Return(txMessage);
                            throw new InvalidOperationException($"Device {interfaceName} exceeded maximum number of firmware transmission errors");
                        }
                    }
                    else
                    {
                        ++frameIndex;
                    }
                }
                while (bool_send > 0);

                TxMessage.Return(txMessage);
            }

            // Logs average, min, max and count of the per-send timings collected by
            // UsingStopwatch, followed by a detailed breakdown.
            s_trace.TraceEvent(TraceEventType.Information, 0, $"Firmware block transfer info : {UsingStopwatch.GetAvgMinMaxAndCountString(stopWatches)}{Environment.NewLine}{UsingStopwatch.GetDetailedTimingString(stopWatches, 0.1f)}");
        }

        /// <summary>
        /// Only warnings and above are traced by default, so the verbose per-event logs in the
        /// input handlers cost nothing unless the level is lowered.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(EvratixTile), SourceLevels.Warning);

        private readonly List<QuanoVia> m_quanoVias = new List<QuanoVia>();
        /// <summary>
        /// Null on tiles constructed without displays. Users of this field go through
        /// null-conditional access or receive the null reference.
        /// </summary>
        private readonly LgxImageManager m_imageManager;

        /// <summary>
        /// Used only to make queued keyboard message labels unique, and incremented atomically in
        /// SendKeyStateToDevice.
        /// </summary>
        private int m_keyboardControlMsgSequenceNumber;
        private int m_mouseControlMsgSequenceNumber;

        // Provide functionality to allow SPCP message handler to be registered by HwPortManager.
        private Action<RxMessage> m_spcpDataAction;

        //! A reference to the tile type for sending to the device manager.
        protected TileType m_TileType { get; }

        /// <summary>
        /// Maps each hibernation state to the level byte sent by SetHibernation. States not listed
        /// here cannot be sent.
        /// </summary>
        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        private static readonly Dictionary<HibernationState, byte> s_hibernationLevels = new Dictionary<HibernationState, byte>
        {
            {HibernationState.FullyAwake, 255},
            {HibernationState.PartialHibernate, 25},
            {HibernationState.FullHibernate, 0},
        };

        protected const string TileFirmwareFolder = "TileFirmware";
        /// <summary>
        /// Module index 0 is always the main module. Both GetSoftwareVersion and
        /// ModuleIndexIsMainModule rely on it.
        /// </summary>
        protected const byte MainModuleIndex = 0;

        /// <param name="hasQuanoVias">False for a tile without displays (the PRIRORA 12), which
        /// then gets no image manager.</param>
        protected EvratixTile(int tileId, TileType tileType, PriroraDeviceManager tileManager,
            double defaultRedScalingFactor = 1.0, double defaultGreenScalingFactor = 1.0,
            double defaultBlueScalingFactor = 1.0, bool hasQuanoVias = true) :
            base(tileId, tileManager, defaultRedScalingFactor, defaultGreenScalingFactor, defaultBlueScalingFactor)
        {
            // The tile type is fixed at construction and feeds both the event args and
            // FirmwareUpdateName.
            m_TileType = tileType;
            // Without displays no image manager is created, so DebugImageTest is a no-op and
            // QuanoVias get a null manager.
            if (hasQuanoVias)
            {
                m_imageManager = new LgxImageManager(this, 81920u);
            }
        }
    }
}
