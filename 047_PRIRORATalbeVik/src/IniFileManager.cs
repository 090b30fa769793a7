/*
 * Caches one IniFile per file name, loads it from disk the first time it is requested and returns
 * the same object on later calls. The process file is named after the executable plus ".ini".
 * SaveIniFiles starts a background task for each cached file and returns without waiting, so
 * writes may finish later and failures show only in the trace.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik
{
    public static class IniFileManager
    {
        static SeverityTraceSource s_trace = new SeverityTraceSource(name: "IniFileManager");
        static readonly Dictionary<string, IniFile> s_iniFiles = new Dictionary<string, IniFile>();

        public static IniFile GetProcessIniFile()
        {
            return GetIniFile(UtilsLib.ProcessUtil.ExecutableName + ".ini");
        }

        public static IniFile GetIniFile(string fileName)
        {
            IniFile iniFile;
            // If we already have it, return it
            if (s_iniFiles.TryGetValue(fileName, out iniFile))
            {
                return iniFile;
            }

            // Otherwise, add a new one.
            iniFile = new IniFile(fileName);
            // The load result is ignored, so a missing or unreadable file still yields an empty
            // IniFile that is cached and can be filled and saved.
            iniFile.TryLoad();
            s_iniFiles.Add(fileName, iniFile);
            return iniFile;
        }


        public static void SaveIniFiles()
        { 
            foreach (IniFile iniFile in s_iniFiles.Values)
            {
                var localFile = iniFile;
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("SaveIniFiles");
                        localFile.TrySave();
                    }
                    catch (System.Exception ex)
                    {
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"IniFileManager: SaveIniFiles: Exception: {ex}");
                        if (UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
                        {
                            // Rethrowing faults only this task, because SaveIniFiles has already
                            // returned.
                            throw;
                        }
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }
        }
    }
}
