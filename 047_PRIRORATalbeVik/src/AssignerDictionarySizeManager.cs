/*
 * Saves the sizes of the function and control dictionaries to the process ini file and reads them
 * back, with 100 as the default. The constructor starts a timer that first fires after five
 * minutes and then every minute. Each tick calls StoreSizes on a thread-pool thread, which asks
 * the reporter for both sizes and writes and saves them only when one has grown since the last
 * write. The static fetch methods read the ini file directly and need no instance. Dispose stops
 * the timer.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik
{
    public class AssignerDictionarySizeManager : IDisposable
    {
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AssignerDictionarySizeManagement", SourceLevels.Information);
        const string ControlDictionaryIniString = "AssignerControlDictionarySize";
        const string FunctionDictionaryIniString = "AssignerFunctionDictionarySize";

        readonly IReportsAssignerDictionarySizes m_dictionarySizeReporter;
        /// <summary>
        /// Both start at zero, so the first tick writes as soon as either reported size is above
        /// zero.
        /// </summary>
        int m_lastSavedNumFunctions;
        int m_lastSavedNumControls;
        Timer m_saveCollectionSizesTimer;

        public AssignerDictionarySizeManager(IReportsAssignerDictionarySizes dictionarySizeReporter)
        {
            m_dictionarySizeReporter = dictionarySizeReporter;
            m_saveCollectionSizesTimer = new Timer(StoreSizes, null, dueTime: 5*60*1000, period: 60*1000); // 5 minute initial wait
        }

        public static int FetchControlDictionarySizeFromIniFile()
        {
            // The value stays 100 when the ini file is missing, the key is absent or its text does
            // not convert to int.
            int value = 100;
            var iniFile = IniFileManager.GetProcessIniFile();
            if (iniFile != null)
            {
                int stored;
                if (iniFile.TryGet(ControlDictionaryIniString, out stored))
                {
                    value = stored;
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "Could not get .ini file");
            }
            return value;
        }

        public static int FetchFunctionDictionarySizeFromIniFile()
        {
            int value = 100;
            var iniFile = IniFileManager.GetProcessIniFile();
            if (iniFile != null)
            {
                int stored;
                if (iniFile.TryGet(FunctionDictionaryIniString, out stored))
                {
                    value = stored;
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "Could not get .ini file");
            }         
            return value;
        }

        /// <summary>
        /// The timer passes null as state, so the parameter is unused.
        /// </summary>
        void StoreSizes(object nothing)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("Assigner.StoreSizes");
                var numFunctions = m_dictionarySizeReporter.GetFunctionDictionarySize();
                var numControls = m_dictionarySizeReporter.GetControlDictionarySize();
                // Growth in either count writes both current counts, so a count that shrank is
                // written too: with 120 functions and 80 controls last saved and 130 and 70 now,
                // 130 and 70 are stored.
                if (numFunctions > m_lastSavedNumFunctions || numControls > m_lastSavedNumControls)
                {
                    m_lastSavedNumFunctions = numFunctions;
                    m_lastSavedNumControls = numControls;
                    var iniFile = IniFileManager.GetProcessIniFile();
                    if (iniFile != null)
                    {
                        iniFile.Set(ControlDictionaryIniString, m_lastSavedNumControls); 
                        iniFile.Set(FunctionDictionaryIniString, m_lastSavedNumFunctions);
                        iniFile.TrySave();
                    }
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to store collection sizes {0}", ex);
                // Otherwise the failure is only logged and the timer keeps ticking.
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

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_saveCollectionSizesTimer?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
