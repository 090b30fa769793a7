// Stand-in for the HardwareInformation NuGet package (MachineInformationGatherer and the CPU, GPU
// and RAM descriptions), which NuGet does not serve here. It reads this machine's real figures:
// WMI on Windows; /proc/cpuinfo and /proc/meminfo on Linux, where RAM is one entry for the whole
// system memory and no GPU is listed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;

using HardwareInformation.Information;

namespace HardwareInformation.Information
{
   public class CPU
   {
      public string Name { get; set; } = string.Empty;
   }

   public class GPU
   {
      public string Name { get; set; } = string.Empty;
      public string DriverDate { get; set; } = string.Empty;
      public string DriverVersion { get; set; } = string.Empty;
   }

   public class RAM
   {
      public string Name { get; set; } = string.Empty;
      public string Manufacturer { get; set; } = string.Empty;
      public ulong Capacity { get; set; }
   }
}

namespace HardwareInformation
{
   public class MachineInformation
   {
      public CPU Cpu { get; } = new CPU();
      public List<GPU> Gpus { get; } = new List<GPU>();
      public List<RAM> RAMSticks { get; } = new List<RAM>();
   }

   public static class MachineInformationGatherer
   {
      public static MachineInformation GatherInformation()
      {
         var info = new MachineInformation();
         if( RuntimeInformation.IsOSPlatform( OSPlatform.Windows ) )
         {
            GatherFromWmi( info );
         }
         else if( File.Exists( "/proc/cpuinfo" ) )
         {
            GatherFromProc( info );
         }

         return info;
      }

      private static IEnumerable<ManagementBaseObject> Wmi( string wmiClass ) =>
         new ManagementObjectSearcher( $"SELECT * FROM {wmiClass}" ).Get().Cast<ManagementBaseObject>();

      private static string Text( ManagementBaseObject o, string property ) => o[property]?.ToString()?.Trim() ?? string.Empty;

      private static void GatherFromWmi( MachineInformation info )
      {
         info.Cpu.Name = Wmi( "Win32_Processor" ).Select( o => Text( o, "Name" ) ).FirstOrDefault() ?? string.Empty;
         foreach( var o in Wmi( "Win32_VideoController" ) )
         {
            info.Gpus.Add( new GPU { Name = Text( o, "Name" ), DriverDate = Text( o, "DriverDate" ), DriverVersion = Text( o, "DriverVersion" ) } );
         }

         foreach( var o in Wmi( "Win32_PhysicalMemory" ) )
         {
            info.RAMSticks.Add( new RAM { Name = Text( o, "Tag" ), Manufacturer = Text( o, "Manufacturer" ), Capacity = Convert.ToUInt64( o["Capacity"] ?? 0UL ) } );
         }
      }

      private static void GatherFromProc( MachineInformation info )
      {
         info.Cpu.Name = ProcValue( "/proc/cpuinfo", "model name" ) ?? string.Empty;

         // MemTotal is given in kB, e.g. "MemTotal:       16314312 kB".
         string memTotal = ProcValue( "/proc/meminfo", "MemTotal" );
         if( memTotal != null && ulong.TryParse( memTotal.Split( ' ' )[0], out ulong kiloBytes ) )
         {
            info.RAMSticks.Add( new RAM { Name = "System memory", Capacity = kiloBytes * 1024 } );
         }
      }

      private static string ProcValue( string path, string key ) =>
         File.Exists( path )
            ? File.ReadLines( path ).Where( l => l.StartsWith( key, StringComparison.Ordinal ) && l.Contains( ':' ) )
                                    .Select( l => l.Substring( l.IndexOf( ':' ) + 1 ).Trim() ).FirstOrDefault()
            : null;
   }
}
