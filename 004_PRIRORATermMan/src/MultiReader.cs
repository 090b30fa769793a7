/*
 * Merges several text readers into this one. Each source gets its own background thread, which
 * reads one character at a time and pushes it into the shared buffer. Characters from different
 * sources therefore interleave in the order they arrive.
 */
using System;
using System.IO;
using System.Threading;
using System.Diagnostics;
using PRIRORA.UtilsLib;

namespace PRIRORA.TermMan
{

public class MultiReader : WriteableReader
{
 static TraceSource s_trace;

 public static void SetTraceSource(TraceSource traceSource)
 {
  s_trace = traceSource;
 }

 public MultiReader(params TextReader[] sources)
 {
  foreach (TextReader it in sources)
  {
   var td = new ThreadData(this, it);

   var t = new Thread(() => MyReader(td));
   t.IsBackground = true;
   t.Name = "MultiReader TextReader Combiner";
   
   ThreadManager.Add(t);
   t.Start();
  }
 }

 void MyReader(ThreadData td)
 {
  ThreadManager.Add((string)null);

  while (true)
  {
   try
   {
    int read = td.Source.Read();
    // End of stream stops only this source's thread; the other sources keep feeding.
    if (read == -1)
     return;
    char data = (char)read;
    // Blocks while the 256-character buffer is full, so a slow consumer holds back every source
    // thread.
    td.Dest.Push(data);
   }
   catch (Exception e)
   {
    s_trace?.TraceEvent(TraceEventType.Error, 0, "Unhandled exception: {0}", e);
    // Otherwise the error is traced and the loop reads the same source again.
    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
     throw;
   }
  }
 }


struct ThreadData
 {
  public MultiReader Dest { get; }
  public TextReader Source { get; }

  public ThreadData(MultiReader dest, TextReader source)
  {
   Dest = dest;
   Source = source;
  }
 }
 }
}
