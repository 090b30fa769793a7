/*
 * Wraps one PriroraDeviceCommunication device as a byte link: it opens and configures the device,
 * writes framed messages, and blocks reads until enough bytes are waiting. Writes hold m_writeLock
 * and reads hold m_readLock. Open and Close take both locks in the same order. Waiting for data
 * uses an AutoResetEvent kept in a static dictionary by device identifier, so every connection to
 * one device shares it. The expected order is construct, Open, then Send/ReadData from derived
 * classes, Close, and Dispose. Counters of bytes moved and receive-buffer fill are kept for Show
 * and for an optional timer that prints traffic.
 */
using PRIRORA.TempestSerialProtocol;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.UtilsLib;
using static PRIRORA.ValdaRio.PriroraDeviceCommunication;

namespace PRIRORA.ValdaRio
{
    /// <summary>
    /// Simple class for opening a serial device and check sending messages to and reading messages from it
    /// </summary>
    public abstract class PriroraConnection : IDisposable
    {
        #region Logging

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(PriroraConnection), SourceLevels.Warning);

        /// <summary>
        /// Optional sink for raw traffic. Every use goes through ?. so a null value turns those
        /// calls into no-ops.
        /// </summary>
        private readonly ILogsCommunications m_communicationLogger;

        #endregion
        #region Private Classes

        /// <summary>
        /// Fixed line settings of one stop bit, no parity and eight data bits, applied on every
        /// Open. No setter changes them.
        /// </summary>
        private static readonly LineControl s_defaultDeviceDataCharacteristics = new LineControl(StopBits.One, Parity.None, WordLength.Eight);
        /// <summary>
        /// Flow control used by Open whenever SetDefaultDeviceFlowControl has left
        /// m_defaultDeviceFlowControl null.
        /// </summary>
        private static readonly FlowControl s_defaultDeviceFlowControl = new FlowControl(FlowControlType.None, 0x11, 0x13);

        #endregion

        #region Public Accessors

        /// <summary>
        /// Gets the currently connected device
        /// </summary>
        public PriroraDeviceCommunication DeviceCommunication { get; }

        #endregion

        #region Advanced Settings

        /// <summary>
        /// Sets the default flow control setting for the communication with the device
        /// </summary>
        /// <param name="defaultDeviceFlowControl"></param>
        public void SetDefaultDeviceFlowControl(FlowControl defaultDeviceFlowControl)
        {
            // Only read by Open, so a change takes effect on the next Open. Passing null brings
            // back s_defaultDeviceFlowControl.
            m_defaultDeviceFlowControl = defaultDeviceFlowControl;
        }

        /// <summary>
        /// Sets the default baud rate for the communication with the device
        /// </summary>
        public void SetDefaultBaudRate(uint? defaultBaudRate)
        {
            // Read by Open. Null falls back to DefaultBaudRate (115200).
            m_defaultBaudRate = defaultBaudRate;
        }

        /// <summary>
        /// Sets the default communication timeout when reading from the device
        /// </summary>
        public void SetDefaultReadTimeoutMs(uint? defaultReadTimeoutMs)
        {
            // Read by Open and passed to SetTimeouts. Null falls back to DefaultReadTimeoutMs.
            // This is separate from the per-call timeout of ReadData.
            m_defaultReadTimeoutMs = defaultReadTimeoutMs;
        }

        /// <summary>
        /// Sets the default communication timeout when writing to the device
        /// </summary>
        public void SetDefaultWriteTimeoutMs(uint? defaultWriteTimeoutMs)
        {
            // Read by Open. Null falls back to DefaultWriteTimeoutMs.
            m_defaultWriteTimeoutMs = defaultWriteTimeoutMs;
        }

        /// <summary>
        /// Sets the interval this connection should log how many bytes are sent and received, -1 to disable logging
        /// </summary>
        /// <param name="intervalSeconds"></param>
        public void SetLogBytesPerInterval(int intervalSeconds)
        {
            // WaitForBytesSleepIntervalMs is 1000, so it doubles as the seconds-to-milliseconds
            // factor: 5 seconds gives a 5000 ms period. Zero and every negative value take the
            // disabling branch, not only -1.
            if (intervalSeconds > 0)
            {
                // Counters are cleared first so the first report, due immediately, covers only
                // traffic from this point on.
                m_bytesSentPerInterval = 0;
                m_bytesReceivedPerInterval = 0;
                m_bytePerIntervalLogFunction.Change(0, intervalSeconds * WaitForBytesSleepIntervalMs);
            }
            else
            {
                // A due time of 0 with period -1 runs the callback once more right away and then
                // stops the timer.
                m_bytePerIntervalLogFunction.Change(0, -1);
            }
        }

