using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl.MCU
{
	/// <summary>
	/// When the MCU ports are configured to per-channel mode the expectation is that pots generate relative deltas up or down.
	/// This class accumulates them as required (depending on platform requirements) and transmits them downwards. 
	/// </summary>
	internal class DeltaAccumulatorAndDelayedSender : IDisposable
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DeltaAccumulatorAndDelayedSender", SourceLevels.Warning);

		private readonly Timer m_delayedSendTimer;
	    private readonly object m_dataLock = new object();

		/// <summary>
		/// This is non-null only while the timer is armed. New deltas are added to it instead of
		/// starting another send.
		/// </summary>
		private int? m_pendingDelta;
		private int m_lastSendTicks;

		private readonly int m_minDeltaSendIntervalMs;
		private readonly SendMessageToDawDelegate m_sendMessageToDaw;
		private readonly int m_channel;
        public delegate void SendMessageToDawDelegate(int channel, IntDawControlValue value);

		public DeltaAccumulatorAndDelayedSender(int channel, int minDeltaIntervalMs, SendMessageToDawDelegate sendMessageToDawDelegate)
		{
			m_channel = channel;
			m_minDeltaSendIntervalMs = minDeltaIntervalMs;
			m_sendMessageToDaw = sendMessageToDawDelegate;

			m_delayedSendTimer = new Timer(DelayedSendCallback, null, Timeout.Infinite, Timeout.Infinite);
		}

		public void SendNowOrLaterAsRequired(DawControlValue value)
		{
			if (value is IntDawControlValue valueAsInt)
			{
				bool sendNow = false;

				lock (m_dataLock)
				{
					// Subtracting wrapped tick counts still gives the elapsed time. Example: last
					// send at int.MaxValue - 10 and now int.MinValue + 5 gives 16 ms.
					unchecked
					{
						// Note: TickCount is in milliseconds and wraps around after about 24.9 days.
						uint timeSinceLastSend = (uint) (Environment.TickCount - m_lastSendTicks);

						if (m_pendingDelta.HasValue)
						{
							// Delayed send already queued up - just store the delta so it includes this latest value
							m_pendingDelta += valueAsInt.Value;
							s_trace.TraceEvent(TraceEventType.Verbose, "Delayed send required for chan {0}. Adding delta {1} to give accumulated {2}", m_channel, valueAsInt.Value, m_pendingDelta);
						}
						else if (timeSinceLastSend < m_minDeltaSendIntervalMs)
						{
							// We require a delayed send... Accumulate and queue it for later...
							m_pendingDelta = valueAsInt.Value;

							// This is always positive, because timeSinceLastSend is below the
							// interval. Example: with an interval of 50 and 20 ms since the last
							// send, the timer fires in 30 ms.
							long timeUntilNextSendTime = m_minDeltaSendIntervalMs - timeSinceLastSend;
							m_delayedSendTimer.Change(timeUntilNextSendTime, Timeout.Infinite);
							s_trace.TraceEvent(TraceEventType.Verbose, "Delayed send required for chan {0}. Storing delta {1}", m_channel, m_pendingDelta);
						}
						else
						{
							// We're free to send now!
							sendNow = true;
							m_lastSendTicks = Environment.TickCount;
							s_trace.TraceEvent(TraceEventType.Verbose, "Delayed send not required for chan {0}, sending {1} inline.", m_channel, value);
						}
					} // unchecked
				} // lock

				// Sending outside the lock keeps the delegate from running while the lock is held.
				// The delegate is also called from the timer's threadpool thread, so it must cope
				// with both callers.
				if (sendNow)
				{
					m_sendMessageToDaw(m_channel, valueAsInt);
				}
			}
			else
			{
				// Only integer deltas are accepted; any other value is logged and dropped.
				s_trace.TraceEvent(TraceEventType.Error, "DelayedSendIfRequired given invalid value {0} of type {1}", value, value.GetType());
			}
		}

		// Note execute on threadpool
		private void DelayedSendCallback(object state)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("DeltaAccumulatorAndDelayedSenderCallback");

				int? delayedSendValue = null;
				lock (m_dataLock)
				{
					if (m_pendingDelta != null)
					{
						// Deltas that cancelled out to zero are dropped and do not reset the send
						// time.
						if (m_pendingDelta != 0)
						{
							// We had previous delta values waiting for an in order send - send them now.
							delayedSendValue = m_pendingDelta;
							m_lastSendTicks = Environment.TickCount;
						}

						// This is cleared whether or not anything is sent, so the next value
						// either sends inline or arms the timer again.
						m_pendingDelta = null;
					}
					else
					{
						s_trace.TraceEvent(TraceEventType.Error, "DelayedSendCallback trigged but there's no delta to send");
					}
				} // lock

				if (delayedSendValue != null)
				{
					s_trace.TraceEvent(TraceEventType.Verbose, "Delayed send callback for chan {0} sending {1}.", m_channel, delayedSendValue);
					m_sendMessageToDaw(m_channel, new IntDawControlValue(delayedSendValue.Value));
				}
			}
			catch (Exception e)
			{
				((TraceSource)s_trace).TraceEvent(TraceEventType.Error, 0, "Unhandled exception in DelayedSendCallback: {0}", e);
				// Otherwise the exception is logged and swallowed, because an exception escaping a
				// threadpool timer callback ends the process.
				if (UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
				{
					throw;
				}
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				m_delayedSendTimer.Dispose();
			}
		}
	}
}
