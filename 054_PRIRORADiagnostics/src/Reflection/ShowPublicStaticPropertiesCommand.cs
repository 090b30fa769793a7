using System;
using System.Reflection;

using PRIRORA.CmdInterp;

namespace PRIRORA.Diagnostics.Reflection;

/// <summary>
/// A console command, named by the caller, that prints the name and current value of every public
/// static property of one type.
/// </summary>
public class ShowPublicStaticPropertiesCommand
{
   public ShowPublicStaticPropertiesCommand( string name, Type type )
   {
      m_type = type;
      Cmd = new Cmd( name, $"Show the public static properties of {type.Name}.", ShowCmd );
   }

   public Cmd Cmd { get; }

   private void ShowCmd()
   {
      foreach( PropertyInfo property in m_type.GetProperties( BindingFlags.Public | BindingFlags.Static ) )
      {
         string value;
         try
         {
            value = property.GetValue( null )?.ToString() ?? "null";
         }
         catch( Exception ex )
         {
            // A getter that throws is shown with its reason, so the other properties still print.
            value = $"<{( ex.InnerException ?? ex ).Message}>";
         }

         Console.WriteLine( "{0}: [{1}]", property.Name, value );
      }
   }

   private readonly Type m_type;
}