        /// <summary>
        /// Runs on a timer thread. Each report prints the counts accumulated since the last one and
        /// then zeroes them.
        /// </summary>
        private void LogBytesPerIntervalCallback(object e)
        {
            // Exceptions are swallowed so a failure to print cannot escape on the timer thread.
            try
            {
                Console.WriteLine($"{DeviceCommunication.Identifier} Sent to device : {m_bytesSentPerInterval} Bytes, \tRead from device: {m_bytesReceivedPerInterval} Bytes");
                m_bytesSentPerInterval = 0;
                m_bytesReceivedPerInterval = 0;
            }
            catch (Exception)
            {
                // Pass
            }
        }

        #endregion 

        #region Internal Data

        /// <summary>
        /// Lock for reads. Open and Close take it before m_writeLock, and this fixed order keeps
        /// the two from deadlocking against each other.
        /// </summary>
        private readonly object m_readLock = new object();
        private readonly object m_writeLock = new object();
        private uint? m_defaultBaudRate;
        /// <summary>
        /// Built-in defaults used when the matching nullable field is null.
        /// </summary>
        private const uint DefaultBaudRate = 115200;
        private uint? m_defaultReadTimeoutMs;
        private uint? m_defaultWriteTimeoutMs;
        private const uint DefaultReadTimeoutMs = 5000;
        private const uint DefaultWriteTimeoutMs = 5000;
        /// <summary>
        /// Longest single wait per WaitForBytes pass on Windows, where the received-data event can
        /// wake it sooner.
        /// </summary>
        private const int WaitForBytesSleepIntervalMs = 1000;
        /// <summary>
        /// Latency given to SetLatencyTimer, and also the polling sleep in ms on platforms without
        /// the received-data event.
        /// </summary>
        private const byte DefaultLatencyMs = 2;
        /// <summary>
        /// Zero means no time limit in WaitForBytes, not an immediate timeout.
        /// </summary>
        public const int InfiniteTimeOut = 0;
        private FlowControl m_defaultDeviceFlowControl;

        /// <summary>
        /// Lifetime totals shown by Show. They are never reset.
        /// </summary>
        private long m_totalBytesSent;
        private long m_totalBytesReceived;

        /// <summary>
        /// Per-interval counts that LogBytesPerIntervalCallback prints and zeroes.
        /// </summary>
        private long m_bytesSentPerInterval;
        private long m_bytesReceivedPerInterval;
        /// <summary>
        /// Taken from the shared per-identifier dictionary, so it may be the same object another
        /// connection to the device uses.
        /// </summary>
        private readonly AutoResetEvent m_receivedDataEvent;
        /// <summary>
        /// Created stopped. Only SetLogBytesPerInterval starts it.
        /// </summary>
        private readonly Timer m_bytePerIntervalLogFunction;

        /// <summary>
        /// Stopwatch ticks of the last pass in WaitForBytes that saw the available count change. It
        /// stays 0 until that first happens.
        /// </summary>
        private long m_timestampOfLastDataAvailable;
        private int m_waitForDataLoopCount;

        /// <summary>
        /// Each flag latches to true the first time its fill level is seen. Nothing shown resets
        /// it, so each message is traced at most once per connection.
        /// </summary>
        private bool m_observedRxBufferAt50Percent;
        private bool m_observedRxBufferAt75Percent;
        private bool m_observedRxBufferAt100Percent;
        private long m_maxObservedRxBufferSize;

        #endregion

        #region Construction and Destruction

