using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ValdaRio
{
    public class PriroraConnectionFileLogger : ILogsCommunications
    {
        #region Private Classes

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(PriroraConnectionFileLogger), SourceLevels.Information);
        #endregion

        #region Advanced Logging to file mode
        /// <summary>
        /// Lock free queue for sending sent/received messages to a logger on a background thread
        /// </summary>
        private ConcurrentQueue<DbgSentMessage> m_sentQueue = new ConcurrentQueue<DbgSentMessage>();
        /// <summary>
        /// Thread to handle the background logging to file for sent or received messages
        /// </summary>
        private Thread m_logQueueToFileThread;
        /// <summary>
        /// Filename to save this raw format for sent and received bytes
        /// </summary>
        private string m_logFilename = $"PriroraConnection_{DateTime.Now.ToFileTimeUtc()}.txt";
        /// <summary>
        /// Written by the connection thread and polled by the log thread, which sees the change on
        /// a later loop and then drains the queue.
        /// </summary>
        private bool m_connectionOpen;

        /// <summary>
        /// Class storing messages enqueued for sending/received for when debugging to file has been enabled
        /// </summary>
        private class DbgSentMessage
        {
            public readonly bool m_isTransmission;
            public readonly long m_timestamp;
            public readonly byte[] m_data;

            /// <summary>
            /// Copies the data so the caller may reuse its buffer right after logging.
            /// </summary>
            public DbgSentMessage(byte[] data, int numBytesWritten, bool isSent)
            {
                m_timestamp = Stopwatch.GetTimestamp();
                m_isTransmission = isSent;
                m_data = new byte[numBytesWritten];
                Buffer.BlockCopy(data, 0, m_data, 0, numBytesWritten);
            }
            public override string ToString()
            {
                string direction = m_isTransmission ? "Sent" : "Read";
                // The timestamp is raw Stopwatch ticks, not a clock time; entries are comparable
                // with each other but need conversion to read as time.
                return $"{m_timestamp}: {direction} | {BitConverter.ToString(m_data)}{Environment.NewLine}";
            }
        }

        public void InitialiseCommsLogger()
        {
            // The thread is created once per logger, so a logger instance can serve only one
            // connection.
            PriroraAssert.Assert(m_logQueueToFileThread == null, "Trying to create multiple communication log to file threads");
            
            m_logQueueToFileThread = new Thread(LogToFileThread);
            m_logQueueToFileThread.IsBackground = true;
            m_logQueueToFileThread.Name = "PriroraConnection Log Message Thread";
            ThreadManager.Add(m_logQueueToFileThread);
        }

        public void DeviceConnectionOpened()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "Device Opened. Starting logging");
            m_connectionOpen = true;
            // Thread.Start throws if called again, so reopening the device on the same logger
            // fails here.
            m_logQueueToFileThread.Start();
        }

        public void DeviceConnectionClosed()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "Device Closed. Finishing logging");
            m_connectionOpen = false;
        }

        public void LogTransmittedBytes(byte[] bytes, uint numBytesWritten)
        {
            // Entries queue even while the connection is closed; they are written only by the log
            // thread.
            m_sentQueue.Enqueue(new DbgSentMessage(bytes, (int)numBytesWritten, true));
        }
        public void LogReceivedBytes(byte[] bytes, uint numBytesReceived)
        {
            m_sentQueue.Enqueue(new DbgSentMessage(bytes, (int)numBytesReceived, false));
        }

        /// <summary>
        /// Thread body for dumping sent/received messages into a log
        /// </summary>
        private void LogToFileThread()
        {
            ThreadManager.Add((string)null);
              
            // The file goes to the current working directory, and the name includes a UTC file
            // time so each logger gets its own file.
            var filename = Path.Combine(Environment.CurrentDirectory, m_logFilename);
            s_trace.TraceEvent(TraceEventType.Information, 0, "Logging to " + filename);
            using (var streamWriter = new StreamWriter(filename))
            {
                while (m_connectionOpen && !LifetimeManagement.ApplicationIsShuttingDown)
                {
                    while (m_sentQueue.TryDequeue(out DbgSentMessage item))
                    {
                        streamWriter.Write(item);
                    }
                    // No items left, either normal performance or a high intensity burst filled the buffer.
                    // Either way, see below...
                    Thread.Sleep(100);
                }

                // Dump out anything that hasn't gone yet
                while (m_sentQueue.TryDequeue(out DbgSentMessage remaining))
                {
                    streamWriter.Write(remaining);
                }
                streamWriter.Write("Connection was closed");
            }
        }

        #endregion
    }
}
