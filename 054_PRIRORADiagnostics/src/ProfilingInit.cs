/*
 * Adds a Profiling command level whose commands pass straight to ProfilingCounter's list and show
 * methods.
 */
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics;

/// <summary>
/// Console commands that show the ProfilingCounter registry.
/// </summary>
public static class ProfilingInit
{
   public static void AddCommands()
   {
      CmdLevel level = Singleton<Interp>.Instance.FindOrAddLevel( "Profiling", "The profiling counters." );
      level.AddCmd( new Cmd( "List", "List the names of all profiling counters.", ProfilingCounter.ListAll ) );
      level.AddCmd( new Cmd( "SHow", "<name> Show the counts of one profiling counter.",
         args =>
         {
            // Reads the name declared by the MandatoryArgument below and passes it unchanged to
            // ProfilingCounter.Show.
            args.GetValueForArgument( "name", out string name );
            ProfilingCounter.Show( name );
         },
         new MandatoryArgument( "name", "The counter's name." ) ) );
      // Unlike SHow, this command takes no argument.
      level.AddCmd( new Cmd( "SHowAll", "Show the counts of all profiling counters.", ProfilingCounter.ShowAll ) );
   }
}