        /// <summary>
        /// Basic and common implementations that can be extended for various methods of communicating with PRIRORA devices.
        /// </summary>
        /// <param name="deviceCommunication"></param>
        protected PriroraConnection(PriroraDeviceCommunication deviceCommunication)
        {
            // Rejects a null device before any member uses it.
            PriroraAssert.Assert(deviceCommunication != null, $"{nameof(PriroraConnection)} was provided with an invalid {nameof(deviceCommunication)}");

            DeviceCommunication = deviceCommunication;
            // DeviceCommunication must be set first, because the lookup traces its Identifier.
            m_receivedDataEvent = GetOrCreateAutoResetEventForSerial(deviceCommunication.Identifier);
            // A shared event may still be signalled from an earlier connection. Clearing it stops
            // the first wait from returning at once with no new data.
            m_receivedDataEvent.Reset();
            m_bytePerIntervalLogFunction = new Timer(LogBytesPerIntervalCallback, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            
            m_communicationLogger?.InitialiseCommsLogger();
        }

        #endregion

        #region Connection Management

        /// <summary>
        /// Gets a value indicating whether or not the connection to the PRIRORA device is open
        /// </summary>
        public bool ConnectionOpen => DeviceCommunication.IsOpen;
        /// <summary>
        /// Static, so it is shared by all connections. Entries are added but never removed, which
        /// lets a later connection to the same identifier reuse the earlier event.
        /// </summary>
        private static Dictionary<string, AutoResetEvent> m_serialToAutoResetEventDict = new Dictionary<string, AutoResetEvent>();

        private static object m_autoResetEventDictionaryLock = new object();

        /// <summary>
        /// Returns the existing event for the identifier, or creates and stores an unsignalled one.
        /// The whole check-and-add runs under the dictionary lock, so two connections built at once
        /// for the same identifier get one event.
        /// </summary>
        private AutoResetEvent GetOrCreateAutoResetEventForSerial(string serial)
        {
            lock(m_autoResetEventDictionaryLock)
            {
                // A null result means the identifier has no event yet.
                AutoResetEvent autoResetEvent = m_serialToAutoResetEventDict.TryGetValueOrDefault(serial, null);
                if (autoResetEvent != null)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "Found existing AutoResetEvent for device " + DeviceCommunication.Identifier + ".");
                    return autoResetEvent;
                }
                var newEvent = new AutoResetEvent(false);
                m_serialToAutoResetEventDict.Add(serial, newEvent);
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "Created new AutoResetEvent for device " + DeviceCommunication.Identifier + ".");
                return newEvent;
            }
        }

        /// <summary>
        /// Opens the connection to the device. The connection must be closed prior to opening.
        /// </summary>
        /// <returns>True if the device was opened; otherwise false.</returns>
        /// <remarks>
        /// If the device fails to open it will be automatically closed.
        /// </remarks>
        public virtual bool Open()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Open: called for device " + DeviceCommunication.Identifier);
            // Holding both locks keeps any send or read from running while the device is being
            // configured.
            lock (m_readLock)
            {
                lock (m_writeLock)
                {
                    // Each step below runs only if the previous one succeeded. On any failure
                    // Close is called, which is allowed inside these locks because C# lock is
                    // reentrant. Close does nothing if the device never reported itself open.
                    if (!DeviceCommunication.OpenDevice())
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to open device " + DeviceCommunication.Identifier + ".");
                        this.Close();
                        return false;
                    }

                    if (!DeviceCommunication.SetDataCharacteristics(s_defaultDeviceDataCharacteristics))
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to set device " + DeviceCommunication.Identifier + " data characteristics.");
                        this.Close();
                        return false;
                    }
                    // Per-connection setting first, class default second.
                    if (!DeviceCommunication.SetFlowControl(m_defaultDeviceFlowControl ?? s_defaultDeviceFlowControl))
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to set device " + DeviceCommunication.Identifier + " flow control.");
                        this.Close();
                        return false;
                    }
                    if (!DeviceCommunication.SetBaudRate(m_defaultBaudRate ?? DefaultBaudRate))
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to set device " + DeviceCommunication.Identifier + " Baud rate.");
                        this.Close();
                        return false;
                    }
                    if (!DeviceCommunication.SetTimeouts(m_defaultReadTimeoutMs ?? DefaultReadTimeoutMs, m_defaultWriteTimeoutMs ?? DefaultWriteTimeoutMs))
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to set device " + DeviceCommunication.Identifier + " timeouts.");
                        this.Close();
                        return false;
                    }
                    if (!DeviceCommunication.SetLatencyTimer(DefaultLatencyMs))
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to set device " + DeviceCommunication.Identifier + " latency.");
                        this.Close();
                        return false;
                    }
                    // After this, the device signals m_receivedDataEvent, which WaitForBytes waits
                    // on under Windows.
                    if (!DeviceCommunication.RegisterReceivedEvent(m_receivedDataEvent))
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to set device " + DeviceCommunication.Identifier + " event notification.");
                        this.Close();
                        return false;
                    }
                    // Purge is the last step, so it runs after every setting and the event
                    // registration are in place.
                    if (!DeviceCommunication.Purge())
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to purge device " + DeviceCommunication.Identifier + " buffers.");
                        this.Close();
                        return false;
                    }
                    // Reached only when every step returned true.
                    m_communicationLogger?.DeviceConnectionOpened();
                    return true;
                }
            }
        }
        /// <summary>
        /// Closes the connection to the device. Device must be opened prior to closing.
        /// </summary>
        /// <returns>True if the device was closed; otherwise false.</returns>
        public bool Close()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Close: called for device " + DeviceCommunication.Identifier);
            // Same lock order as Open, so it waits for any in-progress send or read to finish.
            lock (m_readLock)
            {
                lock (m_writeLock)
                {
                    // Closing an already closed device counts as success and returns true without
                    // calling CloseDevice.
                    if (this.ConnectionOpen)
                    {
                        if (!DeviceCommunication.CloseDevice())
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to close device " + DeviceCommunication.Identifier + ".");
                            return false;
                        }
                        m_communicationLogger?.DeviceConnectionClosed();
                    }
                    return true;
                }
            }
        }
        /// <summary>
        /// Send a blank message of 256 bytes to give the connection a poke
        /// </summary>
        /// <returns></returns>
        public bool Flush()
        {
            // The write lock spans both the open check and the send, so Close cannot run between
            // them.
            lock (m_writeLock)
            {
                if (!this.ConnectionOpen)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Cannot flush unopened device " + DeviceCommunication.Identifier + ".");
                    return false;
                }
                // A new byte array is already zero-filled, so 256 zero bytes are sent.
                var data = new byte[256];
                for (int i = 0; i < data.Length; i++) data[i] = 0;

                return SendBytes(data, 256);
            }
        }

        #endregion

        #region Data Access

        /// <summary>
        /// Method used to send a transmit message to the device
        /// </summary>
        /// <param name="txMessage">The message containing the data to send.</param>
        /// <returns>True if the data was sent; otherwise false if not sent.</returns>
        public virtual bool Send(TxMessage txMessage)
        {
            return SendMessage(txMessage);
        }

        /// <summary>
        /// Raw method used to send bytes to the device.
        /// </summary>
        /// <param name="txMessage">The message containing the data to send.</param>
        /// <returns>True if the data was sent; otherwise false if not sent.</returns>
        public bool SendMessage(TxMessage txMessage)
        {
            // The lock keeps this message's bytes from interleaving with another thread's send.
            lock (m_writeLock)
            {
                if (!this.ConnectionOpen)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Cannot send a message via unopened device " + DeviceCommunication.Identifier + ".");
                    return false;
                }
                // Only the first Length bytes of Buffer are sent. For example, a 64-byte Buffer
                // with Length 10 sends 10 bytes.
                return SendBytes(txMessage.Buffer, (uint)txMessage.Length);
            }
        }

        /// <summary>
        /// Sends several messages as one transfer, their frames back to back.
        /// </summary>
        /// <returns>True if all the data was sent; otherwise false.</returns>
        public bool SendMessages(IReadOnlyList<TxMessage> txMessages)
        {
            // The frames are joined outside the lock so copying does not block other writers.
            // Sending them in one SendBytes call under the lock keeps them contiguous on the wire.
            // An empty list sends zero bytes.
            var bytes = new List<byte>();
            foreach (var txMessage in txMessages)
            {
                for (int i = 0; i < txMessage.Length; i++)
                {
                    bytes.Add(txMessage.Buffer[i]);
                }
            }

            lock (m_writeLock)
            {
                if (!this.ConnectionOpen)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Cannot send messages via unopened device " + DeviceCommunication.Identifier + ".");
                    return false;
                }
                return SendBytes(bytes.ToArray(), (uint)bytes.Count);
            }
        }

        /// <summary>
        /// Writes numBytes from the start of bytes, allowing partial writes. Each pass copies the
        /// unsent tail to the front of writeBuffer and sends it. For example, with 300 bytes and a
        /// first write of 256, the second pass sends the remaining 44. The loop makes at most 11
        /// passes, because safetyBreak goes from 1 to 11 and the loop stops once it exceeds 10.
        /// Callers hold m_writeLock. Any exception is caught and reported as false.
        /// </summary>
        private bool SendBytes(byte[] bytes, uint numBytes)
        {
            try
            {
                var writeBuffer = new byte[numBytes];
                uint totalNumBytesWritten = 0;
                int safetyBreak = 0;
                do
                {
                    Array.Copy(bytes, totalNumBytesWritten, writeBuffer, 0, numBytes - totalNumBytesWritten);

                    long startTiming = Stopwatch.GetTimestamp();
                    uint numBytesWritten;
                    if (!DeviceCommunication.SendBuffer(writeBuffer, numBytes - totalNumBytesWritten, out numBytesWritten))
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Could not send bytes to device " + DeviceCommunication.Identifier);
                        return false;
                    }
                    totalNumBytesWritten += numBytesWritten;
                    m_totalBytesSent += numBytesWritten;
                    m_bytesSentPerInterval += numBytesWritten;
                    
                    safetyBreak++;

                    // A single SendBuffer call that takes over 1 ms is traced with its attempt
                    // number.
                    float timeTaken = (Stopwatch.GetTimestamp() - startTiming).TimestampTicksToMilliseconds();
                    if (timeTaken > 1.0)
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0, $"Device {DeviceCommunication.Identifier} attempt {safetyBreak} took {timeTaken}ms to send {numBytesWritten} of {numBytes} bytes.");
                    }

                    m_communicationLogger?.LogTransmittedBytes(bytes, numBytesWritten);

                } while (totalNumBytesWritten < numBytes && safetyBreak <= 10);

                // Reached when the pass limit ran out before every byte went out.
                if (totalNumBytesWritten != numBytes)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0,
                                       $"Could not send the correct number of bytes to device {DeviceCommunication.Identifier}. Expected {numBytes}. Actual {totalNumBytesWritten}.");
                    return false;
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"SendBytes to device {DeviceCommunication.Identifier} failed with {ex}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Discards the timedOut flag. The default timeout of InfiniteTimeOut waits with no time
        /// limit.
        /// </summary>
        protected bool ReadData(uint numBytesToRead, byte[] dataBuffer, int timeOutMilliseconds = InfiniteTimeOut)
        {
            bool timedOut;
            return this.ReadData(numBytesToRead, dataBuffer, out timedOut, timeOutMilliseconds);
        }

        /// <summary>
        /// The read starts only after WaitForBytes confirms enough bytes are waiting, because
        /// &amp;&amp; skips ReadBytes when the wait fails. timedOut tells an expired timeout apart
        /// from a closed or failed device.
        /// </summary>
        protected bool ReadData(uint numBytesToRead, byte[] dataBuffer, out bool timedOut, int timeOutMilliseconds = InfiniteTimeOut)
        {
            return this.WaitForBytes(numBytesToRead, timeOutMilliseconds, out timedOut) && this.ReadBytes(dataBuffer,
                       numBytesToRead);
        }

        /// <summary>
        /// On Windows variants the wait uses the received-data event, which data can end early. On
        /// other platforms it falls back to fixed short sleeps.
        /// </summary>
        private bool SupportsReceivedDataEvent()
        {
            return TalbeVik.ProcessUtil.SoftwarePlatform.IsWindowsVariant();
        }

        /// <summary>
        /// Picks how long one wait pass may last. It is 1000 ms with the event or 2 ms without. An
        /// unlimited timeout of 0 gets the full interval. A positive timeout caps it: on Windows,
        /// 300 ms left gives 300. A negative value is traced and then treated like 0.
        /// </summary>
        private int GetWaitForBytesThreadSleepInterval(int timeOutMilliseconds)
        {
            int sleepInterval = SupportsReceivedDataEvent() ? WaitForBytesSleepIntervalMs : DefaultLatencyMs;
            
            if (timeOutMilliseconds == 0)
            {
                return sleepInterval;
            }

            if (timeOutMilliseconds < 0)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"{nameof(GetWaitForBytesThreadSleepInterval)} provided negative timeout of '{timeOutMilliseconds}'ms Defaulting to {sleepInterval}ms");
                return sleepInterval;
            }
            
            return Math.Min(sleepInterval, timeOutMilliseconds);
        }

        /// <summary>
        /// Reads the device's receive count and updates the fill diagnostics. On failure it sets
        /// the count to 0 and returns false, so callers abandon the wait.
        /// </summary>
        private bool GetAndCheckNumRxBytes(out uint numBytesAvailable)
        {
            if (!DeviceCommunication.GetNumRxBytes(out numBytesAvailable))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"WaitForBytes: Failed to determine the initial available bytes.");
                numBytesAvailable = 0;
                return false;
            }

            // High-water mark reported by Show.
            m_maxObservedRxBufferSize = Math.Max(m_maxObservedRxBufferSize, numBytesAvailable);
            if (DeviceCommunication.MaxRxBytesBufferSize.HasValue)
            {
                // Fill ratio against the device's reported capacity. For example, 2100 of 4096
                // bytes gives about 0.51, which trips only the 50 percent flag. 3100 bytes gives
                // about 0.76, which trips both the 50 and 75 percent flags on the same call if
                // neither was set yet.
                float? percentageFilled = numBytesAvailable / (float?)DeviceCommunication.MaxRxBytesBufferSize;

                if (!m_observedRxBufferAt50Percent && percentageFilled > 0.5)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, $"RxBuffer is filled to 50 percent capacity.");
                    m_observedRxBufferAt50Percent = true;
                }

                if (!m_observedRxBufferAt75Percent && percentageFilled > 0.75)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, $"RxBuffer is filled to 75 percent capacity");
                    m_observedRxBufferAt75Percent = true;
                }

                // The full-buffer flag needs an exact match with the capacity, not a ratio.
                if (!m_observedRxBufferAt100Percent && numBytesAvailable == DeviceCommunication.MaxRxBytesBufferSize)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, $"RxBuffer is filled to maximum capacity");
                    m_observedRxBufferAt100Percent = true;
                }
            }
        
            return true;
        }

        /// <summary>
        /// Forces the calling thread/task to wait/block until either the requested number of bytes are available or communication has been closed.
        /// </summary>
        /// <param name="numBytesToWaitToBeAvailable">The number of bytes that must be known to exist in the Rx byte array buffer.</param>
        /// <returns>True if the wait succeeds; otherwise... false.</returns>
        private bool WaitForBytes(uint numBytesToWaitToBeAvailable, int timeOutMilliseconds)
        {
            bool timedOut;
            return WaitForBytes(numBytesToWaitToBeAvailable, timeOutMilliseconds, out timedOut);
        }

        /// <summary>
        /// Forces the calling thread/task to wait/block until either the requested number of bytes are available,
        /// communication has been closed, or the specified amount of time passes.
        /// </summary>
        /// <param name="numBytesToWaitToBeAvailable">The number of bytes that must be known to exist in the Rx byte array buffer.</param>
        /// <param name="timeOutMilliseconds">The amount of time to wait in milliseconds.</param>
        /// <param name="timedOut">Set to true if the timeout is specified and expires.</param>
        /// <returns>True if the requested number of bytes are available; otherwise, false.</returns>
        private bool WaitForBytes(uint numBytesToWaitToBeAvailable, int timeOutMilliseconds, out bool timedOut)
        {
            // Counts the available bytes once, then loops. Each pass checks that the device is
            // open and that the timeout has not run out. If the count is still short, it waits one
            // interval, on the event or by sleeping, and reads the count again. The loop ends on
            // enough bytes, a timeout, a failure or application shutdown. For example, on Windows
            // with a 2500 ms timeout, the waits are about 1000, 1000 and 500 ms before timedOut is
            // set.
            timedOut = false;
            try
            {
                m_waitForDataLoopCount = 0;
                long relativeWaitStart = Stopwatch.GetTimestamp();
                long relativeLastLoopStart = Stopwatch.GetTimestamp();

                uint numBytesAvailable;
                if (!GetAndCheckNumRxBytes(out numBytesAvailable))
                {
                    return false;
                }

                uint previousNumBytesAvailable = numBytesAvailable;
                do
                {
                    // The read lock is held only for the open check and not during the wait, so
                    // Close can still take both locks while a reader is waiting.
                    lock (m_readLock)
                    {
                        if (!ConnectionOpen)
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, $"WaitForBytes: Device was closed");
                            return false;
                        }
                    }

                    float msSinceWaitStart = relativeWaitStart.MillisecondsSinceTimestamp();
                    float msSinceLastLoopStart = relativeLastLoopStart.MillisecondsSinceTimestamp();
                    relativeLastLoopStart = Stopwatch.GetTimestamp();

                    // A wait pass lasts at most 1000 ms, so a gap over 1250 ms means this thread
                    // was held up for some other reason.
                    if(msSinceLastLoopStart > 1250)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0, $"WaitForBytes: {DeviceCommunication?.Identifier} Last checked for data {msSinceLastLoopStart}ms ago. Waited {m_waitForDataLoopCount} times.");
                    }

                    // The time limit is checked before the count on each pass. So if the time is
                    // up, the call reports a timeout even when bytes have just arrived.
                    if (timeOutMilliseconds != InfiniteTimeOut && msSinceWaitStart >= timeOutMilliseconds)
                    {
                        timedOut = true;
                        return false;
                    }
                    
                    if (numBytesAvailable < numBytesToWaitToBeAvailable)
                    {
                        // Remaining time is truncated to whole milliseconds before being turned
                        // into this pass's wait length.
                        int timeOutRemaining = timeOutMilliseconds == InfiniteTimeOut ? InfiniteTimeOut : (int)(timeOutMilliseconds - msSinceWaitStart);
                        int sleepInterval = GetWaitForBytesThreadSleepInterval(timeOutRemaining);

                        if (!SupportsReceivedDataEvent())
                        {
                            Thread.Sleep(sleepInterval);
                        }
                        else
                        {
                            // The return value is ignored because the byte count is read again
                            // right after, whether the event fired or the interval ran out.
                            m_receivedDataEvent.WaitOne(sleepInterval);
                        }

                        if (!GetAndCheckNumRxBytes(out numBytesAvailable))
                        {
                            return false;
                        }
                    }

                    // Counts passes for Show. It is reset at the start of every WaitForBytes call.
                    m_waitForDataLoopCount++;
                    // Records the moment new data was last seen, so Show can report how long ago
                    // bytes last arrived.
                    if(previousNumBytesAvailable != numBytesAvailable)
                    {
                        m_timestampOfLastDataAvailable = Stopwatch.GetTimestamp();
                        previousNumBytesAvailable = numBytesAvailable;
                    }
                    // The check is "at least", so extra waiting bytes still count as success and
                    // stay queued for later reads.
                    if (numBytesAvailable >= numBytesToWaitToBeAvailable)
                    {
                        return true;
                    }

                } while (!LifetimeManagement.ApplicationIsShuttingDown);
                
                s_trace.TraceEvent(TraceEventType.Information, 0, $"WaitForBytes: Application is shutting down.");
                return false;
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"WaitForBytes failed with {ex}");
                return false;
            }
        }

        /// <summary>
        /// Fills dataBuffer from index 0 until numBytesToRead bytes arrive, using at most 11 reads.
        /// A closed device, a failed read or an exception returns false. It expects dataBuffer to
        /// hold at least numBytesToRead bytes.
        /// </summary>
        private bool ReadBytes(byte[] dataBuffer, uint numBytesToRead)
        {
            try
            {
                uint numBytesRead = 0;
                uint totalNumBytes = 0;
                byte[] data = Array.Empty<byte>();
                int safetyBreak = 0;
                do
                {
                    lock (m_readLock)
                    {
                        if (!DeviceCommunication.IsOpen)
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, $"ReadData: Device was closed");
                            return false;
                        }

                        // Each pass asks only for the remainder still needed, so the device never
                        // returns more than fits in the caller's buffer.
                        if (!DeviceCommunication.ReadByteArray(out data, numBytesToRead - totalNumBytes, out numBytesRead))
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0,
                                               "ReadData: Device " + DeviceCommunication.Identifier +
                                               " failed to read bytes.");
                            return false;
                        }
                    }

                    // Each partial read is appended right after the bytes already copied. For
                    // example, reads of 6 and then 4 bytes for a 10-byte request land at offsets 0
                    // and 6.
                    Array.Copy(data,
                               0,
                               dataBuffer,
                               totalNumBytes,
                               numBytesRead);

                    m_communicationLogger?.LogReceivedBytes(data, numBytesRead);

                    totalNumBytes += numBytesRead;
                    m_totalBytesReceived += numBytesRead;
                    m_bytesReceivedPerInterval += numBytesRead;

                    // A 1 ms pause before asking again when the request is still short.
                    if (totalNumBytes != numBytesToRead) Thread.Sleep(1);
                    safetyBreak++;
                } while (totalNumBytes < numBytesToRead && safetyBreak <= 10);

                // The pass limit ran out with bytes still missing. Bytes already copied stay in
                // dataBuffer.
                if (totalNumBytes < numBytesToRead)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"ReadData: Timed out trying to read bytes. Read {totalNumBytes} of {numBytesToRead}");
                    return false;
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"ReadData failed with {ex}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same as ReadData with the buffer and count in the other order, and the timedOut flag
        /// discarded.
        /// </summary>
        protected bool ReadWhenReady(byte[] dataBuffer, uint numBytesToRead, int timeOutMilliseconds)
        {
            bool timedOut;
            return ReadWhenReady(dataBuffer, numBytesToRead, out timedOut, timeOutMilliseconds);
        }

        /// <summary>
        /// Forwards to ReadData, which waits for the bytes and then reads them.
        /// </summary>
        protected bool ReadWhenReady(byte[] dataBuffer, uint numBytesToRead, out bool timedOut, int timeOutMilliseconds)
        {
            return ReadData(numBytesToRead, dataBuffer, out timedOut, timeOutMilliseconds);
        }
        #endregion

        #region Diagnostics


        /// <summary>
        /// Prints settings as Open would apply them, with nulls resolved to the class defaults,
        /// followed by the counters and buffer-fill flags. It then hands the same preamble to the
        /// device's own Show.
        /// </summary>
        public virtual void Show(string preamble)
        {
            Console.WriteLine(preamble + "Serial Number: " + DeviceCommunication.Identifier);
            Console.WriteLine($"{preamble}Default Device Flow Control: {m_defaultDeviceFlowControl ?? s_defaultDeviceFlowControl}");
            Console.WriteLine($"{preamble}Default Baud Rate: {m_defaultBaudRate ?? DefaultBaudRate}");
            Console.WriteLine($"{preamble}Default Read Timeout: {m_defaultReadTimeoutMs ?? DefaultReadTimeoutMs}");
            Console.WriteLine($"{preamble}Default Write Timeout: {m_defaultWriteTimeoutMs ?? DefaultWriteTimeoutMs}");

            Console.WriteLine($"{preamble}Connection Open: {ConnectionOpen}");
            Console.WriteLine($"{preamble}Total bytes sent: {m_totalBytesSent}, total received: {m_totalBytesReceived}");

            Console.WriteLine($"{preamble}Waiting for data loop counter: {m_waitForDataLoopCount}");
            Console.WriteLine($"{preamble}Time since last data available: {m_timestampOfLastDataAvailable.MillisecondsSinceTimestamp()}ms");

            Console.WriteLine($"{preamble}Observed RxBuffer at 50% capacity: {m_observedRxBufferAt50Percent}");
            Console.WriteLine($"{preamble}Observed RxBuffer at 90% capacity: {m_observedRxBufferAt75Percent}");
            Console.WriteLine($"{preamble}Observed RxBuffer at maximum capacity: {m_observedRxBufferAt100Percent}");
            Console.WriteLine($"{preamble}Maximum observed RxBuffer size: {m_maxObservedRxBufferSize}");

            DeviceCommunication.Show(preamble);
        }
        #endregion

        #region IDisposable Support

        /// <summary>
        /// Only the logging timer is released. The received-data event stays in the static
        /// dictionary for later connections with the same identifier.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                m_bytePerIntervalLogFunction?.Dispose();
            }
        }

        /// <summary>
        /// Standard dispose pattern. The finalizer is suppressed because the managed resources have
        /// already been released.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
