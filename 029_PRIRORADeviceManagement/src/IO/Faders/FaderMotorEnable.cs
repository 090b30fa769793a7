using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using PRIRORA.Severity;

using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement.IO.Faders
{
	public class FaderMotorEnable : TileOutput
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("FaderMotorEnable");

		private const byte FaderMotorEnableMessageId = 29;

		public FaderMotorEnable(PriroraDevice tile, int num) : base(tile, num)
		{
			m_enable = false;
			lock (s_dataLock)
			{
				s_allFaderMotorEnables.Add(this);
			}
		}

		bool m_enable;

		/// <summary>
		/// How long we're prepared to let the motor run after an instruction.  
		/// We need to be a little bit generous on this because control software may be a long way away, 
		/// so commands could take quite a while to get through.
		/// </summary>
		private const int MotorDisableTime = 500; // ms
		private const int MotorDisableTimerPeriod = 100; // ms, should be at most half of MotorDisableTime
		long m_enableTime;
		/// <summary>
		/// 500 ms in Stopwatch ticks, e.g. 5,000,000 at a 10 MHz frequency.
		/// </summary>
		private static readonly long s_motorDisableStopwatchCount = (long)(MotorDisableTime * 0.001 * Stopwatch.Frequency);

		private static readonly List<FaderMotorEnable> s_allFaderMotorEnables = new List<FaderMotorEnable>();
		private static readonly object s_dataLock = new object();
		/// <summary>
		/// One shared timer polls every motor every 100 ms, so a motor stops 500 to 600 ms after
		/// its last enable.
		/// </summary>
		private static readonly Timer s_motorDisablePollingTimer = new Timer(MotorDisableTimerCallback, null, MotorDisableTimerPeriod, MotorDisableTimerPeriod);

		public bool Enable
		{
			get { return m_enable; }
			set
			{
				lock (m_lockObject)
				{
					m_enable = value;

					if (m_enable)
					{
						// Every enable, including a resend, restarts the timeout.
						m_enableTime = System.Diagnostics.Stopwatch.GetTimestamp();
					}

					TxMessage txMsg = TxMessage.Allocate(FaderMotorEnableMessageId);

					txMsg.AddByte((byte)m_num);
					txMsg.AddBool(m_enable);
					txMsg.End();

					// The enabled state is part of the key, so an on and an off message queue
					// under different keys.
					var queueKey = GetMessageKey(FaderMotorEnableMessageId) + m_enable.ToString();

					// Don't need to bypass here.  If an ioreset occurs then we have to resend all settings and so it does not matter that
					// some parts of the resend bypass the queue but others don't.
					m_tile.QueueForSend(queueKey, txMsg);
				}
			}
		}

		public override void Resend()
		{
			lock (m_lockObject)
			{
				Enable = m_enable;
			}
		}

		private static void MotorDisableTimerCallback(object state)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("MotorDisableTimerCallback");
				lock (s_dataLock)
				{
					foreach (FaderMotorEnable fme in s_allFaderMotorEnables)
					{
						// The callback holds s_dataLock and then takes each output's lock in
						// Enable; setters take only the output lock, so this order must stay
						// one-way.
						if (fme.m_enable && Stopwatch.GetTimestamp() - fme.m_enableTime > s_motorDisableStopwatchCount)
						{
							fme.Enable = false;
						}
					}
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, "Unhandled exception in fader motor disable callback: {0}", e);
				// Rethrowing from a timer callback ends the process; otherwise the error is logged
				// and polling continues.
				if (ProcessUtil.UnhandledExceptionsTerminateProcess)
					throw;
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}
	}
}
