/*
 * Fans text out to a changeable list of writers from one background thread. Write copies the
 * characters into a pooled message and queues it. The thread takes messages in order, writes and
 * flushes each one to every current target under the list lock, and then returns the message to
 * the pool. Dispose sets a flag and disposes the queue; the thread treats the resulting failure of
 * Take as its signal to stop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using PRIRORA.UtilsLib;

namespace PRIRORA.TermMan
{

public class MultiWriter : TextWriter
{
 static TraceSource s_trace;

 private readonly MemoryPool<Message> m_pool = new MemoryPool<Message>();

 public MultiWriter(string name, params TextWriter[] targets)
 {
  m_outputTargets.AddRange(targets);

  var t = new Thread(WriteThread) { Name = name, IsBackground = true };
  t.Start();

  ThreadManager.Add(t);
 }

 public static void SetTraceSource(TraceSource traceSource)
 {
  s_trace = traceSource;
 }

 readonly List<TextWriter> m_outputTargets = new List<TextWriter>();
 readonly BlockingCollection<Message> m_queue = new BlockingCollection<Message>();
 volatile bool m_disposed;

 /// <summary>
 /// Polls every 100 ms until the queue is empty or timeoutMs has passed. A message already taken
 /// but still being written no longer counts, so this can return true before the targets have
 /// finished.
 /// </summary>
 public bool WaitForOutputToBeWritten(int timeoutMs)
 {
  int lastTick = Environment.TickCount;

  while (m_queue.Any() && Environment.TickCount < lastTick + timeoutMs)
  {
   Thread.Sleep(100);
  }

  return !m_queue.Any();
 }

 void WriteThread()
 {
  ThreadManager.Add((string)null);

  while (true)
  {
   try
   {
    var msg = m_queue.Take();

    // Holding the lock while writing makes AddWriter, RemoveWriter and ReplaceWriter wait until
    // the current message has reached every target.
    lock (m_outputTargets)
    {
     foreach (var it in m_outputTargets)
     {
      it.Write(msg.Buf, msg.Index, msg.Count);
      it.Flush();
     }
    }

    // The message is cleared before it goes back to the pool, so a pooled message holds no
    // reference to the text it carried.
    msg.Clear();
    m_pool.Free(msg);
   }
   catch (Exception e)
   {
    // After Dispose, the exception thrown by Take on the disposed queue ends the thread quietly
    // instead of being traced.
    if (m_disposed)
     return;
    s_trace?.TraceEvent(TraceEventType.Error, 0, "Unhandled exception: {0}", e);
    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
     throw;
   }
  }
 }

 public void AddWriter(TextWriter target)
 {
  lock (m_outputTargets)
   m_outputTargets.Add(target);
 }

 public void RemoveWriter(TextWriter target)
 {
  lock (m_outputTargets)
   m_outputTargets.Remove(target);
 }

 public void ReplaceWriter(TextWriter existing, TextWriter replacement)
 {
  lock (m_outputTargets)
  {
   // Only the first occurrence is replaced; if existing is not in the list, nothing changes.
   var n = m_outputTargets.IndexOf(existing);
   if (n >= 0)
   {
    m_outputTargets[n] = replacement;
   }
  }
 }

 public override void Write(char[] buffer, int index, int count)
 {
  var msg = m_pool.Get();
  // The caller's characters are copied before queuing, so the caller may reuse its array at once.
  var copy = new char[count];
  Array.Copy(buffer, index, copy, 0, count);
  msg.Buf = copy;
  msg.Index = 0;
  msg.Count = count;

  m_queue.Add(msg);
 }

 public override void Write(char value)
 {
  Write(new[] { value }, 0, 1);
 }

 public override Encoding Encoding
 {
  get
  {
   lock (m_outputTargets)
   {
    // Reports the first target's encoding; with an empty target list the index throws.
    return m_outputTargets[0].Encoding;
   }
  }
 }

 protected override void Dispose(bool disposing)
 {
  if (disposing)
  {
   m_disposed = true;
   m_queue?.Dispose();
  }

  base.Dispose(disposing);
 }

 class Message
 {
  public char[] Buf { get; set; }
  public int Index { get; set; }
  public int Count { get; set; }

  public void Clear()
  {
   Buf = null;
   Index = 0;
   Count = 0;
  }
 }
 }
}
