using System;
using System.Diagnostics;
using System.Timers;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics.Platform;

/// <summary>
/// Instance of this call performs a stackdump after a time out.
/// </summary>
/// <remarks>
/// This class writes a stack dump of all threads to the console if the program is still running after Timeout from StartTiming.
/// A suitable usage would be:
///  using (var watchDog = new TimedStackDump(timeout))
///  {
///     watchDog.StartTiming();
///     DoTheTest();
///  }
///
/// </remarks>
public class TimedStackDump : IDisposable
{
	private static readonly SeverityTraceSource s_trace;
	private readonly Timer m_timer;
	private bool m_disposed;

	static TimedStackDump() => s_trace = new("TimedStackDump");

	/// <summary>
	/// Instantiate a TimedStackDump with given timeout.
	/// </summary>
	/// <param name="timeout">Timeout to use in milliseconds.</param>
	public TimedStackDump(double timeout)
	{
		m_timer = new Timer(timeout);
		m_timer.Elapsed += StackDumpOnTimeout;
		// AutoReset is false so the dump is written at most once per StartTiming; a second dump
		// needs another StartTiming call.
		m_timer.AutoReset = false;
	}
	private void StackDumpOnTimeout(object? source, ElapsedEventArgs? e)
	{
		// Runs on a thread pool thread raised by the timer, so any exception is caught and traced
		// here rather than left to escape the handler.
		try
		{
			ThreadManager.AddAndSetDebugName("StackDumpOnTimeout");

			Console.WriteLine("##### Stack dump after timeout begins #####");
			ListThreads.ShowStackdump();
			Console.WriteLine("##### Stack dump after timeout ends #####");
		}
		catch (Exception ex)
		{
			s_trace.TraceEvent(TraceEventType.Error, 0, "StackDumpOnTimeout failed with {0}", ex);
		}
		finally
		{
			// Runs even when the dump fails, so the debug name set above never stays on the pool
			// thread.
			ThreadManager.ClearDebugName();
		}
	}

	/// <summary>
	/// Start the internal timer
	/// </summary>
	/// <remarks>When the time out time has passed from here the internal event will trig.</remarks>
	public void StartTiming()
	{
		m_timer.Start();
	}

	/// <summary>
	/// Stop the watchdog from signalling.
	/// </summary>
	/// <remarks>Call this when the watchdog has done its job and should not trig at the time of dispose.</remarks>
	public void StopTiming()
	{
		// Without this, a timeout that expires before Dispose still prints the dump.
		m_timer.Stop();
	}

	protected virtual void Dispose(bool disposing)
	{
		if (!m_disposed)
		{
			if (disposing)
			{
				// OBS: Dispose managed state
				m_timer.Dispose();
			}
		}
		// Set on every call, so a second Dispose does nothing.
		m_disposed = true;
	}

	/// <summary>
	/// Inherited from IDisposable.
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
