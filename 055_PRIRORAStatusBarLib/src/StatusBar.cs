using System;
using System.Diagnostics;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.StatusBarLib;

/// <summary>
/// The status bar of a console application: status, warning and error messages, such as those the
/// assigner reports, are posted in the console (and so in the log), headed by the bar's name.
/// </summary>
public class StatusBar
{
   private static readonly SeverityTraceSource s_trace = new SeverityTraceSource( "StatusBar", SourceLevels.Information );

   private string m_name = "Status";

   /// <summary>
   /// Names the bar; the regularity and index say where it stands among the application's functions.
   /// </summary>
   public void Initialise( string name, AssignerRegularity regularity, int index )
   {
      m_name = name;
      s_trace.TraceEvent( TraceEventType.Information, 0, $"StatusBar [{name}] initialised at {regularity} {index}" );
   }

   public static void SendMessage( MsgEventArgs message )
   {
      Singleton<StatusBar>.Instance.Post( message );
   }

   private void Post( MsgEventArgs message )
   {
      // The kind is the class name without its suffix, e.g. "Warning" for WarningMsgEventArgs.
      string kind = message.GetType().Name.Replace( "MsgEventArgs", string.Empty );
      Console.WriteLine( "{0}: {1}{2} ({3})", m_name, kind.Length > 0 ? kind + ": " : string.Empty, message.Message, message.Duration );
   }
}
